/*
 * Edits named groups of members, each member having a name and a voting flag, as one page of a
 * property-page dialog. PageGroups_Load reads every group from the deputies file into _deputies,
 * fills the sorted combo with the group names, and shows the chosen group in the grid through
 * FillDeputies. Grid edits, order changes and group add, copy, rename or delete actions all lead
 * to UpdateDirty. UpdateDirty copies the grid back into the current group and compares a
 * serialized snapshot of all groups with _original. Apply stores the order kind and the last group
 * name in Options, rebuilds the current group from the grid and calls Parent.SaveXML, and it
 * renews the baseline only when that save succeeds. _internalUpdate holds off dirty checks while
 * code, rather than the user, fills the grid.
 */
using Configurator.Properties;

using NorvaLia;
using static NorvaLia.EZ_Std;

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Resources = Configurator.Properties.Resources;
namespace Configurator
{
    /// <summary>
    /// Property page for the member groups. _deputies holds every group, while the grid shows only
    /// the one named by _currentGroup. Grid rows are copied back into that group by UpdateDirty and
    /// Apply, so the grid is the live copy of the current group.
    /// </summary>
    public class PageGroups : PropertyPage
    {
        #region private fields
        /// <summary>
        /// Filled by LoadFromFile in PageGroups_Load. The page looks groups up by name through its
        /// indexer and treats a null result as no such group, both here and in Apply and
        /// SaveDeputiesToList.
        /// </summary>
        private DeputiesList _deputies = new DeputiesList();
        /// <summary>
        /// Serialized snapshot of all groups, taken at load and after each successful save.
        /// UpdateDirty compares against it.
        /// </summary>
        string _original = String.Empty;
        /// <summary>
        /// UpdateDirty compares this name with the stored last-group option, so switching to
        /// another group alone marks the page dirty. Apply then stores it as that option.
        /// </summary>
        string _currentGroup = String.Empty;
        /// <summary>
        /// Counter rather than flag because the scopes nest: FillDeputies opens its own scope
        /// inside PageGroups_Load. While it is above zero, CellValueChanged skips UpdateDirty.
        /// </summary>
        private int _internalUpdate = 0;
        /// <summary>
        /// 0 = alphabetic, 1 = manual. Holds the saved value, so UpdateDirty can tell whether the
        /// radio choice changed.
        /// </summary>
        private int _sortTypeMembers = 1;
        #endregion

        #region controls
        /// <summary>
        /// Owns the context menu and the tooltip created in InitializeComponent, and is disposed in
        /// Dispose.
        /// </summary>
        private IContainer components;
        private DataGridViewEx dataGridMembers;
        private Button buttonDeleteMember;
        private Button buttonEditName;
        private Button buttonAddMember;
        private Button buttonDown;
        private Button buttonUp;
        private Label label1;
        private ComboBox comboBoxGroups;
        private Button buttonDeleteGroup;
        private Button buttonEditGroup;
        private Button buttonCopyGroup;
        private Button buttonNewGroup;
        private ToolTip toolTip;
        private LinkLabel linkLabelReadOnly;
        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem addMemberToolStripMenuItem;
        private ToolStripMenuItem editNameToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem deleteMemberToolStripMenuItem;
        private DataGridViewTextBoxColumn ColumnMembers;
        /// <summary>
        /// Its TrueValue and FalseValue are the strings true and false, so a toggled cell can hold
        /// a string while loaded rows hold whatever _vote is. ToBool reads both forms.
        /// </summary>
        private DataGridViewCheckBoxColumn Voting;
        private Label label2;
        private RadioButton radioButtMembOrdSorted;
        private RadioButton radioButtMembOrdManual;
        private Panel panel1;
        #endregion

        public PageGroups()
        {
            // Cell changes raised while the designer code builds the controls must not reach
            // UpdateDirty.
            using (new OnEnterAndLeave(/*Enter*/delegate { _internalUpdate++; },
                                       /*Leave*/delegate { _internalUpdate--; }))
            {
                InitializeComponent();
            }
        }

        /// <summary>
        /// Returns the _deputies field, which UpdateDirty and Apply keep in step with the grid for
        /// the current group.
        /// </summary>
        public DeputiesList Groups
        {
            get { return _deputies; }
        }
        #region PropertyPage Members

        public override bool Apply()
        {
            // With nothing changed, no options are written and no save runs, and the call still
            // reports success.
            if (!IsDirty)
                return true;
            // Same mapping as UpdateDirty and PageGroups_Load: manual is 1, sorted is 0.
            _sortTypeMembers = radioButtMembOrdManual.Checked ? 1 : 0;
            Options.m_intOpts[OptionsValue.extGroupOrderKind] = _sortTypeMembers;

            if (!String.IsNullOrEmpty(_currentGroup))
            {
                // The last group name is written only while a group is current, so with no group
                // the previous stored name stays.
                Options.m_stringOpts[OptionsValue.extGroupLastName] = _currentGroup;
                var curDG = _deputies[_currentGroup];
                if (curDG != null)
                {
                    // The group is rebuilt from the grid rows, so the grid order, sorted or
                    // manual, becomes the stored order.
                    curDG.Clear();
                    foreach (DataGridViewRow row in dataGridMembers.Rows)
                    {
                        curDG.Add(RowToDeputy(row));
                    }
                }
            }
            // On a failed save, _original and IsDirty stay as they were, so the page remains
            // dirty.
            if (!Parent.SaveXML())
                return false;
            // The baseline is taken after the save, so later comparisons measure against what was
            // written.
            _original = _deputies.SaveToString(true);
            IsDirty = false;
            return true;
        }

