// Stand-in for the NRtfTree RTF library (Net.Sgoliver.NRtfTree.Core), which NuGet does not serve.
// Written from the calls of Rtf2Pdf only: it reads an RTF file into a tree of groups, keywords,
// control symbols and text runs, and gives the colour table and the document code page.
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;

namespace Net.Sgoliver.NRtfTree.Core
{
    public enum RtfNodeType { Root = 0, Keyword = 1, Control = 2, Text = 3, Group = 4, None = 5 }

    public class RtfTreeNode
    {
        RtfNodeType _type = RtfNodeType.None;
        string _key = string.Empty;
        bool _hasParam;
        int _param;
        List<RtfTreeNode> _children = new List<RtfTreeNode>();
        RtfTreeNode _parent;
        int _index;

        /// <summary>An empty node with no children (e.g. the placeholder for a missing table).</summary>
        public RtfTreeNode()
        {
        }

        internal RtfTreeNode(RtfNodeType type, string key, bool hasParam, int param)
        {
            _type = type;
            _key = key;
            _hasParam = hasParam;
            _param = param;
        }

        /// <summary>A view of another node: same kind, key and children.</summary>
        protected RtfTreeNode(RtfTreeNode node)
            : this(node.NodeType, node.NodeKey, node.HasParameter, node.Parameter)
        {
            _children = node._children;
            _parent = node._parent;
            _index = node._index;
        }

        public RtfNodeType NodeType { get { return _type; } }
        /// <summary>Keyword name, control symbol or the text of a text run.</summary>
        public string NodeKey { get { return _key; } }
        public bool HasParameter { get { return _hasParam; } }
        public int Parameter { get { return _param; } }
        public List<RtfTreeNode> ChildNodes { get { return _children; } }
        public RtfTreeNode Parent { get { return _parent; } }

        public RtfTreeNode FirstChild
        {
            get { return _children.Count > 0 ? _children[0] : null; }
        }

        public RtfTreeNode NextSibling
        {
            get { return _parent != null && _index + 1 < _parent._children.Count ? _parent._children[_index + 1] : null; }
        }

        public bool HasChildNodes()
        {
            return _children.Count > 0;
        }

        /// <summary>First direct child keyword with this name, or null.</summary>
        public RtfTreeNode SelectSingleChildNode(string keyword)
        {
            return _children.Find(n => n._type == RtfNodeType.Keyword && n._key == keyword);
        }

        /// <summary>First keyword with this name anywhere below this node, or null.</summary>
        public RtfTreeNode SelectSingleNode(string keyword)
        {
            foreach (RtfTreeNode child in _children)
            {
                if (child._type == RtfNodeType.Keyword && child._key == keyword)
                    return child;
                RtfTreeNode found = child.SelectSingleNode(keyword);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>Text of the direct text children, joined.</summary>
        public string Text
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (RtfTreeNode child in _children)
                    if (child._type == RtfNodeType.Text)
                        sb.Append(child._key);
                return sb.ToString();
            }
        }

        internal void AppendChild(RtfTreeNode node)
        {
            node._parent = this;
            node._index = _children.Count;
            _children.Add(node);
        }
    }

    public class RtfTree
    {
        StringBuilder _log;
        RtfTreeNode _root = new RtfTreeNode();

        public RtfTree(StringBuilder log)
        {
            _log = log;
        }

        /// <summary>The root; its first child is the {\rtf1 ...} group.</summary>
        public RtfTreeNode RootNode { get { return _root; } }

        /// <summary>Returns 0 when the file was read as a well-formed RTF document, -1 otherwise.</summary>
        public int LoadRtfFile(string path)
        {
            string rtf;
            try
            {
                // One char per byte: RTF is 7-bit, 8-bit text comes as \'hh.
                rtf = File.ReadAllText(path, Encoding.GetEncoding(28591));
            }
            catch (IOException ex)
            {
                _log.AppendFormat("RtfTree: cannot read {0}: {1}\r\n", path, ex.Message);
                return -1;
            }
            string error = Parse(rtf);
            if (error == null)
                return 0;
            _log.AppendFormat("RtfTree: {0} is not valid RTF: {1}\r\n", path, error);
            return -1;
        }

