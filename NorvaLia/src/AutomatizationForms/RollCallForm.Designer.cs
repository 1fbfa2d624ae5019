namespace NorvaLia.AutomatizationForms
{
    partial class RollCallForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RollCallForm));
            this.buttonUp = new System.Windows.Forms.Button();
            this.buttonDown = new System.Windows.Forms.Button();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.buttonEdit = new System.Windows.Forms.Button();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.ColumnName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnVote = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.ColumnPresent = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.ColumnAbsent = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.ColumnExcused = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.comboBoxGroups = new System.Windows.Forms.ComboBox();
            this.rollCall = new RollCall();
            this.label1 = new System.Windows.Forms.Label();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewCheckBoxColumn1 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.dataGridViewCheckBoxColumn2 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.dataGridViewCheckBoxColumn3 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.dataGridViewCheckBoxColumn4 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.label2 = new System.Windows.Forms.Label();
            this.deputiesGridView = new DataGridViewEx();
            this.deputieNameDataGridViewTextBoxColumnR = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.votingDataGridViewCheckBoxColumnR = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.presentDataGridViewCheckBoxColumnR = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.absentDataGridViewCheckBoxColumnR = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.excusedDataGridViewCheckBoxColumnR = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.Order = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.contextMenuGrid = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.miAdd = new System.Windows.Forms.ToolStripMenuItem();
            this.miEdit = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.miDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.miUp = new System.Windows.Forms.ToolStripMenuItem();
            this.miDown = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.rollCall)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.deputiesGridView)).BeginInit();
            this.contextMenuGrid.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonUp
            // 
            this.buttonUp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonUp.Image = ((System.Drawing.Image)(resources.GetObject("buttonUp.Image")));
            this.buttonUp.Location = new System.Drawing.Point(416, 244);
            this.buttonUp.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.buttonUp.Name = "buttonUp";
            this.buttonUp.Size = new System.Drawing.Size(34, 28);
            this.buttonUp.TabIndex = 5;
            this.buttonUp.UseVisualStyleBackColor = true;
            // 
            // buttonDown
            // 
            this.buttonDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonDown.Image = ((System.Drawing.Image)(resources.GetObject("buttonDown.Image")));
            this.buttonDown.Location = new System.Drawing.Point(457, 244);
            this.buttonDown.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.buttonDown.Name = "buttonDown";
            this.buttonDown.Size = new System.Drawing.Size(34, 28);
            this.buttonDown.TabIndex = 6;
            this.buttonDown.UseVisualStyleBackColor = true;
            // 
            // buttonDelete
            // 
            this.buttonDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonDelete.Location = new System.Drawing.Point(262, 244);
            this.buttonDelete.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new System.Drawing.Size(144, 28);
            this.buttonDelete.TabIndex = 4;
            this.buttonDelete.Text = "Delete participant";
            this.buttonDelete.UseVisualStyleBackColor = true;
            // 
            // buttonEdit
            // 
            this.buttonEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonEdit.Location = new System.Drawing.Point(155, 244);
            this.buttonEdit.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.Size = new System.Drawing.Size(99, 28);
            this.buttonEdit.TabIndex = 3;
            this.buttonEdit.Text = "Edit name";
            this.buttonEdit.UseVisualStyleBackColor = true;
            // 
            // buttonAdd
            // 
            this.buttonAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonAdd.Location = new System.Drawing.Point(17, 244);
            this.buttonAdd.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Size = new System.Drawing.Size(131, 28);
            this.buttonAdd.TabIndex = 2;
            this.buttonAdd.Text = "Add participant";
            this.buttonAdd.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.Location = new System.Drawing.Point(286, 282);
            this.buttonOK.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(99, 28);
            this.buttonOK.TabIndex = 7;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(392, 282);
            this.buttonCancel.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(99, 28);
            this.buttonCancel.TabIndex = 8;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // ColumnName
            // 
            this.ColumnName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ColumnName.DataPropertyName = "ColumnName";
            this.ColumnName.HeaderText = "Name";
            this.ColumnName.MinimumWidth = 20;
            this.ColumnName.Name = "ColumnName";
            this.ColumnName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ColumnVote
            // 
            this.ColumnVote.DataPropertyName = "ColumnVoting";
            this.ColumnVote.FalseValue = "false";
            this.ColumnVote.FillWeight = 50F;
            this.ColumnVote.HeaderText = "Voting";
            this.ColumnVote.MinimumWidth = 10;
            this.ColumnVote.Name = "ColumnVote";
            this.ColumnVote.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.ColumnVote.TrueValue = "true";
            this.ColumnVote.Width = 50;
            // 
            // ColumnPresent
            // 
            this.ColumnPresent.DataPropertyName = "ColumnPresent";
            this.ColumnPresent.FalseValue = "false";
            this.ColumnPresent.FillWeight = 50F;
            this.ColumnPresent.HeaderText = "Present";
            this.ColumnPresent.MinimumWidth = 10;
            this.ColumnPresent.Name = "ColumnPresent";
            this.ColumnPresent.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.ColumnPresent.TrueValue = "true";
            this.ColumnPresent.Width = 60;
            // 
            // ColumnAbsent
            // 
            this.ColumnAbsent.DataPropertyName = "ColumnAbsent";
            this.ColumnAbsent.FalseValue = "false";
            this.ColumnAbsent.FillWeight = 50F;
            this.ColumnAbsent.HeaderText = "Absent";
            this.ColumnAbsent.MinimumWidth = 10;
            this.ColumnAbsent.Name = "ColumnAbsent";
            this.ColumnAbsent.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.ColumnAbsent.TrueValue = "true";
            this.ColumnAbsent.Width = 60;
            // 
            // ColumnExcused
            // 
            this.ColumnExcused.DataPropertyName = "ColumnExused";
            this.ColumnExcused.FalseValue = "false";
            this.ColumnExcused.FillWeight = 50F;
            this.ColumnExcused.HeaderText = "Excused";
            this.ColumnExcused.MinimumWidth = 10;
            this.ColumnExcused.Name = "ColumnExcused";
            this.ColumnExcused.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.ColumnExcused.TrueValue = "true";
            this.ColumnExcused.Width = 60;
            // 
            // comboBoxGroups
            // 
            this.comboBoxGroups.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxGroups.DataSource = this.rollCall;
            this.comboBoxGroups.DisplayMember = "Groups.Name";
            this.comboBoxGroups.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxGroups.FormattingEnabled = true;
            this.comboBoxGroups.Location = new System.Drawing.Point(123, 6);
            this.comboBoxGroups.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.comboBoxGroups.Name = "comboBoxGroups";
            this.comboBoxGroups.Size = new System.Drawing.Size(367, 24);
            this.comboBoxGroups.TabIndex = 0;
            this.comboBoxGroups.ValueMember = "Groups.Name";
            this.comboBoxGroups.SelectionChangeCommitted += new System.EventHandler(this.comboBoxGroups_Changed);
            this.comboBoxGroups.ValueMemberChanged += new System.EventHandler(this.comboBoxGroups_Changed);
            // 
            // rollCall
            // 
            this.rollCall.DataSetName = "RollCall";
            this.rollCall.Locale = new System.Globalization.CultureInfo("");
            this.rollCall.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(14, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(93, 17);
            this.label1.TabIndex = 10;
            this.label1.Text = "Group Name:";
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn1.DataPropertyName = "ColumnName";
            this.dataGridViewTextBoxColumn1.HeaderText = "Name";
            this.dataGridViewTextBoxColumn1.MinimumWidth = 20;
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // dataGridViewCheckBoxColumn1
            // 
            this.dataGridViewCheckBoxColumn1.DataPropertyName = "ColumnVoting";
            this.dataGridViewCheckBoxColumn1.FalseValue = "false";
            this.dataGridViewCheckBoxColumn1.FillWeight = 50F;
            this.dataGridViewCheckBoxColumn1.HeaderText = "Voting";
            this.dataGridViewCheckBoxColumn1.MinimumWidth = 10;
            this.dataGridViewCheckBoxColumn1.Name = "dataGridViewCheckBoxColumn1";
            this.dataGridViewCheckBoxColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewCheckBoxColumn1.TrueValue = "true";
            this.dataGridViewCheckBoxColumn1.Width = 50;
            // 
            // dataGridViewCheckBoxColumn2
            // 
            this.dataGridViewCheckBoxColumn2.DataPropertyName = "ColumnPresent";
            this.dataGridViewCheckBoxColumn2.FalseValue = "false";
            this.dataGridViewCheckBoxColumn2.FillWeight = 50F;
            this.dataGridViewCheckBoxColumn2.HeaderText = "Present";
            this.dataGridViewCheckBoxColumn2.MinimumWidth = 10;
            this.dataGridViewCheckBoxColumn2.Name = "dataGridViewCheckBoxColumn2";
            this.dataGridViewCheckBoxColumn2.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewCheckBoxColumn2.TrueValue = "true";
            this.dataGridViewCheckBoxColumn2.Width = 60;
            // 
            // dataGridViewCheckBoxColumn3
            // 
            this.dataGridViewCheckBoxColumn3.DataPropertyName = "ColumnAbsent";
            this.dataGridViewCheckBoxColumn3.FalseValue = "false";
            this.dataGridViewCheckBoxColumn3.FillWeight = 50F;
            this.dataGridViewCheckBoxColumn3.HeaderText = "Absent";
            this.dataGridViewCheckBoxColumn3.MinimumWidth = 10;
            this.dataGridViewCheckBoxColumn3.Name = "dataGridViewCheckBoxColumn3";
            this.dataGridViewCheckBoxColumn3.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewCheckBoxColumn3.TrueValue = "true";
            this.dataGridViewCheckBoxColumn3.Width = 60;
            // 
            // dataGridViewCheckBoxColumn4
            // 
            this.dataGridViewCheckBoxColumn4.DataPropertyName = "ColumnExused";
            this.dataGridViewCheckBoxColumn4.FalseValue = "false";
            this.dataGridViewCheckBoxColumn4.FillWeight = 50F;
            this.dataGridViewCheckBoxColumn4.HeaderText = "Excused";
            this.dataGridViewCheckBoxColumn4.MinimumWidth = 10;
            this.dataGridViewCheckBoxColumn4.Name = "dataGridViewCheckBoxColumn4";
            this.dataGridViewCheckBoxColumn4.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewCheckBoxColumn4.TrueValue = "true";
            this.dataGridViewCheckBoxColumn4.Width = 60;
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label2.Location = new System.Drawing.Point(17, 276);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(474, 2);
            this.label2.TabIndex = 19;
            // 
            // deputiesGridView
            // 
            this.deputiesGridView.AllowUserToAddRows = false;
            this.deputiesGridView.AllowUserToDeleteRows = false;
            this.deputiesGridView.AllowUserToResizeRows = false;
            this.deputiesGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.deputiesGridView.AutoGenerateColumns = false;
            this.deputiesGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.deputiesGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.deputieNameDataGridViewTextBoxColumnR,
            this.votingDataGridViewCheckBoxColumnR,
            this.presentDataGridViewCheckBoxColumnR,
            this.absentDataGridViewCheckBoxColumnR,
            this.excusedDataGridViewCheckBoxColumnR,
            this.Order});
            this.deputiesGridView.ContextMenuStrip = this.contextMenuGrid;
            this.deputiesGridView.DataMember = "Groups.FK_Groups_Deputies";
            this.deputiesGridView.DataSource = this.rollCall;
            this.deputiesGridView.Location = new System.Drawing.Point(17, 37);
            this.deputiesGridView.MultiSelect = false;
            this.deputiesGridView.Name = "deputiesGridView";
            this.deputiesGridView.RowHeadersVisible = false;
            this.deputiesGridView.RowTemplate.Height = 26;
            this.deputiesGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.deputiesGridView.Size = new System.Drawing.Size(474, 200);
            this.deputiesGridView.TabIndex = 1;
            this.deputiesGridView.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.deputiesGridView_CellMouseDown);
            this.deputiesGridView.CurrentCellDirtyStateChanged += new System.EventHandler(this.deputiesGridView_CurrentCellDirtyStateChanged);
            this.deputiesGridView.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.deputiesGridView_DataError);
            this.deputiesGridView.DataBindingComplete += new System.Windows.Forms.DataGridViewBindingCompleteEventHandler(this.deputiesGridView_DataBindingComplete);
            this.deputiesGridView.SelectionChanged += new System.EventHandler(this.deputiesGridView_SelectionChanged);
            // 
            // deputieNameDataGridViewTextBoxColumnR
            // 
            this.deputieNameDataGridViewTextBoxColumnR.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.deputieNameDataGridViewTextBoxColumnR.DataPropertyName = "DeputieName";
            this.deputieNameDataGridViewTextBoxColumnR.HeaderText = "DeputieName";
            this.deputieNameDataGridViewTextBoxColumnR.Name = "deputieNameDataGridViewTextBoxColumnR";
            // 
            // votingDataGridViewCheckBoxColumnR
            // 
            this.votingDataGridViewCheckBoxColumnR.DataPropertyName = "Voting";
            this.votingDataGridViewCheckBoxColumnR.FillWeight = 1F;
            this.votingDataGridViewCheckBoxColumnR.HeaderText = "Voting";
            this.votingDataGridViewCheckBoxColumnR.Name = "votingDataGridViewCheckBoxColumnR";
            this.votingDataGridViewCheckBoxColumnR.Width = 65;
            // 
            // presentDataGridViewCheckBoxColumnR
            // 
            this.presentDataGridViewCheckBoxColumnR.DataPropertyName = "Present";
            this.presentDataGridViewCheckBoxColumnR.FillWeight = 1F;
            this.presentDataGridViewCheckBoxColumnR.HeaderText = "Present";
            this.presentDataGridViewCheckBoxColumnR.Name = "presentDataGridViewCheckBoxColumnR";
            this.presentDataGridViewCheckBoxColumnR.Width = 65;
            // 
            // absentDataGridViewCheckBoxColumnR
            // 
            this.absentDataGridViewCheckBoxColumnR.DataPropertyName = "Absent";
            this.absentDataGridViewCheckBoxColumnR.FillWeight = 1F;
            this.absentDataGridViewCheckBoxColumnR.HeaderText = "Absent";
            this.absentDataGridViewCheckBoxColumnR.Name = "absentDataGridViewCheckBoxColumnR";
            this.absentDataGridViewCheckBoxColumnR.Width = 65;
            // 
            // excusedDataGridViewCheckBoxColumnR
            // 
            this.excusedDataGridViewCheckBoxColumnR.DataPropertyName = "Excused";
            this.excusedDataGridViewCheckBoxColumnR.FillWeight = 1F;
            this.excusedDataGridViewCheckBoxColumnR.HeaderText = "Excused";
            this.excusedDataGridViewCheckBoxColumnR.Name = "excusedDataGridViewCheckBoxColumnR";
            this.excusedDataGridViewCheckBoxColumnR.Width = 65;
            // 
            // Order
            // 
            this.Order.DataPropertyName = "Order";
            this.Order.HeaderText = "Order";
            this.Order.Name = "Order";
            this.Order.Visible = false;
            // 
            // contextMenuGrid
            // 
            this.contextMenuGrid.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miAdd,
            this.miEdit,
            this.toolStripSeparator1,
            this.miDelete,
            this.toolStripSeparator2,
            this.miUp,
            this.miDown});
            this.contextMenuGrid.Name = "contextMenuGrid";
            this.contextMenuGrid.Size = new System.Drawing.Size(239, 126);
            // 
            // miAdd
            // 
            this.miAdd.Name = "miAdd";
            this.miAdd.ShortcutKeyDisplayString = "Ctrl+I";
            this.miAdd.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.I)));
            this.miAdd.Size = new System.Drawing.Size(238, 22);
            this.miAdd.Text = "Add participant";
            // 
            // miEdit
            // 
            this.miEdit.Name = "miEdit";
            this.miEdit.ShortcutKeyDisplayString = "F2";
            this.miEdit.Size = new System.Drawing.Size(238, 22);
            this.miEdit.Text = "Edit name";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(235, 6);
            // 
            // miDelete
            // 
            this.miDelete.Name = "miDelete";
            this.miDelete.ShortcutKeyDisplayString = "Ctrl+D";
            this.miDelete.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.D)));
            this.miDelete.Size = new System.Drawing.Size(238, 22);
            this.miDelete.Text = "Delete participant";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(235, 6);
            // 
            // miUp
            // 
            this.miUp.Name = "miUp";
            this.miUp.ShortcutKeyDisplayString = "Alt+Up";
            this.miUp.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.Up)));
            this.miUp.Size = new System.Drawing.Size(238, 22);
            this.miUp.Text = "Move up";
            // 
            // miDown
            // 
            this.miDown.Name = "miDown";
            this.miDown.ShortcutKeyDisplayString = "Alt+Down";
            this.miDown.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.Down)));
            this.miDown.Size = new System.Drawing.Size(238, 22);
            this.miDown.Text = "Move Down";
            // 
            // RollCallForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(517, 328);
            this.Controls.Add(this.deputiesGridView);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.buttonUp);
            this.Controls.Add(this.buttonDown);
            this.Controls.Add(this.buttonDelete);
            this.Controls.Add(this.buttonEdit);
            this.Controls.Add(this.buttonAdd);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.comboBoxGroups);
            this.Controls.Add(this.label1);
            this.MinimumSize = new System.Drawing.Size(525, 360);
            this.Name = "RollCallForm";
            this.Text = "Roll Call";
            this.Load += new System.EventHandler(this.RollCallForm_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.RollCallForm_FormClosed);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RollCallForm_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.rollCall)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.deputiesGridView)).EndInit();
            this.contextMenuGrid.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button buttonUp;
        private System.Windows.Forms.Button buttonDown;
        private System.Windows.Forms.Button buttonDelete;
        private System.Windows.Forms.Button buttonEdit;
        private System.Windows.Forms.Button buttonAdd;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnName;
        private System.Windows.Forms.DataGridViewCheckBoxColumn ColumnVote;
        private System.Windows.Forms.DataGridViewCheckBoxColumn ColumnPresent;
        private System.Windows.Forms.DataGridViewCheckBoxColumn ColumnAbsent;
        private System.Windows.Forms.DataGridViewCheckBoxColumn ColumnExcused;
        private System.Windows.Forms.ComboBox comboBoxGroups;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn1;
        private System.Windows.Forms.DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn2;
        private System.Windows.Forms.DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn3;
        private System.Windows.Forms.DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn4;
        private System.Windows.Forms.Label label2;
        private DataGridViewEx deputiesGridView;
        private RollCall rollCall;
        private System.Windows.Forms.ContextMenuStrip contextMenuGrid;
        private System.Windows.Forms.ToolStripMenuItem miAdd;
        private System.Windows.Forms.ToolStripMenuItem miEdit;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem miDelete;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem miUp;
        private System.Windows.Forms.ToolStripMenuItem miDown;
        private System.Windows.Forms.DataGridViewTextBoxColumn deputieNameDataGridViewTextBoxColumnR;
        private System.Windows.Forms.DataGridViewCheckBoxColumn votingDataGridViewCheckBoxColumnR;
        private System.Windows.Forms.DataGridViewCheckBoxColumn presentDataGridViewCheckBoxColumnR;
        private System.Windows.Forms.DataGridViewCheckBoxColumn absentDataGridViewCheckBoxColumnR;
        private System.Windows.Forms.DataGridViewCheckBoxColumn excusedDataGridViewCheckBoxColumnR;
        private System.Windows.Forms.DataGridViewTextBoxColumn Order;
    }
}
