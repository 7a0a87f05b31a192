/*
 * Wraps a five-channel sync device reached through legatoI: it sets channels up as inputs or
 * outputs, encodes output patterns into 16-bit run-length words, starts and stops acquisition, and
 * decodes the raw input stream into per-channel transition lists. Start or StartOn_10NsTick must
 * run before GetData, because they allocate the per-channel decoder arrays and reset the channel
 * marker and data-start flag that GetData carries from one call to the next. GetData reads chunks
 * into dataInBuff until a short read, walks marker, literal-sample and run-length words, and fills
 * an AcqDataClass that holds one InputDataClass per channel. TimerTick polls power, focus-button
 * and sync status into the fields behind the properties, and debug text reaches the optional
 * ListBox through Invoke.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using ixtabex_com.sync;
using ixtabex_com.sync.@private;
using static Modules.Legato.module_legato;
using Convert = System.Convert;
using Arith = System.Int64;
using static Com.Ixtabex.MessageForm;

namespace Modules.Legato
{
    /// <summary>
    /// One engine serves one device; its state is not locked, so the polling, configuration and
    /// GetData calls are expected on one thread at a time, with only the ListBox updates marshalled
    /// to the UI thread.
    /// </summary>
    public class legato_engine
    {
        public const int nano = 1000000000;
        public const int OutputTicksMinNum = 4;  // no output is possible with less ticks
        public const int OutputTicksRecomNum = 5;  // no noticable effects in IO delays

        private const int PIPE_DATA_IN = 2;
        private const double TxRxDelayNano_Count = 2.5;   // This includes all propagation delays inside Legato; allows for negative delays (must be > +- 1)
        private const int Clk_240 = 240000000;
        /// <summary>
        /// Bounds every per-channel array and loop here; the constructor and Ping index ChannelList
        /// 0 to 4 directly, so the device must expose at least five channels.
        /// </summary>
        private const int numIoChannels = 5;

        /// <summary>
        /// Lets GetData hand text to the ListBox through Control.Invoke, so the Items collection is
        /// only touched on the thread that owns the control.
        /// </summary>
        private delegate void AddListItem(string myString);
        /// <summary>
        /// Caps debug lines per run; the counter is reset by both start methods, so at most 1000
        /// lines are added between starts.
        /// </summary>
        private const int AddListItemMax = 1000;
        
        /// <summary>
        /// Second view of the same device object, used only for the demo-mode IoMeasurement
        /// setting.
        /// </summary>
        private ILegatoIo LegatoPrivate = null;
        private ixtabex_com.sync.ILegato legatoI;        
        private System.Windows.Forms.ListBox debugListBox;
        private AddListItem debugListDelegate;
        private MessageDelegate messDelegate;
        private bool running;		// current status

        private bool hardwareSyncLock;      // true if external hardware sync is in sync with module
        private bool powerOn;               // true if legato power on
        private bool focusButPressed;       // true if front focus button is pushed
        private LegatoChannelConnectionType connectorType;    // type of IO connector

        /// <summary>
        /// 30 KiB per read, which is 15360 words of two bytes; a read that fills it exactly makes
        /// GetData read again.
        /// </summary>
        private byte[] dataInBuff = new byte[30 * 1024];
        private string serialString = "";
        private int AddListItemCount;

        /// <summary>
        /// Per-channel decoder state that outlives a single GetData call: whether the level is
        /// known yet, the last sampled level, and the running tick count. Transitions are detected
        /// against these, so a level seen at the end of one buffer is compared with the first
        /// sample of the next.
        /// </summary>
        private bool []currentInStateKnown;
        private bool []currentInState;
        private UInt64[]currentInTick;
        /// <summary>
        /// Largest transition count seen per channel, used as the starting capacity of the next
        /// AcqDataClass lists; it starts at 1024 on each start and only grows.
        /// </summary>
        private int[] maxDataSize;

        /// <summary>
        /// Takes the connector type from channel 0 and checks the other four against it; a mismatch
        /// is only reported through messDelegate, and channel 0's type is kept. The cast to the
        /// private interface throws InvalidCastException if the object does not implement it, so
        /// construction fails rather than leaving LegatoPrivate null.
        /// </summary>
        public legato_engine(ixtabex_com.sync.ILegato theLegatoI, string theSerialString, MessageDelegate newMessDelegate, ListBox theDeboxList)
        {
            legatoI = theLegatoI;
            serialString = theSerialString;
            messDelegate = newMessDelegate;

            debugListBox = theDeboxList;
            // Without a ListBox no delegate exists; every later debug write checks debugListBox
            // first, so debugListDelegate is never invoked while null.
            if (debugListBox != null)
            {
                debugListDelegate = new AddListItem(AddListItemMethod);
            }
            else
            {
                debugListDelegate = null;
            }

            connectorType = legatoI.ChannelList[0].Info.ConnectionType;
            bool sameConnType = true;
            for (byte loop = 0; loop < numIoChannels; loop++)
            {
                if (legatoI.ChannelList[loop].Info.ConnectionType != connectorType)
                    sameConnType = false;
            }
            if (!sameConnType && messDelegate != null)
            {
                messDelegate(this, "invalid connector types");
            }

            LegatoPrivate = ((ixtabex_com.sync.@private.ILegato)(object)theLegatoI).Io;
        }

        /// <summary>
        /// Stops the device only if a run is active; calling it twice or before any start does
        /// nothing.
        /// </summary>
        public void Close()
        {
            if (running)
                Stop();
        }


        public int NumIoChannels
        {
            get { return numIoChannels; }
        }

        public bool Running
        {
            get { return running;}
        }

        public bool SyncStatus
        {
            get { return hardwareSyncLock; }
        }

        public bool PowerOn
        {
            get { return powerOn; }
        }

        public bool FocusButPressed
        {
            get { return focusButPressed; }
        }

        public LegatoChannelConnectionType ConnectorType
        {
            get { return connectorType; }
        }

        /// <summary>
        /// Runs on the ListBox's UI thread via Invoke from GetData.
        /// </summary>
        private void AddListItemMethod(string myString)
        {
            if (debugListBox != null)
            {
                debugListBox.Items.Add(myString);
            }
        }

        /// <summary>
        /// Meant to be called periodically; any exception from the device is swallowed, so the
        /// three properties simply keep their last polled values until a later poll succeeds.
        /// </summary>
        public void TimerTick()
        {
            try
            {
                powerOn = legatoI.IsPowerOn;
                focusButPressed = legatoI.IsFrontButtonPressed;
                hardwareSyncLock = legatoI.InSync;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Same reset as Start, but the device begins at the given tick instead of immediately.
        /// Every per-channel tick counter restarts at 0, the channel marker at -1 and the
        /// data-start flag at false, so GetData ignores all words until a fresh start marker
        /// arrives.
        /// </summary>
        public Boolean StartOn_10NsTick(UInt64 the10NsTick)
        {
            currentInStateKnown = new Boolean[numIoChannels];
            currentInState = new Boolean[numIoChannels];
            currentInTick = new UInt64[numIoChannels];
            maxDataSize = new Int32[numIoChannels];
            currentChannelMarker = -1;
            dataStartReceived = false;
            for (int loop = 0; loop < numIoChannels; loop++)
            {
                currentInStateKnown[loop] = false;
                currentInState[loop] = false;
                currentInTick[loop] = 0;
                maxDataSize[loop] = 1024;
            }

            // The decoder state above is reset before the device is armed, so no data can be
            // decoded against the previous run's counters.
            legatoI.PostponedStart(the10NsTick);


            this.AddListItemCount = 0;
            if (debugListBox != null)
            {
                debugListBox.Items.Clear();
            }
            running = true;

            return true;
        }

        /// <summary>
        /// Immediate start; it resets the same decoder state as StartOn_10NsTick and then starts
        /// the device at once.
        /// </summary>
        public Boolean Start()
        {
            currentInStateKnown = new Boolean[numIoChannels];
            currentInState = new Boolean[numIoChannels];
            currentInTick = new UInt64[numIoChannels];
            maxDataSize = new Int32[numIoChannels];
            currentChannelMarker = -1;
            dataStartReceived = false;
            for (int loop = 0; loop < numIoChannels; loop++)
            {
                currentInStateKnown[loop] = false;
                currentInState[loop] = false;
                currentInTick[loop] = 0;

                maxDataSize[loop] = 1024;
            }


            legatoI.Start();


            this.AddListItemCount = 0;
            if (debugListBox != null)
            {
                debugListBox.Items.Clear();
            }
            running = true;


            return true;
        }

        /// <summary>
        /// Device errors on stop are ignored, and running is cleared in every case, so GetData
        /// returns null from then on.
        /// </summary>
        public Boolean Stop()
        {
            try
            {
                legatoI.Stop();
            }
            catch { }

            running = false;
            return true;
        }

        /// <summary>
        /// Saves each channel's LED colour, blinks all five off and red, then restores them. The
        /// five 500 ms sleeps block the calling thread for about 2.5 seconds.
        /// </summary>
        public void Ping()
        {
            LegatoLedColor[] currLed = new LegatoLedColor[numIoChannels];
            for (byte loop = 0; loop < numIoChannels; loop++)
            {
                currLed[loop] = legatoI.ChannelList[loop].Led;
            }

            // Flash LED's a few  times
            for (byte loop = 0; loop < numIoChannels; loop++)
            {
                legatoI.ChannelList[loop].Led = LegatoLedColor.Off;
            }
            Thread.Sleep(500);
            for (byte loop = 0; loop < numIoChannels; loop++)
            {
                legatoI.ChannelList[loop].Led = LegatoLedColor.Red;
            }
            Thread.Sleep(500);
            for (byte loop = 0; loop < numIoChannels; loop++)
            {
                legatoI.ChannelList[loop].Led = LegatoLedColor.Off;
            }
            Thread.Sleep(500);
            for (byte loop = 0; loop < numIoChannels; loop++)
            {
                legatoI.ChannelList[loop].Led = LegatoLedColor.Red;
            }
            Thread.Sleep(500);
            for (byte loop = 0; loop < numIoChannels; loop++)
            {
                legatoI.ChannelList[loop].Led = LegatoLedColor.Off;
            }
            Thread.Sleep(500);

            // Set LED's back
            for (byte loop = 0; loop < numIoChannels; loop++)
            {
                legatoI.ChannelList[loop].Led = currLed[loop];
            }
        }

        public UInt64 GetCurrent10NsTick()
        {
            return legatoI.GetCurrentTime();
        }

        /// <summary>
        /// Demo mode is defined as the IO measurement being disconnected; any other measurement
        /// value reads as not demo.
        /// </summary>
        public Boolean DemoMode()
        {
            return LegatoPrivate.IoMeasurement == LegatoIoMeasurement.IoCtrlDisconnected;
        }
        /// <summary>
        /// Turning demo off always selects IoMeasureSync, whatever mode was set before demo was
        /// turned on.
        /// </summary>
        public void SetDemoMode(Boolean setDemo)
        {
            if (setDemo)
            {
                LegatoPrivate.IoMeasurement = LegatoIoMeasurement.IoCtrlDisconnected;
            }
            else
            {
                LegatoPrivate.IoMeasurement = LegatoIoMeasurement.IoMeasureSync;
            }
        }

        /// <summary>
        /// Sets one channel up and always returns true; a bad index throws from ChannelList. For
        /// inputs the trigger voltage is chosen and clamped; for outputs the pattern is encoded and
        /// loaded after the initial output level is set.
        /// </summary>
        public Boolean SetIo(byte theNdx, LegatoIo theInOut, LegatoTick theTick, 
            List<EventType> origPattern, Boolean theInitialState, PatternEmptyBehavour theEmptyPattern,
            IoTrigLev theTrigLev, Double theTrigVolt)
        {
            ILegatoChannel theCh = legatoI.ChannelList[theNdx];
            if (theInOut == LegatoIo.Input)
            {
                theCh.Io = LegatoIo.Input;
                theCh.Tick = theTick;
                theCh.Led = LegatoLedColor.Green;

                // CMOS and TTL override theTrigVolt with fixed thresholds, 2.00 V and 1.20 V; only
                // Custom uses the caller's value.
                if (theTrigLev == IoTrigLev.CMOS)
                {
                    theTrigVolt = 2.00;
                }
                else if (theTrigLev == IoTrigLev.TTL)
                {
                    theTrigVolt = 1.20;
                }
                // Clamped into the device's channel voltage range; for example a Custom request
                // above ChannelVoltage.Max is set to Max, not rejected.
                if (theTrigVolt < legatoI.Info.ChannelVoltage.Min)
                    theTrigVolt = legatoI.Info.ChannelVoltage.Min;
                if (theTrigVolt > legatoI.Info.ChannelVoltage.Max)
                    theTrigVolt = legatoI.Info.ChannelVoltage.Max;
                theCh.Voltage = theTrigVolt;

            }
            else
            {
                theCh.Io = LegatoIo.Output;

                // The initial level is written before the pattern, so the pin holds a defined
                // state even when no pattern is loaded.
                theCh.OutputStatus = theInitialState;
                ushort[] thePattArray = PatternToArray(origPattern, theInitialState, theEmptyPattern);

                // Only patterns of two or more words are loaded. An empty or rejected pattern, or
                // a single word, leaves the channel at its initial level; the loop-back flag is
                // passed only for emptyLoopBack.
                if (thePattArray.Length > 1)
                    theCh.SetOutputPattern(thePattArray, 
                        theEmptyPattern == PatternEmptyBehavour.emptyLoopBack);

                theCh.Tick = theTick;
                theCh.Led = LegatoLedColor.Orange;
            }

            return true;
        }

        public enum PatternEmptyBehavour { emptyLoopBack, emptyFill};
        public enum IoTrigLev { Custom, CMOS, TTL };

        /// <summary>
        /// Encodes a list of (tick, new level) events into device words. Each word has bit 15 set,
        /// bit 14 for the level held during the span, and bits 13 to 0 for its length in ticks.
        /// Ticks must be non-decreasing; an equal tick gives a word with a zero count. Null or
        /// empty input gives an empty array.
        /// </summary>
        private ushort[] PatternToArray(List<EventType> thePattern, Boolean initialState, 
            PatternEmptyBehavour emptyBehaviour)
        {
            Boolean theState;
            if (thePattern == null)
            {
                return new ushort[0];
            }
            if (thePattern.Count == 0)
            {
                return new ushort[0];
            }

            // 14 bits of count, so one word spans at most 16383 ticks; longer gaps are split
            // across several words at the same level.
            const ushort MaxNumTicks = 16383;
            const ushort isHighMask = 0x4000;

            UInt64 currentTick = 0;
            int numPatts = thePattern.Count;
            int pattNdx;

            List<ushort> inList = new List<ushort>(0);
            // An event at tick 0 only sets the starting level and is skipped; otherwise
            // initialState covers the span up to the first event.
            if (thePattern[0].tick == 0)
            {	// Technically there should be a state at tick == 0, but it doesn't matter
                theState = thePattern[0].tickEvent;
                pattNdx = 1;
            }
            else
            {
                theState = initialState;
                pattNdx = 0;
            }
            // Trace with initialState false and events (100, high) then (20000, low): 0x8064
            // covers 100 low ticks, then 0xFFFF covers 16383 high ticks, then 0xCDBD covers the
            // remaining 3517 high ticks, after which the level becomes low.
            for (; pattNdx < numPatts; )
            {
                UInt64 nextTick = thePattern[pattNdx].tick;

                do
                {
                    ushort theWord = 0x8000;
                    // currentTick only moves forward, to nextTick or by MaxNumTicks, so the
                    // do-while ends once the event tick is reached.
                    if (nextTick - currentTick <= MaxNumTicks)
                    {
                        if (theState)
                            theWord |= isHighMask;
                        ushort numTicks = (ushort)(nextTick - currentTick);
                        theWord |= numTicks;
                        currentTick = nextTick;

                        // Now increment pattNdx and prepare for next pattern
                        theState = thePattern[pattNdx].tickEvent;
                        pattNdx++;
                    }
                    else
                    {	// Next state is too long away
                        // The split word keeps the current level and pattNdx is not advanced, so
                        // the same event is tried again on the next pass.
                        if (theState)
                            theWord |= isHighMask;
                        theWord |= MaxNumTicks;
                        currentTick += MaxNumTicks;
                    }

                    // These six words match the device's frame-marker words, so a pattern that
                    // would encode one of them, a span of 1, 2 or 3 ticks at either level, is
                    // rejected as a whole and an empty array is returned.
                    if (theWord == 0x8001 ||  // First word of frame marker for device - 1
                        theWord == 0x8002 ||  // First word of frame marker for device - 2
                        theWord == 0x8003 ||  // First word of frame marker for device - 3
                        theWord == 0xC001 ||  // Second word of frame marker for device - 1
                        theWord == 0xC002 ||  // Second word of frame marker for device - 2
                        theWord == 0xC003)  // Second word of frame marker for device - 3
                    {
                        if (messDelegate != null)
                        {
                            messDelegate(this, "Invalid FIFO word:- '0x" + theWord.ToString("X4"));
                        }
                        return new ushort[0];
                    }
                    inList.Add(theWord);
                } while (currentTick < nextTick);
            }

            // For emptyFill one more word is appended that holds the final level for 4095 ticks;
            // emptyLoopBack appends nothing here and instead sets the loop flag when the pattern
            // is loaded.
            if (emptyBehaviour == PatternEmptyBehavour.emptyFill)
            {
                if (theState)
                {
                    inList.Add(0xCFFF);
                }
                else
                {
                    inList.Add(0x8FFF);
                }
            }

            ushort[] returnList = new ushort[inList.Count];
            for (int loop = 0; loop < inList.Count; loop++)
                returnList[loop] = inList[loop];

            return returnList;
        }

        public string ReSetOutputPattern(int theNdx, LegatoTick theTimeBase, Boolean theInitialState,
                        LegatoDataBlock_1_1.InputDataStruct_1_1[] thePattern, PatternEmptyBehavour theEmptyBehaviour)
        {
            return "";
        }

        /// <summary>
        /// An out-of-range index reports Input rather than throwing.
        /// </summary>
        public LegatoIo IoMode(byte theNdx)
        {
            if (theNdx < 0 || theNdx >= NumIoChannels)
                return LegatoIo.Input;

            return legatoI.ChannelList[(int)theNdx].Io;
        }

        /// <summary>
        /// Returns false for an out-of-range index without touching the device; otherwise it sets
        /// the channel's output level directly.
        /// </summary>
        public Boolean SetOutputState(int theNdx, Boolean theState)
        {
            if (theNdx < 0 || theNdx >= legatoI.ChannelList.Length)
                return false;

            legatoI.ChannelList[theNdx].OutputStatus = theState;

            return true;
        }

        /// <summary>
        /// Reads back the channel's output level, not a sampled input; an out-of-range index reads
        /// as false.
        /// </summary>
        public Boolean GetCurrentState(int theNdx)
        {
            if (theNdx < 0 || theNdx >= legatoI.ChannelList.Length)
                return false;

            return legatoI.ChannelList[theNdx].OutputStatus;
        }

        /// <summary>
        /// Measures the delay from output channel theOutNdx to input theInNdx through the device,
        /// passing theOwner for progress. Any exception, including a bad index, is reported through
        /// messDelegate and turns into the result -1.
        /// </summary>
        public double MeasureTxRxDelay(int theOutNdx, int theInNdx, IProgress theOwner)
        {
            double execTime = -1;
            try
            {
                execTime = legatoI.ChannelList[theOutNdx].MeasureTxRxDelay(
                    legatoI.ChannelList[theInNdx], theOwner);
            }
            catch (System.Exception theExcp)
            {
                if (messDelegate != null)
                {
                    messDelegate(this, "Error measuring cable delay: " + theExcp.ToString());
                }
                execTime = -1;
            }

            return execTime;

        }

        /// <summary>
        /// Writes one delay per channel in array order and reads each back, so actDelaysSec holds
        /// what the device actually accepted; the array must not be longer than ChannelList.
        /// </summary>
        public string SetOutputDelays(Double[] theDelaysSec, out Double[] actDelaysSec)
        {
            string ret = "";

            actDelaysSec = new Double[theDelaysSec.Length];
            for (int loop = 0; loop < theDelaysSec.Length; loop++)
            {

                legatoI.ChannelList[loop].Delay = theDelaysSec[loop];
                actDelaysSec[loop] = legatoI.ChannelList[loop].Delay;
            }

            return ret;
        }

        /// <summary>
        /// Fixed transmit delay from the channel info; 0 for an out-of-range index.
        /// </summary>
        public Double ChannelTxDelay(int theNdx)
        {
            if (theNdx < 0 || theNdx >= legatoI.ChannelList.Length)
                return 0;

            return legatoI.ChannelList[theNdx].Info.TxDelay;
        }

        /// <summary>
        /// Fixed receive delay from the channel info; 0 for an out-of-range index.
        /// </summary>
        public Double ChannelRxDelay(int theNdx)
        {
            if (theNdx < 0 || theNdx >= legatoI.ChannelList.Length)
                return 0;

            return legatoI.ChannelList[theNdx].Info.RxDelay;
        }

       


        /// <summary>
        /// One channel's decoded result for one GetData call: the tick it started at, the level at
        /// the start once first seen, the level and tick at the end, and the list of transitions in
        /// arrival order.
        /// </summary>
        public class InputDataClass
        {
            public List<LegatoDataBlock_1_1.InputDataStruct_1_1> inputData;
            private Boolean startStateKnown;
            private Boolean startState;
            private UInt64 startTick;
            private Boolean endState;
            private UInt64 endTick;

            public InputDataClass(UInt64 theStartTick, int startSize)
            {
                startStateKnown = false;
                startState = false;
                startTick = theStartTick;
                inputData = new List<LegatoDataBlock_1_1.InputDataStruct_1_1>(startSize);
            }

            public Boolean StartState
            {
                get { return startState; }
            }

            public UInt64 StartTick
            {
                get { return startTick; }
            }

            public Boolean StartStateKnown
            {
                get { return startStateKnown; }
            }

            public Boolean EndState
            {
                get { return endState; }
            }

            public UInt64 EndTick
            {
                get { return endTick; }
            }

            /// <summary>
            /// First call wins: later calls return false and leave the start level unchanged, so
            /// only the first sample word of a run fixes it.
            /// </summary>
            public Boolean SetStartState(Boolean theStartState)
            {
                if (startStateKnown)
                    return false;

                startState = theStartState;
                startStateKnown = true;
                return true;
            }

            /// <summary>
            /// Unlike the start level, the end is overwritten on every call, so GetData's last
            /// chunk decides it.
            /// </summary>
            public Boolean SetEndState(Boolean theEndState, UInt64 theEndTick)
            {
                endState = theEndState;
                endTick = theEndTick;

                return true;
            }

            /// <summary>
            /// The tick is stored in nsTime as given; GetData passes a tick count with the offset
            /// already added, so the field's units follow the caller.
            /// </summary>
            public void AddTransition(Boolean theState, UInt64 theTick)
            {
                LegatoDataBlock_1_1.InputDataStruct_1_1 newVal = new LegatoDataBlock_1_1.InputDataStruct_1_1();
                newVal.state = theState;
                newVal.nsTime = theTick;
                inputData.Add(newVal);
            }

            public int NumTransitions
            {
                get { return inputData.Count; }
            }

            public LegatoDataBlock_1_1.InputDataStruct_1_1 Transition(int theTranNdx)
            {
                return inputData[theTranNdx];
            }
        }

        /// <summary>
        /// Groups one InputDataClass per channel for a GetData result; channel indices match the
        /// device's channel numbers 0 to 4.
        /// </summary>
        public class AcqDataClass
        {
            public InputDataClass[] inputs;

            /// <summary>
            /// Both arrays must hold at least numChannels entries. GetData passes currentInTick, so
            /// each channel's StartTick is its running tick when the first chunk of the call
            /// arrived, and maxDataSize as list capacity.
            /// </summary>
            public AcqDataClass(int numChannels, UInt64 [] theInitialTicks, int [] theInitialSize)
            {
                inputs = new InputDataClass[numChannels];
                for (int loop = 0; loop < inputs.Length; loop++)
                {
                    inputs[loop] = new InputDataClass(theInitialTicks[loop], theInitialSize[loop]);
                }
            }

            /// <summary>
            /// The state and tick accessors return false or 0 for an out-of-range input instead of
            /// throwing.
            /// </summary>
            public Boolean StartState(int theInput)
            {
                if (theInput < 0 || theInput >= inputs.Length)
                    return false;

                return inputs[theInput].StartState;
            }

            public UInt64 StartTick(int theInput)
            {
                if (theInput < 0 || theInput >= inputs.Length)
                    return 0;

                return inputs[theInput].StartTick;
            }

            public Boolean EndState(int theInput)
            {
                if (theInput < 0 || theInput >= inputs.Length)
                    return false;

                return inputs[theInput].EndState;
            }

            public UInt64 EndTick(int theInput)
            {
                if (theInput < 0 || theInput >= inputs.Length)
                    return 0;

                return inputs[theInput].EndTick;
            }

            public Boolean StartStateKnown(int theInput)
            {
                if (theInput < 0 || theInput >= inputs.Length)
                    return false;

                return inputs[theInput].StartStateKnown;
            }

            public Boolean SetStartState(int theInput, Boolean theStartState)
            {
                if (theInput < 0 || theInput >= inputs.Length)
                    return false;

                return inputs[theInput].SetStartState(theStartState);
            }

            public Boolean SetEndState(int theInput, Boolean theEndState, UInt64 theEndTick)
            {
                if (theInput < 0 || theInput >= inputs.Length)
                    return false;

                return inputs[theInput].SetEndState(theEndState, theEndTick);
            }

            /// <summary>
            /// Unlike the accessors above, AddInputTransition, InputDataCount and InputDataEvent do
            /// not check the index, so a bad input or event index throws.
            /// </summary>
            public Boolean AddInputTransition(int theNdx, Boolean theState, UInt64 theTick)
            {
                inputs[theNdx].AddTransition(theState, theTick);
                return true;
            }

            public int NumInputs
            {
                get 
                {
                    return inputs.Length;
                }
            }

            public int InputDataCount(int theInput)
            {
                return inputs[theInput].NumTransitions;
            }


            public LegatoDataBlock_1_1.InputDataStruct_1_1 InputDataEvent(int theInput, int theEvent)
            {
                return inputs[theInput].Transition(theEvent);
            }
        }

        /// <summary>
        /// Kept between GetData calls so that a channel marker at the end of one read still applies
        /// to data words at the start of the next; both are reset only by the start methods.
        /// </summary>
        private bool dataStartReceived = false;
        private int currentChannelMarker = -1;

        /// <summary>
        /// Returns null when not running, on an oversized or odd-length read, and when the first
        /// read of the call is empty; otherwise one AcqDataClass covering every chunk read in this
        /// call. theStartOffsetNsTime divided by 10 is added to every transition tick, so an offset
        /// of 1005 adds 100 ticks after integer division.
        /// </summary>
        public AcqDataClass GetData(UInt64 theStartOffsetNsTime)
        {
            if (!running)
                return null;

            ushort rawVal, sampleVal;
            Boolean sampleState;
            Boolean handlingLostData = false;

            // Loops continue only after a read that filled the buffer, so every read in this call
            // offers the full buffer length.
            uint numBytes = (uint)dataInBuff.Length;
            AcqDataClass acqData = null;
            do
            {
                // numBytes comes back as the count actually read and ends the loop once it is
                // short of the buffer length.
                legatoI.GetData(ref dataInBuff, ref numBytes);

                // An empty read ends the call; if earlier chunks were decoded, their counts first
                // raise maxDataSize so the next call's lists start large enough, e.g. 3000
                // transitions on channel 2 gives capacity 3000.
                if (numBytes == 0)
                {
                    if (acqData != null)
                    {   // Update maximum size
                        for (int loop = 0; loop < numIoChannels; loop++)
                        {
                            if (maxDataSize[loop] < acqData.InputDataCount(loop))
                                maxDataSize[loop] = acqData.InputDataCount(loop);
                        }
                    }
                    return acqData;
                }
                else if (numBytes > dataInBuff.Length)
                {
                    // A byte count larger than the buffer aborts the call with null, discarding
                    // chunks already decoded in this call.
                    if (messDelegate != null)
                    {
                        messDelegate(this, "DataDecode:-Read more data than buffer size: overflow");
                    }
                    return null;
                }
                else if (acqData == null)
                {   // New buffer - need to add in digits
                    // Built on the first non-empty chunk, so each channel's start tick is its tick
                    // count before any word of this call is decoded; levels already known from
                    // earlier calls seed the start levels.
                    acqData = new AcqDataClass(numIoChannels, currentInTick, maxDataSize);
                    for (int loop = 0; loop < numIoChannels; loop++)
                    {
                        if (currentInStateKnown[loop])
                            acqData.SetStartState(loop, currentInState[loop]);
                    }
                }

              
                
                int remainder;
                // Words are two bytes, so an odd count aborts the call with null before any word
                // of this chunk is decoded.
                Math.DivRem((int)numBytes, 2, out remainder);
                if (remainder != 0)
                {
                    if (debugListBox != null && this.AddListItemCount < AddListItemMax)
                    {
                        this.AddListItemCount++;
                        debugListBox.Invoke(debugListDelegate, "Raw data buffer is not even");
                    }
                    if (messDelegate != null)
                    {
                        messDelegate(this, "DataDecode:-Raw data buffer is not even");
                    }
                    return null;
                }

                for (int i = 0; i < numBytes; i += 2)
                {
                    // Little-endian: the byte pair 0x05 then 0xC0 forms 0xC005.
                    rawVal = (ushort)((ushort)(dataInBuff[i + 1] << 8) + dataInBuff[i]);
                    // 0x8001 to 0x800F are control words; only 0x8001 and 0x8008 to 0x800C change
                    // state, and the rest are logged and dropped. A low run word of 1 to 15 ticks
                    // has these same values, which is why PatternToArray rejects some of them on
                    // output.
                    if (rawVal >= 0x8001 && rawVal <= 0x800F) //starts with  this
                    {
                        switch (rawVal)
                        {
                            case 0x8001:
                                if (debugListBox != null && this.AddListItemCount < AddListItemMax)
                                {
                                    this.AddListItemCount++;
                                    debugListBox.Invoke(debugListDelegate, "Data Start");
                                }

                                // A start marker enables decoding and also arms handlingLostData,
                                // so the first data word after it is discarded.
                                this.dataStartReceived = true;
                                handlingLostData = true;
                                break;
                            case 0x8008:
                                if (debugListBox != null && this.AddListItemCount < AddListItemMax)
                                {
                                    this.AddListItemCount++;
                                    debugListBox.Invoke(debugListDelegate, "Channel 0");
                                }
                                // 0x8008 to 0x800C map to channels 0 to 4; all following data
                                // words go to that channel until another channel marker arrives.
                                this.currentChannelMarker = 0;
                                break;
                            case 0x8009:
                                if (debugListBox != null && this.AddListItemCount < AddListItemMax)
                                {
                                    this.AddListItemCount++;
                                    debugListBox.Invoke(debugListDelegate, "Channel 1");
                                }
                                this.currentChannelMarker = 1;
                                break;
                            case 0x800a:
                                if (debugListBox != null && this.AddListItemCount < AddListItemMax)
                                {
                                    this.AddListItemCount++;
                                    debugListBox.Invoke(debugListDelegate, "Channel 2");
                                }
                                this.currentChannelMarker = 2;
                                break;
                            case 0x800b:
                                if (debugListBox != null && this.AddListItemCount < AddListItemMax)
                                {
                                    this.AddListItemCount++;
                                    debugListBox.Invoke(debugListDelegate, "Channel 3");
                                }
                                this.currentChannelMarker = 3;
                                break;
                            case 0x800c:
                                if (debugListBox != null && this.AddListItemCount < AddListItemMax)
                                {
                                    this.AddListItemCount++;
                                    debugListBox.Invoke(debugListDelegate, "Channel 4");
                                }
                                this.currentChannelMarker = 4;
                                break;

                            // Other control words do not change the channel or the start flag.
                            default:
                                if (debugListBox != null && this.AddListItemCount < AddListItemMax)
                                {
                                    this.AddListItemCount++;
                                    debugListBox.Invoke(debugListDelegate, "Invalid token: 0x" + rawVal.ToString("X4"));
                                }
                                break;
                        }
                    }
                    else if (!dataStartReceived)
                    {   // prevent acquiring any data before we have a clear marker
                        // Before any start marker since the last start, every data word is dropped
                        // and only logged.
                        if (debugListBox != null && this.AddListItemCount < AddListItemMax)
                        {
                            this.AddListItemCount++;
                            debugListBox.Invoke(debugListDelegate, "No data start: 0x" + rawVal.ToString("X4"));
                        }
                    }
                    else if (currentChannelMarker < 0 || currentChannelMarker >= numIoChannels)
                    {   // no channel maker
                        // Data after a start marker but before any channel marker is dropped and
                        // reported through messDelegate for each such word.
                        if (messDelegate != null)
                        {
                            messDelegate(this, "DataDecode:-No channel number for data, data lost");
                        }
                        if (debugListBox != null && this.AddListItemCount < AddListItemMax)
                        {
                            this.AddListItemCount++;
                            debugListBox.Invoke(debugListDelegate, "No channel: 0x" + rawVal.ToString("X4"));
                        }
                    }
                    else
                    {   // OK, we have everything we need to read in this byte
                        if (debugListBox != null && this.AddListItemCount < AddListItemMax)
                        {
                            this.AddListItemCount++;
                            debugListBox.Invoke(debugListDelegate, "Data: 0x" + rawVal.ToString("X4"));
                        }

                        // handlingLostData is local, so only a start marker seen during this call
                        // discards a word; once one word is thrown away, the next words decode
                        // normally.
                        if (handlingLostData)
                        {   // We are in the 'lost data' state
                            // Now we know we just have data.  Check to see if there is more
                            // lost data
                            handlingLostData = false;
                            if (debugListBox != null && this.AddListItemCount < AddListItemMax)
                            {
                                this.AddListItemCount++;
                                debugListBox.Invoke(debugListDelegate, "Throw away data: 0x" + rawVal.ToString("X4"));
                            }
                        }
                        else if ((rawVal & 0x8000) == 0)
                        {   // read data

                            // With bit 15 clear the word holds literal samples; the first one of
                            // the run fixes the start level from bit 13, the first sample, so that
                            // sample never counts as a transition.
                            if (!acqData.StartStateKnown(currentChannelMarker))
                            {   // new state
                                Boolean theVal = (rawVal & 0x2000) == 0x2000;
                                currentInState[currentChannelMarker] = theVal;
                                acqData.SetStartState(currentChannelMarker,
                                    currentInState[currentChannelMarker]);
                                currentInStateKnown[currentChannelMarker] = true;
                            }

                            ushort theMask = 0x4000;
                            // A literal word carries 14 samples, bits 13 down to 0, each one 10 ns
                            // tick; bit 13 also seeds the start state and bit 14 is never read.
                            // The mask is shifted before use, so the first test is 0x2000 and the
                            // last is 0x0001.
                            for (int sampleBitNdx = 13; sampleBitNdx >= 0; sampleBitNdx--)
                            {
                                theMask >>= 1;
                                sampleState = (rawVal & theMask) == theMask;

                                // The tick is advanced before a change is recorded, so a change
                                // found in the first sample of a word is stamped one tick after
                                // the previous word ended.
                                currentInTick[currentChannelMarker]+=1;
                                if (currentInState[currentChannelMarker] != sampleState)
                                {   // digit change
                                    acqData.AddInputTransition(currentChannelMarker,
                                        sampleState,
                                        currentInTick[currentChannelMarker] + (theStartOffsetNsTime / 10));
                                }
                                currentInState[currentChannelMarker] = sampleState;
                            }
                        }

                        else
                        {
                            // With bit 15 set the word is a run: bit 14 gives the level and bits
                            // 13 to 0 its length. The first word of a channel in the run also
                            // fixes its start level.
                            sampleState = (rawVal & 0x4000) == 0x4000;

                            if (!acqData.StartStateKnown(currentChannelMarker))
                            {
                                currentInState[currentChannelMarker] = sampleState;
                                acqData.SetStartState(currentChannelMarker,
                                    currentInState[currentChannelMarker]);
                                currentInStateKnown[currentChannelMarker] = true;
                            }

                            // A change is stamped with the tick before the run length is added,
                            // which is the tick where the new level begins.
                            if (currentInState[currentChannelMarker] != sampleState)
                            {
                                acqData.AddInputTransition(currentChannelMarker,
                                    sampleState,
                                    currentInTick[currentChannelMarker] + (theStartOffsetNsTime / 10));
                            }

                            // A zero count stands for 16384 ticks; for example 0xC005 holds high
                            // for 5 ticks, and 0xC000 holds high for 16384.
                            sampleVal = (ushort)(rawVal & 0x3FFF);
                            if (sampleVal == 0) 
                                sampleVal = 0x4000;

                            currentInState[currentChannelMarker] = sampleState;
                            // The level is stored and the counter moved to the end of the run,
                            // ready for the next word of this channel.
                            currentInTick[currentChannelMarker] = currentInTick[currentChannelMarker] + sampleVal;
                        }
                    }
                }
                // End levels and ticks are written for all channels after each chunk, so channels
                // that got no words keep their values from before.
                for (int loop = 0; loop < currentInState.Length; loop++)
                {
                    acqData.SetEndState(loop, currentInState[loop], currentInTick[loop]);
                }
            } while (numBytes == dataInBuff.Length);

            // Reached after a short but non-empty read; as in the empty-read path, the counts of
            // this call raise maxDataSize for the next call.
            for (int loop = 0; loop < numIoChannels; loop++)
            {   // Update maximum size
                if (maxDataSize[loop] < acqData.InputDataCount(loop))
                    maxDataSize[loop] = acqData.InputDataCount(loop);
            }

            return  acqData;
        }

        public AcqDataClass GetCurrentData()
        {
            return null;
        }
    }
}
