/*
 * Wraps one DAQ device handle so callers can read its fixed capabilities, change its settings and
 * control acquisition. The constructor builds Information, a one-time copy of the device's fixed
 * data such as serial, sample period limits, buffer size and the analog channels with their gain
 * tables. It also builds Configuration, which reads the current settings from io.Config2 and
 * nested per-channel, time-slot and digital I/O objects. Each property setter in Configuration
 * writes the value to the matching device config object and keeps a local copy, which its getter
 * returns. The control methods forward to io and return false instead of throwing when io is null.
 */
using System;

using DaqModule;
using static Com.Ixtabex.MessageForm;

namespace DaqModule {
    public class Module_Engine {
        /// <summary>
        /// Configuration relies on these numbers: writing maps Continuous to device value 0 and
        /// Burst to 1, and reading maps 0 to Continuous and anything else to Burst.
        /// </summary>
        public enum AcquisitionMode {
            Continuous = 0, // beware for compatibility with down-leveled DAQ M2
            Burst = 1
        }
        /// <summary>
        /// Configuration.AdcChannel maps these by name onto hsi.DaqAnalogChannelMode; a device mode
        /// that is neither Disabled nor SingleEnded is read as Differential.
        /// </summary>
        public enum AdcChannelMode {
            Disabled = 0, // beware for compatibility with down-leveled DAQ M2
            SingleEnded,
            Differential
        }
        /// <summary>
        /// Public and assignable, which is why every forwarding method below tests it for null on
        /// each call.
        /// </summary>
        public hsi2.IDaqIo2 io;

        Com.Ixtabex.MessageForm.MessageDelegate messDelegate;
        Module_Engine.Information info;
        Module_Engine.Configuration config;

        /// <summary>
        /// Info and Config are built once in the constructor, so changes made to the device by
        /// other code do not show up in their cached values.
        /// </summary>
        public Module_Engine.Information Info { get { return info; } }
        public Module_Engine.Configuration Config { get { return config; } }

        // io should not be null / this c'tor should not be called on init. failure [empty module case]
        public Module_Engine(hsi2.IDaqIo2 io, Com.Ixtabex.MessageForm.MessageDelegate newMessDelegate) {
            messDelegate = newMessDelegate;
            this.io = io;
            // io is assigned before info and config because both are built from this.io; a null io
            // throws here rather than giving an empty module.
            info = new Information(this.io.Info); // this c'tor is (shd be) called only when DAQ is found [not empty module]
            config = new Configuration(this.io);
        }

        // io should not be null
        public hsi.IDaqData GetData() {
            // Callers get null when io is null, so they must check the result before use.
            return (io == null) ? null : io.GetData();
        }
        public hsi.IDaqAcquisitionCycleData GetCurrentData() {
            return (io == null) ? null : io.GetCurrentData();
        }
        /// <summary>
        /// With no io these report off, Unknown and false instead of throwing.
        /// </summary>
        public bool PowerState { get { return (io == null) ? false : io.PowerState; } }
        public hsi.DaqState State { get { return (io == null) ? hsi.DaqState.Unknown : io.State; } }
        public bool FrontButtonState { get { return (io == null) ? false : io.FrontButtonState; } }
        /// <summary>
        /// A true result only means io was present and the call was forwarded; it does not report
        /// whether the reset itself worked.
        /// </summary>
        public bool DeviceReset(bool reloadReset) {
            if (io == null) return false;
            io.DeviceReset(reloadReset);
            return true;
        }
        public bool DevicePing() {
            if (io == null) return false;
            io.Ping2();
            return true;
        }
        public bool DeviceSelfTest() {
            return (io == null) ? false : io.DeviceSelfTest();
        }
        /// <summary>
        /// Start and Stop follow the same pattern: the trigger goes to io as given, and false only
        /// means io was null.
        /// </summary>
        public bool Start(hsi.ITrigger trigger) {
            if (io == null) return false;
            io.Start(trigger);
            return true;
        }
        public bool Stop(hsi.ITrigger trigger) {
            if (io == null) return false;
            io.Stop(trigger);
            return true;
        }


