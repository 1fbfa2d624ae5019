/*
 * Runs a roll-call dialog over a RollCall data set: a combo box picks a group, and a grid bound to
 * that group's child rows lets the user add, rename, delete and reorder deputies and tick one
 * attendance status for each. The roster comes from the options' deputies file in the constructor,
 * or from XML through ShowItWithXML, and the chosen group is tracked in rollCall.CurrentGroupName.
 * Buttons and context menu items share commands in a CommandManager, and each Update handler sets
 * its command's Enabled state. OK checks the statuses, raises SaveDataEvent with the group's XML
 * and closes; FormClosed then raises CloseEvent with formatted text on OK, or an empty string
 * otherwise.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using NorvaLia.PrireLia;

namespace NorvaLia.AutomatizationForms
{
    /// <summary>
    /// Receives the current group serialised by DeputiesGroup.SaveToString, that group's name, and
    /// rollCall.MasterAsXML, in that order, when OK is accepted.
    /// </summary>
    public delegate void RollCallSaveData(string xml, string group, string xmlMaster);

    public partial class RollCallForm : Form
    {
        /// <summary>
        /// Raised only from Apply, after every row has a status; with no subscriber the data is
        /// simply not passed on.
        /// </summary>
        public event RollCallSaveData SaveDataEvent;
        /// <summary>
        /// Raised from FormClosed for user-initiated closes with the result text, an OK flag and
        /// the Time value.
        /// </summary>
        public event FormClose CloseEvent;

        /// <summary>
        /// Holds one command per button, keyed by the button's Name, so buttonAdd.Name is also the
        /// lookup key for miAdd's command.
        /// </summary>
        private CommandManager m_cm = new CommandManager();
        /// <summary>
        /// True means the user orders rows by hand with Up/Down and the name column cannot be
        /// sorted; false means rows are kept sorted by name. The constructor overwrites the default
        /// from the ovSort option.
        /// </summary>
        private bool m_bManualSort = true;
        /// <summary>
        /// Set when the group changes under automatic sorting, so DataBindingComplete re-sorts the
        /// newly bound rows once and then clears it.
        /// </summary>
        private bool m_bNeedToSortColumn;
        /// <summary>
        /// Not read in this class; it is handed unchanged to CloseEvent.
        /// </summary>
        public ulong Time = 0;
        /// <summary>
        /// Order value of the row whose name edit began, or -1 when none is pending;
        /// SetPositionToID uses it to find that row again after the edit.
        /// </summary>
        int m_ID = -1; // Старое значение индекса

        /// <summary>
        /// If any step fails, the exception is logged and shown and the form is still created,
        /// possibly with no roster loaded.
        /// </summary>
        public RollCallForm()
        {
            try
            {
                InitializeComponent();
                // Must run after InitializeComponent, because the designer creates rollCall and
                // the grid binds to it before anything is loaded.
                rollCall.Initialize();

                // RollCall Taking...
                InitializeCommandManager();

                // Indexes 0 to 5 follow the designer's column order: name, voting, present,
                // absent, excused and the hidden Order column. Reordering the designer columns
                // would mislabel these headers and break Apply, which reads cells 2 to 4 by
                // position.
                deputiesGridView.Columns[0].HeaderText = rollCall.Deputies.DeputieNameColumn.Caption;
                deputiesGridView.Columns[1].HeaderText = rollCall.Deputies.VotingColumn.Caption;
                deputiesGridView.Columns[2].HeaderText = rollCall.Deputies.PresentColumn.Caption;
                deputiesGridView.Columns[3].HeaderText = rollCall.Deputies.AbsentColumn.Caption;
                deputiesGridView.Columns[4].HeaderText = rollCall.Deputies.ExcusedColumn.Caption;
                deputiesGridView.Columns[5].HeaderText = rollCall.Deputies.OrderColumn.Caption;

                // Loading comes before the sort branch so that the automatic sort acts on rows
                // that are already bound.
                LoadFromFile(Options.DeputiesFile);

                // Обработка сортировки
                m_bManualSort = (Options.m_intOpts[OptionsValue.ovSort] != 0);
                if (m_bManualSort)
                {
                    deputiesGridView.Columns[0].SortMode = DataGridViewColumnSortMode.NotSortable;
                }
                else
                {
                    // Applied once here; on later group changes the sort is redone in
                    // DataBindingComplete, driven by m_bNeedToSortColumn.
                    deputiesGridView.Sort(deputiesGridView.Columns[0], ListSortDirection.Ascending);
                }

                this.HelpRequested += new HelpEventHandler(RollCallForm_HelpRequested);
            }
            catch (Exception ex)
            {
                Logger.OutputExceptionPnt(ex, "V8JVAMBA7PSW4DIN");
                MessageBox.Show(ex.Message);
            }
        }

        void RollCallForm_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // Marking the event handled stops the help request from being passed on to parent
            // handlers.
            EZ_Std.RunHelp("lmrs.chm", "Taking_a_Roll_Call");

            if (hlpevent != null)
                hlpevent.Handled = true;
        }

        public void ShowIt()
        {
            try
            {
                // Shown modeless, owned by the window that NativeMethods.FindWindow returns for
                // the "OpusApp" class name.
                Show(NativeMethods.FindWindow("OpusApp"));
            }
            catch (Exception ex)
            {
                Logger.OutputExceptionPnt(ex, "7RWKJWR3Z3PT2B4A");
                MessageBox.Show(ex.Message);
            }
        }

        public void ShowItWithXML(string xml, string group, string xmlMaster)
        {
            try
            {
                // The data is loaded before Show, so the first paint already shows the passed-in
                // roster and group.
                LoadFromString(xml, group, xmlMaster);
                Show(NativeMethods.FindWindow("OpusApp"));
            }
            catch (Exception ex)
            {
                Logger.OutputExceptionPnt(ex, "J7PBE23M83BNPRP9");
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Wires each command to an Execute method and an Update method that sets Enabled, and
        /// binds it to a button and its context menu item. OK has no Update handler and no menu
        /// item, so its enabled state is not managed here.
        /// </summary>
        private void InitializeCommandManager()
        {
            m_cm.Commands.Add(new Command(buttonAdd.Name,
                                          new Command.ExecuteHandler(ExecuteAddDeputies),
                                          new Command.UpdateHandler(UpdateAddDeputies)));
            m_cm.Commands[buttonAdd.Name].CommandInstances.Add(new object[] { buttonAdd, miAdd });

            m_cm.Commands.Add(new Command(buttonEdit.Name,
                                          new Command.ExecuteHandler(ExecuteEditDeputies),
                                          new Command.UpdateHandler(UpdateEditDeputies)));
            m_cm.Commands[buttonEdit.Name].CommandInstances.Add(new object[] { buttonEdit, miEdit });

            m_cm.Commands.Add(new Command(buttonDelete.Name,
                                          new Command.ExecuteHandler(ExecuteDeleteDeputies),
                                          new Command.UpdateHandler(UpdateDeleteDeputies)));
            m_cm.Commands[buttonDelete.Name].CommandInstances.Add(new object[] { buttonDelete, miDelete });

            m_cm.Commands.Add(new Command(buttonUp.Name,
                                          new Command.ExecuteHandler(ExecuteUpButton),
                                          new Command.UpdateHandler(UpdateUpButton)));
            m_cm.Commands[buttonUp.Name].CommandInstances.Add(new object[] { buttonUp, miUp });

            m_cm.Commands.Add(new Command(buttonDown.Name,
                                          new Command.ExecuteHandler(ExecuteDownButton),
                                          new Command.UpdateHandler(UpdateDownButton)));
            m_cm.Commands[buttonDown.Name].CommandInstances.Add(new object[] { buttonDown, miDown });

            m_cm.Commands.Add(new Command(buttonOK.Name,
                                          new Command.ExecuteHandler(ExecuteOkButton), null));
            m_cm.Commands[buttonOK.Name].CommandInstances.Add(new object[] { buttonOK });
        }

        /// <summary>
        /// Загрузить ростер из файла.
        /// </summary>
        private void LoadFromFile(string FileName)
        {
            // BeginUpdate and EndUpdate keep the combo box from repainting while the data set
            // fills.
            comboBoxGroups.BeginUpdate();
            rollCall.LoadDataFromFile(FileName);
            comboBoxGroups.EndUpdate();
            // Bound through the loaded Groups table rather than "Groups.Name" on the data set,
            // which Mono's ComboBox does not follow; the grid shares the combo's position.
            comboBoxGroups.DataSource = rollCall.Groups;
            comboBoxGroups.DisplayMember = comboBoxGroups.ValueMember = rollCall.Groups.NameColumn.ColumnName;
            deputiesGridView.DataSource = null;
            deputiesGridView.DataMember = "FK_Groups_Deputies";
            // DataSource is cleared before DataMember changes so that the grid never binds the new
            // member against the old source.
            deputiesGridView.DataSource = rollCall.Groups;

            // Last Active Group Name
            RollCall.GroupsRow[] rows = rollCall.Groups.Select() as RollCall.GroupsRow[];
            // Ends up as the active group name when a group has that name, otherwise as the first
            // group's name. Example: groups A, B, C with active group "B" gives "B"; with active
            // group "Z" it gives "A". With no groups it stays null.
            string firsttname = null;
            string activegroupname = Options.m_stringOpts[OptionsValue.ovActiveGroup];
            foreach (RollCall.GroupsRow row in rows)
            {
                string groupname = row.Name;

                if (firsttname == null || groupname == activegroupname)
                    firsttname = groupname;
            }

            // Setting the combo text moves the shared position, so the grid switches to that
            // group's deputies; CurrentGroupName is kept in step by hand because no change event
            // is raised here.
            comboBoxGroups.Text = firsttname;
            rollCall.CurrentGroupName = firsttname;
        }

        /// <summary>
        /// Загрузить ростер из строки.
        /// </summary>
        private void LoadFromString(string xml, string groupName, string xmlMaster)
        {
            // Start from the roster and statuses saved with the last roll call.
            rollCall.LoadDataFromString(xml, xmlMaster);
            // An unknown group name is ignored, and the current group stays the one
            // LoadDataFromString left selected.
            if (rollCall.Groups.FindByName(groupName) != null)
            {
                rollCall.CurrentGroupName = groupName;
            }
            // Moves the combo box, and through the shared binding the grid, to whichever group is
            // current.
            comboBoxGroups.Text = rollCall.CurrentGroupName;
        }

        /// <summary>
        /// Применить.
        /// </summary>
        private bool Apply()
        {
            // Returns true only when every row has a status and the save event ran without
            // throwing; otherwise the form must stay open, which ExecuteOkButton relies on.
            try
            {
                // Убедиться что у каждого депутата выбран статус
                foreach (DataGridViewRow row in deputiesGridView.Rows)
                {
                    // Cells 2, 3 and 4 are Present, Absent and Excused. The first row with none of
                    // them ticked gets focus on its Present cell, and the check stops there.
                    if ((bool)row.Cells[2].Value == false
                    && (bool)row.Cells[3].Value == false
                    && (bool)row.Cells[4].Value == false)
                    {
                        deputiesGridView.CurrentCell = row.Cells[2];
                        deputiesGridView.Focus();
                        MessageBox.Show(this, Properties.Resources.StatusMustBeDef, Text);
                        return false;
                    }
                }

                // Сортируем и сохраняем текущую группу
                DeputiesGroup group = rollCall.GetCurrentGroup();
                // Sorting before serialising makes the saved XML follow the group's final order;
                // the same call is made again in GetFormatedText.
                group.SortGroupIfNeed();
                string xml = group.SaveToString();

                string xmlMaster = rollCall.MasterAsXML;
                FireSaveDataEvent(xml, rollCall.CurrentGroupName, xmlMaster);
            }
            catch (Exception ex)
            {
                Logger.OutputExceptionPnt(ex, "H2JWNH4JYMHUN5BP");
                MessageBox.Show(ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true to keep the form open. That happens only when the form was not accepted
        /// with OK, the data differs from rollCall.OriginalXML, and the user answers anything other
        /// than Yes. FormClosing assigns the result to e.Cancel.
        /// </summary>
        private bool QueryCancel()
        {
            // Спроос подтверждения на Отмену
            if (DialogResult != DialogResult.OK && rollCall.AllAsXML().CompareTo(rollCall.OriginalXML) != 0
                && MessageBox.Show(this, Properties.Resources.QuestCancel, Options.RollCallCaption,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                // Canceled
                return true;
            }

            return false;
        }

        /// <summary>
        /// Принять результат
        /// </summary>
        /// <returns>Форматированный текст результата</returns>
        private string GetFormatedText()
        {
            // The text uses <bold> tags around the caption and section headings; names are added
            // as they are.
            string sResult = string.Format("<bold>{0}.</bold>", Options.RollCallCaption);

            // Интератор группы
            DeputiesGroup group = rollCall.GetCurrentGroup();
            group.SortGroupIfNeed();

            // Подготовка списков
            string sPresent = "\r\n<bold>Present:</bold> ";
            string sAbsent = "\r\n<bold>Absent:</bold> ";
            string sExcused = "\r\n<bold>Excused:</bold> ";

            bool bPresent = false;
            bool bAbsent = false;
            bool bExcused = false;
            // Each deputy lands in the first matching list in the order Present, Absent, Excused,
            // so a deputy with several flags is listed only once. A present deputy whose _vote is
            // not true gets " (Not voting)" after the name.
            foreach (Deputy deputy in group)
            {
                if (deputy.Present)
                {
                    if (deputy._vote == true)
                        sPresent += string.Format("{0}, ", deputy._name);
                    else
                        sPresent += string.Format("{0} (Not voting), ", deputy._name);
                    bPresent = true;
                }
                else if (deputy.Absent)
                {
                    sAbsent += string.Format("{0}, ", deputy._name);
                    bAbsent = true;
                }
                else if (deputy.Excused)
                {
                    sExcused += string.Format("{0}, ", deputy._name);
                    bExcused = true;
                }
            }

            // Результат
            if (bPresent)
                sResult += sPresent.Remove(sPresent.Length - 2, 2) + ".";
            if (bAbsent)
                sResult += sAbsent.Remove(sAbsent.Length - 2, 2) + ".";
            if (bExcused)
                sResult += sExcused.Remove(sExcused.Length - 2, 2) + ".";

            return sResult;
        }

        /// <summary>
        /// Runs on every selection change. It searches only when a name edit stored an Order in
        /// m_ID, or when the name column is not sortable, and then selects the first cell of the
        /// row whose Order equals m_ID.
        /// </summary>
        private void SetPositionToID()
        {
            if (m_ID != -1 || deputiesGridView.Columns[0].SortMode == DataGridViewColumnSortMode.NotSortable)
            {
                int idIndex = deputiesGridView.Columns[rollCall.Deputies.OrderColumn.ColumnName].Index;
                int currIndex = -1;
                foreach (DataGridViewRow currRow in deputiesGridView.Rows)
                {
                    if (Convert.ToInt32(currRow.Cells[idIndex].Value) == m_ID)
                    {
                        currIndex = currRow.Index;
                        break;
                    }
                }
                // m_ID is reset before CurrentCell is set, so the SelectionChanged raised by that
                // assignment does not look for the same row again.
                m_ID = -1;
                if (-1 != currIndex)
                {
                    deputiesGridView.CurrentCell = deputiesGridView.Rows[currIndex].Cells[0];
                }
            }
        }

        private void UpdateAddDeputies(Command cmd)
        {
            // Adding needs a selected group, because the new row has to belong to a group shown in
            // the grid.
            cmd.Enabled = (comboBoxGroups.SelectedIndex != -1);
        }

        private void ExecuteAddDeputies(Command cmd)
        {
            try
            {
                // Validate commits a pending edit in the current row before a new data row is
                // added, so the edit is not lost when the grid rebinds.
                if (deputiesGridView.IsCurrentRowDirty)
                {
                    Validate();
                }

                RollCall.DeputiesRow newRow = rollCall.Deputies.NewRow() as RollCall.DeputiesRow;
                // Этот код корректно добавляет записи в dataset
                rollCall.Deputies.Rows.Add(newRow);

                foreach (DataGridViewRow row in deputiesGridView.Rows)
                {
                    // The grid row is found by the Order value the new data row carries; that
                    // row's name cell is made current and opened for editing.
                    if (newRow.Order == Convert.ToInt32(row.Cells[rollCall.Deputies.OrderColumn.Caption].Value))
                    {
                        deputiesGridView.CurrentCell = row.Cells[0];
                        deputiesGridView.Focus();
                        deputiesGridView.BeginEdit(true);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.OutputExceptionPnt(ex, "CWPBXEG8L44D76FJ");
                MessageBox.Show(ex.Message);
            }
        }

        private void UpdateEditDeputies(Command cmd)
        {
            cmd.Enabled = (deputiesGridView.CurrentRow != null);
        }

        private void ExecuteEditDeputies(Command cmd)
        {
            try
            {
                // Editing always starts on the name cell (column 0), whatever cell of the row was
                // current.
                deputiesGridView.CurrentCell = deputiesGridView.CurrentRow.Cells[0];
                deputiesGridView.Focus();
                deputiesGridView.BeginEdit(true);
            }
            catch (Exception ex)
            {
                Logger.OutputExceptionPnt(ex, "Y4TY8SPJE35ELCIK");
                MessageBox.Show(ex.Message);
            }
        }

        private void UpdateDeleteDeputies(Command cmd)
        {
            cmd.Enabled = (deputiesGridView.CurrentRow != null);
        }

        private void ExecuteDeleteDeputies(Command cmd)
        {
            try
            {
                // Removing the grid row deletes the bound deputy row from the data set; nothing is
                // asked of the user.
                deputiesGridView.Rows.Remove(deputiesGridView.CurrentRow);
            }
            catch (Exception ex)
            {
                Logger.OutputExceptionPnt(ex, "8LEHGEI359FN5XLI");
                MessageBox.Show(ex.Message);
            }
        }

        private void UpdateUpButton(Command cmd)
        {
            // Moving a row is allowed only in manual sort mode and not on the first row;
            // UpdateDownButton keeps the matching rule for the last row.
            cmd.Enabled = m_bManualSort && deputiesGridView.CurrentRow != null
                              && deputiesGridView.CurrentRow.Index > 0;
        }

        private void ExecuteUpButton(Command cmd)
        {
            try
            {
                int index = deputiesGridView.CurrentRow.Index;
                int colInx = deputiesGridView.CurrentCell.ColumnIndex;

                // Each grid row is matched to its data row by group name and deputy name. Both
                // names go through EZ_Std.DoubleApost before being placed inside the quoted
                // filter. If nothing matches, indexing [0] throws and the catch below reports the
                // error.
                RollCall.DeputiesRow row1 = rollCall.Deputies.Select(
                    string.Format("{0} = '{1}' and {2} = '{3}'",
                                  rollCall.Deputies.GroupNameColumn.ColumnName,
                                  EZ_Std.DoubleApost(rollCall.CurrentGroupName),
                                  rollCall.Deputies.DeputieNameColumn.ColumnName,
                                  EZ_Std.DoubleApost(deputiesGridView.CurrentRow.Cells[0].Value.ToString())))[0] as RollCall.DeputiesRow;
                RollCall.DeputiesRow row2 = rollCall.Deputies.Select(
                    string.Format("{0} = '{1}' and {2} = '{3}'",
                                  rollCall.Deputies.GroupNameColumn.ColumnName,
                                  EZ_Std.DoubleApost(rollCall.CurrentGroupName),
                                  rollCall.Deputies.DeputieNameColumn.ColumnName,
                                  EZ_Std.DoubleApost(deputiesGridView.Rows[index - 1].Cells[0].Value.ToString())))[0] as RollCall.DeputiesRow;

                long order1 = row1.Order;
                long order2 = row2.Order;
                // The orders are swapped through -1, so the two rows never hold the same Order
                // value during the swap. Example: order1 = 5 and order2 = 4 give row2 -1, then
                // row1 4, then row2 5.
                row2.Order = -1;
                row1.Order = order2;
                row2.Order = order1;

                // Sorting by the hidden Order column shows the new order. The selection then
                // follows the moved row to index - 1 and stays in the same column.
                deputiesGridView.Sort(deputiesGridView.Columns["Order"], ListSortDirection.Ascending);
                deputiesGridView.CurrentCell = deputiesGridView.Rows[index - 1].Cells[colInx];
            }
            catch (Exception ex)
            {
                Logger.OutputExceptionPnt(ex, "YPR54GZYW4V4E68E");
                MessageBox.Show(ex.Message);
            }
        }

        private void UpdateDownButton(Command cmd)
        {
            // Allowed only in manual sort mode when a row exists below the current one, so
            // Rows[index + 1] below is always valid.
            cmd.Enabled = m_bManualSort && deputiesGridView.CurrentRow != null
                              && deputiesGridView.CurrentRow.Index + 1 < deputiesGridView.Rows.Count;
        }

        private void ExecuteDownButton(Command cmd)
        {
            try
            {
                int index = deputiesGridView.CurrentRow.Index;
                int colInx = deputiesGridView.CurrentCell.ColumnIndex;

                // The same lookup and swap as ExecuteUpButton, but with the row below, and the
                // selection then follows the moved row to index + 1.
                string filter = string.Format("{0} = '{1}' and {2} = '{3}'",
                                  rollCall.Deputies.GroupNameColumn.ColumnName,
                                  EZ_Std.DoubleApost(rollCall.CurrentGroupName),
                                  rollCall.Deputies.DeputieNameColumn.ColumnName,
                                  EZ_Std.DoubleApost(deputiesGridView.CurrentRow.Cells[0].Value.ToString()));
                RollCall.DeputiesRow row1 = rollCall.Deputies.Select(filter)[0]
                                            as RollCall.DeputiesRow;
                RollCall.DeputiesRow row2 = rollCall.Deputies.Select(
                    string.Format("{0} = '{1}' and {2} = '{3}'",
                                  rollCall.Deputies.GroupNameColumn.ColumnName,
                                  EZ_Std.DoubleApost(rollCall.CurrentGroupName),
                                  rollCall.Deputies.DeputieNameColumn.ColumnName,
                                  EZ_Std.DoubleApost(deputiesGridView.Rows[index + 1].Cells[0].Value.ToString())))[0] as RollCall.DeputiesRow;

                long order1 = row1.Order;
                long order2 = row2.Order;
                row2.Order = -1;
                row1.Order = order2;
                row2.Order = order1;

                deputiesGridView.Sort(deputiesGridView.Columns["Order"], ListSortDirection.Ascending);
                deputiesGridView.CurrentCell = deputiesGridView.Rows[index + 1].Cells[colInx];
            }
            catch (Exception ex)
            {
                Logger.OutputExceptionPnt(ex, "D6CUPEPARB6C67AT");
                MessageBox.Show(ex.Message);
            }
        }

        private void ExecuteOkButton(Command cmd)
        {
            try
            {
                // A failed Apply has already told the user what is wrong, so the form stays open
                // with DialogResult unchanged.
                if (!Apply()) return;

                // DialogResult is set before Close, so QueryCancel lets the close go ahead and
                // FormClosed raises CloseEvent with the formatted text.
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                Logger.OutputExceptionPnt(ex, "LACDGR999S55SQ75");
                MessageBox.Show(ex.Message);
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // Close still passes through FormClosing, which asks for confirmation when the
                // data has changed.
                DialogResult = DialogResult.Cancel;
                Close();
            }
            catch (Exception ex)
            {
                Logger.OutputExceptionPnt(ex, "DLWU0WSVTBAI8SHW");
                MessageBox.Show(ex.Message);
            }
        }

        private void comboBoxGroups_Changed(object sender, EventArgs e)
        {
            // The group is taken from the combo text, because the grid's bound rows change through
            // the shared binding position rather than through this handler.
            rollCall.CurrentGroupName = comboBoxGroups.Text;

            if (!m_bManualSort)
            {
                m_bNeedToSortColumn = true;
            }
        }

        /// <summary>
        /// Rebinding to another group drops the grid's sort, so the name sort is applied here once
        /// after binding finishes whenever a group change asked for it.
        /// </summary>
        private void deputiesGridView_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            try
            {
                if (m_bNeedToSortColumn)
                {
                    deputiesGridView.Sort(deputiesGridView.Columns[0], ListSortDirection.Ascending);
                    m_bNeedToSortColumn = false;
                }
            }
            catch (Exception ex)
            {
                Logger.OutputExceptionPnt(ex, "F4FG3NIF1XPX1LQS");
                MessageBox.Show(ex.Message);
            }
        }

        private void deputiesGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            try
            {
                // Runs as soon as a cell becomes dirty, before the user leaves it, so checkbox
                // clicks are handled immediately.
                if (deputiesGridView.IsCurrentCellDirty)
                {
                    string columnName = deputiesGridView.Columns[deputiesGridView.CurrentCell.ColumnIndex].DataPropertyName;
                    if ((columnName == rollCall.Deputies.PresentColumn.ColumnName
                        || columnName == rollCall.Deputies.AbsentColumn.ColumnName
                        || columnName == rollCall.Deputies.ExcusedColumn.ColumnName))
                    {
                        // Value still holds the committed state, so true means the click would
                        // clear a ticked status. That edit is cancelled, so a status cannot be
                        // unticked directly and Apply's rule of one status per row stays
                        // reachable.
                        if ((bool)deputiesGridView.CurrentCell.Value == true)
                        {
                            deputiesGridView.CancelEdit();
                            return;
                        }
                        // Committing right away writes the new status to the data row. The row is
                        // then repainted so that its other status cells show the data row's
                        // current values.
                        deputiesGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
                        deputiesGridView.InvalidateRow(deputiesGridView.CurrentRow.Index);
                    }
                    else if (columnName == rollCall.Deputies.DeputieNameColumn.ColumnName)
                    {
                        // запоминаем старое значение индекса
                        try
                        {
                            // When a name edit starts, the row's Order is saved in m_ID; if it
                            // cannot be read, -1 means the selection will not be restored.
                            int currIndex = deputiesGridView.CurrentRow.Index;
                            int orderIndex = deputiesGridView.Columns[rollCall.Deputies.OrderColumn.ColumnName].Index;
                            m_ID = Convert.ToInt32(deputiesGridView.Rows[currIndex].Cells[orderIndex].Value);
                        }
                        catch (Exception)
                        {
                            m_ID = -1;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.OutputExceptionPnt(ex, "WG6HN3M5IEUZRAV2");
                MessageBox.Show(ex.Message);
            }
        }

        private void RollCallForm_Load(object sender, EventArgs e)
        {
            try
            {
                Options.LoadFormPosition(this);
            }
            catch (Exception ex)
            {
                Logger.OutputExceptionPnt(ex, "9ZH8YB4WDRRWM8FM");
                MessageBox.Show(ex.Message);
            }
        }

        private void RollCallForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // Confirmation is asked only for user-initiated closes; Close() called from OK and
                // Cancel also counts as one here.
                if (CloseReason.UserClosing == e.CloseReason)
                	e.Cancel = QueryCancel();
            }
            catch (Exception ex)
            {
                Logger.OutputExceptionPnt(ex, "VL10MN7JOBT993CK");
                MessageBox.Show(ex.Message);
            }
        }

        private void RollCallForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                // The position is saved on every close, before the close reason is checked.
                Options.SaveFormPosition(this);
                // CloseEvent is raised only for user-initiated closes; other close reasons do not
                // raise it.
                if (CloseReason.UserClosing == e.CloseReason)
                {
                    if (DialogResult == DialogResult.OK)
                    {
                        FireCloseEvent(GetFormatedText(), true, Time);
                    }
                    else
                    {
                        FireCloseEvent(string.Empty, false, Time);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.OutputExceptionPnt(ex, "YP8MJXHW0ZR8636O");
                MessageBox.Show(ex.Message);
            }
        }

        private void deputiesGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Only errors in the name column are cancelled and reported with the DupError message;
            // errors in other columns are left as received.
            if(e.ColumnIndex ==0)
            {
                e.Cancel = true;
                MessageBoxEx.Show(Properties.Resources.DupError, Properties.Resources.RollcallCaption
                    , MessageBoxButtons.OK, MessageBoxIcon.Error); 
            }
        }

        private void deputiesGridView_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            // A right-click moves the current cell to the clicked row, so the context menu
            // commands act on that row.
            if (e.Button == MouseButtons.Right)
            {
                try
                {
                    // Currently selected row is also the row the user right clicks on
                    if (deputiesGridView.CurrentCell != null && deputiesGridView.CurrentCell.RowIndex == e.RowIndex)
                    {
                        return;
                    }

                    // Otherwise, the user has right clicked an unselected row.
                    // Simulate a left click to deselect the current row and select the new one.
                    deputiesGridView.EndEdit();
                    // Header and outside clicks have a negative index and leave the selection
                    // alone.
                    if (e.ColumnIndex >= 0 && e.RowIndex >= 0)
                    {
                        deputiesGridView.CurrentCell = deputiesGridView[0, e.RowIndex];
                    }

                }
                catch (Exception ex)
                {
                    Logger.OutputExceptionPnt(ex, "DXUCG5SFCSPBCFE5");
                    MessageBox.Show(ex.Message);
                }
            }
        }

        private void deputiesGridView_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                // Any exception from restoring the position is logged and shown here instead of
                // escaping the grid's event.
                SetPositionToID();
            }
            catch (Exception ex)
            {
                Logger.OutputExceptionPnt(ex, "D0ZNU0FVCVKJDJFA");
                MessageBox.Show(ex.Message);
            }
        }

        private void FireSaveDataEvent(string xml, string group, string xmlMaster)
        {
            // Without a subscriber the save is skipped silently, and Apply still reports success.
            if (SaveDataEvent == null)
            {
                return;
            }
            SaveDataEvent(xml, group, xmlMaster);
        }

        private void FireCloseEvent(string result, bool isOK, ulong timeLocal)
        {
            // Without a subscriber the close result is dropped and the form closes normally.
            if (CloseEvent == null)
            {
                return;
            }
            CloseEvent(result, isOK, timeLocal);
        }
    }
}
