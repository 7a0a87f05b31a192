using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Modules;
using Modules.MasterHub;

namespace Com.Ixtabex
{
    /// <summary>
    /// Syncs a list of modules to the clock of their top-level Master Hub (or to none where there is
    /// no hub), showing each module's progress. MainForm keeps one instance: SyncAuto runs the sync
    /// on connect, and for a re-sync the window is shown as a dialog whose Sync button runs it. A
    /// module that synced gets its sync delay set; a failure goes to the messages.
    /// </summary>
    public class SyncForm : Form, ixtabex_com.sync.IProgress
    {
        private module_master_hub topHub = null;
        private List<module_base> modules = new List<module_base>();
        private MessageForm.MessageDelegate messDelegate = null;
        private int current = 0;

        private Label statusLabel;
        private ProgressBar progressBar;
        private Button syncBut;
        private Button closeBut;

        public SyncForm()
        {
            Text = "Sync";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(340, 110);

            statusLabel = new Label();
            statusLabel.Name = "statusLabel";
            statusLabel.SetBounds(12, 12, 316, 20);

            progressBar = new ProgressBar();
            progressBar.Name = "progressBar";
            progressBar.SetBounds(12, 40, 316, 20);
            progressBar.Maximum = 1000;

            syncBut = new Button();
            syncBut.Name = "syncBut";
            syncBut.Text = "Sync";
            syncBut.SetBounds(172, 75, 75, 23);
            syncBut.Click += new EventHandler(syncBut_Click);

            closeBut = new Button();
            closeBut.Name = "closeBut";
            closeBut.Text = "Close";
            closeBut.SetBounds(253, 75, 75, 23);
            closeBut.Click += new EventHandler(closeBut_Click);

            Controls.AddRange(new Control[] { statusLabel, progressBar, syncBut, closeBut });
            FormClosing += new FormClosingEventHandler(SyncForm_FormClosing);
        }

        /// <summary>The modules to sync, and the hub whose clock they take (null for none).</summary>
        public void Setup(module_master_hub theTopHub, List<module_base> theModules, MessageForm.MessageDelegate newMessDelegate)
        {
            topHub = theTopHub;
            modules = theModules;
            messDelegate = newMessDelegate;
            progressBar.Value = 0;
            statusLabel.Text = modules.Count + " module(s) to sync";
        }

        /// <summary>Syncs every module; true when all of them synced.</summary>
        public bool SyncAuto()
        {
            syncBut.Enabled = false;
            int failed = 0;
            for (current = 0; current < modules.Count; current++)
            {
                module_base mod = modules[current];
                statusLabel.Text = "Syncing " + mod.SerialString + " (" + (current + 1) + " of " + modules.Count + ")";
                SetProgress(0);
                bool synced;
                mod.ClearSyncDelayTime();
                try
                {
                    synced = mod.Sync((topHub == null) ? null : topHub.SyncInterface, this);
                }
                catch (Exception ex)
                {
                    synced = false;
                    messDelegate(this, "Sync:- " + mod.SerialString + ": " + ex.Message);
                }

                if (synced)
                {
                    mod.SetSyncDelayTime(0, 0, 0);
                }
                else
                {
                    failed++;
                    messDelegate(this, "Sync:- Module " + mod.SerialString + " could not be synced");
                }
            }

            statusLabel.Text = (failed == 0) ? "Synced " + modules.Count + " module(s)" : failed + " of " + modules.Count + " module(s) failed to sync";
            syncBut.Enabled = true;
            return (failed == 0);
        }

        /// <summary>Progress of the module being synced, 0..1.</summary>
        public void SetProgress(double fraction)
        {
            double whole = (modules.Count == 0) ? 1 : (current + Math.Max(0, Math.Min(1, fraction))) / modules.Count;
            progressBar.Value = (int)(whole * progressBar.Maximum);
            progressBar.Refresh();
        }

        private void syncBut_Click(object sender, EventArgs e)
        {
            SyncAuto();
        }

        private void closeBut_Click(object sender, EventArgs e)
        {
            if (Modal)
                DialogResult = DialogResult.Cancel;
            else
                Hide();
        }

        /// <summary>Mono disables every window that already has a handle while a dialog runs, and this
        /// reused one has one from its earlier showing, so it is enabled again as the dialog.</summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible && Modal)
                Enabled = true;
        }

        /// <summary>The window is reused, so closing a shown (not modal) one only hides it.</summary>
        private void SyncForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!Modal && (e.CloseReason == CloseReason.UserClosing))
            {
                e.Cancel = true;
                Hide();
            }
        }
    }
}