        /// <summary>
        /// Fixed capabilities copied from the device once; the raw info object stays reachable
        /// through the public field.
        /// </summary>
        public class Information {
            public hsi.IDaqInfo info;

            string serialNumber;
            public string SerialNumber { get { return serialNumber; } }
            string type;
            public string Type { get { return type; } }
            int samplePeriodResolution;
            public int SamplePeriodResolution { get { return samplePeriodResolution; } }
            int samplePeriodMin;
            public int SamplePeriodMin { get { return samplePeriodMin; } }
            int samplePeriodMax;
            public int SamplePeriodMax { get { return samplePeriodMax; } }
            int timeSlotsCount;
            public int TimeSlotsCount { get { return timeSlotsCount; } }
            int bufferSize;
            public int BufferSize { get { return bufferSize; } }
            AdcChannel[] adcChannels;
            public AdcChannel[] AdcChannels { get { return adcChannels; } }
            int dioCount;
            public int DioCount { get { return dioCount; } }

            public class AdcChannel {
                public class Gain {
                    hsi.IDaqGainInfo gain;
                    public int value_;
                    double offset;
                    public double Offset { get { return offset; } }
                    double multiplier;
                    public double Multiplier { get { return multiplier; } }
                    int number;

                    /// <summary>
                    /// Copies value, offset and multiplier from the device gain entry; number is
                    /// its index in the channel's gain list.
                    /// </summary>
                    public Gain(hsi.IDaqGainInfo gain, int number) {
                        this.gain = gain;
                        this.number = number;
                        value_ = this.gain.Value;
                        offset = this.gain.Offset;
                        multiplier = this.gain.Multiplier;
                    }
                }

                hsi.IDaqAnalogChannelInfo info;
                int inputsCount;
                public int InputsCount { get { return inputsCount; } }
                public bool isBipolar;
                public double voltageMin;
                public double voltageMax;
                bool filter;
                public bool Filter { get { return filter; } }
                Gain[] gains;
                public Gain[] Gains { get { return gains; } }
                int number;

                public AdcChannel(hsi.IDaqAnalogChannelInfo info, int number) {
                    this.info = info;
                    this.number = number;
                    inputsCount = this.info.InputsCount;
                    isBipolar = this.info.IsBipolar;
                    // A bipolar range is symmetric around zero, so VoltageMax 10 gives -10..10
                    // when bipolar and 0..10 when not.
                    voltageMin = isBipolar ? -this.info.VoltageMax : 0.0;
                    voltageMax = this.info.VoltageMax;
                    filter = this.info.IsFilterPresent;
                    hsi.IDaqGainsInfo gainsInfo = this.info.Gains;
                    int gainsCount = gainsInfo.Count;
                    gains = new Gain[gainsCount];
                    for (int i = 0; i < gainsCount; i++) {
                        gains[i] = new Gain(gainsInfo[i], i);
                    }
                }
            }

            public Information(hsi.IDaqInfo info) {
                this.info = info;
                serialNumber = this.info.SerialString;
                type = this.info.Type;
                samplePeriodResolution = this.info.SamplePeriodResolution;
                samplePeriodMin = this.info.SamplePeriodMin;
                samplePeriodMax = this.info.SamplePeriodMax;
                timeSlotsCount = this.info.TimeSlotsCount;
                bufferSize = this.info.BufferSize;
                hsi.IDaqAnalogChannelsInfo chs = this.info.AnalogChannels;
                // One AdcChannel per device analog channel, each given its index so it keeps its
                // position.
                int chsCount = chs.Count;
                adcChannels = new AdcChannel[chsCount];
                for (int i = 0; i < chsCount; i++) {
                    adcChannels[i] = new AdcChannel(chs[i], i);
                }
                // Only the count of digital I/O lines is kept here; their settings are in
                // Configuration.DigitalIo.
                dioCount = this.info.Dio.Count;
            }
        }

