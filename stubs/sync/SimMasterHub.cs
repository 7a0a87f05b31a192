// Stand-in for the Master Hub module (a device), as the sync server gives it: a High-Speed USB hub
// with the sync clock, a PPS input (BNC or RJ45) and, on a GPS hub (serial containing "GS"), a
// Trimble Thunderbolt receiver. While GPS is enabled the receiver sends, each second of the PC's
// UTC clock, one TSIP 0x8F-AB (time) and one 0x8F-AC (status, position) packet for a fixed
// position; GetGpsStream hands out the bytes sent since the last call.
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace ixtabex_com.sync
{
    public class SimMasterHub : IMasterHub
    {
        public const int ProductId = 0xFB11;
        public enum PpsInput { Bnc, Rj45 }

        /// <summary>The receiver's fixed position: 51.5 deg N, 0.12 deg W, 45 m.</summary>
        public const double LatitudeDeg = 51.5, LongitudeDeg = -0.12, AltitudeM = 45.0;
        /// <summary>GPS - UTC, seconds.</summary>
        public const short UtcOffset = 18;
        private const int MaxSecondsPerRead = 10;   // a late read gets only the latest seconds
        // TSIP framing and packet codes, as the protocol library reads them.
        private const byte DLE = ixtabex_com.trimble.SystemClass.DLE, ETX = ixtabex_com.trimble.SystemClass.ETX;
        private static readonly global::System.DateTime GpsEpoch = new global::System.DateTime(1980, 1, 6, 0, 0, 0, global::System.DateTimeKind.Utc);

        private readonly string serial;
        private readonly bool isGps;
        private readonly Stopwatch clock = Stopwatch.StartNew();
        private bool gpsEnabled;
        private long lastSecond;                  // the last UTC second whose packets were handed out

        public SimMasterHub(string serial)
        {
            this.serial = serial;
            isGps = serial.Contains("GS");
            PpsSource = PpsInput.Bnc;
        }

        /// <summary>The PPS input last chosen.</summary>
        public PpsInput PpsSource { get; private set; }

        public DeviceSpeed Speed { get { return DeviceSpeed.HighSpeed; } }

        public void Check()
        {
            if (Stubs.SimDevices.Find(serial) == null)
                throw new COMException("Master Hub '" + serial + "' does not answer.", unchecked((int)0x80004005));
        }

        public ulong GetCurrentTime() { return TenNsTicks(clock); }

        /// <summary>A stopwatch's time in 10 ns ticks.</summary>
        internal static ulong TenNsTicks(Stopwatch clock)
        {
            long ticks = clock.ElapsedTicks, freq = Stopwatch.Frequency;
            return (ulong)(ticks / freq * 100000000L + ticks % freq * 100000000L / freq);
        }

        public void GpsEnable(bool enable)
        {
            if (enable && !gpsEnabled)
                lastSecond = UtcSecond();
            gpsEnabled = enable;
        }

        public bool GpsPulsePresent() { return isGps && gpsEnabled; }

        public void SetBncPpsSource() { PpsSource = PpsInput.Bnc; }
        public void SetRj45PpsSource() { PpsSource = PpsInput.Rj45; }

        public byte[] GetGpsStream()
        {
            if (!isGps || !gpsEnabled)
                return null;
            long now = UtcSecond();
            if (now <= lastSecond)
                return null;
            List<byte> stream = new List<byte>();
            for (long s = global::System.Math.Max(lastSecond + 1, now - MaxSecondsPerRead + 1); s <= now; s++)
            {
                global::System.DateTime utc = new global::System.DateTime(s * global::System.TimeSpan.TicksPerSecond, global::System.DateTimeKind.Utc);
                Frame(stream, ixtabex_com.trimble.SystemClass.Id8F, Packet8FAB(utc));
                Frame(stream, ixtabex_com.trimble.SystemClass.Id8F, Packet8FAC(utc));
            }
            lastSecond = now;
            return stream.ToArray();
        }

        private static long UtcSecond()
        {
            return global::System.DateTime.UtcNow.Ticks / global::System.TimeSpan.TicksPerSecond;
        }

        /// <summary>Primary timing: GPS time of the second (flags 0: GPS time, PPS on GPS time,
        /// time set, UTC info available, time from GPS).</summary>
        private static List<byte> Packet8FAB(global::System.DateTime utc)
        {
            global::System.DateTime gps = utc.AddSeconds(UtcOffset);
            long gpsSeconds = (long)(gps - GpsEpoch).TotalSeconds;
            List<byte> p = new List<byte>();
            p.Add(ixtabex_com.trimble.SystemClass.SubAB);
            Put32(p, (uint)(gpsSeconds % 604800));
            Put16(p, (ushort)(gpsSeconds / 604800));
            Put16(p, (ushort)UtcOffset);
            p.Add(0);
            p.Add((byte)gps.Second);
            p.Add((byte)gps.Minute);
            p.Add((byte)gps.Hour);
            p.Add((byte)gps.Day);
            p.Add((byte)gps.Month);
            Put16(p, (ushort)gps.Year);
            return p;
        }

        /// <summary>Supplemental timing: a locked receiver in overdetermined-clock mode, no alarms,
        /// small offsets and a slowly varying temperature, the fixed position.</summary>
        private static List<byte> Packet8FAC(global::System.DateTime utc)
        {
            double t = (utc - GpsEpoch).TotalSeconds;
            List<byte> p = new List<byte>();
            p.Add(ixtabex_com.trimble.SystemClass.SubAC);
            p.Add(7);                                   // receiver mode: overdetermined clock
            p.Add(0);                                   // disciplining mode: normal
            p.Add(100);                                 // self-survey progress, %
            Put32(p, 0);                                // holdover duration, s
            Put16(p, 0);                                // critical alarms
            Put16(p, 0);                                // minor alarms
            p.Add(0);                                   // GPS decoding status: doing fixes
            p.Add(0);                                   // disciplining activity: phase locking
            p.Add(0);                                   // spare status 1
            p.Add(0);                                   // spare status 2
            PutSingle(p, (float)(2.0 * global::System.Math.Sin(t / 60.0)));        // PPS offset, ns
            PutSingle(p, (float)(0.01 * global::System.Math.Cos(t / 60.0)));       // 10 MHz offset, ppb
            Put32(p, 0x8000);                           // DAC value
            PutSingle(p, 0.0f);                         // DAC voltage, V
            PutSingle(p, (float)(40.0 + 0.5 * global::System.Math.Sin(t / 600.0)));  // temperature, degC
            PutDouble(p, LatitudeDeg * global::System.Math.PI / 180.0);
            PutDouble(p, LongitudeDeg * global::System.Math.PI / 180.0);
            PutDouble(p, AltitudeM);
            for (int i = 0; i < 8; i++)
                p.Add(0);                               // spare
            return p;
        }

        /// <summary>DLE id body DLE ETX, each DLE in the body doubled.</summary>
        private static void Frame(List<byte> stream, byte id, List<byte> body)
        {
            stream.Add(DLE);
            stream.Add(id);
            foreach (byte b in body)
            {
                stream.Add(b);
                if (b == DLE)
                    stream.Add(DLE);
            }
            stream.Add(DLE);
            stream.Add(ETX);
        }

        private static void Put16(List<byte> p, ushort v)
        {
            p.Add((byte)(v >> 8));
            p.Add((byte)v);
        }

        private static void Put32(List<byte> p, uint v)
        {
            Put16(p, (ushort)(v >> 16));
            Put16(p, (ushort)v);
        }

        private static void PutSingle(List<byte> p, float v)
        {
            Put32(p, global::System.BitConverter.ToUInt32(global::System.BitConverter.GetBytes(v), 0));
        }

        private static void PutDouble(List<byte> p, double v)
        {
            ulong bits = (ulong)global::System.BitConverter.DoubleToInt64Bits(v);
            Put32(p, (uint)(bits >> 32));
            Put32(p, (uint)bits);
        }
    }
}
