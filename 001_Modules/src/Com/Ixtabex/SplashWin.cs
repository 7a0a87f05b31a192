using System;
using System.Drawing;
using System.Windows.Forms;

namespace Com.Ixtabex
{
    /// <summary>
    /// The splash window shown while the main window starts. It has no border and names the program
    /// and its version; SetAllowClose closes it once the given time has passed.
    /// </summary>
    public class SplashWin : Form
    {
        private Label nameLabel;
        private Timer closeTimer;

        public SplashWin()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            TopMost = true;
            BackColor = Color.White;
            ClientSize = new Size(360, 140);

            nameLabel = new Label();
            nameLabel.Dock = DockStyle.Fill;
            nameLabel.TextAlign = ContentAlignment.MiddleCenter;
            nameLabel.Font = new Font(FontFamily.GenericSansSerif, 14F, FontStyle.Bold);
            nameLabel.Text = Application.ProductName + "\n" + Application.ProductVersion;
            Controls.Add(nameLabel);

            closeTimer = new Timer();
            closeTimer.Tick += new EventHandler(closeTimer_Tick);
        }

        /// <summary>Closes the window after the given time in ms.</summary>
        public void SetAllowClose(int theDelayMs)
        {
            closeTimer.Interval = Math.Max(1, theDelayMs);
            closeTimer.Start();
        }

        private void closeTimer_Tick(object sender, EventArgs e)
        {
            closeTimer.Stop();
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                closeTimer.Dispose();
            base.Dispose(disposing);
        }
    }
}