        public class Configuration {
            public enum TriggerType {
                None = 0,
                ExternalRaising = 1,
                ExternalFaling = 2
            }

            /// <summary>
            /// Device settings object that every setter in this class writes through to.
            /// </summary>
            hsi2.IDaqConfig2 config;

            TriggerType trigger;
            /// <summary>
            /// Kept only in this wrapper: the setter does not touch the device config, and the
            /// constructor always starts it at None.
            /// </summary>
            public TriggerType Trigger {
                get { return trigger; }
                set { trigger = value; }
            }
            AcquisitionMode acquisitionMode;
            public AcquisitionMode AcquisitionMode {
                get { return acquisitionMode; }
                set {
                    // The enum is turned into the device's numeric mode before the cache is
                    // updated.
                    config.AcquisitionMode = (value == AcquisitionMode.Continuous) ? 0 : 1;
                    acquisitionMode = value;
                }
            }
            /// <summary>
            /// Writing this public field directly changes only the cached value; only the property
            /// setter reaches the device. The same holds for samplePeriod.
            /// </summary>
            public int acquisitionCyclesCount;
            public int AcquisitionCyclesCount {
                get { return acquisitionCyclesCount; }
                set {
                    config.AcquisitionCyclesCount = value;
                    acquisitionCyclesCount = value;
                }
            }
            public int samplePeriod;
            public int SamplePeriod {
                get { return samplePeriod; }
                set {
                    config.SamplePeriod = value;
                    samplePeriod = value;
                }
            }
            AdcChannel[] adcChannels;
            public AdcChannel[] AdcChannels { get { return adcChannels; } }
            /// <summary>
            /// Settings for one analog channel, found by its index in both the device info and the
            /// device config, including the time slots that each pick an input to sample.
            /// </summary>
            public class AdcChannel {
                public class TimeSlot {
                    hsi.IDaqTimeSlotConfig config;
                    int number;
                    int input;
                    public int Input {
                        get { return input; }
                        set {
                            config.Input = value;
                            input = value;
                        }
                    }

                    /// <summary>
                    /// number is the slot index; input starts as the device's current value for
                    /// that slot.
                    /// </summary>
                    public TimeSlot(hsi.IDaqTimeSlotConfig config, int number) {
                        this.config = config;
                        this.number = number;
                        input = this.config.Input;
                    }
                }

                int inputsCount;
                hsi.IDaqAnalogChannelConfig config;
                int number;
                AdcChannelMode mode;
                public AdcChannelMode Mode {
                    get { return mode; }
                    set {
                        config.Mode = (value == AdcChannelMode.Disabled) ?
                            hsi.DaqAnalogChannelMode.Disabled : (
                            (value == AdcChannelMode.SingleEnded) ?
                                hsi.DaqAnalogChannelMode.SingleEnded :
                                hsi.DaqAnalogChannelMode.Differential);
                        mode = value;
                    }
                }
                int gain;
                public int Gain {
                    get { return gain; }
                    set {
                        config.GainSetting = value;
                        gain = value;
                    }
                }
                bool filter;
                public bool Filter {
                    get { return filter; }
                    set {
                        config.Filter = value;
                        filter = value;
                    }
                }
                TimeSlot[] timeSlots;
                public TimeSlot[] TimeSlots { get { return timeSlots; } }

                /// <summary>
                /// True if any time slot currently samples input i; with slot inputs [0,2,0],
                /// GetUserInput(2) is true and GetUserInput(1) is false.
                /// </summary>
                public bool GetUserInput(int i) {
                    // search all my inputs
                    foreach (TimeSlot ts in timeSlots) {
                        // if any is the requested one, say so
                        if (ts.Input == i) {
                            return true;
                        }
                    }
                    // otherwise say not
                    return false;
                }

