/*
 * Runs the configurator's main dialog, where each tab hosts a PropertyPage. MainForm_Load collects
 * those pages into _pages and subscribes to their change events, which switch the Apply button on
 * and off. OK, Apply and form closing all go through Apply and QueryCancel, which ask the selected
 * page first and then every collected page. Export saves a copy of the settings XML file with the
 * registry settings subtree added to it. Import first checks a chosen file by parsing it and
 * test-restoring its registry values under a temporary key, then rewrites the XML file and the
 * registry and tells every page to reload.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using NorvaLia;

namespace Configurator
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Filled once in MainForm_Load from every tab's first control. Tabs removed later for a
        /// missing recorder keep their pages here, so Apply, QueryCancel, IsDirty and
        /// ReLoadAfterImport still reach those pages.
        /// </summary>
        private List<PropertyPage> _pages = new List<PropertyPage>();

        public MainForm()
        {
            InitializeComponent();

            Program.OutToLog("Main form created");
        }
        
        /// <summary>
        /// The page on the current tab is the tab's first child control cast to PropertyPage.
        /// </summary>
        public PropertyPage SelectedPage
        {
            get
            {
                if (tabControl.TabPages.Count > 0
                    && tabControl.SelectedTab.Controls.Count > 0)
                    return tabControl.SelectedTab.Controls[0] as PropertyPage;
                // Null when there are no tabs, when the selected tab has no controls, or, through
                // the as cast, when its first control is not a PropertyPage.
                return null;
            }
        }

        // return true if user is satisfied
        private bool Apply()
        {
            // In read-only mode nothing is written: the user is told so and Apply returns false.
            if (Program.ReadOnly)
            {
                MessageBoxEx.Show(this, Properties.Resources.ConfigNoPermissions, Program.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            
            // The visible page gets the first chance to refuse; a false result stops everything
            // before any other page is applied.
            PropertyPage page = SelectedPage;
            // pages may copy changes to PropertySheet or write into system depending on page type
            if (page != null && !page.Apply())
                return false;
            // Any stops at the first page whose Apply returns false, so pages after it are not
            // applied and the Apply button stays enabled.
            if (_pages.Any(p => !p.Apply()))
                return false;

            // The button is disabled only once every page has applied successfully; it is enabled
            // again by propPage_OnPageChanged.
            buttonApply.Enabled = false;
            return true;
        }
        /// <summary>
        /// A true result means closing needs confirmation; MainForm_FormClosing uses it that way.
        /// The selected page is asked first, then each collected page until one answers true.
        /// </summary>
        private bool QueryCancel()
        {
            PropertyPage page = SelectedPage;
            if (page != null && page.QueryCancel())
                return true;
            if (_pages.Any(p => p.QueryCancel()))
                return true;
            return false;
        }
        /// <summary>
        /// Writes the groups and actions from the Groups and Motion pages into one XML file. The
        /// groups are serialized first and the actions appended to that string.
        /// </summary>
        public bool SaveXML()
        {
            Program.XmlUnlockFile();
            try
            {
                string strXml = pageGroups.Groups.SaveToString(false);
                strXml = pageMotion.Actions.AppendToString(strXml);

                XmlDocument doc = new XmlDocumentEx();
                // Parsing the combined string before saving means malformed text throws here and
                // the file is not written.
                doc.LoadXml(strXml);
                doc.Save(Options.DeputiesFile);
                return true;
            }
            catch (Exception)
            {
                // Any failure, whether in serializing, parsing or saving, is reported only as
                // false.
                return false;
            }
            finally
            {
                // Runs on success and failure alike, so the file is re-locked after every unlock
                // made above.
                Program.XmlLockFile();
            }
        }
        /// <summary>
        /// Two numeric window messages are handled before default processing: one brings this
        /// window to the foreground, the other switches to the About tab. Both are still passed on
        /// to base.WndProc.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == 1124)
            {
                // bring to top
                NativeMethods.SetForegroundWindow(Handle);
            } 
            if (m.Msg == 1281)
            {
                tabControl.SelectedTab = tabPageAbout;
            }
            base.WndProc(ref m);
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            try
            {
                Program.OutToLog("Main form loading...");

                this.HelpRequested += MainForm_HelpRequested;
                // Pages are collected before any tabs are removed below, so _pages holds all ten
                // pages.
                foreach (TabPage tabPage in tabControl.TabPages)
                {
                    if (tabPage.Controls.Count > 0)
                    {
                        PropertyPage prop = tabPage.Controls[0] as PropertyPage;
                        prop.OnPageChanged += propPage_OnPageChanged;
                        _pages.Add(prop);
                    }
                }
                tabPageGroups.Text
                    = Program.ReadOnly
                            ? Properties.Resources.DeputiesTabCaptionReadOnly
                            : Properties.Resources.DeputiesTabCaption;
                tabPageMotion.Text
                    = Program.ReadOnly
                            ? Properties.Resources.ActionsTabCaptionReadOnly
                            : Properties.Resources.ActionsTabCaption;
                // Walks backwards so RemoveAt does not shift tabs not yet visited. Settings sits
                // at index 7 of 10: removing it leaves indices 0 to 6 unchanged for the remaining
                // checks of Hotkeys down to Groups.
                if (!Program.IsRecorderInstalled)
                {
                    // hide Deputy and Action pages
                    for (int i = tabControl.TabPages.Count - 1; i >= 0; i--)
                    {
                        if (tabControl.TabPages[i] == tabPageGroups
                            || tabControl.TabPages[i] == tabPageMotion
                            || tabControl.TabPages[i] == tabPageVote
                            || tabControl.TabPages[i] == tabPageSettings)
                            tabControl.TabPages.RemoveAt(i);
                    }
                }
                // When both flags are set, About wins over Media.
                if (Program.ShowAbout)
                {
                    tabControl.SelectedTab = tabPageAbout;
                }
                else if (Program.ShowMedia)
                {
                    tabControl.SelectedTab = tabPageMedia;
                }

                Program.OutToLog("Main form loaded");
            }
            catch (Exception ex)
            {
                Program.OutToLog("Error on Main form loading:");
                Program.OutToLog(ex.ToString());
                // The error is logged and then rethrown, so a load failure is not hidden.
                throw;
            }
        }
        /// <summary>
        /// After a tab switch, focus moves into the hosted page.
        /// </summary>
        private void tabControl_Selected(object sender, TabControlEventArgs e)
        {
            if (e.TabPage.Controls.Count > 0)
                e.TabPage.Controls[0].Select();
        }
        /// <summary>
        /// A page whose Select returns false blocks the switch to its tab. Tabs with no controls,
        /// or with a non-PropertyPage first control, are always allowed.
        /// </summary>
        private void tabControl_Selecting(object sender, TabControlCancelEventArgs e)
        {
            if (e.TabPage.Controls.Count == 0)
                return;
            PropertyPage prop = e.TabPage.Controls[0] as PropertyPage;
            if (prop == null)
                return;
            e.Cancel = !prop.Select();
        }
        /// <summary>
        /// The sender is ignored, and every page's IsDirty is rechecked, so the button stays
        /// enabled while any page, shown or hidden, still has changes.
        /// </summary>
        private void propPage_OnPageChanged(PropertyPage page)
        {
            // we enable/disable Apply button only considering changes entirely on form tabs
            if (_pages.Any(p => p.IsDirty))
                buttonApply.Enabled = true;
            else
                buttonApply.Enabled = false;
        }
        /// <summary>
        /// The page being left can veto leaving by returning false from Deselect, which keeps its
        /// tab selected.
        /// </summary>
        private void tabControl_Deselecting(object sender, TabControlCancelEventArgs e)
        {
            if (e.TabPage == null || e.TabPage.Controls.Count == 0)
                return;
            PropertyPage prop = e.TabPage.Controls[0] as PropertyPage;
            if (prop == null)
                return;
            e.Cancel = !prop.Deselect();
        }
        private void buttonApply_Click(object sender, EventArgs e)
        {
            Apply();
        }
        /// <summary>
        /// Close raises MainForm_FormClosing, which may still ask for confirmation because
        /// DialogResult is Cancel and not OK.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
        /// <summary>
        /// DialogResult must be OK before Close, so MainForm_FormClosing skips its cancel
        /// confirmation. A failed Apply returns early and leaves the dialog open.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            // In read-only mode OK closes as Cancel does, with nothing to apply.
            if (!Program.ReadOnly && !Apply())
                return;

            DialogResult = DialogResult.OK;
            Close();
        }

        private void buttonExport_Click(object sender, EventArgs e)
        {
            // An enabled Apply button means some page holds unapplied changes, so export is
            // refused and the file matches what is already stored.
            if (buttonApply.Enabled)
            {
                MessageBoxEx.Show(this, Properties.Resources.ApplyBeforeExport, Program.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            XmlDocument doc = new XmlDocument();

            // FileShare.ReadWrite allows the open to succeed even while other handles have the
            // file open for reading or writing.
            using (FileStream fs = new FileStream(Options.DeputiesFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                doc.Load(fs);
            }

            // The registry settings are added as a RegistrySettings child of the document's Root
            // element, which is the node Import reads back.
            XmlNode Root = doc.CreateElement("RegistrySettings");
            doc.SelectSingleNode("Root").AppendChild(Root);

            EZ_Std.AddRegKeyToXmlNode(Root, Options.GetSettingsRootRegKey(), "Software\\NorvaLia\\CALRAFEN\\Settings");

            SaveFileDialog sfd = new SaveFileDialog();
            sfd.DefaultExt = "xml";
            sfd.Filter = "XML files (*.xml)|*.xml|All files (*.*)|*.*";
            sfd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            sfd.FileName = "DCR2_ExportedSettings.xml";
            // Cancelling the dialog discards the in-memory document; the settings file itself is
            // never modified by export.
            if (sfd.ShowDialog() != DialogResult.OK)
                return;

            doc.Save(sfd.FileName);

            MessageBoxEx.Show(this, string.Format(Properties.Resources.SuccExport, sfd.FileName),
                          Program.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void buttonImport_Click(object sender, EventArgs e)
        {
            // Import writes settings, so it is blocked in read-only mode, and, like Export, while
            // unapplied changes exist.
            if (Program.ReadOnly)
            {
                MessageBoxEx.Show(this, Properties.Resources.ConfigNoPermissions, Program.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (buttonApply.Enabled)
            {
                MessageBoxEx.Show(this, Properties.Resources.ApplyBeforeExport, Program.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            OpenFileDialog ofd = new OpenFileDialog();
            ofd.DefaultExt = "xml";
            ofd.Filter = "XML files (*.xml)|*.xml|All files (*.*)|*.*";
            ofd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            if (ofd.ShowDialog() != DialogResult.OK)
                return;

            XmlDocumentEx doc = new XmlDocumentEx();
            // With no resolver, external resources such as DTDs are not fetched while the chosen
            // file is loaded.
            doc.XmlResolver = null;
            DeputiesList Groups = new DeputiesList();
            ActionList Actions = new ActionList();
            Microsoft.Win32.RegistryKey regKeyRoot = Options.GetSettingsRootRegKey();
            XmlNode Root = null;
            try
            {
                using (FileStream fs = new FileStream(ofd.FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    doc.Load(fs);
                }
                // Everything inside this try only reads the file or writes a temporary key. Any
                // failure lands in the catch below before the XML file or the real Settings key is
                // touched.
                Root = doc.SelectSingleNode("Root").SelectSingleNode("RegistrySettings");
                Groups.LoadFromXML(doc);
                Actions.LoadFromXML(doc);

                // do not replace command line settings, restore them to the value set before the import
                string sShowFile = Options.m_ItemsDescr[(int)OptionsValue.ShowConfiguratorFile].sOidRegValName;
                string sShowTab = Options.m_ItemsDescr[(int)OptionsValue.ShowConfiguratorTab].sOidRegValName;
                // Backwards iteration again keeps removals from shifting Val nodes not yet
                // checked. The node list is reselected on each pass.
                for (int i = Root.SelectNodes("Val").Count - 1; i >= 0; i--)
                {
                    string sAttr = Root.SelectNodes("Val")[i].Attributes.GetNamedItem("Name").Value;
                    if (sAttr == sShowFile || sAttr == sShowTab)
                        Root.RemoveChild(Root.SelectNodes("Val")[i]);
                }
                EZ_Std.AddOneRegValToXmlNode(Root, sShowFile, 
                    Microsoft.Win32.RegistryValueKind.DWord, Options.m_intOpts[OptionsValue.ShowConfiguratorFile]);
                EZ_Std.AddOneRegValToXmlNode(Root, sShowTab, 
                    Microsoft.Win32.RegistryValueKind.String, Options.m_stringOpts[OptionsValue.ShowConfiguratorTab]);

                // The registry values are first restored under a temporary Tmp subkey as a trial
                // run. The finally deletes that subkey whether or not the trial succeeds.
                string keyName = "Software\\NorvaLia\\CALRAFEN\\Settings\\Tmp";
                try
                {
                    EZ_Std.RestoreRegKeyFromXmlNode(Root, regKeyRoot, keyName);
                }
                finally
                {
                    EZ_Std.RegKey.DeleteSubKeyTree(regKeyRoot, keyName, false);
                }

            }
            catch (Exception ex)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat(Properties.Resources.ErrOnImport, ofd.FileName);
                sb.AppendLine();
                sb.AppendLine();
                sb.Append(ex.Message);
                MessageBoxEx.Show(this, sb.ToString(), Program.ApplicationName,
                                  MessageBoxButtons.OK,
                                  MessageBoxIcon.Error);
                return;
            }

            // The same serialization as SaveXML, but from the imported lists instead of the pages'
            // lists, written while the file is unlocked.
            Program.XmlUnlockFile();
            try
            {
                string strXml = Groups.SaveToString(false);
                strXml = Actions.AppendToString(strXml);

                XmlDocument doc2 = new XmlDocumentEx();
                doc2.LoadXml(strXml);
                doc2.Save(Options.DeputiesFile);
            }
            finally
            {
                Program.XmlLockFile();
            }

            // update registry
            EZ_Std.RestoreRegKeyFromXmlNode(Root, regKeyRoot, "Software\\NorvaLia\\CALRAFEN\\Settings");

            // init form controls
            foreach (PropertyPage prop in _pages)
                prop.ReLoadAfterImport();

            MessageBoxEx.Show(this, string.Format(Properties.Resources.SuccImport, ofd.FileName),
                              Program.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

// ReSharper disable EventExceptionNotDocumented
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
// ReSharper restore EventExceptionNotDocumented
        {
            // Confirmation is asked only when not read-only, when not closing through OK, and when
            // QueryCancel reports a page needing it; this includes closing from the title bar.
            // Answering No cancels the close.
            if (!Program.ReadOnly
                && DialogResult != DialogResult.OK
                && QueryCancel())
            {
                if (MessageBoxEx.Show(this,
                                      Configurator.Properties.Resources.QuestCancel,
                                      Program.ApplicationName, MessageBoxButtons.YesNo,
                                      MessageBoxIcon.Question) == DialogResult.No)
                    e.Cancel = true;
            }
        }

        // ReSharper disable UnusedMember.Global
        // ReSharper disable MemberCanBeMadeStatic.Global
        internal void MainForm_HelpRequested(object sender, HelpEventArgs hlpevent)
        // ReSharper restore MemberCanBeMadeStatic.Global
        // ReSharper restore UnusedMember.Global
        {
            // Pages are matched by reference. The About page, or no page at all, falls through to
            // the default topic.
            PropertyPage page = SelectedPage;
            string topic;
            if (page == pageGroups)
                topic = "Using_the_Groups_Tab";
            else if (page == pageMotion)
                topic = "Using_the_Motion_Tab";
            else if (page == pageVote)
                topic = "Using_the_Vote_Tab";
            else if (page == pageView)
                topic = "Using_the_View_Tab";
            else if (page == pageBookmarks)
                topic = "Using_the_Bookmarks_Tab";
            else if (page == pageMedia)
                topic = "Using_the_Media_Tab";
            else if (page == pageHotkeys)
                topic = "Using_the_Hotkeys_tab";
            else if (page == pageSettings)
                topic = "Using_the_Other_Tab";
            else if (page == pageDebug)
                topic = "Using_the_Debug_Tab";
            else
                topic = "Starting_Liberty_Meeting_CNF";

            EZ_Std.RunHelp("lmrs.chm", topic);

            // The argument is null when the call comes from the Help button, so Handled is set
            // only for a real help request.
            if (hlpevent != null)
                hlpevent.Handled = true;
        }

        // ReSharper disable StyleCop.SA1400
// ReSharper disable EventExceptionNotDocumented
        private void buttonHelp_Click(object sender, EventArgs e)
// ReSharper restore EventExceptionNotDocumented
        // ReSharper restore StyleCop.SA1400
        {
            // Null arguments are accepted because the handler reads only the selected page and
            // checks hlpevent for null.
            MainForm_HelpRequested(null, null);
        }
    }
}
