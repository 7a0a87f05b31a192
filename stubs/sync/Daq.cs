// Stand-in for the sync server library's DAQ-2500X GII types (namespace ixtabex_com.sync): the
// analog module the server hands out for a DAQ-2500X GII serial. The simulated module is
// SimDaqGII.cs.
namespace ixtabex_com.sync
{
    /// <summary>Time-slot input mode: TS1 differential, TS2 single-ended.</summary>
    public enum DaqAnalogChannelTimeSlotMode { TS1, TS2 }
    public enum DaqAnalogChannelFilterMode { FilterActive, FilterNone }

    public class DaqGain
    {
        public DaqGain(uint value) { Value = value; }
        public uint Value { get; private set; }
    }

    /// <summary>Factory data of an analog channel.</summary>
    public class DaqAnalogChannelInfo
    {
        public double VoltageMax { get; set; }
        public int InputListCount { get; set; }
        public DaqGain[] GainList { get; set; }
    }

    /// <summary>One time slot of a channel: which input it samples, at which gain (an index of
    /// GainList), in which mode, filtered or not.</summary>
    public class DaqAnalogChannelTimeSlot
    {
        public byte Input { get; set; }
        public byte Gain { get; set; }
        public DaqAnalogChannelTimeSlotMode Mode { get; set; }
        public DaqAnalogChannelFilterMode Filter { get; set; }
    }

    public interface IDaqAnalogChannel
    {
        DaqAnalogChannelInfo Info { get; }
        DaqAnalogChannelTimeSlot[] TimeSlotList { get; }
    }

    public interface IDaq
    {
        IDaqAnalogChannel[] AnalogChannelList { get; }
        DeviceSpeed Speed { get; }
        /// <summary>Time between samples, ns.</summary>
        uint SamplePeriod { get; set; }
        /// <summary>The clock, in 10 ns ticks.</summary>
        ulong GetCurrentTime();
        /// <summary>Locks the module's clock to the Master Hub's.</summary>
        void Sync(IMasterHub masterHub, IProgress owner);
        bool InSync { get; }
        bool IsPowerOn { get; }
        void Start();
        /// <summary>Starts when the clock reaches the10NsTick.</summary>
        void PostponedStart(ulong the10NsTick);
        void Stop();
        /// <summary>Copies up to nBytes bytes of the sample stream into buffer; nBytes gives back the count.</summary>
        void GetData(ref byte[] buffer, ref uint nBytes);
    }
}
