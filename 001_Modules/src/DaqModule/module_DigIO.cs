/*
 * A WinForms panel that edits a shared digital I/O configuration object through checkboxes: one
 * for input acquisition, one for a bit-0 trigger toggle, and one for each configuration output
 * bit. SetDaq must run first. It stores the DigitalIo object, trims or extends the sixteen
 * designed output checkboxes to the requested count, and loads their states. After that, each
 * checkbox event writes straight back into the object. SaveToXML and LoadFromXML persist the
 * checkbox states, and loading works by setting the checkboxes so that the same handlers update
 * the object.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using static DaqModule.Module_Engine.Configuration;

namespace DaqModule
{
    public class module_DigIO : UserControl

    {
        /// <summary>
        /// The handlers dereference this object, so SetDaq has to run before any checkbox changes.
        /// </summary>
        private DigitalIo dioConfig;
        private int digIOCount;

        /// <summary>
        /// Output-bit checkboxes indexed by bit number; its length equals the count passed to
        /// SetDaq and bounds the loops in the bit handler and the XML methods.
        /// </summary>
        private CheckBox[] configOutBits;

        private GroupBox groupBox1;
        private GroupBox dig_IOConfigGroup;
        private CheckBox bitOutConfig_0_check;
        private CheckBox bitOutConfig_1_check;
        private CheckBox bitOutConfig_2_check;
        private CheckBox bitOutConfig_3_check;
        private CheckBox bitOutConfig_4_check;
        private CheckBox bitOutConfig_5_check;
        private CheckBox bitOutConfig_6_check;
        private CheckBox bitOutConfig_7_check;
        private CheckBox bitOutConfig_8_check;
        private CheckBox bitOutConfig_9_check;
        private CheckBox bitOutConfig_10_check;
        private CheckBox bitOutConfig_11_check;
        private CheckBox bitOutConfig_12_check;
        private CheckBox bitOutConfig_13_check;
        private CheckBox bitOutConfig_14_check;
        private CheckBox bitOutConfig_15_check;
        private CheckBox digIOenableCheck;
        private CheckBox digOutSetCheck;
        private System.ComponentModel.Container components;

        public module_DigIO()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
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
            this.digOutSetCheck = new System.Windows.Forms.CheckBox();
            this.dig_IOConfigGroup = new System.Windows.Forms.GroupBox();
            this.bitOutConfig_15_check = new System.Windows.Forms.CheckBox();
            this.bitOutConfig_14_check = new System.Windows.Forms.CheckBox();
            this.bitOutConfig_13_check = new System.Windows.Forms.CheckBox();
            this.bitOutConfig_12_check = new System.Windows.Forms.CheckBox();
            this.bitOutConfig_11_check = new System.Windows.Forms.CheckBox();
            this.bitOutConfig_10_check = new System.Windows.Forms.CheckBox();
            this.bitOutConfig_9_check = new System.Windows.Forms.CheckBox();
            this.bitOutConfig_8_check = new System.Windows.Forms.CheckBox();
            this.bitOutConfig_7_check = new System.Windows.Forms.CheckBox();
            this.bitOutConfig_6_check = new System.Windows.Forms.CheckBox();
            this.bitOutConfig_5_check = new System.Windows.Forms.CheckBox();
            this.bitOutConfig_4_check = new System.Windows.Forms.CheckBox();
            this.bitOutConfig_3_check = new System.Windows.Forms.CheckBox();
            this.bitOutConfig_2_check = new System.Windows.Forms.CheckBox();
            this.bitOutConfig_1_check = new System.Windows.Forms.CheckBox();
            this.bitOutConfig_0_check = new System.Windows.Forms.CheckBox();
            this.digIOenableCheck = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.dig_IOConfigGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.digOutSetCheck);
            this.groupBox1.Controls.Add(this.dig_IOConfigGroup);
            this.groupBox1.Controls.Add(this.digIOenableCheck);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(772, 70);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Digital I/O";
            // 
            // digOutSetCheck
            // 
            this.digOutSetCheck.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.digOutSetCheck.Location = new System.Drawing.Point(12, 45);
            this.digOutSetCheck.Name = "digOutSetCheck";
            this.digOutSetCheck.Size = new System.Drawing.Size(223, 20);
            this.digOutSetCheck.TabIndex = 3;
            this.digOutSetCheck.Text = "Toggle trigger (bit 0) on acquisition start";
            this.digOutSetCheck.CheckedChanged += new System.EventHandler(this.digOutSetCheck_CheckedChanged);
            // 
            // dig_IOConfigGroup
            // 
            this.dig_IOConfigGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.dig_IOConfigGroup.Controls.Add(this.bitOutConfig_15_check);
            this.dig_IOConfigGroup.Controls.Add(this.bitOutConfig_14_check);
            this.dig_IOConfigGroup.Controls.Add(this.bitOutConfig_13_check);
            this.dig_IOConfigGroup.Controls.Add(this.bitOutConfig_12_check);
            this.dig_IOConfigGroup.Controls.Add(this.bitOutConfig_11_check);
            this.dig_IOConfigGroup.Controls.Add(this.bitOutConfig_10_check);
            this.dig_IOConfigGroup.Controls.Add(this.bitOutConfig_9_check);
            this.dig_IOConfigGroup.Controls.Add(this.bitOutConfig_8_check);
            this.dig_IOConfigGroup.Controls.Add(this.bitOutConfig_7_check);
            this.dig_IOConfigGroup.Controls.Add(this.bitOutConfig_6_check);
            this.dig_IOConfigGroup.Controls.Add(this.bitOutConfig_5_check);
            this.dig_IOConfigGroup.Controls.Add(this.bitOutConfig_4_check);
            this.dig_IOConfigGroup.Controls.Add(this.bitOutConfig_3_check);
            this.dig_IOConfigGroup.Controls.Add(this.bitOutConfig_2_check);
            this.dig_IOConfigGroup.Controls.Add(this.bitOutConfig_1_check);
            this.dig_IOConfigGroup.Controls.Add(this.bitOutConfig_0_check);
            this.dig_IOConfigGroup.Location = new System.Drawing.Point(252, 15);
            this.dig_IOConfigGroup.Name = "dig_IOConfigGroup";
            this.dig_IOConfigGroup.Size = new System.Drawing.Size(514, 50);
            this.dig_IOConfigGroup.TabIndex = 1;
            this.dig_IOConfigGroup.TabStop = false;
            this.dig_IOConfigGroup.Text = "Configuration Outputs (Active Low)";
            // 
            // bitOutConfig_15_check
            // 
            this.bitOutConfig_15_check.CheckAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.bitOutConfig_15_check.Location = new System.Drawing.Point(392, 12);
            this.bitOutConfig_15_check.Name = "bitOutConfig_15_check";
            this.bitOutConfig_15_check.Size = new System.Drawing.Size(24, 32);
            this.bitOutConfig_15_check.TabIndex = 15;
            this.bitOutConfig_15_check.Text = "0";
            this.bitOutConfig_15_check.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // bitOutConfig_14_check
            // 
            this.bitOutConfig_14_check.CheckAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.bitOutConfig_14_check.Location = new System.Drawing.Point(368, 12);
            this.bitOutConfig_14_check.Name = "bitOutConfig_14_check";
            this.bitOutConfig_14_check.Size = new System.Drawing.Size(24, 32);
            this.bitOutConfig_14_check.TabIndex = 14;
            this.bitOutConfig_14_check.Text = "0";
            this.bitOutConfig_14_check.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // bitOutConfig_13_check
            // 
            this.bitOutConfig_13_check.CheckAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.bitOutConfig_13_check.Location = new System.Drawing.Point(344, 12);
            this.bitOutConfig_13_check.Name = "bitOutConfig_13_check";
            this.bitOutConfig_13_check.Size = new System.Drawing.Size(24, 32);
            this.bitOutConfig_13_check.TabIndex = 13;
            this.bitOutConfig_13_check.Text = "0";
            this.bitOutConfig_13_check.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // bitOutConfig_12_check
            // 
            this.bitOutConfig_12_check.CheckAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.bitOutConfig_12_check.Location = new System.Drawing.Point(320, 12);
            this.bitOutConfig_12_check.Name = "bitOutConfig_12_check";
            this.bitOutConfig_12_check.Size = new System.Drawing.Size(24, 32);
            this.bitOutConfig_12_check.TabIndex = 12;
            this.bitOutConfig_12_check.Text = "0";
            this.bitOutConfig_12_check.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // bitOutConfig_11_check
            // 
            this.bitOutConfig_11_check.CheckAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.bitOutConfig_11_check.Location = new System.Drawing.Point(296, 12);
            this.bitOutConfig_11_check.Name = "bitOutConfig_11_check";
            this.bitOutConfig_11_check.Size = new System.Drawing.Size(24, 32);
            this.bitOutConfig_11_check.TabIndex = 11;
            this.bitOutConfig_11_check.Text = "0";
            this.bitOutConfig_11_check.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // bitOutConfig_10_check
            // 
            this.bitOutConfig_10_check.CheckAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.bitOutConfig_10_check.Location = new System.Drawing.Point(272, 12);
            this.bitOutConfig_10_check.Name = "bitOutConfig_10_check";
            this.bitOutConfig_10_check.Size = new System.Drawing.Size(24, 32);
            this.bitOutConfig_10_check.TabIndex = 10;
            this.bitOutConfig_10_check.Text = "0";
            this.bitOutConfig_10_check.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // bitOutConfig_9_check
            // 
            this.bitOutConfig_9_check.CheckAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.bitOutConfig_9_check.Location = new System.Drawing.Point(248, 12);
            this.bitOutConfig_9_check.Name = "bitOutConfig_9_check";
            this.bitOutConfig_9_check.Size = new System.Drawing.Size(24, 32);
            this.bitOutConfig_9_check.TabIndex = 9;
            this.bitOutConfig_9_check.Text = "0";
            this.bitOutConfig_9_check.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // bitOutConfig_8_check
            // 
            this.bitOutConfig_8_check.CheckAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.bitOutConfig_8_check.Location = new System.Drawing.Point(224, 12);
            this.bitOutConfig_8_check.Name = "bitOutConfig_8_check";
            this.bitOutConfig_8_check.Size = new System.Drawing.Size(24, 32);
            this.bitOutConfig_8_check.TabIndex = 8;
            this.bitOutConfig_8_check.Text = "0";
            this.bitOutConfig_8_check.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // bitOutConfig_7_check
            // 
            this.bitOutConfig_7_check.CheckAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.bitOutConfig_7_check.Location = new System.Drawing.Point(184, 12);
            this.bitOutConfig_7_check.Name = "bitOutConfig_7_check";
            this.bitOutConfig_7_check.Size = new System.Drawing.Size(24, 32);
            this.bitOutConfig_7_check.TabIndex = 7;
            this.bitOutConfig_7_check.Text = "0";
            this.bitOutConfig_7_check.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // bitOutConfig_6_check
            // 
            this.bitOutConfig_6_check.CheckAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.bitOutConfig_6_check.Location = new System.Drawing.Point(160, 12);
            this.bitOutConfig_6_check.Name = "bitOutConfig_6_check";
            this.bitOutConfig_6_check.Size = new System.Drawing.Size(24, 32);
            this.bitOutConfig_6_check.TabIndex = 6;
            this.bitOutConfig_6_check.Text = "0";
            this.bitOutConfig_6_check.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // bitOutConfig_5_check
            // 
            this.bitOutConfig_5_check.CheckAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.bitOutConfig_5_check.Location = new System.Drawing.Point(136, 12);
            this.bitOutConfig_5_check.Name = "bitOutConfig_5_check";
            this.bitOutConfig_5_check.Size = new System.Drawing.Size(24, 32);
            this.bitOutConfig_5_check.TabIndex = 5;
            this.bitOutConfig_5_check.Text = "0";
            this.bitOutConfig_5_check.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // bitOutConfig_4_check
            // 
            this.bitOutConfig_4_check.CheckAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.bitOutConfig_4_check.Location = new System.Drawing.Point(112, 12);
            this.bitOutConfig_4_check.Name = "bitOutConfig_4_check";
            this.bitOutConfig_4_check.Size = new System.Drawing.Size(24, 32);
            this.bitOutConfig_4_check.TabIndex = 4;
            this.bitOutConfig_4_check.Text = "0";
            this.bitOutConfig_4_check.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // bitOutConfig_3_check
            // 
            this.bitOutConfig_3_check.CheckAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.bitOutConfig_3_check.Location = new System.Drawing.Point(88, 12);
            this.bitOutConfig_3_check.Name = "bitOutConfig_3_check";
            this.bitOutConfig_3_check.Size = new System.Drawing.Size(24, 32);
            this.bitOutConfig_3_check.TabIndex = 3;
            this.bitOutConfig_3_check.Text = "0";
            this.bitOutConfig_3_check.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // bitOutConfig_2_check
            // 
            this.bitOutConfig_2_check.CheckAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.bitOutConfig_2_check.Location = new System.Drawing.Point(64, 12);
            this.bitOutConfig_2_check.Name = "bitOutConfig_2_check";
            this.bitOutConfig_2_check.Size = new System.Drawing.Size(24, 32);
            this.bitOutConfig_2_check.TabIndex = 2;
            this.bitOutConfig_2_check.Text = "0";
            this.bitOutConfig_2_check.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // bitOutConfig_1_check
            // 
            this.bitOutConfig_1_check.CheckAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.bitOutConfig_1_check.Location = new System.Drawing.Point(40, 12);
            this.bitOutConfig_1_check.Name = "bitOutConfig_1_check";
            this.bitOutConfig_1_check.Size = new System.Drawing.Size(24, 32);
            this.bitOutConfig_1_check.TabIndex = 1;
            this.bitOutConfig_1_check.Text = "0";
            this.bitOutConfig_1_check.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // bitOutConfig_0_check
            // 
            this.bitOutConfig_0_check.CheckAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.bitOutConfig_0_check.Location = new System.Drawing.Point(16, 12);
            this.bitOutConfig_0_check.Name = "bitOutConfig_0_check";
            this.bitOutConfig_0_check.Size = new System.Drawing.Size(24, 32);
            this.bitOutConfig_0_check.TabIndex = 0;
            this.bitOutConfig_0_check.Text = "0";
            this.bitOutConfig_0_check.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.bitOutConfig_0_check.CheckedChanged += new System.EventHandler(this.bitOutConfig_CheckedChanged);
            // 
            // digIOenableCheck
            // 
            this.digIOenableCheck.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.digIOenableCheck.Location = new System.Drawing.Point(12, 19);
            this.digIOenableCheck.Name = "digIOenableCheck";
            this.digIOenableCheck.Size = new System.Drawing.Size(223, 20);
            this.digIOenableCheck.TabIndex = 0;
            this.digIOenableCheck.Text = "Acquire Digital Inputs ...........................";
            this.digIOenableCheck.CheckedChanged += new System.EventHandler(this.digIOenableCheck_CheckedChanged);
            // 
            // module_DigIO
            // 
            this.Controls.Add(this.groupBox1);
            this.Name = "module_DigIO";
            this.Size = new System.Drawing.Size(772, 70);
            this.groupBox1.ResumeLayout(false);
            this.dig_IOConfigGroup.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
        #region Public Functions

        /// <summary>
        /// Binds the panel to a configuration and a bit count. It reuses designed checkboxes where
        /// it can, removes extras, creates missing ones, and then pulls every state from the
        /// object.
        /// </summary>
        public void SetDaq(DigitalIo theDIOConfig, int theDigIOCount)
        {
            dioConfig = theDIOConfig;
            digIOCount = theDigIOCount;
            // dioConfig is stored first because assigning Checked raises the handler whenever the
            // value changes, and the handler writes into dioConfig.
            digIOenableCheck.Checked = dioConfig.InputEnable;

            configOutBits = new CheckBox[digIOCount];
            // Snapshot of the designed count (sixteen), so removals below do not shorten the outer
            // loop.
            int designedBitCount = dig_IOConfigGroup.Controls.Count;
            for(int nIndex=0;nIndex<designedBitCount;nIndex++)
            {
                // Bits are matched by designer name rather than position because Controls holds
                // them in reverse order, with bit 15 at index 0.
                string name_check = "bitOutConfig_" + nIndex.ToString() + "_check";

                for(int tt=0;tt<dig_IOConfigGroup.Controls.Count;tt++)
                {
                    if(dig_IOConfigGroup.Controls[tt].Name == name_check && dig_IOConfigGroup.Controls[tt] is CheckBox)
                    {
                        if(nIndex<digIOCount)
                        {
                            configOutBits[nIndex] = (CheckBox)dig_IOConfigGroup.Controls[tt];
                        }
                        else
                        {
                            // Designed bits at or above digIOCount are dropped; with a count of 8,
                            // only bits 0 to 7 remain in the group.
                            dig_IOConfigGroup.Controls.RemoveAt(tt);
                        }
                    }
                }
            }

            for(int i=0;i<digIOCount;i++)
            {
                // Counts above sixteen get new checkboxes added to the group.
                if(configOutBits[i]==null)
                {
                    configOutBits[i] = new CheckBox();
                    dig_IOConfigGroup.Controls.Add(configOutBits[i]);
                }

                configOutBits[i].Text = i.ToString();
                // The handler is attached before Checked is set, so loading each value from
                // Outputs also fires it and syncs AcqOuts for that bit.
                configOutBits[i].CheckedChanged += new EventHandler(this.bitOutConfig_CheckedChanged);
                configOutBits[i].Checked = dioConfig.Outputs[ i ].Output;
            }

            // This is set last because its handler reads configOutBits[0].
            digOutSetCheck.Checked = dioConfig.AcqOutEnable;
        }
        #endregion

        #region Locals
        private void digIOenableCheck_CheckedChanged(object sender, EventArgs e)
        {
            dioConfig.InputEnable = digIOenableCheck.Checked;
        }

        /// <summary>
        /// Keeps AcqOuts[0] as the inverse of bit 0 while the toggle is on and equal to it
        /// otherwise. For example, bit 0 checked with the toggle turned on gives AcqOuts[0].Output
        /// false.
        /// </summary>
        private void digOutSetCheck_CheckedChanged(object sender, EventArgs e)
        {
            dioConfig.AcqOutEnable = digOutSetCheck.Checked;
            if (digOutSetCheck.Checked)
            {
                dioConfig.AcqOuts[0].Output = !(configOutBits[0].Checked);
            }
            else
            {
                dioConfig.AcqOuts[0].Output = (configOutBits[0].Checked);
            }
        }
        /// <summary>
        /// Finds the sender's bit index by reference and copies its state into Outputs. AcqOuts
        /// follows only bits 0 to 7, with bit 0 inverted while the toggle is on; bits 8 and above
        /// change Outputs alone.
        /// </summary>
        private void bitOutConfig_CheckedChanged(object sender, EventArgs e)
        {
            for(int nIndex=0;nIndex<configOutBits.Length;nIndex++)
            {
                if(sender==configOutBits[nIndex])
                {
                    dioConfig.Outputs[nIndex].Output = configOutBits[nIndex].Checked;
                    if(nIndex==0&&digOutSetCheck.Checked)
                    {
                        dioConfig.AcqOuts[nIndex].Output = !(configOutBits[nIndex].Checked);
                    }
                    else if (nIndex < 8)
                    {
                        dioConfig.AcqOuts[nIndex].Output = (configOutBits[nIndex].Checked);
                    }
                }
            }
        }
        #endregion
        #region XML Functions
        /// <summary>
        /// Booleans are written as bool.ToString text, which LoadFromXML reads back with
        /// Convert.ToBoolean. One OutputSel keyed by BitNum is written per current bit. Always
        /// returns true.
        /// </summary>
        public bool SaveToXML(XmlDocument xDoc, XmlElement xRootElement)
        {
            XmlElement xel;
            //Acquire Digitals
            xel = (XmlElement)xRootElement.AppendChild(xDoc.CreateElement("AcquireDigitals"));
            xel.InnerText = digIOenableCheck.Checked.ToString();
            
            xel = (XmlElement)xRootElement.AppendChild(xDoc.CreateElement("ToggleTrigger"));
            xel.InnerText = digOutSetCheck.Checked.ToString();

            XmlElement xel_Sels = (XmlElement)xRootElement.AppendChild(xDoc.CreateElement("DigOuts"));
            XmlElement xel_Sel;
            for (int nIndex = 0; nIndex < configOutBits.Length; nIndex++)
            {
                xel_Sel = (XmlElement)xel_Sels.AppendChild(xDoc.CreateElement("OutputSel"));
                xel = (XmlElement)xel_Sel.AppendChild(xDoc.CreateElement("BitNum"));
                xel.InnerText = nIndex.ToString();
                xel = (XmlElement)xel_Sel.AppendChild(xDoc.CreateElement("Selected"));
                xel.InnerText = configOutBits[nIndex].Checked.ToString();
            }
            return true;
        }


        /// <summary>
        /// Returns false only for a null root. Missing elements leave the current checkbox states
        /// unchanged, and SetDaq must already have filled configOutBits.
        /// </summary>
        public bool LoadFromXML(XmlDocument xDoc, XmlElement xRootElement)
        {
            if (xRootElement != null)
            {
                XmlNode xni;

                xni = xRootElement.SelectSingleNode("AcquireDigitals");
                if (xni != null)
                {
                    digIOenableCheck.Checked = Convert.ToBoolean(xni.InnerText);
                }

                xni = xRootElement.SelectSingleNode("ToggleTrigger");
                if (xni != null)
                {
                    // Checkboxes are set instead of dioConfig directly, so the handlers carry each
                    // loaded value into the configuration.
                    digOutSetCheck.Checked = Convert.ToBoolean(xni.InnerText);
                    
                }

                XmlNode xn_Sels = xRootElement.SelectSingleNode("DigOuts");

                if (xn_Sels != null)
                {
                    for (int nIndex = 0; nIndex < configOutBits.Length; nIndex++)
                    {
                        // The XPath predicate selects the OutputSel whose BitNum child equals the
                        // index, so entry order in the file does not matter and entries beyond
                        // configOutBits.Length are ignored.
                        XmlNode xn_Sel = xn_Sels.SelectSingleNode("OutputSel" + "[BitNum='" + nIndex.ToString() + "']");
                        if (xn_Sel != null && xn_Sel.GetType() == typeof(XmlElement))
                        {
                            xni = xn_Sel.SelectSingleNode("Selected");
                            if (xni != null)
                            {
                                // Convert.ToBoolean throws FormatException for text other than
                                // true or false, and the exception reaches the caller.
                                configOutBits[nIndex].Checked = Convert.ToBoolean(xni.InnerText);
                            }
                        }
                    }
                }

                return true;
            }
            return false;
        }
        #endregion
    }
}