        public override void ReLoadAfterImport()
        {
            // Without the Clear, the names from the import would be added next to the old ones.
            comboBoxGroups.Items.Clear();
            // Load appends items, hence the Clear first. A null sender skips the column sizing
            // done only on the first load.
            PageGroups_Load(null, null);
        }

        public override bool QueryCancel()
        {
            // UpdateDirty copies grid rows into the current group, so it runs only while this page
            // is shown.
            if (IsActivePage)
                UpdateDirty();
            return base.QueryCancel();
        }
        #endregion
        #region Внутренние методы

        /// <summary>
        /// Every action's enabled state comes from read-only mode plus whether a group exists or
        /// the grid has rows. AddDeputy, EditDeputy, DeleteDeputy and the context menu read these
        /// Enabled values back as their guards, so this method decides what the user may do.
        /// </summary>
        private void UpdateButtons()
        {
            bool hasGroups = comboBoxGroups.Items.Count > 0;
            bool hasMembers = dataGridMembers.RowCount > 0;

            buttonAddMember.Enabled = !Program.ReadOnly && hasGroups;
            buttonDeleteMember.Enabled = !Program.ReadOnly && hasMembers;
            buttonEditName.Enabled = !Program.ReadOnly && hasMembers;

            // Creating a group needs only write access, not an existing group.
            buttonNewGroup.Enabled = !Program.ReadOnly;
            buttonEditGroup.Enabled = !Program.ReadOnly && hasGroups;
            buttonCopyGroup.Enabled = !Program.ReadOnly && hasGroups;
            buttonDeleteGroup.Enabled = !Program.ReadOnly && hasGroups;
            SetUpDownButtState();
        }

        /// <summary>
        /// Besides setting IsDirty, this has a side effect: _deputies receives the grid rows of the
        /// current group. Every caller therefore also commits the grid contents into the list, even
        /// when the page turns out clean.
        /// </summary>
        public override void UpdateDirty()
        {
            // Example: the stored kind is 1 and the user picks Alphabetic, so curOrderType is 0.
            // The page is dirty without any string comparison.
            int curOrderType = radioButtMembOrdManual.Checked ? 1 : 0;
            // Dirty if the order kind or the current group differs from the saved options.
            // Otherwise the serialized groups are compared below.
            bool isDirty = curOrderType != _sortTypeMembers || _currentGroup != Options.m_stringOpts[OptionsValue.extGroupLastName];

            // In alphabetic mode the grid is re-sorted before it is copied back, so the stored
            // order is always alphabetic.
            if (curOrderType == 0)
                dataGridMembers.Sort(ColumnMembers, ListSortDirection.Ascending);

            // Must come before the comparison, since SaveToString reads _deputies, not the grid.
            SaveDeputiesToList();

            // Example: with the order kind and group unchanged, renaming a member from A to B
            // changes the serialized text, so the page becomes dirty. Renaming it back to A
            // matches _original again and clears the flag.
            if (!isDirty)
                isDirty = _deputies.SaveToString(true) != _original;

            IsDirty = isDirty;
        }

        /// <summary>
        /// Column 0 is the name and column 1 the vote, matching the order of ColumnMembers and
        /// Voting in the grid.
        /// </summary>
        private Deputy RowToDeputy(DataGridViewRow row)
        {
            if (row == null)
                return null;
            // A null name cell becomes an empty string, and a null vote counts as true.
            return new Deputy(ToString(row.Cells[0].Value),
                              ToBool(row.Cells[1].Value));
        }

        /// <summary>
        /// Replaces the grid contents with the group named by the combo text and refreshes the
        /// buttons. It does not copy the previous grid rows back; only UpdateDirty and Apply do
        /// that.
        /// </summary>
        private void FillDeputies()
        {
            using (new OnEnterAndLeave(/*Enter*/delegate { _internalUpdate++; },
                                       /*Leave*/delegate { _internalUpdate--; }))
            {
                // If the combo text names no known group, _currentGroup is reset to empty below,
                // and SaveDeputiesToList and Apply then write nothing.
                _currentGroup = comboBoxGroups.Text;
                var curDG = _deputies[_currentGroup];
                // Setting RowCount to 0 removes every row before the group is loaded, and it also
                // leaves the grid empty when no group matches.
                dataGridMembers.RowCount = 0;
                if (curDG != null)
                {

                    // Rows are added inside the update scope, so each added row does not trigger a
                    // dirty check.
                    foreach (var dep in curDG)
                    {
                        dataGridMembers.Rows.Add(dep._name, dep._vote);
                    }
                    // Alphabetic mode sorts the freshly loaded rows, while manual mode keeps the
                    // stored order.
                    if (radioButtMembOrdSorted.Checked)
                        dataGridMembers.Sort(ColumnMembers, ListSortDirection.Ascending);

                }
                else
                {
                    _currentGroup = String.Empty;
                }
                // The grid can be used only while at least one group exists.
                dataGridMembers.Enabled = comboBoxGroups.Items.Count > 0;
                UpdateButtons();
                // Makes the first row current when rows exist but none is selected.
                if (dataGridMembers.RowCount > 0 && dataGridMembers.SelectedRows.Count == 0)
                {
                    dataGridMembers.ClearSelection();
                    dataGridMembers.CurrentCell = dataGridMembers[0, 0];
                }
            }

        }

