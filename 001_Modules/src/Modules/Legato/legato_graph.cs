/*
 * Draws a timing diagram of digital input channels from acquired data blocks inside a Windows
 * Forms user control, plus a table of function readings. SetUp must run first: it builds the
 * channel list, the trigger-channel choices, the lane geometry and the time-base marks, and
 * PrepareToRun later refreshes names and enabled flags by ioNum. DispData stores the newest block
 * and invalidates the picture box, whose Paint handler calls DrawGraph only when the block
 * reference or the settings changed, then copies the cached graphBitmap to the screen. DrawGraph
 * rebuilds the grid in backBitmap through ReGenBackBit when the size or time base changes. It then
 * picks a trigger time and draws each enabled channel so that time sits a quarter of the way
 * across the plot. TimerTick mirrors the block's function list into the list view.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static Com.Ixtabex.MessageForm;
using static Modules.Legato.module_legato;
using SyncGraph;
using System.Drawing;

namespace Modules.Legato
{
    public class legato_graph : UserControl
    {
        private System.ComponentModel.IContainer components = null;
        private Panel graphPanel_1;
        private PictureBox graphBox;
        private GroupBox groupBox1;
        private RotarySwitch rotSwTimeBase;
        private GroupBox TriggerGroup;
        private Label trigTypeLabel3;
        private Label trigTypeLabel2;
        private Label trigTypeLabel1;
        private ComboBox trigChanCombo;
        private TrackBar trigTypeTrack;
        private ListView funcListView;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private Label trigLabel;
        private Label label1;

        private MessageDelegate messDelegate;

        /// <summary>
        /// Stays true until InitializeComponent returns, so the Resize event raised while the
        /// designer code sizes the control does not try to draw.
        /// </summary>
        bool busyInitialising = true;
        /// <summary>
        /// Forces the background grid to be rebuilt on the next DrawGraph; the time-base switch
        /// sets it, and it is cleared once ReGenBackBit has run.
        /// </summary>
        bool graphSettingsChanged = true;
        /// <summary>
        /// Time of the last full draw, used by DrawGraph to skip redraws that arrive within 100 ms
        /// when nothing relevant changed.
        /// </summary>
        DateTime lastTimeDraw = DateTime.Now;

        private Color clearColor = Color.White;
        /// <summary>
        /// Left edge of the plot area in pixels; ReGenBackBit recomputes the right, top and bottom
        /// edges below from the picture box size.
        /// </summary>
        private int lftBord = 20;

        private int rhtBord;
        private int topBord;
        private int botBord;

        /// <summary>
        /// Lane geometry: the shaded band of lane i starts at yChanTop + yChanSpace * i +
        /// yChanOffset and is yChanHeight tall, so with SetUp's values lane 0 spans y 25 to 55 and
        /// lane 1 spans 65 to 95.
        /// </summary>
        private int yChanTop;
        private int yChanSpace;
        private int yChanOffset;
        private int yChanHeight;

        /// <summary>
        /// Horizontal scale in pixels per nanosecond and nanoseconds per grid division; their
        /// product is the division width, e.g. 0.2 * 100 = 20 pixels.
        /// </summary>
        double pixels_Ns = 5;
        int nS_Div = 5;

        /// <summary>
        /// A grid line gets a time label once every lines_Text * text_Time divisions, which is
        /// every fourth line with these values.
        /// </summary>
        readonly int lines_Text = 2;
        int text_Time = 2;

        System.Drawing.Font f = new System.Drawing.Font("Arial", 8);
        SolidBrush fB = new SolidBrush(Color.Black);
        StringFormat fF = new StringFormat();

        /// <summary>
        /// acqData is the newest block from DispData and oldAcquisitionData is the block last
        /// drawn; the two are compared by reference to decide whether Paint must redraw.
        /// </summary>
        LegatoDataBlock_1_1 acqData;
        LegatoDataBlock_1_1 oldAcquisitionData;

        /// <summary>
        /// Plot size at the last draw; a change forces the background to be rebuilt.
        /// </summary>
        float oldgWidth;
        float oldgHeight;

        /// <summary>
        /// backBitmap holds the grid and lanes; graphBitmap is the finished frame, made by copying
        /// backBitmap and drawing traces over it, and it is what Paint shows.
        /// </summary>
        Bitmap backBitmap;
        Bitmap graphBitmap;

        /// <summary>
        /// One entry per I/O in display order; the index here chooses the lane, while ioNum links
        /// the entry to the matching channel in each data block.
        /// </summary>
        InputChannelStruct[] inputsList;

        /// Constructor for User Control
        public legato_graph()
        {
            // Designer code runs while busyInitialising is still true, so the Resize it triggers
            // returns at once.
            InitializeComponent();

            busyInitialising = false;
        }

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
        /// Designer-built layout. The vertical trigger track runs from -1 to 1 under the labels
        /// High, Auto and Low from top to bottom, so 1 selects a high-level trigger, 0 auto and -1
        /// a low-level trigger; DrawGraph reads trigTypeTrack.Value directly.
        /// </summary>
        private void InitializeComponent()
        {
            this.graphPanel_1 = new Panel();
            this.graphBox = new PictureBox();
            this.groupBox1 = new GroupBox();
            this.rotSwTimeBase = new RotarySwitch();
            this.TriggerGroup = new GroupBox();
            this.trigLabel = new Label();
            this.label1 = new Label();
            this.trigTypeLabel3 = new Label();
            this.trigTypeLabel2 = new Label();
            this.trigTypeLabel1 = new Label();
            this.trigChanCombo = new ComboBox();
            this.trigTypeTrack = new TrackBar();
            this.funcListView = new ListView();
            this.columnHeader3 = new ColumnHeader();
            this.columnHeader1 = new ColumnHeader();
            this.columnHeader2 = new ColumnHeader();
            this.graphPanel_1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.graphBox)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.TriggerGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trigTypeTrack)).BeginInit();
            this.SuspendLayout();
            // 
            // graphPanel_1
            // 
            this.graphPanel_1.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.graphPanel_1.Controls.Add(this.graphBox);
            this.graphPanel_1.Location = new Point(201, 3);
            this.graphPanel_1.Name = "graphPanel_1";
            this.graphPanel_1.Size = new Size(408, 280);
            this.graphPanel_1.TabIndex = 7;
            // 
            // graphBox
            // 
            this.graphBox.BackColor = SystemColors.Window;
            this.graphBox.Dock = DockStyle.Fill;
            this.graphBox.Location = new Point(0, 0);
            this.graphBox.Name = "graphBox";
            this.graphBox.Size = new Size(408, 280);
            this.graphBox.TabIndex = 5;
            this.graphBox.TabStop = false;
            this.graphBox.Paint += new PaintEventHandler(this.graphBox_Paint);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.rotSwTimeBase);
            this.groupBox1.Location = new Point(3, 101);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(192, 92);
            this.groupBox1.TabIndex = 10;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Time Base";
            // 
            // rotSwTimeBase
            // 
            this.rotSwTimeBase.BackColor = SystemColors.Control;
            this.rotSwTimeBase.BorderBot = false;
            this.rotSwTimeBase.BorderLeft = false;
            this.rotSwTimeBase.BorderRight = false;
            this.rotSwTimeBase.BorderTop = false;
            this.rotSwTimeBase.Location = new Point(2, 12);
            this.rotSwTimeBase.Name = "rotSwTimeBase";
            this.rotSwTimeBase.Size = new Size(131, 76);
            this.rotSwTimeBase.TabIndex = 11;
            this.rotSwTimeBase.Changed += new RotarySwitch.SwChangedEventHandler(this.rotSwTimeBase_Changed);
            // 
            // TriggerGroup
            // 
            this.TriggerGroup.Controls.Add(this.trigLabel);
            this.TriggerGroup.Controls.Add(this.label1);
            this.TriggerGroup.Controls.Add(this.trigTypeLabel3);
            this.TriggerGroup.Controls.Add(this.trigTypeLabel2);
            this.TriggerGroup.Controls.Add(this.trigTypeLabel1);
            this.TriggerGroup.Controls.Add(this.trigChanCombo);
            this.TriggerGroup.Controls.Add(this.trigTypeTrack);
            this.TriggerGroup.Location = new Point(3, 3);
            this.TriggerGroup.Name = "TriggerGroup";
            this.TriggerGroup.Size = new Size(192, 92);
            this.TriggerGroup.TabIndex = 11;
            this.TriggerGroup.TabStop = false;
            this.TriggerGroup.Text = "Trigger";
            // 
            // trigLabel
            // 
            this.trigLabel.BorderStyle = BorderStyle.FixedSingle;
            this.trigLabel.Location = new Point(114, 56);
            this.trigLabel.Name = "trigLabel";
            this.trigLabel.Size = new Size(63, 16);
            this.trigLabel.TabIndex = 6;
            this.trigLabel.Text = "Ready";
            this.trigLabel.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(125, 43);
            this.label1.Name = "label1";
            this.label1.Size = new Size(37, 13);
            this.label1.TabIndex = 6;
            this.label1.Text = "Status";
            // 
            // trigTypeLabel3
            // 
            this.trigTypeLabel3.AutoSize = true;
            this.trigTypeLabel3.Location = new Point(6, 68);
            this.trigTypeLabel3.Name = "trigTypeLabel3";
            this.trigTypeLabel3.Size = new Size(27, 13);
            this.trigTypeLabel3.TabIndex = 14;
            this.trigTypeLabel3.Text = "Low";
            // 
            // trigTypeLabel2
            // 
            this.trigTypeLabel2.AutoSize = true;
            this.trigTypeLabel2.Location = new Point(6, 56);
            this.trigTypeLabel2.Name = "trigTypeLabel2";
            this.trigTypeLabel2.Size = new Size(29, 13);
            this.trigTypeLabel2.TabIndex = 13;
            this.trigTypeLabel2.Text = "Auto";
            // 
            // trigTypeLabel1
            // 
            this.trigTypeLabel1.AutoSize = true;
            this.trigTypeLabel1.Location = new Point(6, 44);
            this.trigTypeLabel1.Name = "trigTypeLabel1";
            this.trigTypeLabel1.Size = new Size(29, 13);
            this.trigTypeLabel1.TabIndex = 12;
            this.trigTypeLabel1.Text = "High";
            // 
            // trigChanCombo
            // 
            this.trigChanCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.trigChanCombo.Location = new Point(11, 19);
            this.trigChanCombo.Name = "trigChanCombo";
            this.trigChanCombo.Size = new Size(175, 21);
            this.trigChanCombo.TabIndex = 5;
            // 
            // trigTypeTrack
            // 
            this.trigTypeTrack.LargeChange = 1;
            this.trigTypeTrack.Location = new Point(42, 37);
            this.trigTypeTrack.Margin = new Padding(0);
            this.trigTypeTrack.Maximum = 1;
            this.trigTypeTrack.Minimum = -1;
            this.trigTypeTrack.Name = "trigTypeTrack";
            this.trigTypeTrack.Orientation = Orientation.Vertical;
            this.trigTypeTrack.Size = new Size(42, 51);
            this.trigTypeTrack.TabIndex = 11;
            this.trigTypeTrack.TickStyle = TickStyle.Both;
            // 
            // funcListView
            // 
            this.funcListView.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.funcListView.Columns.AddRange(new ColumnHeader[] {
            this.columnHeader3,
            this.columnHeader1,
            this.columnHeader2});
            this.funcListView.Font = new System.Drawing.Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.funcListView.GridLines = true;
            this.funcListView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this.funcListView.Location = new Point(3, 289);
            this.funcListView.Name = "funcListView";
            this.funcListView.Size = new Size(606, 140);
            this.funcListView.TabIndex = 12;
            this.funcListView.UseCompatibleStateImageBehavior = false;
            this.funcListView.View = View.Details;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Function";
            this.columnHeader3.Width = 113;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Property";
            this.columnHeader1.Width = 113;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Value";
            this.columnHeader2.Width = 211;
            // 
            // legato_graph
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.funcListView);
            this.Controls.Add(this.TriggerGroup);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.graphPanel_1);
            this.Name = "legato_graph";
            this.Size = new Size(612, 432);
            this.Resize += new EventHandler(this.legato_graph_Resize);
            this.graphPanel_1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.graphBox)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.TriggerGroup.ResumeLayout(false);
            this.TriggerGroup.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trigTypeTrack)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        /// Add I/O at correct time.
        public void PrepareToRun(IO_interface[] theInputs)
        {
            // Reads inputsList.Length, so SetUp must already have built the list. The list and
            // combo are rebuilt only when the count of I/Os differs; otherwise the existing
            // entries and the combo selection are kept.
            if (theInputs.Length != inputsList.Length)
            {
                inputsList = new InputChannelStruct[theInputs.Length];
                trigChanCombo.Items.Clear();

                for (int i = 0; i < inputsList.Length; i++)
                {
                    inputsList[i].name = theInputs[i].IoName();
                    // An I/O counts as a drawable input only when it is not an output; disabled
                    // entries keep their lane but get no trace.
                    inputsList[i].enabled = !theInputs[i].IsOutput();
                    inputsList[i].ioNum = theInputs[i].IoIndex();
                    trigChanCombo.Items.Add(inputsList[i]);
                }

                // Selects the first item only when one exists, because setting SelectedIndex to 0
                // on an empty combo throws.
                if (trigChanCombo.Items.Count > 0)
                    trigChanCombo.SelectedIndex = 0;
            }

            // Matches each stored entry to the incoming I/O with the same ioNum, so names and
            // enabled flags follow the I/O even if the array order changed. An entry whose ioNum
            // is no longer present keeps its old values, and if several I/Os share an ioNum the
            // last match wins.
            for (int i = 0; i < inputsList.Length; i++)
            {
                int theIndx = -1;

                for (int j = 0; j < theInputs.Length; j++)
                {
                    if (inputsList[i].ioNum == theInputs[j].IoIndex())
                        theIndx = j;
                }

                if (theIndx >= 0)
                {
                    inputsList[i].name = theInputs[theIndx].IoName();
                    inputsList[i].enabled = !theInputs[theIndx].IsOutput();
                }
            }
        }
        /// Prepare for display using preset data.
        public void SetUp(IO_interface[] theInputs, MessageDelegate newMmessDelegate)
        {
            // Unlike PrepareToRun, always rebuilds the list and the trigger combo from scratch.
            messDelegate = newMmessDelegate;

            inputsList = new InputChannelStruct[theInputs.Length];
            trigChanCombo.Items.Clear();

            for (int i = 0; i < inputsList.Length; i++)
            {
                inputsList[i].name = theInputs[i].IoName();
                inputsList[i].enabled = !theInputs[i].IsOutput();
                inputsList[i].ioNum = theInputs[i].IoIndex();
                trigChanCombo.Items.Add(inputsList[i]);
            }

            if (trigChanCombo.Items.Count > 0)
                trigChanCombo.SelectedIndex = 0;

            // Fixed lane geometry in pixels: lanes sit 40 apart, and each shaded band is inset 5
            // from the lane top and is 30 high.
            yChanTop = 20;
            yChanSpace = 40;
            yChanOffset = 5;
            yChanHeight = 30;

            rotSwTimeBase.ClearMarks();

            // Each mark's value is a nanoseconds-per-division setting that rotSwTimeBase_Changed
            // maps to a pixel scale.
            rotSwTimeBase.AddMark("50 nS", 50);
            rotSwTimeBase.AddMark("0.1 uS", 100);
            rotSwTimeBase.AddMark("0.5 uS", 500);
            rotSwTimeBase.AddMark("1 uS", 1000);
            rotSwTimeBase.AddMark("5 uS", 5000);
            rotSwTimeBase.AddMark("10 uS", 10000);
            rotSwTimeBase.AddMark("50 uS", 50000);
            
            rotSwTimeBase.SetSel(1);
            rotSwTimeBase.BuildImage();
            // Applies the selected mark at once, so nS_Div and pixels_Ns match the switch and the
            // grid is rebuilt on the next paint.
            rotSwTimeBase_Changed(null,null);
        }
        /// Update the table of function settings.
        public void TimerTick()
        {
            // Nothing is updated while the control is hidden or before the first block arrives, so
            // the table keeps its last rows.
            if (Visible && acqData != null)
            {
                // funcIndex is one-based: row funcIndex - 1 holds function i, and after the loop
                // funcIndex - 1 equals the function count.
                int funcIndex = 1;
                for (int i = 0; i < acqData.functions.Count; i++)
                {
                    if (funcIndex > funcListView.Items.Count)
                    {
                        // A new ListViewItem already has one subitem, so adding three more gives
                        // indexes 0 to 3, which covers the Function, Property and Value columns
                        // used below.
                        funcListView.Items.Add(new ListViewItem());
                        funcListView.Items[funcListView.Items.Count - 1].SubItems.Add("");
                        funcListView.Items[funcListView.Items.Count - 1].SubItems.Add("");
                        funcListView.Items[funcListView.Items.Count - 1].SubItems.Add("");
                    }

                    // Text is assigned only when it differs, so rows whose values are unchanged
                    // are left alone on each tick.
                    if (funcListView.Items[funcIndex - 1].SubItems[0].Text != acqData.functions[i].userName) 
                        funcListView.Items[funcIndex - 1].SubItems[0].Text = acqData.functions[i].userName;

                    if (funcListView.Items[funcIndex - 1].SubItems[1].Text != acqData.functions[i].caption)
                        funcListView.Items[funcIndex - 1].SubItems[1].Text = acqData.functions[i].caption;

                    if (funcListView.Items[funcIndex - 1].SubItems[2].Text != acqData.functions[i].dispString + " " + acqData.functions[i].dispUnits)
                        funcListView.Items[funcIndex - 1].SubItems[2].Text = acqData.functions[i].dispString + " " + acqData.functions[i].dispUnits;

                    funcIndex++;
                }

                // Removes surplus rows from the end; for example, 5 rows and 3 functions leaves 3
                // rows.
                while (funcListView.Items.Count > funcIndex - 1)
                    funcListView.Items.RemoveAt(funcListView.Items.Count-1);
            }
        }
        /// Pass acquired data to Graph User Control
        public void DispData(object theData)
        {
            // Null, or any other type, leaves the current block in place.
            if (theData == null)
                return;

            if (!(theData is LegatoDataBlock_1_1))
                return;

            acqData = (LegatoDataBlock_1_1)theData;

            // While hidden, the block is only stored; it is drawn the next time the picture box
            // paints.
            if (Visible)
                graphBox.Invalidate();
        }

        private void graphBox_Paint(object sender, PaintEventArgs e)
        {
            // Compares references, so a new block object triggers a redraw but the same object
            // reused does not.
            if (oldAcquisitionData != acqData || graphSettingsChanged)
                DrawGraph();

            // graphBitmap is kept between paints, so a repaint with nothing changed just copies
            // the last frame.
            e.Graphics.DrawImageUnscaled(graphBitmap, 0, 0);
        }

        private void rotSwTimeBase_Changed(object sender, EventArgs e)
        {
            // Maps the switch value in nanoseconds per division to a pixel scale, and a value
            // matching no branch leaves both settings as they were. For example, 100 gives 0.2
            // pixels per ns, so 20 pixels a division; 1000 gives 0.04, so 40 pixels; and 50000
            // gives 0.002, so 100 pixels.
            if (rotSwTimeBase.SwValue() == 5)       // 5nS
            {
                nS_Div = 5;
                pixels_Ns = 10;
            }
            else if (rotSwTimeBase.SwValue() == 10)       // 10nS
            {
                nS_Div = 10;
                pixels_Ns = 5;
            }
            else if (rotSwTimeBase.SwValue() == 50)  // 50 nS
            {
                nS_Div = 50;
                pixels_Ns = 1;
            }
            else if (rotSwTimeBase.SwValue() == 100)  // 100 nS
            {
                nS_Div = 100;
                pixels_Ns = 0.2;
            }
            else if (rotSwTimeBase.SwValue() == 500)
            {
                nS_Div = 500;
                pixels_Ns = 0.08;
            }
            else if (rotSwTimeBase.SwValue() == 1000)
            {
                nS_Div = 1000;
                pixels_Ns = 0.04;
            }
            else if (rotSwTimeBase.SwValue() == 5000)
            {
                nS_Div = 5000;
                pixels_Ns = 0.008;
            }
            else if (rotSwTimeBase.SwValue() == 10000)
            {
                nS_Div = 10000;
                pixels_Ns = 0.004;
            }
            else if (rotSwTimeBase.SwValue() == 50000)
            {
                nS_Div = 50000;
                pixels_Ns = 0.002;
            }

            graphSettingsChanged = true;
            graphSettingsChanged = true;

            // The invalidation makes Paint run DrawGraph, which sees graphSettingsChanged and
            // rebuilds the grid.
            graphBox.Invalidate();
        }

        private void ReGenBackBit(int theX, int theY, Graphics theGraphic)
        {
            // A zero or negative size, or a missing Graphics, leaves no background bitmap.
            if (theX <= 0 || theY <= 0 || theGraphic == null)
            {
                backBitmap = null;
                return;
            }

            
            // Creating the bitmap from the screen Graphics gives it that surface's resolution.
            backBitmap = new Bitmap(theX, theY, theGraphic);
            Graphics g = Graphics.FromImage(backBitmap);
            g.Clear(clearColor);

            // The borders leave 10 pixels at the right and top and 30 at the bottom for the time
            // labels; a 408 by 280 box gives rhtBord 398 and botBord 250.
            rhtBord = graphBox.Width - 10;
            topBord = 10;
            botBord = graphBox.Height - 30;

            Pen p = new Pen(Color.LightGray);
            float nsY = lftBord;      // ns starting point

            ulong iTime = 0;

            fF.Alignment = StringAlignment.Center;

            // Without a channel list the bitmap is only cleared, with no lanes or grid.
            if (inputsList == null)
            {
                g.Dispose();
                return;
            }

            // Draws one light band per list entry, enabled or not, so lane positions match the
            // list indexes.
            for (int i = 0; i < inputsList.Length; i++)
                g.FillRectangle(new SolidBrush(Color.WhiteSmoke), new Rectangle(lftBord, yChanTop + yChanSpace * i + yChanOffset, rhtBord - lftBord, yChanHeight));

            // count lines
            int lineCount = lines_Text;
            // Both counters start at their limits so that the first line, at time 0, is labelled.
            int textCount = text_Time;

            // draw mesh
            do
            {
                g.DrawLine(p, nsY, topBord, nsY, botBord);  // vert

                if (lineCount >= lines_Text)
                {
                    lineCount = 0;

                    if (textCount >= text_Time)
                    {
                        string theString;

                        // Picks units by size: below 1000 in nS, up to 99,999 in uS with one
                        // decimal, and up to 999,999 in mS, so 400000 becomes 0.4 mS; anything
                        // larger shows ???.
                        if (iTime < 1000)
                            theString = iTime.ToString("#0") + " nS";
                        else if (iTime >= 1000 && iTime < 100000)
                            theString = (iTime / 1000.0).ToString("#0.0") + " uS";
                        else if (iTime >= 100000 && iTime < 1000000)
                            theString = (iTime / 1000000.0).ToString("#0.0") + " mS";
                        else
                            theString = "???";

                        // The label text starts half a division to the left of its line.
                        g.DrawString(theString, f, fB, (float)(nsY - pixels_Ns * (nS_Div) / 2), botBord);
                        textCount = 0;
                    }

                    textCount++;
                }

                lineCount++;
                iTime += (uint)nS_Div;

                // The loop ends at the first line that would fall on or past rhtBord; the right
                // edge is drawn separately below.
                nsY += (float)(pixels_Ns * (nS_Div));
            } while (nsY < rhtBord);

            // The top, bottom and right edges close the frame; the first grid line serves as the
            // left edge.
            g.DrawLine(p, lftBord, topBord, rhtBord, topBord);     // horiz
            g.DrawLine(p, lftBord, botBord, rhtBord, botBord);
            g.DrawLine(p, rhtBord, botBord, rhtBord, topBord);
            g.Dispose();
        }

        private void DrawGraph()
        {
            float gWidth = graphBox.Width;
            float gHeight = graphBox.Height;

            // Skips drawing while the box is hidden or has no area.
            if (!graphBox.Visible || gWidth <= 0 || gHeight <= 0)
                return;

            bool redrawBack = ((oldgWidth != gWidth) || (oldgHeight != gHeight) || graphSettingsChanged);
            DateTime TT = DateTime.Now;

            TimeSpan timeSinceDraw = TT - lastTimeDraw;

            // Within 100 ms of the last draw, the call returns early unless the block or the
            // background has changed. A zero or negative gap, such as when the clock moves back,
            // skips this throttle.
            if (timeSinceDraw > new TimeSpan(0) && timeSinceDraw < new TimeSpan(0, 0, 0, 0, 100))
            {
                oldgWidth = gWidth;
                oldgHeight = gHeight;

                if (oldAcquisitionData == acqData && !redrawBack)
                    return;
            } 
            lastTimeDraw = TT;

            // Also forces a rebuild on the first draw, when neither bitmap exists yet.
            redrawBack = (redrawBack || ((graphBitmap == null) || (backBitmap == null)));
            if (redrawBack)
            {
                // Both bitmaps are recreated at the current size, and the old ones are released
                // first.
                Graphics gr = graphBox.CreateGraphics();
                if (backBitmap != null)
                    backBitmap.Dispose();
                ReGenBackBit((int)gWidth, (int)gHeight, gr);

                graphSettingsChanged = false;

                if (graphBitmap != null)
                    graphBitmap.Dispose();
                graphBitmap = new Bitmap((int)gWidth, (int)gHeight, gr);
                gr.Dispose();
            }

            // Each frame starts as a copy of the background and then gets the traces drawn on top.
            Graphics g = Graphics.FromImage(graphBitmap);

            g.DrawImage(backBitmap, 0, 0);

            // With no block yet, only the background is shown.
            if (acqData == null)
            {
                g.Dispose();
                graphBox.Invalidate();
                return;
            }

            ulong tOut = 0;

            int theIndex;
            bool setVal;
            int trigChanNum;

            // The trigger point sits a quarter of the way across the plot. With rhtBord 398,
            // middleX = 378 / 4 + 20 = 114, and at 0.2 pixels per ns timeOfOffset = 94 / 0.2 = 470
            // ns of data to its left.
            int middleX = ((rhtBord - lftBord) / 4) + lftBord;
            ulong timeOfOffset = (ulong)Math.Round((middleX - lftBord) / pixels_Ns);

            Pen thePen = new Pen(Color.Red);
            thePen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
            
            g.DrawLine(thePen, middleX, botBord, middleX, topBord);

            bool modeTriggered = false;

            // The trigger channel is found in the block by ioNum; if the combo item has no match,
            // trigChanNum stays -1 and no trigger search happens.
            if (trigChanCombo.SelectedItem != null)
            {
                InputChannelStruct selItem = (InputChannelStruct)trigChanCombo.SelectedItem;

                trigChanNum = -1;
                for (int i = 0; i < acqData.inputs.Length; i++)
                {
                    if (selItem.ioNum == acqData.inputs[i].ioNum)
                        trigChanNum = i;
                }

                if (trigChanNum >= 0)
                {
                    if (trigTypeTrack.Value == -1 || trigTypeTrack.Value == 1)
                    {
                        if (trigTypeTrack.Value == -1)
                            setVal = false;
                        else if (trigTypeTrack.Value == 1)
                            setVal = true;
                        else
                            setVal = false;

                        // Takes the first sample at the chosen level that is at least the fourth
                        // sample and lies more than timeOfOffset after the channel's first sample,
                        // so at least timeOfOffset of data precedes the trigger line.
                        for (int j = 0; j < acqData.inputs[trigChanNum].inputData.Length; j++)
                        {
                            if (acqData.inputs[trigChanNum].inputData[j].state == setVal)
                            {
                                ulong traceVal = acqData.inputs[trigChanNum].inputData[j].nsTime - acqData.inputs[trigChanNum].inputData[0].nsTime;
                                if (traceVal > timeOfOffset && j > 2)
                                {
                                    tOut = acqData.inputs[trigChanNum].inputData[j].nsTime;
                                    modeTriggered = true;
                                    break;
                                }
                            }
                        }
                    }
                    else if (trigTypeTrack.Value == 0)
                    {
                        // Auto takes the first such sample past the offset, whatever its level.
                        for (int j = 0; j < acqData.inputs[trigChanNum].inputData.Length; j++)
                        {
                            ulong traceVal = acqData.inputs[trigChanNum].inputData[j].nsTime - acqData.inputs[trigChanNum].inputData[0].nsTime;
                            if (traceVal > timeOfOffset && j > 2)
                            {
                                tOut = acqData.inputs[trigChanNum].inputData[j].nsTime;
                                modeTriggered = true;
                                break;
                            }
                        }
                    }
                }
            }

            // do not trigger if function yielded nothing.
            if (tOut == 0)
            {
                // A tOut of zero means no trigger was found; the first enabled channel with a
                // qualifying sample then sets tOut, but the status is not shown as triggered.
                for (int i = 0; i < inputsList.Length; i++)
                {
                    if (inputsList[i].enabled)
                    {
                        for (int v = 0; v < acqData.inputs.Length; v++)
                        {
                            if (inputsList[i].ioNum == acqData.inputs[v].ioNum)
                            {
                                for (int j = 0; j < acqData.inputs[v].inputData.Length; j++)
                                {
                                    ulong traceVal = acqData.inputs[v].inputData[j].nsTime - acqData.inputs[v].inputData[0].nsTime;
                                    if (traceVal > timeOfOffset && j > 2)
                                    {
                                        tOut = acqData.inputs[v].inputData[j].nsTime;
                                        break;
                                    }
                                }
                            }
                            if (tOut != 0)
                                break;
                        }
                    }
                }
            }

            // If nothing is found still, tOut becomes the largest previousNsTime plus timeOfOffset
            // among enabled channels, which places that channel's previous point at or near the
            // left border.
            if (tOut == 0)
            {
                for (int i = 0; i < inputsList.Length; i++)
                {
                    if (inputsList[i].enabled)
                    {
                        for (int v = 0; v < acqData.inputs.Length; v++)
                        {
                            if (inputsList[i].ioNum == acqData.inputs[v].ioNum && (acqData.inputs[v].previousNsTime + timeOfOffset) > tOut)
                                tOut = acqData.inputs[v].previousNsTime + timeOfOffset;
                        }
                    }
                }
            }

            // The status label changes only on a transition, detected by its current back colour.
            if (modeTriggered && trigLabel.BackColor == System.Drawing.SystemColors.Control)
            {
                trigLabel.BackColor = System.Drawing.Color.GreenYellow;
                trigLabel.Text = "Triggered";

            }
            else if (!modeTriggered && trigLabel.BackColor == System.Drawing.Color.GreenYellow)
            {
                trigLabel.BackColor = System.Drawing.SystemColors.Control;
                trigLabel.Text = "Ready";
            }

            // Gives the time at the plot's left edge relative to startNs. For example, 125.5
            // seconds gives hrs 0, mins 2 and secs 5.5, shown as 02:05.500000000.
            double timeOutSeconds = (tOut - timeOfOffset) / 1000000000.0;
            timeOutSeconds -= (acqData.startNs / 1000000000.0);

            int hrs = (int)Math.Floor(timeOutSeconds / (60 * 60));
            int mins = (int)Math.Floor(timeOutSeconds / 60) - (hrs * 60);
            double secs = timeOutSeconds;
            secs = secs - (mins * 60) - (hrs * 60 * 60);

            string theTime;
            if (hrs <= 0 && mins <= 0)
                theTime = secs.ToString("00.000000000");
            else if (hrs <= 0)
                theTime = mins.ToString("00") + ":" + secs.ToString("00.000000000");
            else
                theTime = hrs.ToString() + ":" + mins.ToString("00") + ":" + secs.ToString("00.000000000");

            theTime = "Time since start " + theTime + " secs. ";

            g.DrawString(theTime, f, fB, 2, graphBox.Height - f.Height - 2);

            // Clipping keeps traces that run past the borders inside the plot.
            g.Clip = new Region(new RectangleF(lftBord, topBord, rhtBord - lftBord, botBord - topBord));

            int lastX = lftBord;
            int lastY = 0;

            List<Point> theArr = new List<Point>();

            for (int i = 0; i < inputsList.Length; i++)
            {
                if (inputsList[i].enabled)
                {
                    theIndex = -1;
                    for (int j = 0; j < acqData.inputs.Length; j++)
                    {
                        if (inputsList[i].ioNum == acqData.inputs[j].ioNum)
                            theIndex = j;
                    }

                    if (theIndex >= 0)
                    {
                        thePen = new Pen(Color.Blue);

                        lastX = lftBord;
                        // yOff is the trace baseline, with low drawn at yOff and high at yOff -
                        // 20; lane 0 gives y 50 for low and 30 for high, 5 pixels inside its band.
                        int yOff = yChanTop + yChanSpace * i + yChanHeight;

                        theArr.Clear();

                        if (acqData.inputs[theIndex].previousState)
                            lastY = yChanHeight - yChanOffset * 2;
                        else
                            lastY = 0;

                        // Starts the trace at the channel's previous state and time, so the level
                        // before the first sample is shown.
                        lastX = (int)(((double)acqData.inputs[theIndex].previousNsTime - tOut) * pixels_Ns + middleX);
                        theArr.Add(new Point(lastX, yOff - lastY));

                        for (int j = 0; j < acqData.inputs[theIndex].inputData.Length; j++)
                        {
                            int val;
                            if (acqData.inputs[theIndex].inputData[j].state)
                                val = yChanHeight - yChanOffset * 2;
                            else if (!acqData.inputs[theIndex].inputData[j].state)
                                val = 0;
                            else
                                val = lastY;

                            // A sample's x is (nsTime - tOut) * pixels_Ns + middleX, so a sample
                            // 100 ns after tOut at 0.2 pixels per ns lands 20 pixels right of the
                            // trigger line.
                            int tOff = (int)(((double)acqData.inputs[theIndex].inputData[j].nsTime - tOut) * pixels_Ns + middleX);

                            // The loop stops at the first sample past the right border, and later
                            // samples are not examined.
                            if (tOff > rhtBord)
                                break;


                            // Two points per sample draw a vertical edge at the sample time, first
                            // at the old level and then at the new one.
                            theArr.Add(new Point(tOff, yOff - lastY));
                            theArr.Add(new Point(tOff, yOff - val));

                            lastX = tOff;
                            lastY = val;
                        }

                        // Extends the final level to the right border.
                        theArr.Add(new Point(rhtBord, yOff - lastY));

                        Point[] tr1 = new Point[theArr.Count];
                        for (int j = 0; j < tr1.Length; j++)
                        {
                            // Limits each X to plus or minus one billion before drawing; Y is
                            // copied unchanged.
                            if (theArr[j].X < -1000000000)
                                tr1[j].X = -1000000000;
                            else if (theArr[j].X > 1000000000)
                                tr1[j].X = 1000000000;
                            else
                                tr1[j].X = theArr[j].X;

                            tr1[j].Y = theArr[j].Y;
                        }

                        g.DrawLines(thePen, tr1);
                    }
                }
            }

            // Recording what was drawn lets Paint and the throttle skip redundant redraws.
            oldAcquisitionData = acqData;
            oldgWidth = gWidth;
            oldgHeight = gHeight;

            g.Dispose();
            graphBox.Invalidate();
        }

        private void legato_graph_Resize(object sender, EventArgs e)
        {
            // Ignores resizes raised by the designer code before construction finishes.
            if (busyInitialising)
                return;

            // Redraws at once at the new size; the changed width or height makes DrawGraph rebuild
            // the background.
            if (graphBox.Visible)
                DrawGraph();
        }
    }
}
