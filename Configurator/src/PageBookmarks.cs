/*
 * Edits the bookmark settings held as integers in Options.m_intOpts. Six flags appear as check
 * boxes, where a nonzero value means checked, and a seconds value appears in a two-character text
 * box. Loading copies the stored values into the controls, and Apply copies the controls back when
 * IsDirty is set. Each control's change event reaches UpdateDirty, which compares the controls
 * with the stored values, so the array also serves as the last-applied baseline. Two rules link
 * the boxes: the two bookmark-icon options exclude each other, and HTML date is enabled only while
 * HTML time is checked.
 */
using System;
using System.Windows.Forms;
using NorvaLia;

namespace Configurator
{
	public class PageBookmarks : PropertyPage
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox checkBoxWordBeforeText;
		private System.Windows.Forms.CheckBox checkBoxWordDate;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.CheckBox checkBoxHtmlDate;
		private System.Windows.Forms.CheckBox checkBoxHtmlTime;
		/// <summary>
		/// Holds the seconds value. The designer sets MaxLength to 2, and an empty box is treated
		/// as 0 when saving and when comparing.
		/// </summary>
		private System.Windows.Forms.TextBox textBoxBmOffsSec;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label3;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Exclusive with checkBoxInsTimeWithBM: each box's CheckedChanged handler clears the other
		/// when it becomes checked.
		/// </summary>
		private System.Windows.Forms.CheckBox checkBoxInsDateTimeWithBM;
		private System.Windows.Forms.CheckBox checkBoxInsTimeWithBM;

		public PageBookmarks()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
		}


//-----------------------------------------------------------------------------

		/// <summary>
		/// Ни на чём не основанное решение - вызывать для этой страницы упорно игнорируемую базовым классом
		/// боевую в этой конкретной ситуации раскомментированную Apply, поскольку неясно как критерии правильно
		/// инициализировать, а тогда сравнения с ними тоже кажутся не адекватными:
		/// Например, при смене формата открытие этой страницы выдавало бы IsDirty = true из-за того что ничего
		/// не выставлено и критерии getvalue<>0 , что очень странно.
		/// </summary>
		public override bool Apply()
		{
			// With nothing changed there is nothing to copy back, but success is still reported.
			if (!IsDirty)
				return true;

			SaveToRegistry();
			// After SaveToRegistry the controls equal the stored values, so clearing IsDirty
			// directly matches what UpdateDirty would compute here.
			IsDirty = false;
			return true;
		}


//-----------------------------------------------------------------------------

		/// <summary>
		/// ТекущОпции всех вкладок уже перечитаны
		/// </summary>
		public override void ReLoadAfterImport()
		{
			// PageBookmarks_Load ignores its sender and args, so nulls are enough to rerun the
			// load from the reread options.
			PageBookmarks_Load(null, null);
		}


//-----------------------------------------------------------------------------

		private void PageBookmarks_Load(object sender, System.EventArgs e)
		{
			// Setting the boxes fires their CheckedChanged handlers whenever a state changes, so
			// UpdateDirty runs on partly loaded controls; the call below recomputes it once every
			// value is in.
			LoadFromRegistry();
			// Runs even when loading left HtmlTime unchanged and fired no event. This sets
			// HtmlDate's Enabled state and unchecks HtmlDate when HtmlTime is off, overriding a
			// stored HtmlDate of 1.
			checkBoxHtmlTime_CheckedChanged(null, null);
		}

//-----------------------------------------------------------------------------
		private void checkBoxHtmlTime_CheckedChanged(object sender, System.EventArgs e)
		{
			checkBoxHtmlDate.Enabled = checkBoxHtmlTime.Checked;
			// Clearing HtmlDate fires its own handler, which also calls UpdateDirty; the call
			// below still runs last.
			if (!(checkBoxHtmlTime.Checked))
				checkBoxHtmlDate.Checked = false;

			UpdateDirty();
		}

//-----------------------------------------------------------------------------
		private void checkBoxInsTimeWithBM_CheckedChanged(object sender, System.EventArgs e)
		{
			// Only checking clears the partner, so both boxes may be clear at once.
			if (checkBoxInsTimeWithBM.Checked)
				checkBoxInsDateTimeWithBM.Checked = false;
			UpdateDirty();
		}