        /// <summary>
        /// Does nothing when there is no current group or it is missing from the list.
        /// </summary>
        private void SaveDeputiesToList()
        {
            if (string.IsNullOrEmpty(_currentGroup))
                return;

            var curDG = _deputies[_currentGroup];
            if (curDG == null)
                return;

            // The group is cleared and refilled in grid order, so deleted rows disappear and moved
            // rows keep their new place.
            curDG.Clear();
            // AllowUserToAddRows is false, so Rows holds no placeholder new row, and each row
            // becomes one member.
            foreach (DataGridViewRow row in dataGridMembers.Rows)
            {
                curDG.Add(RowToDeputy(row));
            }
        }

        private void AddDeputy()
        {
            // Guarding on the button state makes keyboard shortcuts and menu items obey the same
            // read-only and empty-group rules.
            if (!buttonAddMember.Enabled)
                return;

            dataGridMembers.Focus();
            // New members vote by default.
            int ix = dataGridMembers.Rows.Add(Resources.DeputyNewItem, true);
            dataGridMembers.ClearSelection();
            // The new row is made current, so BeginEdit below edits its name cell.
            dataGridMembers.CurrentCell = dataGridMembers[0, ix];
            // Called with nulls to run the dirty check and button refresh; the handler ignores its
            // arguments.
            dataGridMembers_CellValueChanged(null, null);
            // ClearSelection left nothing selected. With a single row, that row is selected
            // explicitly.
            if (dataGridMembers.RowCount == 1)
                dataGridMembers.CurrentRow.Selected = true;
            // EditMode is EditProgrammatically, so editing starts only through BeginEdit; true
            // selects the whole text.
            dataGridMembers.BeginEdit(true);
        }

        /// <summary>
        /// Edits the current cell with its text not preselected. The new name reaches the group
        /// through CellValueChanged once the edit is committed.
        /// </summary>
        private void EditDeputy()
        {
            if (!buttonEditName.Enabled)
                return;

            dataGridMembers.Focus();
            dataGridMembers.BeginEdit(false);
        }

        private void DeleteDeputy()
        {
            if (!buttonDeleteMember.Enabled)
                return;

            // Without a current cell there is no name to show in the prompt, so nothing is
            // deleted.
            if (dataGridMembers.CurrentCell == null)
                return;
            // Deletes every selected row; the prompt names the member only when a single row is
            // selected.
            var selRows = dataGridMembers.SelectedRows;
            string curGroup = comboBoxGroups.Text;
            if (MessageBoxEx.Show(this,
                                  selRows.Count > 1
                                      ? String.Format(Resources.QuestDeleteDeputiesInConfig, curGroup)
                                      : String.Format(Resources.QuestDeleteDeputieInConfig,
                                                      ToString(dataGridMembers.CurrentCell.Value),
                                                      curGroup),
                                  Program.ApplicationName,
                                  MessageBoxButtons.YesNo,
                                  MessageBoxIcon.Question)
                != DialogResult.Yes)
                return;
            foreach (DataGridViewRow row in selRows)
            {
                dataGridMembers.Rows.Remove(row);
            }
            UpdateButtons();
            // UpdateDirty copies the remaining rows into the group, so the deletion is in
            // _deputies before Apply runs.
            UpdateDirty();
        }

        private bool ToBool(object value)
        {
            // Null is read as true, matching the default given to new members.
            if (value == null)
                return true;
            // Convert.ToBoolean accepts a bool as well as the strings true and false that the
            // Voting column uses for its values.
            return Convert.ToBoolean(value);
        }

        /// <summary>
        /// Overload for cell values: a null cell becomes an empty string, so a blank name never
        /// yields null.
        /// </summary>
        private string ToString(object value)
        {
            return value == null ? "" : value.ToString();
        }

        /// <summary>
        /// Добавляет новую группу
        /// </summary>
        private void AddGroupInternal(string groupName)
        {
            // The combo is Sorted, so Add returns the position where the name landed, and that
            // position is selected.
            comboBoxGroups.SelectedIndex = comboBoxGroups.Items.Add(groupName);
            // If _deputies has no group of that name, FillDeputies leaves the grid empty and
            // _currentGroup empty.
            FillDeputies();
            UpdateDirty();
        }

        private void AddGroup()
        {
            // The form gets the whole list and an empty starting name. Only on OK is the returned
            // name added to the combo.
            DeputiesGroupEditForm f = new DeputiesGroupEditForm(_deputies,
                           DeputiesGroupEditForm.EditKind.ekAdd, "");
            if (DialogResult.OK != f.ShowDialog())
                return;
            AddGroupInternal(f.GroupName);
        }

        private void CopyGroup()
        {
            // Re-reads the combo selection, so the grid and the form work on the same source
            // group.
            FillDeputies();
            DeputiesGroupEditForm f = new DeputiesGroupEditForm(_deputies,
                           DeputiesGroupEditForm.EditKind.ekClone, comboBoxGroups.Text);
            if (DialogResult.OK != f.ShowDialog())
                return;
            AddGroupInternal(f.GroupName);
        }

        private void EditGroup()
        {
            FillDeputies();
            // The form gets the list and the current name. On OK, this method replaces only the
            // combo text and runs the dirty check.
            DeputiesGroupEditForm f = new DeputiesGroupEditForm(_deputies,
                           DeputiesGroupEditForm.EditKind.ekEdit, comboBoxGroups.Text);
            if (DialogResult.OK != f.ShowDialog())
                return;
            comboBoxGroups.Items[comboBoxGroups.SelectedIndex] = f.GroupName;
            UpdateDirty();
        }

