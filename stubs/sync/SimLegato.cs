// Stand-in for the Legato timing I/O module (a device), as the sync server gives it: 5 BNC
// channels, each with internal Tx and Rx delays of its own and a cable whose delay
// MeasureTxRxDelay adds to them; the clock and start of SimSyncModule; the FPGA side of Fx2.cs.
// After a start, input channel c sees a square wave of (c+1) kHz, high for the first half period.
// GetData hands out the stream for the time since the start: the data-start token 0x8001, then for
// each input channel its marker 0x8008+c and run words (bit 15 set, bit 14 the level, bits 13..0
// the length in ticks) for each whole run. The first word after the data-start token is the word
// that was in the pipeline, which the reader discards. Output channels keep the pattern words,
// initial state, LED and delay they are given.
using System;

namespace ixtabex_com.sync
{
    public class SimLegato : SimSyncModule, ILegato, @private.ILegato, @private.ILegatoIo
    {
        public const int ProductId = 0xFB12;
        public const int Channels = 5;
        private const ushort DataStart = 0x8001, ChannelMarker0 = 0x8008, RunWord = 0x8000, HighLevel = 0x4000;
        private const ulong MaxRun = 0x3FFF, ShortestRun = 16;   // a run word 0x8001..0x800F would read as a token

        private readonly SimLegatoChannel[] channels = new SimLegatoChannel[Channels];
        private readonly LegatoInfo info;
        private readonly fiberbyte_com.fx2.SimFx2 fx2;
        private readonly fiberbyte_com.fx2.Slave slave;
        private bool dataStartSent;
        private readonly long[] edgesSent = new long[Channels];   // square-wave edges already handed out, per channel

        public SimLegato(string serial) : base(serial)
        {
            LegatoChannelInfo[] channelInfo = new LegatoChannelInfo[Channels];
            for (int c = 0; c < Channels; c++)
            {
                channelInfo[c] = new LegatoChannelInfo(LegatoChannelConnectionType.BNC, (1.5 + 0.1 * c) * 1e-9, (2.0 + 0.2 * c) * 1e-9);
                channels[c] = new SimLegatoChannel(channelInfo[c], (5.0 + c) * 1e-9);
            }
            info = new LegatoInfo
            {
                FlashSize = 16,
                Sram1 = 4,
                Sram2 = 4,
                InputProtection = LegatoInputProtection.installed,
                ChannelVoltage = new LegatoVoltageRange(0.0, 5.0),
                ChannelList = channelInfo
            };
            fx2 = new fiberbyte_com.fx2.SimFx2(serial);
            slave = new fiberbyte_com.fx2.Slave(new fiberbyte_com.fx2.SimInSync(GetCurrentTime));
        }

        public LegatoInfo Info { get { return info; } }
        public ILegatoChannel[] ChannelList { get { return channels; } }
        public bool IsFrontButtonPressed { get { return false; } }

        public @private.ILegatoIo Io { get { return this; } }
        public fiberbyte_com.fx2.IDevice Fx2Device { get { return fx2; } }
        public fiberbyte_com.fx2.Slave Fx2Slave { get { return slave; } }
        public @private.LegatoIoMeasurement IoMeasurement { get; set; }

        protected override void Started()
        {
            Array.Clear(edgesSent, 0, Channels);
            dataStartSent = false;
        }

        /// <summary>Tick of edge k of channel c's square wave of (c+1) kHz, from the start.</summary>
        private static ulong Edge(int c, long k)
        {
            return (ulong)k * 50000UL / (ulong)(c + 1);
        }

        /// <summary>Queues the whole runs of each input channel that ended by now.</summary>
        protected override void Produce(ulong elapsed)
        {
            for (int c = 0; c < Channels; c++)
            {
                if (channels[c].Io != LegatoIo.input || Edge(c, edgesSent[c] + 1) > elapsed)
                    continue;
                if (!dataStartSent)
                {
                    pending.Enqueue(DataStart);
                    pending.Enqueue((ushort)(ChannelMarker0 + c));
                    pending.Enqueue(0);                      // the pipeline word
                    dataStartSent = true;
                }
                else
                    pending.Enqueue((ushort)(ChannelMarker0 + c));
                for (long k = edgesSent[c]; Edge(c, k + 1) <= elapsed; k++)
                {
                    ushort level = k % 2 == 0 ? HighLevel : (ushort)0;
                    for (ulong left = Edge(c, k + 1) - Edge(c, k); left > 0; )
                    {
                        ulong run = Math.Min(left, MaxRun);
                        if (left - run > 0 && left - run < ShortestRun)
                            run -= ShortestRun;
                        pending.Enqueue((ushort)(RunWord | level | (int)run));
                        left -= run;
                    }
                    edgesSent[c] = k + 1;
                }
            }
        }
    }

    /// <summary>One simulated Legato channel.</summary>
    public class SimLegatoChannel : ILegatoChannel
    {
        private readonly double cableDelay;

        internal SimLegatoChannel(LegatoChannelInfo info, double cableDelay)
        {
            Info = info;
            this.cableDelay = cableDelay;
        }

        public LegatoChannelInfo Info { get; private set; }
        public LegatoLedColor Led { get; set; }
        public LegatoIo Io { get; set; }
        public LegatoTick Tick { get; set; }
        public double Voltage { get; set; }
        public bool OutputStatus { get; set; }
        public double Delay { get; set; }
        /// <summary>The run words last given, and whether they loop.</summary>
        public ushort[] Pattern { get; private set; }
        public bool PatternLoops { get; private set; }

        public void SetOutputPattern(ushort[] words, bool loopBack)
        {
            Pattern = (ushort[])words.Clone();
            PatternLoops = loopBack;
        }

        /// <summary>This channel's Tx delay, rx's Rx delay and this channel's cable.</summary>
        public double MeasureTxRxDelay(ILegatoChannel rx, IProgress owner)
        {
            SimSyncModule.ReportProgress(owner);
            return Info.TxDelay + rx.Info.RxDelay + cableDelay;
        }
    }
}
