using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace NorvaLia.PrireLia
{
    /// <summary>
    /// One command shown by several UI items (buttons, menu items): a click on any item runs the
    /// execute handler, and the update handler decides Enabled, which is copied to every item.
    /// </summary>
    public class Command
    {
        public delegate void ExecuteHandler(Command cmd);
        public delegate void UpdateHandler(Command cmd);

        public readonly string Tag;
        public readonly CommandInstanceList CommandInstances;
        readonly ExecuteHandler m_execute;
        readonly UpdateHandler m_update;
        bool m_enabled = true;

        public Command(string tag, ExecuteHandler execute, UpdateHandler update)
        {
            Tag = tag;
            m_execute = execute;
            m_update = update;
            CommandInstances = new CommandInstanceList(this);
        }

        public bool Enabled
        {
            get { return m_enabled; }
            set
            {
                m_enabled = value;
                foreach (object item in CommandInstances)
                {
                    if (item is Control)
                        ((Control)item).Enabled = value;
                    else if (item is ToolStripItem)
                        ((ToolStripItem)item).Enabled = value;
                }
            }
        }

        internal void Execute(object sender, EventArgs e)
        {
            if (m_execute != null)
                m_execute(this);
        }

        internal void Update()
        {
            if (m_update != null)
                m_update(this);
        }
    }

    /// <summary>
    /// The UI items of one command; adding an item hooks its Click.
    /// </summary>
    public class CommandInstanceList : List<object>
    {
        readonly Command m_command;

        internal CommandInstanceList(Command command)
        {
            m_command = command;
        }

        public new void Add(object item)
        {
            if (item is Control)
                ((Control)item).Click += m_command.Execute;
            else if (item is ToolStripItem)
                ((ToolStripItem)item).Click += m_command.Execute;
            base.Add(item);
        }

        public void Add(object[] items)
        {
            foreach (object item in items)
                Add(item);
        }
    }

    public class CommandsList : List<Command>
    {
        public Command this[string tag]
        {
            get { return Find(c => c.Tag == tag); }
        }
    }

    /// <summary>
    /// Runs the update handlers of its commands whenever the application goes idle; stops when
    /// the items of a command are disposed (their form has closed).
    /// </summary>
    public class CommandManager
    {
        public readonly CommandsList Commands = new CommandsList();

        public CommandManager()
        {
            Application.Idle += OnIdle;
        }

        void OnIdle(object sender, EventArgs e)
        {
            foreach (Command cmd in Commands)
            {
                if (cmd.CommandInstances.Exists(i => i is Control && ((Control)i).IsDisposed))
                {
                    Application.Idle -= OnIdle;
                    return;
                }
                cmd.Update();
            }
        }
    }
}
