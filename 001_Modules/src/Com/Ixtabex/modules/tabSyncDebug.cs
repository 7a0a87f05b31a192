/*
 * A WinForms debug panel for an FPGA device reached through the interfaces passed to Setup. It
 * offers raw byte and 16-bit word register reads and writes driven by hex text boxes, loading a
 * configuration file through endpoint zero, and toggling a command log. Setup must run before any
 * button handler or TimerTick, because every device field is null until then. An outside caller
 * invokes TimerTick repeatedly: with the check boxes ticked it logs a counter, samples sync values
 * into four rolling lists capped at 720 entries, and tracks running extremes in text box Tags. The
 * graph's Paint handler draws those lists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using cbear_berlios_de.windows.com;
using fiberbyte_com.fx2;
using gov.nist.isd.smi.private1;

namespace Com.Ixtabex.modules
{
    public class tabSyncDebug : UserControl
    {
        const byte AutoInc = 0x00;
        const byte NoAutoInc = 0x80; // disable auto increment

        /// <summary>
        /// Device handles filled only by Setup; every handler and TimerTick dereferences them
        /// without a null check.
        /// </summary>
        private IFPGAlowCpt fpgaFx2; 
        private IEndPoint0 endPt0; 
        private IInSync inSync;

        /// <summary>
        /// Rolling sample histories, created lazily on the first sampled tick and appended together
        /// so they always hold the same count; Paint returns early while phintegList is still null.
        /// </summary>
        private List<UInt16> phintegList;
        private List<UInt16> vcxoList;
        private List<byte> pwmList;
        private List<byte> cIntList;

        public tabSyncDebug()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stores the two interfaces as given and takes inSync from the slave's InSync property, so
        /// later calls all go through these three references.
        /// </summary>
        public void Setup(IFPGAlowCpt theFpgaFx2,IEndPoint0 theEndPt0, fiberbyte_com.fx2.Slave theSlave)
        {
            fpgaFx2 = theFpgaFx2;
            endPt0 = theEndPt0;
            inSync = theSlave.InSync;
        }

        private void FPGAWriteAddrBut_Click(object sender, EventArgs e)
        {
            // Both boxes are parsed as base 16 (a leading "0x" is accepted); text that is not hex,
            // or a value above 0xFF, throws here, and nothing in this handler catches it.
            fpgaFx2.SetByte(Convert.ToByte(FPGByteAddrText.Text,16), Convert.ToByte(FPGAByteDataText.Text,16));
        }

        private void FPGAReadAddrBut_Click(object sender, EventArgs e)
        {
            byte res = 0x00;
            // res starts at 0 and is filled through ref; it is shown as two uppercase hex digits,
            // so 10 becomes "0x0A".
            fpgaFx2.GetByte(Convert.ToByte(FPGByteAddrText.Text,16),ref res);
            FPGAByteDataText.Text = "0x" + res.ToString("X2");
        }

        private void FPGAWordReadBut_Click(object sender, EventArgs e)
        {
            FPGAArrayF theArray = io.@new<FPGAArrayF>();
            byte res = 0x00;
            theArray.Address = Convert.ToByte(FPGAWordAddrText.Text, 16);
            // Number 2 asks for two consecutive bytes starting at Address.
            theArray.Number = 2;
            fpgaFx2.GetArray(ref theArray,ref res);
            // The first byte is taken as the high byte: Val[0]=0x12 and Val[1]=0x34 give 0x1234,
            // shown with four hex digits.
            int vout = (theArray.Val[0] << 8) + theArray.Val[1];
            FPGAWordDataText.Text = "0x" + ((UInt16)vout).ToString("X4");
        }

        private void FPGAWordWriteBut_Click(object sender, EventArgs e)
        {
            FPGAArrayF theArray = io.@new<FPGAArrayF>();
            UInt16 vin = Convert.ToUInt16(FPGAWordDataText.Text, 16);
            // The word is split big-endian to match the read path: 0xABCD puts 0xAB in Val[0] and
            // 0xCD in Val[1], the byte cast keeping only the low 8 bits.
            theArray.Val[0] = (byte)(vin>>8);
            theArray.Val[1] = (byte)(vin);
            byte res = 0x00;
            theArray.Address = Convert.ToByte(FPGAWordAddrText.Text, 16);
            theArray.Number = 2;
            fpgaFx2.SetArray(ref theArray,ref res);
        }

        private void loadFpgaBut_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.InitialDirectory = Path.GetDirectoryName(Application.ExecutablePath);
            dialog.CheckFileExists = true;
            dialog.CheckPathExists = true;
            // Putting a wildcard pattern in FileName makes the dialog open showing only .rbf files
            // in the executable's folder.
            dialog.FileName = "*.rbf";

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                FileStream fileStream = new FileStream(dialog.FileName, FileMode.Open, FileAccess.Read);
                BinaryReader binReader = new BinaryReader(fileStream);
                // The whole file is read into memory and handed unchanged to LoadFpga after both
                // streams are closed.
                byte[] fileData = binReader.ReadBytes((int)fileStream.Length);
                binReader.Close();
                fileStream.Close();
                endPt0.LoadFpga(fileData);
            }
        }

        /// <summary>
        /// Runs one sampling step; each block only acts while its check box is ticked, and its
        /// counters and extremes persist between calls in control Tags and the list fields.
        /// </summary>
        public void TimerTick()
        {
            int missedSofLogADC;
            byte missed1PPS;

            if (debugMissedSofCheck.Checked)
            {
                // A null Tag is seeded with 60 so the first tick after enabling logs at once: 60
                // becomes 61, reaches the limit and resets to 0; afterwards a line is logged every
                // 60th tick.
                if (debugMissedSofList.Tag == null)
                {
                    debugMissedSofList.Tag = 60;
                }

                missedSofLogADC = (int) debugMissedSofList.Tag;

                missedSofLogADC++;
                if (missedSofLogADC >= 60)
                {
                    missedSofLogADC = 0;
                    missed1PPS = 0;
                    // The counter register is read fresh each time, appended with the time of day,
                    // and the list is scrolled to its newest line.
                    fpgaFx2.GetByte((byte)FpgaRead.packet_buffer_1pps_count, ref missed1PPS);
                    debugMissedSofList.Items.Add(missed1PPS.ToString() + " @ " + DateTime.Now.TimeOfDay.ToString());
                    debugMissedSofList.SelectedIndex = debugMissedSofList.Items.Count - 1;

                }                

                // Writing the count back to the Tag is what carries it to the next tick.
                debugMissedSofList.Tag = missedSofLogADC;
            }

            byte pwm;
            UInt16 integ;
            UInt16 vcxo;
            byte integCnt;
            byte pfdStatus;

            if (debugSyncParmsCheck.Checked)
            {
                if (phintegList == null)
                {
                    phintegList = new List<UInt16>();

                }
                if (vcxoList == null)
                {
                    vcxoList = new List<UInt16>();
  
                }
                if (pwmList == null)
                {
                    pwmList = new List<byte>();
   
                }
                if (cIntList == null)
                {
                    cIntList = new List<byte>();

                }
                pwm = 0x00;
                vcxo = 0x00;
                // Returns the integrator value and fills pwm and vcxo through ref in the same
                // call.
                integ = inSync.GetPhIntegratorDBG(ref pwm,ref vcxo);
                integCnt = 0x00;
                fpgaFx2.GetByte((byte)FpgaRead.dac_register_cint_h, ref integCnt);
                pfdStatus = 0x00;
                fpgaFx2.GetByte((byte)FpgaRead.pll_status, ref pfdStatus);
                // vcxo is shown with three hex digits, matching the 0x0fff full scale Paint uses
                // for it.
                debugSyncParmsList.Items.Add("phinteg: 0x" + integ.ToString("X4") + ", pwm: 0x" + pwm.ToString("X2") + ", cntinteg: 0x" + integCnt.ToString("X2") + ", vcxo: 0x" + vcxo.ToString("X3") + ", pfd_status: 0x" + pfdStatus.ToString("X2")); 
                
                // Each list is trimmed to its newest 720 entries, oldest first; all four histories
                // are appended and trimmed together, which keeps their lengths equal.
                while (debugSyncParmsList.Items.Count > 720)
                {
                    debugSyncParmsList.Items.RemoveAt(0);
                }
                debugSyncParmsList.SelectedIndex = debugSyncParmsList.Items.Count - 1;
                phintegList.Add(integ);
                while (phintegList.Count > 720)
                {
                    phintegList.RemoveAt(0);
                }
                pwmList.Add(pwm);
                while (pwmList.Count > 720)
                {
                    pwmList.RemoveAt(0);
                }
                cIntList.Add(integCnt);
                while (cIntList.Count > 720)
                {
                    cIntList.RemoveAt(0);
                }
                vcxoList.Add(vcxo);
                while (vcxoList.Count > 720)
                {
                    vcxoList.RemoveAt(0);
                }
                // Invalidate queues a repaint, so the graph redraws from the updated lists on the
                // next Paint.
                debugSyncParmsGraph.Invalidate();

                // Extremes start at the opposite end of their range (max 0, min 0xffff or 0xff) so
                // the first sample sets both max and min.
                if (debugPhintegMaxEdit.Tag == null)
                {
                    debugPhintegMaxEdit.Tag = (UInt16) 0;
                }
                if (debugPhintegMinEdit.Tag == null)
                {
                    debugPhintegMinEdit.Tag = (UInt16) 0xffff;
                }
                if (debugPwmMaxEdit.Tag == null)
                {
                    debugPwmMaxEdit.Tag = (byte) 0;
                }
                if (debugPwmMinEdit.Tag == null)
                {
                    debugPwmMinEdit.Tag = (byte) 0xff;
                }        
        
                // Strict comparisons mean a repeated equal value keeps the date and time of its
                // first occurrence.
                if (integ > (UInt16)debugPhintegMaxEdit.Tag)
                {
                    debugPhintegMaxEdit.Tag = integ;
                    debugPhintegMaxEdit.Text = "0x" + integ.ToString("X4");
                    debugPhintegMaxDateEdit.Text = System.DateTime.Now.ToShortDateString();
                    debugPhintegMaxTimeEdit.Text = System.DateTime.Now.ToShortTimeString();
                }
                if (integ < (UInt16)debugPhintegMinEdit.Tag)
                {
                    debugPhintegMinEdit.Tag = integ;
                    debugPhintegMinEdit.Text = "0x" + integ.ToString("X4");
                    debugPhintegMinDateEdit.Text = System.DateTime.Now.ToShortDateString();
                    debugPhintegMinTimeEdit.Text = System.DateTime.Now.ToShortTimeString();
                }
                if (pwm > (byte)debugPwmMaxEdit.Tag)
                {
                    debugPwmMaxEdit.Tag = pwm;
                    debugPwmMaxEdit.Text = "0x" + pwm.ToString("X2");
                    debugPwmMaxDateEdit.Text = System.DateTime.Now.ToShortDateString();
                    debugPwmMaxTimeEdit.Text = System.DateTime.Now.ToShortTimeString();
                }
                if (pwm < (byte)debugPwmMinEdit.Tag)
                {
                    debugPwmMinEdit.Tag = pwm;
                    debugPwmMinEdit.Text = "0x" + pwm.ToString("X2");
                    debugPwmMinDateEdit.Text = System.DateTime.Now.ToShortDateString();
                    debugPwmMinTimeEdit.Text = System.DateTime.Now.ToShortTimeString();
                }
            }
        }

        private void debugSyncParmsGraph_Paint(object sender, PaintEventArgs e)
        {
            // Clears to white, then draws a 20 by 10 grid: 21 vertical and 11 horizontal lines
            // inside a 10 pixel margin, e.g. width 639 gives 619/20 = 30.95 px per column.
            e.Graphics.Clear(Color.White);
            Font graphFont = new System.Drawing.Font("Arial", 8);
            Pen redPen = new Pen(Color.Red);
            Pen bluePen = new Pen(Color.Blue);
            Pen lightBluePen = new Pen(Color.Yellow);
            Pen greenPen = new Pen(Color.LimeGreen);
            Pen grayPen = new Pen(Color.Silver);
            SolidBrush blackBrush = new SolidBrush(Color.Black);
            int leftMargin = 10;
            int rightMargin = 10;
            int topMargin = 10;
            int bottomMargin = 10;
            UInt16 integMax = 0xffff;
            UInt16 integMin = 0x0000;
            UInt16 vcxoMax = 0x0fff;
            UInt16 vcxoMin = 0x0000;
            byte pwmMax = 0xff;
            byte pwmMin = 0x00;
            byte cIntMax = 0xff;
            byte cIntMin = 0x00;
            double xInc = (debugSyncParmsGraph.Width - leftMargin - rightMargin) / 20.0;
            double yInc = (debugSyncParmsGraph.Height - topMargin - bottomMargin) / 10.0;
            for (int i = 0; i < 21; i++)
            {
                e.Graphics.DrawLine(grayPen, (int) Math.Round(leftMargin + (i * xInc)), topMargin, (int) Math.Round(leftMargin + (i * xInc)), debugSyncParmsGraph.Height - bottomMargin);
            }
            for (int i = 0; i < 11; i++)
            {
                e.Graphics.DrawLine(grayPen, leftMargin, (int)Math.Round(topMargin + (i * yInc)), debugSyncParmsGraph.Width - rightMargin, (int)Math.Round(topMargin + (i * yInc)));
            }

            if (phintegList == null)
            { return; }
            // With fewer than 10 samples only the grid is drawn.
            if (phintegList.Count < 10)
            { return; }

            // Samples are spread across the plot width: 720 samples on 619 px gives about 0.861 px
            // per sample.
            xInc = (double) (debugSyncParmsGraph.Width - leftMargin - rightMargin) / (double) (phintegList.Count - 1);
            // Each trace is scaled so its full range fills the plot height, e.g. height 274 gives
            // 254/65535 px per phinteg unit.
            yInc = (double)(debugSyncParmsGraph.Height - topMargin - bottomMargin) / (double) (integMax - integMin);
            double vcxoYInc = (double)(debugSyncParmsGraph.Height - topMargin - bottomMargin) / (double)(vcxoMax - vcxoMin);
            double pwmYInc = (double)(debugSyncParmsGraph.Height - topMargin - bottomMargin) / (double)(pwmMax - pwmMin);
            double cIntYInc = (double)(debugSyncParmsGraph.Height - topMargin - bottomMargin) / (double)(cIntMax - cIntMin);
            Point[] points = new Point[phintegList.Count];
            // One point array is reused for every trace; it is sized from vcxoList, so it relies
            // on the lists having equal lengths.
            points = new Point[vcxoList.Count];
            int graphPos, graphVal;
            for (int i = 0; i < vcxoList.Count; i++)
            {
                graphPos = (int)Math.Round(i * xInc) + leftMargin;
                // Values are plotted bottom-up: vcxo 0 gives y = 274 - 10 = 264 on the bottom grid
                // line, and 0x0fff gives 274 - 264 = 10 on the top one.
                graphVal = (int)Math.Round((vcxoList[i] - vcxoMin) * vcxoYInc) + topMargin;
                points[i].X = graphPos;
                points[i].Y = debugSyncParmsGraph.Height - graphVal;
            }
            // Drawing order sets overlap: the vcxo trace in yellow first, then phinteg in red,
            // then pwm in blue on top.
            e.Graphics.DrawLines(lightBluePen, points);                     
            for (int i = 0; i < phintegList.Count; i++)
            {
                graphPos = (int)Math.Round(i * xInc) + leftMargin;
                graphVal = (int)Math.Round((phintegList[i] - integMin) * yInc) + topMargin;
                points[i].X = graphPos;
                points[i].Y = debugSyncParmsGraph.Height - graphVal;
            }
            e.Graphics.DrawLines(redPen, points);
            for (int i = 0; i < pwmList.Count; i++)
            {
                graphPos = (int)Math.Round(i * xInc) + leftMargin;
                graphVal = (int)Math.Round((pwmList[i] - pwmMin) * pwmYInc) + topMargin;
                points[i].X = graphPos;
                points[i].Y = debugSyncParmsGraph.Height - graphVal;
            }
            e.Graphics.DrawLines(bluePen, points);
        }

        private void debugMissedSofBut_Click(object sender, EventArgs e)
        {
            // Clears only the missed-count list; its tick counter in the Tag keeps running.
            debugMissedSofList.Items.Clear();
        }

        /// <summary>
        /// Resets the listbox and the max/min Tags to the same seeds TimerTick uses; the rolling
        /// histories and the graph are left untouched.
        /// </summary>
        private void debugSyncParmsBut_Click(object sender, EventArgs e)
        {
            debugSyncParmsList.Items.Clear();
            debugPhintegMaxEdit.Tag = (UInt16)0;
            debugPhintegMaxEdit.Text = "0x" + ((UInt16)debugPhintegMaxEdit.Tag).ToString("X4");
            debugPhintegMaxDateEdit.Text = "";
            debugPhintegMaxTimeEdit.Text = "";
            debugPhintegMinEdit.Tag = (UInt16)0xffff;
            debugPhintegMinEdit.Text = "0x" + ((UInt16)debugPhintegMinEdit.Tag).ToString("X4");
            debugPhintegMinDateEdit.Text = "";
            debugPhintegMinTimeEdit.Text = "";
            debugPwmMaxEdit.Tag = (byte)0;
            debugPwmMaxEdit.Text = "0x" + ((byte)debugPwmMaxEdit.Tag).ToString("X2");
            debugPwmMaxDateEdit.Text = "";
            debugPwmMaxTimeEdit.Text = "";
            debugPwmMinEdit.Tag = (byte)0xff;
            debugPwmMinEdit.Text = "0x" + ((byte)debugPwmMinEdit.Tag).ToString("X2");
            debugPwmMinDateEdit.Text = "";
            debugPwmMinTimeEdit.Text = "";
        }

        private void cmndLogBut_Click(object sender, EventArgs e)
        {
            // The on/off state is read back from the button's own text, so that text must stay
            // identical to the strings set below.
            if (cmndLogBut.Text == "Stop Command Log")
            {
                fpgaFx2.EnableFileLog(0);
                cmndLogBut.Text = "Start Command Log";
            }
            else
            {
                // Logging is turned off, the mask set to 0xFFFF and logging turned on again, in
                // that order.
                fpgaFx2.EnableFileLog(0);
                fpgaFx2.SetLogMask(0xFFFF);
                fpgaFx2.EnableFileLog(1);
                cmndLogBut.Text = "Stop Command Log";
            }
        }

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposes designer-owned components only when called from Dispose, then lets the base
        /// class release the controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and places the controls and wires their handlers; the graph is docked to fill
        /// its panel, so the Width and Height used in Paint follow resizing, and the byte read and
        /// write buttons are wired to the handlers named ReadAddr and WriteAddr.
        /// </summary>
        private void InitializeComponent()
        {
            this.debugPwmMinDateEdit = new System.Windows.Forms.TextBox();
            this.debugPwmMaxDateEdit = new System.Windows.Forms.TextBox();
            this.debugPwmMinTimeEdit = new System.Windows.Forms.TextBox();
            this.debugPwmMaxTimeEdit = new System.Windows.Forms.TextBox();
            this.debugPwmMinEdit = new System.Windows.Forms.TextBox();
            this.debugPwmMaxEdit = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.debugPhintegMinDateEdit = new System.Windows.Forms.TextBox();
            this.debugPhintegMaxDateEdit = new System.Windows.Forms.TextBox();
            this.debugPhintegMinTimeEdit = new System.Windows.Forms.TextBox();
            this.debugPhintegMaxTimeEdit = new System.Windows.Forms.TextBox();
            this.panel3 = new System.Windows.Forms.Panel();
            this.debugSyncParmsGraph = new System.Windows.Forms.PictureBox();
            this.debugPhintegMinEdit = new System.Windows.Forms.TextBox();
            this.debugPhintegMaxEdit = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.debugSyncParmsBut = new System.Windows.Forms.Button();
            this.debugSyncParmsCheck = new System.Windows.Forms.CheckBox();
            this.debugSyncParmsList = new System.Windows.Forms.ListBox();
            this.debugMissedSofBut = new System.Windows.Forms.Button();
            this.debugMissedSofCheck = new System.Windows.Forms.CheckBox();
            this.debugMissedSofList = new System.Windows.Forms.ListBox();
            this.loadFpgaBut = new System.Windows.Forms.Button();
            this.FPGAWordReadBut = new System.Windows.Forms.Button();
            this.FPGAWordAddrText = new System.Windows.Forms.TextBox();
            this.FPGAWordWriteBut = new System.Windows.Forms.Button();
            this.FPGAWordDataText = new System.Windows.Forms.TextBox();
            this.FPGAByteReadBut = new System.Windows.Forms.Button();
            this.FPGByteAddrText = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.FPGAByteWriteBut = new System.Windows.Forms.Button();
            this.FPGAByteDataText = new System.Windows.Forms.TextBox();
            this.cmndLogBut = new System.Windows.Forms.Button();
            this.panel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.debugSyncParmsGraph)).BeginInit();
            this.SuspendLayout();
            // 
            // debugPwmMinDateEdit
            // 
            this.debugPwmMinDateEdit.Location = new System.Drawing.Point(595, 40);
            this.debugPwmMinDateEdit.Name = "debugPwmMinDateEdit";
            this.debugPwmMinDateEdit.Size = new System.Drawing.Size(57, 20);
            this.debugPwmMinDateEdit.TabIndex = 98;
            // 
            // debugPwmMaxDateEdit
            // 
            this.debugPwmMaxDateEdit.Location = new System.Drawing.Point(532, 41);
            this.debugPwmMaxDateEdit.Name = "debugPwmMaxDateEdit";
            this.debugPwmMaxDateEdit.Size = new System.Drawing.Size(57, 20);
            this.debugPwmMaxDateEdit.TabIndex = 97;
            // 
            // debugPwmMinTimeEdit
            // 
            this.debugPwmMinTimeEdit.Location = new System.Drawing.Point(595, 61);
            this.debugPwmMinTimeEdit.Name = "debugPwmMinTimeEdit";
            this.debugPwmMinTimeEdit.Size = new System.Drawing.Size(57, 20);
            this.debugPwmMinTimeEdit.TabIndex = 96;
            // 
            // debugPwmMaxTimeEdit
            // 
            this.debugPwmMaxTimeEdit.Location = new System.Drawing.Point(532, 61);
            this.debugPwmMaxTimeEdit.Name = "debugPwmMaxTimeEdit";
            this.debugPwmMaxTimeEdit.Size = new System.Drawing.Size(57, 20);
            this.debugPwmMaxTimeEdit.TabIndex = 95;
            // 
            // debugPwmMinEdit
            // 
            this.debugPwmMinEdit.Location = new System.Drawing.Point(595, 21);
            this.debugPwmMinEdit.Name = "debugPwmMinEdit";
            this.debugPwmMinEdit.Size = new System.Drawing.Size(57, 20);
            this.debugPwmMinEdit.TabIndex = 94;
            // 
            // debugPwmMaxEdit
            // 
            this.debugPwmMaxEdit.Location = new System.Drawing.Point(532, 21);
            this.debugPwmMaxEdit.Name = "debugPwmMaxEdit";
            this.debugPwmMaxEdit.Size = new System.Drawing.Size(57, 20);
            this.debugPwmMaxEdit.TabIndex = 93;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(529, 7);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(76, 13);
            this.label2.TabIndex = 92;
            this.label2.Text = "pwm: max, min";
            // 
            // debugPhintegMinDateEdit
            // 
            this.debugPhintegMinDateEdit.Location = new System.Drawing.Point(458, 40);
            this.debugPhintegMinDateEdit.Name = "debugPhintegMinDateEdit";
            this.debugPhintegMinDateEdit.Size = new System.Drawing.Size(57, 20);
            this.debugPhintegMinDateEdit.TabIndex = 91;
            // 
            // debugPhintegMaxDateEdit
            // 
            this.debugPhintegMaxDateEdit.Location = new System.Drawing.Point(395, 41);
            this.debugPhintegMaxDateEdit.Name = "debugPhintegMaxDateEdit";
            this.debugPhintegMaxDateEdit.Size = new System.Drawing.Size(57, 20);
            this.debugPhintegMaxDateEdit.TabIndex = 90;
            // 
            // debugPhintegMinTimeEdit
            // 
            this.debugPhintegMinTimeEdit.Location = new System.Drawing.Point(458, 61);
            this.debugPhintegMinTimeEdit.Name = "debugPhintegMinTimeEdit";
            this.debugPhintegMinTimeEdit.Size = new System.Drawing.Size(57, 20);
            this.debugPhintegMinTimeEdit.TabIndex = 89;
            // 
            // debugPhintegMaxTimeEdit
            // 
            this.debugPhintegMaxTimeEdit.Location = new System.Drawing.Point(395, 61);
            this.debugPhintegMaxTimeEdit.Name = "debugPhintegMaxTimeEdit";
            this.debugPhintegMaxTimeEdit.Size = new System.Drawing.Size(57, 20);
            this.debugPhintegMaxTimeEdit.TabIndex = 88;
            // 
            // panel3
            // 
            this.panel3.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel3.BackColor = System.Drawing.Color.White;
            this.panel3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel3.Controls.Add(this.debugSyncParmsGraph);
            this.panel3.Location = new System.Drawing.Point(9, 221);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(643, 278);
            this.panel3.TabIndex = 87;
            // 
            // debugSyncParmsGraph
            // 
            this.debugSyncParmsGraph.Dock = System.Windows.Forms.DockStyle.Fill;
            this.debugSyncParmsGraph.Location = new System.Drawing.Point(0, 0);
            this.debugSyncParmsGraph.Name = "debugSyncParmsGraph";
            this.debugSyncParmsGraph.Size = new System.Drawing.Size(639, 274);
            this.debugSyncParmsGraph.TabIndex = 0;
            this.debugSyncParmsGraph.TabStop = false;
            this.debugSyncParmsGraph.Paint += new System.Windows.Forms.PaintEventHandler(this.debugSyncParmsGraph_Paint);
            // 
            // debugPhintegMinEdit
            // 
            this.debugPhintegMinEdit.Location = new System.Drawing.Point(458, 21);
            this.debugPhintegMinEdit.Name = "debugPhintegMinEdit";
            this.debugPhintegMinEdit.Size = new System.Drawing.Size(57, 20);
            this.debugPhintegMinEdit.TabIndex = 86;
            // 
            // debugPhintegMaxEdit
            // 
            this.debugPhintegMaxEdit.Location = new System.Drawing.Point(395, 21);
            this.debugPhintegMaxEdit.Name = "debugPhintegMaxEdit";
            this.debugPhintegMaxEdit.Size = new System.Drawing.Size(57, 20);
            this.debugPhintegMaxEdit.TabIndex = 85;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(392, 7);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(89, 13);
            this.label1.TabIndex = 84;
            this.label1.Text = "phinteg: max, min";
            // 
            // debugSyncParmsBut
            // 
            this.debugSyncParmsBut.Location = new System.Drawing.Point(286, 38);
            this.debugSyncParmsBut.Name = "debugSyncParmsBut";
            this.debugSyncParmsBut.Size = new System.Drawing.Size(103, 23);
            this.debugSyncParmsBut.TabIndex = 83;
            this.debugSyncParmsBut.Text = "Clear";
            this.debugSyncParmsBut.UseVisualStyleBackColor = true;
            this.debugSyncParmsBut.Click += new System.EventHandler(this.debugSyncParmsBut_Click);
            // 
            // debugSyncParmsCheck
            // 
            this.debugSyncParmsCheck.AutoSize = true;
            this.debugSyncParmsCheck.Location = new System.Drawing.Point(286, 18);
            this.debugSyncParmsCheck.Name = "debugSyncParmsCheck";
            this.debugSyncParmsCheck.Size = new System.Drawing.Size(103, 17);
            this.debugSyncParmsCheck.TabIndex = 82;
            this.debugSyncParmsCheck.Text = "Log Sync Parms";
            this.debugSyncParmsCheck.UseVisualStyleBackColor = true;
            // 
            // debugSyncParmsList
            // 
            this.debugSyncParmsList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.debugSyncParmsList.FormattingEnabled = true;
            this.debugSyncParmsList.Location = new System.Drawing.Point(286, 85);
            this.debugSyncParmsList.Name = "debugSyncParmsList";
            this.debugSyncParmsList.ScrollAlwaysVisible = true;
            this.debugSyncParmsList.Size = new System.Drawing.Size(366, 134);
            this.debugSyncParmsList.TabIndex = 81;
            // 
            // debugMissedSofBut
            // 
            this.debugMissedSofBut.Location = new System.Drawing.Point(248, 11);
            this.debugMissedSofBut.Name = "debugMissedSofBut";
            this.debugMissedSofBut.Size = new System.Drawing.Size(24, 23);
            this.debugMissedSofBut.TabIndex = 80;
            this.debugMissedSofBut.Text = "Clear";
            this.debugMissedSofBut.UseVisualStyleBackColor = true;
            this.debugMissedSofBut.Click += new System.EventHandler(this.debugMissedSofBut_Click);
            // 
            // debugMissedSofCheck
            // 
            this.debugMissedSofCheck.AutoSize = true;
            this.debugMissedSofCheck.Location = new System.Drawing.Point(143, 15);
            this.debugMissedSofCheck.Name = "debugMissedSofCheck";
            this.debugMissedSofCheck.Size = new System.Drawing.Size(109, 17);
            this.debugMissedSofCheck.TabIndex = 79;
            this.debugMissedSofCheck.Text = "Log Missed SOFs";
            this.debugMissedSofCheck.UseVisualStyleBackColor = true;
            // 
            // debugMissedSofList
            // 
            this.debugMissedSofList.FormattingEnabled = true;
            this.debugMissedSofList.Location = new System.Drawing.Point(143, 41);
            this.debugMissedSofList.Name = "debugMissedSofList";
            this.debugMissedSofList.Size = new System.Drawing.Size(129, 121);
            this.debugMissedSofList.TabIndex = 78;
            // 
            // loadFpgaBut
            // 
            this.loadFpgaBut.Location = new System.Drawing.Point(8, 175);
            this.loadFpgaBut.Name = "loadFpgaBut";
            this.loadFpgaBut.Size = new System.Drawing.Size(111, 23);
            this.loadFpgaBut.TabIndex = 77;
            this.loadFpgaBut.Text = "Load FPGA";
            this.loadFpgaBut.UseVisualStyleBackColor = true;
            this.loadFpgaBut.Click += new System.EventHandler(this.loadFpgaBut_Click);
            // 
            // FPGAWordReadBut
            // 
            this.FPGAWordReadBut.Location = new System.Drawing.Point(9, 130);
            this.FPGAWordReadBut.Name = "FPGAWordReadBut";
            this.FPGAWordReadBut.Size = new System.Drawing.Size(110, 20);
            this.FPGAWordReadBut.TabIndex = 76;
            this.FPGAWordReadBut.Text = "Read Word";
            this.FPGAWordReadBut.UseVisualStyleBackColor = true;
            this.FPGAWordReadBut.Click += new System.EventHandler(this.FPGAWordReadBut_Click);
            // 
            // FPGAWordAddrText
            // 
            this.FPGAWordAddrText.Location = new System.Drawing.Point(9, 104);
            this.FPGAWordAddrText.Name = "FPGAWordAddrText";
            this.FPGAWordAddrText.Size = new System.Drawing.Size(52, 20);
            this.FPGAWordAddrText.TabIndex = 75;
            this.FPGAWordAddrText.Text = "0x00";
            // 
            // FPGAWordWriteBut
            // 
            this.FPGAWordWriteBut.Location = new System.Drawing.Point(9, 152);
            this.FPGAWordWriteBut.Name = "FPGAWordWriteBut";
            this.FPGAWordWriteBut.Size = new System.Drawing.Size(110, 20);
            this.FPGAWordWriteBut.TabIndex = 74;
            this.FPGAWordWriteBut.Text = "Write Word";
            this.FPGAWordWriteBut.UseVisualStyleBackColor = true;
            this.FPGAWordWriteBut.Click += new System.EventHandler(this.FPGAWordWriteBut_Click);
            // 
            // FPGAWordDataText
            // 
            this.FPGAWordDataText.Location = new System.Drawing.Point(67, 104);
            this.FPGAWordDataText.Name = "FPGAWordDataText";
            this.FPGAWordDataText.Size = new System.Drawing.Size(52, 20);
            this.FPGAWordDataText.TabIndex = 73;
            this.FPGAWordDataText.Text = "0x00";
            // 
            // FPGAByteReadBut
            // 
            this.FPGAByteReadBut.Location = new System.Drawing.Point(9, 52);
            this.FPGAByteReadBut.Name = "FPGAByteReadBut";
            this.FPGAByteReadBut.Size = new System.Drawing.Size(110, 20);
            this.FPGAByteReadBut.TabIndex = 72;
            this.FPGAByteReadBut.Text = "Read Byte";
            this.FPGAByteReadBut.UseVisualStyleBackColor = true;
            this.FPGAByteReadBut.Click += new System.EventHandler(this.FPGAReadAddrBut_Click);
            // 
            // FPGByteAddrText
            // 
            this.FPGByteAddrText.Location = new System.Drawing.Point(9, 26);
            this.FPGByteAddrText.Name = "FPGByteAddrText";
            this.FPGByteAddrText.Size = new System.Drawing.Size(52, 20);
            this.FPGByteAddrText.TabIndex = 71;
            this.FPGByteAddrText.Text = "0x00";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(64, 10);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(59, 13);
            this.label4.TabIndex = 70;
            this.label4.Text = "Data  (hex)";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(6, 10);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(55, 13);
            this.label6.TabIndex = 69;
            this.label6.Text = "Addr (hex)";
            // 
            // FPGAByteWriteBut
            // 
            this.FPGAByteWriteBut.Location = new System.Drawing.Point(9, 74);
            this.FPGAByteWriteBut.Name = "FPGAByteWriteBut";
            this.FPGAByteWriteBut.Size = new System.Drawing.Size(110, 20);
            this.FPGAByteWriteBut.TabIndex = 68;
            this.FPGAByteWriteBut.Text = "Write Byte";
            this.FPGAByteWriteBut.UseVisualStyleBackColor = true;
            this.FPGAByteWriteBut.Click += new System.EventHandler(this.FPGAWriteAddrBut_Click);
            // 
            // FPGAByteDataText
            // 
            this.FPGAByteDataText.Location = new System.Drawing.Point(67, 26);
            this.FPGAByteDataText.Name = "FPGAByteDataText";
            this.FPGAByteDataText.Size = new System.Drawing.Size(52, 20);
            this.FPGAByteDataText.TabIndex = 67;
            this.FPGAByteDataText.Text = "0x00";
            // 
            // cmndLogBut
            // 
            this.cmndLogBut.Location = new System.Drawing.Point(143, 175);
            this.cmndLogBut.Name = "cmndLogBut";
            this.cmndLogBut.Size = new System.Drawing.Size(129, 23);
            this.cmndLogBut.TabIndex = 99;
            this.cmndLogBut.Text = "Start Command Log";
            this.cmndLogBut.UseVisualStyleBackColor = true;
            this.cmndLogBut.Click += new System.EventHandler(this.cmndLogBut_Click);
            // 
            // tabSyncDebug
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cmndLogBut);
            this.Controls.Add(this.debugPwmMinDateEdit);
            this.Controls.Add(this.debugPwmMaxDateEdit);
            this.Controls.Add(this.debugPwmMinTimeEdit);
            this.Controls.Add(this.debugPwmMaxTimeEdit);
            this.Controls.Add(this.debugPwmMinEdit);
            this.Controls.Add(this.debugPwmMaxEdit);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.debugPhintegMinDateEdit);
            this.Controls.Add(this.debugPhintegMaxDateEdit);
            this.Controls.Add(this.debugPhintegMinTimeEdit);
            this.Controls.Add(this.debugPhintegMaxTimeEdit);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.debugPhintegMinEdit);
            this.Controls.Add(this.debugPhintegMaxEdit);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.debugSyncParmsBut);
            this.Controls.Add(this.debugSyncParmsCheck);
            this.Controls.Add(this.debugSyncParmsList);
            this.Controls.Add(this.debugMissedSofBut);
            this.Controls.Add(this.debugMissedSofCheck);
            this.Controls.Add(this.debugMissedSofList);
            this.Controls.Add(this.loadFpgaBut);
            this.Controls.Add(this.FPGAWordReadBut);
            this.Controls.Add(this.FPGAWordAddrText);
            this.Controls.Add(this.FPGAWordWriteBut);
            this.Controls.Add(this.FPGAWordDataText);
            this.Controls.Add(this.FPGAByteReadBut);
            this.Controls.Add(this.FPGByteAddrText);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.FPGAByteWriteBut);
            this.Controls.Add(this.FPGAByteDataText);
            this.Name = "tabSyncDebug";
            this.Size = new System.Drawing.Size(658, 502);
            this.panel3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.debugSyncParmsGraph)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Control fields assigned in InitializeComponent; the sampling code also uses the Tags of
        /// several of these boxes as storage for its current extremes.
        /// </summary>
        private System.Windows.Forms.TextBox debugPwmMinDateEdit;
        private System.Windows.Forms.TextBox debugPwmMaxDateEdit;
        private System.Windows.Forms.TextBox debugPwmMinTimeEdit;
        private System.Windows.Forms.TextBox debugPwmMaxTimeEdit;
        private System.Windows.Forms.TextBox debugPwmMinEdit;
        private System.Windows.Forms.TextBox debugPwmMaxEdit;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox debugPhintegMinDateEdit;
        private System.Windows.Forms.TextBox debugPhintegMaxDateEdit;
        private System.Windows.Forms.TextBox debugPhintegMinTimeEdit;
        private System.Windows.Forms.TextBox debugPhintegMaxTimeEdit;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.PictureBox debugSyncParmsGraph;
        private System.Windows.Forms.TextBox debugPhintegMinEdit;
        private System.Windows.Forms.TextBox debugPhintegMaxEdit;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button debugSyncParmsBut;
        private System.Windows.Forms.CheckBox debugSyncParmsCheck;
        private System.Windows.Forms.ListBox debugSyncParmsList;
        private System.Windows.Forms.Button debugMissedSofBut;
        private System.Windows.Forms.CheckBox debugMissedSofCheck;
        private System.Windows.Forms.ListBox debugMissedSofList;
        private System.Windows.Forms.Button loadFpgaBut;
        private System.Windows.Forms.Button FPGAWordReadBut;
        private System.Windows.Forms.TextBox FPGAWordAddrText;
        private System.Windows.Forms.Button FPGAWordWriteBut;
        private System.Windows.Forms.TextBox FPGAWordDataText;
        private System.Windows.Forms.Button FPGAByteReadBut;
        private System.Windows.Forms.TextBox FPGByteAddrText;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Button FPGAByteWriteBut;
        private System.Windows.Forms.TextBox FPGAByteDataText;
        private System.Windows.Forms.Button cmndLogBut;
    }
}