        string Parse(string rtf)
        {
            _root = new RtfTreeNode(RtfNodeType.Root, "ROOT", false, 0);
            RtfTreeNode current = _root;
            StringBuilder text = new StringBuilder();
            int i = 0;
            while (i < rtf.Length)
            {
                char c = rtf[i++];
                char next = i < rtf.Length ? rtf[i] : '\0';
                if (c == '\\' && (next == '\\' || next == '{' || next == '}'))
                {
                    text.Append(next);
                    i++;
                    continue;
                }
                if (c != '\\' && c != '{' && c != '}')
                {
                    if (c != '\r' && c != '\n' && c != '\0')
                        text.Append(c);
                    continue;
                }
                if (text.Length > 0 && current != _root)
                    current.AppendChild(new RtfTreeNode(RtfNodeType.Text, text.ToString(), false, 0));
                text.Length = 0;

                if (c == '{')
                {
                    RtfTreeNode group = new RtfTreeNode(RtfNodeType.Group, "GROUP", false, 0);
                    current.AppendChild(group);
                    current = group;
                }
                else if (c == '}')
                {
                    if (current == _root)
                        return "unbalanced '}' at " + (i - 1);
                    current = current.Parent;
                }
                else if (IsLetter(next))
                {
                    int start = i;
                    while (i < rtf.Length && IsLetter(rtf[i]))
                        i++;
                    string key = rtf.Substring(start, i - start);
                    int paramStart = i;
                    if (i < rtf.Length && rtf[i] == '-')
                        i++;
                    while (i < rtf.Length && char.IsDigit(rtf[i]))
                        i++;
                    int param;
                    bool hasParam = int.TryParse(rtf.Substring(paramStart, i - paramStart), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out param);
                    if (!hasParam)
                        i = paramStart;
                    if (i < rtf.Length && rtf[i] == ' ')
                        i++;
                    current.AppendChild(new RtfTreeNode(RtfNodeType.Keyword, key, hasParam, param));
                }
                else if (next == '\'')
                {
                    int value;
                    if (i + 3 > rtf.Length || !int.TryParse(rtf.Substring(i + 1, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value))
                        return "bad \\' escape at " + (i - 1);
                    current.AppendChild(new RtfTreeNode(RtfNodeType.Control, "'", true, value));
                    i += 3;
                }
                else if (next == '\r' || next == '\n')
                {
                    // A backslash before a line break stands for \par.
                    current.AppendChild(new RtfTreeNode(RtfNodeType.Keyword, "par", false, 0));
                    i++;
                }
                else if (i < rtf.Length)
                {
                    current.AppendChild(new RtfTreeNode(RtfNodeType.Control, next.ToString(), false, 0));
                    i++;
                }
            }
            if (current != _root)
                return "missing '}'";
            if (_root.FirstChild == null || _root.FirstChild.NodeType != RtfNodeType.Group)
                return "no {\\rtf group";
            return null;
        }

        static bool IsLetter(char c)
        {
            return (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z');
        }

        /// <summary>The \colortbl entries in order, so that \cfN is entry N; an empty entry (auto) is black.</summary>
        public Color[] GetColorTable()
        {
            List<Color> colors = new List<Color>();
            RtfTreeNode table = FindGroup("colortbl");
            if (table == null)
                return colors.ToArray();
            int r = 0, g = 0, b = 0;
            foreach (RtfTreeNode node in table.ChildNodes)
            {
                if (node.NodeType == RtfNodeType.Keyword)
                {
                    if (node.NodeKey == "red") r = node.Parameter;
                    else if (node.NodeKey == "green") g = node.Parameter;
                    else if (node.NodeKey == "blue") b = node.Parameter;
                }
                else if (node.NodeType == RtfNodeType.Text)
                {
                    foreach (char c in node.NodeKey)
                    {
                        if (c != ';')
                            continue;
                        colors.Add(Color.FromArgb(r, g, b));
                        r = g = b = 0;
                    }
                }
            }
            return colors.ToArray();
        }

        /// <summary>The code page of \ansicpgN, else Windows-1252 (the RTF default).</summary>
        public Encoding GetEncoding()
        {
            RtfTreeNode cpg = _root.FirstChild != null ? _root.FirstChild.SelectSingleChildNode("ansicpg") : null;
            try
            {
                if (cpg != null && cpg.HasParameter)
                    return Encoding.GetEncoding(cpg.Parameter);
            }
            catch (System.Exception ex)
            {
                _log.AppendFormat("RtfTree: code page {0}: {1}\r\n", cpg.Parameter, ex.Message);
            }
            return Encoding.GetEncoding(1252);
        }

        RtfTreeNode FindGroup(string keyword)
        {
            if (_root.FirstChild == null)
                return null;
            return _root.FirstChild.ChildNodes.Find(n => n.NodeType == RtfNodeType.Group && n.FirstChild != null && n.FirstChild.NodeKey == keyword);
        }
    }

    /// <summary>Receives the parts of an RTF document in order from RtfReader.</summary>
    public abstract class SarParser
    {
        public abstract void StartRtfDocument();
        public abstract void EndRtfDocument();
        public abstract void StartRtfGroup();
        public abstract void EndRtfGroup();
        public abstract void RtfKeyword(string key, bool hasParam, int param);
        public abstract void RtfControl(string key, bool hasParam, int param);
        public abstract void RtfText(string text);
    }

    public class RtfReader
    {
        SarParser _parser;
        RtfTree _tree = new RtfTree(new StringBuilder());

        public RtfReader(SarParser parser)
        {
            _parser = parser;
        }

        public int LoadRtfFile(string path)
        {
            return _tree.LoadRtfFile(path);
        }

        public int Parse()
        {
            _parser.StartRtfDocument();
            Walk(_tree.RootNode);
            _parser.EndRtfDocument();
            return 0;
        }

        void Walk(RtfTreeNode node)
        {
            foreach (RtfTreeNode child in node.ChildNodes)
            {
                switch (child.NodeType)
                {
                    case RtfNodeType.Group:
                        _parser.StartRtfGroup();
                        Walk(child);
                        _parser.EndRtfGroup();
                        break;
                    case RtfNodeType.Keyword:
                        _parser.RtfKeyword(child.NodeKey, child.HasParameter, child.Parameter);
                        break;
                    case RtfNodeType.Control:
                        _parser.RtfControl(child.NodeKey, child.HasParameter, child.Parameter);
                        break;
                    case RtfNodeType.Text:
                        _parser.RtfText(child.NodeKey);
                        break;
                }
            }
        }
    }
}
