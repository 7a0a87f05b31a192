// Stand-in for the DAQ-2500X module: its information and configuration objects (see Hsi.cs).
using System.Collections.Generic;

namespace hsi
{
    internal class DaqInfo : IDaqInfo, IDaqAnalogChannelsInfo, IDaqDioInfo
    {
        private readonly IDaqAnalogChannelInfo channel = new ChannelInfo();
        public DaqInfo(string serial) { SerialString = serial; }
        public string SerialString { get; private set; }
        public string Type { get { return "DAQ-2500X"; } }
        public int SamplePeriodResolution { get { return 1000; } }
        public int SamplePeriodMin { get { return 10000; } }
        public int SamplePeriodMax { get { return 1000000000; } }
        public int TimeSlotsCount { get { return SimDaq.Slots; } }
        public int BufferSize { get { return 1 << 20; } }
        public IDaqAnalogChannelsInfo AnalogChannels { get { return this; } }
        public IDaqDioInfo Dio { get { return this; } }
        int IDaqAnalogChannelsInfo.Count { get { return SimDaq.Channels; } }
        int IDaqDioInfo.Count { get { return SimDaq.DioLines; } }
        public IDaqAnalogChannelInfo this[int index] { get { return channel; } }

        private class ChannelInfo : IDaqAnalogChannelInfo, IDaqGainsInfo
        {
            public int InputsCount { get { return SimDaq.Inputs; } }
            public bool IsBipolar { get { return true; } }
            public double VoltageMax { get { return SimDaq.VoltageMax; } }
            public bool IsFilterPresent { get { return true; } }
            public IDaqGainsInfo Gains { get { return this; } }
            public int Count { get { return SimDaq.GainValues.Length; } }
            public IDaqGainInfo this[int index] { get { return new GainInfo(index); } }
        }

        private class GainInfo : IDaqGainInfo
        {
            private readonly int setting;
            public GainInfo(int setting) { this.setting = setting; }
            public int Value { get { return SimDaq.GainValues[setting]; } }
            public double Offset { get { return SimDaq.Offset(setting); } }
            public double Multiplier { get { return SimDaq.Multiplier(setting); } }
        }
    }

    internal class DaqConfig : hsi2.IDaqConfig2, IDaqDeviceConfig, IDaqAnalogChannelsConfig
    {
        private readonly List<DaqChannelConfig> channels = new List<DaqChannelConfig>();
        internal readonly DioConfig DioConfig = new DioConfig();

        public DaqConfig()
        {
            for (int ch = 0; ch < SimDaq.Channels; ch++)
                channels.Add(new DaqChannelConfig());
            Reset();
        }

        /// <summary>The settings after power-up; the objects that hold them stay the same.</summary>
        internal void Reset()
        {
            SamplePeriod = 100000;
            AcquisitionMode = 0;
            AcquisitionCyclesCount = 100;
            DioConfig.Reset();
            foreach (DaqChannelConfig channel in channels)
                channel.Reset();
        }

        public int SamplePeriod { get; set; }
        public int AcquisitionMode { get; set; }
        DaqAcquisitionMode IDaqDeviceConfig.AcquisitionMode
        {
            get { return (DaqAcquisitionMode)AcquisitionMode; }
            set { AcquisitionMode = (int)value; }
        }
        public int AcquisitionCyclesCount { get; set; }
        public IDaqDioConfig Dio { get { return DioConfig; } }
        public hsi2.IDaqDioConfig2 Dio2 { get { return DioConfig; } }
        public IDaqAnalogChannelsConfig AnalogChannels { get { return this; } }
        public int Count { get { return channels.Count; } }
        public IDaqAnalogChannelConfig this[int index] { get { return channels[index]; } }
        internal DaqChannelConfig Channel(int index) { return channels[index]; }

        /// <summary>Numbers of the channels that are not disabled, ascending: the order of their words in a record.</summary>
        internal List<int> EnabledChannels()
        {
            List<int> enabled = new List<int>();
            for (int ch = 0; ch < channels.Count; ch++)
                if (channels[ch].Mode != DaqAnalogChannelMode.Disabled)
                    enabled.Add(ch);
            return enabled;
        }

        /// <summary>A snapshot, so an acquisition keeps the set-up it started with.</summary>
        internal DaqConfig Copy()
        {
            DaqConfig c = new DaqConfig();
            c.SamplePeriod = SamplePeriod;
            c.AcquisitionMode = AcquisitionMode;
            c.AcquisitionCyclesCount = AcquisitionCyclesCount;
            c.DioConfig.InputEnable = DioConfig.InputEnable;
            for (int ch = 0; ch < channels.Count; ch++)
            {
                DaqChannelConfig from = channels[ch], to = c.channels[ch];
                to.Mode = from.Mode;
                to.GainSetting = from.GainSetting;
                to.Filter = from.Filter;
                for (int ts = 0; ts < SimDaq.Slots; ts++)
                    to.TimeSlots[ts].Input = from.TimeSlots[ts].Input;
            }
            return c;
        }
    }

    internal class DaqChannelConfig : IDaqAnalogChannelConfig, IDaqTimeSlotsConfig
    {
        private readonly SlotConfig[] slots = { new SlotConfig(), new SlotConfig(), new SlotConfig(), new SlotConfig() };
        public DaqChannelConfig() { Reset(); }

        internal void Reset()
        {
            Mode = DaqAnalogChannelMode.SingleEnded;
            GainSetting = 0;
            Filter = false;
            foreach (SlotConfig slot in slots)
                slot.Input = 0;
        }
        public DaqAnalogChannelMode Mode { get; set; }
        public int GainSetting { get; set; }
        public bool Filter { get; set; }
        public IDaqTimeSlotsConfig TimeSlots { get { return this; } }
        public int Count { get { return slots.Length; } }
        public IDaqTimeSlotConfig this[int index] { get { return slots[index]; } }

        private class SlotConfig : IDaqTimeSlotConfig { public int Input { get; set; } }
    }

    internal class DioConfig : hsi2.IDaqDioConfig2
    {
        private readonly BitConfig[] bits = new BitConfig[SimDaq.DioLines];
        public DioConfig() { for (int i = 0; i < bits.Length; i++) bits[i] = new BitConfig(); }

        internal void Reset()
        {
            InputEnable = false;
            AcquisitionOutput2 = 0;
            AcquisitionOutputEnabled2 = false;
            foreach (BitConfig bit in bits)
                bit.Output = false;
        }
        public bool InputEnable { get; set; }
        public int Count { get { return bits.Length; } }
        public IDaqDioBitConfig this[int index] { get { return bits[index]; } }
        public byte AcquisitionOutput2 { get; set; }
        public bool AcquisitionOutputEnabled2 { get; set; }

        private class BitConfig : IDaqDioBitConfig { public bool Output { get; set; } }
    }
}