        private void DeleteGroup()
        {
            if (DialogResult.Yes != MessageBoxEx.Show(this,
                string.Format(Resources.QuestDeleteGroup, comboBoxGroups.Text),
                Program.ApplicationName,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question))
                return;
            // The group is removed from the list before the combo item. FillDeputies runs last, so
            // _currentGroup becomes empty when no group remains.
            _deputies.DeleteGroup(comboBoxGroups.Text);
            comboBoxGroups.Items.RemoveAt(comboBoxGroups.SelectedIndex);
            // With groups left, the first one is shown. With none, the combo has no selection, and
            // FillDeputies empties the grid.
            if (comboBoxGroups.Items.Count > 0)
                comboBoxGroups.SelectedIndex = 0;
            UpdateDirty();
            FillDeputies();
        }


        private void MoveDeputyUpDown(Button butt)
        {
            if (!butt.Enabled)
                return;

            // buttonUp moves by -1; any other button moves by +1.
            MoveGridSelUpDown(dataGridMembers, ReferenceEquals(butt, buttonUp) ? -1 : 1);
            // The handler call runs the dirty check, so the new order is written into the group at
            // once.
            dataGridMembers_CellValueChanged(null, null);
        }

        /// <summary>
        /// Управляет кнопками перемещения
        /// </summary>
        private void SetUpDownButtState()
        {
            // Moving is allowed only in manual mode, because alphabetic mode re-sorts the grid on
            // every dirty check.
            buttonUp.Enabled = !Program.ReadOnly && radioButtMembOrdManual.Checked && CanMoveGridSelUpDown(dataGridMembers, -1);
            buttonDown.Enabled = !Program.ReadOnly && radioButtMembOrdManual.Checked && CanMoveGridSelUpDown(dataGridMembers, 1);
        }
        #endregion

        #region Обработка событий
        private void PageGroups_Load(object sender, EventArgs e)
        {
            // Nothing is loaded while the control is hosted in the designer.
            if (DesignMode) 
                return;
            using (new OnEnterAndLeave(/*Enter*/delegate { _internalUpdate++; },
                                       /*Leave*/delegate { _internalUpdate--; }))
            {

                toolTip.SetToolTip(buttonDown, Resources.TooltipGroupsMoveDown);
                toolTip.SetToolTip(buttonUp, Resources.TooltipGroupsMoveUp);
                toolTip.SetToolTip(buttonNewGroup, Resources.TooltipGroupsAdd);
                toolTip.SetToolTip(buttonEditGroup, Resources.TooltipGroupsEdit);
                toolTip.SetToolTip(buttonCopyGroup, Resources.TooltipGroupsCopy);
                toolTip.SetToolTip(buttonDeleteGroup, Resources.TooltipGroupsDelete);
                // 0 selects alphabetic order; any other value selects manual.
                _sortTypeMembers = Options.m_intOpts[OptionsValue.extGroupOrderKind];
                if (_sortTypeMembers == 0)
                    radioButtMembOrdSorted.Checked = true;
                else
                    radioButtMembOrdManual.Checked = true;
                // Read-only mode shows the link and locks the grid and the order choice. The
                // buttons are locked by UpdateButtons.
                linkLabelReadOnly.Visible = Program.ReadOnly;
                ColumnMembers.ReadOnly = Program.ReadOnly;
                dataGridMembers.ReadOnly = Program.ReadOnly;
                radioButtMembOrdSorted.Enabled = !Program.ReadOnly;
                radioButtMembOrdManual.Enabled = !Program.ReadOnly;
                // заполняем выпадающий список
                _deputies.LoadFromFile(Options.DeputiesFile);
                foreach (var item in _deputies)
                {
                    comboBoxGroups.Items.Add(item.Name);
                }
                // The first group is the default; a stored last-group name, when set, replaces it.
                if (comboBoxGroups.Items.Count > 0)
                    comboBoxGroups.SelectedIndex = 0;
                string curGroup = Options.m_stringOpts[OptionsValue.extGroupLastName];
                if (!string.IsNullOrEmpty(curGroup))
                    comboBoxGroups.Text = curGroup;

                FillDeputies();
                // The snapshot follows FillDeputies, so the baseline equals the loaded data.
                _original = _deputies.SaveToString(true);
                if (sender != null)
                {
                    // если эта функция вызвана первый раз при старте программы, то 
                    // подбираем ширину колонки с именами членов группы
                    ColumnMembers.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                    ColumnMembers.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                }
                // Selecting a group above raises SelectedIndexChanged, which runs UpdateDirty even
                // inside this scope, so the flag is cleared here.
                IsDirty = false;
            }
            UpdateButtons();
        }

        /// <summary>
        /// Shows the newly selected group. UpdateDirty then compares its name with the stored last
        /// group.
        /// </summary>
        private void comboBoxGroups_SelectedIndexChanged(object sender, EventArgs e)
        {
            FillDeputies();
            UpdateDirty();
        }

        /// <summary>
        /// Both radio buttons share this handler, so one switch raises it twice.
        /// </summary>
        private void radioButtMembOrd_CheckedChanged(object sender, EventArgs e)
        {
            // When Alphabetic is now checked, UpdateDirty re-sorts the grid and stores that order
            // in the group.
            UpdateDirty();
            // Moving rows is allowed only in manual mode, so the up and down buttons follow the
            // new mode.
            SetUpDownButtState();
        }

