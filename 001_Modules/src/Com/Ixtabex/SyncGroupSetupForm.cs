using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Modules;

namespace Com.Ixtabex 
{
    public partial class SyncGroupSetupForm : Form
    {
        List<module_base> modules = null;

        public SyncGroupSetupForm()
        {
            InitializeComponent();
            acqRateUpDn.DecimalPlaces = 0;
            acqRateUpDn.ThousandsSeparator = true;
            // Maximum must be raised before Value is set, because the default Maximum of 100 would
            // reject 10000.
            acqRateUpDn.Maximum = Convert.ToDecimal(100000);
            acqRateUpDn.Tag = Convert.ToDecimal(10000);
            acqRateUpDn.Value = Convert.ToDecimal(10000);
            acqRateUpDn.Minimum = Convert.ToDecimal(1);
            logFileCheck.Checked = false;
            // Replaces the designer's placeholder text with the default log base name.
            logFileNameEdit.Text = "Sync";
            outputDelayCompCheck.Checked = false;
        }

        // Constants to transform samp period units to 
        // display units, and back    
        const int nanoToMicro = 1000;
        const int megaSS_to_SS = 1000000;

        // Constants used for sample period/frequency
        const int samplePeriodMin = 10000;       // Minimum: 10us or 100kHz
        const int samplePeriodMax = 1000000000;  // Maximum: 1000ms or 1Hz
        const int samplePeriodStart = 100000;    // The value to initialise build
        const int samplePeriodResolution = 1000; // Update resolution to 1us

        private void SyncGroupSetupForm_Load(object sender, EventArgs e)
        {
            EnforceDisplayRules();
        }

        /// <summary>
        /// Must run before Apply. Only entries that are module_base are kept; any other module is
        /// dropped.
        /// </summary>
        public void Setup(Modules.FbUsbTree theTree)
        {
            // create a list of all the modules on this particular sync graph
            modules = new List<Modules.module_base>(0);
            for (int i = 0; i < theTree.FbModuleCount; i++)
            {
                Modules.module_base tmp = theTree.FbModule(i) as Modules.module_base;
                if (tmp != null)
                    modules.Add(tmp);
            }
        }

        #region Button Handling
        private void closeBut_Click(object sender, EventArgs e)
        {
            // Hidden rather than closed, so the instance and its entries survive to be shown
            // again.
            Hide();
        }
        #endregion

        #region Housekeeping
        public void EnableControls(bool theEnable)
        {
            for (int i = 0; i < Controls.Count; i++)
                Controls[i].Enabled = theEnable;
           
            // Close is re-enabled after the loop so the dialog can always be dismissed.
            closeBut.Enabled = true;
        }


        /// <summary>
        /// With complex forms that have lots of combo boxes and check boxes,
        /// it's difficult to have all the combo boxes enabled and all the check boxes
        /// checked at all the right times because the event handling routines get called
        /// in arbitrary; the wrong order.  This centralises the enable process.
        /// </summary>
        private void EnforceDisplayRules()
        {
            // The file name controls are usable only while logging is ticked.
            logFileNameEdit.Enabled = logFileCheck.Checked;
            logFileNameBut.Enabled = logFileCheck.Checked;
            logFileNameLabel.Enabled = logFileCheck.Checked;
         }
        #endregion

        #region DisplayRules
        private void acqModeCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnforceDisplayRules();
        }
        #endregion

        private void acqRateUpDn_ValueChanged(object sender, EventArgs e)
        {
            int rate = (int) Math.Round((decimal) samplePeriodMax / acqRateUpDn.Value);
            rate = (int) Math.Round(rate/(double)samplePeriodResolution)*samplePeriodResolution;
    
            // The step shrinks with the rate, so 5,000 steps by 1,000 and 50 steps by 10. At
            // exactly 1 no branch matches and the previous step stays.
            if (acqRateUpDn.Value > samplePeriodMin)
            {
                acqRateUpDn.Increment = samplePeriodMin;
                return;
            }
            if (acqRateUpDn.Value > 1000 && acqRateUpDn.Value <= samplePeriodMin)
            {
                acqRateUpDn.Increment = 1000;
                return;
            }
            if (acqRateUpDn.Value > 100 && acqRateUpDn.Value <= 1000)
            {
                acqRateUpDn.Increment = 100;
                return;
            }
            if (acqRateUpDn.Value > 10 && acqRateUpDn.Value <= 100)
            {
                acqRateUpDn.Increment = 10;
                return;
            }
            if (acqRateUpDn.Value > 1 && acqRateUpDn.Value <= 10)
            {
                acqRateUpDn.Increment = 1;
                return;
            }
        }

        /// <summary>
        /// Typed text is committed only later, so the step is also refreshed on leaving the box and
        /// on key release.
        /// </summary>
        private void acqRateUpDn_Leave(object sender, EventArgs e)
        {
            acqRateUpDn_ValueChanged(sender, e);
        }

        private void acqRateUpDn_KeyUp(object sender, KeyEventArgs e)
        {
            acqRateUpDn_ValueChanged(sender, e);
        }

        private void logFileCheck_CheckedChanged(object sender, EventArgs e)
        {
            EnforceDisplayRules();
        }

        private void logFileNameBut_Click(object sender, EventArgs e)
        {
            CommonSettings tmp = CommonSettings.Instance;
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.InitialDirectory = tmp.DataDir;
            // A new file name may be typed, but its folder must exist.
            dlg.CheckFileExists = false;
            dlg.CheckPathExists = true;
            dlg.Filter = tmp.BinaryFileFilter;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                logFileNameEdit.Text = dlg.FileName;
                // The chosen path also updates the shared data directory setting.
                tmp.SetDataDir(dlg.FileName);
            }
        }

        
        /// <summary>
        /// Applies rate, logging and delay compensation to sync-selected modules only. Each log
        /// name gets "_" plus the module's UserName before its extension, so "Sync" with module "A"
        /// gives "Sync_A" and "run.dab" gives "run_A.dab". The rate is whole because DecimalPlaces is 0.
        /// </summary>
        private void applyBut_Click(object sender, EventArgs e)
        {
            string error = "";
            string logName = logFileNameEdit.Text;
            // cycle through each module
            for (int i = 0; i < modules.Count; i++)
            {
                // check if it's sync selected
                if (modules[i].SyncSelected)
                {
                    // wire up its settings
                    error += modules[i].SetAcq((int)acqRateUpDn.Value, logFileCheck.Checked,
                        Path.ChangeExtension(logName, null) + "_" + modules[i].UserName + Path.GetExtension(logName), outputDelayCompCheck.Checked);
                }
            }
            if (error != "")
                MessageBox.Show("Error setting modules:-\n" + error, "Error");
        }
    }
}
