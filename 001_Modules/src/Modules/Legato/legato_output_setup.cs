/*
 * Edits the timed output waveforms of a set of I/O channels, either as traces on one to four
 * scrollable graphical panels or as a table of level changes. Setup must run before use: it builds
 * one OutputType wrapper per engine channel, sizes the side buttons to line up with the drawn
 * channel bands, loads the time-base switch and lays out the grid columns. Each graphical panel
 * and its scroll bar share an OutputDispComponents object through their Tag, whose startTick is
 * the first visible 5 ns tick used by painting and by every mouse-to-time conversion. The mouse
 * handlers leave press and drag state in mouseData, which MouseUp and the context menu handlers
 * then read to toggle, set, shift or move pattern events through the channel's IO_interface.
 * Selecting the table tab rebuilds the table from the patterns, and leaving the table writes it
 * back into them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Com.Ixtabex;


namespace Modules.Legato
{
    public partial class legato_output_setup : UserControl
    {
        /// <summary>
        /// Signature of the callback an OutputType raises after its setup wizard closes with OK;
        /// Setup hands each wrapper OutputChanged.
        /// </summary>
        private delegate void OutputChangedDelegate(OutputType theOutput);
        /// <summary>
        /// Used with BeginInvoke in outputGrid_CellEndEdit so that RequestSort runs only after the
        /// edit event has returned.
        /// </summary>
        private delegate void RequestSortDelegate();

        /// <summary>
        /// Per-channel cursor for the time-ordered merge in TabPageList_Fill: index of the
        /// channel's next unread event, that event's time in 5 ns ticks, and the level the channel
        /// has reached so far.
        /// </summary>
        private struct TempChannelDataStruct
        {
            public int eventPointer;
            /// <summary>
            /// ulong.MaxValue marks a channel with no events left, so it can never be the minimum
            /// the merge picks.
            /// </summary>
            public ulong nextTickCommonScale;
            public bool currentOutputState;
        }

        /// <summary>
        /// Press and drag state shared by the panel mouse handlers, the context menu handlers and
        /// cmMenu_MouseLeave. It outlives MouseUp, so a menu opened on release still sees where the
        /// press and the drag were.
        /// </summary>
        private struct MouseData
        {
            public bool isDown;
            public bool hasDragged;
            /// <summary>
            /// Set when a drag starts in a gap outside every channel band; the drag then selects a
            /// rectangle across channels.
            /// </summary>
            public bool draggingRect;
            /// <summary>
            /// Set when a drag starts on an existing edge of a user-defined channel; the drag then
            /// moves that edge along the time axis.
            /// </summary>
            public bool draggingEdge;
            /// <summary>
            /// Index of the channel whose band held the press point, or -1 for a press between,
            /// above or below the bands.
            /// </summary>
            public int channelSel;
            public int xStartCoord;
            public int yStartCoord;
            public int xEndCoord;
            public int yEndCoord;
            /// <summary>
            /// Screen position of the panel's top-left corner, added to panel coordinates because
            /// ControlPaint.DrawReversibleFrame works in screen coordinates.
            /// </summary>
            public Point offsetCoord;
            public MouseButtons buttons;
        }


        /// <summary>
        /// View state of one graphical panel. The drawing panel and its scroll bar both hold it in
        /// their Tag, so either can reach the other and both see the same first visible tick.
        /// </summary>
        private class OutputDispComponents
        {
            /// <summary>
            /// Tick, in 5 ns units, shown at the left border of the panel; after a scroll it equals
            /// the scroll bar's Value.
            /// </summary>
            public ulong startTick;
            public Panel gPanel;
            public ScrollBar sBar;

            public OutputDispComponents() {}
        }

        /// <summary>
        /// Stays true while InitializeComponent runs, so the Resize handlers raised by the
        /// designer's size settings return before Setup has built outputsList or the grid columns.
        /// </summary>
        private bool busyInitialising = true;

        legato_engine legatoEng;

        /// <summary>
        /// One wrapper per engine channel: index k is channel k, drawn in band k, hit-tested in
        /// band k and shown in grid column k + 3.
        /// </summary>
        OutputType[] outputsList;

        /// <summary>
        /// Panel that the jump-to-time controls scroll: panel1 after Setup, then the last panel
        /// pressed or scrolled.
        /// </summary>
        Panel activePanel;

        /// <summary>
        /// Vertical layout in pixels, set in Setup: band k starts at yChanTop + yChanSpace * k +
        /// yChanOffset and is yChanHeight tall, so with 20, 40, 5 and 30 channel 1 spans y 65 to
        /// 95.
        /// </summary>
        int yChanTop;
        int yChanSpace;
        int yChanOffset;
        int yChanHeight;
        /// <summary>
        /// Length of one display tick in nanoseconds. Scroll positions, startTick, grid cycle
        /// numbers and the literal factors of 5 in the mouse and menu handlers all use this unit.
        /// </summary>
        const int nanoSec_Tick = 5;
             
        /// <summary>
        /// Zoom state: pixels per tick and ticks between grid lines. These starting values equal
        /// the 25 nS setting of rotSwTimeBase_Changed, 25 px between grid lines.
        /// </summary>
        double pixels_Tick = 5;
        int ticks_Line = 5;
        /// <summary>
        /// A time label is drawn on every (lines_Text * text_Time)th grid line, so every fourth
        /// line with these values, starting with the first line.
        /// </summary>
        int lines_Text = 2;
        int text_Time = 2;

        /// <summary>
        /// Pixel width left of the first grid line; a left click in it with the view at tick 0
        /// flips a channel's initial state.
        /// </summary>
        int lftBord = 20;

        MouseData mouseData;

        /// <summary>
        /// Cell styles shared by every table cell that shows High, Low or a channel that cannot be
        /// edited; TabPageList_Fill sets their colours.
        /// </summary>
        DataGridViewCellStyle onStyle = new DataGridViewCellStyle();
        DataGridViewCellStyle offStyle = new DataGridViewCellStyle();
        DataGridViewCellStyle disStyle = new DataGridViewCellStyle();

        /// <summary>
        /// Cell text saved when an edit begins and put back if the edited cycle or time does not
        /// parse.
        /// </summary>
        string outputGridInitialString = "";

        /// <summary>
        /// Builds the designer controls only; the control has no channels and no grid columns until
        /// Setup is called.
        /// </summary>
        public legato_output_setup()
        {
            InitializeComponent();

            busyInitialising = false;
        }

        /// <summary>
        /// Called by an OutputType after its wizard is accepted; new settings can change any trace,
        /// so every panel repaints.
        /// </summary>
        void OutputChanged(OutputType theOutput)
        {
            InvalidatePanels();
        }

        
        /// <summary>
        /// Binds the control to an engine and its I/O modules and rebuilds everything that depends
        /// on the channel count. theIoModules is indexed by channel number, the same index that
        /// outputsList uses, and is held by reference in each wrapper.
        /// </summary>
        public void Setup(legato_engine theLegatoEng, IO_interface[] theIoModules)
        {
            legatoEng = theLegatoEng;
            
            // One wrapper per channel the engine reports; the wrappers read their module on
            // demand, so nothing is copied from it here.
            outputsList = new OutputType[legatoEng.NumIoChannels];

            for (int c = 0; c < outputsList.Length; c++)
            {
                outputsList[c] = new OutputType(legatoEng, c, theIoModules, OutputChanged);
            }

            // panel1 and timeScrollBar share this one view object, so scrolling changes what
            // panel1 paints; panels added later get their own in tsOutPanel_Click.
            OutputDispComponents tPanels = new OutputDispComponents();
            tPanels.startTick = 0;
            tPanels.gPanel = panel1;
            tPanels.sBar = timeScrollBar;
            panel1.Tag = tPanels;
            timeScrollBar.Tag = tPanels;


            timeScrollBar.Minimum = 0;
            // The range counts 5 ns ticks, so 10,000,000 covers 50 ms; panels added later copy
            // this Maximum and the current Value.
            timeScrollBar.Maximum = 10000000;
            timeScrollBar.Value = 0;

            yChanTop = 20;
            yChanSpace = 40;
            yChanOffset = 5;
            yChanHeight = 30;

            // Drops the designer's placeholder buttons together with the time controls; the time
            // controls are added back further down.
            outputButsPanel.Controls.Clear();

            // Top spacer of yChanTop - yChanOffset = 15 px, so the first button starts above the
            // first band.
            Panel newPanel = new Panel();
            newPanel.Text = "";
            newPanel.Height = yChanTop - yChanOffset;
            newPanel.Dock = DockStyle.Top;
            outputButsPanel.Controls.Add(newPanel);
            // A docked control brought to the front docks after the others, so each Top-docked
            // control added this way stacks below the one added before it.
            outputButsPanel.Controls[outputButsPanel.Controls.Count - 1].BringToFront();
            
            for (int i = 0; i < outputsList.Length; i++)
            {
                // Each channel takes a 5 px spacer plus a 35 px button, 40 px in all, equal to
                // yChanSpace. Button k therefore ends at y 55 + 40k, the same y as the bottom of
                // band k in the drawing panel, for any channel count.
                newPanel = new Panel();
                newPanel.Text = "";
                newPanel.Height = yChanOffset;
                newPanel.Dock = DockStyle.Top;
                outputButsPanel.Controls.Add(newPanel);
                outputButsPanel.Controls[outputButsPanel.Controls.Count - 1].BringToFront();

                // The button's Tag holds the channel index; SetBut writes its text and hooks its
                // click to open that channel's wizard.
                Button newBut = new Button();
                newBut.Tag = i;
                outputsList[i].SetBut(newBut);
                newBut.Height = yChanHeight + yChanOffset;
                newBut.Dock = DockStyle.Top;
                outputButsPanel.Controls.Add(newBut);
                outputButsPanel.Controls[outputButsPanel.Controls.Count - 1].BringToFront();
            }


            // These were removed by Controls.Clear above; their Bottom anchors from the designer
            // keep them at the panel's lower edge below the channel buttons.
            outputButsPanel.Controls.Add(patternSetDispTimeLabel);
            outputButsPanel.Controls.Add(patternSetDispTimeText);
            outputButsPanel.Controls.Add(patternSetDispTimeBut);
            outputButsPanel.Controls.Add(patternSetDispTimeZeroBut);



            // Each mark's value is the time between grid lines in nanoseconds;
            // rotSwTimeBase_Changed turns it into pixels_Tick and ticks_Line.
            rotSwTimeBase.ClearMarks();
            rotSwTimeBase.AddMark("10 nS", 10);
            rotSwTimeBase.AddMark("25 nS", 25);
            rotSwTimeBase.AddMark("50 nS", 50);
            rotSwTimeBase.AddMark("0.1 uS", 100);
            rotSwTimeBase.AddMark("0.5 uS", 500);
            rotSwTimeBase.AddMark("1 uS", 1000);
            rotSwTimeBase.AddMark("5 uS", 5000);
            rotSwTimeBase.SetSel(1);
            rotSwTimeBase.BuildImage();
            outputButsPanel.Controls.Add(patternSetDispTimeBaseGroup);

            // Jump-to-time controls act on panel1 until another panel is pressed or scrolled.
            activePanel = panel1;



            // The designer's two columns are replaced by three fixed columns followed by one
            // column per channel, matching the i + 3 indexing used throughout.
            outputGrid.Columns.Clear();

            outputGrid.ColumnCount = outputsList.Length + 3;

            outputGrid.ColumnHeadersDefaultCellStyle.Font = new Font(outputGrid.Font, FontStyle.Bold);
            outputGrid.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.DisplayedCellsExceptHeaders;
            outputGrid.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Raised;
            outputGrid.CellBorderStyle = DataGridViewCellBorderStyle.Sunken;
            outputGrid.GridColor = Color.Black;

            outputGrid.RowHeadersVisible = false; // Hide the row header
            
            // Column 0 holds the raw cycle number. It is shown only when the shared settings
            // enable internal options, yet it stays the sort key and the value TabPageList_Read
            // turns back into event times.
            CommonSettings commonSetting = CommonSettings.Instance;
           
            // The first column is the Tick Count
            outputGrid.Columns[0].Name = "Cycle No.";
            if (!commonSetting.ShowInternalOptions)
            {
                outputGrid.Columns[0].Width = outputGrid.Columns[0].MinimumWidth;
                outputGrid.Columns[0].Visible = false;
            }
            else
            {
                outputGrid.Columns[0].Width = 80;
                outputGrid.Columns[0].Visible = true;
            }
            // Header clicks do not sort this column.
            outputGrid.Columns[0].SortMode = DataGridViewColumnSortMode.NotSortable;

            // The second column is the Time (uS)
            outputGrid.Columns[1].Name = "Time (uS)";
            // Widths start at the minimum; outputGrid_Resize at the end of Setup spreads the real
            // widths.
            outputGrid.Columns[1].Width = outputGrid.Columns[1].MinimumWidth;
            outputGrid.Columns[1].SortMode = DataGridViewColumnSortMode.NotSortable;

            // The third column is the Bit Pattern
            outputGrid.Columns[2].Name = "Bit Pattern";
            outputGrid.Columns[2].Width = outputGrid.Columns[2].MinimumWidth;
            outputGrid.Columns[2].SortMode = DataGridViewColumnSortMode.NotSortable;

            for (int i = 0; i < outputsList.Length; i++)
            {
                outputGrid.Columns[i + 3].Name = outputsList[i].IoName;
                outputGrid.Columns[i + 3].Width = outputGrid.Columns[i + 3].MinimumWidth;
                // Channel cells are read-only text; they change by double-click or through the bit
                // pattern typed into column 2.
                outputGrid.Columns[i + 3].ReadOnly = true;
                outputGrid.Columns[i + 3].SortMode = DataGridViewColumnSortMode.NotSortable;
            }

            // Keep the columns in their natural display order
            for (int i = 0; i < outputGrid.Columns.Count; i++)
            {
                outputGrid.Columns[i].DisplayIndex = i;
            }
            
            // Whole-row selection, one row at a time.
            outputGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            outputGrid.MultiSelect = false;

            outputGrid.Dock = DockStyle.Fill;

            // Passes null event args; the handler reads only the grid's size and columns.
            outputGrid_Resize(this, null);
        }

        /// <summary>
        /// Refreshes each channel button's text and enabled state from its I/O module; the context
        /// menu handlers that rewrite a pattern also call this.
        /// </summary>
        public void UpdateConfig()
        {
            for (int i = 0; i < outputsList.Length; i++)
            {
                outputsList[i].UpdateConfig();
            }
        }


        // *****************************************************************************************

        private void panel1_Paint(object sender, PaintEventArgs e)
        {
            // Shared Paint handler for panel1 and every drawing panel added by tsOutPanel_Click;
            // the panel's own Tag supplies its first visible tick.
            if (sender is Panel)
            {
                try
                {
                    Panel p = (Panel)sender;
                    Graphics g = e.Graphics;

                    // Plot area: 10 px margins at the right and top, 30 px at the bottom for the
                    // time labels.
                    int rt = p.Width - 10;
                    int top = 10;
                    int bot = p.Height - 30;

                    // Setup colours
                    Pen grid;
                    Pen userPen;
                    Pen freqPen;
                    SolidBrush public_back;
                    SolidBrush background_shading;
                    // A disabled control draws in muted colours; userPen draws user patterns, and
                    // freqPen draws clock outputs and the repeated passes of a looping pattern.
                    if (this.Enabled)
                    {
                        grid = new Pen(Color.LightGray);
                        public_back = new SolidBrush(Color.White);
                        background_shading = new SolidBrush(Color.WhiteSmoke);
                        userPen = new Pen(Color.Blue);
                        freqPen = new Pen(Color.Red);
                    }
                    else
                    {
                        grid = new Pen(Color.Silver);
                        public_back = new SolidBrush(Color.WhiteSmoke);
                        background_shading = new SolidBrush(Color.Gainsboro);
                        userPen = new Pen(Color.MediumSlateBlue);
                        freqPen = new Pen(Color.Tomato);
                    }

                    // Work out time scale position
                    float tpos = lftBord;
                    // end_tick is the tick at the left border; line_tick walks the tick of each
                    // grid line from there.
                    ulong end_tick = ((OutputDispComponents)p.Tag).startTick;
                    ulong line_tick = end_tick;

                    string tstemp;
                    Font drawFont = new Font("Arial", 8);
                    SolidBrush drawBrush = new SolidBrush(Color.Black);
                    StringFormat strFormat = new StringFormat();
                    strFormat.Alignment = StringAlignment.Center;

                    // Clear background
                    g.FillRectangle(public_back, new Rectangle(0, 0, p.Width, p.Height));
           
                    // Before Setup there are no channels, so only the blank background is drawn.
                    if (outputsList == null)
                    {
                        return;
                    }

                    // Draw background shading
                    for (int k = 0; k < outputsList.Length; k++)
                    {
                        // Band k's shading covers the same y range that panel1_MouseDown uses to
                        // decide which channel a press hits.
                        g.FillRectangle(background_shading, new Rectangle(lftBord, yChanTop + yChanSpace * k + yChanOffset, rt - lftBord, yChanHeight));
                    }

                    // Draw Grid
                    int tt = lines_Text;
                    // Both counters start at their limits, so the very first grid line always gets
                    // a label.
                    int tx = text_Time;

                    do
                    {
                        // Vertical grid lines every ticks_Line ticks, pixels_Tick * ticks_Line
                        // pixels apart, drawn until the right edge is reached.
                        g.DrawLine(grid, tpos, top, tpos, bot);

                        if (tt >= lines_Text)
                        {
                            tt = 0;

                            if (tx >= text_Time)
                            {
                                // The label is the line's time in nanoseconds with a unit chosen
                                // by size: 500 ns shows as 500 nS, 2500 ns as 2.50 uS, 100000 ns
                                // as 0.10000 mS; from 100 ms up the label is ???.
                                ulong trim_ns = line_tick * nanoSec_Tick;

                                if (trim_ns < 1e3)
                                {
                                    tstemp = (trim_ns).ToString("#0") + " nS";
                                }
                                else if (trim_ns >= 1e3 && trim_ns < 1e5)
                                {
                                    tstemp = ((double)trim_ns / 1e3).ToString("#0.00") + " uS";
                                }
                                else if (trim_ns >= 1e5 && trim_ns < 1e8)
                                {
                                    tstemp = ((double)trim_ns / 1e6).ToString("#0.00000") + " mS";
                                }
                                else
                                {
                                    tstemp = "???";
                                }

                                // The label starts half a grid spacing left of its line and sits
                                // on the bottom border.
                                g.DrawString(tstemp, drawFont, drawBrush, (float)(tpos - pixels_Tick * ticks_Line / 2), bot);
                                tx = 0;
                            }

                            tx++;
                        }

                        tt++;

                        line_tick += (ulong)ticks_Line;
                        tpos += (float)(pixels_Tick * ticks_Line);
                    }
                    while (tpos < rt);

                    // Top, bottom and right border lines; the first grid line forms the left
                    // border.
                    g.DrawLine(grid, lftBord, top, rt, top);
                    g.DrawLine(grid, lftBord, bot, rt, bot);

                    g.DrawLine(grid, rt, bot, rt, top);

                    // Keep the traces inside the grid area
                    g.Clip = new System.Drawing.Region(new System.Drawing.RectangleF(lftBord, top, rt - lftBord, bot - top));


                    // Draw lines

                    int xx;

                    int xLast;
                    int yy;

                    // Each channel is traced inside its band: low sits on the band's lower line
                    // and high 20 px above it.
                    for (int k = 0; k < outputsList.Length; k++)
                    {
                        // Channels that are not outputs keep their shaded band but draw no trace.
                        if (outputsList[k].Enabled)
                        {
                            tpos = lftBord;
                            // ybase is channel k's low line, yChanHeight below the band's top row;
                            // high is drawn yChanHeight - 2 * yChanOffset = 20 px above it.
                            int ybase = yChanTop + yChanSpace * k + yChanHeight;

                            // xLast holds the level being drawn as a height above ybase, 20 for
                            // high and 0 for low, starting from the channel's initial state.
                            if (outputsList[k].io.OutputInitialState())
                            {
                                xLast = yChanHeight - yChanOffset * 2;
                            }
                            else
                            {
                                xLast = 0;
                            }

                            // Only user-defined patterns and fixed-frequency clocks are drawn; any
                            // other mode leaves the band empty.
                            switch (outputsList[k].OutputMode)
                            {
                                case OutputModeType.userDefined:
                                    // User defined mode, repeated sections drawn in the second colour
                                    Pen draw = userPen;

                                    // Draw state before any events
                                    if (end_tick == 0)
                                    {
                                        g.DrawLine(draw, 0, ybase - xLast, lftBord, ybase - xLast);
                                    }

                                    // Pattern-tick offset of the current pass; it grows by the
                                    // last event's tick on each loop-back pass.
                                    ulong offset = 0;
                                    
                                    do
                                    {
                                        // Events are taken in stored order. Events left of the
                                        // view are not drawn but still update xLast, so the level
                                        // at the left border is the one reached before it.
                                        for (int j = 0; j < outputsList[k].io.PatternEventCount(); j++)
                                        {
                                            // tickEvent true is a change to high, false a change
                                            // to low.
                                            if (outputsList[k].io.PatternEvent(j).tickEvent)
                                            {
                                                yy = yChanHeight - yChanOffset * 2;
                                            }
                                            else if (!outputsList[k].io.PatternEvent(j).tickEvent)
                                            {
                                                yy = 0;
                                            }
                                            else
                                            {
                                                yy = xLast;
                                            }

                                            // Pattern ticks count TimeBaseNs nanoseconds each, so
                                            // they scale by TimeBaseNs / 5 into display ticks:
                                            // with TimeBaseNs 25, event tick 4 lands on display
                                            // tick 20, which is 100 ns.
                                            ulong trimTick = (ulong)(outputsList[k].io.PatternEvent(j).tick + offset) * (ulong)(outputsList[k].io.TimeBaseNs() / nanoSec_Tick);

                                            if (trimTick >= end_tick)
                                            {
                                                // Display tick to pixel: with pixels_Tick 5 and
                                                // end_tick 100, tick 120 sits 100 px right of the
                                                // border, at x 120.
                                                xx = (int)((double)(trimTick - end_tick) * pixels_Tick + lftBord);

                                                // Clamped so an event far to the right still carries
                                                // its level out to the edge.
                                                if (xx > p.Width)
                                                {
                                                    xx = p.Width;
                                                }

                                                // Each visible event draws the old level up to its
                                                // time and then the vertical edge to the new level.
                                                g.DrawLine(draw, tpos, ybase - xLast, xx, ybase - xLast);
                                                g.DrawLine(draw, xx, ybase - xLast, xx, ybase - yy);

                                                tpos = xx;

                                                // Once the edge of the panel is reached, later
                                                // events cannot be visible.
                                                if (tpos >= p.Width)
                                                {
                                                    break;
                                                }
                                            }

                                            // Updated for every event, drawn or not.
                                            xLast = yy;
                                        }

                                        // A pass that reached the right border ends the trace for
                                        // this channel.
                                        if (tpos >= rt)
                                        {
                                            break;
                                        }

                                        // emptyFill holds the last level out to the right edge.
                                        // emptyLoopBack draws the pattern again from the last event's
                                        // time, in the second pen.
                                        if (outputsList[k].io.PatternEmptyMode() == legato_engine.PatternEmptyBehavour.emptyFill)
                                        {
                                            g.DrawLine(draw, tpos, ybase - xLast, rt, ybase - xLast);
                                            break;
                                        }

                                        if (outputsList[k].io.PatternEmptyMode() == legato_engine.PatternEmptyBehavour.emptyLoopBack)
                                        {
                                            // Red is the enabled freqPen colour; with the disabled
                                            // palette this reassignment just repeats on each pass
                                            // with the same result.
                                            if (draw.Color != Color.Red)
                                            {
                                                draw = freqPen;
                                            }

                                            // With no events there is no period to repeat, so the
                                            // trace ends here.
                                            if (outputsList[k].io.PatternEventCount() <= 0)
                                            {
                                                break;
                                            }

                                            // A last event at tick 0 would give a zero offset and
                                            // redraw the same spot on every pass, so the level is
                                            // held to the right border instead.
                                            if (outputsList[k].io.PatternEvent(outputsList[k].io.PatternEventCount() - 1).tick == 0)
                                            {
                                                g.DrawLine(draw, tpos, ybase - xLast, rt, ybase - xLast);
                                                break;
                                            }

                                            // The next pass starts where the last event sits: with
                                            // events at ticks 10 and 40, the second pass draws
                                            // them at 50 and 80.
                                            offset += outputsList[k].io.PatternEvent(outputsList[k].io.PatternEventCount() - 1).tick;
                                        }
                                    }
                                    while (true);
                                    break;

                                case OutputModeType.setFreq:
                                    // Set frequency
                                    draw = freqPen;

                                    // ClockPeriod is in nanoseconds; dividing by 5 and rounding
                                    // gives the period in display ticks, so 10 MHz gives 100 ns
                                    // and 20 ticks. A period under 2.5 ns rounds to 0, DivRem then
                                    // throws, and the catch below shows the exception.
                                    ulong period = outputsList[k].ClockPeriod;
                                    int drawPeriod = (int)Math.Round((double)(period) / nanoSec_Tick);

                                    long rem;
                                    // The phase at the left border sets the starting level: each
                                    // period is high for its first half and low from the rounded
                                    // midpoint, so with 20 ticks per period and end_tick 35 the
                                    // remainder 15 starts the trace low.
                                    Math.DivRem((long)end_tick, (long)drawPeriod, out rem);
                                    
                                    if (rem >= Math.Round((double)(drawPeriod) / 2))
                                    {
                                        xLast = 0;
                                    }
                                    else
                                    {
                                        xLast = yChanHeight - yChanOffset * 2;
                                    }

                                    ulong endTick = end_tick;

                                    // endTick starts equal to end_tick, so the trace starts at the
                                    // left border.
                                    tpos = (float)(lftBord + pixels_Tick * (endTick - end_tick));

                                    // Draws one tick per step and adds a vertical edge wherever
                                    // the next tick's level differs; at 0.025 px per tick a 400 px
                                    // view takes 16,000 steps per channel.
                                    do
                                    {
                                        g.DrawLine(draw, tpos, ybase - xLast, (float)(tpos + pixels_Tick), ybase - xLast);
                                        endTick++;

                                        tpos = (float)(lftBord + pixels_Tick * (endTick - end_tick));

                                        Math.DivRem((long)endTick, (long)drawPeriod, out rem);

                                        // Same first-half-high rule as for the starting level,
                                        // applied to the tick just reached.
                                        if (rem >= Math.Round((double)(drawPeriod) / 2))
                                        {
                                            yy = 0;
                                        }
                                        else
                                        {
                                            yy = yChanHeight - yChanOffset * 2;
                                        }

                                        if (xLast != yy)
                                        {
                                            g.DrawLine(draw, tpos, ybase - xLast, tpos, ybase - yy);
                                        }

                                        xLast = yy;
                                    }
                                    while (tpos < rt);
                                    break;
                            }

                            ybase += yChanSpace;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception raised while drawing, such as the zero clock period above, is
                    // shown as its full text rather than leaving the Paint event.
                    MessageBox.Show(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Repaints a drawing panel whose size changed, once initialisation is over.
        /// </summary>
        private void panel1_Resize(object sender, EventArgs e)
        {
            if (busyInitialising)
            {
                return;
            }

            // The whole panel repaints, because the grid, borders and traces are all laid out from
            // its width and height.
            if (sender is Panel)
            {
                ((Panel)sender).Invalidate();
            }
        }

        /// <summary>
        /// Invalidates the panels one level inside each direct Panel child of the graphical tab:
        /// the drawing panel of every outputPanel_N container and the spacers of the button panel.
        /// Invalidating only the containers would not repaint the drawing panels inside them.
        /// </summary>
        private void InvalidatePanels()
        {

            for (int k = 0; k < this.tabPageGraphicalSetup.Controls.Count; k++)
            {
                if (this.tabPageGraphicalSetup.Controls[k] is Panel)
                {

                    for (int i = 0; i < this.tabPageGraphicalSetup.Controls[k].Controls.Count; i++)
                    {
                        if (this.tabPageGraphicalSetup.Controls[k].Controls[i] is Panel)
                        {
                            this.tabPageGraphicalSetup.Controls[k].Controls[i].Invalidate();
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Starts a press on a drawing panel: records the panel, the press point, its screen
        /// offset, the button and the channel under the press, for MouseMove, MouseUp and the menu
        /// handlers to use.
        /// </summary>
        private void panel1_MouseDown(object sender, MouseEventArgs e)
        {
            if (sender is Panel)
            {
                Panel p = (Panel)sender;

                // This panel becomes the target of the jump-to-time controls.
                activePanel = p;

                mouseData.isDown = true;
                // All drag state is reset on each press, which also drops a rectangle left over
                // from an earlier menu.
                mouseData.channelSel = -1;
                mouseData.hasDragged = false;
                mouseData.draggingRect = false;
                mouseData.draggingEdge = false;
                mouseData.xStartCoord = e.X;
                mouseData.yStartCoord = e.Y;
                // Taken once per press so every reversible frame drawn for this press uses the
                // same screen origin.
                mouseData.offsetCoord = p.PointToScreen(new Point(0, 0));
                mouseData.buttons = e.Button;



                // Hit test against each band's inner y range, exclusive at both ends; a press in
                // the 10 px gap between bands leaves channelSel at -1.
                for (int k = 0; k < outputsList.Length; k++)
                {
                    if (e.Y > yChanTop + yChanSpace * k + yChanOffset && e.Y < yChanTop + yChanSpace * k + yChanOffset + yChanHeight)
                    {
                        mouseData.channelSel = k;
                    }
                }
            }
        }


        /// <summary>
        /// Tracks a drag with a reversible dashed frame: a free rectangle for a press outside the
        /// bands, or a band-high frame from an edge for a press on an editable edge.
        /// </summary>
        private void panel1_MouseMove(object sender, MouseEventArgs e)
        {
            // Compared with the press point, not the previous move, so a move back onto the press
            // point is ignored.
            if (mouseData.xStartCoord == e.X && mouseData.yStartCoord == e.Y)
            {
                return;
            }

            if (sender is Panel)
            {
                Panel p = (Panel)sender;
                // First visible tick of this panel, needed to turn the press x into a tick.
                ulong end_tick = ((OutputDispComponents)p.Tag).startTick;

                if (e.Button != MouseButtons.None)
                {
                    // On the first move with a button held, the drag's kind is decided from where
                    // the press was.
                    if (!mouseData.hasDragged)
                    {
                        // Started to drag
                        mouseData.hasDragged = true;

                        mouseData.xEndCoord = e.X;
                        mouseData.yEndCoord = e.Y;

                        // A press outside all bands starts a rubber-band rectangle.
                        if (mouseData.channelSel < 0)
                        {
                            mouseData.draggingRect = true;

                            ControlPaint.DrawReversibleFrame(new Rectangle(mouseData.offsetCoord.X + mouseData.xStartCoord,
                                                                        mouseData.offsetCoord.Y + mouseData.yStartCoord,
                                                                        mouseData.xEndCoord - mouseData.xStartCoord,
                                                                        mouseData.yEndCoord - mouseData.yStartCoord),
                                                                        Color.Transparent, FrameStyle.Dashed);
                        }
                        else if (outputsList[mouseData.channelSel].OutputMode == OutputModeType.userDefined)
                        {
                            // Rounds the press x to the nearest tick, so a press within half a
                            // tick of an edge can grab it: with pixels_Tick 5, x 47 and end_tick
                            // 100, (47 - 20) / 5 = 5.4 rounds to 5, giving tick 105, checked at
                            // 525 ns.
                            ulong selTickEdge = (ulong)Math.Round((double)(mouseData.xStartCoord - lftBord) / pixels_Tick) + end_tick;
                            bool tickEvent;

                            if (outputsList[mouseData.channelSel].io.PatternNsIsEvent(selTickEdge * nanoSec_Tick, out tickEvent))
                            {
                                // Edge drag: the frame's left side snaps to the edge's pixel and
                                // its height runs from the channel's low line to its high line.
                                mouseData.draggingEdge = true;

                                mouseData.xStartCoord = (int)Math.Round(((double)(selTickEdge - end_tick) * pixels_Tick + lftBord));
                                mouseData.yStartCoord = yChanTop + yChanSpace * mouseData.channelSel + yChanHeight;
                                mouseData.yEndCoord = yChanTop + yChanSpace * mouseData.channelSel + yChanHeight - (yChanHeight - yChanOffset * 2);

                                ControlPaint.DrawReversibleFrame(new Rectangle(mouseData.offsetCoord.X + mouseData.xStartCoord,
                                                                            mouseData.offsetCoord.Y + mouseData.yStartCoord,
                                                                            mouseData.xEndCoord - mouseData.xStartCoord,
                                                                            mouseData.yEndCoord - mouseData.yStartCoord),
                                                                            Color.Transparent, FrameStyle.Dashed);
                            }
                        }
                    }
                    else
                    {
                        // Reversible frames are drawn by XOR, so drawing the previous frame again
                        // erases it before the new one is drawn.
                        if (mouseData.draggingRect)
                        {
                            ControlPaint.DrawReversibleFrame(new Rectangle(mouseData.offsetCoord.X + mouseData.xStartCoord,
                                                                        mouseData.offsetCoord.Y + mouseData.yStartCoord,
                                                                        mouseData.xEndCoord - mouseData.xStartCoord,
                                                                        mouseData.yEndCoord - mouseData.yStartCoord),
                                                                        Color.Transparent, FrameStyle.Dashed);

                            mouseData.xEndCoord = e.X;
                            mouseData.yEndCoord = e.Y;

                            ControlPaint.DrawReversibleFrame(new Rectangle(mouseData.offsetCoord.X + mouseData.xStartCoord,
                                                                        mouseData.offsetCoord.Y + mouseData.yStartCoord,
                                                                        mouseData.xEndCoord - mouseData.xStartCoord,
                                                                        mouseData.yEndCoord - mouseData.yStartCoord),
                                                                        Color.Transparent, FrameStyle.Dashed);
                        }
                        else if (mouseData.draggingEdge)
                        {
                            ControlPaint.DrawReversibleFrame(new Rectangle(mouseData.offsetCoord.X + mouseData.xStartCoord,
                                                                        mouseData.offsetCoord.Y + mouseData.yStartCoord,
                                                                        mouseData.xEndCoord - mouseData.xStartCoord,
                                                                        mouseData.yEndCoord - mouseData.yStartCoord),
                                                                        Color.Transparent, FrameStyle.Dashed);

                            mouseData.xEndCoord = e.X;
                            // During an edge drag only x follows the mouse; y stays on the
                            // channel's high line.
                            mouseData.yEndCoord = yChanTop + yChanSpace * mouseData.channelSel + yChanHeight - (yChanHeight - yChanOffset * 2);

                            ControlPaint.DrawReversibleFrame(new Rectangle(mouseData.offsetCoord.X + mouseData.xStartCoord,
                                                                        mouseData.offsetCoord.Y + mouseData.yStartCoord,
                                                                        mouseData.xEndCoord - mouseData.xStartCoord,
                                                                        mouseData.yEndCoord - mouseData.yStartCoord),
                                                                        Color.Transparent, FrameStyle.Dashed);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Ends a press: a plain left click toggles or flips the initial state, a plain right click
        /// or a rectangle drag opens the context menu, and an edge drag moves the edge.
        /// </summary>
        private void panel1_MouseUp(object sender, MouseEventArgs e)
        {
            mouseData.xEndCoord = e.X;
            mouseData.yEndCoord = e.Y;

            // A release in the left margin is clamped to the border, so it maps to the first
            // visible tick.
            if (mouseData.xEndCoord < lftBord)
            {
                mouseData.xEndCoord = lftBord;
            }

            if (sender is Panel)
            {
                Panel p = (Panel)sender;
                ulong end_tick = ((OutputDispComponents)p.Tag).startTick;

                // Left click without drag on a channel band.
                if (mouseData.buttons == MouseButtons.Left && mouseData.channelSel >= 0 && !mouseData.hasDragged)
                {
                    if (mouseData.xStartCoord >= lftBord)
                    {
                        // A click inside the plot toggles the level at floor((x - 20) /
                        // pixels_Tick) + startTick, times 5 ns: with pixels_Tick 5, x 47 and
                        // startTick 100 that is tick 105, 525 ns. Clock and disabled channels are
                        // left as they are.
                        if (outputsList[mouseData.channelSel].OutputMode == OutputModeType.userDefined && 
                            outputsList[mouseData.channelSel].Enabled)
                        {
                            ulong selTick = (ulong)(Math.Floor((mouseData.xStartCoord - lftBord) / pixels_Tick) + end_tick) * 5;

                            string err = outputsList[mouseData.channelSel].io.PatternNsCoarseToggle(selTick);

                            // Pattern calls report failure as a non-empty message instead of
                            // throwing.
                            if (err != "")
                            {
                                MessageBox.Show(err, "Error setting pattern!",
                                                 MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }

                            InvalidatePanels();
                        }
                    }
                    else if (mouseData.xStartCoord <= lftBord && end_tick == 0)
                    {
                        // A click in the left margin with the view at tick 0 flips the channel's
                        // initial state instead.
                        outputsList[mouseData.channelSel].io.SetOutputInitialState(!outputsList[mouseData.channelSel].io.OutputInitialState());
                        InvalidatePanels();
                    }
                }
                else if (mouseData.buttons == MouseButtons.Right && mouseData.channelSel >= 0 && !mouseData.hasDragged)
                {
                    // The menu carries this panel's view object, so its handlers convert x to
                    // ticks with this panel's startTick rather than another panel's.
                    cmMenu.Tag = p.Tag;
                    cmMenu.Show(p, mouseData.xEndCoord - 20, mouseData.yEndCoord - 10);
                }
                else if (mouseData.hasDragged)
                {
                    // A rectangle drag opens the same menu; the drag flags and the frame on screen
                    // are kept so the menu handlers act on the whole rectangle and
                    // cmMenu_MouseLeave can clear the frame.
                    if (mouseData.draggingRect)
                    {
                        cmMenu.Tag = p.Tag;
                        cmMenu.Show(p, mouseData.xEndCoord - 20, mouseData.yEndCoord - 10);
                    }
                    else if (mouseData.draggingEdge)
                    {
                        // Both ends are rounded to the nearest tick and converted to nanoseconds,
                        // the same rounding MouseMove used to find the edge.
                        ulong selTickStartEdge = (ulong)Math.Round(((double)(mouseData.xStartCoord - lftBord) / pixels_Tick + end_tick)) * 5;
                        ulong selTickEndEdge = (ulong)Math.Round(((double)(mouseData.xEndCoord - lftBord) / pixels_Tick + end_tick)) * 5;

                        bool tickEvent;

                        if (outputsList[mouseData.channelSel].OutputMode == OutputModeType.userDefined &&
                            outputsList[mouseData.channelSel].Enabled)
                        {
                            // The edge is moved only if an event still sits at the start time.
                            if (outputsList[mouseData.channelSel].io.PatternNsIsEvent(selTickStartEdge, out tickEvent))
                            {
                                string err = outputsList[mouseData.channelSel].io.PatternNsFineMove(selTickStartEdge, selTickEndEdge);

                                if (err != "")
                                {
                                    MessageBox.Show(err, "Error moving edge!",
                                                     MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                            }
                        }

                        // Clears the drag and repaints; the repaint also draws over the XOR frame.
                        mouseData.hasDragged = false;
                        mouseData.draggingRect = false;
                        mouseData.draggingEdge = false;
                        InvalidatePanels();
                    }
                    else
                    {
                        // A drag that began on a band but not on an editable edge, for example on
                        // a clock channel, changes nothing; its state is just cleared.
                        mouseData.hasDragged = false;
                        mouseData.draggingRect = false;
                        mouseData.draggingEdge = false;
                        InvalidatePanels();
                    }
                }
            }


            // Cleared on every release, whichever branch ran.
            mouseData.buttons = MouseButtons.None;
            mouseData.isDown = false;
        }

        /// <summary>
        /// Sets the number of side-by-side graphical panels to the chosen 1 to 4, creating or
        /// removing outputPanel_N containers so their numbers run from 1 to that count, then
        /// resizes them.
        /// </summary>
        private void tsOutPanel_Click(object sender, EventArgs e)
        {
            int totalPanels = 0;
            if (sender == tsOutPanel1)
            {
                totalPanels = 1;
            }
            else if (sender == tsOutPanel2)
            {
                totalPanels = 2;
            }
            else if (sender == tsOutPanel3)
            {
                totalPanels = 3;
            }
            else if (sender == tsOutPanel4)
            {
                totalPanels = 4;
            }

            if (totalPanels > 0)
            {
                // How many are there,
                int currentPanels = 0;

                // Containers are counted by name; the designer's outputPanel_1 is one of them and
                // is never removed below.
                for (int k = 0; k < this.tabPageGraphicalSetup.Controls.Count; k++)
                {
                    if (tabPageGraphicalSetup.Controls[k].Name.Contains("outputPanel_") && this.tabPageGraphicalSetup.Controls[k] is Panel)
                    {
                        currentPanels++;
                    }
                }

                if (currentPanels < totalPanels)
                {
                    for (int k = currentPanels + 1; k <= totalPanels; k++)
                    {
                        // Each new panel gets a splitter, a container, its own scroll bar starting
                        // at the same position as timeScrollBar, and a drawing panel wired to the
                        // same handlers as panel1.
                        Splitter tempSplitter = new Splitter();
                        tempSplitter.Name = "outputPanelSplit_" + k.ToString();
                        tempSplitter.Dock = DockStyle.Left;

                        Panel tempPanel = new Panel();
                        tempPanel.Name = "outputPanel_" + k.ToString();
                        tempPanel.Dock = DockStyle.Left;
                        tempPanel.Width = 200;

                        HScrollBar tempScroll = new HScrollBar();
                        tempScroll.Maximum = timeScrollBar.Maximum;
                        tempScroll.Value = timeScrollBar.Value;
                        tempScroll.Scroll += new ScrollEventHandler(this.timeScrollBar_Scroll);
                        tempScroll.Dock = timeScrollBar.Dock;

                        Panel tempPanel2 = new Panel();
                        tempPanel2.BackColor = Color.White;
                        tempPanel2.BorderStyle = BorderStyle.Fixed3D;
                        tempPanel2.Dock = DockStyle.Fill;
                        tempPanel2.Paint += new PaintEventHandler(this.panel1_Paint);
                        tempPanel2.MouseDown += new MouseEventHandler(this.panel1_MouseDown);
                        tempPanel2.MouseMove += new MouseEventHandler(this.panel1_MouseMove);
                        tempPanel2.MouseUp += new MouseEventHandler(this.panel1_MouseUp);
                        tempPanel2.Resize += new EventHandler(this.panel1_Resize);

                        // A view of its own, starting at panel1's current first tick; from then on
                        // this panel scrolls independently.
                        OutputDispComponents tPanels = new OutputDispComponents();
                        tPanels.startTick = ((OutputDispComponents)panel1.Tag).startTick;
                        tPanels.gPanel = tempPanel2;
                        tPanels.sBar = tempScroll;
                        tempPanel2.Tag = tPanels;
                        tempScroll.Tag = tPanels;


                        tempPanel.Controls.Add(tempPanel2);
                        tempPanel.Controls.Add(tempScroll);


                        // must add splitter first then panel
                        this.tabPageGraphicalSetup.Controls.Add(tempSplitter);
                        // Brought to the front so they dock after the existing ones, placing the
                        // new splitter and then the new panel to the right of them.
                        this.tabPageGraphicalSetup.Controls[tempSplitter.Name].BringToFront();

                        this.tabPageGraphicalSetup.Controls.Add(tempPanel);
                        this.tabPageGraphicalSetup.Controls[tempPanel.Name].BringToFront();

                    }
                }
                else if (currentPanels > totalPanels)
                {
                    // Removes the splitter and the container of each number above the new count,
                    // highest first.
                    for (int k = currentPanels; k > totalPanels; k--)
                    {
                        this.tabPageGraphicalSetup.Controls.Remove(this.tabPageGraphicalSetup.Controls["outputPanelSplit_" + k.ToString()]);
                        this.tabPageGraphicalSetup.Controls.Remove(this.tabPageGraphicalSetup.Controls["outputPanel_" + k.ToString()]);
                    }
                }

                for (int k = 1; k <= totalPanels; k++)
                {
                    this.tabPageGraphicalSetup.Controls["outputPanel_" + k.ToString()].Dock = DockStyle.Left;
                    // The width right of the button panel is shared equally: 588 - 158 = 430 px
                    // gives 215 px each for two panels.
                    this.tabPageGraphicalSetup.Controls["outputPanel_" + k.ToString()].Width = (this.Width - outputButsPanel.Width) / totalPanels;

                }

                // The last panel fills whatever is left, so splitter widths and rounding leave no
                // gap.
                this.tabPageGraphicalSetup.Controls["outputPanel_" + totalPanels.ToString()].Dock = DockStyle.Fill;

            }
        }

        /// <summary>
        /// Steps the switch selection down by one and applies the resulting time base by calling
        /// the change handler directly.
        /// </summary>
        private void tsZoomInBut_Click(object sender, EventArgs e)
        {
            rotSwTimeBase.SetSel(rotSwTimeBase.GetSel() - 1);
            rotSwTimeBase_Changed(sender, null);
        }

        /// <summary>
        /// Steps the switch selection up by one and applies the resulting time base by calling the
        /// change handler directly.
        /// </summary>
        private void tsZoomOutBut_Click(object sender, EventArgs e)
        {
            rotSwTimeBase.SetSel(rotSwTimeBase.GetSel() + 1);
            rotSwTimeBase_Changed(sender, null);
        }
        
        /// <summary>
        /// Maps the switch value, the nanoseconds between grid lines, to pixels per tick and ticks
        /// per line: 100 gives 20 ticks of 5 ns per line at 1 px each, 20 px per line. Each setting
        /// puts 20 or 25 px between lines, and the scroll steps grow with the time base.
        /// </summary>
        private void rotSwTimeBase_Changed(object sender, System.EventArgs e)
        {
            // Scroll steps in ticks; if the value matches no mark these defaults apply while
            // pixels_Tick and ticks_Line keep their previous values.
            int smallChange = 1;
            int largeChange = 10;

            if (rotSwTimeBase.SwValue() == 10)
            {
                pixels_Tick = 10;   
                ticks_Line = 2;   
                smallChange = 5;
                largeChange = 5 * 10;
            }
            else if (rotSwTimeBase.SwValue() == 25)
            {
                pixels_Tick = 5;   
                ticks_Line = 5;
                smallChange = 12;   
                largeChange = 5 * 5;
            }
            else if (rotSwTimeBase.SwValue() == 50)
            {
                pixels_Tick = 2;     
                ticks_Line = 10;
                smallChange = 25;
                largeChange = 5 * 50;
            }   
            else if (rotSwTimeBase.SwValue() == 100)
            { 
                pixels_Tick = 1;
                ticks_Line = 20; 
                smallChange = 50;
                largeChange = 5 * 100;
            }  
            else if (rotSwTimeBase.SwValue() == 500)
            {
                pixels_Tick = 0.25;
                ticks_Line = 100;
                smallChange = 250;
                largeChange = 5 * 500;
            }
            else if (rotSwTimeBase.SwValue() == 1000)
            {
                pixels_Tick = 0.1;
                ticks_Line = 200;
                smallChange = 500;
                largeChange = 5 * 1000;
            }   
            else if (rotSwTimeBase.SwValue() == 5000)
            { 
                pixels_Tick = 0.025;
                ticks_Line = 1000; 
                smallChange = 2500;
                largeChange = 5 * 5000;
            }

            // Applies the steps to every scroll bar inside each container that exists now. With
            // LargeChange set, user scrolling reaches at most Maximum - LargeChange + 1.
            for (int k = 0; k < this.tabPageGraphicalSetup.Controls.Count; k++)
            {
                if (this.tabPageGraphicalSetup.Controls[k] is Panel)
                {
                    for (int i = 0; i < this.tabPageGraphicalSetup.Controls[k].Controls.Count; i++)
                    {
                        if (this.tabPageGraphicalSetup.Controls[k].Controls[i] is ScrollBar)
                        {
                            ((ScrollBar)this.tabPageGraphicalSetup.Controls[k].Controls[i]).SmallChange = smallChange;
                            ((ScrollBar)this.tabPageGraphicalSetup.Controls[k].Controls[i]).LargeChange = largeChange;
                        }
                    }
                }
            }

            // Redraws every panel at the new scale, keeping each panel's first visible tick.
            InvalidatePanels();
        }
       
        /// <summary>
        /// Shared Scroll handler for all panel scroll bars; the jump-to-time controls also call it,
        /// with null args, after setting Value themselves.
        /// </summary>
        private void timeScrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            if (sender is ScrollBar)
            {
                // Value is in ticks and becomes the first visible tick; only this scroll bar's own
                // panel repaints.
                ScrollBar s = (ScrollBar)sender;

                ((OutputDispComponents)s.Tag).startTick = (ulong)((ScrollBar)sender).Value;
                ((OutputDispComponents)s.Tag).gPanel.Invalidate();
                activePanel =  ((OutputDispComponents)s.Tag).gPanel;
            }
        }

        // *****************************************************************************************
        private class OutputType
        {
            /// <summary>
            /// Wraps channel ioNdx of the shared I/O module array; its properties read the module
            /// on each access, so they reflect the module's current settings. controlBut stays null
            /// until SetBut.
            /// </summary>
            Button controlBut;

            legato_engine legatoEng;
            int ioNdx;
            IO_interface[] ioModules;

            /// <summary>
            /// Raised after an accepted wizard; when null, nothing is notified.
            /// </summary>
            OutputChangedDelegate outputChanged;

            public IO_interface io
            {
                get { return ioModules[ioNdx]; }
            }

            public string IoName
            {
                get { return ioModules[ioNdx].IoName(); }
            }


            /// <summary>
            /// Stores references only; the button is attached later through SetBut.
            /// </summary>
            public OutputType(legato_engine theLegatoEng, int theNdx, IO_interface[] theIoModules, OutputChangedDelegate theChangeEvent)
            {
                ioModules = theIoModules;
                legatoEng = theLegatoEng;
                ioNdx = theNdx;

                outputChanged = theChangeEvent;
            }

            public void SetBut(Button theBut)
            {
                // Setup the button
                controlBut = theBut;
                // Button text is the channel name, a line break and its description, the same form
                // the wizard and UpdateConfig write.
                controlBut.Text = IoName;
                controlBut.Text += "\n" + ioModules[ioNdx].IoDesc();
                controlBut.Click += new EventHandler(this.OutputSetup_Click);
            }


            /// <summary>
            /// Period in nanoseconds for a frequency in hertz, rounded: 10 MHz gives 100, 3 MHz
            /// gives 333.33, rounded to 333.
            /// </summary>
            public ulong ClockPeriod
            {
                get { return (ulong)Math.Round((1.0 / ioModules[ioNdx].OutputFreq()) * 1e9); }
            }

            /// <summary>
            /// A channel counts as enabled when its module is set as an output; drawing and all
            /// pattern editing skip the others.
            /// </summary>
            public bool Enabled
            {
                get { return ioModules[ioNdx].IsOutput(); }
            }

            public OutputModeType OutputMode
            {
                get { return ioModules[ioNdx].OutputMode(); }
            }

            /// <summary>
            /// Opens this channel's setup wizard modally; only an OK result refreshes the button
            /// text and notifies the owner.
            /// </summary>
            public void OutputSetup_Click(object sender, EventArgs e)
            {
                legato_output_wizard w = new legato_output_wizard();
                w.Setup(legatoEng, ioNdx, ioModules);
                DialogResult res = w.ShowDialog();

                if (res == DialogResult.OK)
                {
                    // Update Button with Configurations
                    controlBut.Text = ioModules[ioNdx].IoName();
                    controlBut.Text += "\n" + ioModules[ioNdx].IoDesc();

                    if (outputChanged != null)
                    {
                        outputChanged(this);
                    }
                }
            }

            /// <summary>
            /// Channels whose button was never attached are skipped; the button is enabled only for
            /// output channels.
            /// </summary>
            public void UpdateConfig()
            {
                if (controlBut != null)
                {
                    // Update Button with current Configurations
                    controlBut.Text = ioModules[ioNdx].IoName();
                    controlBut.Text += "\n" + ioModules[ioNdx].IoDesc();
                    controlBut.Enabled = ioModules[ioNdx].IsOutput();
                }
            }

            
        }

        /// <summary>
        /// Insert and remove delay act on a single point, so they are disabled when the menu
        /// follows a rectangle drag.
        /// </summary>
        private void cmMenu_Opening(object sender, CancelEventArgs e)
        {
            cmToggleMenuItem.Enabled = true;
            cmSetHighMenuItem.Enabled = true;
            cmSetLowMenuItem.Enabled = true;
            cmInsertDelayMenuItem.Enabled = !mouseData.hasDragged;
            cmRemoveDelayMenuItem.Enabled = !mouseData.hasDragged;
            cmClearMenuItem.Enabled = true;
        }

        /// <summary>
        /// Toggle from the context menu, using the press, drag and channel recorded in mouseData.
        /// </summary>
        private void cmToggleMenuItem_Click(object sender, EventArgs e)
        {
            // Tag was set by MouseUp to the view of the panel where the menu opened.
            OutputDispComponents op = (OutputDispComponents)cmMenu.Tag;
            ulong end_tick = op.startTick;
            
            // For a single click, acts on the tick under the press point. For a rectangle, toggles
            // once each cell from start to end on each channel whose band lies fully inside it.
            if (!mouseData.hasDragged)
            {
                if (mouseData.xStartCoord >= lftBord && 
                    mouseData.channelSel >= 0 &&
                    outputsList[mouseData.channelSel].OutputMode == OutputModeType.userDefined &&
                    outputsList[mouseData.channelSel].Enabled)
                {
                    // Same tick rule as a left click: with pixels_Tick 2, x 31 and startTick 0,
                    // floor(11 / 2) = 5, which is 25 ns.
                    ulong selTick = (ulong)(Math.Floor((mouseData.xStartCoord - lftBord) / pixels_Tick) + end_tick) * 5;

                    string err = outputsList[mouseData.channelSel].io.PatternNsCoarseToggle(selTick);

                    if (err != "")
                    {
                        MessageBox.Show(err, "Error setting pattern!", 
                                         MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }

                    InvalidatePanels();
                }
            }
            else
            {
                // A rectangle starting in the margin is clamped to the first visible tick.
                if (mouseData.xStartCoord < lftBord)
                {
                    mouseData.xStartCoord = (int)lftBord;
                }

                // A rectangle dragged leftwards gives tStart above tEnd, and then no tick is
                // changed.
                ulong tStart = (ulong)Math.Floor((mouseData.xStartCoord - lftBord) / pixels_Tick) + end_tick;
                ulong tEnd = (ulong)Math.Floor((mouseData.xEndCoord - lftBord) / pixels_Tick) + end_tick;

                for (int i = 0; i < outputsList.Length; i++)
                {
                    // A channel is included only when its whole band lies inside the rectangle,
                    // which also needs the drag to run from top to bottom.
                    if (mouseData.yStartCoord < yChanTop + yChanSpace * i + yChanOffset &&
                        mouseData.yEndCoord > yChanTop + yChanSpace * i + yChanOffset + yChanHeight &&
                        outputsList[i].OutputMode == OutputModeType.userDefined &&
                        outputsList[i].Enabled)
                    {
                        // A toggle acts on the whole 5-tick cell holding the time, TimeBaseNs 5 ns ticks.
                        ulong cellTicks = (ulong)outputsList[i].io.TimeBaseNs();
                        // Steps from tStart rounded down to a multiple of cellTicks: tStart 103
                        // with cellTicks 25 visits 100, 125, 150 and so on up to tEnd, toggling
                        // once at each.
                        for (ulong tick = tStart - tStart % cellTicks; tick <= tEnd; tick += cellTicks)
                        {
                            ulong selTick = tick * 5;

                            string err = outputsList[i].io.PatternNsCoarseToggle(selTick);

                            if (err != "")
                            {
                                MessageBox.Show(err, "Error setting pattern!",
                                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                                // The first error stops this channel only; the remaining channels
                                // are still processed.
                                break;
                            }
                        }
                    }
                }
                InvalidatePanels();
            }
        }


        /// <summary>
        /// Forces the level high at the press tick, or at every tick of a rectangle on each channel
        /// it fully covers.
        /// </summary>
        private void cmSetHighMenuItem_Click(object sender, EventArgs e)
        {
            OutputDispComponents op = (OutputDispComponents)cmMenu.Tag;
            ulong end_tick = op.startTick;

            if (!mouseData.hasDragged)
            {
                if (mouseData.xStartCoord >= lftBord &&
                    mouseData.channelSel >= 0 &&
                    outputsList[mouseData.channelSel].OutputMode == OutputModeType.userDefined &&
                    outputsList[mouseData.channelSel].Enabled)
                {
                    ulong selTick = (ulong)(Math.Floor((mouseData.xStartCoord - lftBord) / pixels_Tick) + end_tick) * 5;

                    string err = outputsList[mouseData.channelSel].io.PatternNsCoarseHiLo(selTick, true);

                    if (err != "")
                    {
                        MessageBox.Show(err, "Error setting pattern!",
                                         MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }

                    InvalidatePanels();
                }
            }
            else
            {
                if (mouseData.xStartCoord < lftBord)
                {
                    mouseData.xStartCoord = (int)lftBord;
                }

                ulong tStart = (ulong)Math.Floor((mouseData.xStartCoord - lftBord) / pixels_Tick) + end_tick;
                ulong tEnd = (ulong)Math.Floor((mouseData.xEndCoord - lftBord) / pixels_Tick) + end_tick;

                for (int i = 0; i < outputsList.Length; i++)
                {
                    if (mouseData.yStartCoord < yChanTop + yChanSpace * i + yChanOffset &&
                        mouseData.yEndCoord > yChanTop + yChanSpace * i + yChanOffset + yChanHeight &&
                        outputsList[i].OutputMode == OutputModeType.userDefined &&
                        outputsList[i].Enabled)
                    {
                        // One call per tick from tStart to tEnd: at the 5 uS setting, 100 px of
                        // rectangle spans 4,000 ticks.
                        for (ulong tick = tStart; tick <= tEnd; tick++)
                        {
                            ulong selTick = tick * 5;

                            string err = outputsList[i].io.PatternNsCoarseHiLo(selTick, true);

                            if (err != "")
                            {
                                MessageBox.Show(err, "Error setting pattern!",
                                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                                break;
                            }
                        }
                    }
                }
                InvalidatePanels();
            }
        }

        /// <summary>
        /// Forces the level low at the press tick, or at every tick of a rectangle on each channel
        /// it fully covers.
        /// </summary>
        private void cmSetLowMenuItem_Click(object sender, EventArgs e)
        {
            OutputDispComponents op = (OutputDispComponents)cmMenu.Tag;
            ulong end_tick = op.startTick;

            if (!mouseData.hasDragged)
            {
                if (mouseData.xStartCoord >= lftBord &&
                    mouseData.channelSel >= 0 &&
                    outputsList[mouseData.channelSel].OutputMode == OutputModeType.userDefined &&
                    outputsList[mouseData.channelSel].Enabled)
                {
                    ulong selTick = (ulong)(Math.Floor((mouseData.xStartCoord - lftBord) / pixels_Tick) + end_tick) * 5;

                    string err = outputsList[mouseData.channelSel].io.PatternNsCoarseHiLo(selTick, false);

                    if (err != "")
                    {
                        MessageBox.Show(err, "Error setting pattern!",
                                         MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }

                    InvalidatePanels();
                }
            }
            else
            {
                if (mouseData.xStartCoord < lftBord)
                {
                    mouseData.xStartCoord = (int)lftBord;
                }

                ulong tStart = (ulong)Math.Floor((mouseData.xStartCoord - lftBord) / pixels_Tick) + end_tick;
                ulong tEnd = (ulong)Math.Floor((mouseData.xEndCoord - lftBord) / pixels_Tick) + end_tick;

                for (int i = 0; i < outputsList.Length; i++)
                {
                    if (mouseData.yStartCoord < yChanTop + yChanSpace * i + yChanOffset &&
                        mouseData.yEndCoord > yChanTop + yChanSpace * i + yChanOffset + yChanHeight &&
                        outputsList[i].OutputMode == OutputModeType.userDefined &&
                        outputsList[i].Enabled)
                    {
                        // One call per tick, with the same per-channel error handling as the high
                        // case.
                        for (ulong tick = tStart; tick <= tEnd; tick++)
                        {
                            ulong selTick = tick * 5;

                            string err = outputsList[i].io.PatternNsCoarseHiLo(selTick, false);

                            if (err != "")
                            {
                                MessageBox.Show(err, "Error setting pattern!",
                                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                                break;
                            }
                        }
                    }
                }
                InvalidatePanels();
            }
        }

        /// <summary>
        /// Asks for a delay in microseconds and shifts the channel's pattern out from the press
        /// point by that amount.
        /// </summary>
        private void cmInsertDelayMenuItem_Click(object sender, EventArgs e)
        {
            OutputDispComponents op = (OutputDispComponents)cmMenu.Tag;
            ulong end_tick = op.startTick;

            if (mouseData.xStartCoord >= lftBord &&
                mouseData.channelSel >= 0 &&
                outputsList[mouseData.channelSel].OutputMode == OutputModeType.userDefined &&
                outputsList[mouseData.channelSel].Enabled)
            {
                // Press point in ticks, floored as for a toggle; it is multiplied by 5 ns only
                // when passed on.
                ulong selTickStartEdge = (ulong)Math.Floor((mouseData.xStartCoord - lftBord) / pixels_Tick) + end_tick;

                // inserting a delay of x uS will increase the output period by x uS

                InputBox.InputBoxResult result = Com.Ixtabex.InputBox.ShowDialog("Delay time (uS):",
                                                                                    "Enter delay",
                                                                                    "0",
                                                                                    new Com.Ixtabex.InputBox.ValidatorDelegate(ValidateTickNumber),
                                                                                    -1, -1, 200
                                                                                    );

                // ValidateTickNumber has already rejected text that is not a number or is zero or
                // less.
                if (result.Result == DialogResult.OK)
                {
                    // Microseconds to ticks: 1.5 uS is 1500 ns, 300 ticks, passed on as 1500 ns.
                    ulong tickOps = (ulong)Math.Round(Convert.ToDouble(result.Text) * 1e3 / nanoSec_Tick);

                    outputsList[mouseData.channelSel].io.PatternNsShiftFineOut(selTickStartEdge * nanoSec_Tick, tickOps * nanoSec_Tick);

                    InvalidatePanels();
                }
            }
        }

        private void cmRemoveDelayMenuItem_Click(object sender, EventArgs e)
        {
            // Removing a delay of x uS will decrease the output period by x uS
            // If this removes events, then you will be asked to confirm
            // removing the events

            OutputDispComponents op = (OutputDispComponents)cmMenu.Tag;
            // Only the press point is used; a rectangle cannot reach here because the item is
            // disabled after a drag.
            ulong end_tick = op.startTick;

            if (mouseData.xStartCoord >= lftBord &&
                mouseData.channelSel >= 0 &&
                outputsList[mouseData.channelSel].OutputMode == OutputModeType.userDefined &&
                outputsList[mouseData.channelSel].Enabled)
            {
                // Press point in ticks, floored as for a toggle.
                ulong selTickStartEdge = (ulong)Math.Floor((mouseData.xStartCoord - lftBord) / pixels_Tick) + end_tick;

                InputBox.InputBoxResult result = Com.Ixtabex.InputBox.ShowDialog("Delay time (uS):",
                                                                                    "Enter delay",
                                                                                    "0",
                                                                                    new Com.Ixtabex.InputBox.ValidatorDelegate(ValidateTickNumber),
                                                                                    -1, -1, 200
                                                                                    );

                if (result.Result == DialogResult.OK)
                {
                    // Before shifting, each tick of the removed span is probed for an event, 400
                    // probes for 2 uS. The first event found asks once: OK proceeds with the
                    // removal, Cancel leaves the pattern unchanged.
                    ulong tickOps = (ulong)Math.Round(Convert.ToDouble(result.Text) * 1e3 / nanoSec_Tick);

                    // Check if this will remove any pulses
                    
                    for (ulong t = selTickStartEdge; t < (selTickStartEdge + tickOps); t++)
                    {
                        bool tickEvent;

                        if (outputsList[mouseData.channelSel].io.PatternNsIsEvent(t * nanoSec_Tick, out tickEvent))
                        {
                            DialogResult res = MessageBox.Show("The selected period will result in events being deleted from this channel.\n\rDo you wish to continue?",
                                                               "Warning",
                                                               MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);

                            if (res == DialogResult.OK)
                            {
                                break;
                            }
                            else
                            {
                                return;
                            }
                        }
                    }

                    // Shifts the pattern in by the same span, both values in nanoseconds.
                    string err = outputsList[mouseData.channelSel].io.PatternNsShiftFineIn(selTickStartEdge * nanoSec_Tick, tickOps * nanoSec_Tick);

                    if (err != "")
                    {
                        MessageBox.Show(err, "Error setting pattern!", 
                                         MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }

                    InvalidatePanels();
                }
            }
        }

        /// <summary>
        /// Removes every event of the channel under the press, then refreshes the buttons and
        /// panels.
        /// </summary>
        private void cmClearMenuItem_Click(object sender, EventArgs e)
        {
            OutputDispComponents op = (OutputDispComponents)cmMenu.Tag;
            ulong end_tick = op.startTick;

            if (mouseData.xStartCoord >= lftBord &&
                mouseData.channelSel >= 0 &&
                outputsList[mouseData.channelSel].OutputMode == OutputModeType.userDefined &&
                outputsList[mouseData.channelSel].Enabled)
            {
                outputsList[mouseData.channelSel].io.PatternEventsClear();
                UpdateConfig();
                InvalidatePanels();
                
            }
        }

        /// <summary>
        /// Makes the press time, in nanoseconds, the channel's repeat point.
        /// </summary>
        private void cmRepeatMenuItem_Click(object sender, EventArgs e)
        {
            OutputDispComponents op = (OutputDispComponents)cmMenu.Tag;
            ulong end_tick = op.startTick;

            if (mouseData.xStartCoord >= lftBord &&
                mouseData.channelSel >= 0 &&
                outputsList[mouseData.channelSel].OutputMode == OutputModeType.userDefined &&
                outputsList[mouseData.channelSel].Enabled)
            {
                ulong selTick = (ulong)(Math.Floor((mouseData.xStartCoord - lftBord) / pixels_Tick) + end_tick) * 5;

                outputsList[mouseData.channelSel].io.PatternEventsSetRepeat(selTick);
                UpdateConfig();
                InvalidatePanels();
            }
        }

        /// <summary>
        /// A repeat point of 0 turns repeating off for the channel under the press.
        /// </summary>
        private void cmRepeatClearMenuItem_Click(object sender, EventArgs e)
        {
            OutputDispComponents op = (OutputDispComponents)cmMenu.Tag;

            if (mouseData.xStartCoord >= lftBord &&
                mouseData.channelSel >= 0 &&
                outputsList[mouseData.channelSel].OutputMode == OutputModeType.userDefined &&
                outputsList[mouseData.channelSel].Enabled)
            {
                outputsList[mouseData.channelSel].io.PatternEventsSetRepeat(0);
                UpdateConfig();
                InvalidatePanels();
            }
        }


        private bool ValidateTickNumber(Object sender, ref String theText)
        {
            double newVal;

            try
            {
                newVal = Convert.ToDouble(theText);
            }
            catch
            {
                MessageBox.Show("Please enter a valid number");
                return false;
            }

            if (newVal <= 0)
            {
                MessageBox.Show("Please enter a positive value");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Leaving the menu after a rectangle drag cancels the rectangle: the flags are cleared,
        /// the reversible frame is drawn once more with the stored corners to take it off the
        /// screen, and the menu closes.
        /// </summary>
        private void cmMenu_MouseLeave(object sender, EventArgs e)
        {
            if (mouseData.hasDragged)
            {
                // Mouse had dragged while menu was up, and now it has left the menu
                // So we will cancel the drag

                mouseData.hasDragged = false;
                mouseData.draggingRect = false;
                mouseData.draggingEdge = false;

                ControlPaint.DrawReversibleFrame(new Rectangle(mouseData.offsetCoord.X + mouseData.xStartCoord,
                                                                mouseData.offsetCoord.Y + mouseData.yStartCoord,
                                                                mouseData.xEndCoord - mouseData.xStartCoord,
                                                                mouseData.yEndCoord - mouseData.yStartCoord),
                                                                Color.Transparent, FrameStyle.Dashed);

                cmMenu.Close();
            }
        }

        private void tabControl1_Selected(object sender, TabControlEventArgs e)
        {
        }

        private void tabControl1_Selecting(object sender, TabControlCancelEventArgs e)
        {
        }



        /// <summary>
        /// Entering the table tab rebuilds the table from the current patterns; changes flow back
        /// through outputGrid_Leave.
        /// </summary>
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (tabControl1.SelectedTab == tabPageListSetup)
            {
                TabPageList_Fill();
            }
        }
       
        /// <summary>
        /// Returns the active panel to tick 0 and repaints it through the scroll handler.
        /// </summary>
        private void patternSetDispTimeZeroBut_Click(object sender, EventArgs e)
        {
            ScrollBar s = ((OutputDispComponents)activePanel.Tag).sBar;
            s.Value = 0;
            timeScrollBar_Scroll(s, null);
        }

        /// <summary>
        /// Enter in the time box acts like the Go button.
        /// </summary>
        private void patternSetDispTimeText_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                patternSetDispTimeBut_Click(sender, null);
            }
        }

        /// <summary>
        /// Parses the jump time, rewrites the box in a normal form and scrolls the active panel to
        /// that time.
        /// </summary>
        private void patternSetDispTimeBut_Click(object sender, EventArgs e)
        {
            string temp = patternSetDispTimeText.Text;
            temp = temp.ToLower();

            string num = "";
            string dataDisp = "#0";
            int multFact = 1;
            string trueUnits = "";
            double trueValue = 0;

            // Digits and dots up to the first letter form the number; signs and spaces are
            // skipped, so a negative entry is taken as positive.
            for (int k = 0; k < temp.Length; k++)
            {
                if ((temp[k]>='0' && temp[k]<='9') || temp[k]=='.')
                {
                    num = num + temp[k];
                }

                if (temp[k] >= 'a' && temp[k] <= 'z')
                {
                    break;
                }
            }

            // All letters anywhere in the text form the unit.
            for (int k = 0; k < temp.Length; k++)
            {
                if (temp[k] >= 'a' && temp[k] <= 'z')
                {
                    trueUnits = trueUnits + temp[k];
                }
            }

            // Units are tried in the order n, u, m, s, so ns means nanoseconds and us
            // microseconds; no unit means nanoseconds. For m the typed letters stay as the
            // displayed unit.
            if (trueUnits.Contains("n"))
            {
                dataDisp = "#0";
                multFact = 1;
                trueUnits = "nS";
            }
            else if (trueUnits.Contains("u"))
            {
                dataDisp = "#0.00";
                multFact = 1000;
                trueUnits = "uS";
            }
            else if (trueUnits.Contains("m"))
            {
                dataDisp = "#0.00000";
                multFact = 1000000;
            }
            else if (trueUnits.Contains("s"))
            {
                dataDisp = "#0.00000000";
                multFact = 1000000000;
                trueUnits = "S";
            }
            else
            {
                dataDisp = "#0";
                multFact = 1;
                trueUnits = "nS";
            }

            // A number that does not parse, including an empty one, becomes 0.
            try
            {
                trueValue = Convert.ToDouble(num);
            }
            catch
            {
                trueValue = 0;
            }

            // 12.5 us is rewritten as 12.50 uS, becomes 12500 ns and then 2500 ticks.
            patternSetDispTimeText.Text = (trueValue).ToString(dataDisp) + " " + trueUnits;

            trueValue *= multFact;
            trueValue /= nanoSec_Tick;

            ScrollBar s = ((OutputDispComponents)activePanel.Tag).sBar;
            
            // Clamped to the scroll maximum of 10,000,000 ticks, 50 ms; the int cast then drops
            // any fraction of a tick.
            if (trueValue > s.Maximum)
            {
                trueValue = s.Maximum;
            }

            s.Value = (int)trueValue;
            timeScrollBar_Scroll(s, null);
        }

        /// <summary>
        /// Shows a save dialog opened in the shared data directory and filtered to XML files.
        /// </summary>
        private void tsFileSaveBut_Click(object sender, EventArgs e)
        {
            CommonSettings commonSetting = CommonSettings.Instance;

            SaveFileDialog saveDialog = new SaveFileDialog();
            saveDialog.InitialDirectory = commonSetting.DataDir;
            saveDialog.Filter = "XML file (*.xml)|*.xml";


            saveDialog.ShowDialog();
        }

        /// <summary>
        /// Shows an open dialog opened in the shared data directory and filtered to XML files.
        /// </summary>
        private void tsFileOpenBut_Click(object sender, EventArgs e)
        {
            CommonSettings commonSetting = CommonSettings.Instance;

            OpenFileDialog openDialog = new OpenFileDialog();
            openDialog.InitialDirectory = commonSetting.DataDir;
            openDialog.Filter = "XML file (*.xml)|*.xml";

            openDialog.ShowDialog();
        }

        /// <summary>
        /// Builds the table by merging all channels' event lists in time order. Each pass finds the
        /// earliest pending event across channels, advances every channel with an event at that
        /// time and adds one row with each channel's level after it, so simultaneous events share a
        /// row and a table with no events stays empty.
        /// </summary>
        private void TabPageList_Fill()
        {
            TempChannelDataStruct[] tempChannelData = new TempChannelDataStruct[outputsList.Length];
            ulong nextTickCommonScale = 0;

            // Red for High, lime for Low and silver for channels that cannot be edited, also while
            // the row is selected.
            onStyle.BackColor = Color.Red;
            onStyle.SelectionBackColor = Color.Red;
            offStyle.BackColor = Color.Lime;
            offStyle.SelectionBackColor = Color.Lime;
            disStyle.BackColor = Color.Silver;
            disStyle.SelectionBackColor = Color.Silver;


            for (int i = 0; i < tempChannelData.Length; i++)
            {
                tempChannelData[i].eventPointer = 0;
                // Levels start at each channel's initial state; rows appear only at event times,
                // so the initial levels get no row of their own.
                tempChannelData[i].currentOutputState = outputsList[i].io.OutputInitialState();
                tempChannelData[i].nextTickCommonScale = ulong.MaxValue;
            }

            outputGrid.Rows.Clear();
            
            do
            {
                for (int i = 0; i < outputsList.Length; i++)
                {
                    if (tempChannelData[i].eventPointer < outputsList[i].io.PatternEventCount())
                    {
                        EventType nextEvent = outputsList[i].io.PatternEvent(tempChannelData[i].eventPointer);
                        // Event ticks scale to 5 ns ticks the same way as in panel1_Paint.
                        tempChannelData[i].nextTickCommonScale = nextEvent.tick * (ulong)(outputsList[i].io.TimeBaseNs() / nanoSec_Tick);
                    }
                    else
                    {
                        tempChannelData[i].nextTickCommonScale = ulong.MaxValue;
                    } 
                }

                nextTickCommonScale = ulong.MaxValue;
                
                for (int i = 0; i < tempChannelData.Length; i++)
                {
                    if (nextTickCommonScale > tempChannelData[i].nextTickCommonScale)
                    {
                        nextTickCommonScale = tempChannelData[i].nextTickCommonScale;
                    }
                }

                // ulong.MaxValue means every channel is exhausted, which ends the loop.
                if (nextTickCommonScale < ulong.MaxValue)
                {
                    for (int i = 0; i < outputsList.Length; i++)
                    {
                        if (tempChannelData[i].eventPointer < outputsList[i].io.PatternEventCount())
                        {
                            EventType nextEvent = outputsList[i].io.PatternEvent(tempChannelData[i].eventPointer);
                            ulong tickCommonScale = nextEvent.tick * (ulong)(outputsList[i].io.TimeBaseNs() / nanoSec_Tick);

                            // Matching is done on the common tick, so channels with different time
                            // bases share a row whenever their times coincide.
                            if (tickCommonScale == nextTickCommonScale)
                            {
                                if (nextEvent.tickEvent)
                                {
                                    tempChannelData[i].currentOutputState = true;
                                }
                                else
                                {
                                    tempChannelData[i].currentOutputState = false;
                                }

                                // The channel holding the minimum always matches, so each pass
                                // advances at least one pointer.
                                tempChannelData[i].eventPointer++;
                            }
                        }
                    }

                    // Cycle number and time in microseconds to three places: tick 250 shows 1.250.
                    int CurrentRow = outputGrid.Rows.Add(nextTickCommonScale.ToString(), (nextTickCommonScale * (double)nanoSec_Tick / 1000.0).ToString("#0.000"));
                    string bitData = "";

                    for (int i = 0; i < outputsList.Length; i++)
                    {
                        // Clock and disabled channels still advance through their events above but
                        // show N/A and X.
                        if (outputsList[i].OutputMode == OutputModeType.userDefined && outputsList[i].Enabled)
                        {
                            if (tempChannelData[i].currentOutputState)
                            {
                                outputGrid.Rows[CurrentRow].Cells[i + 3].Style = onStyle;
                                outputGrid.Rows[CurrentRow].Cells[i + 3].Value = "High";

                                bitData = bitData + "1";
                            }
                            else
                            {
                                outputGrid.Rows[CurrentRow].Cells[i + 3].Style = offStyle;
                                outputGrid.Rows[CurrentRow].Cells[i + 3].Value = "Low";

                                bitData = bitData + "0";
                            }
                        }
                        else
                        {
                            outputGrid.Rows[CurrentRow].Cells[i + 3].Style = disStyle;
                            outputGrid.Rows[CurrentRow].Cells[i + 3].Value = "N/A";
                            bitData = bitData + "X";
                        }
                    }

                    // The bit pattern lists channels in index order: with channel 2 disabled, 1X0
                    // means high, not editable, low.
                    outputGrid.Rows[CurrentRow].Cells[2].Value = bitData;
                }
            }
            while (nextTickCommonScale < ulong.MaxValue);

            // Sorts by cycle through outputGrid_SortCompare.
            outputGrid.Sort(outputGrid.Columns[0], ListSortDirection.Ascending);
        }

        /// <summary>
        /// Leaving the table writes it back into the patterns.
        /// </summary>
        private void outputGrid_Leave(object sender, EventArgs e)
        {
            TabPageList_Read();
        }

        /// <summary>
        /// Rebuilds the events of every enabled user-defined output from the table, so on leaving
        /// the grid the table replaces their patterns; a repeating one keeps its repeat point. Rows are walked in their current order, which RequestSort keeps
        /// ascending by cycle. Each channel starts from its initial state, and an event is added
        /// only where the channel's level differs from the row before. Rows with an empty cycle
        /// cell, such as the new-row placeholder, are skipped.
        /// </summary>
        private void TabPageList_Read()
        {
            // Clear all events
            for (int i = 0; i < outputsList.Length; i++)
            {
                 // Clock and disabled channels keep their patterns untouched.
                 if (outputsList[i].OutputMode != OutputModeType.userDefined || !outputsList[i].Enabled)
                     continue;
                 // The repeat point is read before the clear, taken as the last event's time in
                 // nanoseconds: tick 40 with TimeBaseNs 25 gives 1000 ns.
                 ulong repeatNs = 0;
                 if (outputsList[i].io.PatternEmptyMode() == legato_engine.PatternEmptyBehavour.emptyLoopBack && outputsList[i].io.PatternEventCount() > 0)
                     repeatNs = outputsList[i].io.PatternEvent(outputsList[i].io.PatternEventCount() - 1).tick * (ulong)outputsList[i].io.TimeBaseNs();
                 outputsList[i].io.PatternEventsClear();

                 // State is the level written so far; a row with the same level as the one before
                 // adds no event.
                 bool State = outputsList[i].io.OutputInitialState();

                 for (int j = 0; j < outputGrid.RowCount; j++)
                 {
                     if (outputGrid.Rows[j].Cells[0].Value != null)
                     {
                         bool TSTState = (outputGrid.Rows[j].Cells[i+3].Value.ToString() == "High");

                         if (State != TSTState)
                         {
                              // Cycle in 5 ns ticks back to the channel's own ticks, truncated:
                              // 252 ticks is 1260 ns, which at TimeBaseNs 25 is 50.4 and becomes
                              // tick 50.
                              ulong tTick = Convert.ToUInt64(outputGrid.Rows[j].Cells[0].Value.ToString());
                              
                              tTick = (ulong)((double)tTick * nanoSec_Tick / (double)(outputsList[i].io.TimeBaseNs()));

                              outputsList[i].io.PatternEventAdd(tTick, TSTState);
                              State = TSTState;
                         }
                     }
                 }
                 // Restores the repeat point that PatternEventsClear removed.
                 if (repeatNs > 0)
                     outputsList[i].io.PatternEventsSetRepeat(repeatNs);
            }
        }

        /// <summary>
        /// Saves the text before editing so that a bad entry can be undone.
        /// </summary>
        private void outputGrid_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            outputGridInitialString = (string)outputGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
        }

        /// <summary>
        /// An edit of column 0 or 1 keeps the other in step and re-sorts the rows; an edit of
        /// column 2 redraws the row's channel cells.
        /// </summary>
        private void outputGrid_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == 0)
            {
                ulong tickTime;

                try
                {
                    // The cycle must parse as an unsigned integer; its time is cycle * 5 ns shown
                    // in microseconds.
                    tickTime = Convert.ToUInt64(outputGrid.Rows[e.RowIndex].Cells[0].Value);
                    outputGrid.Rows[e.RowIndex].Cells[0].Value = tickTime.ToString();
                    outputGrid.Rows[e.RowIndex].Cells[1].Value = (tickTime * (double)nanoSec_Tick / 1e3).ToString("#0.000");

                    // A row with no bit pattern yet, such as one just typed into the new row, gets
                    // every editable channel set Low.
                    if (outputGrid.Rows[e.RowIndex].Cells[2].Value == null)
                    {
                        BitStringToOutputs(e.RowIndex);
                    }
                }
                catch
                {
                    // Bad input puts the old text back.
                    outputGrid.Rows[e.RowIndex].Cells[0].Value = outputGridInitialString;
                }
                
                // The sort is posted with BeginInvoke so it runs after this edit event has
                // finished rather than reordering rows inside it.
                this.BeginInvoke(new RequestSortDelegate(RequestSort));

            }
            else if (e.ColumnIndex == 1)
            {
                double tickTime;

                try
                {
                    tickTime = Convert.ToDouble(outputGrid.Rows[e.RowIndex].Cells[1].Value);
                    tickTime *= 1e3;
                    // Time rounds to whole ticks: 1.2344 uS is 1234.4 ns, 246.88 ticks, rounded to
                    // 247, so cycle 247 and time 1.235.
                    tickTime = Math.Round((double)(tickTime / nanoSec_Tick)) * nanoSec_Tick;
                    outputGrid.Rows[e.RowIndex].Cells[0].Value = (tickTime / nanoSec_Tick).ToString();
                    outputGrid.Rows[e.RowIndex].Cells[1].Value = (tickTime / 1e3).ToString("#0.000");

                    if (outputGrid.Rows[e.RowIndex].Cells[2].Value == null)
                    {
                        BitStringToOutputs(e.RowIndex);
                    }
                }
                catch
                {
                    // Bad input puts the old text back.
                    outputGrid.Rows[e.RowIndex].Cells[1].Value = outputGridInitialString;
                }

                this.BeginInvoke(new RequestSortDelegate(RequestSort));
            }
            else if (e.ColumnIndex == 2)
            {
                // A typed bit pattern sets the channel cells; the typed text stays as entered.
                BitStringToOutputs(e.RowIndex);
            }
        }

        /// <summary>
        /// Sets a row's channel cells from its bit pattern: character i drives channel i, 1 means
        /// High and any other character Low for editable channels, and the cells of other channels
        /// become N/A.
        /// </summary>
        private void BitStringToOutputs(int theRowNdx)
        {
            string bitString = "";

            if (outputGrid.Rows[theRowNdx].Cells[2].Value != null)
            {
                bitString = outputGrid.Rows[theRowNdx].Cells[2].Value.ToString();
            }

            // Short patterns are padded with zeros on the left: 101 with five channels becomes
            // 00101. Characters beyond the channel count are ignored.
            while (bitString.Length < outputsList.Length)
            {
                bitString = "0" + bitString;
            }
            
            for (int i = 0; i < outputsList.Length; i++)
            {
                if (outputsList[i].OutputMode == OutputModeType.userDefined && outputsList[i].Enabled)
                {
                    if (bitString[i] == '1')
                    {
                        outputGrid.Rows[theRowNdx].Cells[3 + i].Style = onStyle;
                        outputGrid.Rows[theRowNdx].Cells[3 + i].Value = "High";
                    }
                    else
                    {
                        outputGrid.Rows[theRowNdx].Cells[3 + i].Style = offStyle;
                        outputGrid.Rows[theRowNdx].Cells[3 + i].Value = "Low";
                    }
                }
                else
                {
                    outputGrid.Rows[theRowNdx].Cells[i + 3].Style = disStyle;
                    outputGrid.Rows[theRowNdx].Cells[i + 3].Value = "N/A";
                }
            }

            // The pattern is written back only when the cell was empty, so a typed pattern is not
            // replaced by its padded form.
            if (outputGrid.Rows[theRowNdx].Cells[2].Value == null)
            {
                outputGrid.Rows[theRowNdx].Cells[2].Value = bitString;
            }
        }

        /// <summary>
        /// Double-clicking a channel cell flips it between High and Low, only on existing rows of
        /// editable channels, then rebuilds the row's bit pattern from all of its channel cells.
        /// </summary>
        private void outputGrid_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex >= 0 &&
                 !outputGrid.Rows[e.RowIndex].IsNewRow &&
                 e.ColumnIndex >= 3 &&
                 outputsList[e.ColumnIndex - 3].OutputMode == OutputModeType.userDefined && 
                 outputsList[e.ColumnIndex - 3].Enabled)
            {
                int RowNdx = e.RowIndex;

                if (outputGrid.Rows[RowNdx].Cells[e.ColumnIndex].Value.ToString() == "High")
                {
                    outputGrid.Rows[RowNdx].Cells[e.ColumnIndex].Style = offStyle;
                    outputGrid.Rows[RowNdx].Cells[e.ColumnIndex].Value = "Low";
                }
                else
                {
                    outputGrid.Rows[RowNdx].Cells[e.ColumnIndex].Style = onStyle;
                    outputGrid.Rows[RowNdx].Cells[e.ColumnIndex].Value = "High";
                }

                string bitString = "";

                for (int i = 0; i < outputsList.Length; i++)
                {
                    if (outputsList[i].OutputMode == OutputModeType.userDefined && outputsList[i].Enabled)
                    {
                        if (outputGrid.Rows[RowNdx].Cells[i + 3].Value.ToString() == "High")
                        {
                            bitString = bitString + "1";
                        }
                        else
                        {
                            bitString = bitString + "0";
                        }
                    }
                    else
                    {
                        bitString = bitString + "X";
                    }
                }

                outputGrid.Rows[RowNdx].Cells[2].Value = bitString;
            }
        }

        /// <summary>
        /// Orders rows by cycle; called through BeginInvoke after a cycle or time edit.
        /// </summary>
        private void RequestSort()
        {
            outputGrid.Sort(outputGrid.Columns[0], ListSortDirection.Ascending);
        }

        /// <summary>
        /// Column 0 compares numerically, so 20 sorts before 100 where text order would put 100
        /// first; other columns keep the grid's default comparison.
        /// </summary>
        private void outputGrid_SortCompare(object sender, DataGridViewSortCompareEventArgs e)
        {
            
            if(e.Column.Index == 0)
            {
                // Compare the initial tick values
                ulong Tick1 = Convert.ToUInt64(e.CellValue1.ToString());
                ulong Tick2 = Convert.ToUInt64(e.CellValue2.ToString());

                if (Tick1 > Tick2)
                {
                    e.SortResult = 1;
                }
                else if (Tick1 < Tick2)
                {
                    e.SortResult = -1;
                }
                else
                {
                    e.SortResult = 0;
                }

                e.Handled = true;
            }
        }

        /// <summary>
        /// Spreads the width left after column 0 and 20 px over the other columns, never below each
        /// column's minimum: width 574, column 0 at 80 and four channels give (574 - 80 - 20) / 6 =
        /// 79 px.
        /// </summary>
        private void outputGrid_Resize(object sender, EventArgs e)
        {
            if (busyInitialising)
            {
                return;
            }

            // Skipped until Setup has built the columns and the channel list.
            if (outputGrid.Columns.Count > 0 && outputsList != null)
            {
                int colWth = (outputGrid.Width -  outputGrid.Columns[0].Width - 20) / (outputsList.Length + 2);

                for (int k = 1; k < outputGrid.Columns.Count; k++)
                {
                    outputGrid.Columns[k].Width = Math.Max(colWth, outputGrid.Columns[k].MinimumWidth);
                }
            }
        }

  
    }
}
