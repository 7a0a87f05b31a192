// Replacement for the TSIP protocol library (namespace ixtabex_com.trimble), the COM server that
// reads the Trimble Thunderbolt's TSIP stream. This is a real replacement: it parses bytes.
// Parse splits a byte stream into packets (DLE <id> <data, DLE doubled> DLE ETX) and may be fed
// a packet in pieces; Decode turns a packet (id byte, then body) into Packet8FAB / Packet8FAC.
// Fields are big-endian as TSIP sends them.
using System;

namespace ixtabex_com.trimble
{
    /// <summary>Told of each packet Parse finds: Id, then Data for each body byte, then End.</summary>
    public interface IParseOutput
    {
        void Id(byte id);
        void Data(byte data);
        void End();
    }

    /// <summary>Told what Decode found.</summary>
    public interface IDecodeOutput
    {
        void PacketUnknown();
        void Packet8FAB(Packet8FAB packet);
        void Packet8FAC(Packet8FAC packet);
    }

    public interface ISystem
    {
        /// <summary>Parses len bytes of buf. A packet may be split over calls.</summary>
        void Parse(IParseOutput output, byte[] buf, int len);
        /// <summary>Decodes one packet: packet[0] is the id, the body follows.</summary>
        void Decode(IDecodeOutput output, byte[] packet, int len);
    }

    /// <summary>0x8F-AB timing flag bits; a clear bit means the first of each pair
    /// (GPS time, PPS on GPS time, time set, UTC info available).</summary>
    [Flags]
    public enum Packet8FABTimingFlag : byte
    {
        Packet8FABTimingFlagMask_GpsTimeIsUtc = 0x01,
        Packet8FABTimingFlagMask_PpsAlignedToGpsTime = 0x02,
        Packet8FABTimingFlagMask_TimeIsSet = 0x04,
        Packet8FABTimingFlagMask_UtcInfoAvailable = 0x08,
    }

    /// <summary>0x8F-AB primary timing packet.</summary>
    public struct Packet8FAB
    {
        public uint TimeOfWeek;      // seconds since the start of the GPS week
        public ushort WeekNumber;
        public short UtcOffset;      // seconds, GPS - UTC
        public Packet8FABTimingFlag TimingFlag;
        public byte Seconds;
        public byte Minutes;
        public byte Hours;
        public byte DayOfMonth;
        public byte Month;
        public ushort Year;
    }

    [Flags]
    public enum Packet8FACCriticalAlarms : ushort
    {
        CriticalAlarmsRomCheck = 0x0001,
        CriticalAlarmsRomChecksumFail = 0x0002,
        CriticalAlarmsPowerFail = 0x0004,
        CriticalAlarmsFpgaFail = 0x0008,
        CriticalAlarmsOscVoltage = 0x0010,
    }

    [Flags]
    public enum Packet8FACMinorAlarms : ushort
    {
        MinorAlarmsTfomHigh = 0x0001,
        MinorAlarmsAntOpen = 0x0002,
        MinorAlarmsAntShorted = 0x0004,
        MinorAlarmsSurveyWarmup = 0x0008,
        MinorAlarmsWarmup = 0x0010,
        MinorAlarmsSurvey = 0x0020,
        MinorAlarmsNoPos = 0x0040,
        MinorAlarmsLeapSecond = 0x0080,
        MinorAlarmsTestMode = 0x0100,
    }

    public enum Packet8FACReceiverMode : byte
    {
        Packet8FACReceiverModeAutomatic = 0,
        Packet8FACReceiverModeSatellite = 1,
        Packet8FACReceiverModeHoriz = 3,
        Packet8FACReceiverModeFullPos = 4,
        Packet8FACReceiverModeDGPSRef = 5,
        Packet8FACReceiverModeClockHold = 6,
        Packet8FACReceiverModeOvedet = 7,
    }

    public enum Packet8FACDiscipliningMode : byte
    {
        Packet8FACDiscipliningModeNormal = 0,
        Packet8FACDiscipliningModePowerup = 1,
        Packet8FACDiscipliningModeAutoHoldover = 2,
        Packet8FACDiscipliningModeManualHoldover = 3,
        Packet8FACDiscipliningModeRecovery = 4,
        Packet8FACDiscipliningModeNotused = 5,
    }

    public enum Packet8FACGpsDecodingStatus : byte
    {
        Packet8FACGpsDecodingStatusDoingFixes = 0x00,
        Packet8FACGpsDecodingStatusNoGpsTime = 0x01,
        Packet8FACGpsDecodingStatusHighPdop = 0x03,
        Packet8FACGpsDecodingStatusNoUsable = 0x08,
        Packet8FACGpsDecodingStatusOneSv = 0x09,
        Packet8FACGpsDecodingStatusTwoSv = 0x0A,
        Packet8FACGpsDecodingStatusThreeSv = 0x0B,
        Packet8FACGpsDecodingStatusBad = 0x0C,
        Packet8FACGpsDecodingStatusTraimReject = 0x10,
    }

    public enum Packet8FACDiscipliningActivity : byte
    {
        Packet8FACDiscipliningActivityPhaseLocking = 0,
        Packet8FACDiscipliningActivityOscWarmup = 1,
        Packet8FACDiscipliningActivityFrequencyLocking = 2,
        Packet8FACDiscipliningActivityPlacingPps = 3,
        Packet8FACDiscipliningActivityInitLoopFilter = 4,
        Packet8FACDiscipliningActivityCompensatingOcxo = 5,
        Packet8FACDiscipliningActivityInactive = 6,
    }

