// Stands in for Word's program (its window and its COM add-in and ribbon hosting): opens the document named on
// the command line, loads the add-in PelviVan.Connect through IDTExtensibility2 as Word does at start-up, shows
// the add-in's customUI as plain buttons whose callbacks it calls by name (as Office does), and shows the
// document's text with each play control as "[>name time]"; a click on one is a click on the control.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using Extensibility;
using Word = Microsoft.Office.Interop.Word;

namespace WordHost
{
    /// <summary>
    /// A form driving one Word automation instance loads the add-in and turns its customUI into a
    /// flat row of WinForms controls, whose state comes from the actions kept in m_refresh. It
    /// redraws the document text after each callback and whenever the text has changed while idle.
    /// m_map ties the shown characters back to document positions, so cursor moves and clicks reach
    /// Word's selection and the play controls.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(new HostForm(args.Length > 0 ? args[0] : null));
        }
    }

    class HostForm : Form
    {
        private static object s_missing = Type.Missing;
        private readonly Word.Application m_word = new Word.Application();
        private readonly FlowLayoutPanel m_ribbon = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
        private readonly RichTextBox m_text = new RichTextBox { Dock = DockStyle.Fill, ReadOnly = true, HideSelection = false };
        private readonly ToolTip m_tips = new ToolTip();
        /// <summary>Per ribbon control: asks its get* callbacks again (what Invalidate makes Office do).</summary>
        private readonly List<Action> m_refresh = new List<Action>();
        /// <summary>Document position of each character shown, and one past the end.</summary>
        private readonly List<int> m_map = new List<int>();
        /// <summary>Shown start and length of each control's "[>name time]".</summary>
        private readonly Dictionary<int, KeyValuePair<int, Word.InlineShape>> m_controls = new Dictionary<int, KeyValuePair<int, Word.InlineShape>>();
        private IDTExtensibility2 m_addin;
        /// <summary>The document text last shown.</summary>
        private string m_shown;
        private Array m_custom = new object[0];
        private string m_loadImage;

        public HostForm(string fileName)
        {
            Text = "WordHost";
            Size = new Size(900, 600);
            Controls.Add(m_text);
            Controls.Add(m_ribbon);
            // What the add-in writes outside a ribbon click (a form's result) shows once the host is idle again.
            Application.Idle += delegate
            {
                try
                {
                    if (!IsDisposed && m_word.ActiveDocument.Content.Text != m_shown)
                        ShowDocument();
                }
                catch (COMException)
                {
                }
            };
            if (fileName != null)
            {
                object file = fileName;
                m_word.Documents.Open(ref file, ref s_missing, ref s_missing, ref s_missing, ref s_missing, ref s_missing,
                    ref s_missing, ref s_missing, ref s_missing, ref s_missing, ref s_missing, ref s_missing);
            }
            else
            {
                m_word.Documents.Add(ref s_missing, ref s_missing, ref s_missing, ref s_missing);
            }
            var save = new Button { Text = "Save", AutoSize = true };
            save.Click += (s, e) => Try(() => m_word.ActiveDocument.Save());
            m_ribbon.Controls.Add(save);
            m_text.MouseUp += (s, e) => SyncSelection(true);
            m_text.KeyUp += (s, e) => SyncSelection(false);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Try(() =>
            {
                Type type = Assembly.Load("PelviVan").GetExportedTypes()
                    .First(t => t.GetCustomAttributes(typeof(ProgIdAttribute), false).Cast<ProgIdAttribute>().Any(p => p.Value == "PelviVan.Connect"));
                m_addin = (IDTExtensibility2)Activator.CreateInstance(type);
                m_addin.OnConnection(m_word, ext_ConnectMode.ext_cm_Startup, null, ref m_custom);
                m_addin.OnAddInsUpdate(ref m_custom);
                m_addin.OnStartupComplete(ref m_custom);
                string xml = (string)Call("GetCustomUI", "Microsoft.Word.Document");
                if (!string.IsNullOrEmpty(xml))
                {
                    XElement customUI = XElement.Parse(xml);
                    m_loadImage = (string)customUI.Attribute("loadImage");
                    Build(customUI, () => true);
                    if (customUI.Attribute("onLoad") != null)
                    {
                        // The IRibbonUI: Invalidate and InvalidateControl ask every control again, after the current call.
                        Call((string)customUI.Attribute("onLoad"), (Func<string, object[], object>)((member, a) =>
                        {
                            BeginInvoke(new Action(() => m_refresh.ForEach(r => r())));
                            return null;
                        }));
                    }
                    m_refresh.ForEach(r => r());
                }
            });
            ShowDocument();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            foreach (Word.Document doc in m_word.Documents)
            {
                if (!doc.Saved)
                {
                    DialogResult answer = MessageBox.Show(this, "Save the changes to " + doc.Name + "?", Text, MessageBoxButtons.YesNoCancel);
                    if (answer == DialogResult.Cancel)
                    {
                        e.Cancel = true;
                        return;
                    }
                    if (answer == DialogResult.Yes)
                    {
                        Try(doc.Save);
                    }
                }
                object no = false;
                Try(() => doc.Close(ref no, ref s_missing, ref s_missing));
            }
            if (m_addin != null)
            {
                Try(() => m_addin.OnBeginShutdown(ref m_custom));
                Try(() => m_addin.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref m_custom));
            }
            base.OnFormClosing(e);
        }

        /// <summary>One WinForms control per customUI control; groups and other containers just pass on their visibility.</summary>
        private void Build(XElement parent, Func<bool> parentVisible)
        {
            foreach (XElement c in parent.Elements())
            {
                Func<bool> visible = () => parentVisible() && (string)c.Attribute("visible") != "false" && Get(c, "getVisible", true);
                string onAction = (string)c.Attribute("onAction");
                // Tabs and other containers are flattened into one row. Separators are not drawn,
                // and lists offer only the items written in the XML; unlike Office, this stub
                // never asks the dynamic item callbacks such as getItemCount or getItemLabel.
                switch (c.Name.LocalName)
                {
                    case "button":
                        var button = new Button { AutoSize = true, TextImageRelation = TextImageRelation.ImageAboveText };
                        button.Click += (s, e) => Command(onAction, c);
                        Add(c, button, visible);
                        break;
                    case "toggleButton":
                        var toggle = new CheckBox { AutoSize = true, Appearance = Appearance.Button, AutoCheck = false, TextImageRelation = TextImageRelation.ImageAboveText };
                        toggle.Click += (s, e) => Command(onAction, c, !toggle.Checked);
                        Add(c, toggle, visible);
                        m_refresh.Add(() => toggle.Checked = Get(c, "getPressed", false));
                        break;
                    case "dropDown":
                    // A comboBox here gets onAction with the item id and index, as a dropDown
                    // does, whereas Office calls a comboBox's onChange with its text.
                    case "comboBox":
                        var items = c.Elements().Where(i => i.Name.LocalName == "item").ToList();
                        var list = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
                        list.Items.AddRange(items.Select(i => (object)((string)i.Attribute("label") ?? (string)i.Attribute("id"))).ToArray());
                        list.SelectionChangeCommitted += (s, e) => Command(onAction, c, (string)items[list.SelectedIndex].Attribute("id"), list.SelectedIndex);
                        Add(c, list, visible);
                        m_refresh.Add(() => list.SelectedIndex = items.FindIndex(i => (string)i.Attribute("id") == Get(c, "getSelectedItemID", (string)null)));
                        break;
                    case "editBox":
                        var edit = new TextBox { Width = 160 };
                        edit.Leave += (s, e) => Command((string)c.Attribute("onChange"), c, edit.Text);
                        Add(c, edit, visible);
                        m_refresh.Add(() => edit.Text = Get(c, "getText", string.Empty));
                        break;
                    case "separator":
                    case "item":
                        break;
                    case "group":
                        Add(c, new Label { AutoSize = true, Padding = new Padding(8, 6, 0, 0) }, visible);
                        Build(c, visible);
                        break;
                    default:
                        Build(c, visible);
                        break;
                }
            }
        }

        private void Add(XElement c, Control control, Func<bool> visible)
        {
            string image = (string)c.Attribute("image");
            if (image != null && m_loadImage != null && control is ButtonBase)
            {
                ((ButtonBase)control).Image = Call(m_loadImage, image) as Image;
            }
            // Buttons show their label; a group, list or edit box has its label before it.
            Control label = control is ButtonBase || control is Label ? control : new Label { AutoSize = true, Padding = new Padding(0, 6, 0, 0) };
            if (label != control)
                m_ribbon.Controls.Add(label);
            m_ribbon.Controls.Add(control);
            m_refresh.Add(() =>
            {
                label.Visible = control.Visible = visible();
                control.Enabled = Get(c, "getEnabled", (string)c.Attribute("enabled") != "false");
                label.Text = Get(c, "getLabel", (string)c.Attribute("label") ?? (string)c.Attribute("id")) + (control is ButtonBase ? "" : ":");
                m_tips.SetToolTip(control, Get(c, "getScreentip", (string)c.Attribute("screentip")));
            });
        }

        /// <summary>A control's get* callback when it names one, else the default.</summary>
        private T Get<T>(XElement c, string callback, T value)
        {
            string name = (string)c.Attribute(callback);
            if (name != null)
            {
                object result = Call(name, c);
                return result is T ? (T)result : value;
            }
            return value;
        }

        private void Command(string callback, params object[] args)
        {
            if (callback != null)
            {
                Call(callback, args);
                ShowDocument();
            }
        }

        /// <summary>
        /// Calls the add-in's callback by name; an XElement argument becomes the IRibbonControl of that control,
        /// and a Func argument the object answering for the parameter's interface (both made for the add-in's own
        /// parameter types). A failing callback is only reported on stderr, as Office ignores it.
        /// </summary>
        private object Call(string name, params object[] args)
        {
            try
            {
                MethodInfo method = m_addin.GetType().GetMethod(name);
                ParameterInfo[] parameters = method.GetParameters();
                for (int i = 0; i < args.Length; i++)
                {
                    var c = args[i] as XElement;
                    var answer = args[i] as Func<string, object[], object>;
                    if (c != null)
                    {
                        // Only Id and Tag answer; any other member, Context included, gives null
                        // in this stub, whereas Office passes the window the control was used in.
                        answer = (member, a) => member == "get_Id" ? (string)c.Attribute("id") : member == "get_Tag" ? (string)c.Attribute("tag") : null;
                    }
                    if (answer != null)
                    {
                        args[i] = new Late(parameters[i].ParameterType, answer).GetTransparentProxy();
                    }
                }
                return method.Invoke(m_addin, args);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Callback {0}: {1}", name, (e.InnerException ?? e).Message);
                return null;
            }
        }

        private void Try(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                MessageBox.Show(this, e.Message, "WordHost", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>The active document's text, each control as "[>name time]", the cursor where Word's selection is.</summary>
        private void ShowDocument()
        {
            m_map.Clear();
            m_controls.Clear();
            var sb = new StringBuilder();
            Word.Document doc;
            try
            {
                doc = m_word.ActiveDocument;
            }
            catch (COMException)
            {
                m_text.Text = string.Empty;
                return;
            }
            string text = m_shown = doc.Content.Text;
            int k = 0;
            for (int i = 0; i < text.Length; i++)
            {
                string shown = text[i].ToString();
                if (text[i] == '\r')
                {
                    shown = "\n";
                }
                else if (text[i] == '\u0001')
                {
                    Word.InlineShape shape = doc.InlineShapes.Item(++k);
                    var ctrl = shape.OLEFormat.Object as WelroRex.IHCPlayControl;
                    shown = ctrl == null ? "[>]" : "[>" + ctrl.Name + " " + DateTime.FromFileTimeUtc((long)ctrl.Time).ToString("HH:mm:ss") + "]";
                    m_controls[sb.Length] = new KeyValuePair<int, Word.InlineShape>(shown.Length, shape);
                }
                sb.Append(shown);
                m_map.AddRange(Enumerable.Repeat(i, shown.Length));
            }
            m_map.Add(text.Length);
            Text = "WordHost - " + doc.Name;
            m_text.Text = sb.ToString();
            int start = m_map.IndexOf(m_word.Selection.Start), end = m_map.IndexOf(m_word.Selection.End);
            m_text.Select(start, end - start);
        }

        /// <summary>The cursor moved in the text: Word's selection follows; a click inside a control clicks it.</summary>
        private void SyncSelection(bool click)
        {
            Try(() =>
            {
                int start = Math.Min(m_text.SelectionStart, m_map.Count - 1), end = Math.Min(start + m_text.SelectionLength, m_map.Count - 1);
                m_word.Selection.SetRange(m_map[start], m_map[end]);
                foreach (KeyValuePair<int, KeyValuePair<int, Word.InlineShape>> control in m_controls)
                {
                    if (click && start == end && start > control.Key && start < control.Key + control.Value.Key)
                    {
                        control.Value.Value.OLEFormat.DoVerb(ref s_missing);
                    }
                }
            });
        }
    }

    /// <summary>An object for one of the add-in's interfaces (IRibbonControl, IRibbonUI) answering by member name.</summary>
    class Late : RealProxy
    {
        private readonly Func<string, object[], object> m_call;

        public Late(Type type, Func<string, object[], object> call) : base(type)
        {
            m_call = call;
        }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            return new ReturnMessage(m_call(call.MethodName, call.Args), null, 0, call.LogicalCallContext, call);
        }
    }
}
