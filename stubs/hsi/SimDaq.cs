// Stand-in for the DAQ-2500X module (a device): 4 analog channels of 4 inputs (+-10 V, gains
// 1/2/4/8), 4 time slots, 16 digital lines. After Start it makes one record per SamplePeriod from
// a clock; each input carries a sine whose amplitude and frequency follow its channel and input
// number, the digital word walks one bit per record. Finite mode stops after
// AcquisitionCyclesCount records.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace hsi
{
    internal class SimDaq : hsi2.IDaqIo2, IDaqDevice
    {
        internal const int Channels = 4, Inputs = 4, Slots = 4, DioLines = 16;
        internal const double VoltageMax = 10.0;
        internal static readonly int[] GainValues = { 1, 2, 4, 8 };

        private readonly object sync = new object();
        private readonly DaqInfo info;
        private readonly DaqConfig config = new DaqConfig();
        private DaqConfig running;              // the configuration the acquisition started with
        private readonly Stopwatch clock = new Stopwatch();
        private DateTime startDate;
        private long delivered;                 // records already handed out by GetData
        private bool stopped = true;
        private long stopRecords;               // records made when Stop was called

        public SimDaq(string serial) { info = new DaqInfo(serial); }

        public IDaqInfo Info { get { return info; } }
        public IDaqConfig Config { get { return config; } }
        IDaqDeviceConfig IDaqDevice.Config { get { return config; } }
        public hsi2.IDaqConfig2 Config2 { get { return config; } }
        public bool PowerState { get { return true; } }
        public bool FrontButtonState { get { return false; } }

        /// <summary>Records made so far by the running acquisition.</summary>
        private long RecordsMade()
        {
            if (running == null)
                return 0;
            if (stopped)
                return stopRecords;
            long made = ClockRecords(running.SamplePeriod);
            if (running.AcquisitionMode == 1 && made >= running.AcquisitionCyclesCount)
            {
                made = running.AcquisitionCyclesCount;
                stopped = true;
                stopRecords = made;
            }
            return made;
        }

        public DaqState State
        {
            get
            {
                lock (sync)
                {
                    RecordsMade();
                    return stopped ? DaqState.Stopped : DaqState.Running;
                }
            }
        }

        public void Start(ITrigger trigger)
        {
            lock (sync)
            {
                running = config.Copy();
                delivered = 0;
                stopped = false;
                startDate = DateTime.Now;
                clock.Reset();
                clock.Start();
            }
        }

        public void Stop(ITrigger trigger)
        {
            lock (sync)
            {
                stopRecords = RecordsMade();
                stopped = true;
            }
        }

        public IDaqData GetData()
        {
            lock (sync)
            {
                long made = RecordsMade();
                if (made <= delivered)
                    return null;
                DaqData data = new DaqData(running, delivered, (int)(made - delivered), startDate);
                delivered = made;
                return data;
            }
        }

        public IDaqAcquisitionCycleData GetCurrentData()
        {
            DaqConfig c = config.Copy();
            return new CycleData(c, ClockRecords(c.SamplePeriod));
        }

        /// <summary>Records the clock has made since Start at this sample period (ns).</summary>
        private long ClockRecords(int samplePeriod)
        {
            return (long)(clock.Elapsed.Ticks * 100.0 / samplePeriod);
        }

        public double[] GetCurrentCalibration()
        {
            double[] cal = new double[2 * Channels];
            for (int ch = 0; ch < Channels; ch++)
            {
                int gainSetting = config.Channel(ch).GainSetting;
                cal[2 * ch] = Multiplier(gainSetting);
                cal[2 * ch + 1] = Offset(gainSetting);
            }
            return cal;
        }

        public void DeviceReset(bool reload)
        {
            lock (sync)
            {
                Stop(null);
                config.Reset();
            }
        }

        public bool DeviceSelfTest() { return true; }
        public void Ping2() { }

        /// <summary>Volts on an input at a time: a sine of (input + 1) V at (channel + 1) * 1 kHz.</summary>
        internal static double Signal(int channel, int input, double seconds)
        {
            return (input + 1) * Math.Sin(2 * Math.PI * 1000.0 * (channel + 1) * seconds);
        }

        /// <summary>Volts per raw count at a gain setting: volts = raw * Multiplier + Offset.</summary>
        internal static double Multiplier(int gainSetting) { return 2 * VoltageMax / 65536.0 / GainValues[gainSetting]; }
        internal static double Offset(int gainSetting) { return -VoltageMax / GainValues[gainSetting]; }

        /// <summary>The raw 16-bit reading of a channel in a slot of a record, clipped to the range.</summary>
        internal static ushort Reading(DaqConfig c, int channel, long record, int slot)
        {
            DaqChannelConfig cc = c.Channel(channel);
            return Raw(Signal(channel, cc.TimeSlots[slot].Input, SlotTime(c, record, slot)), cc.GainSetting);
        }

        /// <summary>The raw 16-bit reading of volts at a gain setting, clipped to the range.</summary>
        internal static ushort Raw(double volts, int gainSetting)
        {
            return (ushort)Math.Max(0, Math.Min(65535, Math.Round((volts - Offset(gainSetting)) / Multiplier(gainSetting))));
        }

        /// <summary>Time of a slot: records are SamplePeriod apart, slots a quarter of it.</summary>
        internal static double SlotTime(DaqConfig c, long record, int slot)
        {
            return (record * (double)c.SamplePeriod + slot * (double)c.SamplePeriod / Slots) / 1e9;
        }

        internal static ushort DigitalWord(long record) { return (ushort)(1 << (int)(record % DioLines)); }
    }

    internal class DaqData : IDaqData, ITime
    {
        private readonly DaqConfig c;
        private readonly long first;
        private readonly List<int> enabled;
        private readonly DateTime date;

        public DaqData(DaqConfig c, long first, int count, DateTime date)
        {
            this.c = c;
            this.first = first;
            Count = count;
            this.date = date;
            enabled = c.EnabledChannels();
        }

        public int Count { get; private set; }
        public int AnalogChannelsCount { get { return enabled.Count; } }
        public ITime StartTime { get { return this; } }
        public int GetAnalogChannelNumber(int index) { return enabled[index]; }
        public int GetAnalogChannelInput(int index, int timeSlot) { return c.Channel(enabled[index]).TimeSlots[timeSlot].Input; }
        public int UsbFrame { get { return (int)(date.Ticks / TimeSpan.TicksPerMillisecond % 2048); } }
        public uint PcClock { get { return (uint)Environment.TickCount; } }
        public DateTime Date { get { return date; } }

        public ushort[] GetRawData()
        {
            int dio = c.DioConfig.InputEnable ? 1 : 0;
            int size = 2 + (enabled.Count + dio) * SimDaq.Slots;
            ushort[] raw = new ushort[Count * size];
            for (int r = 0; r < Count; r++)
            {
                long record = first + r;
                int b = r * size;
                raw[b] = (ushort)(record >> 16);
                raw[b + 1] = (ushort)record;
                for (int ts = 0; ts < SimDaq.Slots; ts++)
                {
                    int w = b + 2 + (enabled.Count + dio) * ts;
                    for (int k = 0; k < enabled.Count; k++)
                        raw[w + k] = SimDaq.Reading(c, enabled[k], record, ts);
                    if (dio == 1)
                        raw[w + enabled.Count] = SimDaq.DigitalWord(record);
                }
            }
            return raw;
        }
    }

    internal class CycleData : IDaqAcquisitionCycleData
    {
        private readonly DaqConfig c;
        private readonly long record;
        public CycleData(DaqConfig c, long record) { this.c = c; this.record = record; }
        public int Count { get { return SimDaq.Slots; } }
        public IDaqTimeSlotData this[int slot] { get { return new SlotData(c, record, slot); } }

        private class SlotData : IDaqTimeSlotData, IDaqAnalogChannelsData
        {
            private readonly List<int> values = new List<int>();
            private readonly bool[] digital;
            public SlotData(DaqConfig c, long record, int slot)
            {
                foreach (int ch in c.EnabledChannels())
                    values.Add(SimDaq.Reading(c, ch, record, slot));
                if (c.DioConfig.InputEnable)
                {
                    digital = new bool[SimDaq.DioLines];
                    ushort word = SimDaq.DigitalWord(record);
                    for (int b = 0; b < SimDaq.DioLines; b++)
                        digital[b] = (word & (1 << b)) != 0;
                }
            }
            public IDaqAnalogChannelsData AnalogChannels { get { return this; } }
            public bool[] DigitalInputs { get { return digital; } }
            public int Count { get { return values.Count; } }
            public int this[int index] { get { return values[index]; } }
        }
    }
}