                /// <summary>
                /// Rebuilds the set of inputs in use from the slots, applies the change to input i,
                /// then spreads the resulting inputs over all slots in round-robin order. With 4
                /// inputs and slots [0,0,0,0], SetUserInput(2,true) gives set {0,2} and slots
                /// [0,2,0,2]; then SetUserInput(0,false) gives set {2} and slots [2,2,2,2].
                /// </summary>
                public void SetUserInput(int i, bool v) {
                    // copy list of UserInputs
                    bool[] userInputs = new bool[inputsCount];
                    foreach (TimeSlot ts in timeSlots) {
                        // An input used by several slots is marked only once, and every slot input
                        // and i must be below inputsCount or the array index throws.
                        userInputs[ts.Input] = true;
                    }
                    // audit request to turn on a valid destination input
                    userInputs[i] = v;
                    {
                        int[] whichInputs = new int[this.inputsCount];
                        {
                            // collect all my inputs
                            int inputsValidCount = 0;
                            {
                                int it;
                                // Inputs are collected in ascending order, so slot order follows
                                // input number and not the order in which they were turned on.
                                for (it = 0; it < userInputs.Length; it++) {
                                    if (userInputs[it] == true) {
                                        whichInputs[inputsValidCount] = it;
                                        inputsValidCount++;
                                    }
                                }
                                // Turning off the last input throws; the check comes before any
                                // slot is written, so a failed call leaves the slots unchanged. In
                                // the loop that follows, the modulo wraps when there are fewer
                                // inputs than slots, and each Input assignment writes to the
                                // device.
                                if (inputsValidCount == 0) {
                                    throw new Exception("inputsCount == 0");
                                }

                                // set them into the timeslots
                                for (it = 0; it < timeSlots.Length; it++) {
                                    // set mod to avoid overrun of a smaller list
                                    timeSlots[it].Input = whichInputs[it % inputsValidCount];
                                }
                            }
                        }
                    }
                }

                /// <summary>
                /// Reads inputsCount from the device info and the settings from the device config
                /// for the same channel index; inputsCount sets the array sizes that SetUserInput
                /// uses.
                /// </summary>
                public AdcChannel(hsi.IDaqIo io, int number) {
                    inputsCount = io.Info.AnalogChannels[number].InputsCount;
                    config = io.Config.AnalogChannels[number];
                    this.number = number;
                    mode = (config.Mode == hsi.DaqAnalogChannelMode.Disabled ? AdcChannelMode.Disabled :
                        (config.Mode == hsi.DaqAnalogChannelMode.SingleEnded ? AdcChannelMode.SingleEnded : AdcChannelMode.Differential));
                    gain = config.GainSetting;
                    filter = config.Filter;
                    hsi.IDaqTimeSlotsConfig tss = config.TimeSlots;
                    int timeSlotsCount = tss.Count;
                    timeSlots = new TimeSlot[timeSlotsCount];
                    for (int i = 0; i < timeSlotsCount; i++) {
                        timeSlots[i] = new TimeSlot(tss[i], i);
                    }
                }
            }
            /// <summary>
            /// Digital I/O settings: per-line output bits, an input enable, and eight
            /// acquisition-output bits packed into one device byte.
            /// </summary>
            public class DigitalIo {
                public class OutBit {
                    hsi.IDaqDioBitConfig config;
                    int number;
                    bool output;
                    public bool Output {
                        get { return output; }
                        set {
                            config.Output = value;
                            output = value;
                        }
                    }

