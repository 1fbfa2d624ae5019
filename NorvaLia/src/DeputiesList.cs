/*
 * Stores named groups of deputies and a list of action names as XML, keeps hotkey bindings for a
 * fixed set of actions, and adds a grid that copies only the selected cell text and records how
 * its context menu was opened. XmlDocumentEx sets the format: string values become a child element
 * holding CDATA, other values become attributes, and reads try the attribute first. Deputy groups
 * are stored as GroupDep elements of Member records, and actions as Item records inside one
 * ActionsDep element, both under a single Root. Appending one kind therefore replaces only its own
 * nodes and leaves the other kind in place. Loading also accepts an older layout with Item records
 * directly under Root, gathered into one default group, while sorting switches and hotkey values
 * come from the shared Options integer array.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

namespace NorvaLia
{
	/// <summary>
	/// Adds helpers on XmlDocument that set the storage format used by every list here: strings go
	/// into a child element holding one CDATA section, other values into attributes, and reads
	/// accept either form.
	/// </summary>
	public class XmlDocumentEx : XmlDocument
	{ 
		/// <summary>
		/// Element names shared by every writer and reader here; NodeItem serves both as the older
		/// top-level deputy record and as the action entry under ActionsDep.
		/// </summary>
		public const string NodeActions	 = "ActionsDep";
		public const string NodeGroup	 = "GroupDep";
		public const string NodeDeputies = "Member";
		public const string NodeItem	 = "Item";

        public const string OldNode        = "Item";
        /// <summary>
        /// Group name assigned to deputies read from the older layout in LoadFromXML.
        /// </summary>
        public const string OldDefaultGroup = "Default";

		/// <summary>
		/// Dispatches on the runtime type: a string goes through SetNodeCDATA, anything else, such
		/// as a bool that becomes True or False, through SetNodeAttribute. value must not be null,
		/// because GetType is called on it.
		/// </summary>
		public void SetNodeValue(XmlNode node, string name, object value)
		{
			if (value.GetType() == typeof(string))
			{
				SetNodeCDATA(node, name, value.ToString());
			}
			else SetNodeAttribute(node, name, value);
		}

		/// <summary>
		/// Set CDATA for node.
		/// </summary>
		/// <param name="node">Node</param>
		/// <param name="name">Name</param>
		/// <param name="value">Value</param>
		public void SetNodeCDATA(XmlNode node, string name, string value)
		{
			// Each call appends a new child element, so two calls with the same name leave two
			// elements, and GetNodeValue later reads the first.
			XmlNode newNode = CreateElement(name);
			newNode.AppendChild(CreateCDataSection(value));
			node.AppendChild(newNode);
		}

		/// <summary>
		/// Set attribute for node.
		/// </summary>
		/// <param name="node">Node</param>
		/// <param name="name">Name</param>
		/// <param name="value">Value</param>
		public void SetNodeAttribute(XmlNode node, string name, object value)
		{
			// SetNamedItem replaces an existing attribute of the same name, so unlike SetNodeCDATA
			// repeated calls keep a single value.
			XmlAttribute newNode	= CreateAttribute(name);
			newNode.Value			= value.ToString();
			node.Attributes.SetNamedItem(newNode);
		}

		/// <summary>
		/// Return value of node.
		/// </summary>
		/// <param name="node">Node</param>
		/// <param name="name">Name</param>
		public string GetNodeValue(XmlNode node, string name)
		{
			// An attribute wins over a child element of the same name. The fallback returns only
			// text held in CDATA: a child whose first text node is plain text yields null, as does
			// a missing child.
			XmlNode attr = node.Attributes.GetNamedItem(name);

			if (attr != null)
			{
				return attr.Value;
			}

			attr = node.SelectSingleNode(name + @"/text()");

			if (attr != null && attr.NodeType == XmlNodeType.CDATA)
			{
				return attr.Value;
			}
			
			return null;
		}

		/// <summary>
		/// Get Root Node.
		/// </summary>
		public XmlNode RootNode(bool create)
		{
			// Only a top-level element named Root is found. With create set and no Root present,
			// an xml declaration and a Root element are appended; with create false the result is
			// null when Root is absent.
			XmlNode rootNode = SelectSingleNode("Root");

			if (rootNode == null & create)
			{
				XmlProcessingInstruction declare = CreateProcessingInstruction("xml", "version=\"1.0\"");
				rootNode = CreateElement("Root");

				this.AppendChild(declare);
				this.AppendChild(rootNode);
			}
			return rootNode;
		}

	}

    /// <summary>
    /// A deputy record whose status is one string, so Present, Absent and Excused are mutually
    /// exclusive views of it; the three sort-key fields are copied by Clone but written by none of
    /// the XML methods here.
    /// </summary>
    public class Deputy : ICloneable, IComparable
    {
        public string       _name        = String.Empty;
        public bool         _vote        = true;
        /// <summary>
        /// Kept when loaded XML has no status value, which holds for every file written by
        /// SaveToFile, since it passes includeStatus false.
        /// </summary>
        public string       _status      = "Undefined";

        public int          _voteSortKey1_Motion    = 0;
        public int          _voteSortKey2_rnd       = 0;
        public int          _voteSortKey3_RollCall  = 0;

        public Deputy()
        {
        }

        public Deputy(string name)
        {
           _name = name;
        }

        public Deputy(string name, bool vote)
        {
            _name = name;
            _vote = vote;
        }

		/// <summary>
		/// Present
		/// </summary>
		public bool Present
		{
			// Assigning true overwrites _status; assigning false changes nothing, so a status is
			// cleared only by setting another one. Absent and Excused follow the same rule.
			set
			{
				if (value) _status = Properties.Resources.StatusPresent;
			}
			get
			{
				// The comparison is an exact ordinal match against the resource text, so a status
				// read from XML with different text matches none of the three properties.
				return _status == Properties.Resources.StatusPresent;
			}
		}

		/// <summary>
		/// Absent
		/// </summary>
		public bool Absent
		{
			get
			{
				return _status == Properties.Resources.StatusAbsent;
			}
			set
			{
				if (value) _status = Properties.Resources.StatusAbsent;
			}
		}

		/// <summary>
		/// Excused
		/// </summary>
		public bool Excused
		{
			get
			{
				return _status == Properties.Resources.StatusExcused;
			}
			set
			{
				if (value) _status = Properties.Resources.StatusExcused;
			}
		}

        /// <summary>
        /// ToString redefined for get Name of deputy
        /// ListBox indexer et all .Net reason requires it
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return _name;
        }

        /// <summary>
        /// Clone deputy
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // MemberwiseClone gives an independent copy because every field is a string, bool or
            // int, and strings are immutable.
            return this.MemberwiseClone();
        }

        #region IComparable Members

        int IComparable.CompareTo(object obj)
        {
            Deputy  two = (Deputy)obj;
            // Orders deputies by _name with the culture-sensitive string.CompareTo; obj must be a
            // Deputy or the cast throws.
            return _name.CompareTo(two._name);
        }

        #endregion
    }

	/// <summary>
	/// A named list of deputies; the name travels with the list in XML and in DeepClone, while
	/// List.Sort uses the Deputy name ordering.
	/// </summary>
	public class DeputiesGroup : List<Deputy>, IComparable
	{
        private string _groupName = String.Empty;

		public DeputiesGroup()
		{
		}

		public DeputiesGroup(string groupName)
		{
			_groupName = groupName;
		}

		/// <summary>
		/// Name
		/// </summary>
		public string Name
		{
			set
			{
				_groupName = value;
			}
			get
			{
				return _groupName;
			}
		}

		/// <summary>
		/// Indexer by string
		/// </summary>
		/// <returns>Deputy or null</returns>
		public Deputy this[string name]
		{
			get
			{
			    // Linear, case-insensitive search; with duplicate names the earliest entry wins,
			    // and null is returned when none matches.
			    foreach (Deputy dep in this)
			    {
				    if (String.Compare(dep._name, name, true) == 0)
				    {
					    return dep;
				    }
			    }
			    return null;
			}
		}

		/// <summary>
		/// Save deputies to XML in string.
		/// </summary>
		public string SaveToString()
		{
			try
			{
				// Builds a standalone document holding exactly one GroupDep, the shape
				// LoadFromString reads back: name and status become CDATA elements and the bool
				// vote an attribute whose value is True or False.
				XmlDocumentEx xml = new XmlDocumentEx();
				XmlNode root	  = xml.RootNode(true);

				string nm   = Properties.Resources.XmlNdName;
				string st   = Properties.Resources.XmlNdStatus;
				string vt   = Properties.Resources.XmlNdVote;

				XmlNode gr_node = xml.CreateElement(XmlDocumentEx.NodeGroup);
				xml.SetNodeValue(gr_node, nm, Name);

				root.AppendChild(gr_node);

				foreach (Deputy dep in this)
				{
					XmlNode node = xml.CreateElement(XmlDocumentEx.NodeDeputies);
					xml.SetNodeValue(node, nm, dep._name);
					xml.SetNodeValue(node, st, dep._status);
					xml.SetNodeValue(node, vt, dep._vote);
					gr_node.AppendChild(node);
				}

				return xml.InnerXml;
			}
			catch(Exception ex)
			{
				// On any exception the error is logged and an empty string returned.
				Logger.OutputExceptionPnt(ex, "YES2GZI2NW589NH8");
			}
			return String.Empty;
		}

		/// <summary>
		/// Load deputies from XML string.
		/// </summary>
		/// <param name="xml">XML string</param>
		public void LoadFromString(string xml)
		{
			try
			{
				// Name and members are reset before parsing, so input that fails to parse leaves
				// an empty group rather than the previous contents.
				_groupName = String.Empty;
				this.Clear();

				XmlDocumentEx xmlDoc = new XmlDocumentEx();
				xmlDoc.LoadXml(xml);
				string name, status, vote;

				XmlNode n_root = xmlDoc.RootNode(false);
				name    = Properties.Resources.XmlNdName;
				status  = Properties.Resources.XmlNdStatus;
				vote    = Properties.Resources.XmlNdVote;

				// Only the first GroupDep under Root is read; the break after it ignores later
				// groups, and other children such as ActionsDep fail the name test.
				foreach (XmlNode indNode in n_root.ChildNodes)
				{
					//Load only one group
					if (String.Compare(indNode.Name, XmlDocumentEx.NodeGroup) != 0) continue;

                    // A GroupDep without a readable name sets _groupName to null here.
                    _groupName      = xmlDoc.GetNodeValue(indNode, name);
					foreach (XmlNode item in indNode)
					{
					    // Non-Member children are ignored. Fields missing from a Member keep the
					    // Deputy defaults: empty name, "Undefined" status and vote true.
					    if (String.Compare(item.Name, XmlDocumentEx.NodeDeputies) == 0)
					    {
						    //Read more information
						    string item_name    = xmlDoc.GetNodeValue(item, name);
						    string item_status  = xmlDoc.GetNodeValue(item, status);
						    string item_vote    = xmlDoc.GetNodeValue(item, vote);
										
						    //Add deputy to list
						    Deputy dep = new Deputy();

						    if (item_name   != null)    dep._name    = item_name;
						    if (item_status != null)    dep._status  = item_status;
						    // Vote is false only for "false" in any letter case or exactly "0", so
						    // the True and False written by SetNodeValue round-trip, while "no" or
						    // "1" read as true.
						    if (item_vote   != null)    dep._vote    = !String.Compare(item_vote, "false", true).Equals(0) && 
						                                                !item_vote.CompareTo("0").Equals(0);
            							
						    Add(dep);
					    }
					}
                    break;
				}
			}
			catch (Exception ex)
			{
				Logger.OutputExceptionPnt(ex, "JCA4CYFJ47572X8W");
			}
		}

        public void SortGroupIfNeed()
        {
            // A stored ovSort of 0 triggers the sort; any other value keeps the order in which
            // members were added.
            if (Options.m_intOpts[OptionsValue.ovSort] == 0)
            {
                Sort();
            }
        }

        /// <summary>
        /// Clone from group.
        /// </summary>
        /// <param name="fromGroup"></param>
        public void CloneDeputies(DeputiesGroup fromGroup)
        {
            // Replaces only the members, with copies from fromGroup; this group's Name is kept,
            // unlike in DeepClone.
            Clear();

            foreach (Deputy dep in fromGroup)
            {
                Add(dep.Clone() as Deputy);
            }
        }

        /// <summary>
        /// DeepClone
        /// </summary>
        public DeputiesGroup DeepClone()
        {
            // A new group with copied deputies and the same name, so edits to the copy never reach
            // this group's Deputy objects.
            DeputiesGroup   dg = new DeputiesGroup();
            foreach (Deputy dep in this)
            {
                dg.Add(dep.Clone() as Deputy);
            }
            dg.Name = Name;
            return dg;
        }

        #region IComparable Members

        int IComparable.CompareTo(object obj)
        {
            DeputiesGroup   two = (DeputiesGroup)obj;
            return Name.CompareTo(two.Name);
        }

        #endregion
	}

	/// <summary>
	/// All groups are saved and loaded together, sharing the Root of one document with the
	/// ActionsDep node written by ActionList.
	/// </summary>
	public class DeputiesList : List<DeputiesGroup>
	{
		/// <summary>
		/// Fill xml document
		/// </summary>
		/// <returns>True for success</returns>
        private bool GenerateXML(XmlDocumentEx xmlDoc, bool includeStatus, bool isNew)
		{
            // For a new document Root is created. For an existing one, every GroupDep under Root
            // is removed first and the whole list is written again, so appending replaces earlier
            // groups and keeps other children such as ActionsDep.
            XmlNode n_root	  = xmlDoc.RootNode(isNew);

            if (!isNew)
            {
                //Remove old group nodes if need
                foreach (XmlNode indNode in n_root.SelectNodes(XmlDocumentEx.NodeGroup))                
                {
                    n_root.RemoveChild(indNode);
                }
            }

            //Fill new group nodes
			string name		= Properties.Resources.XmlNdName;
			string status	= Properties.Resources.XmlNdStatus;
			string vote		= Properties.Resources.XmlNdVote;

			foreach (DeputiesGroup group in this)
			{
				XmlNode gr_node = xmlDoc.CreateElement(XmlDocumentEx.NodeGroup);
                xmlDoc.SetNodeValue(gr_node, name, group.Name);
				n_root.AppendChild(gr_node);
				foreach (Deputy dep in group)
				{
					XmlNode item_node = xmlDoc.CreateElement(XmlDocumentEx.NodeDeputies);
					xmlDoc.SetNodeValue(item_node, name, dep._name);
					
					// Status is written only on request; SaveToFile and AppendToFile pass false,
					// so files keep names and votes, and reloaded deputies get the default status.
					if (includeStatus)
					{
						xmlDoc.SetNodeValue(item_node, status, dep._status);
					}
					xmlDoc.SetNodeValue(item_node, vote  , dep._vote);
					gr_node.AppendChild(item_node);
				}
			}

			// Always true, so the callers' checks of the result never skip a save.
			return true;
		}

		/// <summary>
		/// Load xml document
		/// </summary>
		/// <param name="xmlDoc">XmlDocument</param>
		public void LoadFromXML(XmlDocumentEx xmlDoc)
		{
			// Cleared first; if the document has no Root, the following SelectNodes throws and the
			// caller is left with an empty list.
			this.Clear();

			XmlNode n_root	     = xmlDoc.RootNode(false);
			// Item children directly under Root mark the older layout; action Items sit under
			// ActionsDep, so this relative query does not pick them up.
			XmlNodeList n_dep	 = n_root.SelectNodes(XmlDocumentEx.NodeItem); //Get OLD nodes 
				
			if (n_dep.Count != 0)
            {//Load from OLD XML		
        		string name, status, vote;
				name    = Properties.Resources.XmlNdName;
				status  = Properties.Resources.XmlNdStatus;
				vote    = Properties.Resources.XmlNdVote;

                // Every old-layout record goes into one group named by OldDefaultGroup, which is
                // added to the list before it is filled.
                DeputiesGroup group = new DeputiesGroup(XmlDocumentEx.OldDefaultGroup);
                this.Add(group);

			    foreach (XmlNode node in n_dep)
			    {
				    //Read more information
				    string item_name		= xmlDoc.GetNodeValue(node, name);
				    string item_status		= xmlDoc.GetNodeValue(node, status);
				    string item_vote		= xmlDoc.GetNodeValue(node, vote);
						
				    //Create deputy and add it to the group
				    Deputy dep = new Deputy();

				    if (item_name	!= null)
					    dep._name    = item_name;
				    if (item_status != null)
					    dep._status  = item_status;
				    if (item_vote	!= null)
					    dep._vote    = !String.Compare(item_vote, "false", true).Equals(0) && 
                                       !item_vote.CompareTo("0").Equals(0);
					
				    group.Add(dep);
			    }
            }
			else
			{//Load from NEW xml
				// New layout: one group per GroupDep in document order, each filled from its
				// Member children only; a Root with neither Item nor GroupDep children yields an
				// empty list.
				foreach (XmlNode indNode in n_root.SelectNodes(XmlDocumentEx.NodeGroup)) //Get GROUP deputy nodes 
				{
				    DeputiesGroup group = new DeputiesGroup(xmlDoc.GetNodeValue(indNode, Properties.Resources.XmlNdName));
				    this.Add(group);

				    n_dep = indNode.SelectNodes(XmlDocumentEx.NodeDeputies);
				    foreach (XmlNode node in n_dep)
				    {
					    //Read more information
					    string item_name   = xmlDoc.GetNodeValue(node, Properties.Resources.XmlNdName);
					    string item_status = xmlDoc.GetNodeValue(node, Properties.Resources.XmlNdStatus);
					    string item_vote   = xmlDoc.GetNodeValue(node, Properties.Resources.XmlNdVote);
						
					    //Create deputy and add it to the group
					    Deputy dep = new Deputy();

					    if (item_name	!= null)
						    dep._name    = item_name;
					    if (item_status != null)
						    dep._status  = item_status;
					    if (item_vote	!= null)
						    dep._vote    = !String.Compare(item_vote, "false", true).Equals(0) && 
										   !item_vote.CompareTo("0").Equals(0);
						
					    group.Add(dep);
				    }
				}//end of foreach (XmlNode  indNode in
			}
		}

		/// <summary>
		/// Load from xml file
		/// </summary>
		/// <param name="path">File path</param>
		public void LoadFromFile(string path)
		{
			try
			{
				XmlDocumentEx xmlDoc = new XmlDocumentEx();
				// FileShare.ReadWrite lets the file be read while another handle has it open for
				// writing. A read or parse error is swallowed before LoadFromXML runs, so the list
				// keeps its previous contents.
				using(FileStream file = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				{
					xmlDoc.Load(file);
					file.Close();
				}
				this.LoadFromXML(xmlDoc);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Save to xml file
		/// </summary>
		/// <param name="path">File path</param>
		public bool SaveToFile(string path)
		{
			try
			{
				// A fresh document overwrites the file at path; errors are shown to the user in a
				// message box and become false.
				XmlDocumentEx	xmlDoc	= new XmlDocumentEx();			
				if (GenerateXML(xmlDoc, false, true))
				{
					xmlDoc.Save(path);
				}
				return true;
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
		}

		/// <summary>
		/// Append to xml file
		/// </summary>
		/// <param name="path">File path</param>
		public bool AppendToFile(string path)
		{
			try
			{
				// The file must already load as XML; its GroupDep nodes are replaced by the
				// current groups and other content under Root is kept. A failed save is shown in a
				// message box, while a load failure is silent.
				XmlDocumentEx	xmlDoc	= new XmlDocumentEx();
				xmlDoc.Load(path);

				if (GenerateXML(xmlDoc, false, false))
				{
					try
					{
						xmlDoc.Save(path);
					}
					catch(Exception ex)
					{
						MessageBox.Show(ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
						return false;
					}
				}
			}
			catch (Exception)
			{
				return false;
			}
			// A failure to load or fill the file returns false, as a failed save does.
			return true;
		}

		/// <summary>
		/// Load deputies from XML string.
		/// </summary>
		/// <param name="xml">XML string</param>
		public void LoadFromString(string xml)
		{
			try
			{
				// Parse errors are swallowed before LoadFromXML, keeping the current groups; a
				// well-formed document replaces them.
				XmlDocumentEx	xmlDoc	= new XmlDocumentEx();
				xmlDoc.LoadXml(xml);
				this.LoadFromXML(xmlDoc);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Save deputies to XML in string.
		/// </summary>
		/// <returns></returns>
		public string SaveToString(bool includeStatus)
		{
			try
			{
				// Status is included only when requested; any failure returns an empty string.
				XmlDocumentEx xmlDoc	= new XmlDocumentEx();
				if (GenerateXML(xmlDoc, includeStatus, true))
				{
					return xmlDoc.InnerXml;
				}
			}
			catch (Exception)
			{
			}
			return String.Empty;
		}

		/// <summary>
		/// Append deputies to XML string.
		/// </summary>
		/// <param name="xml">XML string</param>
		/// <returns></returns>
		public string AppendToString(string xml, bool includeStatus)
		{
			try
			{
				// Replaces the GroupDep nodes inside the given XML and returns the new text; on
				// failure, such as unparsable input or a missing Root, the input string comes back
				// unchanged.
				XmlDocumentEx xmlDoc	= new XmlDocumentEx();
				xmlDoc.LoadXml(xml);

				if (GenerateXML(xmlDoc, includeStatus, false))
				{
					return xmlDoc.InnerXml;
				}
			}
			catch(Exception)
			{
			}
			return xml;
		}

        /// <summary>
        /// DeleteGroup
        /// </summary>
        /// <param name="groupName"></param>
        public void DeleteGroup(string groupName)
        {
            // Only the first group whose name matches case-insensitively is removed; the break
            // also ends the loop right after RemoveAt has shifted the later indexes.
            for (int i = 0; i < this.Count; i++)
            {
                if (String.Compare(this[i].Name, groupName, true) == 0)
                {
                    this.RemoveAt(i);
                    break;
                }
            }
        }

        public void SortAllGroupsIfNeed()
        {
            // Same option as SortGroupIfNeed: members of each group are sorted by name, while the
            // order of groups stays as it is.
            if (Options.m_intOpts[OptionsValue.ovSort] == 0)
            {
                foreach (DeputiesGroup group in this)
                {
                    group.Sort();
                }
            }
        }

        /// <summary>
        /// Indexer
        /// </summary>
        /// <param name="name">group name</param>
        /// <returns>Deputies group</returns>
        public DeputiesGroup this[string name]
        {
            get
            {
                // Case-insensitive; the first match wins, and null is returned when no group has
                // that name.
                foreach (DeputiesGroup item in this)
                {
                    if (String.Compare(item.Name, name, true) == 0)
                    {
                        return item;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// DeepClone.
        /// </summary>
        public DeputiesList DeepClone()
        {
            // Each group is deep-cloned, so the copy shares no DeputiesGroup or Deputy object with
            // this list.
            DeputiesList    CDepList = new DeputiesList();

            foreach (DeputiesGroup dg in this)
            {
                CDepList.Add(dg.DeepClone());
            }

            return CDepList;
        }
    }

    #region Action

    /// <summary>
    /// Keeps action names under one ActionsDep element of Root, each as an Item holding a CDATA
    /// name child, the shape GetNodeValue reads.
    /// </summary>
    public class ActionList : List<Action>
    {
		/// <summary>
		/// Load list from file.
		/// </summary>
		public bool LoadFromFile(string path)
		{
			try
			{
				XmlDocumentEx xmlDoc = new XmlDocumentEx();
				// Returns true whenever the file parses; a file without an ActionsDep node still
				// counts as success and leaves the list empty.
				using(FileStream file = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				{
					xmlDoc.Load(file);
					file.Close();
				}
				this.LoadFromXML(xmlDoc);
				return true;
			}
			catch (Exception)
			{
			}
            return false;
		}

		/// <summary>
		/// Save to xml file
		/// </summary>
		/// <param name="path">File path</param>
		public bool SaveToFile(string path)
		{
			try
			{
				XmlDocumentEx	xmlDoc	= new XmlDocumentEx();
				// isNew wipes the document and rebuilds the declaration and Root, so the saved
				// file holds only actions.
				GenerateXML(xmlDoc, true);
				xmlDoc.Save(path);
				return true;
			}
			catch (Exception)
			{
			}
            return false;
		}

		/// <summary>
		/// Append to xml file.
		/// </summary>
		public bool AppendToFile(string file)
		{
			try
			{
				XmlDocumentEx	xmlDoc	= new XmlDocumentEx();
				// The file's ActionsDep nodes under Root are replaced and GroupDep content is
				// kept; a file without Root returns false and is not saved.
				xmlDoc.Load(file);
				if (GenerateXML(xmlDoc, false))
				{
					xmlDoc.Save(file);
					return true;
				}
			}
			catch (Exception)
			{
			}
            return false;
		}

		/// <summary>
		/// Load deputies from XML string.
		/// </summary>
		/// <param name="xml">XML string</param>
		public void LoadFromString(string xml)
		{
			try
			{
				XmlDocumentEx	xmlDoc	= new XmlDocumentEx();
				xmlDoc.LoadXml(xml);
				this.LoadFromXML(xmlDoc);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Save deputies to XML in string.
		/// </summary>
		/// <returns></returns>
		public string SaveToString()
		{
			try
			{
				XmlDocumentEx xmlDoc	= new XmlDocumentEx();
				// The result of GenerateXML is not needed here, because with isNew the Root is
				// always created.
				GenerateXML(xmlDoc, true);
				return xmlDoc.InnerXml;
			}
			catch (Exception)
			{
			}
			return String.Empty;
		}

		/// <summary>
		/// Append deputies to XML string.
		/// </summary>
		/// <param name="xml">XML string</param>
		/// <returns></returns>
		public string AppendToString(string xml)
		{
			try
			{
				// Unlike the deputies version, a failure returns an empty string rather than the
				// input. If the XML has no Root, nothing is added and the parsed input comes back
				// re-serialized.
				XmlDocumentEx xmlDoc	= new XmlDocumentEx();
				xmlDoc.LoadXml(xml);
				GenerateXML(xmlDoc, false);
				return xmlDoc.InnerXml;
			}
			catch(Exception)
			{
			}
			return String.Empty;
		}

		/// <summary>
		/// Fill xml document
		/// </summary>
		private bool GenerateXML(XmlDocumentEx xml, bool isNew)
		{
			if (isNew)
			{
				// RemoveAll clears every child, so any earlier content of the passed document is
				// lost.
				xml.RemoveAll();
				xml.AppendChild(xml.CreateProcessingInstruction("xml", "version=\"1.0\""));
				xml.AppendChild(xml.CreateElement("Root"));
			}
			else
			{//Remove old action nodes if need
				// As in the group list, the ActionsDep nodes under Root are removed.
				foreach (XmlNode indNode in xml.SelectNodes("Root/" + XmlDocumentEx.NodeActions))
				{
					indNode.ParentNode.RemoveChild(indNode);
				}
			}

			XmlNode root = xml.SelectSingleNode("Root");
			if (root == null) 
				return false;
			
			string name = Properties.Resources.XmlNdName;

			// One ActionsDep is appended even for an empty list, so LoadFromXML later finds it and
			// yields an empty list.
			XmlNode actions_node = xml.CreateElement(XmlDocumentEx.NodeActions);
			root.AppendChild(actions_node);

			//Fill new action nodes
			foreach (Action action in this)
			{
				XmlNode item_node = xml.CreateElement(XmlDocumentEx.NodeItem);
				XmlNode n_name    = xml.CreateElement(name);
				n_name.AppendChild(xml.CreateCDataSection(action.Name));
				item_node.AppendChild(n_name);
				actions_node.AppendChild(item_node);
			}
			// True once the nodes are built; false only without a Root element.
			return true;
		}

		/// <summary>
		/// Load xml document
		/// </summary>
		/// <param name="xml">XmlDocument</param>
		public void LoadFromXML(XmlDocumentEx xml)
		{
			Clear();

			string name = Properties.Resources.XmlNdName;
			// Only the first ActionsDep is read; children whose name is neither an attribute nor
			// CDATA are skipped.
			XmlNode n_actions = xml.SelectSingleNode("/Root/ActionsDep");

			if (n_actions == null) return;

			//Get all action nodes
			foreach(XmlNode node in n_actions.ChildNodes)
			{
				string value = xml.GetNodeValue(node, name);
				if (value != null)
				{
					Add(new Action(value));
				}
			}
		}

		/// <summary>
		/// Sort Actions list if need.
		/// </summary>
		public void SortActionsIfNeed()
		{
			// A stored ovActionSorted of 0 triggers List.Sort with the default comparer of Action.
			if (Options.m_intOpts[OptionsValue.ovActionSorted] == 0)
			{
				this.Sort();
			}
		}
	}

    #endregion

    #region DataGridViewEx

    /// <summary>
    /// Description of DataGridViewEx.
    /// </summary>
    public class DataGridViewEx : DataGridView
    {
        // the type of the hosted control (stored as a string so that we don't
        // need a hard reference to the assembly that hosts the control;
        // checking inheritance hierarchy that way would be a superior solution)  
        static string ControlType = "System.Windows.Forms.DataGridViewTextBoxEditingControl";

        // whether the last context menu request came from the keyboard
        private bool _isKeyboardPopup = false;

        /// <summary>
        /// Handle copying only the selected text from a textbox control while a cell is being edited
        /// </summary>  
        public override DataObject GetClipboardContent()
        {
            DataObject result = base.GetClipboardContent();

            // The type is matched by its exact full name, so a subclass of the text box editing
            // control would not match. While such a control is editing, the copy carries only its
            // selected text as Unicode and the base content is discarded.
            if (EditingControl != null && ControlType == EditingControl.GetType().ToString())
            {
                DataGridViewTextBoxEditingControl control = (DataGridViewTextBoxEditingControl)EditingControl;

                // return the selected text of the editing control
                DataObject clipboardContent = new DataObject();
                clipboardContent.SetText(control.SelectedText, TextDataFormat.UnicodeText);

                return clipboardContent;
            }

          return result;
        }

        /// <summary>
        /// Remember whether the context menu was invoked from the keyboard.
        /// </summary>  
        protected override void WndProc(ref Message m)
        {
            // WM_CONTEXTMENU
            if (m.Msg == 0x7b)
            {
                // lParam is -1 when the menu is requested from the keyboard
                _isKeyboardPopup = m.LParam.ToInt32() == -1;
            }

            base.WndProc(ref m);
        }

        /// <summary>
        /// True when the latest WM_CONTEXTMENU came from the keyboard; the value is kept until the
        /// next such message.
        /// </summary>
        public bool IsKeyboardPopup
        {
            get
            {
                return _isKeyboardPopup;
            }
        }
    }

    #endregion

    #region HotKeysOptions

    /// <summary>
    /// Hotkeys per action, stored as ints combining a Keys code with modifier flags; all three
    /// arrays are indexed by Actions, and the loops below skip slot 0, NoAction.
    /// </summary>
    public class HotKeysOptions
    {        
        public readonly bool[]   m_abIsActiEnable = new bool[(int)Actions.NumbOfActions];        

        public readonly string[] m_asActionNames = new string[(int)Actions.NumbOfActions];      
        public int[]             m_aiHotKeys = new int[(int)Actions.NumbOfActions]; 

        public enum Actions
        {
            NoAction		 = 0,
            AddRollCall		 = 1,
            AddMotion		 = 2,
            AddVoteResult	 = 3,
            AddBookmark		 = 4,
            ExportToHTML	 = 5,
            ExportToPDF      = 6,
            SaveWithoutBookmarks = 7,
            /// <summary>
            /// NumbOfActions is the array length and loop bound, not an action; a new action goes
            /// before it with its own name and default key.
            /// </summary>
            NumbOfActions    = 8
        }

        public HotKeysOptions()
        {
            //create array eventname
            m_asActionNames[(int)Actions.NoAction]           = "";
            m_asActionNames[(int)Actions.AddRollCall]        = Properties.Resources.ActionNameAddRollCall;
            m_asActionNames[(int)Actions.AddMotion]          = Properties.Resources.ActionNameAddMotion;
            m_asActionNames[(int)Actions.AddVoteResult]      = Properties.Resources.ActionNameAddVoteResult;
            m_asActionNames[(int)Actions.AddBookmark]        = Properties.Resources.ActionNameAddBookmark;
            m_asActionNames[(int)Actions.ExportToHTML]       = Properties.Resources.ActionNameExportToHTML;
            m_asActionNames[(int)Actions.ExportToPDF]        = Properties.Resources.ActionNameExportToPDF;
            m_asActionNames[(int)Actions.SaveWithoutBookmarks] = Properties.Resources.ActionNameSaveWithoutBookmarks;

            //create eventkeys  
            m_aiHotKeys[(int)Actions.NoAction]          =   (int)Keys.None;
            // Each default ORs the key code with the Alt and Control flags: Keys.R (0x52) | Alt
            // (0x40000) | Control (0x20000) = 0x60052 for Ctrl+Alt+R. ExportToPDF has no default
            // key.
            m_aiHotKeys[(int)Actions.AddRollCall]       =   (int)Keys.R | (int)Keys.Alt | (int)Keys.Control;
            m_aiHotKeys[(int)Actions.AddMotion]         =   (int)Keys.M | (int)Keys.Alt | (int)Keys.Control;
            m_aiHotKeys[(int)Actions.AddVoteResult]     =   (int)Keys.V | (int)Keys.Alt | (int)Keys.Control;
            m_aiHotKeys[(int)Actions.AddBookmark]       =   (int)Keys.P | (int)Keys.Alt | (int)Keys.Control;
            m_aiHotKeys[(int)Actions.ExportToHTML]      =   (int)Keys.E | (int)Keys.Alt | (int)Keys.Control;
            m_aiHotKeys[(int)Actions.ExportToPDF]       =   (int)Keys.None;
            m_aiHotKeys[(int)Actions.SaveWithoutBookmarks] = (int)Keys.U | (int)Keys.Alt | (int)Keys.Control;

            for (int i = 0; i < (int)Actions.NumbOfActions; ++i)
            {
                // Roll call, motion and vote result are enabled only when
                // Options.IsRecorderInstalled returns true; every other action is always enabled.
                m_abIsActiEnable[i] = Options.IsRecorderInstalled() || ((i != (int)Actions.AddRollCall)
                                                                      && (i != (int)Actions.AddMotion) 
                                                                      && (i != (int)Actions.AddVoteResult));
            }
        }

        public void ReadFromReg()
        {
            // A fresh instance supplies the default for any slot whose stored value is negative.
            HotKeysOptions  def  = new HotKeysOptions();

            m_aiHotKeys[(int)Actions.NoAction]  = (int)Keys.None;

            for (int i = 1; i < (int)Actions.NumbOfActions; ++i)
            {
                // Slots are read at option index 75 + i, so AddRollCall (1) uses 76 and
                // SaveWithoutBookmarks (7) uses 82; WriteToReg uses the same mapping.
                int val = Options.m_intOpts[(OptionsValue)(75 + i)];
                m_aiHotKeys[i] = val >= 0 ? val : def.m_aiHotKeys[i];
            }
        }

        public void WriteToReg()
        {
            for (int i = 1; i < (int)Actions.NumbOfActions; ++i)
            {
                Options.m_intOpts[(OptionsValue)(75 + i)] = m_aiHotKeys[i];
            }
        }

        public void CopyFrom(HotKeysOptions from)
        {
            for (int i = 1; i < (int)Actions.NumbOfActions; ++i)
            {
                // Copies only the key bindings; names and enabled flags stay as this instance's
                // constructor set them.
                m_aiHotKeys[i] = from.m_aiHotKeys[i];
            }
        }

        public bool IsEqTo(HotKeysOptions forCompare)
        {
            // Equal means the same key for every action from 1 to 7; names and enabled flags are
            // not compared.
            for (int i = 1; i < (int)Actions.NumbOfActions; ++i)
            {
                if (m_aiHotKeys[i] != forCompare.m_aiHotKeys[i])
                    return false;
            }

            return true;
        }

        public Actions ActionByKey(int iKey)
        {
            for (int i = 1; i < (int)Actions.NumbOfActions; ++i)
            {
                // The first slot holding iKey decides: a disabled action returns NoAction even if
                // a later slot has the same key.
                if (m_aiHotKeys[i] == iKey)
                {
                    return m_abIsActiEnable[i] ? (Actions)i : Actions.NoAction;
                }
            }

            return Actions.NoAction;
        }

        public string ActionTooltip(int iAction)
        {
            // Out-of-range indexes, including NoAction, give an empty string; an unbound action
            // shows its name alone, otherwise the result reads like "Name (Control+Alt+R)".
            if ((iAction < 1) || (iAction >= (int)Actions.NumbOfActions))
                return "";

            if (m_aiHotKeys[iAction] == 0) // Keys.None
                return m_asActionNames[iAction];

            return string.Format("{0} ({1})", m_asActionNames[iAction], KeyToString(m_aiHotKeys[iAction]));
        }

        public static string KeyToString(int iKey)
        {
            if (iKey == 0)
                return "";

            // Keys.KeyCode masks out the modifier flags, so 0x60052 keeps 0x52, Keys.R.
            Keys keys = (Keys)(iKey & (int)Keys.KeyCode);
            string sKeyName = keys.ToString();
     
            // Keys.ToString names digit keys D0 to D9, so the leading D is dropped and Keys.D5
            // shows as 5.
            if(keys >= Keys.D0 && keys <= Keys.D9 && sKeyName.Length == 2 && sKeyName[0]=='D') 
            {    
                sKeyName = sKeyName.Substring(1);    
            } 

            // Modifiers always appear in the order Shift, Control, Alt before the key name, so
            // 0x60052 gives Control+Alt+R.
            return string.Format("{0}{1}{2}{3}", (iKey & (int)Keys.Shift) != 0 ? "Shift+" : "",
                                                 (iKey & (int)Keys.Control) != 0 ? "Control+" : "",
                                                 (iKey & (int)Keys.Alt) != 0 ? "Alt+" : "", sKeyName);
        }
    }

    #endregion
}
