/*
 * A Windows Forms dialog that measures the delay of one output channel on a Legato engine by
 * feeding its signal back into an input. Setup must be called before the dialog is shown. It
 * stores the engine, the output index and the module array, fills the input list according to the
 * engine's connector type, and restores the earlier selection. The button passes the output and
 * the chosen input to the engine's measurement, which reports progress back through the IProgress
 * implementation. A non-negative result is kept for MeasuredDelaySec and RxNdx, and DialogResult
 * is set to OK.
 */
#region

using System;
using System.ComponentModel;
using System.Windows.Forms;
using ixtabex_com.sync;

#endregion

namespace Modules.Legato
{
    public class outputdelaymeasure : Form, IProgress
    {
        /// <summary>
        /// Pairs a module's display name with its index in the module array, and ToString makes the
        /// combo box show only the name.
        /// </summary>
        private struct OtherIo
        {
            public string name;
            public int ndx;

            public override string ToString()
            {
                return name;
            }
        }

        /// <summary>
        ///   Required designer variable.
        /// </summary>
        private IContainer components;

        private IO_interface[] ioModules = null;
        private int ioNdx;
        private Label label1;
        private Label label2;
        private ComboBox InputList;
        private TextBox outputText;
        private Button runBut;
        private ListBox listBox1;
        private ProgressBar progressBar1;
        private legato_engine legatoEng = null;
        private double measuredDelaySec;
        private int rxNdx;

        /// <summary>
        ///   Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///   Required method for Designer support - do not modify
        ///   the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(outputdelaymeasure));
            label1 = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            InputList = new System.Windows.Forms.ComboBox();
            outputText = new System.Windows.Forms.TextBox();
            runBut = new System.Windows.Forms.Button();
            listBox1 = new System.Windows.Forms.ListBox();
            progressBar1 = new System.Windows.Forms.ProgressBar();
            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(12, 91);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(69, 13);
            label1.TabIndex = 0;
            label1.Text = "Output .........";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(246, 93);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(63, 13);
            label2.TabIndex = 1;
            label2.Text = "Input to use";
            // 
            // InputList
            // 
            InputList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            InputList.FormattingEnabled = true;
            InputList.Location = new System.Drawing.Point(315, 87);
            InputList.Name = "InputList";
            InputList.Size = new System.Drawing.Size(121, 21);
            InputList.TabIndex = 2;
            // 
            // outputText
            // 
            outputText.Location = new System.Drawing.Point(78, 88);
            outputText.Name = "outputText";
            outputText.Size = new System.Drawing.Size(121, 20);
            outputText.TabIndex = 3;
            // 
            // runBut
            // 
            runBut.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            runBut.Location = new System.Drawing.Point(15, 140);
            runBut.Name = "runBut";
            runBut.Size = new System.Drawing.Size(455, 23);
            runBut.TabIndex = 4;
            runBut.Text = "Measure delay";
            runBut.UseVisualStyleBackColor = true;
            runBut.Click += new System.EventHandler(runBut_Click);
            // 
            // listBox1
            // 
            listBox1.FormattingEnabled = true;
            listBox1.Items.AddRange(new object[] {
                "1 - Connect the output cable whose delay is to be measured to an input on the Legato board.",
                "2 - Select the corresponding input in the 'Input to use' list below.",
                "3 - Click the 'Measure delay' button below."});
            listBox1.Location = new System.Drawing.Point(12, 12);
            listBox1.Name = "listBox1";
            listBox1.Size = new System.Drawing.Size(458, 69);
            listBox1.TabIndex = 5;
            // 
            // progressBar1
            // 
            progressBar1.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            progressBar1.Location = new System.Drawing.Point(15, 115);
            progressBar1.Name = "progressBar1";
            progressBar1.Size = new System.Drawing.Size(455, 19);
            progressBar1.TabIndex = 8;
            // 
            // outputdelaymeasure
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(484, 166);
            Controls.Add(progressBar1);
            Controls.Add(listBox1);
            Controls.Add(runBut);
            Controls.Add(outputText);
            Controls.Add(InputList);
            Controls.Add(label2);
            Controls.Add(label1);
            Cursor = System.Windows.Forms.Cursors.Default;
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "outputdelaymeasure";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "Output cable delay measurement";
            TopMost = true;
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        public double MeasuredDelaySec
        {
            get { return measuredDelaySec; }
        }