                    /// <summary>
                    /// output starts as the device's current value for this line.
                    /// </summary>
                    public OutBit(hsi.IDaqDioBitConfig config, int number) {
                        this.config = config;
                        this.number = number;
                        output = this.config.Output;
                    }
                }
                /// <summary>
                /// Stands for one bit, at position number, of the AcquisitionOutput2 byte shared by
                /// all eight of these objects.
                /// </summary>
                public class SyncOutBit {
                    int number;
                    hsi2.IDaqDioConfig2 ownerDigConfig;
                    bool output;
                    public bool Output {
                        get {
                            return output;
                        }
                        set {
                            output = value;

                            if (output) {
                                // The setter reads the byte fresh from the device and changes only
                                // its own bit, so bits set by the other objects survive. Setting
                                // bit 1 in 0000_0101 gives 0000_0111; clearing bit 2 uses mask
                                // ~(1<<2), which is 1111_1011, so 0000_0101 becomes 0000_0001.
                                ownerDigConfig.AcquisitionOutput2 = Convert.ToByte(((1 << number) | ownerDigConfig.AcquisitionOutput2));
                            }
                            else {
                                ownerDigConfig.AcquisitionOutput2 = Convert.ToByte(((byte)~(1 << number) & ownerDigConfig.AcquisitionOutput2));
                            }
                        }
                    }

                    /// <summary>
                    /// Reads the cached bit from the device byte at position number; for byte
                    /// 0000_0100 only the object with number 2 starts true.
                    /// </summary>
                    public SyncOutBit(hsi2.IDaqDioConfig2 theDigConfig, int number) {
                        this.number = number;
                        ownerDigConfig = theDigConfig;
                        // set local 1-bit cache to the HW state
                        output = (((ownerDigConfig.AcquisitionOutput2 >> number) & 1) == 1);
                    }
                }

                hsi2.IDaqDioConfig2 digConfig;
                bool inputEnable;
                public bool InputEnable {
                    get { return inputEnable; }
                    set {
                        digConfig.InputEnable = value;
                        inputEnable = value;
                    }
                }
                OutBit[] outputs;
                public OutBit[] Outputs { get { return outputs; } }
                SyncOutBit[] acqOuts;
                public SyncOutBit[] AcqOuts { get { return acqOuts; } }
                bool acqOutEnable;
                public bool AcqOutEnable {
                    get { return acqOutEnable; }
                    set {
                        acqOutEnable = value;
                        digConfig.AcquisitionOutputEnabled2 = value;
                    }
                }

                public DigitalIo(hsi2.IDaqDioConfig2 config) {
                    digConfig = config;
                    inputEnable = digConfig.InputEnable;
                    // One OutBit per device digital line, indexed from 0.
                    int outputsCount = digConfig.Count;
                    outputs = new OutBit[outputsCount];
                    for (int i = 0; i < outputsCount; i++) {
                        outputs[i] = new OutBit(digConfig[i], i);
                    }

                    // The size is fixed at eight, one object per bit of the byte, rather than
                    // taken from the device's line count.
                    acqOuts = new SyncOutBit[8] ;
                    for (int i = 0; i < acqOuts.Length; i++) {
                        acqOuts[i] = new SyncOutBit(digConfig, i);
                    }

                    acqOutEnable = digConfig.AcquisitionOutputEnabled2;
                }


            }

            /// <summary>
            /// Takes the whole io, not just Config2, because each AdcChannel also needs the
            /// channel's input count from io.Info.
            /// </summary>
            public Configuration(hsi2.IDaqIo2 io) {
                config = io.Config2;
                acquisitionMode = (config.AcquisitionMode == 0 ?
                    AcquisitionMode.Continuous : AcquisitionMode.Burst);
                acquisitionCyclesCount = config.AcquisitionCyclesCount;
                // SamplePeriod is cast to int when cached; the setter passes an int back to the
                // device.
                samplePeriod = (int)config.SamplePeriod;
                hsi.IDaqAnalogChannelsConfig acs = config.AnalogChannels;
                int acsCount = acs.Count;
                adcChannels = new AdcChannel[acsCount];
                for (int i = 0; i < acsCount; i++) {
                    adcChannels[i] = new AdcChannel(io, i);
                }
                // The dio field is declared below this constructor, but it is assigned here, so
                // Dio is set once construction ends.
                dio = new DigitalIo(config.Dio2);
                trigger = TriggerType.None;
            }

            DigitalIo dio;
            public DigitalIo Dio { get { return dio; } }

        }
    }
}
