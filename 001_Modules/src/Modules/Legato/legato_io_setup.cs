/*
 * A WinForms panel that sets up one channel of a Legato timing engine as an input or an output,
 * and answers IO_interface for that channel. Setup binds the panel to the engine and a channel
 * index, and it must run first: until then legatoEng is null, so the mode and level handlers do
 * nothing. Control changes go through IoModeInRadio_CheckedChanged, which records the mode and
 * pushes it to the engine with SetIo; EnableStuff then redraws which controls are live. The output
 * waveform is kept in ioPatternList as time-ordered level-change events counted in ticks. The
 * Pattern* methods edit that list, and several of them refuse transitions closer than 4 ticks.
 * ConfirmAcqStart hands the pattern to the engine, and SaveToXML and LoadFromXML persist the same
 * fields.
 */
namespace Modules.Legato
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
    using System.Xml;

	/// <summary>
	/// User control for one engine channel; it implements IO_interface explicitly, so callers
	/// outside the class reach those members only through the interface, and the class itself casts
	/// this to IO_interface to call them.
	/// </summary>
	public class legato_io_setup : System.Windows.Forms.UserControl, IO_interface
	{//legato_io_setup

        #region MasterData

        /// <summary>
        /// Channel mode held in ioMode; the radios only ever set Input or Output, so Disabled can
        /// only arrive through LoadFromXML.
        /// </summary>
        enum IoMode 
        {
            Disabled = 0,
            Input, 
            Output
        }

        private string ioName; 
        private OutputModeType ioOutputType;
        /// <summary>
        /// Output frequency in Hz; IoDesc divides it by 1e3 or 1e6 for display according to
        /// ioOutputFreqBase.
        /// </summary>
        private double ioOutputFreq = 10e3;
        private Com.Ixtabex.DataDef.FreqBase ioOutputFreqBase = Com.Ixtabex.DataDef.FreqBase.KHz;
        private bool ioOutputInitialState;
        /// <summary>
        /// Tick setting passed to the engine with SetIo and ReSetOutputPattern; it is assigned only
        /// in the input branch of the mode handler and in LoadFromXML.
        /// </summary>
        private ixtabex_com.sync.LegatoTick ioPatternTimeBase;
        /// <summary>
        /// Nanoseconds per pattern tick; every ns-to-tick conversion in the Pattern* methods
        /// divides by this, e.g. 237 ns / 10 = 23.7 ticks.
        /// </summary>
        private int ioPatternTimeBaseNs = 10;
        /// <summary>
        /// Measured or typed cable delay in seconds; the text box shows it in ns, and
        /// ConfirmAcqStart copies the box back into it.
        /// </summary>
        private double ioCableDelaySec;
        /// <summary>
        /// Fixed connector delay in seconds, chosen by the engine's connector type; it reads
        /// legatoEng, so it needs Setup to have run, and only the BNC branches of the
        /// propagation-delay methods use it.
        /// </summary>
        private double ioInternalConnDelaySec
        {
            get
            {
                if (legatoEng.ConnectorType == ixtabex_com.sync.LegatoChannelConnectionType.BNC)
                { // BNC connectors
                    return 1.9e-9;
                }
                else if (legatoEng.ConnectorType == ixtabex_com.sync.LegatoChannelConnectionType.Probe)
                { // special connectors
                    return -0.47e-9;
                }
                else
                {
                    return 1.9e-9;
                }
            }
        }
        /// <summary>
        /// Per-channel internal delays in seconds, fetched from the engine in Setup and subtracted
        /// in the BNC propagation delays.
        /// </summary>
        private double ioInternalTxDelaySec;
        private double ioInternalRxDelaySec;
        /// <summary>
        /// Probe chosen in cableProbeList; its ProbeConnDelay is added to the propagation delays
        /// for Probe connectors.
        /// </summary>
        private SondaProbeType sondaProbe;

        
        // Socket/module link
        private bool ioLastInState = false;
        /// <summary>
        /// Mode as last set from the radios or from XML; IsOutput asks the engine instead of
        /// reading this field.
        /// </summary>
        IoMode ioMode;
        legato_engine.IoTrigLev ioTrigLev = legato_engine.IoTrigLev.TTL;
        /// <summary>
        /// What the engine does when the pattern runs out: emptyFill is treated as one-shot and
        /// emptyLoopBack as repeating, and the repeat checks in the coarse edit methods depend on
        /// it.
        /// </summary>
        legato_engine.PatternEmptyBehavour ioPatternEmptyAction = legato_engine.PatternEmptyBehavour.emptyFill;
        /// <summary>
        /// Output pattern: events sorted by tick, each giving the level from its tick onward,
        /// starting from ioOutputInitialState. With a repeating pattern, the last event marks the
        /// loop point.
        /// </summary>
        List<EventType> ioPatternList = new List<EventType>();
        /// <summary>
        /// Zero-based channel index used for every engine call; the displayed names add 1.
        /// </summary>
        private byte ioNdx;
        /// <summary>
        /// Callback supplied to Setup and invoked by the mode handler with this panel as sender; it
        /// may be null.
        /// </summary>
        protected IoChangedDelegate ioChangedDelegate;

        #endregion

        //--- local references:
        private legato_engine legatoEng;
        /// <summary>
        /// All channel panels, passed on to the delay-measuring dialog.
        /// </summary>
        private IO_interface[] ioModules;

        /// <summary>
        /// Signature of the mode-change callback.
        /// </summary>
        public delegate void IoChangedDelegate(legato_io_setup sender);

        #region Declared Members

        private System.ComponentModel.IContainer components;
        private GroupBox groupBox1;
        private Label label1;
        private RadioButton IoModeInRadio;
        private RadioButton IoModeOutRadio;
        private PictureBox pictureBox1;
        private Panel inOptionsPanel;
        private RadioButton IoLevCustomRadio;
        private RadioButton IoLevTtlRadio;
        private RadioButton IoLevCmosRadio;
        private Label IoLevCustomLabel2;
        private NumericUpDown IoLevCustomUpDn;
        private TextBox userNameText;
        private ListBox IoDescListBox;
        private PictureBox outCableImage;
        private Label label3;
        private ComboBox cableProbeList;
        private TextBox cableDelayEdit;
        private Label label2;
        private Button cableDelayBut;
        private Label IoLevCmosLabel;
        private Label IoLevTtlLabel;
        private CheckBox checkBox1;



        #endregion Declared Members

        #region Constructor

		/// <summary>
		/// Ticking the Input radio here fires its handler, which returns early because legatoEng is
		/// still null.
		/// </summary>
		public legato_io_setup()
		{//legato_io_setup

            InitializeComponent();

            IoModeInRadio.Checked = true;
            IoLevTtlRadio.Checked = true;

            ioPatternList = new List<EventType>(0);
            // Returns at once, because Setup has not run yet.
            EnableStuff(null, null);
        }//legato_io_setup

        /// <summary>
        /// Binds the panel to a channel and loads the controls; it always returns true. Order
        /// matters: the engine reference is stored before UpdateConfig so that EnableStuff runs
        /// fully, and the probe list is filled before DisplayFromConfig, which triggers the first
        /// SetIo.
        /// </summary>
        public bool Setup(byte theIndex, ixtabex_com.sync.ILegato theInferface, legato_engine theEng, IO_interface[] theIoModules, SondaProbeType[] probeTypes, IoChangedDelegate newIoChangedDelegate)
        {
            legatoEng = theEng;
            ioNdx = theIndex;
            ioModules = theIoModules;
            ioChangedDelegate = newIoChangedDelegate;

            // Default name from the one-based channel number, e.g. index 0 gives "I/O 1".
            ioName = "I/O " + (theIndex+1).ToString();
            ioPatternList = new List<EventType>(0);

            groupBox1.Text = "Channel: " + (theIndex+1).ToString();

            // Internal delays are fixed per channel, so they are read once here.
            ioInternalTxDelaySec = legatoEng.ChannelTxDelay(theIndex);
            ioInternalRxDelaySec = legatoEng.ChannelRxDelay(theIndex);

            System.Resources.ResourceManager resources = new System.Resources.ResourceManager("Com.Ixtabex.modules.legato.legato", this.GetType().Assembly);
            // Image shown in place of the input options while the channel is an output.
            outCableImage.Image = (Image)(resources.GetObject("BNC_Cablw"));



            // Shows the cable delay and runs EnableStuff, now with an engine present.
            UpdateConfig();

            //--- initial setup
            IoLevCustomUpDn.Minimum = Math.Round((decimal)(10 * theInferface.Info.ChannelVoltage.Min)) / 10;
            // Like the minimum above, the maximum is rounded to one decimal place so it lines up
            // with the 0.1 V increment; for example 3.47 becomes 34.7, rounds to 35, and gives
            // 3.5.
            IoLevCustomUpDn.Maximum = Math.Round((decimal)(10 * theInferface.Info.ChannelVoltage.Max)) / 10;
            IoLevCustomUpDn.Increment = (decimal)0.1;

            ioOutputInitialState = false;

            // Drives the channel's idle output level low on the hardware straight away.
            legatoEng.SetOutputState(ioNdx, ioOutputInitialState);

            // Starts as an output; DisplayFromConfig below ticks the Output radio accordingly.
            ioMode = IoMode.Output;
            ioTrigLev = legato_engine.IoTrigLev.TTL;

            //--- Probe check
            cableDelayEdit.Text = (ioCableDelaySec * 1e9).ToString("#0.0");

            // Replaces the designer's placeholder entries with the probe types given by the
            // caller.
            cableProbeList.Items.Clear();
            for (int i = 0; i < probeTypes.Length; i++)
            {
                cableProbeList.Items.Add(probeTypes[i]);

                
                // match found - save probe data
                if (((SondaProbeType)cableProbeList.Items[cableProbeList.Items.Count - 1]).ToString() == sondaProbe.ToString())
                {
                    // Reselects the entry whose text matches the current probe; selecting it fires
                    // SelectedIndexChanged, which stores that probe.
                    cableProbeList.SelectedIndex = cableProbeList.Items.Count - 1;
                }
            }

            if (cableProbeList.SelectedIndex < 0)
            {//pick the first ---  should be none
                // With no match, the first entry is chosen, so probeTypes must hold at least one
                // entry.
                cableProbeList.SelectedIndex = 0;
            }

            //---
            DisplayFromConfig();

            // Refreshes enabled states and the description list for the final mode and level.
            EnableStuff(null, null);

            return true;
        }

        /// <summary>
        /// Copies ioName, ioMode and ioTrigLev into the controls. Any mode other than Input,
        /// including Disabled, shows as Output.
        /// </summary>
        private void DisplayFromConfig()
        {

            userNameText.Text = ioName;

            if (ioMode == IoMode.Input)
            {
                IoModeInRadio.Checked = true;
            }
            else
            {
                IoModeOutRadio.Checked = true;
            }
            // Called directly, because checking a radio that is already checked raises no
            // CheckedChanged, and the engine must still receive the mode.
            IoModeInRadio_CheckedChanged(null, null); // updated output mode too


            // Checking a level radio fires IoLevCmosRadio_CheckedChanged, which sends the level to
            // the engine again.
            if (ioTrigLev == legato_engine.IoTrigLev.CMOS)
            {
                IoLevCmosRadio.Checked = true;
            }
            else if (ioTrigLev == legato_engine.IoTrigLev.Custom)
            {
                IoLevCustomRadio.Checked = true;
            }
            else if (ioTrigLev == legato_engine.IoTrigLev.TTL)
            {
                IoLevTtlRadio.Checked = true;
            }

        }

        /// <summary>
        /// Rebuilds the description list and enables or disables controls from the radio states and
        /// the engine's connector type; it is also used as an event-handler shape, so callers pass
        /// null arguments.
        /// </summary>
        private void EnableStuff(object sender, System.EventArgs e)
        {

            // Returns early before Setup.
            if (legatoEng == null)
            { // not setup yet
                return;
            }


            IoDescListBox.Items.Clear();

            // BNC channels use no probe, so the list is locked on its first entry.
            if (legatoEng.ConnectorType == ixtabex_com.sync.LegatoChannelConnectionType.BNC)
            {
                cableProbeList.Enabled = false;
                cableProbeList.SelectedIndex = 0;
            }
            else if (legatoEng.ConnectorType == ixtabex_com.sync.LegatoChannelConnectionType.Probe)
            {
                cableProbeList.Enabled = true;
            }

            //--- Display is as
            if (IoModeOutRadio.Checked)
            {
                // Output mode greys out every input-level control whatever the connector type.
                IoDescListBox.Items.Add("Output;-");
                IoDescListBox.Items.Add("0 to 5 volts");

                IoLevCmosRadio.Enabled = false;
                IoLevCmosLabel.Enabled = false;
                IoLevTtlRadio.Enabled = false;
                IoLevTtlLabel.Enabled = false;
                IoLevCustomRadio.Enabled = false;
                IoLevCustomLabel2.Enabled = false;
                IoLevCustomUpDn.Enabled = false;

                // A ResourceManager is created on each call to load the mode picture.
                System.Resources.ResourceManager resources = new System.Resources.ResourceManager("Com.Ixtabex.modules.legato.legato", this.GetType().Assembly);
                pictureBox1.Image = (Image)(resources.GetObject("IoLogicOutput"));
            }
            else
            {
                IoDescListBox.Items.Add("Input;-");

                // Input levels are selectable only on BNC; the custom voltage box is live only
                // when Custom is chosen.
                if (legatoEng.ConnectorType == ixtabex_com.sync.LegatoChannelConnectionType.BNC)
                {
                    IoLevCmosRadio.Enabled = true;
                    IoLevCmosLabel.Enabled = true;
                    IoLevTtlRadio.Enabled = true;
                    IoLevTtlLabel.Enabled = true;
                    IoLevCustomRadio.Enabled = true;

                    if (IoLevCustomRadio.Checked == true)
                    {
                        IoDescListBox.Items.Add("Switching at " + IoLevCustomUpDn.Value.ToString() + " volts");
                        IoLevCustomUpDn.Enabled = true;
                        IoLevCustomLabel2.Enabled = true;
                    }
                    else if (IoLevCmosRadio.Checked == true)
                    {
                        IoDescListBox.Items.Add("Switching at CMOS levels");

                        
                        IoLevCustomUpDn.Enabled = false;
                        IoLevCustomLabel2.Enabled = false;
                    }
                    else if (IoLevTtlRadio.Checked == true)
                    {
                        IoDescListBox.Items.Add("Switching at TTL levels");

                        IoLevCustomUpDn.Enabled = false;
                        IoLevCustomLabel2.Enabled=false;
                    }
                }
                else if (legatoEng.ConnectorType == ixtabex_com.sync.LegatoChannelConnectionType.Probe)
                {
                    // Probe inputs offer no level choice, so every level control is disabled.
                    IoLevCmosRadio.Enabled = false;
                    IoLevCmosLabel.Enabled = false;
                    IoLevTtlRadio.Enabled = false;
                    IoLevTtlLabel.Enabled =false;
                    IoLevCustomRadio.Enabled = false;
                    IoLevCustomUpDn.Enabled = false;
                    IoLevCustomLabel2.Enabled = false;
                }

                System.Resources.ResourceManager resources = new System.Resources.ResourceManager("Com.Ixtabex.modules.legato.legato", this.GetType().Assembly);
                pictureBox1.Image = (Image)(resources.GetObject("IoLogicInput"));
            }
        }

        /// <summary>
        /// Refreshes the delay text from ioCableDelaySec, shown in ns with one decimal (e.g.
        /// 12.34e-9 s shows "12.3"), then redraws the controls.
        /// </summary>
        public void UpdateConfig()
        {
            cableDelayEdit.Text = (ioCableDelaySec * 1e9).ToString("#0.0");
            EnableStuff(null, null);
        }
        #endregion Constructor

        #region SocketMember Events
		/// <summary>
		/// Shared handler for both mode radios and the custom-voltage box's ValueChanged, and
		/// called directly by the level handler, SetOutput and DisplayFromConfig. It reads the
		/// radios' current states rather than the sender, so it can run once for each radio whose
		/// Checked changes.
		/// </summary>
		private void IoModeInRadio_CheckedChanged(object sender, System.EventArgs e)
		{//IoModeInRadio_CheckedChanged
			// Does nothing before Setup.
			if(legatoEng!=null)
			{//option selected

				if(IoModeInRadio.Checked)
				{
                    inOptionsPanel.Visible = true;
                    outCableImage.Visible = false;

                    ioMode = IoMode.Input;
                    // Input mode fixes the tick at the 10 ns setting and keeps ioPatternTimeBaseNs
                    // in step with it.
                    ioPatternTimeBase = ixtabex_com.sync.LegatoTick.tns10;
                    ioPatternTimeBaseNs = 10;


                    // IsOutput asks the engine, which still holds the previous mode because SetIo
                    // has not yet run.
                    if (ioChangedDelegate != null && (!((IO_interface)this).IsOutput()))
                    {// changed from output to input
                        ioChangedDelegate(this);
                    }
                    // Input is configured without a pattern, with the current trigger level and
                    // custom voltage.
                    legatoEng.SetIo(ioNdx, ixtabex_com.sync.LegatoIo.input, ioPatternTimeBase, null, ((IO_interface)this).OutputInitialState(), legato_engine.PatternEmptyBehavour.emptyFill, ioTrigLev, (double)(IoLevCustomUpDn.Value));
				}
                else if (IoModeOutRadio.Checked)
                {
                    inOptionsPanel.Visible = false;
                    outCableImage.Visible = true;
                    // The cable picture takes the input panel's place on screen.
                    outCableImage.Top = inOptionsPanel.Top;
                    outCableImage.Left = inOptionsPanel.Left;

                    ioMode = IoMode.Output;


                    if (ioChangedDelegate != null && (((IO_interface)this).IsOutput()))
                    {// changed from input to output
                        ioChangedDelegate(this);
                    }
                    // Output is set with a null pattern here; the real pattern goes to the engine
                    // in ConfirmAcqStart.
                    legatoEng.SetIo(ioNdx, ixtabex_com.sync.LegatoIo.output, ioPatternTimeBase, null, ((IO_interface)this).OutputInitialState(), legato_engine.PatternEmptyBehavour.emptyFill, ioTrigLev, (double)(IoLevCustomUpDn.Value));
                }
            }
            // Runs even when not set up, where EnableStuff itself returns early.
            EnableStuff(sender, e);

		}//IoModeInRadio_CheckedChanged

        /// <summary>
        /// Shared handler for the CMOS, TTL and Custom radios; it maps whichever one is checked
        /// onto ioTrigLev.
        /// </summary>
        private void IoLevCmosRadio_CheckedChanged(object sender, EventArgs e)
        {//IoLevCmosRadio_CheckedChanged
            if (legatoEng != null)
            {
                if (IoLevCmosRadio.Checked == true)
                {
                    ioTrigLev = legato_engine.IoTrigLev.CMOS;
                }
                else if (IoLevTtlRadio.Checked == true)
                {
                    ioTrigLev = legato_engine.IoTrigLev.TTL;
                }
                else if (IoLevCustomRadio.Checked == true)
                {
                    ioTrigLev = legato_engine.IoTrigLev.Custom;
                }
                // Re-applies the whole mode so the engine receives the new trigger level.
                IoModeInRadio_CheckedChanged(sender, e);
            }
        }//IoLevCmosRadio_CheckedChanged

        /// <summary>
        /// Opens the delay-measuring dialog for this channel and, on OK, stores the result as the
        /// cable delay.
        /// </summary>
        private void cableDelayBut_Click(object sender, EventArgs e)
        {
            outputdelaymeasure outputDelayMeasure1 = new outputdelaymeasure();

            double ioTotalDelaySec = 0;

            outputDelayMeasure1.Setup(legatoEng, this.ioNdx, ioModules);

            // Cancelling leaves the stored delay unchanged.
            if(outputDelayMeasure1.ShowDialog() == DialogResult.OK)
            {
                switch (legatoEng.ConnectorType)
                {
                    case ixtabex_com.sync.LegatoChannelConnectionType.BNC:
                        ioTotalDelaySec = outputDelayMeasure1.MeasuredDelaySec;
                        break;
                    case ixtabex_com.sync.LegatoChannelConnectionType.Probe:
                        // For Probe connectors the measured value is halved; for connector types
                        // other than BNC and Probe the stored delay becomes 0.
                        ioTotalDelaySec = (outputDelayMeasure1.MeasuredDelaySec) / 2;
                        break;
                }

                // Updates both the field and the text box, so ConfirmAcqStart reads back the same
                // value.
                ioCableDelaySec = ioTotalDelaySec;
                cableDelayEdit.Text = (ioTotalDelaySec * 1e9).ToString("#0.0");

            }
        }

        private void cableProbeList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Entries that are not SondaProbeType, such as the designer's placeholder strings,
            // leave sondaProbe unchanged.
            if (cableProbeList.SelectedItem is SondaProbeType)
            {
                sondaProbe = (SondaProbeType)cableProbeList.SelectedItem;
            }
        }





        #endregion SocketMember Events

        #region IO_interface

        string IO_interface.IoName()
        {
            return ioName;
        }

        /// <summary>
        /// Input, Output, Displays configuration
        /// </summary>
        /// <returns></returns>
        string IO_interface.IoDesc()
        {//IoDesc()
            // "???" is returned only when ioMode holds a value outside the three enum members.
            // Example: Output with setFreq, KHz base and 10e3 Hz gives "Output, 10.000000 KHz".
            string retVal = "???";

            if (ioMode == IoMode.Input)
            {//input
                retVal = "Input";
            }
            else if (ioMode == IoMode.Output)
            {//output
                retVal = "Output";
                // Fixed-frequency output shows the frequency in its chosen unit; any base other
                // than MHz or KHz is shown in Hz.
                if (ioOutputType == OutputModeType.setFreq)
                {//fixed freq
                    switch (ioOutputFreqBase)
                    {
                        case (Com.Ixtabex.DataDef.FreqBase.MHz):
                            retVal += ", " + (ioOutputFreq / 1e6).ToString("#0.000000")
                                      + " MHz";
                            break;
                        case (Com.Ixtabex.DataDef.FreqBase.KHz):
                            retVal += ", " + (ioOutputFreq / 1e3).ToString("#0.000000")
                                      + " KHz";
                            break;
                        case (Com.Ixtabex.DataDef.FreqBase.Hz):
                            retVal += ", " + (ioOutputFreq).ToString("#0.000000")
                                      + " Hz";
                            break;
                        default:
                            retVal += ", " + (ioOutputFreq).ToString("#0.000000")
                                      + " Hz";
                            break;
                    } // switch
                }
                else if (ioOutputType == OutputModeType.userPattern)
                { //user pattern
                    retVal += ", User";

                    // User patterns report emptyFill as non-repeating and emptyLoopBack as
                    // repeating.
                    if (ioPatternEmptyAction == legato_engine.PatternEmptyBehavour.emptyFill)
                    {
                        retVal += ", Non-repeating";
                    }
                    else if (ioPatternEmptyAction == legato_engine.PatternEmptyBehavour.emptyLoopBack)
                    {
                        retVal += ", Repeating";
                    }
                }
            }
            else if (ioMode == IoMode.Disabled)
            {//disabled
                retVal = "Disabled";
            }



            return retVal;
        }//IoDesc()

        int IO_interface.IoIndex()
        {
            return ioNdx;
        }

        /// <summary>
        /// Storing the output type also resets the empty behaviour; the return value is always
        /// true.
        /// </summary>
        bool IO_interface.SetOutputMode(OutputModeType theOutputType)
        {
            ioOutputType = theOutputType;

            // User patterns start as one-shot, while any other type loops its single period.
            if (ioOutputType == OutputModeType.userPattern)
            {
 
                ioPatternEmptyAction = legato_engine.PatternEmptyBehavour.emptyFill;
            }
            else
            {//fixed freq
                ioPatternEmptyAction = legato_engine.PatternEmptyBehavour.emptyLoopBack;
            }

            return true;
        }

        OutputModeType IO_interface.OutputMode()
        {
            return ioOutputType;
        }

        void IO_interface.SetOutputInitialState(bool theState)
        {
            ioOutputInitialState = theState;
            // Pushed to the hardware immediately, so Setup must have run.
            legatoEng.SetOutputState(ioNdx, ioOutputInitialState);
        }

        bool IO_interface.OutputInitialState()
        {
            return ioOutputInitialState;
        }

        /// <summary>
        /// Transmit propagation in seconds. For BNC it is cable minus internal Tx minus connector
        /// delay, e.g. 5e-9 - 2e-9 - 1.9e-9 = 1.1e-9; for Probe it is cable plus the probe's
        /// connector delay.
        /// </summary>
        double IO_interface.PropogationDelayTx()
        {
            //--- Return the propagation in seconds

            switch (legatoEng.ConnectorType)
            {
                case ixtabex_com.sync.LegatoChannelConnectionType.BNC:
                    return (ioCableDelaySec - ioInternalTxDelaySec - ioInternalConnDelaySec);
                case ixtabex_com.sync.LegatoChannelConnectionType.Probe:
                    return (ioCableDelaySec + sondaProbe.ProbeConnDelay);
            }

            // Other connector types use the cable delay alone.
            return (ioCableDelaySec);
        }
        double IO_interface.PropogationDelayRx()
        {
            //--- Return the propagation in seconds
            switch (legatoEng.ConnectorType)
            {
                case ixtabex_com.sync.LegatoChannelConnectionType.BNC:
                    return (ioCableDelaySec - ioInternalRxDelaySec - ioInternalConnDelaySec);
                case ixtabex_com.sync.LegatoChannelConnectionType.Probe:
                    return (ioCableDelaySec + sondaProbe.ProbeConnDelay);
            }
            return (ioCableDelaySec);
        }


        /// <summary>
        /// Called as acq is started, final updates assemble.
        /// If Error string returned, will prevent start.
        /// </summary>
        /// <returns></returns>
        string IO_interface.ConfirmAcqStart()
        {
            double cableDelaySec = 0;
            string retVal = "";

            try
            {
                // The text is in ns; for example "12.3" becomes 12.3e-9 s. A parse failure returns
                // the message and skips every engine call.
                cableDelaySec = Convert.ToDouble(cableDelayEdit.Text) / 1e9;
                ioCableDelaySec = cableDelaySec;
            }
            catch (Exception e)
            {
                retVal = "Error '" + e.Message + "' converting delay time.";
                return retVal;
            }


            // Branches on the engine's current mode, not on ioMode.
            if(((IO_interface)this).IsOutput())
            {
                try
                {
                    legatoEng.SetIo(ioNdx, ixtabex_com.sync.LegatoIo.output, ioPatternTimeBase, this.ioPatternList, ((IO_interface)this).OutputInitialState(), ioPatternEmptyAction, ioTrigLev, (double)(IoLevCustomUpDn.Value));
                    // checkBox1 is hidden in the designer, so the pattern is sent again only if
                    // code checks it.
                    if(checkBox1.Checked == true)
                    {//cleared pattern
                        ReSetOutputPattern();
                    }
                }
                catch
                {
                    return "Error applying pattern";
                }
            }
            else
            {//input immediately
                // Unlike the output branch, this call sits outside the try, so an exception here
                // propagates to the caller.
                legatoEng.SetIo(ioNdx, ixtabex_com.sync.LegatoIo.input, ioPatternTimeBase, null, ((IO_interface)this).OutputInitialState(), ioPatternEmptyAction, ioTrigLev, (double)(IoLevCustomUpDn.Value));
            }

            return (retVal);
        }

        /// <summary>
        /// Copies the pattern into engine data blocks, putting each tick count in nsTime, and sends
        /// it with the initial state and empty behaviour.
        /// </summary>
        private void ReSetOutputPattern()
        {
            module_legato.LegatoDataBlock_1_1.InputDataStruct_1_1[] retVal = new module_legato.LegatoDataBlock_1_1.InputDataStruct_1_1[ioPatternList.Count];

            for (int i = 0; i < retVal.Length; i++)
            {
                retVal[i].nsTime = ioPatternList[i].tick;
                retVal[i].state = ioPatternList[i].tickEvent;
            }
           legatoEng.ReSetOutputPattern(this.ioNdx, ioPatternTimeBase, this.ioOutputInitialState, retVal, this.ioPatternEmptyAction);
        }

        /// <summary>
        /// Returns Seconds
        /// </summary>
        /// <returns></returns>
        double IO_interface.InternalTxDelay()
        {
            return ioInternalTxDelaySec;
        }

        /// <summary>
        /// Seconds
        /// </summary>
        /// <returns></returns>
        double IO_interface.InternalRxDelay()
        {//InternalRxDelay()
            return ioInternalRxDelaySec;
        }//InternalRxDelay()

        /// <summary>
        /// returns none or the probe selected
        /// </summary>
        /// <returns></returns>
        SondaProbeType IO_interface.SondaProbe()
        {
            return this.sondaProbe;
        }

        /// <summary>
        /// For all modes, check for valid out freq and return the actual if changed.
        /// </summary>
        /// <param name="theFreq"></param>
        double IO_interface.ValidateOutputFreq(double theFreq)
        {//ValidateOutputFreq(..)

            // Period in ns, halved and quantised to whole ticks with at least 5 per half period.
            // Example at a 10 ns tick: 3e6 Hz gives 333.3 ns, half 16.67 ticks rounds to 17, so
            // the period is 340 ns and 2941176 Hz is returned.
            double period = (1 / theFreq) * 1e9;
            int minPeriod = (int)Math.Round((double)(period/2) / ioPatternTimeBaseNs);

            // The 5-tick floor caps the frequency: 20e6 Hz gives 2.5, which rounds to 2
            // (round-to-even) and is raised to 5, so the period is 100 ns and the result is 10e6
            // Hz.
            if (minPeriod < 5)
            {
                minPeriod = 5;
            }

            period = (double)((minPeriod * ioPatternTimeBaseNs) * (double)2);

            // The result is rounded to whole Hz, so callers compare it with their request to see
            // whether it changed.
            return Math.Round(1e9 / (double)period);
        }//ValidateOutputFreq(..)

        /// <summary>
        /// Return in Freq Units
        /// </summary>
        /// <returns></returns>
        double IO_interface.OutputFreq()
        {
            return ioOutputFreq;
        }

        /// <summary>
        /// Assumes units set in selection boxes.  Sets minimum (5 tick) frequency if error.
        /// </summary>
        /// <param name="theFreq"></param>
        /// <returns></returns>
        bool IO_interface.SetOutputFreq(double theFreq)
        {//SetOutputFreq(..)

            // verify this one
            ioOutputFreq = ((IO_interface)this).ValidateOutputFreq(theFreq);

            // Half period in ticks; at 10 kHz and 10 ns: 1e5 ns / 10 / 2 = 5000.
            ulong half = (ulong)Math.Round((double)(1 / ioOutputFreq) * 1e9 / ioPatternTimeBaseNs / 2);
            
            ((IO_interface)this).PatternEventsClear();
            // Builds one square-wave period: high at 0, low at half, and a closing event at the
            // full period that marks the loop point. PatternEventsClear sets one-shot, so loopback
            // is set again afterwards.
            this.PatternEventAdd(0, true);
            this.PatternEventAdd(half, false);
            this.PatternEventAdd(half*2, true);
            this.PatternEmptyModeSet(legato_engine.PatternEmptyBehavour.emptyLoopBack);

            // False means the stored frequency is the nearest quantised one rather than the one
            // requested.
            if (ioOutputFreq == theFreq)
            {//success
                return true;
            }
            else
            {//not exact match, minimum possible quantaizeed freq
                return false;
            }
        }//SetOutputFreq(..)

        bool IO_interface.SetOutputFreqBase(Com.Ixtabex.DataDef.FreqBase theFreqBase)
        {//SetOutputFreqBase(..)
            ioOutputFreqBase = theFreqBase;
            return true;
        }//SetOutputFreqBase(..)

        Com.Ixtabex.DataDef.FreqBase IO_interface.OutputFreqBase()
        {//OutputFreqBase()
            return ioOutputFreqBase;
        }//OutputFreqBase()

        /// <summary>
        /// Returns false UNTIL the off to on transition has been set.
        /// </summary>
        /// <returns></returns>
        bool IO_interface.LastInState()
        {
            return ioLastInState;
        }

        /// <summary>
        /// Saves the last state of a rising pattern event?
        /// </summary>
        /// <param name="theState"></param>
        /// <returns></returns>
        bool IO_interface.SetLastInState(bool theState)
        {
            ioLastInState = theState;
            return true;
        }

        bool IO_interface.SetOutput(bool isOutput)
        {//SetOutput(..)
            // The argument is not read; the channel takes whichever mode the radios currently
            // show.
            this.IoModeInRadio_CheckedChanged(null,null) ;
            return true;
        }//SetOutput(..)

        bool IO_interface.IsOutput()
        {
            // Asks the engine, so this fails before Setup.
            return (legatoEng.IoMode(ioNdx) == ixtabex_com.sync.LegatoIo.output);
        }

        ixtabex_com.sync.LegatoTick IO_interface.TimeBase()
        {
            return ioPatternTimeBase;
        }

        int IO_interface.TimeBaseNs()
        {
            return ioPatternTimeBaseNs;
        }

        EventType IO_interface.PatternEvent(int theEventNdx)
        {
            // Throws for an index outside the list.
            return ioPatternList[theEventNdx];
        }

        int IO_interface.PatternEventCount()
        {
            return ioPatternList.Count;
        }

        bool IO_interface.PatternEventsClear()
        {
            ioPatternList.Clear();
            // Clearing also returns the pattern to one-shot.
            ioPatternEmptyAction = legato_engine.PatternEmptyBehavour.emptyFill;

            return true;
        }

        /// <summary>
        /// Sets a repeating pattern starting at the given ns, or if it is zero sets a single shot pattern.
        /// </summary>
        /// <param name="theNs"></param>
        /// <returns></returns>
        bool IO_interface.PatternEventsSetRepeat(ulong theNs)
        {//PatternEventsSetRepeat(..)

            // Converts ns to ticks rounded down to a multiple of 5, e.g. 1234 ns at 10 ns is 123.4
            // ticks, which gives 24 and then 120; anything under 50 ns becomes 0 and selects
            // one-shot.
            ulong tickVal =(ulong) Math.Floor((double) theNs / (double) ioPatternTimeBaseNs/5)*5;



            // Pattern needs to be 5 tick repeat;
            if (tickVal > 0)
            {
                //--- delete all ticks overlapping or after the repeat
                int i = 0;
                // Drops every event at or past the loop point, leaving it the last event.
                while (i < ioPatternList.Count)
                {
                    if (ioPatternList[i].tick >= tickVal)
                    {//remove it
                        ioPatternList.RemoveAt(i);
                    }
                    else
                    {
                        i++;
                    }
                }

                //--- append a final event all the way to the end to the initial state 
                if (ioPatternList.Count > 0)
                {
                    // The loop marker repeats the last level, so it adds no transition and only
                    // marks where the pattern wraps.
                    ioPatternList.Add(new EventType(tickVal, ioPatternList[ioPatternList.Count - 1].tickEvent));
                }
                else
                {
                    ioPatternList.Add(new EventType(tickVal, ioOutputInitialState));
                }

                //--- mark setting to repeat
                ioPatternEmptyAction = legato_engine.PatternEmptyBehavour.emptyLoopBack;
            }
            else
            {//empty repeat = single shot
                //--- remove last 'repeat' block
                if (ioPatternList.Count > 0)
                {
                    // One-shot removes the last event, on the assumption that it is the loop
                    // marker added above.
                    ioPatternList.RemoveAt(ioPatternList.Count - 1);
                }

                ioPatternEmptyAction = legato_engine.PatternEmptyBehavour.emptyFill;
            }

            return true;
        }//PatternEventsSetRepeat(..)

        string IO_interface.PatternNsCoarseToggle(ulong theNs)
        {//PatternNsCoarseToggle(..)
            string retVal = "";
            // Flips the level across one 5-tick cell. For example, theNs = 237 at a 10 ns tick
            // gives start 20 and end 25; state ends up as the level in force at start.
            ulong start = (ulong)Math.Floor(((double)theNs / (double)ioPatternTimeBaseNs / (double) 5))*5;
            ulong end = start + 5;
            int preEvent = -1;
            int postEvent = -1;

            //--- Check 2 ns with in each side of the bit to be toggled to enforce move rule
            bool state = ioOutputInitialState;
            bool found = false;
            int i = 0;
            // Stops at the first event at or after start; preEvent is the last event before start.
            while (i < ioPatternList.Count && !found)
            {
                if (ioPatternList[i].tick < start)
                {
                    preEvent = i;
                    state = ioPatternList[i].tickEvent;
                    i++;
                }
                else if (ioPatternList[i].tick == start)
                {//
                    state = ioPatternList[i].tickEvent;
                    found = true;
                }
                else if (ioPatternList[i].tick > start)
                {//passed
                    found = true;

                }
            }

            // The previous transition must be at least 4 ticks before the cell; the message shows
            // that gap in ns.
            if (preEvent >= 0 && ((start - ioPatternList[preEvent].tick) < (ulong)4))
            {//too close
                retVal = "A transition cannot be set nearer than " + (4 * ioPatternTimeBaseNs).ToString("#0") + " ns to another transition.";
            }

            found = false;
            // Continues from the first event at or after start, skipping events inside the cell,
            // to find the first one after end; an event exactly at end needs no gap check.
            while (i < ioPatternList.Count && !found)
            {
                if (ioPatternList[i].tick > end)
                {
                    postEvent = i;
                    found = true;
                }
                else if (ioPatternList[i].tick == end)
                {//
                    found = true;

                }

                i++;
            }
            // The following transition must be at least 4 ticks after the cell.
            if (postEvent >= 0 && ((ioPatternList[postEvent].tick - end) < (ulong)4))
            {//too close
                retVal = "A transition cannot be set nearer than " + (4 * ioPatternTimeBaseNs).ToString("#0") + " ns to another transition.";
            }

            // In a repeating pattern the last event is the loop point, so a cell ending beyond it
            // is refused.
            if (ioPatternEmptyAction == legato_engine.PatternEmptyBehavour.emptyLoopBack
                && ioPatternList.Count > 0
                && end > ioPatternList[ioPatternList.Count - 1].tick)
            {
                retVal = "Cannot set events after the end of a repeating pattern.";
            }

            if (retVal != "")
            {
                return retVal;
            }

            // Example: [(0,high),(20,low)] toggled at 100 ns marks cell 10..15 low and gives
            // [(0,high),(10,low),(15,high),(20,low)].
            PatternTickRangeSetHiLo(ref ioPatternList, start, end, !state);

            return retVal;
        }//PatternNsCoarseToggle(..)

        string IO_interface.PatternNsCoarseHiLo(ulong theNs, bool theState)
        {//PatternNsCoarseOn(..)
            string retVal = "";
            // Same cell and gap rules as the toggle, but the caller chooses the level instead of
            // inverting the current one.
            ulong start = (ulong)Math.Floor(((double)theNs / (ioPatternTimeBaseNs * 5))) * 5;
            ulong end = start + 5;
            int preEvent = -1;
            int postEvent = -1;
            //--- Check 2 ns with in each side of the bit to be toggled to enforce move rule
            bool found = false;
            int i = 0;
            while (i < ioPatternList.Count && !found)
            {
                if (ioPatternList[i].tick < start)
                {
                    preEvent = i;
                    i++;
                }
                else if (ioPatternList[i].tick == start)
                {
                    found = true;
                }
                else if (ioPatternList[i].tick > start)
                {//passed
                    found = true;

                }
            }

            if (preEvent >= 0 && ((start - ioPatternList[preEvent].tick) < (ulong)4))
            {//too close
                retVal = "A transition cannot be set nearer than " + (4 * ioPatternTimeBaseNs).ToString("#0") + " ns to another transition.";
            }

            found = false;
            while (i < ioPatternList.Count && !found)
            {
                if (ioPatternList[i].tick > end)
                {
                    postEvent = i;
                    found = true;
                }
                else if (ioPatternList[i].tick == end)
                {//
                    found = true;

                }

                i++;
            }
            if (postEvent >= 0 && ((ioPatternList[postEvent].tick - end) < (ulong)4))
            {//too close
                retVal = "A transition cannot be set nearer than " + (4 * ioPatternTimeBaseNs).ToString("#0") + " ns to another transition.";
            }

            // Prevent adding an event after the repeat pattern
            if (ioPatternEmptyAction == legato_engine.PatternEmptyBehavour.emptyLoopBack
                && ioPatternList.Count > 0
                && end > ioPatternList[ioPatternList.Count - 1].tick)
            {
                retVal = "Cannot set events after the end of a repeating pattern.";
            }

            if (retVal != "")
            {
                return retVal;
            }
                        
            PatternTickRangeSetHiLo(ref ioPatternList, start, end, theState);
            
            return retVal;
        }//PatternNsCoarseOn(..)
        
        string IO_interface.PatternNsShiftFineOut(ulong theNs, ulong theShiftNs)
        {// PatternNsShiftFineOut(..)
            string retVal = "";

            // Fine edits work in single ticks, not 5-tick cells. Example: 150 ns and a 25 ns shift
            // at 10 ns give start 15 and shift 2.
            ulong start = (ulong) Math.Floor(((double)theNs/ioPatternTimeBaseNs));
            ulong shift = (ulong) Math.Floor(((double)theShiftNs/ioPatternTimeBaseNs));

            //--- All of the pattern must shift   verify with all
            for (int i = 0; i < ioPatternList.Count; i++)
            {
                // Every event at or after start moves later by shift with no gap check, e.g. 10,
                // 20, 30 becomes 10, 22, 32.
                if (ioPatternList[i].tick >= start)
                {
                    ioPatternList[i] = new EventType(ioPatternList[i].tick + shift, ioPatternList[i].tickEvent);
                }
            }


            return retVal;
        }// PatternNsShiftFineOut(..)

        string IO_interface.PatternNsShiftFineIn(ulong theNs, ulong theShiftNs)
        {// PatternNsShiftFineIn(..)
            string retVal = "";

            // Moves events at or after start earlier by shift, dropping pulses pushed before
            // start.
            ulong start = (ulong)Math.Floor(((double)theNs / ioPatternTimeBaseNs));
            ulong shift = (ulong)Math.Floor(((double)theShiftNs / ioPatternTimeBaseNs));

            int preEvent = -1;

            //--- Check 2 ns with in each side of the bit to be toggled to enforce move rule
            for (int i = 0; i < ioPatternList.Count; i++)
            {
                // Tracks the last event before start; every moved event that stays at or after
                // start must land at least 4 ticks after it.
                if (ioPatternList[i].tick < start)
                {
                    preEvent = i;
                }
                else if((ioPatternList[i].tick >= start) && (preEvent >= 0) && (ioPatternList[i].tick - shift >= start) && ((ioPatternList[i].tick-shift) - ioPatternList[preEvent].tick<4))
                {
                    retVal = "A transition cannot be set nearer than " + (4 * ioPatternTimeBaseNs).ToString("#0") + " ns to another transition.";
                }

            }
            
            if(retVal!="")
            {
                return retVal;
            }

            //--- Load this one up
            int ctr = 0;

            while (ctr < ioPatternList.Count)
            {
                if (ioPatternList[ctr].tick >= start)
                {
                    // Signed casts stop an event nearer to zero than the shift from wrapping to a
                    // huge unsigned value.
                    if ((long)ioPatternList[ctr].tick - (long)shift >= (long)start)
                    { //just move it
                        ioPatternList[ctr] = new EventType(ioPatternList[ctr].tick - shift, ioPatternList[ctr].tickEvent);
                        ctr++;
                    }
                    else
                    {
                        //--- delete everything in the left area
                        ioPatternList.RemoveAt(ctr);

                        //--- delete whatever event is overwritten
                        if (ctr < ioPatternList.Count)
                        {
                            // The event that falls before start is removed together with the next
                            // one, so a whole pulse disappears. Example: 10, 20, 24, 40 with start
                            // 15 and shift 6 becomes 10, 34.
                            ioPatternList.RemoveAt(ctr);
                        }


                    }
                }
                else
                {
                    ctr++;
                }
            }


            return retVal;
        }// PatternNsShiftFine(..)

        /// <summary>
        /// Shifts an event in pattern to a new time.  Shift only.  start must be a event.
        /// </summary>
        /// <param name="theStartNs"></param>
        /// <param name="theEndNs"></param>
        /// <returns></returns>
        string IO_interface.PatternNsFineMove(ulong theStartNs, ulong theEndNs)
        {//PatternNsFineMove(..)
            string retVal = "";
            bool currSt;
            // The start time must fall on an existing event tick, and that event's index is what
            // gets moved.
            int startNdx = this.PatternNsIsEvent(theStartNs, out currSt);

            if (startNdx < 0)
            {
                return "No transition could be found for the selected start time.";
            }

            ulong start = ioPatternList[startNdx].tick;
            // The target is in single ticks, e.g. 350 ns at 10 ns is tick 35.
            ulong end = (ulong)Math.Floor(((double)theEndNs / ioPatternTimeBaseNs));

            if (theStartNs == theEndNs)
            {
                return ""; // nothing to move
            }
            else if (theStartNs > theEndNs)
            {//--- Left Move  - end cannot be too close the beginning or an event, or would move the whole bit.
                // Moving the first event to earlier than tick 4 is refused.
                if (startNdx == 0 && end < 4)
                {
                    return "A transition cannot be set nearer than " + (4 * ioPatternTimeBaseNs).ToString("#0") + " ns to the start.";
                }

                int i = 0;
                while (i < ioPatternList.Count)
                {
                    if (ioPatternList[i].tick >= end)
                    {
                        break;
                    }
                    else
                    {
                        // On a left move, every event before the target must lie at least 4 ticks
                        // before it.
                        if (end - ioPatternList[i].tick < 4)
                        {
                            return "A transition cannot be set nearer than " + (4 * ioPatternTimeBaseNs).ToString("#0") + " ns to another transition.";
                        }
                    }
                    i++;
                }
            }
            else
            {//--- right move -  2 ns from end
                int i = ioPatternList.Count - 1;
                while (i >= 0)
                {
                    if (ioPatternList[i].tick <= end)
                    {
                        break;
                    }
                    else
                    {
                        // On a right move, every event after the target must lie at least 4 ticks
                        // after it.
                        if (ioPatternList[i].tick - end < 4)
                        {
                            return "A transition cannot be set nearer than " + (4 * ioPatternTimeBaseNs).ToString("#0") + " ns to another transition.";
                        }
                    }
                    i--;
                }
            }

            //verified range
            //---cleanout in range
            int ctr = 0;
            bool state = ioOutputInitialState;
 
            // Left move: events between the target and the old position are removed, and startNdx
            // is lowered for each one so it still indexes the moving event.
            if (theStartNs > theEndNs)
            {//--- Left Move  - end cannot be too close the beginning or an event, or would move the whole bit.
                while (ctr < startNdx)
                {
                    if (ioPatternList[ctr].tick < end)
                    { //before the start and after the end
                        state = ioPatternList[ctr].tickEvent;
                        ctr++;
                    }
                    else if ((ioPatternList[ctr].tick >= end) && (ioPatternList[ctr].tick < start))
                    {//falls with in
                        ioPatternList.RemoveAt(ctr);
                        startNdx--;
                    }
                    else if (ioPatternList[ctr].tick >= start)
                    {
                        break;
                    }
                }

                // If the level before the target already equals the moved event's level, that
                // event would change nothing, so it is removed.
                if (state == ioPatternList[startNdx].tickEvent)
                {//delete it
                    ioPatternList.RemoveAt(startNdx);
                }
                else
                {//new start        --- should never hit than one event
                    ioPatternList[startNdx] = new EventType(end, ioPatternList[startNdx].tickEvent);
                }
            }
            else
            {//--- right move -  2 ns from end
                // Right move: events passed over are removed, and state ends as the level of the
                // last one removed, or as the moving event's own level if none was passed.
                while (ctr < ioPatternList.Count)
                {//--- find the other event

                    if (ioPatternList[ctr].tick <= start)
                    {//not hit yet
                        state = ioPatternList[ctr].tickEvent;
                        ctr++;
                    }
                    else if ((ioPatternList[ctr].tick > start) && (ioPatternList[ctr].tick <= end))
                    {//before the start and after the end
                        state = ioPatternList[ctr].tickEvent;
                        ioPatternList.RemoveAt(ctr);
                    }
                    else if (ioPatternList[ctr].tick > end)
                    {
                        break;
                    }

                }

                
                // Example: events 10, 20, 30, 50 with 20 moved to 25 pass nothing, so the event
                // moves to 25. Moved to 35 instead, it passes 30 of the opposite level, and both
                // events are dropped.
                if (state != ioPatternList[startNdx].tickEvent)
                {//other state passed - remove old
                    ioPatternList.RemoveAt(startNdx);
                }
                else
                {//same state as current - put back current
                    ioPatternList[startNdx] = new EventType(end, ioPatternList[startNdx].tickEvent);
                }
                
            }

            return retVal;
        }//PatternNsFineMove(..)

        /// <summary>
        /// Makes the level theLogicLevel from theStartTick up to theEndTick and the opposite level
        /// from theEndTick on, editing the sorted list in place. The first loop places or reuses
        /// the event at the start; the second clears events inside the range and places the return
        /// event.
        /// </summary>
        private bool PatternTickRangeSetHiLo(ref List<EventType> theList, ulong theStartTick, ulong theEndTick, bool theLogicLevel)
        {//PatternTickRangeSetHiLo(..)

            int ctr = 0;
            bool done = false;


            //--- Find start time
            while (ctr < theList.Count && !done)
            {
                if (theList[ctr].tick < theStartTick)
                {//skip
                    ctr++;
                }
                else if (theList[ctr].tick == theStartTick)
                {////already event
                    //--- remove unneeded event
                    if (theList[ctr].tickEvent == !theLogicLevel)
                    {
                        // An event at the start with the opposite level is removed; if levels
                        // alternate, the preceding level is already the requested one.
                        theList.RemoveAt(ctr);
                    }
                    else
                    {
                        ctr++;
                    }
                    done = true;
                }
                else if (theList[ctr].tick > theStartTick)
                {//new event
                    // No event at the start, so one is inserted before the first later event.
                    theList.Insert(ctr, new EventType(theStartTick, theLogicLevel));
                    ctr++; //advance past to delete any ext statemened
                    done = true;
                }

            }
            //append new event after the end
            if (!done)
            {//--- add at end
                // Every event lies before the start, so the start event is appended.
                theList.Add(new EventType(theStartTick, theLogicLevel));
                ctr++;
            }


            //reset for remove range
            done = false;

            //--- Find End time cleanout between
            while (ctr < theList.Count && !done)
            {//find where the old statemeent start
                // Events inside the range would interrupt the new level, so they are deleted.
                if (theList[ctr].tick < theEndTick)
                {//remove
                    theList.RemoveAt(ctr);
                }
                else if (theList[ctr].tick == theEndTick)
                {//
                    // An event at the end that sets theLogicLevel would only continue that level,
                    // so it is removed; one with the opposite level already ends the range.
                    if (theList[ctr].tickEvent == theLogicLevel)
                    {
                        theList.RemoveAt(ctr);
                    }
                    else
                    {//skip
                        ctr++;
                    }
                    done = true;

                }
                else if (theList[ctr].tick > theStartTick)
                {//new event
                    // The first event past the end gets the restoring event inserted before it.
                    theList.Insert(ctr, new EventType(theEndTick, !theLogicLevel));
                    ctr++; //advance past to delete any ext statemened
                    done = true;
                }
            }
            //append new event after the end
            if (!done)
            {//--- add at end
                // Nothing follows the range, so the restoring event is appended, which turns an
                // edit past the last event into a pulse.
                theList.Add(new EventType(theEndTick, !theLogicLevel));
                ctr++;
            }

            return true;
        }//ioPatternSetHiLo(..)

        bool IO_interface.PatternNsIsEvent(ulong theNs, out bool isLowHigh)
        {//PatternNsIsEvent(..)

            if (PatternNsIsEvent(theNs, out isLowHigh) < 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }//ioNsIsEvent(..)

        private int PatternNsIsEvent(ulong theTick, out bool isLowHigh)
        {
            // Converts ns to a tick rounded down, e.g. 237 ns is tick 23; that exact tick must
            // hold an event.
            ulong adjNs = (ulong)Math.Floor(((double)theTick/ioPatternTimeBaseNs));

            isLowHigh = ioOutputInitialState;
            for (int i = 0; i < ioPatternList.Count; i++)
            {
                // The scan relies on tick order: it stops at the first later event, and on a miss
                // it reports -1 with the initial state.
                if (ioPatternList[i].tick == adjNs)
                {//found event
                    isLowHigh = ioPatternList[i].tickEvent;
                    return i;
                }
                else if (ioPatternList[i].tick > adjNs)
                {
                    return -1;
                }
            }

            return -1;
        }

        bool IO_interface.PatternEventAdd(ulong theTick, bool theState)
        {//PatternEventAdd(..)
            // Forwards to the private overload used by SetOutputFreq.
            return this.PatternEventAdd(theTick, theState);
        }//PatternEventAdd(..)

        /// <summary>
        /// Assumed to be temporal ordered on insert.
        /// </summary>
        /// <param name="theTick"></param>
        /// <param name="theState"></param>
        /// <returns></returns>
        private bool PatternEventAdd(ulong theTick, bool theState)
        {
            // Appends with no sorting or gap check, so callers must add events in rising tick
            // order.
            ioPatternList.Add(new EventType(theTick, theState));
            return true;
        }

        bool IO_interface.PatternEmptyModeSet(legato_engine.PatternEmptyBehavour theBehaviour)
        {//PatternLoopBackSet()
            return this.PatternEmptyModeSet(theBehaviour);
        }//PatternLoopBackSet()

        private bool PatternEmptyModeSet(legato_engine.PatternEmptyBehavour theBehaviour)
        {
            ioPatternEmptyAction = theBehaviour;
            return true;
        }

        legato_engine.PatternEmptyBehavour IO_interface.PatternEmptyMode()
        {
            return this.ioPatternEmptyAction;
        }

        #endregion IO_interface

        #region XMLio
        /// <summary>
        /// Adds a sockets's IO setup to the xml file.
        /// </summary>
        /// <param name="xDoc">xml doc</param>
        /// <param name="xRootElement">element for the sockets</param>
        /// <returns></returns>
        public bool SaveToXML(XmlDocument xDoc, XmlElement xRootElement)
        {//SaveToXML()
            XmlElement xElement1;

            // Writes one child element per setting under the given root, plus a Pattern element
            // holding the count and numbered events; LoadFromXML reads the same names back.
            xElement1 = (XmlElement)xRootElement.AppendChild(xDoc.CreateElement("UserName"));
            xElement1.InnerText = ioName;


            xElement1 = (XmlElement)xRootElement.AppendChild(xDoc.CreateElement("InputOutput"));
            xElement1.InnerText = ioMode.ToString();

            xElement1 = (XmlElement)xRootElement.AppendChild(xDoc.CreateElement("InitialState"));
            xElement1.InnerText = ioOutputInitialState.ToString();

            xElement1 = (XmlElement)xRootElement.AppendChild(xDoc.CreateElement("OutputMode"));
            xElement1.InnerText = this.ioOutputType.ToString();

            xElement1 = (XmlElement)xRootElement.AppendChild(xDoc.CreateElement("OutputFreqHz"));
            xElement1.InnerText = ioOutputFreq.ToString();

            xElement1 = (XmlElement)xRootElement.AppendChild(xDoc.CreateElement("OutputFreqBase"));
            xElement1.InnerText = ioOutputFreqBase.ToString();

            xElement1 = (XmlElement)xRootElement.AppendChild(xDoc.CreateElement("OutputPatternBase"));
            xElement1.InnerText = ioPatternTimeBase.ToString();

            xElement1 = (XmlElement)xRootElement.AppendChild(xDoc.CreateElement("OutputCableDelay"));
            xElement1.InnerText = ioCableDelaySec.ToString();
            
            
            //--- save all pattern
            XmlElement xElement2 = ((XmlElement)xRootElement.AppendChild(xDoc.CreateElement("Pattern")));

            // The count is stored so the loader knows how many numbered events to look for.
            xElement1 = ((XmlElement)xElement2.AppendChild(xDoc.CreateElement("PatternCount")));
            xElement1.InnerText = this.ioPatternList.Count.ToString();

            for (int i = 0; i < ioPatternList.Count; i++)
            {
                XmlElement xElement3 = ((XmlElement)xElement2.AppendChild(xDoc.CreateElement("Event")));

                // Each event carries its index, and the loader finds events by that index, not by
                // their position in the document.
                xElement1 = ((XmlElement)xElement3.AppendChild(xDoc.CreateElement("EventNum")));
                xElement1.InnerText = i.ToString();

                xElement1 = ((XmlElement)xElement3.AppendChild(xDoc.CreateElement("State")));
                xElement1.InnerText = this.ioPatternList[i].tickEvent.ToString();

                xElement1 = ((XmlElement)xElement3.AppendChild(xDoc.CreateElement("Tick")));
                xElement1.InnerText = this.ioPatternList[i].tick.ToString();
            }

            xElement1 = (XmlElement)xRootElement.AppendChild(xDoc.CreateElement("PatternEmptyAction"));
            xElement1.InnerText = ioPatternEmptyAction.ToString();


            xElement1 = (XmlElement)xRootElement.AppendChild(xDoc.CreateElement("InputLevel"));
            xElement1.InnerText = ioTrigLev.ToString();

            xElement1 = (XmlElement)xRootElement.AppendChild(xDoc.CreateElement("InputVoltage"));
            xElement1.InnerText = IoLevCustomUpDn.Value.ToString();
            

            return true;
        }//SaveToXML()

        /// <summary>
        /// Called to load from XML on for this IO only
        /// </summary>
        /// <param name="xDoc"></param>
        /// <param name="xRootElement"></param>
        /// <returns></returns>
        public bool LoadFromXML(XmlDocument xDoc, XmlElement xRootElement)
        {//LoadFromXML(..)
            // Each element is optional, and a missing one keeps its current value; enum and number
            // parsing throw on text that does not match. A null root returns false and changes
            // nothing.
            if (xRootElement != null)
            {

                XmlNode xElement1;
                XmlNode xNode;

                xElement1 = xRootElement.SelectSingleNode("UserName");
                if (xElement1 != null)
                {//settings
                    this.ioName = xElement1.InnerText;
                }

                xElement1 = xRootElement.SelectSingleNode("InputOutput");
                if (xElement1 != null)
                {//settings
                    // Mode is parsed by enum name, so Disabled can be loaded here even though no
                    // radio sets it.
                    this.ioMode = (IoMode)Enum.Parse(typeof(IoMode), xElement1.InnerText);
                }

                xElement1 = xRootElement.SelectSingleNode("InitialState");
                if (xElement1 != null)
                {//settings
                    this.ioOutputInitialState = Convert.ToBoolean(xElement1.InnerText);
                }

                xElement1 = xRootElement.SelectSingleNode("OutputMode");
                if (xElement1 != null)
                {//settings
                    this.ioOutputType = (OutputModeType)Enum.Parse(typeof(OutputModeType), xElement1.InnerText);
                }

                xElement1 = xRootElement.SelectSingleNode("OutputFreqHz");
                if (xElement1 != null)
                {//settings
                    // Frequency text is parsed as a 32-bit unsigned whole number of Hz.
                    this.ioOutputFreq = Convert.ToUInt32(xElement1.InnerText);
                }

                xElement1 = xRootElement.SelectSingleNode("OutputFreqBase");
                if (xElement1 != null)
                {//settings
                    this.ioOutputFreqBase = (Com.Ixtabex.DataDef.FreqBase)Enum.Parse(typeof(Com.Ixtabex.DataDef.FreqBase), xElement1.InnerText);
                }

                xElement1 = xRootElement.SelectSingleNode("OutputPatternBase");
                if (xElement1 != null)
                {//settings
                    this.ioPatternTimeBase = (ixtabex_com.sync.LegatoTick)Enum.Parse(typeof(ixtabex_com.sync.LegatoTick), xElement1.InnerText);
                }

                xElement1 = xRootElement.SelectSingleNode("OutputCableDelay");
                if (xElement1 != null)
                {//settings
                    // Cable delay in seconds, as SaveToXML wrote it.
                    this.ioCableDelaySec = Convert.ToDouble(xElement1.InnerText);
                }


                //--- save all pattern
                XmlNode xElement2 = xRootElement.SelectSingleNode("Pattern");
                if (xElement2 != null)
                {
                    xElement1 = xElement2.SelectSingleNode("PatternCount");
                    if (xElement1 != null)
                    {//settings
                        int count = Convert.ToInt32(xElement1.InnerText);

                        this.ioPatternList.Clear();

                        for (int i = 0; i < count; i++)
                        {
                            // XPath selects the Event whose EventNum equals i; missing numbers are
                            // skipped, so fewer events than the count may load.
                            xNode = xElement2.SelectSingleNode("Event" + "[EventNum='" + i.ToString() + "']");
                            if (xNode != null)
                            {
                                EventType newEvent = new EventType();
                                xElement1 = xNode.SelectSingleNode("State");
                                if (xElement1 != null)
                                {//settings
                                    newEvent.tickEvent = Convert.ToBoolean(xElement1.InnerText);
                                }
                                xElement1 = xNode.SelectSingleNode("Tick");
                                if (xElement1 != null)
                                {//settings
                                    newEvent.tick = Convert.ToUInt64(xElement1.InnerText);
                                }
                                // A missing State or Tick leaves that member at its default value.
                                ioPatternList.Add(newEvent);
                            }

                        }
                    }
                }

                xElement1 = xRootElement.SelectSingleNode("PatternEmptyAction");
                if (xElement1 != null)
                {//settings
                    this.ioPatternEmptyAction = (legato_engine.PatternEmptyBehavour)Enum.Parse(typeof(legato_engine.PatternEmptyBehavour), xElement1.InnerText);
                }

                xElement1 = xRootElement.SelectSingleNode("InputLevel");
                if (xElement1 != null)
                {//settings
                    this.ioTrigLev = (legato_engine.IoTrigLev)Enum.Parse(typeof(legato_engine.IoTrigLev), xElement1.InnerText);
                }

                xElement1 = xRootElement.SelectSingleNode("InputVoltage");
                if (xElement1 != null)
                {//settings
                    // Setting the value fires ValueChanged, which runs the mode handler.
                    this.IoLevCustomUpDn.Value = (decimal)Convert.ToDouble(xElement1.InnerText);
                }

                // DisplayFromConfig sends the loaded mode and level to the engine, then
                // UpdateConfig shows the loaded cable delay.
                this.DisplayFromConfig();
                this.UpdateConfig();

                return true;
            }
            else
            {
                return false;
            }
        }//LoadFromXML(..)
        #endregion XMLio

        private void userNameText_TextChanged(object sender, EventArgs e)
        {
            // An emptied box keeps the previous name, so the channel always has a non-empty name.
            if (userNameText.Text != "")
            {
                ioName = userNameText.Text;
            }
        }

        
        #region InitalizeComponent
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer's component container only on explicit disposal, before the
            // base class releases the control.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-built layout. Both mode radios and the custom-voltage box's ValueChanged go to
        /// IoModeInRadio_CheckedChanged, the three level radios go to
        /// IoLevCmosRadio_CheckedChanged, checkBox1 starts hidden, and the probe list's placeholder
        /// items are replaced in Setup.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.cableDelayBut = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.cableProbeList = new System.Windows.Forms.ComboBox();
            this.cableDelayEdit = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.inOptionsPanel = new System.Windows.Forms.Panel();
            this.IoLevCustomUpDn = new System.Windows.Forms.NumericUpDown();
            this.IoLevCmosLabel = new System.Windows.Forms.Label();
            this.IoLevCustomRadio = new System.Windows.Forms.RadioButton();
            this.IoLevTtlRadio = new System.Windows.Forms.RadioButton();
            this.IoLevCmosRadio = new System.Windows.Forms.RadioButton();
            this.IoLevCustomLabel2 = new System.Windows.Forms.Label();
            this.IoLevTtlLabel = new System.Windows.Forms.Label();
            this.outCableImage = new System.Windows.Forms.PictureBox();
            this.userNameText = new System.Windows.Forms.TextBox();
            this.IoDescListBox = new System.Windows.Forms.ListBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.IoModeInRadio = new System.Windows.Forms.RadioButton();
            this.IoModeOutRadio = new System.Windows.Forms.RadioButton();
            this.groupBox1.SuspendLayout();
            this.inOptionsPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.IoLevCustomUpDn)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.outCableImage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.checkBox1);
            this.groupBox1.Controls.Add(this.cableDelayBut);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.cableProbeList);
            this.groupBox1.Controls.Add(this.cableDelayEdit);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.inOptionsPanel);
            this.groupBox1.Controls.Add(this.outCableImage);
            this.groupBox1.Controls.Add(this.userNameText);
            this.groupBox1.Controls.Add(this.IoDescListBox);
            this.groupBox1.Controls.Add(this.pictureBox1);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.IoModeInRadio);
            this.groupBox1.Controls.Add(this.IoModeOutRadio);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(800, 257);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "I/O setup";
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.Location = new System.Drawing.Point(265, 44);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(80, 17);
            this.checkBox1.TabIndex = 40;
            this.checkBox1.Text = "checkBox1";
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.Visible = false;
            // 
            // cableDelayBut
            // 
            this.cableDelayBut.Location = new System.Drawing.Point(400, 11);
            this.cableDelayBut.Name = "cableDelayBut";
            this.cableDelayBut.Size = new System.Drawing.Size(31, 20);
            this.cableDelayBut.TabIndex = 39;
            this.cableDelayBut.Text = "Set";
            this.cableDelayBut.UseVisualStyleBackColor = true;
            this.cableDelayBut.Click += new System.EventHandler(this.cableDelayBut_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(264, 36);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(35, 13);
            this.label3.TabIndex = 38;
            this.label3.Text = "Probe";
            // 
            // cableProbeList
            // 
            this.cableProbeList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cableProbeList.FormattingEnabled = true;
            this.cableProbeList.Items.AddRange(new object[] {
            "none",
            "AN-1200",
            "AI-1210",
            "PN-1100",
            "PI-1110"});
            this.cableProbeList.Location = new System.Drawing.Point(316, 33);
            this.cableProbeList.Name = "cableProbeList";
            this.cableProbeList.Size = new System.Drawing.Size(115, 21);
            this.cableProbeList.TabIndex = 37;
            this.cableProbeList.SelectedIndexChanged += new System.EventHandler(this.cableProbeList_SelectedIndexChanged);
            // 
            // cableDelayEdit
            // 
            this.cableDelayEdit.AcceptsReturn = true;
            this.cableDelayEdit.BackColor = System.Drawing.SystemColors.Window;
            this.cableDelayEdit.Location = new System.Drawing.Point(352, 11);
            this.cableDelayEdit.Name = "cableDelayEdit";
            this.cableDelayEdit.Size = new System.Drawing.Size(43, 20);
            this.cableDelayEdit.TabIndex = 36;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(264, 14);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(84, 13);
            this.label2.TabIndex = 35;
            this.label2.Text = "Cable Delay (ns)";
            // 
            // inOptionsPanel
            // 
            this.inOptionsPanel.Controls.Add(this.IoLevCustomUpDn);
            this.inOptionsPanel.Controls.Add(this.IoLevCmosLabel);
            this.inOptionsPanel.Controls.Add(this.IoLevCustomRadio);
            this.inOptionsPanel.Controls.Add(this.IoLevTtlRadio);
            this.inOptionsPanel.Controls.Add(this.IoLevCmosRadio);
            this.inOptionsPanel.Controls.Add(this.IoLevCustomLabel2);
            this.inOptionsPanel.Controls.Add(this.IoLevTtlLabel);
            this.inOptionsPanel.Location = new System.Drawing.Point(437, 7);
            this.inOptionsPanel.Name = "inOptionsPanel";
            this.inOptionsPanel.Size = new System.Drawing.Size(107, 54);
            this.inOptionsPanel.TabIndex = 25;
            this.inOptionsPanel.Visible = false;
            // 
            // IoLevCustomUpDn
            // 
            this.IoLevCustomUpDn.DecimalPlaces = 1;
            this.IoLevCustomUpDn.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.IoLevCustomUpDn.Location = new System.Drawing.Point(24, 33);
            this.IoLevCustomUpDn.Margin = new System.Windows.Forms.Padding(0);
            this.IoLevCustomUpDn.Maximum = new decimal(new int[] {
            4,
            0,
            0,
            0});
            this.IoLevCustomUpDn.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.IoLevCustomUpDn.Name = "IoLevCustomUpDn";
            this.IoLevCustomUpDn.Size = new System.Drawing.Size(48, 20);
            this.IoLevCustomUpDn.TabIndex = 26;
            this.IoLevCustomUpDn.Value = new decimal(new int[] {
            25,
            0,
            0,
            65536});
            this.IoLevCustomUpDn.ValueChanged += new System.EventHandler(this.IoModeInRadio_CheckedChanged);
            // 
            // IoLevCmosLabel
            // 
            this.IoLevCmosLabel.AutoSize = true;
            this.IoLevCmosLabel.Location = new System.Drawing.Point(21, 4);
            this.IoLevCmosLabel.Name = "IoLevCmosLabel";
            this.IoLevCmosLabel.Size = new System.Drawing.Size(38, 13);
            this.IoLevCmosLabel.TabIndex = 32;
            this.IoLevCmosLabel.Text = "CMOS";
            // 
            // IoLevCustomRadio
            // 
            this.IoLevCustomRadio.AutoSize = true;
            this.IoLevCustomRadio.Location = new System.Drawing.Point(4, 36);
            this.IoLevCustomRadio.Margin = new System.Windows.Forms.Padding(0);
            this.IoLevCustomRadio.Name = "IoLevCustomRadio";
            this.IoLevCustomRadio.Size = new System.Drawing.Size(14, 13);
            this.IoLevCustomRadio.TabIndex = 30;
            this.IoLevCustomRadio.TabStop = true;
            this.IoLevCustomRadio.UseVisualStyleBackColor = true;
            this.IoLevCustomRadio.CheckedChanged += new System.EventHandler(this.IoLevCmosRadio_CheckedChanged);
            // 
            // IoLevTtlRadio
            // 
            this.IoLevTtlRadio.AutoSize = true;
            this.IoLevTtlRadio.Location = new System.Drawing.Point(4, 20);
            this.IoLevTtlRadio.Margin = new System.Windows.Forms.Padding(0);
            this.IoLevTtlRadio.Name = "IoLevTtlRadio";
            this.IoLevTtlRadio.Size = new System.Drawing.Size(14, 13);
            this.IoLevTtlRadio.TabIndex = 29;
            this.IoLevTtlRadio.TabStop = true;
            this.IoLevTtlRadio.UseVisualStyleBackColor = true;
            this.IoLevTtlRadio.CheckedChanged += new System.EventHandler(this.IoLevCmosRadio_CheckedChanged);
            // 
            // IoLevCmosRadio
            // 
            this.IoLevCmosRadio.AutoSize = true;
            this.IoLevCmosRadio.Location = new System.Drawing.Point(4, 4);
            this.IoLevCmosRadio.Name = "IoLevCmosRadio";
            this.IoLevCmosRadio.Size = new System.Drawing.Size(14, 13);
            this.IoLevCmosRadio.TabIndex = 28;
            this.IoLevCmosRadio.TabStop = true;
            this.IoLevCmosRadio.UseVisualStyleBackColor = true;
            this.IoLevCmosRadio.CheckedChanged += new System.EventHandler(this.IoLevCmosRadio_CheckedChanged);
            // 
            // IoLevCustomLabel2
            // 
            this.IoLevCustomLabel2.AllowDrop = true;
            this.IoLevCustomLabel2.AutoSize = true;
            this.IoLevCustomLabel2.Location = new System.Drawing.Point(75, 36);
            this.IoLevCustomLabel2.Name = "IoLevCustomLabel2";
            this.IoLevCustomLabel2.Size = new System.Drawing.Size(30, 13);
            this.IoLevCustomLabel2.TabIndex = 27;
            this.IoLevCustomLabel2.Text = "Volts";
            // 
            // IoLevTtlLabel
            // 
            this.IoLevTtlLabel.AutoSize = true;
            this.IoLevTtlLabel.Location = new System.Drawing.Point(21, 20);
            this.IoLevTtlLabel.Name = "IoLevTtlLabel";
            this.IoLevTtlLabel.Size = new System.Drawing.Size(27, 13);
            this.IoLevTtlLabel.TabIndex = 31;
            this.IoLevTtlLabel.Text = "TTL";
            // 
            // outCableImage
            // 
            this.outCableImage.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.outCableImage.InitialImage = null;
            this.outCableImage.Location = new System.Drawing.Point(381, 64);
            this.outCableImage.Name = "outCableImage";
            this.outCableImage.Size = new System.Drawing.Size(74, 54);
            this.outCableImage.TabIndex = 22;
            this.outCableImage.TabStop = false;
            this.outCableImage.Visible = false;
            // 
            // userNameText
            // 
            this.userNameText.Location = new System.Drawing.Point(6, 14);
            this.userNameText.Name = "userNameText";
            this.userNameText.Size = new System.Drawing.Size(147, 20);
            this.userNameText.TabIndex = 32;
            this.userNameText.Text = "User Name";
            this.userNameText.TextChanged += new System.EventHandler(this.userNameText_TextChanged);
            // 
            // IoDescListBox
            // 
            this.IoDescListBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.IoDescListBox.FormattingEnabled = true;
            this.IoDescListBox.IntegralHeight = false;
            this.IoDescListBox.Location = new System.Drawing.Point(543, 7);
            this.IoDescListBox.Name = "IoDescListBox";
            this.IoDescListBox.SelectionMode = System.Windows.Forms.SelectionMode.None;
            this.IoDescListBox.Size = new System.Drawing.Size(251, 246);
            this.IoDescListBox.TabIndex = 26;
            // 
            // pictureBox1
            // 
            this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pictureBox1.InitialImage = null;
            this.pictureBox1.Location = new System.Drawing.Point(159, 7);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(100, 54);
            this.pictureBox1.TabIndex = 21;
            this.pictureBox1.TabStop = false;
            // 
            // label1
            // 
            this.label1.AllowDrop = true;
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(6, 41);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(38, 13);
            this.label1.TabIndex = 20;
            this.label1.Text = "Mode";
            // 
            // IoModeInRadio
            // 
            this.IoModeInRadio.AutoSize = true;
            this.IoModeInRadio.Location = new System.Drawing.Point(104, 38);
            this.IoModeInRadio.Name = "IoModeInRadio";
            this.IoModeInRadio.Size = new System.Drawing.Size(49, 17);
            this.IoModeInRadio.TabIndex = 19;
            this.IoModeInRadio.TabStop = true;
            this.IoModeInRadio.Text = "Input";
            this.IoModeInRadio.UseVisualStyleBackColor = true;
            this.IoModeInRadio.CheckedChanged += new System.EventHandler(this.IoModeInRadio_CheckedChanged);
            // 
            // IoModeOutRadio
            // 
            this.IoModeOutRadio.AutoSize = true;
            this.IoModeOutRadio.Location = new System.Drawing.Point(46, 38);
            this.IoModeOutRadio.Name = "IoModeOutRadio";
            this.IoModeOutRadio.Size = new System.Drawing.Size(57, 17);
            this.IoModeOutRadio.TabIndex = 18;
            this.IoModeOutRadio.TabStop = true;
            this.IoModeOutRadio.Text = "Output";
            this.IoModeOutRadio.UseVisualStyleBackColor = true;
            this.IoModeOutRadio.CheckedChanged += new System.EventHandler(this.IoModeInRadio_CheckedChanged);
            // 
            // legato_io_setup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Name = "legato_io_setup";
            this.Size = new System.Drawing.Size(800, 257);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.inOptionsPanel.ResumeLayout(false);
            this.inOptionsPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.IoLevCustomUpDn)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.outCableImage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion InitalizeComponent



    }//legato_io_setup
}//Modules.Legato