    /// <summary>0x8F-AC supplemental timing packet.</summary>
    public struct Packet8FAC
    {
        public Packet8FACReceiverMode ReceiverMode;
        public Packet8FACDiscipliningMode DiscipliningMode;
        public byte SelfSurveyProgress;          // percent
        public uint HoldoverDuration;            // seconds
        public Packet8FACCriticalAlarms CriticalAlarms;
        public Packet8FACMinorAlarms MinorAlarms;
        public Packet8FACGpsDecodingStatus GpsDecodingStatus;
        public Packet8FACDiscipliningActivity DiscipliningActivity;
        public float PpsOffset;                  // ns
        public float _10MHzOffset;               // ppb
        public uint DacValue;
        public float DacVoltage;                 // V
        public float Temperature;                // degC
        public double Latitude;                  // rad
        public double Longitude;                 // rad
        public double Altitude;                  // m
    }

    /// <summary>The TSIP parser and decoder.</summary>
    public class SystemClass : ISystem
    {
        public const byte DLE = 0x10;
        public const byte ETX = 0x03;
        public const byte Id8F = 0x8F;
        public const byte SubAB = 0xAB;
        public const byte SubAC = 0xAC;
        /// <summary>Packet lengths Decode needs, counting the id and sub-code bytes.</summary>
        public const int Length8FAB = 18, Length8FAC = 69;

        private enum State { Idle, IdleDle, InPacket, InPacketDle }
        private State state = State.Idle;

        public void Parse(IParseOutput output, byte[] buf, int len)
        {
            for (int i = 0; i < len; i++)
            {
                byte b = buf[i];
                switch (state)
                {
                    case State.Idle:
                        if (b == DLE)
                            state = State.IdleDle;
                        break;
                    case State.IdleDle:
                        // DLE ETX ends a packet whose start was missed; DLE DLE is stuffed data of one.
                        if (b == ETX || b == DLE)
                            state = State.Idle;
                        else
                        {
                            output.Id(b);
                            state = State.InPacket;
                        }
                        break;
                    case State.InPacket:
                        if (b == DLE)
                            state = State.InPacketDle;
                        else
                            output.Data(b);
                        break;
                    case State.InPacketDle:
                        if (b == DLE)
                        {
                            output.Data(b);
                            state = State.InPacket;
                        }
                        else if (b == ETX)
                        {
                            output.End();
                            state = State.Idle;
                        }
                        else
                        {
                            // A lone DLE: the packet's end was lost and a new packet starts.
                            output.Id(b);
                            state = State.InPacket;
                        }
                        break;
                }
            }
        }

        public void Decode(IDecodeOutput output, byte[] packet, int len)
        {
            if (packet == null || len < 2 || packet[0] != Id8F)
            {
                output.PacketUnknown();
                return;
            }
            if (packet[1] == SubAB && len >= Length8FAB)
            {
                Packet8FAB p = new Packet8FAB();
                p.TimeOfWeek = U32(packet, 2);
                p.WeekNumber = U16(packet, 6);
                p.UtcOffset = (short)U16(packet, 8);
                p.TimingFlag = (Packet8FABTimingFlag)packet[10];
                p.Seconds = packet[11];
                p.Minutes = packet[12];
                p.Hours = packet[13];
                p.DayOfMonth = packet[14];
                p.Month = packet[15];
                p.Year = U16(packet, 16);
                output.Packet8FAB(p);
            }
            else if (packet[1] == SubAC && len >= Length8FAC)
            {
                Packet8FAC p = new Packet8FAC();
                p.ReceiverMode = (Packet8FACReceiverMode)packet[2];
                p.DiscipliningMode = (Packet8FACDiscipliningMode)packet[3];
                p.SelfSurveyProgress = packet[4];
                p.HoldoverDuration = U32(packet, 5);
                p.CriticalAlarms = (Packet8FACCriticalAlarms)U16(packet, 9);
                p.MinorAlarms = (Packet8FACMinorAlarms)U16(packet, 11);
                p.GpsDecodingStatus = (Packet8FACGpsDecodingStatus)packet[13];
                p.DiscipliningActivity = (Packet8FACDiscipliningActivity)packet[14];
                // packet[15], packet[16]: spare status bytes
                p.PpsOffset = Single(packet, 17);
                p._10MHzOffset = Single(packet, 21);
                p.DacValue = U32(packet, 25);
                p.DacVoltage = Single(packet, 29);
                p.Temperature = Single(packet, 33);
                p.Latitude = Double(packet, 37);
                p.Longitude = Double(packet, 45);
                p.Altitude = Double(packet, 53);
                // packet[61..68]: spare
                output.Packet8FAC(p);
            }
            else
            {
                output.PacketUnknown();
            }
        }

        private static ushort U16(byte[] b, int i)
        {
            return (ushort)((b[i] << 8) | b[i + 1]);
        }

        private static uint U32(byte[] b, int i)
        {
            return ((uint)b[i] << 24) | ((uint)b[i + 1] << 16) | ((uint)b[i + 2] << 8) | b[i + 3];
        }

        private static float Single(byte[] b, int i)
        {
            return BitConverter.ToSingle(BitConverter.GetBytes(U32(b, i)), 0);
        }

        private static double Double(byte[] b, int i)
        {
            return BitConverter.Int64BitsToDouble(((long)U32(b, i) << 32) | U32(b, i + 4));
        }
    }
}