//-----------------------------------------------------------------------------
		private void checkBoxInsDateTimeWithBM_CheckedChanged(object sender, System.EventArgs e)
		{
			if (checkBoxInsDateTimeWithBM.Checked)
				checkBoxInsTimeWithBM.Checked = false;
			UpdateDirty();
		}

//-----------------------------------------------------------------------------

		private void UpdateDirtyAsHandler(object sender, System.EventArgs e)
		{
			UpdateDirty();
		}


//-----------------------------------------------------------------------------

		private void LoadFromRegistry()
		{
			checkBoxWordBeforeText.Checked = (Options.m_intOpts[OptionsValue.optWordBeforeText]!=0);
			checkBoxWordDate.Checked = (Options.m_intOpts[OptionsValue.optWordDate]!=0);
			checkBoxInsTimeWithBM.Checked = (Options.m_intOpts[OptionsValue.optInsTimeWithBM]!=0);
			// Order matters when both are stored nonzero: InsTime is checked first, then checking
			// InsDateTime clears it, so only the date-and-time box ends up checked.
			checkBoxInsDateTimeWithBM.Checked = (Options.m_intOpts[OptionsValue.optInsDateTimeWithBM]!=0);
			checkBoxHtmlTime.Checked = (Options.m_intOpts[OptionsValue.optHtmlTime]!=0);
			checkBoxHtmlDate.Checked = (Options.m_intOpts[OptionsValue.optHtmlDate]!=0);
			// Shown in decimal, so a stored 0 appears as "0" rather than an empty box.
			textBoxBmOffsSec.Text = Options.m_intOpts[OptionsValue.optBmOffsSec].ToString();
		}

//-----------------------------------------------------------------------------

		private void SaveToRegistry()
		{
			// Checked boxes store 1 and cleared ones store 0, while loading and comparing treat
			// any nonzero value as checked.
			Options.m_intOpts[OptionsValue.optWordBeforeText] = checkBoxWordBeforeText.Checked ? 1 : 0;
			Options.m_intOpts[OptionsValue.optWordDate] = checkBoxWordDate.Checked ? 1 : 0;
			Options.m_intOpts[OptionsValue.optInsTimeWithBM] = checkBoxInsTimeWithBM.Checked ? 1 : 0;
			Options.m_intOpts[OptionsValue.optInsDateTimeWithBM] = checkBoxInsDateTimeWithBM.Checked ? 1 : 0;
			Options.m_intOpts[OptionsValue.optHtmlTime] = checkBoxHtmlTime.Checked ? 1 : 0;
			Options.m_intOpts[OptionsValue.optHtmlDate] = checkBoxHtmlDate.Checked ? 1 : 0;

			// Если текст был очищен, то значение поля в BD должно быть 0
			Options.m_intOpts[OptionsValue.optBmOffsSec] = (textBoxBmOffsSec.Text == "") ?
				0 : EZ_Std.ConvStrToInt32(textBoxBmOffsSec.Text, 10, "VXN9JAJU7ZGU3TSK");
		}
		
//-----------------------------------------------------------------------------

		/// <summary>
		/// Эту функцию теперь вызывает базовый класс
		/// </summary>
		public override void UpdateDirty()
		{
			// Each stored flag is reduced to a bool by the same nonzero test LoadFromRegistry
			// uses, so a stored 2 compares equal to a checked box.
			bool wordBeforeTextCmp		 = (Options.m_intOpts[OptionsValue.optWordBeforeText]!=0);
			bool wordDateCmp		 = (Options.m_intOpts[OptionsValue.optWordDate]!=0);
			bool insTimeWithBM_Cmp = (Options.m_intOpts[OptionsValue.optInsTimeWithBM]!=0);
			bool insDateTimeWithBM_Cmp = (Options.m_intOpts[OptionsValue.optInsDateTimeWithBM]!=0);
			bool htmlTimeCmp		 = (Options.m_intOpts[OptionsValue.optHtmlTime]!=0);
			bool htmlDateCmp		 = (Options.m_intOpts[OptionsValue.optHtmlDate]!=0);

			int bmOffsSecCmp  = Options.m_intOpts[OptionsValue.optBmOffsSec];


			// The text is converted as SaveToRegistry converts it, with empty text as 0. Clearing
			// the box leaves the page clean if 0 is stored but makes it dirty if 15 is stored.
			IsDirty = (
				(checkBoxWordBeforeText.Checked != wordBeforeTextCmp) ||
				(checkBoxWordDate.Checked != wordDateCmp) ||
				(checkBoxInsTimeWithBM.Checked != insTimeWithBM_Cmp) ||
				(checkBoxInsDateTimeWithBM.Checked != insDateTimeWithBM_Cmp) ||
				(checkBoxHtmlDate.Checked != htmlDateCmp) ||
				(checkBoxHtmlTime.Checked != htmlTimeCmp)||
				((((textBoxBmOffsSec.Text=="")? 0 : EZ_Std.ConvStrToInt32(textBoxBmOffsSec.Text, 10, "K5JS2426CR86UNTZ")) != bmOffsSecCmp))
				);
//-----------------------------------------------------------------------------
		}

