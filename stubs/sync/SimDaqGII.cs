// Stand-in for the DAQ-2500X GII analog module (a device), as the sync server gives it: 4 analog
// channels of 4 inputs (+-10 V, gains 1/2/4/8), each with 4 time slots; the clock and start of
// SimSyncModule. Input i of channel c carries a sine of (i+1) V at (c+1) kHz, as on the DAQ-2500X
// stand-in; a differential slot reads input i less input i+2. Sample k is taken k * SamplePeriod
// after the start; each channel takes it through its time slot k mod 4, at that slot's input and
// gain, clipped to the gain's range and read as 16 bits (0 = -range, 65536 = +range). GetData
// hands out one record of 6 words a sample: k (low word, high word), then the reading of channels
// 0 to 3.
using System;

namespace ixtabex_com.sync
{
    public class SimDaqGII : SimSyncModule, IDaq
    {
        public const int ProductId = 0xFB13;
        public const int Channels = 4, Inputs = 4, Slots = 4;
        public const double VoltageMax = hsi.SimDaq.VoltageMax;

        private readonly SimDaqChannel[] channels = new SimDaqChannel[Channels];
        private uint runPeriod;                            // the sample period of the run
        private DaqAnalogChannelTimeSlot[][] runSlots;    // the time slots of the run, per channel
        private long sent;                                 // samples already made

        public SimDaqGII(string serial) : base(serial)
        {
            for (int c = 0; c < Channels; c++)
                channels[c] = new SimDaqChannel();
            SamplePeriod = 100000;
        }

        public IDaqAnalogChannel[] AnalogChannelList { get { return channels; } }
        public uint SamplePeriod { get; set; }

        protected override void Started()
        {
            runPeriod = SamplePeriod;
            runSlots = new DaqAnalogChannelTimeSlot[Channels][];
            for (int c = 0; c < Channels; c++)
            {
                runSlots[c] = new DaqAnalogChannelTimeSlot[Slots];
                for (int s = 0; s < Slots; s++)
                {
                    DaqAnalogChannelTimeSlot slot = channels[c].TimeSlotList[s];
                    runSlots[c][s] = new DaqAnalogChannelTimeSlot { Input = slot.Input, Gain = slot.Gain, Mode = slot.Mode, Filter = slot.Filter };
                }
            }
            sent = 0;
        }

        protected override void Produce(ulong elapsed)
        {
            long made = (long)(elapsed * 10 / runPeriod) + 1;
            for (; sent < made; sent++)
            {
                pending.Enqueue((ushort)sent);
                pending.Enqueue((ushort)(sent >> 16));
                double seconds = sent * (double)runPeriod / 1e9;
                for (int c = 0; c < Channels; c++)
                    pending.Enqueue(Reading(c, runSlots[c][sent % Slots], seconds));
            }
        }

        private static ushort Reading(int channel, DaqAnalogChannelTimeSlot slot, double seconds)
        {
            double volts = hsi.SimDaq.Signal(channel, slot.Input, seconds);
            if (slot.Mode == DaqAnalogChannelTimeSlotMode.TS1)
                volts -= hsi.SimDaq.Signal(channel, slot.Input + 2, seconds);
            return hsi.SimDaq.Raw(volts, slot.Gain);
        }
    }

    /// <summary>One simulated analog channel of the GII.</summary>
    public class SimDaqChannel : IDaqAnalogChannel
    {
        internal static readonly DaqGain[] Gains = Array.ConvertAll(hsi.SimDaq.GainValues, g => new DaqGain((uint)g));
        private readonly DaqAnalogChannelTimeSlot[] slots = new DaqAnalogChannelTimeSlot[SimDaqGII.Slots];

        internal SimDaqChannel()
        {
            Info = new DaqAnalogChannelInfo { VoltageMax = SimDaqGII.VoltageMax, InputListCount = SimDaqGII.Inputs, GainList = Gains };
            for (int s = 0; s < slots.Length; s++)
                slots[s] = new DaqAnalogChannelTimeSlot { Mode = DaqAnalogChannelTimeSlotMode.TS2, Filter = DaqAnalogChannelFilterMode.FilterNone };
        }

        public DaqAnalogChannelInfo Info { get; private set; }
        public DaqAnalogChannelTimeSlot[] TimeSlotList { get { return slots; } }
    }
}
