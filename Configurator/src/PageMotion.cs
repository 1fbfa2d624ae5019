/*
 * Shows a list of action names loaded from Options.DeputiesFile in a one-column grid, lets the
 * user add, rename, delete and reorder them, and lets them choose manual or alphabetic order. The
 * grid is the working copy. SaveCurrentToArray rebuilds _actions from the grid rows, and
 * UpdateDirty compares that list's serialized text and the chosen sort mode against a baseline
 * taken at load to set IsDirty. Apply stores the sort mode in Options.m_intOpts, copies the grid,
 * calls Parent.SaveXML and takes a new baseline on success. Buttons, context menu and keyboard
 * shortcuts all lead to the same Add, Edit, Delete and Move methods, and each of those checks its
 * button's Enabled state first.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using NorvaLia;
using static NorvaLia.EZ_Std;
using Configurator.Properties;
using Action = NorvaLia.Action;

namespace Configurator
{
    public class PageMotion : PropertyPage
    {
        /// <summary>
        /// Working list of actions. It is rebuilt from the grid rows by SaveCurrentToArray, so
        /// between dirty checks it can lag behind edits still in the grid.
        /// </summary>
        private ActionList _actions = new ActionList();
        /// <summary>
        /// Serialized action list used as the dirty baseline. It is set in PageMotion_Load and
        /// again after a successful Apply.
        /// </summary>
        private string _original = string.Empty;
        /// <summary>
        /// Saved sort mode as an int from Options.SortingTypesActions. UpdateDirty compares it with
        /// the radio buttons, and Apply overwrites it.
        /// </summary>
        private int _sortTypeActions = (int)Options.SortingTypesActions.Manual;

        /// <summary>
        /// Counter, not a flag, so nested guarded blocks stay suppressed until the outermost one
        /// leaves. While above zero, UpdateDirty ignores events raised by code filling the
        /// controls.
        /// </summary>
        private int _internalUpdate = 0; //used for grid/edit boxes

        /// <summary>
        /// Container that owns the context menu and the tooltip, so Dispose releases them together.
        /// </summary>
        private IContainer components;
        private Button buttonAddAction;
        private Button buttonEditAction;
        private Button buttonDeleteAction;
        private LinkLabel linkLabelReadOnly;
        private DataGridViewEx dataGridActions;
        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem addActionToolStripMenuItem;
        private ToolStripMenuItem editActionToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem deleteActionToolStripMenuItem;
        private DataGridViewTextBoxColumn ColumnActions;
        private Panel panel1;
        private Label label1;
        private RadioButton radioButtActiOrdSorted;
        private RadioButton radioButtActiOrdManual;
        private Button buttonUp;
        private Button buttonDown;
        private ToolTip toolTip;

        //---------------------------------------------------------------
        public PageMotion()
        {
            // Grid and radio-button events raised during setup must not mark the page dirty.
            using (new OnEnterAndLeave(new FuncWithoutParms(() => { _internalUpdate++; }),
                new FuncWithoutParms(() => { _internalUpdate--; })))
            {
                // Builds every control before the list is loaded, so the guard also covers events
                // raised while the designer code sets properties.
                InitializeComponent();
                // Gives Actions a filled list even before Load runs; PageMotion_Load reads the
                // file again and fills the grid from it.
                _actions.LoadFromFile(Options.DeputiesFile);
                _actions.SortActionsIfNeed();
            }
        }
        //---------------------------------------------------------------
        public override bool Apply()
        {
            // An unchanged page reports success without writing anything.
            if (!IsDirty)
                return true;

            // With only two radio buttons, any state other than Manual is stored as Alphabetical.
            _sortTypeActions = radioButtActiOrdManual.Checked ? (int)Options.SortingTypesActions.Manual : (int)Options.SortingTypesActions.Alphabetical;
            // The option is set before SaveXML is called below.
            Options.m_intOpts[OptionsValue.DeputiesSortType] = _sortTypeActions;
            // Copy the grid into _actions before the settings are written.
            SaveCurrentToArray();
            // On a failed save, _original and IsDirty stay as they were, so the page remains
            // dirty.
            if (!Parent.SaveXML()) return false;

            // New baseline for UpdateDirty.
            _original = _actions.SaveToString();
            // Cleared only after the save and the new baseline both succeed.
            IsDirty = false;
            return true;
        }
        //---------------------------------------------------------------
        public override void ReLoadAfterImport()
        {
            // A null sender marks a reload rather than the first opening, so the column width is
            // kept.
            PageMotion_Load(null, null); //reload the page
        }
        //---------------------------------------------------------------
        public override bool QueryCancel()
        {
            // An inactive page skips the refresh and keeps its last IsDirty value.
            if (IsActivePage)
                UpdateDirty(); //we need because Listbox reports change only after confirm
            return base.QueryCancel();
        }
        //---------------------------------------------------------------
        public ActionList Actions
        {
            // Returns the live list, not a copy. Its content reflects the grid only as of the last
            // SaveCurrentToArray.
            get { return _actions; }
        } //Actions
        //---------------------------------------------------------------
        public override void UpdateDirty()
        {
            // The guarded blocks in the constructor and PageMotion_Load raise _internalUpdate, so
            // change events fired while filling controls stop here.
            if (_internalUpdate > 0) return; //we doing it here

            // A changed sort mode already makes the page dirty, so the serialized comparison below
            // runs only when the mode is unchanged.
            bool modified = (radioButtActiOrdManual.Checked ? (int)Options.SortingTypesActions.Manual : (int)Options.SortingTypesActions.Alphabetical) != _sortTypeActions;

            // In alphabetic mode the grid is re-sorted on every change check, so a renamed or
            // added entry moves to its place at once. Clearing CurrentCell before restoring it
            // makes the grid take the same cell again at its new sorted position.
            if (radioButtActiOrdSorted.Checked)
            {
                // Keeps the cell object itself, which after sorting sits at a new row index. For
                // example, a new row named after the others moves from the top to its sorted
                // place, and the grid follows it there.
                DataGridViewCell currCell = dataGridActions.CurrentCell;
                // ColumnActions is NotSortable, so sorting happens only here in code and never
                // from a header click.
                dataGridActions.Sort(ColumnActions, ListSortDirection.Ascending);
                dataGridActions.CurrentCell = null;
                dataGridActions.CurrentCell = currCell;
            }
            // _actions is rebuilt from the grid on every check, so it always follows the grid
            // order.
            SaveCurrentToArray();
            // Comparing serialized text against the loaded baseline catches renames, additions,
            // deletions and reordering alike.
            if (!modified)
                modified = _actions.SaveToString() != _original;

            // Overwrites IsDirty on every check, so an edit that is undone clears the flag again.
            IsDirty = modified;
            // The buttons are refreshed on every check because deletions and mode changes alter
            // the row count and which moves are allowed.
            UpdateButtons();
        }
        //---------------------------------------------------------------
        private void EditAction()
        {
            // Keyboard and menu paths go through the button state, so read-only and empty-list
            // rules apply to them too.
            if (!buttonEditAction.Enabled) return;

            // Focus comes first so the editor opens in the grid. The grid's EditMode is
            // EditProgrammatically, so editing starts only through calls such as BeginEdit.
            dataGridActions.Focus();
            // false keeps the current name and does not select it, unlike AddAction.
            dataGridActions.BeginEdit(false);
        } //EditAction
        //---------------------------------------------------------------
        private void DeleteAction()
        {
            if (!buttonDeleteAction.Enabled) return;
            // With no current cell nothing is targeted, so no question is asked.
            if (dataGridActions.CurrentCell == null) return;

            // The grid uses FullRowSelect, so the selection is held as whole rows.
            DataGridViewSelectedRowCollection sel = dataGridActions.SelectedRows;

            // Several rows get the plural question; a single row is named, with a null value shown
            // as empty.
            if (MessageBoxEx.Show(this, sel.Count > 1 ? Resources.QuestDeleteActionsInConfig :
                string.Format(Resources.QuestDeleteActionInConfig, sel[0].Cells[0].Value == null ? string.Empty : sel[0].Cells[0].Value.ToString()),
                Program.ApplicationName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;

            foreach (DataGridViewRow row in sel)
            {
                dataGridActions.Rows.Remove(row);
            }
            // A single call after all removals rebuilds _actions, compares it with the baseline
            // and refreshes the buttons.
            UpdateDirty();
        }
        //---------------------------------------------------------------
        private void AddAction()
        {
            if (!buttonAddAction.Enabled) return;

            dataGridActions.Focus();
            // Rows.Add returns the index of the appended row; with three rows present it returns
            // 3.
            int row = dataGridActions.Rows.Add(new object[] { Resources.ActionNewItem });
            dataGridActions.ClearSelection();
            // Column 0 is the grid's only column.
            dataGridActions.CurrentCell = dataGridActions[0, row];
            // Rows.Add does not raise CellValueChanged, so the dirty check is run by hand. In
            // alphabetic mode this sorts the new row into place before editing starts.
            dataGridActions_CellValueChanged(null, null);
            // A sole row may already be current, so setting CurrentCell does not select it again
            // after ClearSelection.
            if (dataGridActions.RowCount == 1)
                dataGridActions.CurrentRow.Selected = true;
            // selectAll is true so typing replaces the default name; EditAction keeps the existing
            // text.
            dataGridActions.BeginEdit(true);

        } //AddAction
        //---------------------------------------------------------------
        void UpdateButtons()
        {
            // An empty grid or read-only mode disables Delete and Edit; adding needs only write
            // access.
            buttonDeleteAction.Enabled = !Program.ReadOnly && dataGridActions.RowCount > 0;
            buttonEditAction.Enabled = !Program.ReadOnly && dataGridActions.RowCount > 0;
            buttonAddAction.Enabled = !Program.ReadOnly;
            // Moving is offered only in manual order, since alphabetic order would re-sort at
            // once.
            buttonUp.Enabled = !Program.ReadOnly && radioButtActiOrdManual.Checked && CanMoveGridSelUpDown(dataGridActions, -1);
            buttonDown.Enabled = !Program.ReadOnly && radioButtActiOrdManual.Checked && CanMoveGridSelUpDown(dataGridActions, +1);
        } //UpdateButtons
        //---------------------------------------------------------------
        private void SaveCurrentToArray()
        {
            // Clearing first makes the list match the grid exactly, in row order. An empty grid
            // gives an empty list.
            _actions.Clear();
            foreach (DataGridViewRow row in dataGridActions.Rows)
            {
                // Cells with a null value are stored as empty names.
                _actions.Add(new Action(row.Cells[0].Value == null ? string.Empty : row.Cells[0].Value.ToString()));
            }
        } //SaveCurrentToArray
        //---------------------------------------------------------------
        private void MoveActionUpDown(Button butt)
        {
            // Alt+Up and Alt+Down also pass through here, so the read-only and manual-order rules
            // apply to them too.
            if (!butt.Enabled) return;
            // -1 moves the selection up, +1 down.
            MoveGridSelUpDown(dataGridActions, butt == buttonUp ? -1 : 1);
            // Reordering changes the serialized text, so the page becomes dirty unless the move
            // restores the baseline order.
            UpdateDirty();
        }
        //---------------------------------------------------------------
        void PageMotion_Load(object sender, System.EventArgs e)
        {
            // In the designer no file is read and no rows are filled.
            if (DesignMode) return;

            using (new OnEnterAndLeave(new FuncWithoutParms(() => { _internalUpdate++; }),
                new FuncWithoutParms(() => { _internalUpdate--; })))
            {
                toolTip.SetToolTip(buttonDown, Resources.TooltipGroupsMoveDown);
                toolTip.SetToolTip(buttonUp, Resources.TooltipGroupsMoveUp);

                // The list is re-read on every load, including a reload after import.
                _actions.LoadFromFile(Options.DeputiesFile);
                _actions.SortActionsIfNeed();
                // Baseline snapshot taken after sorting, so a load that only sorts does not count
                // as a change.
                _original = _actions.SaveToString();

                // Setting the radio buttons raises CheckedChanged; the counter keeps that from
                // marking the page dirty.
                _sortTypeActions = Options.m_intOpts[OptionsValue.DeputiesSortType];
                // Any stored value other than Alphabetical selects Manual.
                if (_sortTypeActions == (int)Options.SortingTypesActions.Alphabetical)
                    radioButtActiOrdSorted.Checked = true;
                else
                    radioButtActiOrdManual.Checked = true;

                // Cleared first so a reload after import does not append to the old rows.
                dataGridActions.Rows.Clear();
                foreach (Action action in _actions)
                {
                    // One row per action, with its name in column 0.
                    dataGridActions.Rows.Add(new object[]{action.Name});
                }
                if (dataGridActions.RowCount > 0)
                {
                    // Selecting the first row gives Up and Down a target when UpdateButtons runs
                    // below.
                    dataGridActions.Rows[0].Selected = true;
                }
                if (sender != null)
                {
                    //this is the opening of the Page ... doing refresh sizing ...
                    dataGridActions.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
                    // Fill then None sizes the column to the grid once and then leaves the width
                    // to the user.
                    dataGridActions.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
                }
                // In read-only mode the link is shown, the grid and its column refuse edits, and
                // the sort choice is locked.
                linkLabelReadOnly.Visible = Program.ReadOnly;
                ColumnActions.ReadOnly = Program.ReadOnly;
                dataGridActions.ReadOnly = Program.ReadOnly;
                radioButtActiOrdSorted.Enabled = !Program.ReadOnly;
                radioButtActiOrdManual.Enabled = !Program.ReadOnly;

                UpdateButtons();
                // Cleared last, after all filling, because the guard kept UpdateDirty from running
                // during it.
                IsDirty = false;
            }
        } //PageMotion_Load
        //---------------------------------------------------------------
        private void linkLabelReadOnly_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Marks the link as visited before showing the explanation.
            linkLabelReadOnly.LinkVisited = true;
            MessageBoxEx.Show(this, Resources.DeputiesFileError, Program.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Information);
        } //linkLabelReadOnly_LinkClicked
        //---------------------------------------------------------------
        private void dataGridActions_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // A header double-click has RowIndex -1 and is handled by the column-header handler
            // instead.
            if (e.RowIndex < 0) return;
            // The grid itself stays read-only when Program.ReadOnly is set, so this does not start
            // editing there.
            dataGridActions.BeginEdit(false);
        }
        //---------------------------------------------------------------
        private void dataGridActions_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
        }
        //---------------------------------------------------------------
        private void dataGridActions_ColumnHeaderMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // The widths are measured by switching the auto-size mode three times and reading the
            // column width after each switch.
            int widthOrig = ColumnActions.Width;

            // AllCells sizes the column to fit its longest name.
            dataGridActions.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            int widthCalc = ColumnActions.Width;

            // Fill sizes the column to the grid's available width.
            dataGridActions.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            int widthMax = ColumnActions.Width;

            // None lets the width assigned below stay in place.
            dataGridActions.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
            // Use the fill width if the content fits, else the wider of the current and content
            // widths. Fill 450 and content 300 gives 450; content 600 with current 500 gives 600,
            // with current 700 gives 700.
            ColumnActions.Width = widthMax >= widthCalc ? widthMax : (widthOrig >= widthCalc ? widthOrig : widthCalc);
        }
        //---------------------------------------------------------------
        private void buttonAddAction_Click(object sender, EventArgs e)
        {
            AddAction();
        }
        //---------------------------------------------------------------
        private void buttonEditAction_Click(object sender, EventArgs e)
        {
            EditAction();
        }
        //---------------------------------------------------------------
        private void buttonDeleteAction_Click(object sender, EventArgs e)
        {
            DeleteAction();
        }
        //---------------------------------------------------------------
        private void radioButtActiOrd_CheckedChanged(object sender, EventArgs e)
        {
            UpdateDirty();
        }
        //---------------------------------------------------------------
        private void dataGridActions_SelectionChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }
        //---------------------------------------------------------------
        private void contextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // Discards an edit in progress before the menu acts on the grid.
            dataGridActions.CancelEdit();

            // Menu items copy the button states, so read-only and empty-grid rules hold in the
            // menu too.
            addActionToolStripMenuItem.Enabled = buttonAddAction.Enabled;
            editActionToolStripMenuItem.Enabled = buttonEditAction.Enabled;
            deleteActionToolStripMenuItem.Enabled = buttonDeleteAction.Enabled;

            // Mouse-opened menus keep the location the strip already has.
            Point location = contextMenuStrip.Location;
            // When IsKeyboardPopup is set, the menu opens under the current cell rather than at
            // its default location.
            if (dataGridActions.IsKeyboardPopup && dataGridActions.CurrentCell != null)
            {
                Rectangle rect = dataGridActions.GetCellDisplayRectangle(0, dataGridActions.CurrentCell.RowIndex, true);
                // Converted to screen coordinates because Show takes a screen point; the menu
                // opens at the cell's lower left corner.
                rect = dataGridActions.RectangleToScreen(rect);
                location = new Point(rect.Left, rect.Bottom);
            }
            // Shown at the chosen point, which for a keyboard popup is the one worked out above.
            contextMenuStrip.Show(location);
        } //contextMenuStrip_Opening
        //---------------------------------------------------------------
        private void dataGridActions_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // A read-only grid never marks the page dirty.
            if (!Program.ReadOnly) UpdateDirty();
        }
        //---------------------------------------------------------------
        private void buttonUpDown_Click(object sender, EventArgs e)
        {
            // Both buttonUp and buttonDown are wired to this handler, and MoveActionUpDown picks
            // the direction by comparing the sender with buttonUp.
            MoveActionUpDown((Button)sender);
        }
        //---------------------------------------------------------------
        private void dataGridActions_KeyDown(object sender, KeyEventArgs e)
        {
            // Shortcuts match those shown in the context menu; keys are marked handled only when
            // acted on.
            switch (e.KeyCode)
            {
                // Alt+Up moves the selection up; plain arrows fall through to normal grid
                // navigation.
                case Keys.Up:
                    if (e.Modifiers == Keys.Alt)
                    {
                        MoveActionUpDown(buttonUp);
                        e.Handled = true;
                    }
                    break;
                // Alt+Down moves the selection down, the reverse of Alt+Up above.
                case Keys.Down:
                    if (e.Modifiers == Keys.Alt)
                    {
                        MoveActionUpDown(buttonDown);
                        e.Handled = true;
                    }
                    break;
                case Keys.I:
                    if (e.Modifiers == Keys.Control)
                    {
                        AddAction();
                        e.Handled = true;
                    }
                    break;
                case Keys.F2:
                    // F2 starts editing only when pressed without modifiers.
                    if (e.Modifiers == Keys.None)
                    {
                        EditAction();
                        e.Handled = true;
                    }
                    break;
                // Ctrl+D deletes the selected actions after the confirmation in DeleteAction.
                case Keys.D:
                    if (e.Modifiers == Keys.Control)
                    {
                        DeleteAction();
                        e.Handled = true;
                    }
                    break;
            }
        } //dataGridActions_KeyDown
        //---------------------------------------------------------------
        private void dataGridActions_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Left clicks are left to the grid's normal handling.
            if (e.Button == MouseButtons.Right)
            {
                // Right-click on the current row keeps the existing multi-row selection for the
                // context menu.
                if (dataGridActions.CurrentCell != null &&
                    dataGridActions.CurrentCell.RowIndex == e.RowIndex)
                {
                    return; //make no change
                }
                // Commit any pending edit before the current row changes.
                dataGridActions.EndEdit();
                // Header clicks have a negative index and leave the current cell alone.
                if (e.ColumnIndex >= 0 && e.RowIndex >= 0)
                {
                    // Moving the current cell to column 0 of the clicked row selects that whole
                    // row, so the menu acts on it.
                    dataGridActions.CurrentCell = dataGridActions[0, e.RowIndex];
                }
            }
        }
        //---------------------------------------------------------------
        protected override void Dispose(bool disposing)
        {
            // Releases the menu and tooltip through their container before the base class cleans
            // up.
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }
        //---------------------------------------------------------------
        private void InitializeComponent()
        {
            this.components = new Container();
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PageMotion));
            this.buttonAddAction = new Button();
            this.buttonEditAction = new Button();
            this.buttonDeleteAction = new Button();
            this.linkLabelReadOnly = new LinkLabel();
            this.dataGridActions = new DataGridViewEx();
            this.ColumnActions = new DataGridViewTextBoxColumn();
            this.contextMenuStrip = new ContextMenuStrip(this.components);
            this.addActionToolStripMenuItem = new ToolStripMenuItem();
            this.editActionToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripMenuItem1 = new ToolStripSeparator();
            this.deleteActionToolStripMenuItem = new ToolStripMenuItem();
            this.panel1 = new Panel();
            this.label1 = new Label();
            this.radioButtActiOrdSorted = new RadioButton();
            this.radioButtActiOrdManual = new RadioButton();
            this.buttonUp = new Button();
            this.buttonDown = new Button();
            this.toolTip = new ToolTip(this.components);
            ((ISupportInitialize)this.dataGridActions).BeginInit();
            this.contextMenuStrip.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            //
            // buttonAddAction
            //
            this.buttonAddAction.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.buttonAddAction.Location = new Point(3, 287);
            this.buttonAddAction.Name = "buttonAddAction";
            this.buttonAddAction.Size = new Size(75, 25);
            this.buttonAddAction.TabIndex = 3;
            this.buttonAddAction.Text = "Add action";
            this.buttonAddAction.UseVisualStyleBackColor = true;
            this.buttonAddAction.Click += new EventHandler(this.buttonAddAction_Click);
            //
            // buttonEditAction
            //
            this.buttonEditAction.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.buttonEditAction.Location = new Point(84, 287);
            this.buttonEditAction.Name = "buttonEditAction";
            this.buttonEditAction.Size = new Size(75, 25);
            this.buttonEditAction.TabIndex = 4;
            this.buttonEditAction.Text = "Edit action";
            this.buttonEditAction.UseVisualStyleBackColor = true;
            this.buttonEditAction.Click += new EventHandler(this.buttonEditAction_Click);
            //
            // buttonDeleteAction
            //
            this.buttonDeleteAction.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.buttonDeleteAction.Location = new Point(165, 287);
            this.buttonDeleteAction.Name = "buttonDeleteAction";
            this.buttonDeleteAction.Size = new Size(75, 25);
            this.buttonDeleteAction.TabIndex = 5;
            this.buttonDeleteAction.Text = "Delete action";
            this.buttonDeleteAction.UseVisualStyleBackColor = true;
            this.buttonDeleteAction.Click += new EventHandler(this.buttonDeleteAction_Click);
            //
            // linkLabelReadOnly
            //
            this.linkLabelReadOnly.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.linkLabelReadOnly.AutoSize = true;
            this.linkLabelReadOnly.Location = new Point(219, 0);
            this.linkLabelReadOnly.Name = "linkLabelReadOnly";
            this.linkLabelReadOnly.Size = new Size(255, 17);
            this.linkLabelReadOnly.TabIndex = 0;
            this.linkLabelReadOnly.TabStop = true;
            this.linkLabelReadOnly.Text = "Data is read only. Click here for details.";
            this.linkLabelReadOnly.TextAlign = ContentAlignment.TopRight;
            this.linkLabelReadOnly.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabelReadOnly_LinkClicked);
            //
            // dataGridActions
            //
            this.dataGridActions.AllowUserToAddRows = false;
            this.dataGridActions.AllowUserToDeleteRows = false;
            this.dataGridActions.AllowUserToResizeRows = false;
            this.dataGridActions.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.dataGridActions.BackgroundColor = SystemColors.Window;
            this.dataGridActions.BorderStyle = BorderStyle.Fixed3D;
            this.dataGridActions.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = SystemColors.Control;
            dataGridViewCellStyle1.Font = new Font("Tahoma", 8F);
            dataGridViewCellStyle1.ForeColor = SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = DataGridViewTriState.True;
            this.dataGridActions.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridActions.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridActions.Columns.AddRange(new DataGridViewColumn[] { this.ColumnActions });
            this.dataGridActions.ContextMenuStrip = this.contextMenuStrip;
            this.dataGridActions.EditMode = DataGridViewEditMode.EditProgrammatically;
            this.dataGridActions.GridColor = SystemColors.ControlLight;
            this.dataGridActions.Location = new Point(3, 45);
            this.dataGridActions.Name = "dataGridActions";
            this.dataGridActions.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            this.dataGridActions.RowHeadersVisible = false;
            this.dataGridActions.RowTemplate.Height = 26;
            this.dataGridActions.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridActions.Size = new Size(471, 236);
            this.dataGridActions.StandardTab = true;
            this.dataGridActions.TabIndex = 2;
            this.dataGridActions.CellValueChanged += new DataGridViewCellEventHandler(this.dataGridActions_CellValueChanged);
            this.dataGridActions.ColumnHeaderMouseDoubleClick += new DataGridViewCellMouseEventHandler(this.dataGridActions_ColumnHeaderMouseDoubleClick);
            this.dataGridActions.CellDoubleClick += new DataGridViewCellEventHandler(this.dataGridActions_CellDoubleClick);
            this.dataGridActions.CellMouseDown += new DataGridViewCellMouseEventHandler(this.dataGridActions_CellMouseDown);
            this.dataGridActions.CellPainting += new DataGridViewCellPaintingEventHandler(this.dataGridActions_CellPainting);
            this.dataGridActions.KeyDown += new KeyEventHandler(this.dataGridActions_KeyDown);
            this.dataGridActions.SelectionChanged += new EventHandler(this.dataGridActions_SelectionChanged);
            //
            // ColumnActions
            //
            this.ColumnActions.HeaderText = "Actions";
            this.ColumnActions.Name = "ColumnActions";
            this.ColumnActions.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.ColumnActions.Width = 400;
            //
            // contextMenuStrip
            //
            this.contextMenuStrip.Items.AddRange(new ToolStripItem[] {
                this.addActionToolStripMenuItem,
                this.editActionToolStripMenuItem,
                this.toolStripMenuItem1,
                this.deleteActionToolStripMenuItem});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new Size(211, 76);
            this.contextMenuStrip.Opening += new CancelEventHandler(this.contextMenuStrip_Opening);
            //
            // addActionToolStripMenuItem
            //
            this.addActionToolStripMenuItem.Name = "addActionToolStripMenuItem";
            this.addActionToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+I";
            this.addActionToolStripMenuItem.Size = new Size(210, 22);
            this.addActionToolStripMenuItem.Text = "Add action";
            this.addActionToolStripMenuItem.Click += new EventHandler(this.buttonAddAction_Click);
            //
            // editActionToolStripMenuItem
            //
            this.editActionToolStripMenuItem.Name = "editActionToolStripMenuItem";
            this.editActionToolStripMenuItem.ShortcutKeyDisplayString = "F2";
            this.editActionToolStripMenuItem.Size = new Size(210, 22);
            this.editActionToolStripMenuItem.Text = "Edit action";
            this.editActionToolStripMenuItem.Click += new EventHandler(this.buttonEditAction_Click);
            //
            // toolStripMenuItem1
            //
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new Size(207, 6);
            //
            // deleteActionToolStripMenuItem
            //
            this.deleteActionToolStripMenuItem.Name = "deleteActionToolStripMenuItem";
            this.deleteActionToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+D";
            this.deleteActionToolStripMenuItem.Size = new Size(210, 22);
            this.deleteActionToolStripMenuItem.Text = "Delete action";
            this.deleteActionToolStripMenuItem.Click += new EventHandler(this.buttonDeleteAction_Click);
            //
            // panel1
            //
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.radioButtActiOrdSorted);
            this.panel1.Controls.Add(this.radioButtActiOrdManual);
            this.panel1.Location = new Point(5, 18);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(453, 22);
            this.panel1.TabIndex = 1;
            //
            // label1
            //
            this.label1.AutoSize = true;
            this.label1.Location = new Point(3, 1);
            this.label1.Name = "label1";
            this.label1.Size = new Size(114, 17);
            this.label1.TabIndex = 0;
            this.label1.Text = "Order of Actions:";
            //
            // radioButtActiOrdSorted
            //
            this.radioButtActiOrdSorted.AutoSize = true;
            this.radioButtActiOrdSorted.Location = new Point(152, 0);
            this.radioButtActiOrdSorted.Name = "radioButtActiOrdSorted";
            this.radioButtActiOrdSorted.Size = new Size(92, 21);
            this.radioButtActiOrdSorted.TabIndex = 1;
            this.radioButtActiOrdSorted.Text = "Alphabetic";
            this.radioButtActiOrdSorted.UseVisualStyleBackColor = true;
            this.radioButtActiOrdSorted.CheckedChanged += new EventHandler(this.radioButtActiOrd_CheckedChanged);
            //
            // radioButtActiOrdManual
            //
            this.radioButtActiOrdManual.AutoSize = true;
            this.radioButtActiOrdManual.Location = new Point(268, 0);
            this.radioButtActiOrdManual.Name = "radioButtActiOrdManual";
            this.radioButtActiOrdManual.Size = new Size(72, 21);
            this.radioButtActiOrdManual.TabIndex = 2;
            this.radioButtActiOrdManual.TabStop = true;
            this.radioButtActiOrdManual.Text = "Manual";
            this.radioButtActiOrdManual.UseVisualStyleBackColor = true;
            this.radioButtActiOrdManual.CheckedChanged += new EventHandler(this.radioButtActiOrd_CheckedChanged);
            //
            // buttonUp
            //
            this.buttonUp.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonUp.Image = (Image)resources.GetObject("buttonUp.Image");
            this.buttonUp.Location = new Point(414, 287);
            this.buttonUp.Name = "buttonUp";
            this.buttonUp.Size = new Size(27, 25);
            this.buttonUp.TabIndex = 14;
            this.buttonUp.UseVisualStyleBackColor = true;
            this.buttonUp.Click += new EventHandler(this.buttonUpDown_Click);
            //
            // buttonDown
            //
            this.buttonDown.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonDown.Image = (Image)resources.GetObject("buttonDown.Image");
            this.buttonDown.Location = new Point(447, 287);
            this.buttonDown.Name = "buttonDown";
            this.buttonDown.Size = new Size(27, 25);
            this.buttonDown.TabIndex = 15;
            this.buttonDown.UseVisualStyleBackColor = true;
            this.buttonDown.Click += new EventHandler(this.buttonUpDown_Click);
            //
            // PageMotion
            //
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.Controls.Add(this.buttonUp);
            this.Controls.Add(this.buttonDown);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.dataGridActions);
            this.Controls.Add(this.linkLabelReadOnly);
            this.Controls.Add(this.buttonDeleteAction);
            this.Controls.Add(this.buttonEditAction);
            this.Controls.Add(this.buttonAddAction);
            this.Name = "PageMotion";
            this.Size = new Size(477, 315);
            this.Load += new EventHandler(this.PageMotion_Load);
            ((ISupportInitialize)this.dataGridActions).EndInit();
            this.contextMenuStrip.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        //---------------------------------------------------------------

    } // PageMotion
}
