/*
 * Shows and changes the hot key for each enabled toolbar action, using HotKeysOptions objects.
 * Three copies are kept: defaults, a working copy changed by the buttons and the SetHotKey dialog,
 * and a snapshot taken at load and after Apply. Dirtiness compares the working copy with the
 * snapshot, and the Restore button is enabled while the working copy differs from the defaults.
 * Loading fills a grid with one row per enabled action from index 1 up and records each row's
 * action in m_aiLinesToActions. Each edit refreshes the key cell, the Add/Remove buttons through
 * dataGridViewHotKeys_CurrentCellChanged, and the dirty flag.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using NorvaLia;

namespace Configurator
{
	public class PageHotkeys : PropertyPage
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Button buttHotkeysRestDef;
		private System.Windows.Forms.DataGridView dataGridViewHotKeys;
		private System.Windows.Forms.Button buttonAddKey;
		private System.Windows.Forms.DataGridViewTextBoxColumn ActionName;
		private System.Windows.Forms.DataGridViewTextBoxColumn Hotkey;
		private System.Windows.Forms.Button buttonRemoveKey;
		private System.Windows.Forms.Label label1;

		//---------------------------------------------------------------------

		// Умолчательные настройки и их рабочая копия
		private readonly HotKeysOptions m_DefaultOptions = new HotKeysOptions();
		/// <summary>
		/// ReadFromReg and CopyFrom overwrite this object in place, and the same object is handed
		/// to the SetHotKey dialog.
		/// </summary>
		private HotKeysOptions m_CurrOptions = new HotKeysOptions();

		// Настройки, какими они были, когда страница открылась или какими они стали после последнего Apply
		private HotKeysOptions m_LastSavedOptions = new HotKeysOptions();

	 
		// Таблица соответствия строки в гриде номеру кнопки.
		// Состоит из строк, для которых флаг активности не RdOnly
		private readonly int[] m_aiLinesToActions = new int[(int)HotKeysOptions.Actions.NumbOfActions];

//-----------------------------------------------------------------------------

		public PageHotkeys()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
		}

//-----------------------------------------------------------------------------

		public override bool Apply()
		{
			// With nothing changed there is nothing to write, but success is still reported.
			if (!IsDirty)
				return true;

			m_CurrOptions.WriteToReg();

			// The snapshot is taken after writing, so UpdateDirty finds the two copies equal,
			// clears IsDirty and refreshes the Restore button.
			m_LastSavedOptions.CopyFrom(m_CurrOptions);
			UpdateDirty();
			return true;
		}

//-----------------------------------------------------------------------------

		/// <summary>
		/// ТекущОпции всех вкладок уже перечитаны
		/// </summary>
		public override void ReLoadAfterImport()
		{
			// A null sender makes PageHotkeys_Load skip its column auto-size step on reload.
			PageHotkeys_Load(null, null);
		}


//-----------------------------------------------------------------------------

		public override void UpdateDirty()
		{
			// Dirtiness is judged against m_LastSavedOptions and the Restore button against
			// m_DefaultOptions, independently of each other.
			IsDirty = !m_CurrOptions.IsEqTo(m_LastSavedOptions);
			buttHotkeysRestDef.Enabled = !m_CurrOptions.IsEqTo(m_DefaultOptions);
		}

		private void PageHotkeys_Load(object sender, System.EventArgs e)
		{
			// Обесцвечивается вместо того чтобы валиться
			if (DesignMode) return;

			// Next free slot in m_aiLinesToActions; it ends equal to the number of rows added.
			int iCurrTableLine = 0;

			m_CurrOptions.ReadFromReg();
			// The snapshot is taken right after reading, so a freshly loaded page starts clean.
			m_LastSavedOptions.CopyFrom(m_CurrOptions);
			UpdateDirty();

			// Rows are rebuilt from scratch, so a reload after import does not append duplicates.
			dataGridViewHotKeys.Rows.Clear();

			// Starts at 1, so action 0 never gets a row; LineToAction also maps no selection to 0.
			for (int i=1; i<(int)HotKeysOptions.Actions.NumbOfActions; i++)
			{
				if (m_CurrOptions.m_abIsActiEnable[i])
				{
					string[] sLine = new string[] {m_CurrOptions.m_asActionNames[i], HotKeysOptions.KeyToString(m_CurrOptions.m_aiHotKeys[i])};

					// Row iCurrTableLine now shows action i; the post-increment keeps rows and
					// table entries in step.
					m_aiLinesToActions[iCurrTableLine++] = i;
					dataGridViewHotKeys.Rows.Add(sLine);
				}
			}

			dataGridViewHotKeys.Rows[0].Selected = true;

			// Задание AutoSize в дизайнере приводит к IndexOutOfRangeExc при паре значений ширины окна!?
			// Вызывать перерасчет ширины только при первой загрузке страницы
			if (sender != null)
			{
				// Fill computes widths that span the grid once, and switching back to None keeps
				// those widths fixed.
				dataGridViewHotKeys.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
				dataGridViewHotKeys.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.None;
			}
		}

		//---------------------------------------------------------------------
		/// <summary>
		/// Т.к. строки в гриде позиионируются, есть возможность, что ни одна не выбрана
		/// и в этом случае вернется -1
		/// </summary>
		private int GetSelectedLine()
		{
			// Based on the grid's current cell, not on its Selected rows.
			DataGridViewCell oCurrCell = dataGridViewHotKeys.CurrentCell;
			if(oCurrCell != null)
				return oCurrCell.RowIndex;

			return -1;
		}

		//---------------------------------------------------------------------
		private int LineToAction(int iLine)
		{
			return (iLine>=0) ? m_aiLinesToActions[iLine] : 0;
		}

		//---------------------------------------------------------------------
		private void UpdateKeyNameInGrid(int iLine)
		{
			// Column 1 is the Hotkey column. Rows keep their actions, so only the key text needs
			// refreshing.
			dataGridViewHotKeys.Rows[iLine].Cells[1].Value = HotKeysOptions.KeyToString(m_CurrOptions.m_aiHotKeys[LineToAction(iLine)]);
		}
		//---------------------------------------------------------------------
		private void buttHotkeysRestDef_Click(object sender, System.EventArgs e)
		{
			// A restore leaves the row-to-action mapping unchanged, so refreshing each row's key
			// text is enough.
			m_CurrOptions.CopyFrom(m_DefaultOptions);
			UpdateDirty();

			for (int i=0; i < dataGridViewHotKeys.Rows.Count; i++)
				UpdateKeyNameInGrid(i);

			// Selected строкой "Show/Hide Vote Red Lines" нужно в данном случае задавать "руками".
			dataGridViewHotKeys_CurrentCellChanged(null, null);
		}


		//---------------------------------------------------------------------
		private void buttonAddKey_Click(object sender, System.EventArgs e)
		{
			int iLine = GetSelectedLine();
			if (iLine < 0)
				return;

			// The dialog gets the working copy and the action index. On any result other than OK,
			// the grid, buttons and dirty flag are left as they were.
			using (SetHotKey oSetHotKey = new SetHotKey(m_CurrOptions, LineToAction(iLine)))
				if (oSetHotKey.ShowDialog() != System.Windows.Forms.DialogResult.OK)
					return;

			UpdateKeyNameInGrid(iLine);
			dataGridViewHotKeys_CurrentCellChanged(null, null);
			UpdateDirty();
		}

		//---------------------------------------------------------------------
		private void buttonRemoveKey_Click(object sender, System.EventArgs e)
		{
			int iLine = GetSelectedLine();
			// Zero marks an action with no hot key, matching the bKey test in
			// dataGridViewHotKeys_CurrentCellChanged.
			m_CurrOptions.m_aiHotKeys[LineToAction(iLine)] = 0;
			UpdateKeyNameInGrid(iLine);
			dataGridViewHotKeys_CurrentCellChanged(null, null);
			UpdateDirty();
		}

		//---------------------------------------------------------------------
		private void dataGridViewHotKeys_CurrentCellChanged(object sender, System.EventArgs e)
		{
			// A nonzero key turns the first button into Change and enables Remove; zero shows Add
			// and disables Remove.
			bool bKey = (m_CurrOptions.m_aiHotKeys[LineToAction(GetSelectedLine())] != 0);

			buttonAddKey.Text = bKey ? Properties.Resources.TextChangeHotkey : Properties.Resources.TextAddHotkey;
			buttonRemoveKey.Enabled = bKey;
		}

		private void dataGridViewHotKeys_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			// Reuses the Add/Change logic on the grid's current row; the event's cell index is not
			// used.
			buttonAddKey_Click(null, null);
		}

		#region Component Designer generated code
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Designer components are released only on an explicit Dispose; base.Dispose runs in
			// both cases.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}



		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.buttHotkeysRestDef = new System.Windows.Forms.Button();
			this.dataGridViewHotKeys = new System.Windows.Forms.DataGridView();
			this.ActionName = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Hotkey = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.buttonAddKey = new System.Windows.Forms.Button();
			this.buttonRemoveKey = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewHotKeys)).BeginInit();
			this.SuspendLayout();
			// 
			// buttHotkeysRestDef
			// 
			this.buttHotkeysRestDef.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttHotkeysRestDef.AutoSize = true;
			this.buttHotkeysRestDef.Location = new System.Drawing.Point(235, 30);
			this.buttHotkeysRestDef.Name = "buttHotkeysRestDef";
			this.buttHotkeysRestDef.Size = new System.Drawing.Size(172, 27);
			this.buttHotkeysRestDef.TabIndex = 0;
			this.buttHotkeysRestDef.Text = "Restore default hot keys";
			this.buttHotkeysRestDef.UseVisualStyleBackColor = true;
			this.buttHotkeysRestDef.Click += new System.EventHandler(this.buttHotkeysRestDef_Click);
			// 
			// dataGridViewHotKeys
			// 
			this.dataGridViewHotKeys.AllowUserToAddRows = false;
			this.dataGridViewHotKeys.AllowUserToDeleteRows = false;
			this.dataGridViewHotKeys.AllowUserToResizeRows = false;
			this.dataGridViewHotKeys.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.dataGridViewHotKeys.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridViewHotKeys.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.dataGridViewHotKeys.CausesValidation = false;
			this.dataGridViewHotKeys.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
			this.dataGridViewHotKeys.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridViewHotKeys.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ActionName,
            this.Hotkey});
			this.dataGridViewHotKeys.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
			this.dataGridViewHotKeys.GridColor = System.Drawing.SystemColors.ControlLight;
			this.dataGridViewHotKeys.Location = new System.Drawing.Point(0, 63);
			this.dataGridViewHotKeys.MultiSelect = false;
			this.dataGridViewHotKeys.Name = "dataGridViewHotKeys";
			this.dataGridViewHotKeys.ReadOnly = true;
			this.dataGridViewHotKeys.RowHeadersVisible = false;
			this.dataGridViewHotKeys.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
			this.dataGridViewHotKeys.RowTemplate.Height = 24;
			this.dataGridViewHotKeys.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridViewHotKeys.ShowCellErrors = false;
			this.dataGridViewHotKeys.ShowEditingIcon = false;
			this.dataGridViewHotKeys.ShowRowErrors = false;
			this.dataGridViewHotKeys.Size = new System.Drawing.Size(410, 131);
			this.dataGridViewHotKeys.TabIndex = 1;
			this.dataGridViewHotKeys.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewHotKeys_CellDoubleClick);
			this.dataGridViewHotKeys.CurrentCellChanged += new System.EventHandler(this.dataGridViewHotKeys_CurrentCellChanged);
			// 
			// ActionName
			// 
			this.ActionName.HeaderText = "Toolbar button";
			this.ActionName.Name = "ActionName";
			this.ActionName.ReadOnly = true;
			this.ActionName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.ActionName.Width = 202;
			// 
			// Hotkey
			// 
			this.Hotkey.HeaderText = "Hot Key";
			this.Hotkey.Name = "Hotkey";
			this.Hotkey.ReadOnly = true;
			this.Hotkey.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.Hotkey.Width = 201;
			// 
			// buttonAddKey
			// 
			this.buttonAddKey.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.buttonAddKey.Location = new System.Drawing.Point(0, 200);
			this.buttonAddKey.Name = "buttonAddKey";
			this.buttonAddKey.Size = new System.Drawing.Size(130, 27);
			this.buttonAddKey.TabIndex = 2;
			this.buttonAddKey.Text = "Change Hot Key";
			this.buttonAddKey.UseVisualStyleBackColor = true;
			this.buttonAddKey.Click += new System.EventHandler(this.buttonAddKey_Click);
			// 
			// buttonRemoveKey
			// 
			this.buttonRemoveKey.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.buttonRemoveKey.Location = new System.Drawing.Point(157, 200);
			this.buttonRemoveKey.Name = "buttonRemoveKey";
			this.buttonRemoveKey.Size = new System.Drawing.Size(130, 27);
			this.buttonRemoveKey.TabIndex = 3;
			this.buttonRemoveKey.Text = "Remove Hot Key";
			this.buttonRemoveKey.UseVisualStyleBackColor = true;
			this.buttonRemoveKey.Click += new System.EventHandler(this.buttonRemoveKey_Click);
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(410, 17);
			this.label1.TabIndex = 4;
			this.label1.Text = "You must restart MS Word to use a new hot key.";
			this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// PageHotkeys
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.buttonRemoveKey);
			this.Controls.Add(this.buttonAddKey);
			this.Controls.Add(this.dataGridViewHotKeys);
			this.Controls.Add(this.buttHotkeysRestDef);
			this.Name = "PageHotkeys";
			this.Size = new System.Drawing.Size(410, 230);
			this.Load += new System.EventHandler(this.PageHotkeys_Load);
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewHotKeys)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
