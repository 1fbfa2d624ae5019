/*
 * Base control for a settings page in the main window. Subclasses override the apply, select,
 * deselect and cancel hooks and track unsaved edits through IsDirty. Static helpers move a single
 * selected grid row up or down and reject blank text boxes.
 */
using System;
using System.Windows.Forms;
using Configurator.Properties;
using NorvaLia;
using FenmeBex.Configurator;

namespace Configurator
{
    public class PropertyPage : UserControl
    {
        private bool _isDirty;

        public event PageChangedEvent OnPageChanged;

        public MainForm Parent { get { return Program.MainWindow; } }
        public bool IsActivePage { get { return Parent.SelectedPage == this; } }

        #region Event processor

        public virtual bool Apply() { return true; }

        public virtual void ReLoadAfterImport() { }

        /// <summary>
        /// By default a page asks to confirm cancelling only when it holds unsaved edits.
        /// </summary>
        public virtual bool QueryCancel() { return IsDirty; }

        public virtual bool Select() { return true; }

        public virtual bool Deselect() { return true; }

        public bool IsDirty
        {
            get { return _isDirty; }
            set
            {
                // Setting the same value again raises no event, so listeners see only real
                // transitions.
                if (_isDirty != value)
                {
                    _isDirty = value;
                    PageChanged();
                }
            }
        }

        public void PageChanged()
        {
            if (OnPageChanged != null)
                OnPageChanged(this);
        }

        #endregion


        public virtual void UpdateDirty() { }

        /// <summary>
        /// True only with exactly one selected row not already at the edge in that direction; row 0
        /// with iDirection -1 gives false.
        /// </summary>
        static public bool CanMoveGridSelUpDown(DataGridView gridView,int iDirection)
        {
            DataGridViewSelectedRowCollection oSelRows = gridView.SelectedRows;
            if (oSelRows.Count != 1)
                return false;

            int iIndex = oSelRows[0].Index;
            return (iDirection < 0 && iIndex > 0) || (iDirection > 0 && iIndex < (gridView.RowCount-1));
        }

        static public void MoveGridSelUpDown(DataGridView gridView, int iDirection)
        {
            DataGridViewRow oSelRow = gridView.SelectedRows[0];
            int iNewPosition = oSelRow.Index + iDirection;
            gridView.Rows.RemoveAt(oSelRow.Index);
            gridView.Rows.Insert(iNewPosition, oSelRow);

            // Clearing first forces the current cell to reset onto the moved row, whose Index is
            // now the new position.
            gridView.CurrentCell = null;
            gridView.CurrentCell = gridView[0, oSelRow.Index];
        }

        public bool CheckIfTextBoxNoEmpty(TextBox textBox)
        {
            if (textBox.Text.Trim().Length == 0)
            {
                MessageBoxEx.Show(this, Resources.ErrorVoteTextEmpty, Program.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                textBox.Focus();
                return false;
            }

            return true;
        }

    }
}
