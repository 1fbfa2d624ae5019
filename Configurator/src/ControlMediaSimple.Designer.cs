namespace Configurator
{
    partial class ControlMediaSimple
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox groupBox1;
        /// <summary>
        /// The list is sorted, so item positions differ from format indexes. Selection goes through
        /// ComboBoxItem.Data.
        /// </summary>
        private System.Windows.Forms.ComboBox comboBoxAudioFormat;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox comboBoxAudioCodec;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox groupBoxMSimpleVideo;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.RadioButton radioTransferTo;
        /// <summary>
        /// Has no CheckedChanged handler. radioTransferTo_CheckedChanged fires on every switch
        /// within groupBox6.
        /// </summary>
        private System.Windows.Forms.RadioButton radioKeepOriginal;
        private System.Windows.Forms.TextBox textBoxWidth;
        private System.Windows.Forms.TextBox textBoxHeight;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox textBoxFPS;
        private System.Windows.Forms.TextBox textBoxBitrate;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox comboBoxVideoCodec;
        /// <summary>
        /// Items are ascending invariant-culture decimals. FillVideos relies on that order to map a
        /// stored value to an entry.
        /// </summary>
        private System.Windows.Forms.ComboBox comboBox_ExpVideo_mbpp;
        private System.Windows.Forms.RadioButton radioButtAbsBitrate;
        /// <summary>
        /// Has no CheckedChanged handler. radioButtAbsBitrate_CheckedChanged fires on every switch
        /// within panel1.
        /// </summary>
        private System.Windows.Forms.RadioButton radioButtRelBitrate;
        private System.Windows.Forms.Panel panel1;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.comboBoxAudioFormat = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.comboBoxAudioCodec = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBoxMSimpleVideo = new System.Windows.Forms.GroupBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.radioButtAbsBitrate = new System.Windows.Forms.RadioButton();
            this.radioButtRelBitrate = new System.Windows.Forms.RadioButton();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.radioTransferTo = new System.Windows.Forms.RadioButton();
            this.radioKeepOriginal = new System.Windows.Forms.RadioButton();
            this.textBoxWidth = new System.Windows.Forms.TextBox();
            this.textBoxHeight = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.textBoxFPS = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.comboBoxVideoCodec = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.comboBox_ExpVideo_mbpp = new System.Windows.Forms.ComboBox();
            this.textBoxBitrate = new System.Windows.Forms.TextBox();
            this.groupBox1.SuspendLayout();
            this.groupBoxMSimpleVideo.SuspendLayout();
            this.panel1.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.comboBoxAudioFormat);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.comboBoxAudioCodec);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Location = new System.Drawing.Point(0, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(437, 77);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Audio";
            // 
            // comboBoxAudioFormat
            // 
            this.comboBoxAudioFormat.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxAudioFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxAudioFormat.FormattingEnabled = true;
            this.comboBoxAudioFormat.Location = new System.Drawing.Point(61, 46);
            this.comboBoxAudioFormat.MaxDropDownItems = 20;
            this.comboBoxAudioFormat.Name = "comboBoxAudioFormat";
            this.comboBoxAudioFormat.Size = new System.Drawing.Size(370, 21);
            this.comboBoxAudioFormat.Sorted = true;
            this.comboBoxAudioFormat.TabIndex = 3;
            this.comboBoxAudioFormat.SelectedIndexChanged += new System.EventHandler(this.comboBoxAudioFormat_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(3, 46);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(39, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "Format";
            // 
            // comboBoxAudioCodec
            // 
            this.comboBoxAudioCodec.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxAudioCodec.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxAudioCodec.FormattingEnabled = true;
            this.comboBoxAudioCodec.Location = new System.Drawing.Point(61, 19);
            this.comboBoxAudioCodec.MaxDropDownItems = 20;
            this.comboBoxAudioCodec.Name = "comboBoxAudioCodec";
            this.comboBoxAudioCodec.Size = new System.Drawing.Size(370, 21);
            this.comboBoxAudioCodec.Sorted = true;
            this.comboBoxAudioCodec.TabIndex = 1;
            this.comboBoxAudioCodec.SelectedIndexChanged += new System.EventHandler(this.comboBoxAudioCodec_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 22);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(38, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Codec";
            // 
            // groupBoxMSimpleVideo
            // 
            this.groupBoxMSimpleVideo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxMSimpleVideo.Controls.Add(this.panel1);
            this.groupBoxMSimpleVideo.Controls.Add(this.groupBox6);
            this.groupBoxMSimpleVideo.Controls.Add(this.label5);
            this.groupBoxMSimpleVideo.Controls.Add(this.comboBoxVideoCodec);
            this.groupBoxMSimpleVideo.Controls.Add(this.label4);
            this.groupBoxMSimpleVideo.Controls.Add(this.textBoxBitrate);
            this.groupBoxMSimpleVideo.Controls.Add(this.comboBox_ExpVideo_mbpp);
            this.groupBoxMSimpleVideo.Location = new System.Drawing.Point(0, 82);
            this.groupBoxMSimpleVideo.Name = "groupBoxMSimpleVideo";
            this.groupBoxMSimpleVideo.Size = new System.Drawing.Size(437, 188);
            this.groupBoxMSimpleVideo.TabIndex = 3;
            this.groupBoxMSimpleVideo.TabStop = false;
            this.groupBoxMSimpleVideo.Text = "Video";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.radioButtAbsBitrate);
            this.panel1.Controls.Add(this.radioButtRelBitrate);
            this.panel1.Location = new System.Drawing.Point(50, 45);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(224, 55);
            this.panel1.TabIndex = 9;
            // 
            // radioButtAbsBitrate
            // 
            this.radioButtAbsBitrate.AutoSize = true;
            this.radioButtAbsBitrate.Location = new System.Drawing.Point(11, 2);
            this.radioButtAbsBitrate.Name = "radioButtAbsBitrate";
            this.radioButtAbsBitrate.Size = new System.Drawing.Size(164, 17);
            this.radioButtAbsBitrate.TabIndex = 5;
            this.radioButtAbsBitrate.TabStop = true;
            this.radioButtAbsBitrate.Text = "Specify absolute value (kbps)";
            this.radioButtAbsBitrate.UseVisualStyleBackColor = true;
            this.radioButtAbsBitrate.CheckedChanged += new System.EventHandler(this.radioButtAbsBitrate_CheckedChanged);
            // 
            // radioButtRelBitrate
            // 
            this.radioButtRelBitrate.AutoSize = true;
            this.radioButtRelBitrate.Location = new System.Drawing.Point(11, 32);
            this.radioButtRelBitrate.Name = "radioButtRelBitrate";
            this.radioButtRelBitrate.Size = new System.Drawing.Size(121, 17);
            this.radioButtRelBitrate.TabIndex = 6;
            this.radioButtRelBitrate.TabStop = true;
            this.radioButtRelBitrate.Text = "Specify bits per pixel";
            this.radioButtRelBitrate.UseVisualStyleBackColor = true;
            // 
            // groupBox6
            // 
            this.groupBox6.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox6.Controls.Add(this.radioTransferTo);
            this.groupBox6.Controls.Add(this.radioKeepOriginal);
            this.groupBox6.Controls.Add(this.textBoxWidth);
            this.groupBox6.Controls.Add(this.textBoxHeight);
            this.groupBox6.Controls.Add(this.label6);
            this.groupBox6.Controls.Add(this.label7);
            this.groupBox6.Controls.Add(this.label8);
            this.groupBox6.Controls.Add(this.textBoxFPS);
            this.groupBox6.Location = new System.Drawing.Point(6, 100);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new System.Drawing.Size(425, 78);
            this.groupBox6.TabIndex = 12;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "Attributes";
            // 
            // radioTransferTo
            // 
            this.radioTransferTo.AutoSize = true;
            this.radioTransferTo.Location = new System.Drawing.Point(6, 42);
            this.radioTransferTo.Name = "radioTransferTo";
            this.radioTransferTo.Size = new System.Drawing.Size(76, 17);
            this.radioTransferTo.TabIndex = 1;
            this.radioTransferTo.TabStop = true;
            this.radioTransferTo.Text = "Transfer to";
            this.radioTransferTo.UseVisualStyleBackColor = true;
            this.radioTransferTo.CheckedChanged += new System.EventHandler(this.radioTransferTo_CheckedChanged);
            // 
            // radioKeepOriginal
            // 
            this.radioKeepOriginal.AutoSize = true;
            this.radioKeepOriginal.Location = new System.Drawing.Point(6, 19);
            this.radioKeepOriginal.Name = "radioKeepOriginal";
            this.radioKeepOriginal.Size = new System.Drawing.Size(100, 17);
            this.radioKeepOriginal.TabIndex = 0;
            this.radioKeepOriginal.TabStop = true;
            this.radioKeepOriginal.Text = "Keep as original";
            this.radioKeepOriginal.UseVisualStyleBackColor = true;
            // 
            // textBoxWidth
            // 
            this.textBoxWidth.Enabled = false;
            this.textBoxWidth.Location = new System.Drawing.Point(162, 41);
            this.textBoxWidth.MaxLength = 4;
            this.textBoxWidth.Name = "textBoxWidth";
            this.textBoxWidth.Size = new System.Drawing.Size(41, 20);
            this.textBoxWidth.TabIndex = 3;
            this.textBoxWidth.TextChanged += new System.EventHandler(this.textBoxWidth_TextChanged);
            this.textBoxWidth.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.KeyPressDigitOnly);
            // 
            // textBoxHeight
            // 
            this.textBoxHeight.Enabled = false;
            this.textBoxHeight.Location = new System.Drawing.Point(268, 41);
            this.textBoxHeight.MaxLength = 4;
            this.textBoxHeight.Name = "textBoxHeight";
            this.textBoxHeight.Size = new System.Drawing.Size(41, 20);
            this.textBoxHeight.TabIndex = 5;
            this.textBoxHeight.TextChanged += new System.EventHandler(this.textBoxHeight_TextChanged);
            this.textBoxHeight.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.KeyPressDigitOnly);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(110, 44);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(35, 13);
            this.label6.TabIndex = 2;
            this.label6.Text = "Width";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(211, 44);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(38, 13);
            this.label7.TabIndex = 4;
            this.label7.Text = "Height";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(317, 44);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(27, 13);
            this.label8.TabIndex = 6;
            this.label8.Text = "FPS";
            // 
            // textBoxFPS
            // 
            this.textBoxFPS.Enabled = false;
            this.textBoxFPS.Location = new System.Drawing.Point(359, 41);
            this.textBoxFPS.MaxLength = 4;
            this.textBoxFPS.Name = "textBoxFPS";
            this.textBoxFPS.Size = new System.Drawing.Size(41, 20);
            this.textBoxFPS.TabIndex = 7;
            this.textBoxFPS.TextChanged += new System.EventHandler(this.textBoxFPS_TextChanged);
            this.textBoxFPS.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.KeyPressDigitOnly);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(3, 22);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(38, 13);
            this.label5.TabIndex = 0;
            this.label5.Text = "Codec";
            // 
            // comboBoxVideoCodec
            // 
            this.comboBoxVideoCodec.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxVideoCodec.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxVideoCodec.FormattingEnabled = true;
            this.comboBoxVideoCodec.Location = new System.Drawing.Point(61, 19);
            this.comboBoxVideoCodec.MaxDropDownItems = 20;
            this.comboBoxVideoCodec.Name = "comboBoxVideoCodec";
            this.comboBoxVideoCodec.Size = new System.Drawing.Size(370, 21);
            this.comboBoxVideoCodec.Sorted = true;
            this.comboBoxVideoCodec.TabIndex = 1;
            this.comboBoxVideoCodec.SelectedIndexChanged += new System.EventHandler(this.comboBoxVideoCodec_SelectedIndexChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(3, 51);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(43, 13);
            this.label4.TabIndex = 2;
            this.label4.Text = "Bit rate:";
            // 
            // comboBox_ExpVideo_mbpp
            // 
            this.comboBox_ExpVideo_mbpp.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_ExpVideo_mbpp.FormattingEnabled = true;
            this.comboBox_ExpVideo_mbpp.Items.AddRange(new object[] {
            "0.06",
            "0.08",
            "0.11",
            "0.16",
            "0.22",
            "0.32",
            "0.44"});
            this.comboBox_ExpVideo_mbpp.Location = new System.Drawing.Point(287, 74);
            this.comboBox_ExpVideo_mbpp.Name = "comboBox_ExpVideo_mbpp";
            this.comboBox_ExpVideo_mbpp.Size = new System.Drawing.Size(88, 21);
            this.comboBox_ExpVideo_mbpp.TabIndex = 11;
            this.comboBox_ExpVideo_mbpp.SelectedIndexChanged += new System.EventHandler(this.comboBox_ExpVideo_mbpp_SelectedIndexChanged);
            // 
            // textBoxBitrate
            // 
            this.textBoxBitrate.Location = new System.Drawing.Point(287, 47);
            this.textBoxBitrate.MaxLength = 9;
            this.textBoxBitrate.Name = "textBoxBitrate";
            this.textBoxBitrate.Size = new System.Drawing.Size(88, 20);
            this.textBoxBitrate.TabIndex = 10;
            this.textBoxBitrate.TextChanged += new System.EventHandler(this.textBoxBitrate_TextChanged);
            this.textBoxBitrate.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.KeyPressDigitOnly);
            // 
            // ControlMediaSimple
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBoxMSimpleVideo);
            this.Name = "ControlMediaSimple";
            this.Size = new System.Drawing.Size(437, 393);
            this.Load += new System.EventHandler(this.ControlMediaSimple_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBoxMSimpleVideo.ResumeLayout(false);
            this.groupBoxMSimpleVideo.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
