/*
 * A modal dialog that edits the output settings of one IO module, picked by index from an array:
 * either user-defined output or a set frequency. Setup must be called after construction and
 * before the dialog is shown; it copies the module's name, mode, frequency and unit into the
 * controls. The frequency is shown in the selected unit and turned back into a base value by
 * scaling, and the module validates it. Leaving the box, pressing Return or changing the unit
 * re-reads and reformats the text. OK writes the mode back to the module, and in set-frequency
 * mode also the frequency and unit; Cancel writes nothing.
 */
namespace Modules.Legato
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Xml.Schema;
    using Com.Ixtabex.DataDef;

    public class legato_output_wizard : Form
    {
        private Button cancelBut;
        private IContainer components = null;
        private int ioNdx;
        private IO_interface[] ioModules;
        private Label label1;
        private legato_engine legatoEng;
        private Button okBut;
        public TextBox userNameText;

        private GroupBox groupBox1;
        public RadioButton outTypeFreqRadio;
        public RadioButton outTypeUserRadio;
        private TextBox outFreqEdit;
        /// <summary>
        /// The unit the text in outFreqEdit is currently written in; it is kept equal to the
        /// combo's selected index.
        /// </summary>
        private FreqBase freqBase;
        private ComboBox outFreqUnitsCombo;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.cancelBut = new Button();
            this.okBut = new Button();
            this.label1 = new Label();
            this.userNameText = new TextBox();
            this.groupBox1 = new GroupBox();
            this.outFreqUnitsCombo = new ComboBox();
            this.outFreqEdit = new TextBox();
            this.outTypeFreqRadio = new RadioButton();
            this.outTypeUserRadio = new RadioButton();
            this.groupBox1.SuspendLayout();
            base.SuspendLayout();
            this.cancelBut.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cancelBut.Location = new Point(0x100, 0x74);
            this.cancelBut.Name = "cancelBut";
            this.cancelBut.Size = new Size(0x40, 0x1c);
            this.cancelBut.TabIndex = 3;
            this.cancelBut.Text = "Cancel";
            this.cancelBut.UseVisualStyleBackColor = true;
            this.cancelBut.Click += new EventHandler(this.cancelBut_Click);
            this.okBut.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.okBut.Location = new Point(0xba, 0x74);
            this.okBut.Name = "okBut";
            this.okBut.Size = new Size(0x40, 0x1c);
            this.okBut.TabIndex = 2;
            this.okBut.Text = "OK";
            this.okBut.UseVisualStyleBackColor = true;
            this.okBut.Click += new EventHandler(this.okBut_Click);
            this.label1.AutoSize = true;
            this.label1.Location = new Point(7, 15);
            this.label1.Name = "label1";
            this.label1.Size = new Size(60, 13);
            this.label1.TabIndex = 0x11;
            this.label1.Text = "User Name";
            this.userNameText.Enabled = false;
            this.userNameText.Location = new Point(0x49, 12);
            this.userNameText.Name = "userNameText";
            this.userNameText.Size = new Size(0xe0, 20);
            this.userNameText.TabIndex = 0x10;
            this.groupBox1.Controls.Add(this.outFreqUnitsCombo);
            this.groupBox1.Controls.Add(this.outFreqEdit);
            this.groupBox1.Controls.Add(this.outTypeFreqRadio);
            this.groupBox1.Controls.Add(this.outTypeUserRadio);
            this.groupBox1.Location = new Point(10, 0x2b);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(0x132, 0x45);
            this.groupBox1.TabIndex = 0x12;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Type";
            this.outFreqUnitsCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.outFreqUnitsCombo.FormattingEnabled = true;
            this.outFreqUnitsCombo.Items.AddRange(new object[] { "MHz", "KHz", "Hz" });
            this.outFreqUnitsCombo.Location = new Point(0xfe, 40);
            this.outFreqUnitsCombo.Name = "outFreqUnitsCombo";
            this.outFreqUnitsCombo.Size = new Size(0x2e, 0x15);
            this.outFreqUnitsCombo.TabIndex = 5;
            this.outFreqUnitsCombo.SelectedIndexChanged += new EventHandler(this.outFreqUnitsCombo_SelectedIndexChanged);
            this.outFreqEdit.Location = new Point(0x88, 0x29);
            this.outFreqEdit.Name = "outFreqEdit";
            this.outFreqEdit.Size = new Size(0x70, 20);
            this.outFreqEdit.TabIndex = 4;
            this.outFreqEdit.Leave += new EventHandler(this.outTypeFreqText_Leave);
            this.outFreqEdit.KeyDown += new KeyEventHandler(this.outTypeFreqText_KeyDown);
            this.outTypeFreqRadio.AutoSize = true;
            this.outTypeFreqRadio.Location = new Point(6, 0x2a);
            this.outTypeFreqRadio.Name = "outTypeFreqRadio";
            this.outTypeFreqRadio.Size = new Size(0x7c, 0x11);
            this.outTypeFreqRadio.TabIndex = 1;
            this.outTypeFreqRadio.Text = "Set frequency output";
            this.outTypeFreqRadio.UseVisualStyleBackColor = true;
            this.outTypeFreqRadio.CheckedChanged += new EventHandler(this.outTypeRadio_CheckedChanged);
            this.outTypeUserRadio.AutoSize = true;
            this.outTypeUserRadio.Checked = true;
            this.outTypeUserRadio.Location = new Point(6, 0x13);
            this.outTypeUserRadio.Name = "outTypeUserRadio";
            this.outTypeUserRadio.Size = new Size(0x76, 0x11);
            this.outTypeUserRadio.TabIndex = 0;
            this.outTypeUserRadio.TabStop = true;
            this.outTypeUserRadio.Text = "User defined output";
            this.outTypeUserRadio.UseVisualStyleBackColor = true;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0x142, 0x92);
            base.Controls.Add(this.groupBox1);
            base.Controls.Add(this.label1);
            base.Controls.Add(this.userNameText);
            base.Controls.Add(this.cancelBut);
            base.Controls.Add(this.okBut);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.Name = "legato_output_wizard";
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "legato_output_wizard";
            base.Load += new EventHandler(this.legato_output_wizard_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            base.ResumeLayout(false);
            base.PerformLayout();
        }


        public legato_output_wizard()
        {
            this.InitializeComponent();

        }

        public void Setup(legato_engine theLegatoEng, int theIoNdx, IO_interface[] theIoModules)
        {
            this.ioModules  = theIoModules;
            this.legatoEng  = theLegatoEng;
            this.ioNdx      = theIoNdx;

            this.Text       = " Output Setup - " + this.ioModules[this.ioNdx].IoName();
            userNameText.Text = this.ioModules[this.ioNdx].IoName();

            if(this.ioModules[this.ioNdx].OutputMode() == OutputModeType.userDefined)
            {
                this.outTypeUserRadio.Checked = true;
            }
            else if (this.ioModules[this.ioNdx].OutputMode() == OutputModeType.setFreq)
            {
                this.outTypeFreqRadio.Checked = true;
            }

            //Setup output freq combo
            outFreqUnitsCombo.Items.Clear();
            // The items go in this order because the combo index is cast straight to and from
            // FreqBase.
            outFreqUnitsCombo.Items.Add("MHz");
            outFreqUnitsCombo.Items.Add("kHz");
            outFreqUnitsCombo.Items.Add("Hz"); 

            //set to current frequency base
            freqBase = this.ioModules[this.ioNdx].OutputFreqBase();
            // Changing the index fires outFreqUnitsCombo_SelectedIndexChanged, which parses the
            // box while it is still empty, so the text it writes comes from a value of 0.
            outFreqUnitsCombo.SelectedIndex = (int)freqBase;
            // This runs after the index change, so the module's real frequency replaces whatever
            // the change handler wrote.
            SetFreqText(this.ioModules[this.ioNdx].OutputFreq(), freqBase);
        }

        private void outTypeRadio_CheckedChanged(object sender, EventArgs e)
        {
            // A single handler serves both radios, because checking one unchecks the other and so
            // fires this event.
            outFreqEdit.Enabled = outTypeFreqRadio.Checked;
            outFreqUnitsCombo.Enabled = outTypeFreqRadio.Checked;
        }

        private void legato_output_wizard_Load(object sender, EventArgs e)
        {
            // Applies the enable state for the starting selection, since CheckedChanged only fires
            // when the selection changes.
            outTypeRadio_CheckedChanged(null, null);
        }

        private void outTypeFreqText_Leave(object sender, EventArgs e)
        {
            // Writes the validated, reformatted value back, so the box shows what would be stored.
            SetFreqText(GetFreqText(freqBase), freqBase);
        }

        private void SetFreqText(double theFreq, FreqBase theFreqBase)
        {
            switch(theFreqBase)
            {
                case FreqBase.MHz:
                {
                    // For example, 12500000 shown in MHz becomes "12.500000".
                    outFreqEdit.Text = ((theFreq / 1000000.0)).ToString("#0.000000");
                    break;
                }

                case FreqBase.KHz:
                {
                    outFreqEdit.Text = ((theFreq / 1000.0)).ToString("#0.000000");
                    break;
                }

                case FreqBase.Hz:
                {
                    outFreqEdit.Text = (theFreq).ToString("#0.000000");
                    break;
                }

                default:
                {
                    outFreqEdit.Text =  theFreq.ToString("#0.000000");
                    break;
                }
            }
        }

        private double GetFreqText(FreqBase theFreqBase)
        {
            double freq = 0.0;

            try
            {
                switch (theFreqBase)
                {
                    case FreqBase.MHz:
                        {
                            // For example, "12.5" in MHz gives 12500000; MHz and kHz input is
                            // rounded to a whole base unit, while Hz input is not rounded.
                            freq= Math.Round(Convert.ToDouble(outFreqEdit.Text)*1000000.0);
                            break;
                        }

                    case FreqBase.KHz:
                        {
                            freq = Math.Round(Convert.ToDouble(outFreqEdit.Text) * 1000.0);
                            break;
                        }

                    case FreqBase.Hz:
                        {
                            freq = Convert.ToDouble(outFreqEdit.Text);
                            break;
                        }

                    default:
                        {
                            freq =  Convert.ToDouble(outFreqEdit.Text);
                            break;
                        }
                }
            }
            catch
            {
                // Text that cannot be parsed counts as 0, which is still passed through validation
                // below.
                freq = 0.0;
            }

            // Every parsed value goes through the module's ValidateOutputFreq, so the module
            // decides what is displayed and stored.
            return this.ioModules[this.ioNdx].ValidateOutputFreq(freq);
        }

        private void outTypeFreqText_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.KeyCode == Keys.Return)
            {                
                // Return triggers the same normalisation as leaving the box.
                outTypeFreqText_Leave(sender, null);
            }
        }

        private void okBut_Click(object sender, EventArgs e)
        {
            if(outTypeUserRadio.Checked == true)
            {
                this.ioModules[this.ioNdx].SetOutputMode(OutputModeType.userDefined);
            }
            else if (outTypeFreqRadio.Checked == true)
            {
                this.ioModules[this.ioNdx].SetOutputMode(OutputModeType.setFreq);
                // The box is parsed again here, so text typed without leaving the box is still
                // validated before it is stored.
                this.ioModules[this.ioNdx].SetOutputFreq(GetFreqText(freqBase));
                this.ioModules[this.ioNdx].SetOutputFreqBase(freqBase);
            }

            this.DialogResult = DialogResult.OK;
        }

        private void cancelBut_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        private void outFreqUnitsCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The text is parsed with the old unit before freqBase changes and redrawn with the
            // new one; for example, "12.5" in MHz becomes "12500.000000" in kHz.
            double val = GetFreqText(freqBase);
            freqBase = (FreqBase)outFreqUnitsCombo.SelectedIndex;
            SetFreqText(val, freqBase);
        }

    }
}
