// Stand-in for the sync server library's Legato types (namespace ixtabex_com.sync and its private
// part ixtabex_com.sync.@private): the timing I/O module with 5 channels that the server hands out
// for a Legato serial. The simulated module is SimLegato.cs.
namespace ixtabex_com.sync
{
    /// <summary>Channel direction. Input/Output are the same values under their other spelling.</summary>
    public enum LegatoIo { input, output, Input = input, Output = output }
    /// <summary>Channel time base.</summary>
    public enum LegatoTick { tns10 }
    public enum LegatoLedColor { Off, Red, Green, Orange }
    /// <summary>Channel connector: BNC loops an output back through another channel, Probe measures
    /// in place. MU100edgePORT and MU100PRO are the same two kinds under their other names.</summary>
    public enum LegatoChannelConnectionType { BNC, RJ45, Probe, MU100edgePORT = BNC, MU100PRO = Probe }
    public enum LegatoInputProtection { none, installed }

    /// <summary>Factory data of one channel; delays in seconds.</summary>
    public class LegatoChannelInfo
    {
        public LegatoChannelInfo(LegatoChannelConnectionType connectionType, double txDelay, double rxDelay)
        {
            ConnectionType = connectionType;
            TxDelay = txDelay;
            RxDelay = rxDelay;
        }
        public LegatoChannelConnectionType ConnectionType { get; private set; }
        public double TxDelay { get; private set; }
        public double RxDelay { get; private set; }
    }

    /// <summary>Input threshold range, volts.</summary>
    public class LegatoVoltageRange
    {
        public LegatoVoltageRange(double min, double max) { Min = min; Max = max; }
        public double Min { get; private set; }
        public double Max { get; private set; }
    }

    /// <summary>Factory data of the module: memory sizes in MBit, protection, channels.</summary>
    public class LegatoInfo
    {
        public int FlashSize { get; set; }
        public int Sram1 { get; set; }
        public int Sram2 { get; set; }
        public LegatoInputProtection InputProtection { get; set; }
        public LegatoVoltageRange ChannelVoltage { get; set; }
        public LegatoChannelInfo[] ChannelList { get; set; }
    }

    public interface ILegatoChannel
    {
        LegatoChannelInfo Info { get; }
        LegatoLedColor Led { get; set; }
        LegatoIo Io { get; set; }
        LegatoTick Tick { get; set; }
        /// <summary>Input threshold, volts.</summary>
        double Voltage { get; set; }
        /// <summary>Static output level.</summary>
        bool OutputStatus { get; set; }
        /// <summary>Run words (bit 15 set, bit 14 the level, bits 13..0 the length in ticks) played
        /// from the start; loopBack plays them again and again.</summary>
        void SetOutputPattern(ushort[] words, bool loopBack);
        /// <summary>Delay of a pulse sent on this channel and received on rx, seconds.</summary>
        double MeasureTxRxDelay(ILegatoChannel rx, IProgress owner);
        /// <summary>Output delay, seconds.</summary>
        double Delay { get; set; }
    }

    public interface ILegato
    {
        DeviceSpeed Speed { get; }
        LegatoInfo Info { get; }
        ILegatoChannel[] ChannelList { get; }
        /// <summary>The clock, in 10 ns ticks.</summary>
        ulong GetCurrentTime();
        /// <summary>Locks the module's clock to the Master Hub's.</summary>
        void Sync(IMasterHub masterHub, IProgress owner);
        bool InSync { get; }
        bool IsPowerOn { get; }
        bool IsFrontButtonPressed { get; }
        void Start();
        /// <summary>Starts when the clock reaches the10NsTick.</summary>
        void PostponedStart(ulong the10NsTick);
        void Stop();
        /// <summary>Copies up to nBytes bytes of the input stream into buffer; nBytes gives back the count.</summary>
        void GetData(ref byte[] buffer, ref uint nBytes);
    }
}

namespace ixtabex_com.sync.@private
{
    /// <summary>I/O measurement mode: normal (IoMeasureSync), or the I/O control disconnected for demonstrations.</summary>
    public enum LegatoIoMeasurement { IoMeasureSync, IoCtrlDisconnected }

    /// <summary>The module's low-level side, reached by casting the ILegato object.</summary>
    public interface ILegato { ILegatoIo Io { get; } }

    public interface ILegatoIo
    {
        fiberbyte_com.fx2.IDevice Fx2Device { get; }
        fiberbyte_com.fx2.Slave Fx2Slave { get; }
        LegatoIoMeasurement IoMeasurement { get; set; }
    }
}
