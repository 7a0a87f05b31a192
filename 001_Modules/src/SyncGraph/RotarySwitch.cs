/*
 * Draws a rotary selector: labelled marks spaced evenly round a circle, with a knob at the
 * selected mark. ReGenBackBit renders the fixed parts (optional edge lines, two-tone rim, ticks,
 * labels) once into an off-screen bitmap and stores each mark's angle and the dial geometry. The
 * Paint handler copies that bitmap and draws the knob on top. A left-button press or drag picks
 * the mark nearest the pointer's angle, and SetValue picks the mark nearest a number. AddMark and
 * ClearMarks only repaint, so BuildImage must follow them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace SyncGraph
{
    public class RotarySwitch : UserControl
    {
        private Container components;
        public delegate void SwChangedEventHandler(object sender, EventArgs e);
        private Bitmap backBitmap;
        private Graphics backGraphic;
        private List<RotarySwitch.DialSettings> dialSettings;

        /// <summary>
        /// Radius and centre are set by ReGenBackBit and reused by painting and mouse handling, so
        /// both depend on it having run at the current size.
        /// </summary>
        private float dialRadius;

        private float centX;

        private float centY;

        /// <summary>
        /// Edge lines are drawn only when the bitmap is rebuilt, so a change to a Border flag shows
        /// only after BuildImage or a resize.
        /// </summary>
        private bool borderLeft;

        private bool borderRight;

        private bool borderTop;

        private bool borderBot;

        private int selectedTick;

        /// <summary>
        /// The value last asked for through SetValue, which may lie between marks. SetSel and mouse
        /// selection overwrite it with the chosen mark's value.
        /// </summary>
        private double rawValue;

        private RotarySwitch.SwChangedEventHandler Change;

        public bool BorderLeft
        {
            get
            {
                return this.borderLeft;
            }
            set
            {
                this.borderLeft = value;
            }
        }
        public bool BorderRight
        {
            get
            {
                return this.borderRight;
            }
            set
            {
                this.borderRight = value;
            }
        }
        public bool BorderTop
        {
            get
            {
                return this.borderTop;
            }
            set
            {
                this.borderTop = value;
            }
        }
        public bool BorderBot
        {
            get
            {
                return this.borderBot;
            }
            set
            {
                this.borderBot = value;
            }
        }
        /// <summary>
        /// Raised with null EventArgs: by SetValue whenever any mark exists, and by the mouse only
        /// when the mark changes. SetSel never raises it.
        /// </summary>
        public event SwChangedEventHandler Changed
        {
            add
            {
                this.Change += value;
            }
            remove
            {
                this.Change -= value;
            }
        }
        /// <summary>
        /// Keeps the Resize handler from rebuilding the bitmap until the constructor has created
        /// the mark list and built the first bitmap itself.
        /// </summary>
        private bool busyInitialising = true;
        /// <summary>
        /// Starts with five marks whose values repeat (1, 10, 100, 1, 10) and selects the first.
        /// The bitmap is built at the designer size so the first paint has something to copy.
        /// </summary>
        public RotarySwitch()
        {
            this.InitializeComponent();
            base.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.BackColor = Color.Transparent;
            this.dialSettings = new List<RotarySwitch.DialSettings>(5);
            this.ClearMarks();
            this.AddMark("1", 1.0);
            this.AddMark("2", 10.0);
            this.AddMark("3", 100.0);
            this.AddMark("4", 1.0);
            this.AddMark("5", 10.0);
            this.selectedTick = 0;
            this.rawValue = 1.0;
            this.ReGenBackBit();
            this.busyInitialising = false;
        }
        public int GetSel()
        {
            return this.selectedTick;
        }
        /// <summary>
        /// Returns 0.0 when the selection no longer points into the list, for example after
        /// ClearMarks.
        /// </summary>
        public double SwValue()
        {
            double result;
            if (this.selectedTick >= 0 && this.selectedTick < this.dialSettings.Count)
            {
                result = this.dialSettings[this.selectedTick].dialValue;
            }
            else
            {
                result = 0.0;
            }
            return result;
        }
        public double RawValue()
        {
            return this.rawValue;
        }
        /// <summary>
        /// Clamps the index into the list: 9 with five marks becomes 4, and -2 becomes 0, as does
        /// anything with no marks. Updates rawValue and repaints without raising Changed.
        /// </summary>
        public bool SetSel(int targetTick)
        {
            if (targetTick >= this.dialSettings.Count)
            {
                targetTick = this.dialSettings.Count - 1;
            }
            if (targetTick < 0)
            {
                targetTick = 0;
            }
            this.selectedTick = targetTick;
            this.rawValue = this.SwValue();
            base.Invalidate();
            return true;
        }
        /// <summary>
        /// With marks 1, 10, 100, 1, 10, SetValue(30) gives distances 29, 20, 70, 29, 20 and keeps
        /// index 1, since a later equal distance does not replace it. RawValue then returns 30 and
        /// SwValue 10. With no marks it returns false, though rawValue has already changed.
        /// </summary>
        public bool SetValue(double targetValue)
        {
            this.rawValue = targetValue;
            double bestDistance = double.MaxValue;
            int bestTick = -1;
            for (int i = 0; i < this.dialSettings.Count; i++)
            {
                if (bestDistance > Math.Abs(this.dialSettings[i].dialValue - targetValue))
                {
                    bestDistance = Math.Abs(this.dialSettings[i].dialValue - targetValue);
                    bestTick = i;
                }
            }
            bool result;
            if (bestTick >= 0)
            {
                this.selectedTick = bestTick;
                base.Invalidate();
                if (this.Change != null)
                {
                    this.Change(this, null);
                }
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// The Graphics that draws into the bitmap is released before the bitmap itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            if (disposing && this.backGraphic != null)
            {
                this.backGraphic.Dispose();
                this.backGraphic = null;
            }
            if (disposing && this.backBitmap != null)
            {
                this.backBitmap.Dispose();
                this.backBitmap = null;
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            base.SuspendLayout();
            base.Name = "RotarySwitch";
            base.Size = new Size(143, 139);
            this.MouseDown += new MouseEventHandler(this.RotarySwitch_MouseDown);
            this.MouseMove += new MouseEventHandler(this.RotarySwitch_MouseMove);
            base.Resize += new EventHandler(this.RotarySwitch_Resize);
            this.Paint += new PaintEventHandler(this.RadioDial_Paint);
            base.ResumeLayout(false);
        }
        /// <summary>
        /// The only place mark angles are written, so marks added or cleared since the last call
        /// are not placed until this runs.
        /// </summary>
        private void ReGenBackBit()
        {
            if (this.backGraphic != null)
            {
                this.backGraphic.Dispose();
            }
            if (this.backBitmap != null)
            {
                this.backBitmap.Dispose();
            }
            this.backBitmap = new Bitmap(base.Width, base.Height);
            this.backGraphic = Graphics.FromImage(this.backBitmap);
            this.backGraphic.Clear(Color.Transparent);
            if (this.dialSettings.Count == 0)
            {
                return;
            }
            // The widest label, and the font height if any label is non-empty, set how much room
            // is kept outside the circle.
            float widestLabel = 0f;
            float labelHeight = 0f;
            for (int i = 0; i < this.dialSettings.Count; i++)
            {
                if (widestLabel < this.backGraphic.MeasureString(this.dialSettings[i].dialLabel, this.Font).Width)
                {
                    widestLabel = this.backGraphic.MeasureString(this.dialSettings[i].dialLabel, this.Font).Width;
                }
                if (this.dialSettings[i].dialLabel != "" && labelHeight < this.Font.Height)
                {
                    labelHeight = this.Font.Height;
                }
            }
            // Marks start half a step clockwise on screen (y grows downward) from straight down.
            // With 5 marks the step is 2π/5 ≈ 1.257 and the first angle is (π + 1.257)/2 ≈ 2.199.
            // That gives 2.199, 3.456, 4.712, 5.969 and 7.226, which wraps to 0.942; the middle
            // mark points straight up.
            float markStep = (float)(2 * Math.PI / this.dialSettings.Count);
            float firstMarkAngle = (float)((Math.PI + markStep) / 2.0);
            this.centX = (float)(base.Width / 2);
            this.centY = (float)(base.Height / 2);
            // The radius is the smaller of each half size less the label room and 5 px. At 143 ×
            // 139 with 7-px-wide labels and a 13-px font, 69 - 13 - 5 = 51 beats 71 - 7 - 5 = 59.
            // Halves use integer division.
            if ((float)(base.Height / 2) - labelHeight - 5f < (float)(base.Width / 2) - widestLabel - 5f)
            {
                this.dialRadius = (float)(base.Height / 2) - labelHeight - 5f;
            }
            else
            {
                this.dialRadius = (float)(base.Width / 2) - widestLabel - 5f;
            }
            // When the control is too small for the labels, the method stops with a blank bitmap
            // before any mark angle is updated.
            if (this.dialRadius <= 0f)
            {
                return;
            }
            Pen darkPen = new Pen(SystemColors.ControlDark, 3f);
            Pen lightPen = new Pen(SystemColors.ControlLightLight, 3f);
            Pen blackPen = new Pen(Color.Black);
            SolidBrush textBrush = new SolidBrush(SystemColors.ControlText);
            if (this.borderLeft)
            {
                this.backGraphic.DrawLine(blackPen, 0, base.Height - 1, 0, 0);
            }
            if (this.borderRight)
            {
                this.backGraphic.DrawLine(blackPen, base.Width - 1, 0, base.Width - 1, base.Height);
            }
            if (this.borderTop)
            {
                this.backGraphic.DrawLine(blackPen, 0, 0, base.Width - 1, 0);
            }
            if (this.borderBot)
            {
                this.backGraphic.DrawLine(blackPen, base.Width - 1, base.Height - 1, 0, base.Height - 1);
            }
            // DrawArc angles are degrees clockwise from the x axis. The dark half runs from upper
            // right through the bottom to lower left, and the light half covers the rest, giving a
            // bevelled rim.
            this.backGraphic.DrawArc(darkPen, (int)(this.centX - this.dialRadius), (int)(this.centY - this.dialRadius), (int)(this.dialRadius * 2f), (int)(this.dialRadius * 2f), -45, 180);
            this.backGraphic.DrawArc(lightPen, (int)(this.centX - this.dialRadius), (int)(this.centY - this.dialRadius), (int)(this.dialRadius * 2f), (int)(this.dialRadius * 2f), 135, 180);
            for (int j = 0; j < this.dialSettings.Count; j++)
            {
                float markAngle = firstMarkAngle + markStep * j;
                if (markAngle > 2 * Math.PI)
                {
                    markAngle = (float)(markAngle - 2 * Math.PI);
                }
                // The list hands back a copy of the struct, so the new angle counts only once the
                // copy is stored back.
                RotarySwitch.DialSettings setting = this.dialSettings[j];
                setting.dialAngle = markAngle;
                this.dialSettings[j] = setting;
                float tickX1 = (float)(Math.Cos(markAngle) * (this.dialRadius + 1f) + this.centX);
                float tickY1 = (float)(Math.Sin(markAngle) * (this.dialRadius + 1f) + this.centY);
                float tickX2 = (float)(Math.Cos(markAngle) * (this.dialRadius + 5f) + this.centX);
                float tickY2 = (float)(Math.Sin(markAngle) * (this.dialRadius + 5f) + this.centY);
                this.backGraphic.DrawLine(blackPen, tickX1, tickY1, tickX2, tickY2);
                // Eight angle ranges place the label so it lies outside the circle: centred above
                // near straight up, then above-right, right, below-right, centred below near
                // straight down, below-left, left, and above-left. On a shared boundary the first
                // matching range wins.
                if (markAngle >= 4.5238934211693023 && markAngle <= 4.8694686130641794)
                {
                    this.backGraphic.DrawString(this.dialSettings[j].dialLabel, this.Font, textBrush, tickX2 - this.backGraphic.MeasureString(this.dialSettings[j].dialLabel, this.Font).Width / 2f, tickY2 - this.Font.Height);
                }
                else
                {
                    if (markAngle >= 4.8694686130641794 && markAngle <= 5.4977871437821384)
                    {
                        this.backGraphic.DrawString(this.dialSettings[j].dialLabel, this.Font, textBrush, tickX2, tickY2 - this.Font.Height);
                    }
                    else
                    {
                        if (markAngle > 5.4977871437821384 && markAngle <= 2 * Math.PI || markAngle >= 0.0 && markAngle <= 0.78539816339744828)
                        {
                            this.backGraphic.DrawString(this.dialSettings[j].dialLabel, this.Font, textBrush, tickX2, tickY2 - this.Font.Height / 2);
                        }
                        else
                        {
                            if (markAngle >= 0.78539816339744828 && markAngle <= 1.3823007675795094)
                            {
                                this.backGraphic.DrawString(this.dialSettings[j].dialLabel, this.Font, textBrush, tickX2, tickY2);
                            }
                            else
                            {
                                if (markAngle >= 1.3823007675795094 && markAngle <= 1.727875959474386)
                                {
                                    this.backGraphic.DrawString(this.dialSettings[j].dialLabel, this.Font, textBrush, tickX2 - this.backGraphic.MeasureString(this.dialSettings[j].dialLabel, this.Font).Width / 2f, tickY2);
                                }
                                else
                                {
                                    if (markAngle >= 1.727875959474386 && markAngle <= 2.3561944901923448)
                                    {
                                        this.backGraphic.DrawString(this.dialSettings[j].dialLabel, this.Font, textBrush, tickX2 - this.backGraphic.MeasureString(this.dialSettings[j].dialLabel, this.Font).Width, tickY2);
                                    }
                                    else
                                    {
                                        if (markAngle > 2.3561944901923448 && markAngle < 3.9269908169872414)
                                        {
                                            this.backGraphic.DrawString(this.dialSettings[j].dialLabel, this.Font, textBrush, tickX2 - this.backGraphic.MeasureString(this.dialSettings[j].dialLabel, this.Font).Width, tickY2 - this.Font.Height / 2);
                                        }
                                        else
                                        {
                                            if (markAngle >= 3.9269908169872414 && markAngle <= 4.5238934211693023)
                                            {
                                                this.backGraphic.DrawString(this.dialSettings[j].dialLabel, this.Font, textBrush, tickX2 - this.backGraphic.MeasureString(this.dialSettings[j].dialLabel, this.Font).Width, tickY2 - this.Font.Height);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The knob radius is a fifth of the dial radius, centred along the selected angle at
        /// dialRadius - knobRadius - 4. With radius 51 that is 10.2, centred 36.8 px out. The face
        /// disc is 2 px smaller in radius and 2 px smaller again in size.
        /// </summary>
        private void RadioDial_Paint(object sender, PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;
            SolidBrush rimBrush = new SolidBrush(Color.DimGray);
            SolidBrush faceBrush = new SolidBrush(Color.Gray);
            graphics.DrawImage(this.backBitmap, 0, 0);
            float knobRadius = this.dialRadius / 5f;
            if (this.selectedTick >= 0 && this.selectedTick < this.dialSettings.Count)
            {
                float knobX = (float)(Math.Cos(this.dialSettings[this.selectedTick].dialAngle) * (this.dialRadius - knobRadius - 4f) + this.centX);
                float knobY = (float)(Math.Sin(this.dialSettings[this.selectedTick].dialAngle) * (this.dialRadius - knobRadius - 4f) + this.centY);
                graphics.FillEllipse(rimBrush, (float)((int)(knobX - knobRadius)), (float)((int)(knobY - knobRadius)), knobRadius * 2f, knobRadius * 2f);
                knobRadius -= 2f;
                graphics.FillEllipse(faceBrush, (float)((int)(knobX - knobRadius)), (float)((int)(knobY - knobRadius)), knobRadius * 2f - 2f, knobRadius * 2f - 2f);
            }
        }
        private void RotarySwitch_Resize(object sender, EventArgs e)
        {
            if (!this.busyInitialising)
            {
                this.ReGenBackBit();
                base.Invalidate();
            }
        }
        /// <summary>
        /// Call after AddMark, ClearMarks or a Border change to re-lay out the marks and redraw.
        /// </summary>
        public void BuildImage()
        {
            this.ReGenBackBit();
            base.Invalidate();
        }
        /// <summary>
        /// selectedTick is left unchanged, and the bitmap keeps the old ticks until BuildImage.
        /// </summary>
        public bool ClearMarks()
        {
            this.dialSettings.Clear();
            base.Invalidate();
            return true;
        }
        /// <summary>
        /// Appends the next mark clockwise once BuildImage lays it out; duplicate labels and values
        /// are allowed.
        /// </summary>
        public bool AddMark(string newLabel, double newNumber)
        {
            RotarySwitch.DialSettings item = default(RotarySwitch.DialSettings);
            item.dialLabel = newLabel;
            item.dialValue = newNumber;
            this.dialSettings.Add(item);
            base.Invalidate();
            return true;
        }
        /// <summary>
        /// Turns the pointer position into an angle in 0..2π, measured like dialAngle, quadrant by
        /// quadrant from Atan of positive ratios. A point 10 px right of and 10 px below the centre
        /// gives π/4. A point exactly level with, above or below the centre is ignored.
        /// </summary>
        private void RotarySwitch_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                float pointerAngle;
                if (e.X > this.centX && e.Y > this.centY)
                {
                    pointerAngle = (float)Math.Atan((e.Y - this.centY) / (e.X - this.centX));
                }
                else
                {
                    if (e.X < this.centX && e.Y > this.centY)
                    {
                        pointerAngle = (float)(Math.PI - Math.Atan((e.Y - this.centY) / (this.centX - e.X)));
                    }
                    else
                    {
                        if (e.X < this.centX && e.Y < this.centY)
                        {
                            pointerAngle = (float)(Math.PI + Math.Atan((this.centY - e.Y) / (this.centX - e.X)));
                        }
                        else
                        {
                            if (e.X > this.centX && e.Y < this.centY)
                            {
                                pointerAngle = (float)(2 * Math.PI - Math.Atan((this.centY - e.Y) / (e.X - this.centX)));
                            }
                            else
                            {
                                return;
                            }
                        }
                    }
                }
                if (pointerAngle < 0f)
                {
                    pointerAngle = (float)(pointerAngle + 2 * Math.PI);
                }
                if (pointerAngle > 2 * Math.PI)
                {
                    pointerAngle = (float)(pointerAngle - 2 * Math.PI);
                }
                // Keeps the mark whose angle has the smallest plain absolute difference from the
                // pointer angle; on a tie the earlier mark stays.
                int nearestTick = 0;
                float nearestDistance = 6.2831853f;
                for (int i = 0; i < this.dialSettings.Count; i++)
                {
                    float angleDistance = Math.Abs(pointerAngle - this.dialSettings[i].dialAngle);
                    if (angleDistance < nearestDistance)
                    {
                        nearestDistance = angleDistance;
                        nearestTick = i;
                    }
                }
                // Only a change of mark resets rawValue, repaints and raises Changed, so dragging
                // within one mark raises nothing.
                if (nearestTick >= 0 && nearestTick != this.selectedTick)
                {
                    this.selectedTick = nearestTick;
                    this.rawValue = this.SwValue();
                    base.Invalidate();
                    if (this.Change != null)
                    {
                        this.Change(this, null);
                    }
                }
            }
        }
        /// <summary>
        /// A press is handled as a move, so a single left click already selects.
        /// </summary>
        private void RotarySwitch_MouseDown(object sender, MouseEventArgs e)
        {
            this.RotarySwitch_MouseMove(sender, e);
        }

        /// <summary>
        /// dialAngle stays 0 from AddMark until ReGenBackBit sets it.
        /// </summary>
        private struct DialSettings
        {
            public string dialLabel;

            public double dialValue;

            public float dialAngle;
        }
    }
}
