/*
 * Drives one analog acquisition module through an IDaq that SetUp creates from the module's
 * serial. SetUp must run before the timer or any action: it builds one daq_ADchan per analog
 * channel, pushes the sample period and fills the graph and info tab. Start or StartOn10NsTick
 * snapshots the decode settings into the run fields. Each DataUpdate then drains the device's
 * bytes into dataWords, decodes whole records into volts per signal and appends the block to an
 * open log file. The LogFile* methods write and later read that file: a GlobalFileHeader, a
 * ModuleHeader, then raw DataBlock_1_1 blocks, which can be turned into CSV rows.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using System.Xml;

using Com.Ixtabex;
using ixtabex_com.sync;
using static Modules.FbUsbTree;

namespace Modules.Daq2500xGII
{
    /// <summary>
    /// The panel of one DAQ-2500X GII analog module: the sample rate, the log file and one
    /// daq_ADchan for each analog channel on the Config tab, a daq_graph on the Graph tab. While
    /// running, DataUpdate turns the module's sample records into a DataBlock_1_1 of volts in time.
    /// </summary>
    public class module_daq2500xGII : module_base
    {
        /// <summary>
        /// Written into the GlobalFileHeader at the head of every log file.
        /// </summary>
        public const string ModType = "DAQ-2500X_GII";
        /// <summary>
        /// LogFileCheckModHeader accepts a log only if its module version equals this.
        /// </summary>
        public const int ModVersion = 1;
        /// <summary>Sample periods (ns) at or below which a channel sampling more than one input
        /// cannot filter, or cannot mix gains.</summary>
        const uint FilterLimitNs = 100000;
        /// <summary>
        /// Both limits go to each channel's ConfirmAcqStart. At the default 10,000 S/s the period
        /// is 100,000 ns, exactly FilterLimitNs; at 50,000 S/s it is 20,000 ns, exactly
        /// GainLimitNs.
        /// </summary>
        const uint GainLimitNs = 20000;
        /// <summary>A sample record: its number (low word, high word), then one reading a channel.</summary>
        const int RecordWords = 6;

        #region Member Variables
        /// <summary>
        /// Null until SetUp. In this class only sampleRateUpDn_ValueChanged checks for null, so
        /// TimerTick and the actions need SetUp to have run.
        /// </summary>
        IDaq daq;
        /// <summary>
        /// Indexed by analog channel number; DispLatestData picks a control by a signal's
        /// channelNum.
        /// </summary>
        daq_ADchan[] channels;
        /// <summary>
        /// Set by Start and StartOn10NsTick and cleared first thing in Stop. ModuleState, the
        /// buttons, DataUpdate and the graph refresh all follow it.
        /// </summary>
        bool running;
        bool hardwareSyncLock;                  // true if the module's clock follows a Master Hub
        string displayedSignals = "";           // the signals daq_graph shows, as a key

        /// <summary>
        /// One read fills at most 30 KB; a completely full read makes DataUpdate read again.
        /// </summary>
        byte[] dataInBuff = new byte[30 * 1024];
        /// <summary>
        /// Little-endian 16-bit words carried across DataUpdate calls, so a record split between
        /// reads is completed by the next one; TakeRunSettings empties it at each start.
        /// </summary>
        List<ushort> dataWords = new List<ushort>();

        // The run's settings, taken at its start: the acquisition thread reads only these.
        uint runPeriodNs;
        /// <summary>
        /// Its order is the order of the signals in every DataBlock_1_1 and of the columns of the
        /// CSV export.
        /// </summary>
        DecodeDataStruct runSignals;
        int[,] runSlotSignals;                  // [channel, time slot], the index in runSignals, -1 for none
        double[,] runRanges;                    // [channel, time slot], volts

        /// <summary>
        /// Open only between LogFileInit and LogFileClose; while null, LogFileSave writes nothing
        /// and succeeds.
        /// </summary>
        FileStream logStream = null;

        /// <summary>
        /// Both stay -1 until LogFileCheckModHeader accepts a header with data version 1.1.
        /// LogFileReadBlock refuses to read while they differ from that, so the header check must
        /// come before any block is read.
        /// </summary>
        int expectedDataVer1 = -1;
        int expectedDataVer2 = -1;
        #endregion

        public module_daq2500xGII()
        {
            shortTypeDescriptor = "DAQ-2500X GII";
            InitializeComponent();
        }

        /// <summary>
        /// A file-name pattern rather than a single name; the * matches any text.
        /// </summary>
        static public string UserManualFileName
        {
            get { return "daq-2500x_gii_users_manual*.pdf"; }
        }

        #region Synchronisation

        /// <summary>
        /// Hands the master hub to the device and always reports success. Whether the lock was
        /// gained is read later from daq.InSync on each timer tick.
        /// </summary>
        public override bool Sync(IMasterHub theMH, ixtabex_com.sync.IProgress theOwner)
        {
            daq.Sync(theMH, theOwner);
            return true;
        }

        /// <summary>
        /// Needs both the hardware lock, refreshed on every TimerTick, and the base class's
        /// syncDelayTimeSet.
        /// </summary>
        public override bool Synced { get { return hardwareSyncLock && syncDelayTimeSet; } }

        /// <summary>
        /// Follows the module's tick box in the device tree; false before SetUp gives a device.
        /// </summary>
        public override bool SyncSelected
        {
            get
            {
                if (usbDev == null) return false;
                else return usbDev.SyncChecked();
            }
        }
        #endregion

        #region Settings

        /// <summary>
        /// Applies the rate only if the control can hold it. A line is returned for a rate it kept
        /// instead, e.g. 200,000 is above the maximum of 100,000, so the value stays and the
        /// current rate is reported. An empty string means everything was taken.
        /// </summary>
        public override string SetAcq(int theAcqRate, bool theLogFile, string theLogFileName, bool theCableDelayCompFlag)
        {
            string RValue = "";

            if (theAcqRate >= sampleRateUpDn.Minimum && theAcqRate <= sampleRateUpDn.Maximum) sampleRateUpDn.Value = theAcqRate;
            if (sampleRateUpDn.Value != theAcqRate) RValue += UserName + " - acquisition rate '" + sampleRateUpDn.Value.ToString() + "'\n";

            // The name is set only when logging is on; otherwise the previous name is kept.
            logFileCheck.Checked = theLogFile;
            EnforceDisplayRules();
            if (logFileCheck.Checked)
            {
                logFileNameEdit.Text = theLogFileName;
            }

            return RValue;
        }

        public override ModState ModuleState
        {
            get
            {
                if (running) return ModState.modStateRunning;
                else return ModState.modStateConfiguration;
            }
        }

        /// <summary>The sample period follows the rate, in ns; each channel shows its effective rate.</summary>
        private void sampleRateUpDn_ValueChanged(object sender, EventArgs e)
        {
            // SetUp calls this handler directly once daq exists; a change made before that reaches
            // neither the device nor the channels.
            if (daq == null) return;
            // The period is the rounded ns per sample. For example, 10,000 S/s gives 100,000 ns,
            // and 3 S/s gives 333,333,333.3, stored as 333,333,333.
            daq.SamplePeriod = (uint)Math.Round(1e9 / (double)sampleRateUpDn.Value);
            for (int i = 0; i < channels.Length; i++)
            {
                // Each channel recomputes what it shows from the new period.
                channels[i].NewSettings(daq.SamplePeriod);
            }
        }

        /// <summary>The signals of the checked inputs, each with the range of its gain.</summary>
        private DecodeDataStruct Signals()
        {
            // Signals come out ordered by channel and then input. That order is each signal's
            // index in runSignals, in the graph and in the blocks.
            DecodeDataStruct theSignals = new DecodeDataStruct();
            for (int c = 0; c < channels.Length; c++)
            {
                for (int i = 0; i < channels[c].InputCount; i++)
                {
                    if (!channels[c].Input(i).IsActive()) continue;

                    DecodeDataStruct.Signal sig;
                    sig.ChannelNum = c;
                    sig.InputNum = i;
                    sig.UserName = channels[c].Input(i).DisplayName();
                    // The default is the channel's full scale, used when no time slot samples this
                    // input.
                    sig.VoltMax = daq.AnalogChannelList[c].Info.VoltageMax;
                    foreach (DaqAnalogChannelTimeSlot slot in daq.AnalogChannelList[c].TimeSlotList)
                    {
                        // When several slots sample the input, the last one in the list sets the
                        // range.
                        if (slot.Input == i) sig.VoltMax = SlotRange(c, slot);
                    }
                    // Ranges are symmetric around zero.
                    sig.VoltMin = -sig.VoltMax;
                    theSignals.signals.Add(sig);
                }
            }
            return theSignals;
        }

        private double SlotRange(int theChannel, DaqAnalogChannelTimeSlot theSlot)
        {
            DaqAnalogChannelInfo info = daq.AnalogChannelList[theChannel].Info;
            // Full scale divided by the gain the slot selects. For example, a 10 V channel with a
            // gain of 4 gives ±2.5 V.
            return info.VoltageMax / info.GainList[theSlot.Gain].Value;
        }

        /// <summary>Hands the graph the signals again when the inputs have changed.</summary>
        private void UpdateSignals()
        {
            DecodeDataStruct theSignals = Signals();
            // The key joins every signal's channel, input, name and range, e.g. "0/1/Temp/2.5;".
            // The graph is rebuilt only when one of these changes.
            string key = "";
            foreach (DecodeDataStruct.Signal sig in theSignals.signals)
                key += sig.ChannelNum + "/" + sig.InputNum + "/" + sig.UserName + "/" + sig.VoltMax + ";";
            if (key == displayedSignals) return;
            displayedSignals = key;
            daq_graph1.UpdateDisplay(theSignals);
        }
        #endregion

        #region User Interface

        public override void TimerTick(bool updateAll)
        {
            // Guards against re-entry under a lock: a call made while another tick is still
            // running returns at once. inTimerTick is shared with the base class.
            lock (this) { if (inTimerTick) return; else inTimerTick = true; }

            try
            {
                // Copied on each tick because Synced and the data blocks read this field, not the
                // device.
                hardwareSyncLock = daq.InSync;

                // Header and buttons are refreshed only when shown or when forced; the status
                // colour below is refreshed on every tick.
                if (Visible || updateAll)
                {
                    RefreshButtonsIndicators();
                }
                RefreshStatusIndicators();

                // Settings can't be edited while running.
                tabPageConfig.Enabled = (ModuleState == ModState.modStateConfiguration);
                // While running, the graph keeps the signals that ConfirmAcqStart gave it.
                if (!running) UpdateSignals();

                lock (this) { inTimerTick = false; return; }
            }
            catch (Exception e)
            {
                if (messDelegate != null) messDelegate(this, "TimerTick:-" + e.ToString());
                // An exception leaves the lock-protected return unreached, so the flag is cleared
                // here or no later tick would run.
                inTimerTick = false;
            }
        }

        public void RefreshButtonsIndicators()
        {
            // The header reads "name (serial)", or just the serial when the name is empty.
            string theText = (userName == "") ? SerialString : userName + " (" + SerialString + ")";
            if (label.Text != theText) label.Text = theText;

            bool start = !running;
            bool stop = running;
            CommonSettings st = CommonSettings.Instance;
            // While the common sync state is not stopped, neither Run nor Stop is enabled here.
            if (st.syncSettings.SyncState() != CommonSettings.SyncSettings.SyncStateEnum.syncStopped) { start = false; stop = false; }

            toolStripButMRun.Enabled = start;
            toolStripButMStop.Enabled = stop;
            toolStripButMSelfTest.Enabled = start;
            toolStripButMPing.Enabled = true;
        }

        public void RefreshStatusIndicators()
        {
            // The tree shows the module in red when power is off or it isn't synced. The colour is
            // written only when it changes.
            if (!daq.IsPowerOn || !Synced)
            {
                if (usbDev.BackColour() != Color.Red) usbDev.SetBackColour(Color.Red);
            }
            else
            {
                if (usbDev.BackColour() != SystemColors.Window) usbDev.SetBackColour(SystemColors.Window);
            }
        }

        private void toolStripButMRun_Click(object sender, EventArgs e)
        {
            // Every button goes through RequestAction, so a click and an external request pass the
            // same checks.
            RequestAction(sender, ExternalActions.actStart);
        }

        private void toolStripButMStop_Click(object sender, EventArgs e)
        {
            RequestAction(sender, ExternalActions.actStop);
        }

        private void toolStripButMReset_Click(object sender, EventArgs e)
        {
            RequestAction(sender, ExternalActions.actReset);
        }

        private void toolStripButMSelfTest_Click(object sender, EventArgs e)
        {
            RequestAction(sender, ExternalActions.actTest);
        }

        private void toolStripButMPing_Click(object sender, EventArgs e)
        {
            RequestAction(sender, ExternalActions.actPing);
        }

        private void logFileNameBut_Click(object sender, EventArgs e)
        {
            CommonSettings st = CommonSettings.Instance;

            OpenFileDialog theDialog = new OpenFileDialog();
            theDialog.InitialDirectory = st.DataDir;
            // The log file may not exist yet, but its folder must.
            theDialog.CheckFileExists = false;
            theDialog.CheckPathExists = true;
            theDialog.Filter = st.BinaryFileFilter;

            if (theDialog.ShowDialog() == DialogResult.OK)
            {
                this.logFileNameEdit.Text = theDialog.FileName;
                // The chosen file's folder becomes the common data folder for later dialogs.
                st.SetDataDir(theDialog.FileName);
            }
        }

        private void logFileCheck_CheckedChanged(object sender, EventArgs e)
        {
            EnforceDisplayRules();
        }

        void EnforceDisplayRules()
        {
            // The three log-name controls are enabled exactly when logging is checked.
            logFileNameEdit.Enabled = logFileCheck.Checked;
            logFileNameBut.Enabled = logFileCheck.Checked;
            logFileNameLabel.Enabled = logFileCheck.Checked;
        }

        private void modInfoListBuild()
        {
            // Rebuilt from scratch, so calling it again doesn't duplicate rows.
            modInfoListView.Items.Clear();
            ListViewItem lvi;

            lvi = modInfoListView.Items.Add(" Module Type");
            lvi.SubItems.Add(shortTypeDescriptor);
            lvi = modInfoListView.Items.Add(" Serial Number");
            lvi.SubItems.Add(SerialString);

            for (int c = 0; c < daq.AnalogChannelList.Length; c++)
            {
                DaqAnalogChannelInfo info = daq.AnalogChannelList[c].Info;
                lvi = modInfoListView.Items.Add(" Channel " + c.ToString());
                lvi.SubItems.Add("");
                lvi = modInfoListView.Items.Add("   Inputs");
                lvi.SubItems.Add(info.InputListCount.ToString());
                lvi = modInfoListView.Items.Add("   Maximum input");
                lvi.SubItems.Add("±" + info.VoltageMax.ToString("#0.0") + " volts");
                string gains = "";
                // Gains are listed in the channel's order and comma-joined, e.g. "1, 2, 4".
                foreach (DaqGain gain in info.GainList) gains += (gains == "" ? "" : ", ") + gain.Value.ToString();
                lvi = modInfoListView.Items.Add("   Gains");
                lvi.SubItems.Add(gains);
            }
        }
        #endregion

        #region Setup, configuration and Close
        public override bool SetUp(ISystem theSyncSystem, IUsbDev theUSBDev, MessageForm.MessageDelegate newMmessDelegate, ModChangedDelegate newConfigChangedDelegate)
        {
            bool retval = base.SetUp(theSyncSystem, theUSBDev, newMmessDelegate, newConfigChangedDelegate);

            // The sync system creates the device handle from the module's serial.
            daq = (IDaq)theSyncSystem.Create(serialString);

            logFileCheck.Checked = false;
            // By default the log file is named after the serial.
            logFileNameEdit.Text = serialString;

            DeviceSpeed speed = default(DeviceSpeed);
            // A failing speed query counts as the default speed and is treated like a slow link.
            try { speed = daq.Speed; }
            catch { speed = default(DeviceSpeed); }
            // A connection that isn't high speed is reported and makes SetUp return false, but
            // setup still completes.
            if (speed != DeviceSpeed.high_speed)
            {
                if (messDelegate != null) messDelegate(this, "Not a High_Speed USB connection");
                retval = false;
            }

            channels = new daq_ADchan[daq.AnalogChannelList.Length];
            for (int i = 0; i < channels.Length; i++)
            {
                channels[i] = new daq_ADchan();
                // Channel controls sit side by side: channel i starts at x = 6 + i × width.
                channels[i].Left = 6 + i * channels[i].Width;
                channels[i].Top = 6;
                channelPanel.Controls.Add(channels[i]);
                channels[i].SetUp(i, daq);
            }
            // Pushes the designer's default rate into the device and the new channels.
            sampleRateUpDn_ValueChanged(null, null);

            daq_graph1.SetUp(messDelegate);
            modInfoListBuild();
            EnforceDisplayRules();
            UpdateSignals();
            return retval;
        }

        public override void Close()
        {
            // Only a running acquisition is stopped; nothing else is released.
            if (running) Stop();
        }
        #endregion

        #region Acquisition

        public override bool IsRequestPossible(ExternalActions theAction)
        {
            // Each answer mirrors its button's Enabled state, so RefreshButtonsIndicators decides
            // what may be requested.
            switch (theAction)
            {
                case ExternalActions.actStart:
                    return toolStripButMRun.Enabled;
                case ExternalActions.actStop:
                    return toolStripButMStop.Enabled;
                case ExternalActions.actReset:
                    return toolStripButMReset.Enabled;
                case ExternalActions.actTest:
                    return toolStripButMSelfTest.Enabled;
                case ExternalActions.actPing:
                    return toolStripButMPing.Enabled;
                default:
                    return false;
            }
        }

        public override bool RequestAction(object sender, ExternalActions theAction)
        {
            switch (theAction)
            {
                case ExternalActions.actStart:
                    if (!toolStripButMRun.Enabled) return false;
                    // On success this has already opened the log file, if logging is on, and
                    // prepared the graph.
                    string resp = ConfirmAcqStart();
                    if (resp != "")
                    {
                        MessageBox.Show(resp, "Unable to start", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                    Start();
                    // false refreshes the buttons only if the panel is visible.
                    TimerTick(false);
                    return true;
                case ExternalActions.actStop:
                    if (!toolStripButMStop.Enabled) return false;
                    Stop();
                    TimerTick(false);
                    return true;
                case ExternalActions.actReset:
                    if (!toolStripButMReset.Enabled) return false;
                    // Reset only stops a running acquisition after confirmation; it sends nothing
                    // else to the device.
                    if (MessageBox.Show("Are you sure you want to reset the module ?", "Module Reset", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        if (running) Stop();
                        TimerTick(false);
                    }
                    return true;
                case ExternalActions.actTest:
                    if (!toolStripButMSelfTest.Enabled) return false;
                    // The self test checks only that the module has power.
                    if (daq.IsPowerOn) MessageBox.Show("Self Test:- Passed OK", "Module Self Test Results");
                    else MessageBox.Show("Self Test:- Module power not connected", "Module Self Test Results");
                    return true;
                case ExternalActions.actPing:
                    if (!toolStripButMPing.Enabled) return false;
                    // shows the module in the tree
                    if (!usbDev.IsSelected()) usbDev.SetSelected();
                    return true;
                default:
                    return false;
            }
        }

        public override string ConfirmAcqStart()
        {
            string RValue = "";
            // All problems are collected rather than stopping at the first, so the user sees every
            // reason at once.
            if (!daq.IsPowerOn) { RValue += "Module power not connected\n"; }
            if (ModuleState != ModState.modStateConfiguration) { RValue += "Module not in Configuration mode\n"; }

            for (int i = 0; i < channels.Length; i++)
            {
                // Each channel checks its own inputs and gains against the limits at the current
                // period.
                RValue += channels[i].ConfirmAcqStart(FilterLimitNs, GainLimitNs);
            }

            // The log file is opened only when every other check passed, and stays open for the
            // run.
            if (RValue == "" && logFileCheck.Checked)
            {
                string theLogResp = LogFileInit();
                if (theLogResp != "") { RValue += "Error initialising log file '" + theLogResp + "'\n"; }
            }

            if (RValue != "")
                RValue = UserName + "\n" + RValue + "\n";
            else
            {
                daq_graph1.PrepareToRun(Signals());
                TimerTick(true);
            }

            return RValue;
        }

        /// <summary>Takes what the acquisition thread needs to decode the run.</summary>
        private void TakeRunSettings()
        {
            runPeriodNs = daq.SamplePeriod;
            runSignals = Signals();
            // The slot count is taken from channel 0 and used for every channel.
            runSlotSignals = new int[channels.Length, daq.AnalogChannelList[0].TimeSlotList.Length];
            runRanges = new double[channels.Length, daq.AnalogChannelList[0].TimeSlotList.Length];
            for (int c = 0; c < channels.Length; c++)
            {
                for (int s = 0; s < runSlotSignals.GetLength(1); s++)
                {
                    // -1 marks a slot whose input isn't checked; DecodeData then skips that
                    // reading.
                    runSlotSignals[c, s] = runSignals.IndexOf(c, daq.AnalogChannelList[c].TimeSlotList[s].Input);
                    runRanges[c, s] = SlotRange(c, daq.AnalogChannelList[c].TimeSlotList[s]);
                }
            }
            // Words left over from an earlier run would be decoded against this run's settings, so
            // they are dropped.
            dataWords.Clear();
        }

        /// <summary>
        /// The device clock counts in 10 ns ticks.
        /// </summary>
        public override ulong GetCurrent10NsTick() { return daq.GetCurrentTime(); }

        public override bool Start()
        {
            try
            {
                TakeRunSettings();
                daq.Start();
                // Ticks become ns: for example, tick 1,234 is 12,340 ns, the base of every sample
                // time.
                startRefNs = daq.GetCurrentTime() * 10;
                startRefDate = DateTime.Now;
                // Zero marks a start that no synchronised start tick set.
                syncStartRefPCTick = 0;
                running = true;
                return true;
            }
            catch (Exception e)
            {
                if (messDelegate != null) messDelegate(this, "Start:-" + e.ToString());
                return false;
            }
        }

        public override bool Stop()
        {
            try
            {
                // Cleared before the device stops, so any later DataUpdate returns false at once.
                running = false;
                daq.Stop();
                LogFileClose();
                return true;
            }
            catch (Exception e)
            {
                if (messDelegate != null) messDelegate(this, "Stop:-" + e.ToString());
                return false;
            }
        }

        public override bool StartOn10NsTick(ulong the10NsTick, int theWinTickCount, DateTime theStartDate)
        {
            try
            {
                TakeRunSettings();
                daq.PostponedStart(the10NsTick);
                // The run's time base is the agreed start tick, not the time of this call.
                startRefNs = the10NsTick * 10;
                startRefDate = theStartDate;
                syncStartRefPCTick = theWinTickCount;
                running = true;
                return true;
            }
            catch (Exception e)
            {
                if (messDelegate != null) messDelegate(this, "FrameStart:-" + e.ToString());
                return false;
            }
        }

        /// <summary>Reads the module's records and leaves their volts in lastAcquisitionData.</summary>
        public override bool DataUpdate()
        {
            if (!running) return false;

            try
            {
                uint numBytes;
                do
                {
                    // GetData reads numBytes as the room in the buffer and leaves the count
                    // actually read in it, so it is reset before each read.
                    numBytes = (uint)dataInBuff.Length;
                    daq.GetData(ref dataInBuff, ref numBytes);
                    // Bytes pair up little-endian: 0x34 then 0x12 give 0x1234. An odd trailing
                    // byte is not kept.
                    for (int i = 0; i + 1 < numBytes; i += 2)
                    {
                        dataWords.Add((ushort)(dataInBuff[i] | (dataInBuff[i + 1] << 8)));
                    }
                } while (numBytes == dataInBuff.Length);

                DataBlock_1_1 db = DecodeData();
                // With less than one whole record there is no block, and the previous
                // lastAcquisitionData is kept.
                if (db == null) return false;

                lastAcquisitionData = db;
                LogFileSave(db);
                return true;
            }
            catch (Exception e)
            {
                if (messDelegate != null) messDelegate(this, "Data Update:- " + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Record k was sampled k sample periods after the start, by each channel's time slot k mod
        /// 4; a reading of 0 is -range and 65536 +range. A part record waits for the next call.
        /// </summary>
        private DataBlock_1_1 DecodeData()
        {
            // Only whole records are decoded. For example, 20 words make 3 records, and 2 words
            // wait for the next call.
            int records = dataWords.Count / RecordWords;
            if (records == 0) return null;

            List<SampleStruct_1_1>[] samples = new List<SampleStruct_1_1>[runSignals.signals.Count];
            for (int i = 0; i < samples.Length; i++) samples[i] = new List<SampleStruct_1_1>(records);

            int slots = runSlotSignals.GetLength(1);
            for (int r = 0; r < records; r++)
            {
                int w = r * RecordWords;
                // The sample number is the low word plus the high word shifted up: 0x0005 and
                // 0x0001 give 65,541.
                uint k = (uint)(dataWords[w] | (dataWords[w + 1] << 16));
                SampleStruct_1_1 sample;
                // Example: with a 100,000 ns period, record 3 is 300,000 ns after the start.
                sample.nsTime = startRefNs + (ulong)k * runPeriodNs;
                // With 4 slots, record 6 used slot 2 on every channel.
                int slot = (int)(k % slots);
                for (int c = 0; c < runSlotSignals.GetLength(0); c++)
                {
                    // Channel c's reading is word c after the two number words.
                    int sig = runSlotSignals[c, slot];
                    if (sig < 0) continue;
                    // The 16-bit reading is scaled across the slot's range. With ±2.5 V, 49,152
                    // gives 49,152 × 5 / 65,536 − 2.5 = 1.25 V, and 32,768 gives 0 V.
                    sample.voltage = dataWords[w + 2 + c] * 2 * runRanges[c, slot] / 65536.0 - runRanges[c, slot];
                    // sample is a struct, so each Add stores a copy, and reusing it for the next
                    // channel doesn't change samples already added.
                    samples[sig].Add(sample);
                }
            }
            // Decoded words are removed; a part record stays at the front for the next call.
            dataWords.RemoveRange(0, records * RecordWords);

            DataBlock_1_1 db = new DataBlock_1_1();
            db.SerialString = serialString;
            db.UserName = userName;
            // Every block of a run carries the same start time and date; each sample keeps its own
            // time.
            db.startNs = startRefNs;
            db.date = startRefDate;
            db.isInSync = hardwareSyncLock;
            // One entry per run signal, even when this read held no sample for it.
            db.signals = new DataBlock_1_1.SignalStruct_1_1[samples.Length];
            for (int i = 0; i < samples.Length; i++)
            {
                db.signals[i].channelNum = runSignals.signals[i].ChannelNum;
                db.signals[i].inputNum = runSignals.signals[i].InputNum;
                db.signals[i].userName = runSignals.signals[i].UserName;
                db.signals[i].voltMax = runSignals.signals[i].VoltMax;
                db.signals[i].data = samples[i].ToArray();
            }
            return db;
        }

        public override void DispLatestData()
        {
            DataBlock_1_1 db = lastAcquisitionData as DataBlock_1_1;
            if (db == null) return;
            foreach (DataBlock_1_1.SignalStruct_1_1 sig in db.signals)
            {
                // Each input shows its last sample in the block; empty signals are skipped.
                if (sig.data.Length > 0) channels[sig.channelNum].SetLatestData(sig.inputNum, sig.data[sig.data.Length - 1].voltage);
            }
            daq_graph1.DispData(db);
        }
        #endregion

        #region XML Load Save

        public override bool SaveToXML(XmlDocument xDoc, XmlElement xRootElement)
        {
            try
            {
                // One Module element per module, found again on load by its SerialNum.
                XmlElement moduleElement = (XmlElement)xRootElement.AppendChild(xDoc.CreateElement("Module"));
                XmlElement element = (XmlElement)moduleElement.AppendChild(xDoc.CreateElement("SerialNum"));
                element.InnerText = this.SerialString;
                element = (XmlElement)moduleElement.AppendChild(xDoc.CreateElement("UserName"));
                element.InnerText = userName;
                element = (XmlElement)moduleElement.AppendChild(xDoc.CreateElement("SampleRate"));
                element.InnerText = sampleRateUpDn.Value.ToString();
                element = (XmlElement)moduleElement.AppendChild(xDoc.CreateElement("LogToFile"));
                element.InnerText = logFileCheck.Checked.ToString();
                element = (XmlElement)moduleElement.AppendChild(xDoc.CreateElement("LogFileName"));
                element.InnerText = logFileNameEdit.Text;

                XmlElement chansElement = (XmlElement)moduleElement.AppendChild(xDoc.CreateElement("Channels"));
                for (int i = 0; i < channels.Length; i++)
                {
                    XmlElement chanElement = (XmlElement)chansElement.AppendChild(xDoc.CreateElement("Channel"));
                    element = (XmlElement)chanElement.AppendChild(xDoc.CreateElement("ChannelNum"));
                    element.InnerText = i.ToString();
                    channels[i].SaveToXML(xDoc, chanElement);
                }
                return true;
            }
            catch (Exception e)
            {
                if (messDelegate != null) messDelegate(this, "SaveXML:-" + e.ToString());
                return false;
            }
        }

        public override bool LoadFromXML(XmlDocument xDoc, XmlElement xRootElement)
        {
            try
            {
                // When no element matches this serial, false is returned and nothing is changed.
                XmlNode moduleElement = xRootElement.SelectSingleNode("Module[SerialNum='" + SerialString + "']");
                if (moduleElement == null) return false;

                XmlNode xmlElement = moduleElement.SelectSingleNode("UserName");
                // A missing UserName clears the name rather than keeping the old one.
                this.UserName = (xmlElement != null) ? xmlElement.InnerText : "";

                xmlElement = moduleElement.SelectSingleNode("SampleRate");
                // A stored rate outside the control's range makes NumericUpDown throw; the catch
                // then returns false, and the settings after it are not loaded.
                if (xmlElement != null) sampleRateUpDn.Value = Convert.ToDecimal(xmlElement.InnerText);

                xmlElement = moduleElement.SelectSingleNode("LogToFile");
                if (xmlElement != null) logFileCheck.Checked = Convert.ToBoolean(xmlElement.InnerText);

                xmlElement = moduleElement.SelectSingleNode("LogFileName");
                if (xmlElement != null) logFileNameEdit.Text = xmlElement.InnerText;
                EnforceDisplayRules();

                for (int i = 0; i < channels.Length; i++)
                {
                    // Channels are matched by ChannelNum; a channel with no element keeps its
                    // settings.
                    XmlNode chanElement = moduleElement.SelectSingleNode("Channels/Channel[ChannelNum='" + i.ToString() + "']");
                    if (chanElement is XmlElement) channels[i].LoadFromXML(xDoc, (XmlElement)chanElement);
                }
                return true;
            }
            catch (Exception e)
            {
                if (messDelegate != null) messDelegate(this, "LoadXML:-" + e.ToString());
                return false;
            }
        }
        #endregion

        #region Log File Stuff
        /// <summary>
        /// Initialize an output log file for the module.
        /// </summary>
        /// <returns>Empty string if successful else error string</returns>
        public string LogFileInit()
        {
            try
            {
                CommonSettings cs = CommonSettings.Instance;
                String theDefaultExt = cs.BinaryFileFilter;

                // The extension is the last four characters of the filter, e.g. ".dat" for a
                // filter ending in "*.dat".
                string fullLogFileName = Path.ChangeExtension(logFileNameEdit.Text,
                    theDefaultExt.Substring(theDefaultExt.Length - 4));
                fullLogFileName = cs.CheckAppendDataDir(fullLogFileName);

                // Closes any stream a previous init left open before opening the new one.
                LogFileClose();
                // File.Create replaces an existing file of that name.
                logStream = File.Create(fullLogFileName);

                BinaryFormatter theFormatter = new BinaryFormatter();
                theFormatter.Serialize(logStream, new GlobalFileHeader(ModType, ModVersion));
                // Data version 1.1 is written here and is the only one LogFileCheckModHeader
                // accepts. The blocks that follow are written by DataBlock_1_1.WriteStream, not by
                // the formatter.
                theFormatter.Serialize(logStream, new ModuleHeader(1, 1, this.SerialString, this.userName));
                return "";
            }
            catch (Exception e)
            {
                return e.ToString();
            }
        }

        public bool LogFileSave(object theDataBlock)
        {
            try
            {
                if (logStream == null) return true;
                if (!(theDataBlock is DataBlock_1_1)) return false;
                // Blocks are appended to the stream in the order DataUpdate decodes them.
                return ((DataBlock_1_1)theDataBlock).WriteStream(logStream);
            }
            catch (Exception e)
            {
                if (messDelegate != null) messDelegate(this, "LogFile:-" + e.ToString());
                return false;
            }
        }

        public bool LogFileClose()
        {
            if (logStream != null)
            {
                logStream.Close();
                logStream = null;
            }
            return true;
        }

        /// <returns>Empty string if the module header is known, else the error</returns>
        public string LogFileCheckModHeader(Stream theBinaryStream, BinaryFormatter theFormatter, int theModVer)
        {
            try
            {
                // Reset first, so any failure below leaves LogFileReadBlock refusing blocks.
                expectedDataVer1 = -1;
                expectedDataVer2 = -1;
                if (theModVer != ModVersion) return "Unknown module version number";

                // The stream must be positioned just after the GlobalFileHeader, which the caller
                // has already read.
                ModuleHeader modHead = (ModuleHeader)theFormatter.Deserialize(theBinaryStream);
                if ((modHead.verNum1 != 1) || (modHead.verNum2 != 1)) return "Unknown data version number";

                expectedDataVer1 = modHead.verNum1;
                expectedDataVer2 = modHead.verNum2;
                return "";
            }
            catch (Exception e)
            {
                return e.ToString();
            }
        }

        /// <summary>The next block, in the data version of the header; null if the version is unknown.</summary>
        private DataBlock_1_1 LogFileReadBlock(Stream theBinaryStream)
        {
            // Returns null rather than guessing a layout for another version.
            if ((expectedDataVer1 != 1) || (expectedDataVer2 != 1)) return null;
            DataBlock_1_1 db = new DataBlock_1_1();
            db.ReadStream(theBinaryStream);
            return db;
        }

        /// <returns>Empty string if a block was read, else the error</returns>
        public string LogFileHeaderGetStartDate(Stream theBinaryStream, BinaryFormatter theFormatter, out DateTime theStartDate, out ulong theStartNs)
        {
            theStartDate = DateTime.MinValue;
            theStartNs = 0;
            try
            {
                // This consumes the block, so whatever the caller reads next starts at the
                // following block.
                DataBlock_1_1 db = LogFileReadBlock(theBinaryStream);
                if (db == null) return "Unknown data version number";
                theStartDate = db.date;
                theStartNs = db.startNs;
                return "";
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        /// <summary>Reads the first block and writes the CSV header that names its signals.</summary>
        public bool LogFileHeaderToCSV(Stream theBinaryStream, StreamWriter theCsvWriter, BinaryFormatter theFormatter, string listSep)
        {
            try
            {
                // The first block is read only for its signal names; its samples aren't written as
                // rows here.
                DataBlock_1_1 db = LogFileReadBlock(theBinaryStream);
                if (db == null) return false;

                theCsvWriter.WriteLine("Module file data");
                theCsvWriter.WriteLine("Start time" + listSep + db.date.ToShortDateString() + listSep + db.date.ToLongTimeString());
                theCsvWriter.WriteLine();
                theCsvWriter.WriteLine("Start Ref" + listSep + db.startNs.ToString());

                // module user name, serial, channel and input rows, then the signal names
                string users = "", serials = "", chans = "", inputs = "", names = "Time (ns)";
                // One column per signal. The module name and serial repeat in each column so every
                // column is labelled on its own.
                foreach (DataBlock_1_1.SignalStruct_1_1 sig in db.signals)
                {
                    users += listSep + db.UserName;
                    serials += listSep + db.SerialString;
                    chans += listSep + "Channel " + sig.channelNum.ToString();
                    inputs += listSep + "Input " + sig.inputNum.ToString();
                    names += listSep + sig.userName;
                }
                theCsvWriter.WriteLine(users);
                theCsvWriter.WriteLine(serials);
                theCsvWriter.WriteLine(chans);
                theCsvWriter.WriteLine(inputs);
                theCsvWriter.WriteLine(names);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>Reads one block and writes a row for each sample time, with the volts of the
        /// signals sampled then and empty cells for the others, each cell ended by a separator.</summary>
        public bool LogFileDataToCSV(Stream theBinaryStream, StreamWriter theCsvWriter, BinaryFormatter theFormatter, string listSep)
        {
            try
            {
                DataBlock_1_1 db = LogFileReadBlock(theBinaryStream);
                if (db == null) return false;

                // Signals are sampled in different slots and so at different times. Rows are
                // merged by time and sorted; for example, A at 0 and B at 100,000 ns give two
                // rows, each with one cell left blank.
                SortedDictionary<ulong, string[]> rows = new SortedDictionary<ulong, string[]>();
                for (int i = 0; i < db.signals.Length; i++)
                {
                    foreach (SampleStruct_1_1 sample in db.signals[i].data)
                    {
                        string[] row;
                        if (!rows.TryGetValue(sample.nsTime, out row))
                        {
                            // Cells never filled stay null, and string.Join writes them as empty.
                            row = new string[db.signals.Length];
                            rows.Add(sample.nsTime, row);
                        }
                        row[i] = sample.voltage.ToString("0.0000");
                    }
                }
                foreach (KeyValuePair<ulong, string[]> row in rows)
                {
                    // Each row ends in a separator after its last cell.
                    theCsvWriter.WriteLine(row.Key.ToString() + listSep + string.Join(listSep, row.Value) + listSep);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// BinaryFormatter stores this struct with its field names, so renaming or retyping a field
        /// stops older log files from being read.
        /// </summary>
        [Serializable]
        public struct ModuleHeader
        {
            public int verNum1;
            public int verNum2;
            public string sNum;
            public string uNum;

            public ModuleHeader(int theVerNum1, int theVerNum2, string theSNum, string theUName)
            {
                verNum1 = theVerNum1;
                verNum2 = theVerNum2;
                sNum = theSNum;
                uNum = theUName;
            }
        }
        #endregion

        #region Data types

        public struct SampleStruct_1_1
        {
            public ulong nsTime;
            public double voltage;
        }

        /// <summary>The samples of one acquisition read, each signal on its own times.</summary>
        public class DataBlock_1_1
        {
            public string SerialString;
            public string UserName;

            public struct SignalStruct_1_1
            {
                public int channelNum;
                public int inputNum;
                public string userName;
                public double voltMax;
                public SampleStruct_1_1[] data;
            }
            public SignalStruct_1_1[] signals;

            public bool isInSync;
            public ulong startNs;
            public DateTime date;

            public bool WriteStream(Stream theStream)
            {
                // The writer isn't disposed, because disposing it would close logStream, which is
                // still in use.
                BinaryWriter writer = new BinaryWriter(theStream);
                writer.Write(SerialString);
                writer.Write(UserName);
                // Layout: strings with length prefixes, the signal count, then for each signal its
                // fields, its sample count and its time/volt pairs. ReadStream must read in
                // exactly this order.
                writer.Write(signals.Length);
                for (int i = 0; i < signals.Length; i++)
                {
                    writer.Write(signals[i].channelNum);
                    writer.Write(signals[i].inputNum);
                    writer.Write(signals[i].userName);
                    writer.Write(signals[i].voltMax);
                    writer.Write(signals[i].data.Length);
                    for (int j = 0; j < signals[i].data.Length; j++)
                    {
                        writer.Write(signals[i].data[j].nsTime);
                        writer.Write(signals[i].data[j].voltage);
                    }
                }
                writer.Write(isInSync);
                writer.Write(startNs);
                // ToBinary keeps the DateTime's Kind, which FromBinary restores.
                writer.Write(date.ToBinary());
                return true;
            }

            public bool ReadStream(Stream theStream)
            {
                // A stream that ends early makes BinaryReader throw; the CSV and start-date
                // readers catch that.
                BinaryReader reader = new BinaryReader(theStream);
                SerialString = reader.ReadString();
                UserName = reader.ReadString();
                // The stored count sizes the array before its entries are read.
                signals = new SignalStruct_1_1[reader.ReadInt32()];
                for (int i = 0; i < signals.Length; i++)
                {
                    signals[i].channelNum = reader.ReadInt32();
                    signals[i].inputNum = reader.ReadInt32();
                    signals[i].userName = reader.ReadString();
                    signals[i].voltMax = reader.ReadDouble();
                    signals[i].data = new SampleStruct_1_1[reader.ReadInt32()];
                    for (int j = 0; j < signals[i].data.Length; j++)
                    {
                        signals[i].data[j].nsTime = reader.ReadUInt64();
                        signals[i].data[j].voltage = reader.ReadDouble();
                    }
                }
                isInSync = reader.ReadBoolean();
                startNs = reader.ReadUInt64();
                date = DateTime.FromBinary(reader.ReadInt64());
                return true;
            }
        }

        /// <summary>The signals a run decodes, as daq_graph lists them.</summary>
        public class DecodeDataStruct
        {
            public struct Signal
            {
                public int ChannelNum;
                public int InputNum;
                public string UserName;
                public double VoltMax;
                public double VoltMin;
            }
            public List<Signal> signals = new List<Signal>();

            /// <summary>The index of a channel's input, or -1.</summary>
            public int IndexOf(int theChannel, int theInput)
            {
                // Linear search; the first match wins.
                for (int i = 0; i < signals.Count; i++)
                {
                    if (signals[i].ChannelNum == theChannel && signals[i].InputNum == theInput) return i;
                }
                return -1;
            }
        }
        #endregion

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton toolStripButMRun;
        private System.Windows.Forms.ToolStripButton toolStripButMStop;
        private System.Windows.Forms.ToolStripButton toolStripButMReset;
        private System.Windows.Forms.ToolStripButton toolStripButMSelfTest;
        private System.Windows.Forms.ToolStripButton toolStripButMPing;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPageConfig;
        private System.Windows.Forms.TabPage tabPageGraph;
        private System.Windows.Forms.TabPage tabPageInfo;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label sampleRateLabel;
        private System.Windows.Forms.NumericUpDown sampleRateUpDn;
        private System.Windows.Forms.Label sampleRateUnitsLabel;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.CheckBox logFileCheck;
        private System.Windows.Forms.Label logFileNameLabel;
        private System.Windows.Forms.TextBox logFileNameEdit;
        private System.Windows.Forms.Button logFileNameBut;
        private System.Windows.Forms.Panel channelPanel;
        private daq_graph daq_graph1;
        private System.Windows.Forms.ListView modInfoListView;
        private System.Windows.Forms.ColumnHeader columnHeaderProperty;
        private System.Windows.Forms.ColumnHeader columnHeaderValue;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the toolbar and the Config, Graph and Information tabs. The sample rate is
        /// limited to 1 to 100,000 S/s with a default of 10,000; the channel controls are added
        /// later by SetUp.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(module_daq2500xGII));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButMRun = new System.Windows.Forms.ToolStripButton();
            this.toolStripButMStop = new System.Windows.Forms.ToolStripButton();
            this.toolStripButMReset = new System.Windows.Forms.ToolStripButton();
            this.toolStripButMSelfTest = new System.Windows.Forms.ToolStripButton();
            this.toolStripButMPing = new System.Windows.Forms.ToolStripButton();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPageConfig = new System.Windows.Forms.TabPage();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.sampleRateLabel = new System.Windows.Forms.Label();
            this.sampleRateUpDn = new System.Windows.Forms.NumericUpDown();
            this.sampleRateUnitsLabel = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.logFileCheck = new System.Windows.Forms.CheckBox();
            this.logFileNameLabel = new System.Windows.Forms.Label();
            this.logFileNameEdit = new System.Windows.Forms.TextBox();
            this.logFileNameBut = new System.Windows.Forms.Button();
            this.channelPanel = new System.Windows.Forms.Panel();
            this.tabPageGraph = new System.Windows.Forms.TabPage();
            this.daq_graph1 = new daq_graph();
            this.tabPageInfo = new System.Windows.Forms.TabPage();
            this.modInfoListView = new System.Windows.Forms.ListView();
            this.columnHeaderProperty = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderValue = new System.Windows.Forms.ColumnHeader();
            this.toolStrip1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPageConfig.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sampleRateUpDn)).BeginInit();
            this.tabPageGraph.SuspendLayout();
            this.tabPageInfo.SuspendLayout();
            this.SuspendLayout();
            //
            // label
            //
            this.label.Size = new System.Drawing.Size(1010, 23);
            //
            // toolStrip1
            //
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButMRun,
            this.toolStripButMStop,
            this.toolStripButMReset,
            this.toolStripButMSelfTest,
            this.toolStripButMPing});
            this.toolStrip1.Location = new System.Drawing.Point(0, 23);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStrip1.Size = new System.Drawing.Size(1010, 36);
            this.toolStrip1.TabIndex = 29;
            //
            // toolStripButMRun
            //
            this.toolStripButMRun.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButMRun.Image")));
            this.toolStripButMRun.ImageTransparentColor = System.Drawing.Color.Olive;
            this.toolStripButMRun.Name = "toolStripButMRun";
            this.toolStripButMRun.Text = "Run";
            this.toolStripButMRun.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButMRun.Click += new System.EventHandler(this.toolStripButMRun_Click);
            //
            // toolStripButMStop
            //
            this.toolStripButMStop.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButMStop.Image")));
            this.toolStripButMStop.ImageTransparentColor = System.Drawing.Color.Olive;
            this.toolStripButMStop.Name = "toolStripButMStop";
            this.toolStripButMStop.Text = "Stop";
            this.toolStripButMStop.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButMStop.Click += new System.EventHandler(this.toolStripButMStop_Click);
            //
            // toolStripButMReset
            //
            this.toolStripButMReset.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButMReset.Image")));
            this.toolStripButMReset.ImageTransparentColor = System.Drawing.Color.Olive;
            this.toolStripButMReset.Name = "toolStripButMReset";
            this.toolStripButMReset.Text = "Reset";
            this.toolStripButMReset.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButMReset.Click += new System.EventHandler(this.toolStripButMReset_Click);
            //
            // toolStripButMSelfTest
            //
            this.toolStripButMSelfTest.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButMSelfTest.Image")));
            this.toolStripButMSelfTest.ImageTransparentColor = System.Drawing.Color.Olive;
            this.toolStripButMSelfTest.Name = "toolStripButMSelfTest";
            this.toolStripButMSelfTest.Text = "Test";
            this.toolStripButMSelfTest.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButMSelfTest.Click += new System.EventHandler(this.toolStripButMSelfTest_Click);
            //
            // toolStripButMPing
            //
            this.toolStripButMPing.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButMPing.Image")));
            this.toolStripButMPing.ImageTransparentColor = System.Drawing.Color.Olive;
            this.toolStripButMPing.Name = "toolStripButMPing";
            this.toolStripButMPing.Text = "Focus";
            this.toolStripButMPing.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButMPing.Click += new System.EventHandler(this.toolStripButMPing_Click);
            //
            // tabControl1
            //
            this.tabControl1.Controls.Add(this.tabPageConfig);
            this.tabControl1.Controls.Add(this.tabPageGraph);
            this.tabControl1.Controls.Add(this.tabPageInfo);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 59);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(1010, 448);
            this.tabControl1.TabIndex = 28;
            //
            // tabPageConfig
            //
            this.tabPageConfig.AutoScroll = true;
            this.tabPageConfig.Controls.Add(this.channelPanel);
            this.tabPageConfig.Controls.Add(this.groupBox2);
            this.tabPageConfig.Location = new System.Drawing.Point(4, 22);
            this.tabPageConfig.Name = "tabPageConfig";
            this.tabPageConfig.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageConfig.Size = new System.Drawing.Size(1002, 422);
            this.tabPageConfig.TabIndex = 0;
            this.tabPageConfig.Text = "Config";
            this.tabPageConfig.UseVisualStyleBackColor = true;
            //
            // groupBox2
            //
            this.groupBox2.Controls.Add(this.sampleRateLabel);
            this.groupBox2.Controls.Add(this.sampleRateUpDn);
            this.groupBox2.Controls.Add(this.sampleRateUnitsLabel);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.logFileCheck);
            this.groupBox2.Controls.Add(this.logFileNameLabel);
            this.groupBox2.Controls.Add(this.logFileNameEdit);
            this.groupBox2.Controls.Add(this.logFileNameBut);
            this.groupBox2.Location = new System.Drawing.Point(6, 6);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(665, 68);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Options";
            //
            // sampleRateLabel
            //
            this.sampleRateLabel.AutoSize = true;
            this.sampleRateLabel.Location = new System.Drawing.Point(12, 23);
            this.sampleRateLabel.Name = "sampleRateLabel";
            this.sampleRateLabel.Text = "Sample rate";
            //
            // sampleRateUpDn
            //
            this.sampleRateUpDn.Location = new System.Drawing.Point(85, 20);
            this.sampleRateUpDn.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            this.sampleRateUpDn.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.sampleRateUpDn.Name = "sampleRateUpDn";
            this.sampleRateUpDn.Size = new System.Drawing.Size(80, 20);
            this.sampleRateUpDn.TabIndex = 3;
            this.sampleRateUpDn.ThousandsSeparator = true;
            this.sampleRateUpDn.Value = new decimal(new int[] { 10000, 0, 0, 0 });
            this.sampleRateUpDn.ValueChanged += new System.EventHandler(this.sampleRateUpDn_ValueChanged);
            //
            // sampleRateUnitsLabel
            //
            this.sampleRateUnitsLabel.AutoSize = true;
            this.sampleRateUnitsLabel.Location = new System.Drawing.Point(170, 23);
            this.sampleRateUnitsLabel.Name = "sampleRateUnitsLabel";
            this.sampleRateUnitsLabel.Text = "S/s";
            //
            // label5
            //
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(219, 23);
            this.label5.Name = "label5";
            this.label5.Text = "Log to file";
            //
            // logFileCheck
            //
            this.logFileCheck.Location = new System.Drawing.Point(278, 22);
            this.logFileCheck.Name = "logFileCheck";
            this.logFileCheck.Size = new System.Drawing.Size(24, 16);
            this.logFileCheck.TabIndex = 6;
            this.logFileCheck.CheckedChanged += new System.EventHandler(this.logFileCheck_CheckedChanged);
            //
            // logFileNameLabel
            //
            this.logFileNameLabel.AutoSize = true;
            this.logFileNameLabel.Location = new System.Drawing.Point(219, 43);
            this.logFileNameLabel.Name = "logFileNameLabel";
            this.logFileNameLabel.Text = "File Name";
            //
            // logFileNameEdit
            //
            this.logFileNameEdit.Location = new System.Drawing.Point(278, 39);
            this.logFileNameEdit.Name = "logFileNameEdit";
            this.logFileNameEdit.Size = new System.Drawing.Size(290, 20);
            this.logFileNameEdit.TabIndex = 9;
            //
            // logFileNameBut
            //
            this.logFileNameBut.Location = new System.Drawing.Point(574, 39);
            this.logFileNameBut.Name = "logFileNameBut";
            this.logFileNameBut.Size = new System.Drawing.Size(24, 20);
            this.logFileNameBut.TabIndex = 10;
            this.logFileNameBut.Text = "...";
            this.logFileNameBut.Click += new System.EventHandler(this.logFileNameBut_Click);
            //
            // channelPanel
            //
            this.channelPanel.Location = new System.Drawing.Point(0, 80);
            this.channelPanel.Name = "channelPanel";
            this.channelPanel.Size = new System.Drawing.Size(1000, 320);
            this.channelPanel.TabIndex = 4;
            //
            // tabPageGraph
            //
            this.tabPageGraph.Controls.Add(this.daq_graph1);
            this.tabPageGraph.Location = new System.Drawing.Point(4, 22);
            this.tabPageGraph.Name = "tabPageGraph";
            this.tabPageGraph.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageGraph.Size = new System.Drawing.Size(1002, 422);
            this.tabPageGraph.TabIndex = 1;
            this.tabPageGraph.Text = "Graph";
            this.tabPageGraph.UseVisualStyleBackColor = true;
            //
            // daq_graph1
            //
            this.daq_graph1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.daq_graph1.Location = new System.Drawing.Point(3, 3);
            this.daq_graph1.Name = "daq_graph1";
            this.daq_graph1.Size = new System.Drawing.Size(996, 416);
            this.daq_graph1.TabIndex = 0;
            //
            // tabPageInfo
            //
            this.tabPageInfo.Controls.Add(this.modInfoListView);
            this.tabPageInfo.Location = new System.Drawing.Point(4, 22);
            this.tabPageInfo.Name = "tabPageInfo";
            this.tabPageInfo.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageInfo.Size = new System.Drawing.Size(1002, 422);
            this.tabPageInfo.TabIndex = 2;
            this.tabPageInfo.Text = "Information";
            this.tabPageInfo.UseVisualStyleBackColor = true;
            //
            // modInfoListView
            //
            this.modInfoListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderProperty,
            this.columnHeaderValue});
            this.modInfoListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.modInfoListView.GridLines = true;
            this.modInfoListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.modInfoListView.Location = new System.Drawing.Point(3, 3);
            this.modInfoListView.Name = "modInfoListView";
            this.modInfoListView.Size = new System.Drawing.Size(996, 416);
            this.modInfoListView.TabIndex = 2;
            this.modInfoListView.UseCompatibleStateImageBehavior = false;
            this.modInfoListView.View = System.Windows.Forms.View.Details;
            //
            // columnHeaderProperty
            //
            this.columnHeaderProperty.Text = "Property";
            this.columnHeaderProperty.Width = 300;
            //
            // columnHeaderValue
            //
            this.columnHeaderValue.Text = "Value";
            this.columnHeaderValue.Width = 300;
            //
            // module_daq2500xGII
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.toolStrip1);
            this.Name = "module_daq2500xGII";
            this.Size = new System.Drawing.Size(1010, 507);
            this.Controls.SetChildIndex(this.label, 0);
            this.Controls.SetChildIndex(this.toolStrip1, 0);
            this.Controls.SetChildIndex(this.tabControl1, 0);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.tabPageConfig.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sampleRateUpDn)).EndInit();
            this.tabPageGraph.ResumeLayout(false);
            this.tabPageInfo.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
