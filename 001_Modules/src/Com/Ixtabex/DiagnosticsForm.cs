/*
 * Shows five diagnostic readings in bordered labels; a caller pushes new values through
 * SetPeriodic, which overwrites all five together, and the Close button closes the form.
 */
using System;
using System.Windows.Forms;

namespace Com.Ixtabex 
{
    public partial class DiagnosticsForm : Form
    {
        public DiagnosticsForm()
        {
            InitializeComponent();
        }

        public void SetPeriodic(double theBackTimerSecs, 
                               double theAcqThreadTime,
                               int theQueuedBlocks,
                               int theActiveModGapCount,
                               double theActiveModGapPer)
        {
            // The "#0.00" format keeps at least one integer digit and rounds to two decimals, so
            // 0.456 shows as "0.46" and 12.3 as "12.30".
            backTimerSecsLabel.Text = theBackTimerSecs.ToString("#0.00");
            acqTimSecsLabel.Text = theAcqThreadTime.ToString("#0.00");
            synceGraphQueuedBlocksLabel.Text = theQueuedBlocks.ToString();
            activeModGapCountLabel.Text = theActiveModGapCount.ToString();
            activeModGapPercentLabel.Text = theActiveModGapPer.ToString("#0.00");
        }

        private void closeBut_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