        public int RxNdx
        {
            get { return rxNdx; }
        }

        public outputdelaymeasure()
        {
            InitializeComponent();
        }

        public void Setup(legato_engine theLegatoEng, int theIoNdx, IO_interface[] theIoModules)
        {
            legatoEng = theLegatoEng;
            ioNdx = theIoNdx;
            ioModules = theIoModules;

            outputText.Text = ioModules[ioNdx].IoName();

            var lastSelectedName = new OtherIo();
            // Saves the index of the current selection before the list is cleared, or -1 if
            // nothing is selected, so that calling Setup again can keep the user's choice.
            lastSelectedName.ndx = (InputList.SelectedItem != null) ? ((OtherIo)InputList.SelectedItem).ndx : -1;

            InputList.Items.Clear();

            if (theLegatoEng.ConnectorType == LegatoChannelConnectionType.MU100edgePORT)
            {
                listBox1.Items.Clear();
                listBox1.Items.Add("1 - Connect the output cable whose delay is to be measured to an input on the Legato board.");
                listBox1.Items.Add("2 - Select the corresponding input in the 'Input to use' list below");
                listBox1.Items.Add("3 - Click the 'Measure delay' button below.");

                // For edgePORT, every module except the output being measured is offered as the
                // input that receives it.
                for (var i = 0; i < ioModules.Length; i++)
                {
                    if (i == ioNdx)
                        continue;

                    var item = new OtherIo
                    {
                        name = ioModules[i].IoName(),
                        ndx = i
                    };
                    InputList.Items.Add(item);
                }
            }
            else if (theLegatoEng.ConnectorType == LegatoChannelConnectionType.MU100PRO)
            {
                listBox1.Items.Clear();
                listBox1.Items.Add("1 - Output can remain connected to equipment, BUT output signal will toggle.");
                listBox1.Items.Add("2 - Click the 'Measure delay' button below.");

                // For PRO, only the output's own index is listed, so the same channel serves as
                // both output and input.
                for (var i = 0; i < ioModules.Length; i++)
                {
                    if (i != ioNdx)
                        continue;

                    var item = new OtherIo
                    {
                        name = ioModules[i].IoName(),
                        ndx = i
                    };
                    InputList.Items.Add(item);
                }
            }

            // Reselects the earlier input if its index is still in the list, for example index 3
            // when it was chosen before.
            for (var i = 0; i < InputList.Items.Count; i++)
            {
                if (((OtherIo)InputList.Items[i]).ndx == lastSelectedName.ndx)
                {
                    InputList.SelectedIndex = i;
                }
            }

            // If nothing was restored, such as on the first call with a saved index of -1, the
            // first entry is selected.
            if (InputList.SelectedIndex < 0)
                InputList.SelectedIndex = 0;
        }

        private void runBut_Click(object sender, EventArgs e)
        {
            progressBar1.Value = 0;

            Cursor.Current = Cursors.WaitCursor;

            // The measurement runs on the UI thread, so the wait cursor and the progress callbacks
            // are the only feedback until it returns.
            var ioNdxDelay = legatoEng.MeasureTxRxDelay(ioNdx, ((OtherIo)InputList.SelectedItem).ndx, this);

            Cursor.Current = Cursors.Default;

            // A negative delay means the measurement failed, so the dialog stays open for the user
            // to pick another input and try again.
            if (ioNdxDelay < 0)
            {
                MessageBox.Show("Invalid cable delay measured. Is the output connected to the correct input?", "Error");
            }
            else
            {
                measuredDelaySec = ioNdxDelay;
                rxNdx = ((OtherIo)InputList.SelectedItem).ndx;
                DialogResult = DialogResult.OK;
            }
        }

        void IProgress.SetProgress(double frac)
        {
            // The formula assumes frac counts the fraction still remaining. For example, frac 0.25
            // gives 100 - 25.5 = 74.5, which truncates to 74. frac 1.0 gives -0.5, which truncates
            // to 0.
            progressBar1.Value = (int)(100.0 - (frac * 100.0 + 0.5));
            // Refresh forces a repaint because the UI thread is busy with the measurement and
            // would not otherwise redraw the bar.
            progressBar1.Refresh();
        }
    }
}