        private void dataGridMembers_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                // Keys match the shortcut texts shown in the context menu, and modifiers must
                // match exactly.
                case Keys.F2:
                    if (e.Modifiers != Keys.None)
                        break;
                    EditDeputy();
                    e.Handled = true;
                    break;
                case Keys.F5:
                    if (e.Modifiers != Keys.None)
                        break;
                    // Rebuilds the grid from the group held in _deputies and re-sorts it in
                    // alphabetic mode.
                    FillDeputies();
                    e.Handled = true;
                    break;
                case Keys.D:
                    if (e.Modifiers != Keys.Control)
                        break;
                    DeleteDeputy();
                    e.Handled = true;
                    break;
                case Keys.I:
                    if (e.Modifiers != Keys.Control)
                        break;
                    AddDeputy();
                    e.Handled = true;
                    break;
                case Keys.Down:
                    if (e.Modifiers != Keys.Alt)
                        break;
                    MoveDeputyUpDown(buttonDown);
                    e.Handled = true;
                    break;
                case Keys.Up:
                    if (e.Modifiers != Keys.Alt)
                        break;
                    MoveDeputyUpDown(buttonUp);
                    e.Handled = true;
                    break;
                // Space toggles the vote whatever the modifiers. Handled stops the grid from
                // processing the key too.
                case Keys.Space:
                    InvertVote();
                    e.Handled = true;
                    break;
            }
        }

        private void InvertVote()
        {
            // Read-only mode blocks the toggle here, because the key handler calls this without
            // checking any button.
            if (dataGridMembers.CurrentRow == null || Program.ReadOnly)
                return;
            // Convert.ToBoolean turns null into false, so a null vote toggles to true.
            bool val = Convert.ToBoolean(dataGridMembers.CurrentRow.Cells[1].Value);
            // Setting the cell value raises CellValueChanged, which runs the dirty check and the
            // button refresh.
            dataGridMembers.CurrentRow.Cells[1].Value = !val;
        }

        /// <summary>
        /// Buttons, menu items and keys all lead to the same methods, which guard on the button
        /// states.
        /// </summary>
        private void buttonAddMember_Click(object sender, EventArgs e)
        {
            AddDeputy();
        }


        private void buttonEditName_Click(object sender, EventArgs e)
        {
            EditDeputy();
        }


        private void buttonDeleteMember_Click(object sender, EventArgs e)
        {
            DeleteDeputy();
        }


        private void buttonUp_Click(object sender, EventArgs e)
        {
            MoveDeputyUpDown(buttonUp);
        }

        private void buttonDown_Click(object sender, EventArgs e)
        {
            MoveDeputyUpDown(buttonDown);
        }


        private void buttonNewGroup_Click(object sender, EventArgs e)
        {
            AddGroup();
        }

        private void buttonCopyGroup_Click(object sender, EventArgs e)
        {
            CopyGroup();
        }

        private void buttonEditGroup_Click(object sender, EventArgs e)
        {
            EditGroup();
        }

        private void buttonDeleteGroup_Click(object sender, EventArgs e)
        {
            DeleteGroup();
        }



        private void linkLabelReadOnly_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The link is shown only in read-only mode, and it explains why the data cannot be
            // changed.
            linkLabelReadOnly.LinkVisited = true;
            MessageBoxEx.Show(this,
                            Resources.DeputiesFileError,
                            Program.ApplicationName,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Information);
        }

        private void addMemberToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddDeputy();
        }

        private void editNameToolStripMenuItem_Click(object sender, EventArgs e)
        {
            EditDeputy();
        }

        private void deleteMemberToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DeleteDeputy();
        }

        private void contextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // Any open edit is discarded, and the menu items copy the enabled state of their
            // buttons.
            dataGridMembers.CancelEdit();
            addMemberToolStripMenuItem.Enabled = buttonAddMember.Enabled;
            editNameToolStripMenuItem.Enabled = buttonEditName.Enabled;
            deleteMemberToolStripMenuItem.Enabled = buttonDeleteMember.Enabled;
            var point = contextMenuStrip.Location;
            // A menu opened from the keyboard appears under the first cell of the current row, in
            // screen coordinates.
            if (dataGridMembers.IsKeyboardPopup && dataGridMembers.CurrentCell != null)
            {
                Rectangle rect = dataGridMembers.GetCellDisplayRectangle(0, dataGridMembers.CurrentCell.RowIndex, true);
                rect = dataGridMembers.RectangleToScreen(rect);
                // Dont need to add Control location because Menu stripp is made
                // respecting Screen Co-ordinates.
                point = new Point(rect.Left, rect.Bottom);
            }
            // The menu is shown at its own Location unless the keyboard branch above chose the
            // cell position.
            contextMenuStrip.Show(point);
        }

        private void dataGridMembers_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
        }

        private void dataGridMembers_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Dirty is recomputed only for user edits on writable data; buttons are refreshed in
            // every case.
            if ((_internalUpdate == 0) && !Program.ReadOnly)
                UpdateDirty();
            UpdateButtons();
        }

        private void dataGridMembers_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // A row index of -1 is the header row.
            if (e.RowIndex < 0)
                return;
            // Any column, the checkbox included, enters edit mode on a double click.
            dataGridMembers.BeginEdit(false);
        }

        private void dataGridMembers_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
                return;

            // A right click on the current row keeps the existing selection, so the menu acts on
            // all selected rows.
            if (dataGridMembers.CurrentCell != null && dataGridMembers.CurrentCell.RowIndex == e.RowIndex)
                return;

            // Ends any open edit before the current cell moves to the clicked row, so the menu
            // then acts on that row.
            dataGridMembers.EndEdit();
            // Negative indexes mean a header was clicked, and the current cell stays as it is.
            if (e.ColumnIndex >= 0 && e.RowIndex >= 0)
                dataGridMembers.CurrentCell = dataGridMembers[0, e.RowIndex];
        }

        private void dataGridMembers_ColumnHeaderMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Widths are measured by switching the grid's autosize mode twice. Autosizing is then
            // turned off, so the chosen width stays.
            var widthOrig = ColumnMembers.Width;
            dataGridMembers.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            var widthCalc = ColumnMembers.Width;
            dataGridMembers.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            var widthMax = ColumnMembers.Width;
            dataGridMembers.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
            // widthOrig is the current width, widthCalc the content width, widthMax the fill width.
            // The fill width is used if it covers the content, else the current width if it does,
            // else the content width. Example: widthOrig=120, widthCalc=200, widthMax=180 gives
            // 200; widthOrig=250 gives 250.
            ColumnMembers.Width = widthMax >= widthCalc ? widthMax : widthOrig >= widthCalc ? widthOrig : widthCalc;
        }

        private void dataGridMembers_SelectionChanged(object sender, EventArgs e)
        {
            // Whether up or down is possible depends on where the selection sits, so the buttons
            // are recomputed on every selection change.
            SetUpDownButtState();
        }

        /// <summary>
        /// Делает первый клик по checkbox'у
        /// </summary>
        private void dataGridMembers_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            try
            {
                // Entering edit mode on the first left click lets a single click toggle the
                // checkbox.
                if (e.Button == MouseButtons.Left && e.ColumnIndex == 1 && !dataGridMembers.IsCurrentCellInEditMode)
                {
                    // An empty grid has no cell to edit, so the click is left alone.
                    if (dataGridMembers.RowCount > 0)
                        dataGridMembers.BeginEdit(false);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Сразу фиксирует изменение флажка голосования
        /// </summary>
        private void dataGridMembers_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // Commits the checkbox at once, so CellValueChanged fires without leaving the cell.
            if (dataGridMembers.CurrentCellAddress.X == 1)
            {
                dataGridMembers.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Disposes the container that owns the context menu and the tooltip, then the base
        /// control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and connects them to the handlers above. EditMode
        /// EditProgrammatically means grid editing starts only through BeginEdit, and the Sorted
        /// combo decides the order of group names.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PageGroups));
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.addMemberToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editNameToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.deleteMemberToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.buttonDeleteMember = new System.Windows.Forms.Button();
            this.buttonEditName = new System.Windows.Forms.Button();
            this.buttonAddMember = new System.Windows.Forms.Button();
            this.buttonDown = new System.Windows.Forms.Button();
            this.buttonUp = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxGroups = new System.Windows.Forms.ComboBox();
            this.buttonDeleteGroup = new System.Windows.Forms.Button();
            this.buttonEditGroup = new System.Windows.Forms.Button();
            this.buttonCopyGroup = new System.Windows.Forms.Button();
            this.buttonNewGroup = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.linkLabelReadOnly = new System.Windows.Forms.LinkLabel();
            this.dataGridMembers = new NorvaLia.DataGridViewEx();
            this.ColumnMembers = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Voting = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.label2 = new System.Windows.Forms.Label();
            this.radioButtMembOrdSorted = new System.Windows.Forms.RadioButton();
            this.radioButtMembOrdManual = new System.Windows.Forms.RadioButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.contextMenuStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridMembers)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addMemberToolStripMenuItem,
            this.editNameToolStripMenuItem,
            this.toolStripMenuItem1,
            this.deleteMemberToolStripMenuItem});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new System.Drawing.Size(228, 76);
            this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
            // 
            // addMemberToolStripMenuItem
            // 
            this.addMemberToolStripMenuItem.Name = "addMemberToolStripMenuItem";
            this.addMemberToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+I";
            this.addMemberToolStripMenuItem.Size = new System.Drawing.Size(227, 22);
            this.addMemberToolStripMenuItem.Text = "Add member";
            this.addMemberToolStripMenuItem.Click += new System.EventHandler(this.addMemberToolStripMenuItem_Click);
            // 
            // editNameToolStripMenuItem
            // 
            this.editNameToolStripMenuItem.Name = "editNameToolStripMenuItem";
            this.editNameToolStripMenuItem.ShortcutKeyDisplayString = "F2";
            this.editNameToolStripMenuItem.Size = new System.Drawing.Size(227, 22);
            this.editNameToolStripMenuItem.Text = "Edit name";
            this.editNameToolStripMenuItem.Click += new System.EventHandler(this.editNameToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(224, 6);
            // 
            // deleteMemberToolStripMenuItem
            // 
            this.deleteMemberToolStripMenuItem.Name = "deleteMemberToolStripMenuItem";
            this.deleteMemberToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+D";
            this.deleteMemberToolStripMenuItem.Size = new System.Drawing.Size(227, 22);
            this.deleteMemberToolStripMenuItem.Text = "Delete member";
            this.deleteMemberToolStripMenuItem.Click += new System.EventHandler(this.deleteMemberToolStripMenuItem_Click);
            // 
            // buttonDeleteMember
            // 
            this.buttonDeleteMember.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonDeleteMember.Location = new System.Drawing.Point(165, 354);
            this.buttonDeleteMember.Name = "buttonDeleteMember";
            this.buttonDeleteMember.Size = new System.Drawing.Size(75, 25);
            this.buttonDeleteMember.TabIndex = 11;
            this.buttonDeleteMember.Text = "Delete member";
            this.buttonDeleteMember.UseVisualStyleBackColor = true;
            this.buttonDeleteMember.Click += new System.EventHandler(this.buttonDeleteMember_Click);
            // 
            // buttonEditName
            // 
            this.buttonEditName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonEditName.Location = new System.Drawing.Point(84, 354);
            this.buttonEditName.Name = "buttonEditName";
            this.buttonEditName.Size = new System.Drawing.Size(75, 25);
            this.buttonEditName.TabIndex = 10;
            this.buttonEditName.Text = "Edit name";
            this.buttonEditName.UseVisualStyleBackColor = true;
            this.buttonEditName.Click += new System.EventHandler(this.buttonEditName_Click);
            // 
            // buttonAddMember
            // 
            this.buttonAddMember.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonAddMember.Location = new System.Drawing.Point(3, 354);
            this.buttonAddMember.Name = "buttonAddMember";
            this.buttonAddMember.Size = new System.Drawing.Size(75, 25);
            this.buttonAddMember.TabIndex = 9;
            this.buttonAddMember.Text = "Add member";
            this.buttonAddMember.UseVisualStyleBackColor = true;
            this.buttonAddMember.Click += new System.EventHandler(this.buttonAddMember_Click);
            // 
            // buttonDown
            // 
            this.buttonDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonDown.Image = ((System.Drawing.Image)(resources.GetObject("buttonDown.Image")));
            this.buttonDown.Location = new System.Drawing.Point(505, 354);
            this.buttonDown.Name = "buttonDown";
            this.buttonDown.Size = new System.Drawing.Size(27, 25);
            this.buttonDown.TabIndex = 13;
            this.buttonDown.UseVisualStyleBackColor = true;
            this.buttonDown.Click += new System.EventHandler(this.buttonDown_Click);
            // 
            // buttonUp
            // 
            this.buttonUp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonUp.Image = ((System.Drawing.Image)(resources.GetObject("buttonUp.Image")));
            this.buttonUp.Location = new System.Drawing.Point(472, 354);
            this.buttonUp.Name = "buttonUp";
            this.buttonUp.Size = new System.Drawing.Size(27, 25);
            this.buttonUp.TabIndex = 12;
            this.buttonUp.UseVisualStyleBackColor = true;
            this.buttonUp.Click += new System.EventHandler(this.buttonUp_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(91, 17);
            this.label1.TabIndex = 0;
            this.label1.Text = "Group name:";
            // 
            // comboBoxGroups
            // 
            this.comboBoxGroups.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxGroups.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxGroups.FormattingEnabled = true;
            this.comboBoxGroups.Location = new System.Drawing.Point(3, 19);
            this.comboBoxGroups.Name = "comboBoxGroups";
            this.comboBoxGroups.Size = new System.Drawing.Size(409, 24);
            this.comboBoxGroups.Sorted = true;
            this.comboBoxGroups.TabIndex = 2;
            this.comboBoxGroups.SelectedIndexChanged += new System.EventHandler(this.comboBoxGroups_SelectedIndexChanged);
            // 
            // buttonDeleteGroup
            // 
            this.buttonDeleteGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonDeleteGroup.Image = ((System.Drawing.Image)(resources.GetObject("buttonDeleteGroup.Image")));
            this.buttonDeleteGroup.Location = new System.Drawing.Point(502, 20);
            this.buttonDeleteGroup.Name = "buttonDeleteGroup";
            this.buttonDeleteGroup.Size = new System.Drawing.Size(27, 24);
            this.buttonDeleteGroup.TabIndex = 6;
            this.buttonDeleteGroup.UseVisualStyleBackColor = true;
            this.buttonDeleteGroup.Click += new System.EventHandler(this.buttonDeleteGroup_Click);
            // 
            // buttonEditGroup
            // 
            this.buttonEditGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonEditGroup.Image = ((System.Drawing.Image)(resources.GetObject("buttonEditGroup.Image")));
            this.buttonEditGroup.Location = new System.Drawing.Point(473, 20);
            this.buttonEditGroup.Name = "buttonEditGroup";
            this.buttonEditGroup.Size = new System.Drawing.Size(27, 24);
            this.buttonEditGroup.TabIndex = 5;
            this.buttonEditGroup.UseVisualStyleBackColor = true;
            this.buttonEditGroup.Click += new System.EventHandler(this.buttonEditGroup_Click);
            // 
            // buttonCopyGroup
            // 
            this.buttonCopyGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCopyGroup.Image = ((System.Drawing.Image)(resources.GetObject("buttonCopyGroup.Image")));
            this.buttonCopyGroup.Location = new System.Drawing.Point(445, 20);
            this.buttonCopyGroup.Name = "buttonCopyGroup";
            this.buttonCopyGroup.Size = new System.Drawing.Size(27, 24);
            this.buttonCopyGroup.TabIndex = 4;
            this.buttonCopyGroup.UseVisualStyleBackColor = true;
            this.buttonCopyGroup.Click += new System.EventHandler(this.buttonCopyGroup_Click);
            // 
            // buttonNewGroup
            // 
            this.buttonNewGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonNewGroup.Image = ((System.Drawing.Image)(resources.GetObject("buttonNewGroup.Image")));
            this.buttonNewGroup.Location = new System.Drawing.Point(418, 20);
            this.buttonNewGroup.Name = "buttonNewGroup";
            this.buttonNewGroup.Size = new System.Drawing.Size(27, 24);
            this.buttonNewGroup.TabIndex = 3;
            this.buttonNewGroup.UseVisualStyleBackColor = true;
            this.buttonNewGroup.Click += new System.EventHandler(this.buttonNewGroup_Click);
            // 
            // linkLabelReadOnly
            // 
            this.linkLabelReadOnly.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.linkLabelReadOnly.AutoSize = true;
            this.linkLabelReadOnly.Location = new System.Drawing.Point(274, 0);
            this.linkLabelReadOnly.Name = "linkLabelReadOnly";
            this.linkLabelReadOnly.Size = new System.Drawing.Size(255, 17);
            this.linkLabelReadOnly.TabIndex = 1;
            this.linkLabelReadOnly.TabStop = true;
            this.linkLabelReadOnly.Text = "Data is read only. Click here for details.";
            this.linkLabelReadOnly.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.linkLabelReadOnly.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelReadOnly_LinkClicked);
            // 
            // dataGridMembers
            // 
            this.dataGridMembers.AllowUserToAddRows = false;
            this.dataGridMembers.AllowUserToDeleteRows = false;
            this.dataGridMembers.AllowUserToResizeRows = false;
            this.dataGridMembers.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridMembers.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridMembers.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.dataGridMembers.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            this.dataGridMembers.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            this.dataGridMembers.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridMembers.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnMembers,
            this.Voting});
            this.dataGridMembers.ContextMenuStrip = this.contextMenuStrip;
            this.dataGridMembers.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.dataGridMembers.GridColor = System.Drawing.SystemColors.ControlLight;
            this.dataGridMembers.Location = new System.Drawing.Point(3, 77);
            this.dataGridMembers.Name = "dataGridMembers";
            this.dataGridMembers.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dataGridMembers.RowHeadersVisible = false;
            this.dataGridMembers.RowTemplate.Height = 26;
            this.dataGridMembers.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridMembers.Size = new System.Drawing.Size(529, 271);
            this.dataGridMembers.StandardTab = true;
            this.dataGridMembers.TabIndex = 8;
            this.dataGridMembers.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridMembers_CellValueChanged);
            this.dataGridMembers.ColumnHeaderMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridMembers_ColumnHeaderMouseDoubleClick);
            this.dataGridMembers.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridMembers_CellMouseClick);
            this.dataGridMembers.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridMembers_CellDoubleClick);
            this.dataGridMembers.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridMembers_CellMouseDown);
            this.dataGridMembers.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.dataGridMembers_CellPainting);
            this.dataGridMembers.CurrentCellDirtyStateChanged += new System.EventHandler(this.dataGridMembers_CurrentCellDirtyStateChanged);
            this.dataGridMembers.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dataGridMembers_KeyDown);
            this.dataGridMembers.SelectionChanged += new System.EventHandler(this.dataGridMembers_SelectionChanged);
            // 
            // ColumnMembers
            // 
            this.ColumnMembers.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ColumnMembers.HeaderText = "Members";
            this.ColumnMembers.Name = "ColumnMembers";
            this.ColumnMembers.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Voting
            // 
            this.Voting.FalseValue = "false";
            this.Voting.HeaderText = "Voting";
            this.Voting.Name = "Voting";
            this.Voting.TrueValue = "true";
            this.Voting.Width = 50;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 1);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(127, 17);
            this.label2.TabIndex = 0;
            this.label2.Text = "Order of members:";
            // 
            // radioButtMembOrdSorted
            // 
            this.radioButtMembOrdSorted.AutoSize = true;
            this.radioButtMembOrdSorted.Location = new System.Drawing.Point(152, 0);
            this.radioButtMembOrdSorted.Name = "radioButtMembOrdSorted";
            this.radioButtMembOrdSorted.Size = new System.Drawing.Size(92, 21);
            this.radioButtMembOrdSorted.TabIndex = 1;
            this.radioButtMembOrdSorted.Text = "Alphabetic";
            this.radioButtMembOrdSorted.UseVisualStyleBackColor = true;
            this.radioButtMembOrdSorted.CheckedChanged += new System.EventHandler(this.radioButtMembOrd_CheckedChanged);
            // 
            // radioButtMembOrdManual
            // 
            this.radioButtMembOrdManual.AutoSize = true;
            this.radioButtMembOrdManual.Location = new System.Drawing.Point(268, 0);
            this.radioButtMembOrdManual.Name = "radioButtMembOrdManual";
            this.radioButtMembOrdManual.Size = new System.Drawing.Size(72, 21);
            this.radioButtMembOrdManual.TabIndex = 2;
            this.radioButtMembOrdManual.TabStop = true;
            this.radioButtMembOrdManual.Text = "Manual";
            this.radioButtMembOrdManual.UseVisualStyleBackColor = true;
            this.radioButtMembOrdManual.CheckedChanged += new System.EventHandler(this.radioButtMembOrd_CheckedChanged);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.radioButtMembOrdSorted);
            this.panel1.Controls.Add(this.radioButtMembOrdManual);
            this.panel1.Location = new System.Drawing.Point(6, 49);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(523, 22);
            this.panel1.TabIndex = 7;
            // 
            // PageGroups
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.linkLabelReadOnly);
            this.Controls.Add(this.buttonCopyGroup);
            this.Controls.Add(this.buttonNewGroup);
            this.Controls.Add(this.buttonEditGroup);
            this.Controls.Add(this.buttonDeleteGroup);
            this.Controls.Add(this.comboBoxGroups);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonUp);
            this.Controls.Add(this.buttonDown);
            this.Controls.Add(this.dataGridMembers);
            this.Controls.Add(this.buttonDeleteMember);
            this.Controls.Add(this.buttonEditName);
            this.Controls.Add(this.buttonAddMember);
            this.Controls.Add(this.panel1);
            this.Name = "PageGroups";
            this.Size = new System.Drawing.Size(535, 382);
            this.Load += new System.EventHandler(this.PageGroups_Load);
            this.contextMenuStrip.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridMembers)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

    }
}
