namespace Modules.Daq2500xGII
{
    partial class daq_ADchan
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            this.singleEndedGroupBox = new System.Windows.Forms.GroupBox();
            this.input3Range = new System.Windows.Forms.ComboBox();
            this.input2Range = new System.Windows.Forms.ComboBox();
            this.input1Range = new System.Windows.Forms.ComboBox();
            this.input3Label = new System.Windows.Forms.Label();
            this.input2Label = new System.Windows.Forms.Label();
            this.input1Label = new System.Windows.Forms.Label();
            this.input0Label = new System.Windows.Forms.Label();
            this.input0Range = new System.Windows.Forms.ComboBox();
            this.input3Text = new System.Windows.Forms.TextBox();
            this.input2Text = new System.Windows.Forms.TextBox();
            this.input1Text = new System.Windows.Forms.TextBox();
            this.input0Text = new System.Windows.Forms.TextBox();
            this.input3Check = new System.Windows.Forms.CheckBox();
            this.input2Check = new System.Windows.Forms.CheckBox();
            this.input1Check = new System.Windows.Forms.CheckBox();
            this.input0Check = new System.Windows.Forms.CheckBox();
            this.chanEffRateLabel = new System.Windows.Forms.Label();
            this.chanUseFilterLabel = new System.Windows.Forms.Label();
            this.chanUseFilterCheck = new System.Windows.Forms.CheckBox();
            this.chanModeCombo = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.singleEndedGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.singleEndedGroupBox);
            this.groupBox1.Controls.Add(this.chanEffRateLabel);
            this.groupBox1.Controls.Add(this.chanUseFilterLabel);
            this.groupBox1.Controls.Add(this.chanUseFilterCheck);
            this.groupBox1.Controls.Add(this.chanModeCombo);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(246, 301);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "ADC channel";
            // 
            // singleEndedGroupBox
            // 
            this.singleEndedGroupBox.Controls.Add(this.input3Range);
            this.singleEndedGroupBox.Controls.Add(this.input2Range);
            this.singleEndedGroupBox.Controls.Add(this.input1Range);
            this.singleEndedGroupBox.Controls.Add(this.input3Label);
            this.singleEndedGroupBox.Controls.Add(this.input2Label);
            this.singleEndedGroupBox.Controls.Add(this.input1Label);
            this.singleEndedGroupBox.Controls.Add(this.input0Label);
            this.singleEndedGroupBox.Controls.Add(this.input0Range);
            this.singleEndedGroupBox.Controls.Add(this.input3Text);
            this.singleEndedGroupBox.Controls.Add(this.input2Text);
            this.singleEndedGroupBox.Controls.Add(this.input1Text);
            this.singleEndedGroupBox.Controls.Add(this.input0Text);
            this.singleEndedGroupBox.Controls.Add(this.input3Check);
            this.singleEndedGroupBox.Controls.Add(this.input2Check);
            this.singleEndedGroupBox.Controls.Add(this.input1Check);
            this.singleEndedGroupBox.Controls.Add(this.input0Check);
            this.singleEndedGroupBox.Location = new System.Drawing.Point(9, 57);
            this.singleEndedGroupBox.Name = "singleEndedGroupBox";
            this.singleEndedGroupBox.Size = new System.Drawing.Size(144, 208);
            this.singleEndedGroupBox.TabIndex = 16;
            this.singleEndedGroupBox.TabStop = false;
            this.singleEndedGroupBox.Text = "Analog Inputs";
            // 
            // input3Range
            // 
            this.input3Range.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.input3Range.Items.AddRange(new object[] {
            "Disabled",
            "Single-Ended",
            "Differential"});
            this.input3Range.Location = new System.Drawing.Point(34, 184);
            this.input3Range.Name = "input3Range";
            this.input3Range.Size = new System.Drawing.Size(85, 21);
            this.input3Range.TabIndex = 25;
            // 
            // input2Range
            // 
            this.input2Range.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.input2Range.Items.AddRange(new object[] {
            "Disabled",
            "Single-Ended",
            "Differential"});
            this.input2Range.Location = new System.Drawing.Point(34, 136);
            this.input2Range.Name = "input2Range";
            this.input2Range.Size = new System.Drawing.Size(85, 21);
            this.input2Range.TabIndex = 24;
            // 
            // input1Range
            // 
            this.input1Range.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.input1Range.Items.AddRange(new object[] {
            "Disabled",
            "Single-Ended",
            "Differential"});
            this.input1Range.Location = new System.Drawing.Point(33, 88);
            this.input1Range.Name = "input1Range";
            this.input1Range.Size = new System.Drawing.Size(85, 21);
            this.input1Range.TabIndex = 23;
            // 
            // input3Label
            // 
            this.input3Label.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.input3Label.Location = new System.Drawing.Point(2, 165);
            this.input3Label.Name = "input3Label";
            this.input3Label.Size = new System.Drawing.Size(26, 18);
            this.input3Label.TabIndex = 22;
            this.input3Label.Text = "3";
            this.input3Label.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // input2Label
            // 
            this.input2Label.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.input2Label.Location = new System.Drawing.Point(2, 117);
            this.input2Label.Name = "input2Label";
            this.input2Label.Size = new System.Drawing.Size(26, 21);
            this.input2Label.TabIndex = 21;
            this.input2Label.Text = "2";
            this.input2Label.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // input1Label
            // 
            this.input1Label.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.input1Label.Location = new System.Drawing.Point(2, 69);
            this.input1Label.Name = "input1Label";
            this.input1Label.Size = new System.Drawing.Size(26, 18);
            this.input1Label.TabIndex = 20;
            this.input1Label.Text = "1";
            this.input1Label.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // input0Label
            // 
            this.input0Label.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.input0Label.Location = new System.Drawing.Point(2, 21);
            this.input0Label.Name = "input0Label";
            this.input0Label.Size = new System.Drawing.Size(26, 18);
            this.input0Label.TabIndex = 19;
            this.input0Label.Text = "0";
            this.input0Label.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // input0Range
            // 
            this.input0Range.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.input0Range.Items.AddRange(new object[] {
            "Disabled",
            "Single-Ended",
            "Differential"});
            this.input0Range.Location = new System.Drawing.Point(34, 40);
            this.input0Range.Name = "input0Range";
            this.input0Range.Size = new System.Drawing.Size(85, 21);
            this.input0Range.TabIndex = 12;
            this.input0Range.SelectedIndexChanged += new System.EventHandler(this.chanRangeCombo_SelectedIndexChanged);
            // 
            // input3Text
            // 
            this.input3Text.Location = new System.Drawing.Point(34, 163);
            this.input3Text.Name = "input3Text";
            this.input3Text.Size = new System.Drawing.Size(103, 20);
            this.input3Text.TabIndex = 18;
            this.input3Text.Text = "textBox4";
            // 
            // input2Text
            // 
            this.input2Text.Location = new System.Drawing.Point(34, 115);
            this.input2Text.Name = "input2Text";
            this.input2Text.Size = new System.Drawing.Size(103, 20);
            this.input2Text.TabIndex = 17;
            this.input2Text.Text = "textBox3";
            // 
            // input1Text
            // 
            this.input1Text.Location = new System.Drawing.Point(35, 67);
            this.input1Text.Name = "input1Text";
            this.input1Text.Size = new System.Drawing.Size(103, 20);
            this.input1Text.TabIndex = 16;
            this.input1Text.Text = "textBox2";
            // 
            // input0Text
            // 
            this.input0Text.Location = new System.Drawing.Point(34, 19);
            this.input0Text.Name = "input0Text";
            this.input0Text.Size = new System.Drawing.Size(103, 20);
            this.input0Text.TabIndex = 15;
            this.input0Text.Text = "textBox1";
            this.input0Text.Leave += new System.EventHandler(this.inputText_Leave);
            this.input0Text.TextChanged += new System.EventHandler(this.inputText_TextChanged);
            // 
            // input3Check
            // 
            this.input3Check.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.input3Check.Location = new System.Drawing.Point(119, 186);
            this.input3Check.Name = "input3Check";
            this.input3Check.Size = new System.Drawing.Size(18, 16);
            this.input3Check.TabIndex = 14;
            // 
            // input2Check
            // 
            this.input2Check.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.input2Check.Location = new System.Drawing.Point(119, 138);
            this.input2Check.Name = "input2Check";
            this.input2Check.Size = new System.Drawing.Size(18, 16);
            this.input2Check.TabIndex = 13;
            // 
            // input1Check
            // 
            this.input1Check.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.input1Check.Location = new System.Drawing.Point(119, 93);
            this.input1Check.Name = "input1Check";
            this.input1Check.Size = new System.Drawing.Size(18, 16);
            this.input1Check.TabIndex = 12;
            // 
            // input0Check
            // 
            this.input0Check.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.input0Check.Location = new System.Drawing.Point(119, 45);
            this.input0Check.Name = "input0Check";
            this.input0Check.Size = new System.Drawing.Size(18, 16);
            this.input0Check.TabIndex = 11;
            this.input0Check.Click += new System.EventHandler(this.inputCheck_CheckedChanged);
            // 
            // chanEffRateLabel
            // 
            this.chanEffRateLabel.Location = new System.Drawing.Point(6, 40);
            this.chanEffRateLabel.Name = "chanEffRateLabel";
            this.chanEffRateLabel.Size = new System.Drawing.Size(124, 14);
            this.chanEffRateLabel.TabIndex = 15;
            this.chanEffRateLabel.Text = "Act. rate:";
            // 
            // chanUseFilterLabel
            // 
            this.chanUseFilterLabel.AutoSize = true;
            this.chanUseFilterLabel.Location = new System.Drawing.Point(133, 16);
            this.chanUseFilterLabel.Name = "chanUseFilterLabel";
            this.chanUseFilterLabel.Size = new System.Drawing.Size(23, 13);
            this.chanUseFilterLabel.TabIndex = 14;
            this.chanUseFilterLabel.Text = "Filt.";
            // 
            // chanUseFilterCheck
            // 
            this.chanUseFilterCheck.Location = new System.Drawing.Point(137, 38);
            this.chanUseFilterCheck.Name = "chanUseFilterCheck";
            this.chanUseFilterCheck.Size = new System.Drawing.Size(16, 16);
            this.chanUseFilterCheck.TabIndex = 13;
            this.chanUseFilterCheck.CheckedChanged += new System.EventHandler(this.chanUseFilter_CheckedChanged);
            // 
            // chanModeCombo
            // 
            this.chanModeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.chanModeCombo.Items.AddRange(new object[] {
            "Single-Ended",
            "Differential"});
            this.chanModeCombo.Location = new System.Drawing.Point(42, 16);
            this.chanModeCombo.Name = "chanModeCombo";
            this.chanModeCombo.Size = new System.Drawing.Size(86, 21);
            this.chanModeCombo.TabIndex = 10;
            this.chanModeCombo.SelectedIndexChanged += new System.EventHandler(this.chanModeCombo_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(9, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(40, 14);
            this.label1.TabIndex = 9;
            this.label1.Text = "Mode";
            // 
            // daq_ADchan
            // 
            this.Controls.Add(this.groupBox1);
            this.Name = "daq_ADchan";
            this.Size = new System.Drawing.Size(246, 301);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.singleEndedGroupBox.ResumeLayout(false);
            this.singleEndedGroupBox.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox singleEndedGroupBox;
        private System.Windows.Forms.Label input3Label;
        private System.Windows.Forms.Label input2Label;
        private System.Windows.Forms.Label input1Label;
        private System.Windows.Forms.Label input0Label;
        private System.Windows.Forms.TextBox input3Text;
        private System.Windows.Forms.TextBox input2Text;
        private System.Windows.Forms.TextBox input1Text;
        private System.Windows.Forms.TextBox input0Text;
        private System.Windows.Forms.CheckBox input3Check;
        private System.Windows.Forms.CheckBox input2Check;
        private System.Windows.Forms.CheckBox input1Check;
        private System.Windows.Forms.CheckBox input0Check;
        private System.Windows.Forms.Label chanEffRateLabel;
        private System.Windows.Forms.Label chanUseFilterLabel;
        private System.Windows.Forms.CheckBox chanUseFilterCheck;
        private System.Windows.Forms.ComboBox input0Range;
        private System.Windows.Forms.ComboBox chanModeCombo;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox input3Range;
        private System.Windows.Forms.ComboBox input2Range;
        private System.Windows.Forms.ComboBox input1Range;
    }
}
