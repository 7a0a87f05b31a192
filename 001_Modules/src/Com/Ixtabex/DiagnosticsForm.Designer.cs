namespace Com.Ixtabex
{
    partial class DiagnosticsForm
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
            this.closeBut = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.backTimerSecsLabel = new System.Windows.Forms.Label();
            this.acqTimSecsLabel = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.synceGraphQueuedBlocksLabel = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.activeModGapCountLabel = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.activeModGapPercentLabel = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // closeBut
            // 
            this.closeBut.Location = new System.Drawing.Point(218, 94);
            this.closeBut.Name = "closeBut";
            this.closeBut.Size = new System.Drawing.Size(74, 24);
            this.closeBut.TabIndex = 18;
            this.closeBut.Text = "Close";
            this.closeBut.UseVisualStyleBackColor = true;
            this.closeBut.Click += new System.EventHandler(this.closeBut_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(149, 13);
            this.label1.TabIndex = 19;
            this.label1.Text = "Background timer period (avg)";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(215, 9);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(47, 13);
            this.label2.TabIndex = 21;
            this.label2.Text = "seconds";
            // 
            // backTimerSecsLabel
            // 
            this.backTimerSecsLabel.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.backTimerSecsLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.backTimerSecsLabel.Location = new System.Drawing.Point(167, 8);
            this.backTimerSecsLabel.Name = "backTimerSecsLabel";
            this.backTimerSecsLabel.Size = new System.Drawing.Size(42, 16);
            this.backTimerSecsLabel.TabIndex = 22;
            // 
            // acqTimSecsLabel
            // 
            this.acqTimSecsLabel.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.acqTimSecsLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.acqTimSecsLabel.Location = new System.Drawing.Point(167, 30);
            this.acqTimSecsLabel.Name = "acqTimSecsLabel";
            this.acqTimSecsLabel.Size = new System.Drawing.Size(42, 16);
            this.acqTimSecsLabel.TabIndex = 25;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(215, 31);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(47, 13);
            this.label4.TabIndex = 24;
            this.label4.Text = "seconds";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(12, 31);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(143, 13);
            this.label5.TabIndex = 23;
            this.label5.Text = "Acquisition thread time  (avg)";
            // 
            // synceGraphQueuedBlocksLabel
            // 
            this.synceGraphQueuedBlocksLabel.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.synceGraphQueuedBlocksLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.synceGraphQueuedBlocksLabel.Location = new System.Drawing.Point(167, 52);
            this.synceGraphQueuedBlocksLabel.Name = "synceGraphQueuedBlocksLabel";
            this.synceGraphQueuedBlocksLabel.Size = new System.Drawing.Size(42, 16);
            this.synceGraphQueuedBlocksLabel.TabIndex = 28;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(12, 53);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(158, 13);
            this.label7.TabIndex = 26;
            this.label7.Text = "Sync graph queued data blocks";
            // 
            // activeModGapCountLabel
            // 
            this.activeModGapCountLabel.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.activeModGapCountLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.activeModGapCountLabel.Location = new System.Drawing.Point(167, 74);
            this.activeModGapCountLabel.Name = "activeModGapCountLabel";
            this.activeModGapCountLabel.Size = new System.Drawing.Size(42, 16);
            this.activeModGapCountLabel.TabIndex = 30;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(12, 75);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(125, 13);
            this.label6.TabIndex = 29;
            this.label6.Text = "Active module gap count";
            // 
            // activeModGapPercentLabel
            // 
            this.activeModGapPercentLabel.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.activeModGapPercentLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.activeModGapPercentLabel.Location = new System.Drawing.Point(167, 96);
            this.activeModGapPercentLabel.Name = "activeModGapPercentLabel";
            this.activeModGapPercentLabel.Size = new System.Drawing.Size(42, 16);
            this.activeModGapPercentLabel.TabIndex = 32;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(12, 97);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(134, 13);
            this.label9.TabIndex = 31;
            this.label9.Text = "Active module gap percent";
            // 
            // DiagnosticsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(301, 120);
            this.Controls.Add(this.activeModGapPercentLabel);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.activeModGapCountLabel);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.synceGraphQueuedBlocksLabel);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.acqTimSecsLabel);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.backTimerSecsLabel);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.closeBut);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DiagnosticsForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Diagnostics";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button closeBut;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label backTimerSecsLabel;
        private System.Windows.Forms.Label acqTimSecsLabel;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label synceGraphQueuedBlocksLabel;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label activeModGapCountLabel;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label activeModGapPercentLabel;
        private System.Windows.Forms.Label label9;
    }
}
