/*
 * Property page for two integer options that place the add-in's commands in Word: ribbon or
 * toolbar, and whether the toolbar takes its own top row. Options read as true when non-zero and
 * are written as 1 or 0. IsDirty is recomputed from the controls on each change, and Apply writes
 * only when the page is dirty.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NorvaLia;

namespace Configurator
{
    /// <summary>
    /// How the add-in shows its commands in Word: the ribbon tab (ViewWord2007, read by the
    /// add-in as InlineShape) or the toolbar, and whether the toolbar always goes to a new row at
    /// the top (DCRToolBarPositionMode) instead of its saved place.
    /// </summary>
    public class PageView : PropertyPage
    {
        private RadioButton radioButtonRibbon;
        /// <summary>
        /// The toolbar choice is stored only as the ribbon button being unchecked. Both buttons sit
        /// in one group box, so choosing the toolbar unchecks the ribbon button, and its
        /// CheckedChanged updates IsDirty.
        /// </summary>
        private RadioButton radioButtonToolbar;
        private CheckBox checkBoxToolbarNewRow;

        public PageView()
        {
            InitializeComponent();
        }

        public override bool Apply()
        {
            if (!IsDirty)
                return true;
            Options.m_intOpts[OptionsValue.ovViewWord2007] = radioButtonRibbon.Checked ? 1 : 0;
            Options.m_intOpts[OptionsValue.DCRToolBarPositionMode] = checkBoxToolbarNewRow.Checked ? 1 : 0;
            IsDirty = false;
            return true;
        }

        public override void ReLoadAfterImport()
        {
            PageView_Load(null, null);
        }

        public override void UpdateDirty()
        {
            IsDirty = radioButtonRibbon.Checked != (Options.m_intOpts[OptionsValue.ovViewWord2007] != 0)
                || checkBoxToolbarNewRow.Checked != (Options.m_intOpts[OptionsValue.DCRToolBarPositionMode] != 0);
        }

        private void PageView_Load(object sender, EventArgs e)
        {
            radioButtonRibbon.Checked = Options.m_intOpts[OptionsValue.ovViewWord2007] != 0;
            // The checkbox sits outside the group box, so it is not part of the radio pair.
            radioButtonToolbar.Checked = !radioButtonRibbon.Checked;
            checkBoxToolbarNewRow.Checked = Options.m_intOpts[OptionsValue.DCRToolBarPositionMode] != 0;
            UpdateDirty();
        }

        private void UpdateDirtyAsHandler(object sender, EventArgs e)
        {
            UpdateDirty();
        }

        private void InitializeComponent()
        {
            GroupBox groupBoxCommands = new GroupBox();
            this.radioButtonRibbon = new RadioButton();
            this.radioButtonToolbar = new RadioButton();
            this.checkBoxToolbarNewRow = new CheckBox();
            this.SuspendLayout();
            // 
            // groupBoxCommands
            // 
            groupBoxCommands.Controls.Add(this.radioButtonRibbon);
            groupBoxCommands.Controls.Add(this.radioButtonToolbar);
            groupBoxCommands.Location = new Point(3, 3);
            groupBoxCommands.Size = new Size(520, 80);
            groupBoxCommands.Text = "Commands in Word";
            // 
            // radioButtonRibbon
            // 
            this.radioButtonRibbon.AutoSize = true;
            this.radioButtonRibbon.Location = new Point(10, 22);
            this.radioButtonRibbon.Name = "radioButtonRibbon";
            this.radioButtonRibbon.TabIndex = 0;
            this.radioButtonRibbon.Text = "On a ribbon tab (Word 2007 and later)";
            this.radioButtonRibbon.CheckedChanged += new EventHandler(this.UpdateDirtyAsHandler);
            // 
            // radioButtonToolbar
            // 
            this.radioButtonToolbar.AutoSize = true;
            this.radioButtonToolbar.Location = new Point(10, 48);
            this.radioButtonToolbar.Name = "radioButtonToolbar";
            this.radioButtonToolbar.TabIndex = 1;
            this.radioButtonToolbar.Text = "On a toolbar";
            // 
            // checkBoxToolbarNewRow
            // 
            this.checkBoxToolbarNewRow.AutoSize = true;
            this.checkBoxToolbarNewRow.Location = new Point(13, 95);
            this.checkBoxToolbarNewRow.Name = "checkBoxToolbarNewRow";
            this.checkBoxToolbarNewRow.TabIndex = 2;
            this.checkBoxToolbarNewRow.Text = "Always show the toolbar at the top, in a row of its own";
            this.checkBoxToolbarNewRow.CheckedChanged += new EventHandler(this.UpdateDirtyAsHandler);
            // 
            // PageView
            // 
            this.Controls.Add(groupBoxCommands);
            this.Controls.Add(this.checkBoxToolbarNewRow);
            this.Name = "PageView";
            this.Size = new Size(530, 130);
            this.Load += new EventHandler(this.PageView_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