//-----------------------------------------------------------------------------
		private void textBoxBmOffsSec_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Character filtering is delegated to EZ_Std.KeyPressDigitOnly; length is capped
			// separately by MaxLength.
			EZ_Std.KeyPressDigitOnly(sender, e);
		}
//-----------------------------------------------------------------------------

		#region Component Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Designer components are released only on an explicit Dispose; base.Dispose runs in
			// both cases.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.checkBoxInsDateTimeWithBM = new System.Windows.Forms.CheckBox();
			this.checkBoxInsTimeWithBM = new System.Windows.Forms.CheckBox();
			this.checkBoxWordBeforeText = new System.Windows.Forms.CheckBox();
			this.checkBoxWordDate = new System.Windows.Forms.CheckBox();
			this.label3 = new System.Windows.Forms.Label();
			this.textBoxBmOffsSec = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.checkBoxHtmlDate = new System.Windows.Forms.CheckBox();
			this.checkBoxHtmlTime = new System.Windows.Forms.CheckBox();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Controls.Add(this.checkBoxInsDateTimeWithBM);
			this.groupBox1.Controls.Add(this.checkBoxInsTimeWithBM);
			this.groupBox1.Controls.Add(this.checkBoxWordBeforeText);
			this.groupBox1.Controls.Add(this.checkBoxWordDate);
			this.groupBox1.Location = new System.Drawing.Point(3, 3);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(406, 120);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "MS Word Document";
			// 
			// checkBoxInsDateTimeWithBM
			// 
			this.checkBoxInsDateTimeWithBM.AutoSize = true;
			this.checkBoxInsDateTimeWithBM.Location = new System.Drawing.Point(6, 88);
			this.checkBoxInsDateTimeWithBM.Name = "checkBoxInsDateTimeWithBM";
			this.checkBoxInsDateTimeWithBM.Size = new System.Drawing.Size(286, 21);
			this.checkBoxInsDateTimeWithBM.TabIndex = 3;
			this.checkBoxInsDateTimeWithBM.Text = "Include date and time with bookmark icon";
			this.checkBoxInsDateTimeWithBM.UseVisualStyleBackColor = true;
			this.checkBoxInsDateTimeWithBM.CheckedChanged += new System.EventHandler(this.checkBoxInsDateTimeWithBM_CheckedChanged);
			// 
			// checkBoxInsTimeWithBM
			// 
			this.checkBoxInsTimeWithBM.AutoSize = true;
			this.checkBoxInsTimeWithBM.Location = new System.Drawing.Point(6, 65);
			this.checkBoxInsTimeWithBM.Name = "checkBoxInsTimeWithBM";
			this.checkBoxInsTimeWithBM.Size = new System.Drawing.Size(226, 21);
			this.checkBoxInsTimeWithBM.TabIndex = 2;
			this.checkBoxInsTimeWithBM.Text = "Include time with bookmark icon";
			this.checkBoxInsTimeWithBM.UseVisualStyleBackColor = true;
			this.checkBoxInsTimeWithBM.CheckedChanged += new System.EventHandler(this.checkBoxInsTimeWithBM_CheckedChanged);
			// 
			// checkBoxWordBeforeText
			// 
			this.checkBoxWordBeforeText.AutoSize = true;
			this.checkBoxWordBeforeText.Location = new System.Drawing.Point(6, 42);
			this.checkBoxWordBeforeText.Name = "checkBoxWordBeforeText";
			this.checkBoxWordBeforeText.Size = new System.Drawing.Size(350, 21);
			this.checkBoxWordBeforeText.TabIndex = 1;
			this.checkBoxWordBeforeText.Text = "Insert bookmark before RollCall, Motion or Vote text";
			this.checkBoxWordBeforeText.UseVisualStyleBackColor = true;
			this.checkBoxWordBeforeText.CheckedChanged += new System.EventHandler(this.UpdateDirtyAsHandler);
			// 
			// checkBoxWordDate
			// 
			this.checkBoxWordDate.AutoSize = true;
			this.checkBoxWordDate.Location = new System.Drawing.Point(6, 19);
			this.checkBoxWordDate.Name = "checkBoxWordDate";
			this.checkBoxWordDate.Size = new System.Drawing.Size(292, 21);
			this.checkBoxWordDate.TabIndex = 0;
			this.checkBoxWordDate.Text = "Include date in time stamps for bookmarks";
			this.checkBoxWordDate.UseVisualStyleBackColor = true;
			this.checkBoxWordDate.CheckedChanged += new System.EventHandler(this.UpdateDirtyAsHandler);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(258, 217);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(61, 17);
			this.label3.TabIndex = 4;
			this.label3.Text = "seconds";
			// 
			// textBoxBmOffsSec
			// 
			this.textBoxBmOffsSec.Location = new System.Drawing.Point(215, 215);
			this.textBoxBmOffsSec.MaxLength = 2;
			this.textBoxBmOffsSec.Name = "textBoxBmOffsSec";
			this.textBoxBmOffsSec.Size = new System.Drawing.Size(35, 22);
			this.textBoxBmOffsSec.TabIndex = 3;
			this.textBoxBmOffsSec.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.textBoxBmOffsSec.TextChanged += new System.EventHandler(this.UpdateDirtyAsHandler);
			this.textBoxBmOffsSec.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxBmOffsSec_KeyPress);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(3, 217);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(196, 17);
			this.label1.TabIndex = 2;
			this.label1.Text = "Adjust bookmark time back by";
			// 
			// groupBox2
			// 
			this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox2.Controls.Add(this.checkBoxHtmlDate);
			this.groupBox2.Controls.Add(this.checkBoxHtmlTime);
			this.groupBox2.Location = new System.Drawing.Point(3, 129);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(406, 69);
			this.groupBox2.TabIndex = 1;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "HTML Document";
			// 
			// checkBoxHtmlDate
			// 
			this.checkBoxHtmlDate.AutoSize = true;
			this.checkBoxHtmlDate.Location = new System.Drawing.Point(6, 42);
			this.checkBoxHtmlDate.Name = "checkBoxHtmlDate";
			this.checkBoxHtmlDate.Size = new System.Drawing.Size(235, 21);
			this.checkBoxHtmlDate.TabIndex = 1;
			this.checkBoxHtmlDate.Text = "Include date in the bookmark text";
			this.checkBoxHtmlDate.UseVisualStyleBackColor = true;
			this.checkBoxHtmlDate.CheckedChanged += new System.EventHandler(this.UpdateDirtyAsHandler);
			// 
			// checkBoxHtmlTime
			// 
			this.checkBoxHtmlTime.AutoSize = true;
			this.checkBoxHtmlTime.Location = new System.Drawing.Point(6, 19);
			this.checkBoxHtmlTime.Name = "checkBoxHtmlTime";
			this.checkBoxHtmlTime.Size = new System.Drawing.Size(233, 21);
			this.checkBoxHtmlTime.TabIndex = 0;
			this.checkBoxHtmlTime.Text = "Include time in the bookmark text";
			this.checkBoxHtmlTime.UseVisualStyleBackColor = true;
			this.checkBoxHtmlTime.CheckedChanged += new System.EventHandler(this.checkBoxHtmlTime_CheckedChanged);
			// 
			// PageBookmarks
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.textBoxBmOffsSec);
			this.Name = "PageBookmarks";
			this.Size = new System.Drawing.Size(412, 266);
			this.Load += new System.EventHandler(this.PageBookmarks_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
