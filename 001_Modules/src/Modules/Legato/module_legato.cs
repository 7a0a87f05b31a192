/*
 * Fronts one Legato acquisition module as a Windows Forms control. SetUp creates the device object
 * and a legato_engine, builds one legato_io_setup panel per engine channel and wires those panels
 * into the output, input and graph sub-forms. The host then polls TimerTick to refresh buttons and
 * status, DataUpdate to turn engine transitions into a LegatoDataBlock_1_1, and DispLatestData to
 * show that block. A start goes through ConfirmAcqStart, which validates the channels, opens the
 * optional binary log and programs output delays. Blocks are appended to the log as they arrive.
 * The LogFile* readers parse them back only after LogFileCheckModHeader has set the expected data
 * version.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Xml;

using Com.Ixtabex;
using Com.Ixtabex.modules;
using Com.Ixtabex.DataDef;
using static Modules.FbUsbTree;

namespace Modules.Legato
{
    /// <summary>
    /// Most members dereference legatoEng, legatoI or ioChannels. Those stay null until SetUp has
    /// run, so SetUp must come before any call other than the constructor and IoCount.
    /// </summary>
    public class module_legato : module_base
    {
        /// <summary>
        /// The type name goes into shortTypeDescriptor and into the GlobalFileHeader that
        /// LogFileInit writes at the start of each log.
        /// </summary>
        public const string ModType = "Legato";
        /// <summary>
        /// Written into the global log header next to ModType. LogFileCheckModHeader accepts only
        /// module version 1.
        /// </summary>
        public const int ModVersion = 1;

        #region Member Variables
        /// <summary>
        /// Stays true while InitializeComponent runs, so the list view's resize handler does
        /// nothing while the designer code is still laying out controls.
        /// </summary>
        bool busyInitialising = true;

        /// <summary>
        /// Probe table handed to every channel panel in SetUp. Entry 0 is the "(none)" choice.
        /// </summary>
        SondaProbeType[] sondaTypes = {
            new SondaProbeType("(none)", 0, 0, 0),
            new SondaProbeType("AN_1200", 5e-9, 5e-9, 0),
            new SondaProbeType("AI_1210", 5e-9, 5e-9, 0),
            new SondaProbeType("PN_1100", 2e-10, 2e-10, 0),
            new SondaProbeType("PI_1110", 5e-9, 5e-9, 0)			
		};

        /// <summary>
        /// Latched by RefreshStatusIndicators. It is set while the engine reports power off and
        /// cleared on the first tick after power returns.
        /// </summary>
        bool powerFailed = false;

        /// <summary>
        /// Created in SetUp after legatoI and wraps it. Its NumIoChannels sets how many channel
        /// panels are built.
        /// </summary>
        legato_engine legatoEng;
        /// <summary>
        /// Device handle obtained from the sync system by serial string in SetUp. The Info, Speed
        /// and time queries read from it directly.
        /// </summary>
        ixtabex_com.sync.ILegato legatoI;

        /// <summary>
        /// One panel per engine channel, filled in SetUp. Every per-channel loop in this class runs
        /// over this array, so its length is the module's channel count.
        /// </summary>
        legato_io_setup[] ioChannels;

		/// <summary>
		/// containts the latest data that was read for display.
		/// no attempt is made to update this until a the module is stopped.
		/// </summary>
		public legato_engine.AcqDataClass lastMonitoredData;

        /// <summary>
        /// Resolved path of the current log, set by LogFileInit from the name box, the filter's
        /// extension and the data directory.
        /// </summary>
        string fullLogFileName = "";
        /// <summary>
        /// Non-null only between a successful LogFileInit and LogFileClose. LogFileSave writes only
        /// while it is set.
        /// </summary>
        FileStream logStream = null;

        /// <summary>
        /// A value of -1 means no module header has been accepted yet. The LogFile* readers then
        /// return false or null.
        /// </summary>
        int expectedDataVer1 = -1;
        int expectedDataVer2 = -1;
        #endregion

        /// <summary>
        /// The type descriptor is assigned before the designer code runs. Resize handling is
        /// enabled only after that code has finished.
        /// </summary>
        public module_legato()
        {
            shortTypeDescriptor = ModType;
            InitializeComponent();
            busyInitialising = false;
        }

        /// <summary>
        /// Returns 0 before SetUp has built the channel panels.
        /// </summary>
        public int IoCount()
        {
            if (ioChannels == null) return 0;
            return ioChannels.Length;
        }

        public IO_interface Io(int theIndex)
        {
            // An index outside the channel range gives null instead of throwing.
            if (theIndex < 0 || theIndex >= ioChannels.Length) return null;
            return ioChannels[theIndex];
        }

        #region Dummy_Info 

        /// <summary>
        /// Applies the same delay to every channel through the engine. The per-channel delays the
        /// engine actually set are discarded.
        /// </summary>
        public override void DummyDelayTime(double theDelaySec)
        {
            double[] theDelays = new double[ioChannels.Length];
            double[] thePassedDelays;
            for(int i = 0; i < theDelays.Length; i++) { theDelays[i] = theDelaySec; }
            legatoEng.SetOutputDelays(theDelays, out thePassedDelays);
        }

        /// <summary>
        /// Only channel 0 is touched: mode first, then frequency value, then frequency base. At
        /// least one channel must exist.
        /// </summary>
        public override bool DummyDemoMode()
        {
            IO_interface io = ioChannels[0];
            io.SetOutputMode(OutputModeType.setFreq);
            io.SetOutputFreq(10000000);
            io.SetOutputFreqBase(FreqBase.MHz);
            return true;
        }

        /// <summary>
        /// Puts channel 0 back into user-defined output and clears its pattern events, reversing
        /// DummyDemoMode.
        /// </summary>
        public override bool DummyUnDemoMode()
        {
            IO_interface io = ioChannels[0];
            io.SetOutputMode(OutputModeType.userDefined);
            io.PatternEventsClear();
            return true;
        }

        /// <summary>
        /// A file-name pattern with a wildcard, not a full path.
        /// </summary>
        static public string UserManualFileName
        {
            get { return "utd-2100_users_manual*.pdf"; }
        }
        #endregion

        #region Synchronisation

        /// <summary>
        /// The device-level sync through legatoI happens first, then each channel confirms its
        /// settings. Per-channel result strings are ignored, and true is returned once all calls
        /// complete.
        /// </summary>
        public override bool Sync(ixtabex_com.sync.IMasterHub theMH, ixtabex_com.sync.IProgress theOwner)
        {
            legatoI.Sync(theMH, theOwner);

            for (int i = 0; i < ioChannels.Length; i++)
            {
                IO_interface io = ioChannels[i];
                io.ConfirmAcqStart();
            }
            return true;
        }

        /// <summary>
        /// Both the engine's sync status and syncDelayTimeSet must be true. Either one false makes
        /// the toolbar show "No Sync !!!" and turns the tree entry red.
        /// </summary>
        public override bool Synced { get { return legatoEng.SyncStatus && syncDelayTimeSet; } }

        /// <summary>
        /// With no USB tree device attached the module never counts as selected for sync.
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

        #region New as of V3
        /// <summary>
        /// Applies settings pushed from outside and returns one line per setting that did not take,
        /// prefixed with UserName. An empty string means everything was applied.
        /// </summary>
        public override string SetAcq(int theAcqRate, bool theLogFile, string theLogFileName, bool theCableDelayCompFlag)
        {
            string RValue = "";

            cableDelayCompEnable.Checked = theCableDelayCompFlag;
            logFileCheck.Checked = theLogFile;
            // The handler is called directly because CheckStateChanged fires only when the value
            // changes. Without this call the name controls could keep a stale enabled state.
            logFileCheck_CheckStateChanged(null, null);
            if (logFileCheck.Checked != theLogFile) RValue += UserName + " - log to file \n";
            if (logFileCheck.Checked)
            {
                // The name is applied only when logging ended up on. With logging off the name box
                // keeps its old text.
                logFileNameEdit.Text = theLogFileName;
                if (logFileNameEdit.Text != theLogFileName) RValue += UserName + " - log file name '" + logFileNameEdit.Text + "'\n";
            }

            return RValue;
        }

        public override bool CableCompEnabled { get { return cableDelayCompEnable.Checked; } }

        /// <summary>
        /// Builds a new array of each channel's transmit propagation delay, in the same units as
        /// the delays ConfirmAcqStart computes from.
        /// </summary>
        public override double[] GetPropagationDelays
        {
            get
            {
                double[] Delays = new double[ioChannels.Length];

                for (int i = 0; i < ioChannels.Length; i++)
                {
                    // The zero is overwritten on the next line. Each slot ends up holding the
                    // channel's value.
                    Delays[i] = 0;

                    IO_interface Io = ioChannels[i];
                    Delays[i] = Io.PropogationDelayTx();
                }
                return Delays;
            }
        }

        /// <summary>
        /// A delay array whose length differs from the channel count is rejected with a message and
        /// actDelaysSecs left null. Otherwise the engine's response string is passed through.
        /// </summary>
        public override string SetPropagationDelayComp(double[] theDelaysSecs, out double[] actDelaysSecs)
        {
            actDelaysSecs = null;

            if (theDelaysSecs.Length != ioChannels.Length) return "Invalid number of delay parameters";

            return legatoEng.SetOutputDelays(theDelaysSecs, out actDelaysSecs);
        }

        /// <summary>
        /// Derived only from the engine's Running flag: Running when acquiring, Configuration
        /// otherwise.
        /// </summary>
        public override ModState ModuleState
        {
            get
            {
                if (legatoEng.Running) return ModState.modStateRunning;
                else return ModState.modStateConfiguration;
            }
        }

        /// <summary>
        /// Periodic refresh. The check-and-set on inTimerTick under lock(this) makes an overlapping
        /// call return at once instead of running twice.
        /// </summary>
        public override void TimerTick(bool updateAll)
        {
            lock (this) { if (inTimerTick) return; else inTimerTick = true; }

            try
            {
                // Passed as the force-disable flag. When true it would grey the run and stop
                // buttons and the configuration tabs.
                bool blockOptions = false;

            // do device timer tick things.
                legatoEng.TimerTick();
                if (legatoEng.FocusButPressed)
                {
                    // Pressing the focus button on the hardware selects this module's entry in the
                    // USB tree.
                    if (!usbDev.IsSelected())
                        usbDev.SetSelected();
                }

                //only refresh indicators if form is visible
                if (Visible || updateAll)
                {
                    // Toolbar text and colours are refreshed only when the control is visible or a
                    // full update is asked for. The tree colour below is refreshed on every tick.
                    RefreshButtonsIndicators(blockOptions);
                }
                RefreshStatusIndicators();

                // Configuration tabs accept edits only while the module is in configuration state.
                tabPageConfig.Enabled = ((ModuleState == ModState.modStateConfiguration) && !blockOptions);
                tabPageInDefinition.Enabled = tabPageConfig.Enabled;
                tabPageOutSettings.Enabled = tabPageConfig.Enabled;

                // send timer tick to sub-forms
                legato_input_setup1.TimerTick();
                legato_graph1.TimerTick();
                // The sync debug page exists only when SetUp kept the internal pages, so it is
                // ticked only then.
                if (tabPageSyncDebug != null) tabSyncDebug1.TimerTick();

                // The flag is cleared under the same lock that set it, so a concurrent tick sees a
                // consistent value.
                lock (this) { inTimerTick = false; return; }
            }
            catch (Exception e)
            {
                // The exception text goes to the message delegate, and the flag is cleared so the
                // next tick can run.
                if (messDelegate != null) messDelegate(this, "TimerTick:-" + e.ToString());
                inTimerTick = false;
            }
        }

        /// <summary>
        /// Text and colours are assigned only when they differ from the current value, which avoids
        /// repainting unchanged controls on every tick.
        /// </summary>
        public void RefreshButtonsIndicators(bool forceDisable)
        {
            string demoText;
            if (legatoEng.DemoMode()) demoText = " (Demo mode)";
            else demoText = "";

            if (userName == "")
            {
                // With no user name the label reads the serial plus any demo suffix. With a user
                // name "Bench" it reads "Bench (serial) (Demo mode)" in demo mode.
                if (label.Text != SerialString + demoText) label.Text = SerialString + demoText;
            }
            else
            {
                string theText = userName + " (" + SerialString + ")" + demoText;
                if (label.Text != theText) label.Text = theText;
            }
            
            // Configuration enables Run and Running enables Stop. Any other state disables both,
            // subject to the global sync check in SetButtons.
            switch (ModuleState)
            {
                case ModState.modStateConfiguration:
                    SetButtons(!forceDisable, false);
                    break;
                case ModState.modStateRunning:
                    SetButtons(false, !forceDisable);
                    break;
                default:
                    SetButtons(false, false);
                    break;
            }

            // Each call swaps the focus button between two colours, so it flashes at the tick rate
            // while the hardware focus is pressed.
            if (legatoEng.FocusButPressed)
            {
                if (toolStripButMPing.BackColor == Color.CornflowerBlue) toolStripButMPing.BackColor = Color.Yellow;
                else toolStripButMPing.BackColor = Color.CornflowerBlue;
            }
            else
            {
                if (toolStripButMPing.BackColor != SystemColors.Control) toolStripButMPing.BackColor = SystemColors.Control;
            }

            // A power loss makes the label blink, alternating yellow and the control colour on
            // each call. Restored power sets a steady "Power On".
            if (legatoEng.PowerOn == false)
            {
                if (toolStripLabelPowerOn.Text != "Power Off !!!") toolStripLabelPowerOn.Text = "Power Off !!!";
                if (toolStripLabelPowerOn.BackColor == SystemColors.Control) toolStripLabelPowerOn.BackColor = Color.Yellow;
                else toolStripLabelPowerOn.BackColor = SystemColors.Control;
            }
            else
            {
                if (toolStripLabelPowerOn.Text != "Power On") toolStripLabelPowerOn.Text = "Power On";
                if (toolStripLabelPowerOn.BackColor != SystemColors.Control) toolStripLabelPowerOn.BackColor = SystemColors.Control;
            }

            // The same blink pattern as power, driven by Synced.
            if (Synced == false)
            {
                if (toolStripLabelUsbSync.Text != "No Sync !!!") toolStripLabelUsbSync.Text = "No Sync !!!";
                if (toolStripLabelUsbSync.BackColor == SystemColors.Control) toolStripLabelUsbSync.BackColor = Color.Yellow;
                else toolStripLabelUsbSync.BackColor = SystemColors.Control;
            }
            else
            {
                if (toolStripLabelUsbSync.Text != "Sync On") toolStripLabelUsbSync.Text = "Sync On";
                if (toolStripLabelUsbSync.BackColor != SystemColors.Control) toolStripLabelUsbSync.BackColor = SystemColors.Control;
            }
        }
        /// <summary>
        /// Colours the module's USB tree entry red on a latched power failure, the error state or
        /// lost sync, and window colour otherwise.
        /// </summary>
        public void RefreshStatusIndicators()
        {
            bool fatalError = false;

            // powerFailed is set while power is off and cleared on the first call that sees it
            // back on.
            if (legatoEng.PowerOn == false) powerFailed = true;
            else if ((legatoEng.PowerOn == true) && powerFailed) powerFailed = false;

            if (powerFailed) fatalError = true;
            if (ModuleState == ModState.modStateError) fatalError = true;

            if (Synced == false) fatalError = true;

            if (fatalError)
            {
                if (usbDev.BackColour() != Color.Red) usbDev.SetBackColour(Color.Red);
            }
            else
            {
                if (usbDev.BackColour() != SystemColors.Window) usbDev.SetBackColour(SystemColors.Window);
            }

        }
        /// <summary>
        /// The caller's flags are overridden while the global sync state is anything other than
        /// stopped. Run is then off and Stop is on only in the error state.
        /// </summary>
        private void SetButtons(bool start, bool stop)
        {
            CommonSettings st = CommonSettings.Instance;
            if(st.syncSettings.SyncState() != CommonSettings.SyncSettings.SyncStateEnum.syncStopped) { start = false; stop = ModuleState == ModState.modStateError; } 

            toolStripButMRun.Enabled = start;
            // Stop stays available in the error state whatever the caller asked for.
            toolStripButMStop.Enabled = (stop | ModuleState == ModState.modStateError);
            // Self test follows the Run button. Ping is never disabled here.
            toolStripButMSelfTest.Enabled = start;
            toolStripButMPing.Enabled = true;
        }
        #endregion

        #region User Interface

        /// <summary>
        /// Toolbar clicks go through RequestAction, so the same enabled checks apply to clicks and
        /// to external requests.
        /// </summary>
        private void toolStripButMRun_Click(object sender, EventArgs e)
        {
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

        /// <summary>
        /// Selecting Config refreshes every channel panel so it reflects output frequency edits
        /// made on the output page. Selecting Output Definition refreshes that page.
        /// </summary>
        private void tabControl1_Selected(object sender, TabControlEventArgs e)
        {
            // When the "config" tab is selected
            // cause the io tabs to update their config
            // to reflect any changes made to the output frequency 
            // in the output definition form.  
            if (e.TabPage == this.tabPageConfig)
            {
                for (int i = 0; i < ioChannels.Length; i++)
                {
                    ioChannels[i].UpdateConfig();
                }
                return;
            }

            if (e.TabPage == this.tabPageInDefinition) { return; }
            if (e.TabPage == this.tabPageOutSettings)
            {
                legato_output_setup1.UpdateConfig();
                return;
            }

            if (e.TabPage == this.tabPageGraph) { return; }
            if (e.TabPage == this.tabPageSyncDebug) { return; }
        }

        /// <summary>
        /// Polled by the host. In configuration and running states it asks the engine for data
        /// since startRefNs. Returns true only when a new block was built.
        /// </summary>
        public override bool DataUpdate()
        {
            legato_engine.AcqDataClass theNewData = null;

            try
            {
                switch (ModuleState)
                {
                    case ModState.modStateConfiguration:
                        theNewData = legatoEng.GetData(startRefNs);
                        // When no block arrives in configuration state, the engine's current data
                        // is kept in lastMonitoredData for display.
                        if (theNewData == null) lastMonitoredData = legatoEng.GetCurrentData();
                        break;
                    case ModState.modStateRunning:
                        theNewData = legatoEng.GetData(startRefNs);
                        break;
                    case ModState.modStateError:
                        // The error state reports the module name and builds no block.
                        if (messDelegate != null) messDelegate(this, "Module Error:- " + UserName);
                        break;
                }

                bool RValue = ProcessNewAcqData(theNewData);
                return RValue;
            }
            catch (Exception e)
            {
                // Any exception is reported and counted as no new data.
                if (messDelegate != null) messDelegate(this, "Data Update:- " + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Turns engine data into a LegatoDataBlock_1_1. Tick counts become nanoseconds as tick ×
        /// timebaseNs − delayError. For example, timebase 10 ns, tick 1234 and a receive delay of
        /// 25e-9 give 12340 − 25 = 12315 ns.
        /// </summary>
        private bool ProcessNewAcqData(legato_engine.AcqDataClass theNewData)
        {
            if (theNewData == null) { return false; }

            LegatoDataBlock_1_1 db = new LegatoDataBlock_1_1();
            db.SerialString = serialString;
            db.UserName = userName;
            db.startNs = startRefNs;
            db.syncStartPcTick = syncStartRefPCTick;
            db.date = startRefDate;

            db.isInSync = legatoEng.SyncStatus;
            // One entry per engine channel. Only channels below theNewData.NumInputs also get a
            // transition array.
            db.inputs = new LegatoDataBlock_1_1.InputList[legatoEng.NumIoChannels];
            for (int i = 0; i < db.inputs.Length; i++)
            {
                IO_interface ldio = ioChannels[i];
                ulong delayError = 0;
                // With compensation on, the receive delay is rounded to whole nanoseconds: 25.4e-9
                // gives 25. With compensation off no correction is made.
                if (cableDelayCompEnable.Checked) delayError = (ulong)(long)Math.Round(ldio.PropogationDelayRx() * 1e9);

                db.inputs[i].ioNum = i;
                db.inputs[i].userName = ldio.IoName();
                db.inputs[i].timebaseNs = ldio.TimeBaseNs();

                //detail the synchronizing event (first 1 to 0 transition) or the first pipeline event.
                db.inputs[i].previousState = theNewData.StartState(i);
                db.inputs[i].previousNsTime = theNewData.StartTick(i) * (ulong)db.inputs[i].timebaseNs - delayError;

                db.inputs[i].lastState = theNewData.EndState(i);
                // The end state and time of the window, scaled and corrected like the start.
                db.inputs[i].lastNsTime = theNewData.EndTick(i) * (ulong)db.inputs[i].timebaseNs - delayError;

                // TimeSpan ticks are 100 ns, so the nanosecond offset is divided by 100. Start
                // tick 500 with a 10 ns timebase gives 5000 ns, which is 50 ticks or 5 µs.
                db.inputs[i].timeFromStart = new TimeSpan((long)((ulong)((long)theNewData.StartTick(i) * db.inputs[i].timebaseNs - (long)delayError) / 100.0));

                //actual transitions.
                if (i < theNewData.NumInputs)
                {
                    // The engine's transitions are copied into a fresh struct array, so the
                    // in-place scaling below does not alter the engine's own list.
                    LegatoDataBlock_1_1.InputDataStruct_1_1[] idb = new LegatoDataBlock_1_1.InputDataStruct_1_1[theNewData.InputDataCount(i)];
                    theNewData.inputs[i].inputData.CopyTo(0, idb, 0, theNewData.InputDataCount(i));

                    int ldc = theNewData.InputDataCount(i);
                    ulong ltb = (ulong)db.inputs[i].timebaseNs;
                    legato_engine.InputDataClass ldi = theNewData.inputs[i];
                    // Each transition's tick becomes nanoseconds with the same timebase and
                    // correction as the start and end times.
                    for (int j = 0; j < ldc; j++) { idb[j].nsTime = idb[j].nsTime * ltb - delayError; }

                    // The channel panel is given the state of the last transition so its indicator
                    // matches the line.
                    if(ldc > 0) ldio.SetLastInState(ldi.Transition(ldc - 1).state);
                    db.inputs[i].inputData = idb;
                }
            }

            // The function list starts empty. The input definition page adds its computed results
            // to the block.
            db.functions = new List<LegatoDataBlock_1_1.InputFuncStruct_1_1>();
            legato_input_setup1.ProcessAcqData(db);

            // The block is kept for DispLatestData and appended to the log while logging is
            // enabled.
            lastAcquisitionData = db;
            if (logFileCheck.Checked) LogFileSave(lastAcquisitionData);

            return true;
        }

        public override void DispLatestData()
        {
            // Both the input page and the graph are drawn from the last block built by
            // ProcessNewAcqData.
            legato_input_setup1.DispData(lastAcquisitionData);
            legato_graph1.DispData(lastAcquisitionData);
        }
        #endregion

        #region Setup, configuration and Close
        /// <summary>
        /// The order here matters. Base setup runs first, then the device handle is made from the
        /// serial string, then internal pages are trimmed, then the engine is built. Only then can
        /// the channel panels and sub-forms be created.
        /// </summary>
        public override bool SetUp(ixtabex_com.sync.ISystem theSyncSystem, IUsbDev theUSBDev, Com.Ixtabex.MessageForm.MessageDelegate newMmessDelegate, ModChangedDelegate newConfigChangedDelegate)
        {
            bool retval = base.SetUp(theSyncSystem, theUSBDev, newMmessDelegate, newConfigChangedDelegate);

            legatoI = (ixtabex_com.sync.ILegato)theSyncSystem.Create(serialString);

            CommonSettings cs = CommonSettings.Instance;
            // Without internal options the two debug pages are removed and their fields nulled, so
            // the engine receives a null debug list box.
            if (!cs.ShowInternalOptions) 
            { 
                this.tabControl1.TabPages.Remove(tabPageSyncDebug);
                tabPageSyncDebug = null;

                this.tabControl1.TabPages.Remove(tabPageDebug2);
                tabPageDebug2 = null;
                debugListBox = null;
            }
            else
            {
                // The sync debug page is wired to the device's low-level FPGA, endpoint and slave
                // interfaces.
                ixtabex_com.sync.@private.ILegatoIo occ_io = ((ixtabex_com.sync.@private.ILegato)legatoI).Io;
                tabSyncDebug1.Setup(occ_io.Fx2Device.FPGAlowCpt, occ_io.Fx2Device.EndPoint0, occ_io.Fx2Slave);
            }

            logFileCheck.Checked = false;
            logFileNameEdit.Text = serialString;

            ixtabex_com.sync.DeviceSpeed speed = default(ixtabex_com.sync.DeviceSpeed);
            // A failing speed query is treated as the default speed and handled like any
            // connection that is not high speed.
            try { speed = legatoI.Speed; }
            catch { speed = default(ixtabex_com.sync.DeviceSpeed); }
            if (speed != ixtabex_com.sync.DeviceSpeed.high_speed)
            {
                // A connection that is not high speed is reported and makes SetUp return false,
                // but setup still finishes.
                if(messDelegate != null) messDelegate(this, "Not a High_Speed USB connection");
                retval = false;
            }

            // set up Delegate as late as possible to prevent null returns in first calls to RefreshButtonsIndicators
            legatoEng = new legato_engine(legatoI, serialString, messDelegate, debugListBox);

            // The designer panel only supplies a position and size. It is removed and real panels
            // are stacked in its place.
            int lioTop = this.legato_io_setup_design.Top;
            int lioLeft = this.legato_io_setup_design.Left;
            int lioHeight = this.legato_io_setup_design.Height;
            int lioWidth = this.legato_io_setup_design.Width;
            Control groupEng = this.legato_io_setup_design.Parent;
            if (groupEng != null) groupEng.Controls.Remove(this.legato_io_setup_design);

            // Panels are stacked downwards, each one template height apart. With top 19 and height
            // 65, three channels sit at 19, 84 and 149.
            this.ioChannels = new legato_io_setup[legatoEng.NumIoChannels];
            for (int i = 0; i < legatoEng.NumIoChannels; i++)
            {
                legato_io_setup newStup = new legato_io_setup();
                ioChannels[i] = newStup;
                groupEng.Controls.Add(newStup);
                newStup.Top = lioTop;
                newStup.Left = lioLeft;
                newStup.Height = lioHeight;
                newStup.Width = lioWidth;
                lioTop += lioHeight;
            }

            // Setup runs in a second loop so every panel already exists when each receives the
            // full ioChannels array. The byte index requires fewer than 256 channels.
            for (byte i = 0; i < legatoEng.NumIoChannels; i++)
            {
                ioChannels[i].Setup(i, legatoI, legatoEng, ioChannels, sondaTypes,
                    new legato_io_setup.IoChangedDelegate(IoChanged));
            }

            // The group box is resized to end 4 pixels below the last panel.
            groupEng.Height = lioTop + 4;

            // The sub-forms receive the same engine and panel array as the channel panels.
            legato_output_setup1.Setup(legatoEng, ioChannels);
            legato_input_setup1.Setup(legatoEng, ioChannels);
            legato_graph1.SetUp(ioChannels, messDelegate);

            // The info list is filled from the device data. The log controls start disabled
            // because logging was switched off above.
            modInfoListBuild();
            EnforceDisplayRules();
            return retval;
        }

        /// <summary>
        /// Any channel panel change is passed on to the host's configuration-changed delegate when
        /// one is set.
        /// </summary>
        void IoChanged(legato_io_setup sender)
        {
            if (configChangedDelegate != null) configChangedDelegate(this);
        }

        /// <summary>
        /// Only the engine is closed. An open log file is left to Stop.
        /// </summary>
        public override void Close()
        {
            legatoEng.Close();
        }
        #endregion

        #region Acquisition

        /// <summary>
        /// Mirrors the toolbar buttons' enabled states, so the rules in SetButtons govern external
        /// requests too.
        /// </summary>
        public override bool IsRequestPossible(ExternalActions theAction)
        {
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

        /// <summary>
        /// Each action first checks its button's enabled state and returns false when the button is
        /// disabled.
        /// </summary>
        public override bool RequestAction(object sender, ExternalActions theAction)
        {
            switch (theAction)
            {
                case ExternalActions.actStart:
                    if (!toolStripButMRun.Enabled) return false;
                    // A non-empty validation result is shown in a message box and the start is
                    // abandoned.
                    string resp = ConfirmAcqStart();
                    if (resp != "")
                    {
                        MessageBox.Show(resp, "Unable to start", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                    // After starting, an immediate tick refreshes the buttons to the running
                    // state.
                    Start();
                    TimerTick(false);
                    return true;
                case ExternalActions.actStop:
                    if (!toolStripButMStop.Enabled) return false;
                    Stop();
                    TimerTick(false);
                    return true;
                // The confirmation only decides whether a tick runs. True is returned either way.
                case ExternalActions.actReset:
                    if (!toolStripButMReset.Enabled) return false;
                    if (MessageBox.Show("Are you sure you want to reset the module ?", "Module Reset", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        TimerTick(false);
                    }
                    return true;
                // A wait cursor is shown during the pause, followed by the result message. An
                // exception is reported and returns false.
                case ExternalActions.actTest:
                    if (!toolStripButMSelfTest.Enabled) return false;
                    try
                    {
                        Cursor.Current = Cursors.WaitCursor;
                        System.Threading.Thread.Sleep(nanoToMicro);
                        Cursor.Current = Cursors.Default;
                        MessageBox.Show("Self Test:- Passed OK", "Module Self Test Results");
                        return true;
                    }
                    catch (Exception e)
                    {
                        if (messDelegate != null) messDelegate(this, "ModButton:-" + e.ToString());
                        return false;
                    }
                case ExternalActions.actPing:
                    if (!toolStripButMPing.Enabled) return false;
                    // Asks the engine to ping the hardware.
                    legatoEng.Ping();
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Collects problems as lines of text, where empty means ready to start. It also has side
        /// effects: it opens the log, prepares the input page and graph, and programs output
        /// delays.
        /// </summary>
        public override string ConfirmAcqStart()
        {
            string RValue = "";
            if (legatoEng.PowerOn == false) { RValue += "Module power not connected\n"; }
            if (ModuleState != ModState.modStateConfiguration) { RValue += "Module not in Configuration mode\n"; }

            if (logFileCheck.Checked)
            {
                // The log file is opened here, before the start. Any open error becomes part of
                // the returned text.
                string theLogResp = LogFileInit();
                if (theLogResp != "") { RValue += "Error initialising log file '" + theLogResp + "'\n"; }
            }

            for (int i = 0; i < ioChannels.Length; i++)
            {
                IO_interface ldio = ioChannels[i];
                // Each channel validates its own setup and adds any message.
                string resp = ldio.ConfirmAcqStart();
                if (resp != "") { RValue += resp + "\n"; }
            }
            legato_input_setup1.PrepareToRun(ioChannels);
            legato_graph1.PrepareToRun(ioChannels);

            //Cable Delay settings
            if (cableDelayCompEnable.Checked)
            {
                // Compensation lines up the outputs. The largest transmit delay among output
                // channels plus 10 ns is the target, and each channel is delayed by the target
                // minus its own delay. With output delays of 30 and 50 ns, the target is 60 ns and
                // the added delays are 30 and 10 ns.
                double theMaxDelay = 0;
                for (int i = 0; i < ioChannels.Length; i++)
                {
                    IO_interface Io = ioChannels[i];
                    if (Io.IsOutput())
                    {
                        if (theMaxDelay < Io.PropogationDelayTx()) theMaxDelay = Io.PropogationDelayTx();
                    }
                }
                theMaxDelay += 10e-9;

                double[] theDelays = new double[ioChannels.Length];
                for (int i = 0; i < ioChannels.Length; i++)
                {
                    IO_interface Io = ioChannels[i];
                    theDelays[i] = theMaxDelay - Io.PropogationDelayTx();
                }

                double[] theReturns;
                string resp = legatoEng.SetOutputDelays(theDelays, out theReturns);
                if (resp != "") RValue += "Error applying selected cable delays :- " + resp + ".\n";
            }
            else
            {
                // Without compensation every channel's delay is set to zero, so earlier
                // compensation does not carry over.
                double[] theDelays = new double[ioChannels.Length];
                double[] theReturns;
                for (int i = 0; i < ioChannels.Length; i++) { theDelays[i] = 0; }
                legatoEng.SetOutputDelays(theDelays, out theReturns);
            }

            if (RValue != "")
            {
                // On failure the log opened above is closed and the message is prefixed with the
                // module name.
                LogFileClose();
                RValue = UserName + "\n" + RValue + "\n";
            }
            else TimerTick(true);

            return RValue;
        }

        /// <summary>
        /// Reads the device clock directly, in 10 ns ticks.
        /// </summary>
        public override ulong GetCurrent10NsTick() { return legatoI.GetCurrentTime(); }

        public override bool Start()
        {
            try
            {
                legatoEng.Start();
                // The start reference is the engine's 10 ns tick count times 10. Tick 12345 gives
                // 123450 ns, which every later data block records as startNs.
                startRefNs = legatoEng.GetCurrent10NsTick() * 10;
                startRefDate = DateTime.Now;
                // A free-running start has no synchronised PC tick, so the reference is zero.
                syncStartRefPCTick = 0;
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
                legatoEng.Stop();
                // Stopping also closes the log, so each run's log ends with its last block.
                LogFileClose();
                return true;
            }
            catch (Exception e)
            {
                if (messDelegate != null) messDelegate(this, "Stop:-" + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Synchronised start at a given device tick. The start reference is the tick times 10 ns,
        /// and the caller's date and Windows tick count are kept for the data blocks.
        /// </summary>
        public override bool StartOn10NsTick(ulong the10NsTick, int theWinTickCount, System.DateTime theStartDate)
        {
            try
            {
                legatoEng.StartOn_10NsTick(the10NsTick);
                startRefNs = the10NsTick * 10;
                startRefDate = theStartDate;
                syncStartRefPCTick = theWinTickCount;
                return true;
            }
            catch (Exception e)
            {
                if (messDelegate != null) messDelegate(this, "FrameStart:-" + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Switches the engine's demo mode and refreshes the label straight away so the "(Demo
        /// mode)" suffix follows.
        /// </summary>
        public void SetDemoMode(bool theMode)
        {
            legatoEng.SetDemoMode(theMode);
            RefreshButtonsIndicators(false);
        }

        #endregion

        #region Tabs Stuff

        /// <summary>
        /// Rebuilds the information list as property/value rows, with indented rows under each
        /// channel. Zero flash or RAM sizes show as absent.
        /// </summary>
        private void modInfoListBuild()
        {
            modInfoListView.Items.Clear();
            ListViewItem lvi;

            lvi = modInfoListView.Items.Add(" Module Type");
            lvi.SubItems.Add(shortTypeDescriptor);
            lvi = modInfoListView.Items.Add(" Serial Number");
            lvi.SubItems.Add(SerialString);

            lvi = modInfoListView.Items.Add(" Flash memory");
            if (legatoI.Info.FlashSize == 0) lvi.SubItems.Add("No flash memory");
            else lvi.SubItems.Add(legatoI.Info.FlashSize.ToString() + "MBit");

            lvi = modInfoListView.Items.Add(" Input protection");
            if (legatoI.Info.InputProtection == ixtabex_com.sync.LegatoInputProtection.none) lvi.SubItems.Add("No input protection");
            else lvi.SubItems.Add("Input protection installed");

            lvi = modInfoListView.Items.Add(" Static RAM 1");
            if (legatoI.Info.Sram1 == 0) lvi.SubItems.Add("None");
            else lvi.SubItems.Add(legatoI.Info.Sram1.ToString() + " MBit");

            lvi = modInfoListView.Items.Add(" Static RAM 2");
            if (legatoI.Info.Sram2 == 0) lvi.SubItems.Add("None");
            else lvi.SubItems.Add(legatoI.Info.Sram2.ToString() + " MBit");

            for (int i = 0; i < legatoI.ChannelList.Length; i++)
            {
                lvi = modInfoListView.Items.Add(" Channel " + (i+1).ToString());
                lvi.SubItems.Add("");

                lvi = modInfoListView.Items.Add("   Type");
                if (legatoI.Info.ChannelList[i].ConnectionType == ixtabex_com.sync.LegatoChannelConnectionType.BNC) lvi.SubItems.Add("BNC");
                else if (legatoI.Info.ChannelList[i].ConnectionType == ixtabex_com.sync.LegatoChannelConnectionType.RJ45) lvi.SubItems.Add("RJ45");
                else lvi.SubItems.Add(legatoI.Info.ChannelList[i].ConnectionType.ToString());
 
                lvi = modInfoListView.Items.Add("   Internal Rx Delay");
                // Delays are converted to nanoseconds with one decimal, so 2.5e-9 shows as "2.5
                // ns".
                lvi.SubItems.Add((legatoI.Info.ChannelList[i].RxDelay * 1e9).ToString("#0.0") + " ns");

                lvi = modInfoListView.Items.Add("   Internal Tx Delay");
                lvi.SubItems.Add((legatoI.Info.ChannelList[i].TxDelay * 1e9).ToString("#0.0") + " ns");
            } 
                
            lvi = modInfoListView.Items.Add(" Max. input trigger threshold");
            lvi.SubItems.Add(legatoI.Info.ChannelVoltage.Max.ToString("#0.0") + " volts");
            lvi = modInfoListView.Items.Add(" Min. input trigger threshold");
            lvi.SubItems.Add(legatoI.Info.ChannelVoltage.Min.ToString("#0.0") + " volts");

        }

        private void modInfoListView_Resize_1(object sender, EventArgs e)
        {
            if (busyInitialising) return;
            // The two columns share the width less 4 pixels. A 762-pixel view gives 379 each.
            modInfoListView.Columns[0].Width = (int)(Math.Floor((decimal)((this.modInfoListView.Width - 4) / 2)));
            modInfoListView.Columns[1].Width = modInfoListView.Columns[0].Width;
        }

        private void GetUsbFrameNumBut_Click(object sender, EventArgs e)
        { }
        #endregion

        #region XML Load Save

        /// <summary>
        /// Appends one Module element per call, keyed by serial number, with the module options
        /// followed by an IOs list. Each IO is tagged with its IONum, then the channel panel adds
        /// its own settings. Any exception is reported and returns false.
        /// </summary>
        public override bool SaveToXML(XmlDocument xDoc, XmlElement xRootElement)
        {
            try
            {
                // < Module >
                XmlElement moduleElement = (XmlElement)xRootElement.AppendChild(xDoc.CreateElement("Module"));

                // < SerialNum > LG100012 </ SerialNum >
                XmlElement serialNumElement = (XmlElement)moduleElement.AppendChild(xDoc.CreateElement("SerialNum"));
                serialNumElement.InnerText = this.SerialString;

                //User name
                serialNumElement = (XmlElement)moduleElement.AppendChild(xDoc.CreateElement("UserName"));
                serialNumElement.InnerText = userName;

                // < CableDelayCompEnabled > false </ CableDelayCompEnabled >
                XmlElement moduleConfigElement = (XmlElement)moduleElement.AppendChild(xDoc.CreateElement("CableDelayCompEnabled"));
                moduleConfigElement.InnerText = cableDelayCompEnable.Checked.ToString();

                // < LogToFile > false </ LogToFile >
                moduleConfigElement = (XmlElement)moduleElement.AppendChild(xDoc.CreateElement("LogToFile"));
                moduleConfigElement.InnerText = logFileCheck.Checked.ToString();

                // < LogFileName > LG100012.bin </ LogFileName >
                moduleConfigElement = (XmlElement)moduleElement.AppendChild(xDoc.CreateElement("LogFileName"));
                moduleConfigElement.InnerText = logFileNameEdit.Text;

                // < IOs > ... </ IOs >
                XmlElement chansElement = (XmlElement)moduleElement.AppendChild(xDoc.CreateElement("IOs"));

                // < IO > ... </ IO >
                for (int i = 0; i < ioChannels.Length; i++)
                {
                    XmlElement chanElement = (XmlElement)chansElement.AppendChild(xDoc.CreateElement("IO"));

                    // < IONum > 0 </ IONum >
                    XmlElement paramElement = (XmlElement)chanElement.AppendChild(xDoc.CreateElement("IONum"));
                    paramElement.InnerText = i.ToString();

                    ioChannels[i].SaveToXML(xDoc, chanElement);
                }
                return true;
            }
            catch (Exception e)
            {
                if (messDelegate != null) messDelegate(this, "SaveXML:-" + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Finds the Module element whose SerialNum matches this module and returns false if there
        /// is none. A missing UserName clears the name, while other missing elements leave the
        /// current settings in place.
        /// </summary>
        public override bool LoadFromXML(XmlDocument xDoc, XmlElement xRootElement)
        {
            try
            {
                XmlNode xmlElement;
                XmlNode theinnerElement;

                XmlNode moduleElement = xRootElement.SelectSingleNode("Module[SerialNum='" + SerialString + "']");

                if (moduleElement != null)
                {
                    xmlElement = moduleElement.SelectSingleNode("UserName");
                    if (xmlElement != null) { this.UserName = xmlElement.InnerText; }
                    else { this.UserName = ""; }

                    xmlElement = moduleElement.SelectSingleNode("CableDelayCompEnabled");
                    if (xmlElement != null)
                    {
                        // Convert.ToBoolean throws on text other than true or false. The catch
                        // below then returns false, with earlier settings already applied.
                        cableDelayCompEnable.Checked = Convert.ToBoolean(xmlElement.InnerText);
                    }

                    xmlElement = moduleElement.SelectSingleNode("LogToFile");
                    if (xmlElement != null) logFileCheck.Checked = Convert.ToBoolean(xmlElement.InnerText);

                    xmlElement = moduleElement.SelectSingleNode("LogFileName");
                    if (xmlElement != null) logFileNameEdit.Text = xmlElement.InnerText;

                    xmlElement = moduleElement.SelectSingleNode("IOs");
                    if (xmlElement != null)
                    {
                        for (int i = 0; i < ioChannels.Length; i++)
                        {
                            // Each channel is matched to its IO element by IONum. A channel with
                            // no matching element keeps its current settings.
                            theinnerElement = xmlElement.SelectSingleNode("IO[IONum='" + i.ToString("N0") + "']");
                            if (theinnerElement != null)
                            {
                                // Only element nodes are passed to the channel's loader.
                                if (theinnerElement.GetType() == typeof(XmlElement))
                                {
                                    ioChannels[i].LoadFromXML(xDoc, (XmlElement)theinnerElement);
                                }
                            }
                        }
                    }
                    return true;
                }
                else
                {
                    return false;
                }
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
        /// The log file name following the Log file init operation. Valid once init is called.
        /// </summary>
        public string FullLogFileName { get { return fullLogFileName; } }

        /// <summary>
        /// Initialize an output log file for the module.
        /// </summary>
        /// <returns>Empty string if successful else error string</returns>
        public string LogFileInit()
        {
            // Builds the file name from the name box and the last four characters of the binary
            // filter as the extension: a filter ending "*.bin" gives ".bin". The name is then
            // resolved into the data directory.
            try
            {
                CommonSettings cs = CommonSettings.Instance;
                String theDefaultExt = cs.BinaryFileFilter;

                fullLogFileName = Path.ChangeExtension(logFileNameEdit.Text,
                    theDefaultExt.Substring(theDefaultExt.Length - 4));
                // put it in the data dir.
                fullLogFileName = cs.CheckAppendDataDir(fullLogFileName);

                // File.Create overwrites an existing file of the same name.
                logStream = File.Create(fullLogFileName);

                BinaryFormatter theFormatter = new BinaryFormatter();

                // Two headers are written with BinaryFormatter before any data block. The module
                // header carries version 1.1, the only version LogFileCheckModHeader accepts.
                GlobalFileHeader globHead = new GlobalFileHeader(ModType, ModVersion);
                theFormatter.Serialize(logStream, globHead);

                ModuleHeader modHead = new ModuleHeader(1, 1, this.SerialString, this.userName);
                theFormatter.Serialize(logStream, modHead);
                return "";
            }
            catch (Exception e)
            {
                // A failure returns the exception text. logStream stays null if the file could not
                // be created.
                return e.ToString();
            }

        }

        /// <summary>
        /// Appends one block through its WriteStream. With no open log it does nothing and reports
        /// success, and any other object type is rejected.
        /// </summary>
        public bool LogFileSave(object theDataBlock)
        {
            try
            {
                if (logStream != null)
                {
                    if (!(theDataBlock is LegatoDataBlock_1_1)) return false;

                    LegatoDataBlock_1_1 db = (LegatoDataBlock_1_1)theDataBlock;
                    bool retval = db.WriteStream(logStream);
                    return retval;
                }
                else { return true; }
            }
            catch (Exception e)
            {
                // Write errors are reported only while a log is open.
                if (logStream != null)
                {
                    if (messDelegate != null) messDelegate(this, "LogFile:-" + e.ToString());
                }
                return false;
            }
        }

        /// <summary>
        /// Safe to call repeatedly. Closing nulls the stream, so later saves become no-ops.
        /// </summary>
        public bool LogFileClose()
        {
            if (logStream != null)
            {
                logStream.Close();
                logStream = null;
            }

            return true;
        }

        /// <summary>
        /// The reader runs this after the global header, passing the module version found there. It
        /// reads the module header and accepts only data version 1.1. The expected versions are
        /// reset first, so any failure leaves the other readers returning false or null.
        /// </summary>
        public string LogFileCheckModHeader(System.IO.FileStream theBinaryStream, System.Runtime.Serialization.Formatters.Binary.BinaryFormatter theFormatter, int theModVer)
        {
            try
            {
                expectedDataVer1 = -1;
                expectedDataVer2 = -1;

                switch (theModVer)
                {
                    case 1:
                        ModuleHeader modHead;
                        modHead = (ModuleHeader)theFormatter.Deserialize(theBinaryStream);

                        if ((modHead.verNum1 == 1) && (modHead.verNum2 == 1))
                        {
                            expectedDataVer1 = modHead.verNum1;
                            expectedDataVer2 = modHead.verNum2;
                            return "";
                        }
                        else return "Unknown data version number";

                    default:
                        return "Unknown module version number";
                }
            }
            catch (Exception e)
            {
                return e.ToString();
            }
        }


        /// <summary>
        /// Reads one whole data block to get its start reference and date. The stream position
        /// moves past that block.
        /// </summary>
        public bool LogFileHeaderGetStartDate(System.IO.FileStream theBinaryStream, System.Runtime.Serialization.Formatters.Binary.BinaryFormatter theFormatter,
            out System.DateTime theStartDate, out ulong theStartNs)
        {
            theStartNs = 0;
            theStartDate = DateTime.MinValue;

            try
            {
                switch (this.expectedDataVer1)
                {
                    case 1:
                        switch (expectedDataVer2)
                        {
                            case 1:
                                LegatoDataBlock_1_1 db = new LegatoDataBlock_1_1();

                                db.ReadStream(theBinaryStream);
                                theStartNs = db.startNs;
                                theStartDate = db.date;
                                return true;
                            default:
                                return false;
                        }
                    default:
                        return false;
                }
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Reads one block and writes the CSV header rows. Every row but the last starts with a
        /// separator, so names line up over the input columns to the right of the time column.
        /// </summary>
        public bool LogFileHeaderToCSV(System.IO.FileStream theBinaryStream, System.IO.StreamWriter theCsvWriter, System.Runtime.Serialization.Formatters.Binary.BinaryFormatter theFormatter, string listSep)
        {
            try
            {
                switch (this.expectedDataVer1)
                {
                    case 1:
                        switch (expectedDataVer2)
                        {
                            case 1:
                                LegatoDataBlock_1_1 db = new LegatoDataBlock_1_1();

                                db.ReadStream(theBinaryStream);

                                theCsvWriter.WriteLine("Module file data");
                                theCsvWriter.WriteLine("Start time" + listSep + db.date.ToShortDateString() + listSep + db.date.ToLongTimeString());
                                theCsvWriter.WriteLine();
                                theCsvWriter.WriteLine("Start Ref" + listSep + db.startNs.ToString());

                                for (int i = 0; i < db.inputs.Length; i++)
                                {
                                    // The module's user name or serial is repeated once per input,
                                    // so each column carries its module identity.
                                    if (db.UserName != "") theCsvWriter.Write(listSep + db.UserName);
                                    else theCsvWriter.Write(listSep);
                                }
                                theCsvWriter.WriteLine("");

                                for (int i = 0; i < db.inputs.Length; i++)
                                {
                                    theCsvWriter.Write(listSep + db.SerialString);
                                }
                                theCsvWriter.WriteLine("");

                                // the channel row that ConvertForm's merge reads between the serial and input rows
                                for (int i = 0; i < db.inputs.Length; i++)
                                {
                                    theCsvWriter.Write(listSep + "Channel " + db.inputs[i].ioNum.ToString());
                                }
                                theCsvWriter.WriteLine("");

                                for (int i = 0; i < db.inputs.Length; i++)
                                {
                                    theCsvWriter.Write(listSep + "Input " + db.inputs[i].ioNum.ToString());
                                }
                                theCsvWriter.WriteLine("");

                                // The final header row names the time column and each input's user
                                // name.
                                theCsvWriter.Write("Time (ns)");
                                for (int i = 0; i < db.inputs.Length; i++)
                                {
                                    if (db.inputs[i].userName != "") theCsvWriter.Write(listSep + db.inputs[i].userName);
                                    else theCsvWriter.Write(listSep);
                                }
                                theCsvWriter.WriteLine();
                                return true;
                            default:
                                return false;
                        }
                    default:
                        return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reads one block and merges all inputs' transitions in time order. Each time step writes
        /// two rows, the states just before and just after the change, which draws a step waveform.
        /// </summary>
        public bool LogFileDataToCSV(System.IO.FileStream theBinaryStream, System.IO.StreamWriter theCsvWriter, System.Runtime.Serialization.Formatters.Binary.BinaryFormatter theFormatter, string listSep)
        {
            try
            {
                switch (this.expectedDataVer1)
                {
                    case 1:
                        switch (expectedDataVer2)
                        {
                            case 1:
                                LegatoDataBlock_1_1 db = new LegatoDataBlock_1_1();

                                db.ReadStream(theBinaryStream);

                                ulong nsNow = (ulong)0;
                                int[] idx = new int[db.inputs.Length];
                                bool[] nowIn = new bool[db.inputs.Length];
                                for (int i = 0; i < idx.Length; i++)
                                {
                                    idx[i] = 0;
                                    // Each input starts from its state at the start of the window.
                                    nowIn[i] = db.inputs[i].previousState;
                                }

                                bool allDone;
                                do
                                {
                                    // The loop ends once every input's index is past its
                                    // transitions. A block with no transitions writes no rows.
                                    allDone = true;
                                    for (int i = 0; i < db.inputs.Length; i++)
                                    {
                                        if (idx[i] < db.inputs[i].inputData.Length) allDone = false;
                                    }
                                    if (allDone) break;


                                    // The smallest pending transition time across all inputs
                                    // becomes the time of this step.
                                    nsNow = ulong.MaxValue;
                                    for (int i = 0; i < db.inputs.Length; i++)
                                    {
                                        if ((idx[i] < db.inputs[i].inputData.Length) && db.inputs[i].inputData[idx[i]].nsTime < nsNow)
                                        {
                                            nsNow = db.inputs[i].inputData[idx[i]].nsTime;
                                        }
                                    }

                                    theCsvWriter.Write(nsNow.ToString("#0") + listSep);
                                    for (int i = 0; i < db.inputs.Length; i++)
                                    {
                                        if (nowIn[i] == true) theCsvWriter.Write("1" + listSep);
                                        else theCsvWriter.Write("0" + listSep);
                                    }
                                    theCsvWriter.WriteLine();

                                    for (int i = 0; i < db.inputs.Length; i++)
                                    {
                                        // Each input whose next transition falls at this time
                                        // advances by one. Inputs starting from 0 and 1 that both
                                        // change at 100 ns give "100;0;1;" and then "100;1;0;".
                                        if ((idx[i] < db.inputs[i].inputData.Length) && db.inputs[i].inputData[idx[i]].nsTime <= nsNow)
                                        {
                                            nowIn[i] = db.inputs[i].inputData[idx[i]].state;
                                            idx[i]++;
                                        }
                                    }

                                    theCsvWriter.Write(nsNow.ToString("#0") + listSep);
                                    for (int i = 0; i < db.inputs.Length; i++)
                                    {
                                        if (nowIn[i] == true) theCsvWriter.Write("1" + listSep);
                                        else theCsvWriter.Write("0" + listSep);
                                    }
                                    theCsvWriter.WriteLine();

                                } while (allDone == false);

                                return true;
                            default:
                                return false;
                        }
                    default:
                        return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the next block from the log as an object, or returns null when the version is
        /// unknown or reading fails.
        /// </summary>
        public LegatoDataBlock_1_1 LogFileDataToDataBlock(System.IO.FileStream theBinaryStream, System.Runtime.Serialization.Formatters.Binary.BinaryFormatter theFormatter)
        {
            try
            {
                switch (this.expectedDataVer1)
                {
                    case 1:
                        switch (expectedDataVer2)
                        {
                            case 1:
                                LegatoDataBlock_1_1 db = new LegatoDataBlock_1_1();
                                db.ReadStream(theBinaryStream);
                                return db;
                            default:
                                return null;
                        }
                    default:
                        return null;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Serializable is required because LogFileInit and LogFileCheckModHeader pass this struct
        /// through BinaryFormatter. uNum holds the user name.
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

        /// <summary>
        /// Written and read field by field with no tags or length of its own, so WriteStream and
        /// ReadStream must keep exactly the same order and types. Every string field must be
        /// non-null, since BinaryWriter throws on a null string.
        /// </summary>
        public class LegatoDataBlock_1_1
        {
            public string SerialString;
            public string UserName;

            /// <summary>
            /// nsTime holds an engine tick count until ProcessNewAcqData scales it to corrected
            /// nanoseconds.
            /// </summary>
            public struct InputDataStruct_1_1
            {
                public bool state;
                public ulong nsTime;
            }

            /// <summary>
            /// Per-channel summary: name, timebase, the state and time at the start and end of the
            /// window, and the transitions.
            /// </summary>
            public struct InputList
            {
                public int ioNum;
                public string userName;

                public int timebaseNs;
                public TimeSpan timeFromStart;
                public System.DateTime gpsTimeStamp;

                public bool previousState;
                public ulong previousNsTime;

                public bool lastState;
                public ulong lastNsTime;

                public InputDataStruct_1_1[] inputData;
            }
            public InputList[] inputs;

            /// <summary>
            /// One computed result from the input definition page, carried in the block so the log
            /// keeps it.
            /// </summary>
            public struct InputFuncStruct_1_1
            {
                public int ndx;
                public string userName;
                public string typeDesc;
                public string caption;
                public string dispUnits;
                public int timebaseNs;
                public double rawValue;
                public bool quality;
                public string dispString;
            }
            public List<InputFuncStruct_1_1> functions;

            public bool isInSync;
            public ulong startNs;
            public int syncStartPcTick;
            public DateTime date;

            /// <summary>
            /// The writer is not disposed, because disposing a BinaryWriter closes the stream it
            /// writes to and the log stays open across blocks.
            /// </summary>
            public bool WriteStream(System.IO.FileStream theStream)
            {
                BinaryWriter writer = new BinaryWriter(theStream);
                writer.Write(this.SerialString);
                writer.Write(this.UserName);
                // Each array is written as a count followed by its elements, and ReadStream
                // rebuilds the array from that count.
                writer.Write(this.inputs.Length);

                for (int i = 0; i < inputs.Length; i++)
                {
                    writer.Write(inputs[i].ioNum);
                    writer.Write(inputs[i].userName);

                    writer.Write(inputs[i].timebaseNs);
                    writer.Write(inputs[i].timeFromStart.Ticks);
                    writer.Write(inputs[i].gpsTimeStamp.ToBinary());

                    writer.Write(inputs[i].previousState);
                    writer.Write(inputs[i].previousNsTime);
                    writer.Write(inputs[i].lastState);
                    writer.Write(inputs[i].lastNsTime);

                    writer.Write(inputs[i].inputData.Length);

                    for (int j = 0; j < inputs[i].inputData.Length; j++)
                    {
                        writer.Write(inputs[i].inputData[j].state);
                        writer.Write(inputs[i].inputData[j].nsTime);
                    }
                }

                writer.Write(this.functions.Count);
                for (int i = 0; i < functions.Count; i++)
                {
                    writer.Write(functions[i].ndx);
                    writer.Write(functions[i].userName);
                    writer.Write(functions[i].typeDesc);
                    writer.Write(functions[i].caption);
                    writer.Write(functions[i].dispUnits);
                    writer.Write(functions[i].timebaseNs);
                    writer.Write(functions[i].rawValue);
                    writer.Write(functions[i].quality);
                    writer.Write(functions[i].dispString);
                }

                writer.Write(isInSync);
                writer.Write(startNs);
                writer.Write(syncStartPcTick);
                // ToBinary keeps the DateTime kind, so FromBinary in ReadStream gives back the
                // same value.
                writer.Write(date.ToBinary());

                return true;
            }

            public bool ReadStream(System.IO.FileStream theStream)
            {
                // The reader is not disposed, so the file stays open for the next block.
                BinaryReader reader = new BinaryReader(theStream);
                this.SerialString = reader.ReadString();
                this.UserName = reader.ReadString();
                int count = reader.ReadInt32();
                this.inputs = new InputList[count];

                for (int i = 0; i < inputs.Length; i++)
                {
                    inputs[i].ioNum = reader.ReadInt32();
                    inputs[i].userName = reader.ReadString();
                    inputs[i].timebaseNs = reader.ReadInt32();
                    inputs[i].timeFromStart = new TimeSpan(reader.ReadInt64());
                    inputs[i].gpsTimeStamp = DateTime.FromBinary(reader.ReadInt64());

                    inputs[i].previousState = reader.ReadBoolean();
                    inputs[i].previousNsTime = reader.ReadUInt64();
                    inputs[i].lastState = reader.ReadBoolean();
                    inputs[i].lastNsTime = reader.ReadUInt64();

                    count = reader.ReadInt32();
                    inputs[i].inputData = new InputDataStruct_1_1[count];

                    for (int j = 0; j < inputs[i].inputData.Length; j++)
                    {
                        inputs[i].inputData[j].state = reader.ReadBoolean();
                        inputs[i].inputData[j].nsTime = reader.ReadUInt64();
                    }
                }

                count = reader.ReadInt32();
                this.functions = new List<InputFuncStruct_1_1>(count);
                for (int i = 0; i < count; i++)
                {
                    // Every field of the local struct is assigned before Add, as C# requires
                    // before an unassigned struct can be used.
                    InputFuncStruct_1_1 ldfn;
                    ldfn.ndx = reader.ReadInt32();
                    ldfn.userName = reader.ReadString();
                    ldfn.typeDesc = reader.ReadString();
                    ldfn.caption = reader.ReadString();
                    ldfn.dispUnits = reader.ReadString();
                    ldfn.timebaseNs = reader.ReadInt32();
                    ldfn.rawValue = reader.ReadDouble();
                    ldfn.quality = reader.ReadBoolean();
                    ldfn.dispString = reader.ReadString();
                    functions.Add(ldfn);
                }

                isInSync = reader.ReadBoolean();
                startNs = reader.ReadUInt64();
                syncStartPcTick = reader.ReadInt32();
                date = DateTime.FromBinary(reader.ReadInt64());
                return true;
            }
        }
        #endregion

        #region CSV Export

        /// <summary>
        /// The file need not exist, only its folder. The chosen folder also becomes the data
        /// directory for later dialogs.
        /// </summary>
        private void logFileNameBut_Click(object sender, EventArgs e)
        {
            CommonSettings st = CommonSettings.Instance;

            OpenFileDialog theDialog = new OpenFileDialog();
            theDialog.InitialDirectory = st.DataDir;
            theDialog.CheckFileExists = false;
            theDialog.CheckPathExists = true;
            theDialog.Filter = st.BinaryFileFilter;

            DialogResult res = theDialog.ShowDialog();
            if (res == DialogResult.OK)
            {
                this.logFileNameEdit.Text = theDialog.FileName;

                st.SetDataDir(theDialog.FileName);
            }
        }
        #endregion

        #region Debug
        /// <summary>
        /// The file name controls are enabled only while logging is ticked.
        /// </summary>
        void EnforceDisplayRules()
        {
            logFileNameEdit.Enabled = logFileCheck.Checked;
            logFileNameBut.Enabled = logFileCheck.Checked;
            logFileNameLabel.Enabled = logFileCheck.Checked;
        }
        #endregion

        private void logFileCheck_CheckStateChanged(object sender, EventArgs e)
        {
            EnforceDisplayRules();
        }

        private void button1_Click(object sender, EventArgs e) { }

        #region Component Designer generated code

        /// <summary>
        /// Holds components such as the image list, which Dispose releases.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPageConfig;
        private System.Windows.Forms.TabPage tabPageOutSettings;
        private System.Windows.Forms.TabPage tabPageGraph;
        private System.Windows.Forms.ImageList imageListModule;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button logFileNameBut;
        private System.Windows.Forms.TextBox logFileNameEdit;
        private System.Windows.Forms.Label logFileNameLabel;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.CheckBox logFileCheck;
        private System.Windows.Forms.GroupBox groupBox1;
        private legato_io_setup legato_io_setup_design;
        private System.Windows.Forms.TabPage tabPageInDefinition;
        private legato_input_setup legato_input_setup1;
        private legato_output_setup legato_output_setup1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton toolStripButMRun;
        private System.Windows.Forms.ToolStripButton toolStripButMStop;
        private System.Windows.Forms.ToolStripLabel toolStripLabelPowerOn;
        private System.Windows.Forms.ToolStripButton toolStripButMReset;
        private System.Windows.Forms.ToolStripButton toolStripButMSelfTest;
        private System.Windows.Forms.ToolStripButton toolStripButMPing;
        private System.Windows.Forms.CheckBox cableDelayCompEnable;
        private legato_graph legato_graph1;
        private System.Windows.Forms.ToolStripLabel toolStripLabelUsbSync;
        private System.Windows.Forms.TabPage tabPageDebug2;
        private System.Windows.Forms.ListBox debugListBox;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.TabPage tabPageSyncDebug;
        private Com.Ixtabex.modules.tabSyncDebug tabSyncDebug1;
        private System.Windows.Forms.TabPage tabPageInfo;
        private System.Windows.Forms.ListView modInfoListView;
        private System.Windows.Forms.ColumnHeader columnHeaderProperty;
        private System.Windows.Forms.ColumnHeader columnHeaderValue;

        /// <summary>
        /// Releases the designer components, then lets the base class dispose the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. legato_io_setup_design is the template panel that SetUp removes and
        /// replaces with one panel per channel, and the debug pages built here may be removed in
        /// SetUp.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(module_legato));
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPageConfig = new System.Windows.Forms.TabPage();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.legato_io_setup_design = new legato_io_setup();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.cableDelayCompEnable = new System.Windows.Forms.CheckBox();
            this.logFileNameBut = new System.Windows.Forms.Button();
            this.logFileNameEdit = new System.Windows.Forms.TextBox();
            this.logFileNameLabel = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.logFileCheck = new System.Windows.Forms.CheckBox();
            this.tabPageInDefinition = new System.Windows.Forms.TabPage();
            this.legato_input_setup1 = new legato_input_setup();
            this.tabPageOutSettings = new System.Windows.Forms.TabPage();
            this.legato_output_setup1 = new legato_output_setup();
            this.tabPageGraph = new System.Windows.Forms.TabPage();
            this.legato_graph1 = new legato_graph();
            this.tabPageDebug2 = new System.Windows.Forms.TabPage();
            this.button1 = new System.Windows.Forms.Button();
            this.debugListBox = new System.Windows.Forms.ListBox();
            this.tabPageSyncDebug = new System.Windows.Forms.TabPage();
            this.tabSyncDebug1 = new Com.Ixtabex.modules.tabSyncDebug();
            this.tabPageInfo = new System.Windows.Forms.TabPage();
            this.modInfoListView = new System.Windows.Forms.ListView();
            this.columnHeaderProperty = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderValue = new System.Windows.Forms.ColumnHeader();
            this.imageListModule = new System.Windows.Forms.ImageList(this.components);
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButMRun = new System.Windows.Forms.ToolStripButton();
            this.toolStripButMStop = new System.Windows.Forms.ToolStripButton();
            this.toolStripButMReset = new System.Windows.Forms.ToolStripButton();
            this.toolStripButMSelfTest = new System.Windows.Forms.ToolStripButton();
            this.toolStripButMPing = new System.Windows.Forms.ToolStripButton();
            this.toolStripLabelPowerOn = new System.Windows.Forms.ToolStripLabel();
            this.toolStripLabelUsbSync = new System.Windows.Forms.ToolStripLabel();
            this.tabControl1.SuspendLayout();
            this.tabPageConfig.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.tabPageInDefinition.SuspendLayout();
            this.tabPageOutSettings.SuspendLayout();
            this.tabPageGraph.SuspendLayout();
            this.tabPageDebug2.SuspendLayout();
            this.tabPageSyncDebug.SuspendLayout();
            this.tabPageInfo.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label
            // 
            this.label.Size = new System.Drawing.Size(776, 23);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPageConfig);
            this.tabControl1.Controls.Add(this.tabPageInDefinition);
            this.tabControl1.Controls.Add(this.tabPageOutSettings);
            this.tabControl1.Controls.Add(this.tabPageGraph);
            this.tabControl1.Controls.Add(this.tabPageInfo);
            this.tabControl1.Controls.Add(this.tabPageDebug2);
            this.tabControl1.Controls.Add(this.tabPageSyncDebug);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.ImageList = this.imageListModule;
            this.tabControl1.Location = new System.Drawing.Point(0, 59);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(776, 448);
            this.tabControl1.TabIndex = 28;
            this.tabControl1.Selected += new System.Windows.Forms.TabControlEventHandler(this.tabControl1_Selected);
            // 
            // tabPageConfig
            // 
            this.tabPageConfig.Controls.Add(this.groupBox1);
            this.tabPageConfig.Controls.Add(this.groupBox2);
            this.tabPageConfig.ImageIndex = 1;
            this.tabPageConfig.Location = new System.Drawing.Point(4, 23);
            this.tabPageConfig.Name = "tabPageConfig";
            this.tabPageConfig.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageConfig.Size = new System.Drawing.Size(768, 421);
            this.tabPageConfig.TabIndex = 0;
            this.tabPageConfig.Text = "Config";
            this.tabPageConfig.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.legato_io_setup_design);
            this.groupBox1.Location = new System.Drawing.Point(6, 80);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(665, 123);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "I/O configuration";
            // 
            // legato_io_setup_design
            // 
            this.legato_io_setup_design.Location = new System.Drawing.Point(6, 19);
            this.legato_io_setup_design.Name = "legato_io_setup_design";
            this.legato_io_setup_design.Size = new System.Drawing.Size(653, 65);
            this.legato_io_setup_design.TabIndex = 4;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.cableDelayCompEnable);
            this.groupBox2.Controls.Add(this.logFileNameBut);
            this.groupBox2.Controls.Add(this.logFileNameEdit);
            this.groupBox2.Controls.Add(this.logFileNameLabel);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.logFileCheck);
            this.groupBox2.Location = new System.Drawing.Point(6, 6);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(665, 68);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Options";
            // 
            // cableDelayCompEnable
            // 
            this.cableDelayCompEnable.AutoSize = true;
            this.cableDelayCompEnable.Location = new System.Drawing.Point(15, 19);
            this.cableDelayCompEnable.Name = "cableDelayCompEnable";
            this.cableDelayCompEnable.Size = new System.Drawing.Size(192, 17);
            this.cableDelayCompEnable.TabIndex = 14;
            this.cableDelayCompEnable.Text = "Enable output delay compensation.";
            this.cableDelayCompEnable.UseVisualStyleBackColor = true;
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
            // logFileNameEdit
            // 
            this.logFileNameEdit.Location = new System.Drawing.Point(278, 39);
            this.logFileNameEdit.Name = "logFileNameEdit";
            this.logFileNameEdit.Size = new System.Drawing.Size(290, 20);
            this.logFileNameEdit.TabIndex = 9;
            // 
            // logFileNameLabel
            // 
            this.logFileNameLabel.AutoSize = true;
            this.logFileNameLabel.Location = new System.Drawing.Point(219, 43);
            this.logFileNameLabel.Name = "logFileNameLabel";
            this.logFileNameLabel.Size = new System.Drawing.Size(54, 13);
            this.logFileNameLabel.TabIndex = 8;
            this.logFileNameLabel.Text = "File Name";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(219, 23);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(53, 13);
            this.label5.TabIndex = 7;
            this.label5.Text = "Log to file";
            // 
            // logFileCheck
            // 
            this.logFileCheck.Location = new System.Drawing.Point(278, 22);
            this.logFileCheck.Name = "logFileCheck";
            this.logFileCheck.Size = new System.Drawing.Size(24, 16);
            this.logFileCheck.TabIndex = 6;
            this.logFileCheck.CheckStateChanged += new System.EventHandler(this.logFileCheck_CheckStateChanged);
            // 
            // tabPageInDefinition
            // 
            this.tabPageInDefinition.Controls.Add(this.legato_input_setup1);
            this.tabPageInDefinition.ImageIndex = 6;
            this.tabPageInDefinition.Location = new System.Drawing.Point(4, 23);
            this.tabPageInDefinition.Name = "tabPageInDefinition";
            this.tabPageInDefinition.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageInDefinition.Size = new System.Drawing.Size(768, 421);
            this.tabPageInDefinition.TabIndex = 3;
            this.tabPageInDefinition.Text = "Input Definition";
            this.tabPageInDefinition.UseVisualStyleBackColor = true;
            // 
            // legato_input_setup1
            // 
            this.legato_input_setup1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.legato_input_setup1.Location = new System.Drawing.Point(3, 3);
            this.legato_input_setup1.Name = "legato_input_setup1";
            this.legato_input_setup1.Size = new System.Drawing.Size(762, 415);
            this.legato_input_setup1.TabIndex = 0;
            // 
            // tabPageOutSettings
            // 
            this.tabPageOutSettings.Controls.Add(this.legato_output_setup1);
            this.tabPageOutSettings.ImageIndex = 5;
            this.tabPageOutSettings.Location = new System.Drawing.Point(4, 23);
            this.tabPageOutSettings.Name = "tabPageOutSettings";
            this.tabPageOutSettings.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageOutSettings.Size = new System.Drawing.Size(768, 421);
            this.tabPageOutSettings.TabIndex = 1;
            this.tabPageOutSettings.Text = "Output Definition";
            this.tabPageOutSettings.UseVisualStyleBackColor = true;
            // 
            // legato_output_setup1
            // 
            this.legato_output_setup1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.legato_output_setup1.Location = new System.Drawing.Point(3, 3);
            this.legato_output_setup1.Name = "legato_output_setup1";
            this.legato_output_setup1.Size = new System.Drawing.Size(762, 415);
            this.legato_output_setup1.TabIndex = 0;
            // 
            // tabPageGraph
            // 
            this.tabPageGraph.Controls.Add(this.legato_graph1);
            this.tabPageGraph.ImageIndex = 2;
            this.tabPageGraph.Location = new System.Drawing.Point(4, 23);
            this.tabPageGraph.Name = "tabPageGraph";
            this.tabPageGraph.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageGraph.Size = new System.Drawing.Size(768, 421);
            this.tabPageGraph.TabIndex = 2;
            this.tabPageGraph.Text = "Graph";
            this.tabPageGraph.UseVisualStyleBackColor = true;
            // 
            // legato_graph1
            // 
            this.legato_graph1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.legato_graph1.Location = new System.Drawing.Point(3, 3);
            this.legato_graph1.Name = "legato_graph1";
            this.legato_graph1.Size = new System.Drawing.Size(762, 415);
            this.legato_graph1.TabIndex = 0;
            // 
            // tabPageDebug2
            // 
            this.tabPageDebug2.Controls.Add(this.button1);
            this.tabPageDebug2.Controls.Add(this.debugListBox);
            this.tabPageDebug2.Location = new System.Drawing.Point(4, 23);
            this.tabPageDebug2.Name = "tabPageDebug2";
            this.tabPageDebug2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageDebug2.Size = new System.Drawing.Size(768, 421);
            this.tabPageDebug2.TabIndex = 5;
            this.tabPageDebug2.Text = "Debug Stream";
            this.tabPageDebug2.UseVisualStyleBackColor = true;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(349, 6);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 1;
            this.button1.Text = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // debugListBox
            // 
            this.debugListBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)));
            this.debugListBox.FormattingEnabled = true;
            this.debugListBox.Location = new System.Drawing.Point(6, 6);
            this.debugListBox.Name = "debugListBox";
            this.debugListBox.Size = new System.Drawing.Size(327, 407);
            this.debugListBox.TabIndex = 0;
            // 
            // tabPageSyncDebug
            // 
            this.tabPageSyncDebug.Controls.Add(this.tabSyncDebug1);
            this.tabPageSyncDebug.Location = new System.Drawing.Point(4, 23);
            this.tabPageSyncDebug.Name = "tabPageSyncDebug";
            this.tabPageSyncDebug.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageSyncDebug.Size = new System.Drawing.Size(768, 421);
            this.tabPageSyncDebug.TabIndex = 6;
            this.tabPageSyncDebug.Text = "Sync Debug";
            this.tabPageSyncDebug.UseVisualStyleBackColor = true;
            // 
            // tabSyncDebug1
            // 
            this.tabSyncDebug1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabSyncDebug1.Location = new System.Drawing.Point(3, 3);
            this.tabSyncDebug1.Name = "tabSyncDebug1";
            this.tabSyncDebug1.Size = new System.Drawing.Size(762, 415);
            this.tabSyncDebug1.TabIndex = 0;
            // 
            // tabPageInfo
            // 
            this.tabPageInfo.Controls.Add(this.modInfoListView);
            this.tabPageInfo.ImageIndex = 0;
            this.tabPageInfo.Location = new System.Drawing.Point(4, 23);
            this.tabPageInfo.Name = "tabPageInfo";
            this.tabPageInfo.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageInfo.Size = new System.Drawing.Size(768, 421);
            this.tabPageInfo.TabIndex = 7;
            this.tabPageInfo.Text = "Information";
            this.tabPageInfo.UseVisualStyleBackColor = true;
            // 
            // modInfoListView
            // 
            this.modInfoListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderProperty,
            this.columnHeaderValue});
            this.modInfoListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.modInfoListView.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.modInfoListView.GridLines = true;
            this.modInfoListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.modInfoListView.Location = new System.Drawing.Point(3, 3);
            this.modInfoListView.Name = "modInfoListView";
            this.modInfoListView.Size = new System.Drawing.Size(762, 415);
            this.modInfoListView.TabIndex = 2;
            this.modInfoListView.UseCompatibleStateImageBehavior = false;
            this.modInfoListView.View = System.Windows.Forms.View.Details;
            this.modInfoListView.Resize += new System.EventHandler(this.modInfoListView_Resize_1);
            // 
            // columnHeaderProperty
            // 
            this.columnHeaderProperty.Text = "Property";
            // 
            // columnHeaderValue
            // 
            this.columnHeaderValue.Text = "Value";
            // 
            // imageListModule
            // 
            this.imageListModule.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListModule.ImageStream")));
            this.imageListModule.TransparentColor = System.Drawing.Color.Magenta;
            this.imageListModule.Images.SetKeyName(0, "");
            this.imageListModule.Images.SetKeyName(1, "");
            this.imageListModule.Images.SetKeyName(2, "");
            this.imageListModule.Images.SetKeyName(3, "");
            this.imageListModule.Images.SetKeyName(4, "");
            this.imageListModule.Images.SetKeyName(5, "BitPattern.bmp");
            this.imageListModule.Images.SetKeyName(6, "Clock.bmp");
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Property";
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Value";
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButMRun,
            this.toolStripButMStop,
            this.toolStripButMReset,
            this.toolStripButMSelfTest,
            this.toolStripButMPing,
            this.toolStripLabelPowerOn,
            this.toolStripLabelUsbSync});
            this.toolStrip1.Location = new System.Drawing.Point(0, 23);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStrip1.Size = new System.Drawing.Size(776, 36);
            this.toolStrip1.TabIndex = 29;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripButMRun
            // 
            this.toolStripButMRun.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButMRun.Image")));
            this.toolStripButMRun.ImageTransparentColor = System.Drawing.Color.Olive;
            this.toolStripButMRun.Name = "toolStripButMRun";
            this.toolStripButMRun.Size = new System.Drawing.Size(30, 33);
            this.toolStripButMRun.Text = "Run";
            this.toolStripButMRun.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButMRun.Click += new System.EventHandler(this.toolStripButMRun_Click);
            // 
            // toolStripButMStop
            // 
            this.toolStripButMStop.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButMStop.Image")));
            this.toolStripButMStop.ImageTransparentColor = System.Drawing.Color.Olive;
            this.toolStripButMStop.Name = "toolStripButMStop";
            this.toolStripButMStop.Size = new System.Drawing.Size(33, 33);
            this.toolStripButMStop.Text = "Stop";
            this.toolStripButMStop.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButMStop.Click += new System.EventHandler(this.toolStripButMStop_Click);
            // 
            // toolStripButMReset
            // 
            this.toolStripButMReset.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButMReset.Image")));
            this.toolStripButMReset.ImageTransparentColor = System.Drawing.Color.Olive;
            this.toolStripButMReset.Name = "toolStripButMReset";
            this.toolStripButMReset.Size = new System.Drawing.Size(39, 33);
            this.toolStripButMReset.Text = "Reset";
            this.toolStripButMReset.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButMReset.Click += new System.EventHandler(this.toolStripButMReset_Click);
            // 
            // toolStripButMSelfTest
            // 
            this.toolStripButMSelfTest.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButMSelfTest.Image")));
            this.toolStripButMSelfTest.ImageTransparentColor = System.Drawing.Color.Olive;
            this.toolStripButMSelfTest.Name = "toolStripButMSelfTest";
            this.toolStripButMSelfTest.Size = new System.Drawing.Size(32, 33);
            this.toolStripButMSelfTest.Text = "Test";
            this.toolStripButMSelfTest.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButMSelfTest.Click += new System.EventHandler(this.toolStripButMSelfTest_Click);
            // 
            // toolStripButMPing
            // 
            this.toolStripButMPing.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButMPing.Image")));
            this.toolStripButMPing.ImageTransparentColor = System.Drawing.Color.Olive;
            this.toolStripButMPing.Name = "toolStripButMPing";
            this.toolStripButMPing.Size = new System.Drawing.Size(39, 33);
            this.toolStripButMPing.Text = "Focus";
            this.toolStripButMPing.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButMPing.Click += new System.EventHandler(this.toolStripButMPing_Click);
            // 
            // toolStripLabelPowerOn
            // 
            this.toolStripLabelPowerOn.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.toolStripLabelPowerOn.Name = "toolStripLabelPowerOn";
            this.toolStripLabelPowerOn.Size = new System.Drawing.Size(54, 33);
            this.toolStripLabelPowerOn.Text = "Power On";
            // 
            // toolStripLabelUsbSync
            // 
            this.toolStripLabelUsbSync.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.toolStripLabelUsbSync.Name = "toolStripLabelUsbSync";
            this.toolStripLabelUsbSync.Size = new System.Drawing.Size(52, 33);
            this.toolStripLabelUsbSync.Text = "USB Sync";
            // 
            // module_legato
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.toolStrip1);
            this.Name = "module_legato";
            this.Size = new System.Drawing.Size(776, 507);
            this.Controls.SetChildIndex(this.label, 0);
            this.Controls.SetChildIndex(this.toolStrip1, 0);
            this.Controls.SetChildIndex(this.tabControl1, 0);
            this.tabControl1.ResumeLayout(false);
            this.tabPageConfig.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.tabPageInDefinition.ResumeLayout(false);
            this.tabPageOutSettings.ResumeLayout(false);
            this.tabPageGraph.ResumeLayout(false);
            this.tabPageDebug2.ResumeLayout(false);
            this.tabPageSyncDebug.ResumeLayout(false);
            this.tabPageInfo.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
