using System;
using System.Drawing;
using System.Windows.Forms;

namespace Com.Ixtabex
{
    /// <summary>
    /// A horizontal level bar, such as the CPU load: the part up to GraphPos between GraphMin and
    /// GraphMax is filled, green up to SafeValue and red above it, with Text and the value written
    /// over it. A SafeValue of 0 or less marks no part.
    /// </summary>
    public class BarGraph : Control
    {
        private float graphMin = 0F;
        private float graphMax = 100F;
        private float graphPos = 0F;
        private float safeValue = 0F;

        public BarGraph()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }

        public float GraphMin { get { return graphMin; } set { graphMin = value; Invalidate(); } }
        public float GraphMax { get { return graphMax; } set { graphMax = value; Invalidate(); } }
        public float GraphPos { get { return graphPos; } set { graphPos = value; Invalidate(); } }
        public float SafeValue { get { return safeValue; } set { safeValue = value; Invalidate(); } }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        /// <summary>Pixels from the left edge that a value reaches, clamped to the bar.</summary>
        private int ToX(float value, int width)
        {
            if (graphMax <= graphMin)
                return 0;
            float part = (value - graphMin) / (graphMax - graphMin);
            return (int)(Math.Max(0F, Math.Min(1F, part)) * width);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle bar = new Rectangle(0, 0, Width - 1, Height - 1);
            e.Graphics.FillRectangle(Brushes.White, bar);
            int pos = ToX(graphPos, bar.Width);
            int safe = (safeValue > 0F) ? ToX(safeValue, bar.Width) : bar.Width;
            e.Graphics.FillRectangle(Brushes.LimeGreen, 0, 0, Math.Min(pos, safe), bar.Height);
            if (pos > safe)
                e.Graphics.FillRectangle(Brushes.Red, safe, 0, pos - safe, bar.Height);
            e.Graphics.DrawRectangle(Pens.Gray, bar);
            TextRenderer.DrawText(e.Graphics, Text + " " + graphPos.ToString("0"), Font, bar, ForeColor,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }
}
