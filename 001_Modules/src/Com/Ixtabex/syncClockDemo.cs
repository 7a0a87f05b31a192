/*
 * Lists each connected module's 10 ns tick counter in a window owned by the main form. A 100 ms
 * WinForms timer calls RefreshClocks. RefreshClocks reads the modules in FbModule order and builds
 * rows of serial, raw tick and seconds, then updates the ListView in place. The timer is disposed
 * with the form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Modules;

namespace Com.Ixtabex
{
    /// <summary>
    /// Internal demo window: each connected module's current 10 ns clock, read again by a timer, so
    /// that modules synced to one Master Hub are seen counting together.
    /// </summary>
    public class syncClockDemo : Form
    {
        private FbUsbTree usbTree;
        private ListView clockList;
        private Timer refreshTimer;

        public syncClockDemo(MainForm theMainForm, FbUsbTree theUsbTree)
        {
            usbTree = theUsbTree;
            Owner = theMainForm;
            Text = "Sync clock demo";
            ClientSize = new Size(420, 200);

            clockList = new ListView();
            clockList.Name = "clockList";
            clockList.Dock = DockStyle.Fill;
            clockList.View = View.Details;
            clockList.Columns.Add("Module", 140);
            clockList.Columns.Add("10 ns clock", 150);
            clockList.Columns.Add("Seconds", 110);
            Controls.Add(clockList);

            refreshTimer = new Timer();
            refreshTimer.Interval = 100;
            refreshTimer.Tick += new EventHandler(refreshTimer_Tick);
            refreshTimer.Start();
            // Fills the list at once rather than after the first 100 ms tick.
            RefreshClocks();
        }

        private void refreshTimer_Tick(object sender, EventArgs e)
        {
            RefreshClocks();
        }

        /// <summary>One row a module, in tree order.</summary>
        private void RefreshClocks()
        {
            List<string[]> rows = new List<string[]>();
            for (int pos = 0; pos < usbTree.FbModuleCount; pos++)
            {
                module_base mod = usbTree.FbModule(pos);
                // Positions without a module give no row, so there can be fewer rows than
                // FbModuleCount.
                if (mod == null)
                    continue;
                ulong tick = mod.GetCurrent10NsTick();
                // At 10 ns a tick, 1e8 ticks make a second; for example, 250000000 shows "2.500".
                rows.Add(new string[] { mod.SerialString, tick.ToString(), (tick / 1e8).ToString("0.000") });
            }

            // Surplus rows are trimmed from the end, existing rows are updated cell by cell, and
            // new rows are appended, so the list is not rebuilt on every tick.
            while (clockList.Items.Count > rows.Count)
                clockList.Items.RemoveAt(clockList.Items.Count - 1);
            for (int pos = 0; pos < rows.Count; pos++)
            {
                if (pos == clockList.Items.Count)
                    clockList.Items.Add(new ListViewItem(rows[pos]));
                else
                    for (int col = 0; col < rows[pos].Length; col++)
                        clockList.Items[pos].SubItems[col].Text = rows[pos][col];
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                refreshTimer.Dispose();
            base.Dispose(disposing);
        }
    }
}
