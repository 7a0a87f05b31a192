namespace Com.Ixtabex
{
    partial class SyncGroupSetupForm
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.acqRateUpDn = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.logFileNameBut = new System.Windows.Forms.Button();
            this.logFileNameEdit = new System.Windows.Forms.TextBox();
            this.logFileNameLabel = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.logFileCheck = new System.Windows.Forms.CheckBox();
            this.applyBut = new System.Windows.Forms.Button();
            this.closeBut = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.outputDelayCompCheck = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.acqRateUpDn)).BeginInit();
            this.SuspendLayout();
            // 
            // acqRateUpDn
            // 
            this.acqRateUpDn.Location = new System.Drawing.Point(182, 12);
            this.acqRateUpDn.Name = "acqRateUpDn";
            this.acqRateUpDn.Size = new System.Drawing.Size(101, 20);
            this.acqRateUpDn.TabIndex = 10;
            this.acqRateUpDn.ValueChanged += new System.EventHandler(this.acqRateUpDn_ValueChanged);
            this.acqRateUpDn.Leave += new System.EventHandler(this.acqRateUpDn_Leave);
            this.acqRateUpDn.KeyUp += new System.Windows.Forms.KeyEventHandler(this.acqRateUpDn_KeyUp);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(3, 15);
            this.label2.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(176, 16);
            this.label2.TabIndex = 7;
            this.label2.Text = "Sampling Rate, S/sec . . . . . . . . . . . . . . . . . . . . . . . . ";
            // 
            // logFileNameBut
            // 
            this.logFileNameBut.Location = new System.Drawing.Point(286, 85);
            this.logFileNameBut.Name = "logFileNameBut";
            this.logFileNameBut.Size = new System.Drawing.Size(24, 20);
            this.logFileNameBut.TabIndex = 16;
            this.logFileNameBut.Text = "...";
            this.logFileNameBut.Click += new System.EventHandler(this.logFileNameBut_Click);
            // 
            // logFileNameEdit
            // 
            this.logFileNameEdit.Location = new System.Drawing.Point(184, 85);
            this.logFileNameEdit.Name = "logFileNameEdit";
            this.logFileNameEdit.Size = new System.Drawing.Size(101, 20);
            this.logFileNameEdit.TabIndex = 15;
            this.logFileNameEdit.Text = "textBox1";
            // 
            // logFileNameLabel
            // 
            this.logFileNameLabel.Location = new System.Drawing.Point(5, 88);
            this.logFileNameLabel.Name = "logFileNameLabel";
            this.logFileNameLabel.Size = new System.Drawing.Size(176, 16);
            this.logFileNameLabel.TabIndex = 14;
            this.logFileNameLabel.Text = "File Name . . . . . . . . . . . . . . . . . . . . . . . . ";
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(5, 64);
            this.label5.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(176, 16);
            this.label5.TabIndex = 13;
            this.label5.Text = "File Log . . . . . . . . . . . . . . . . . . . . . . . . ";
            // 
            // logFileCheck
            // 
            this.logFileCheck.Location = new System.Drawing.Point(184, 63);
            this.logFileCheck.Name = "logFileCheck";
            this.logFileCheck.Size = new System.Drawing.Size(24, 16);
            this.logFileCheck.TabIndex = 12;
            this.logFileCheck.CheckedChanged += new System.EventHandler(this.logFileCheck_CheckedChanged);
            // 
            // applyBut
            // 
            this.applyBut.Location = new System.Drawing.Point(8, 111);
            this.applyBut.Name = "applyBut";
            this.applyBut.Size = new System.Drawing.Size(148, 24);
            this.applyBut.TabIndex = 17;
            this.applyBut.Text = "Apply";
            this.applyBut.UseVisualStyleBackColor = true;
            this.applyBut.Click += new System.EventHandler(this.applyBut_Click);
            // 
            // closeBut
            // 
            this.closeBut.Location = new System.Drawing.Point(160, 111);
            this.closeBut.Name = "closeBut";
            this.closeBut.Size = new System.Drawing.Size(148, 24);
            this.closeBut.TabIndex = 18;
            this.closeBut.Text = "Close";
            this.closeBut.UseVisualStyleBackColor = true;
            this.closeBut.Click += new System.EventHandler(this.closeBut_Click);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(5, 40);
            this.label3.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(176, 15);
            this.label3.TabIndex = 20;
            this.label3.Text = "Output cable delay compensation";
            // 
            // outputDelayCompCheck
            // 
            this.outputDelayCompCheck.Location = new System.Drawing.Point(184, 39);
            this.outputDelayCompCheck.Name = "outputDelayCompCheck";
            this.outputDelayCompCheck.Size = new System.Drawing.Size(24, 16);
            this.outputDelayCompCheck.TabIndex = 19;
            // 
            // SyncGroupSetupForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(318, 141);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.outputDelayCompCheck);
            this.Controls.Add(this.closeBut);
            this.Controls.Add(this.applyBut);
            this.Controls.Add(this.logFileNameBut);
            this.Controls.Add(this.logFileNameEdit);
            this.Controls.Add(this.logFileNameLabel);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.logFileCheck);
            this.Controls.Add(this.acqRateUpDn);
            this.Controls.Add(this.label2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SyncGroupSetupForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Synchronous Group Setup";
            this.Load += new System.EventHandler(this.SyncGroupSetupForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.acqRateUpDn)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.NumericUpDown acqRateUpDn;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button logFileNameBut;
        private System.Windows.Forms.TextBox logFileNameEdit;
        private System.Windows.Forms.Label logFileNameLabel;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.CheckBox logFileCheck;
        private System.Windows.Forms.Button applyBut;
        private System.Windows.Forms.Button closeBut;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckBox outputDelayCompCheck;
    }
}
