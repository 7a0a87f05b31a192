/*
 * Checks how the GPS class decodes receiver type 1 from two sources: the byte stream of a
 * simulated GPS Master Hub, found through a one-line device list, and packets built inside the
 * test. The builders nest. Body8FAB and Body8FAC lay out the fields of the two report kinds, Be
 * reverses each BitConverter field into big-endian order, and Frame wraps a body in DLE framing
 * with byte stuffing. ParseData may receive a stream in pieces. The assertions require a partial
 * packet to be kept across calls, and data to count as valid only once both report kinds have been
 * decoded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using ixtabex_com.sync;
using Modules.MasterHub.Gps;
using Xunit;

namespace Tests
{
    /// <summary>GPS.cs's Trimble receiver over the TSIP library, fed by the simulated GPS hub and by hand-made packets.</summary>
    public class GpsTest
    {
        private static GPS NewTrimble()
        {
            GPS gps = new GPS();
            // SetGPSType returns whether the type was accepted, and type 1 is the one both tests
            // decode with.
            Assert.True(gps.SetGPSType(1));
            return gps;
        }

        [Fact]
        public void SimulatedGpsHubStreamDecodesToFixedPositionAndUtcNow()
        {
            using (DeviceList list = new DeviceList("MH0001GS FB11 - 1"))
            {
                // The serial is the first word of the device list line, so Create finds the
                // simulated hub only while the list is in place.
                IMasterHub hub = (IMasterHub)new ixtabex_com.sync.System().Create("MH0001GS");
                Assert.Equal(DeviceSpeed.HighSpeed, hub.Speed);
                hub.SetRj45PpsSource();
                Assert.Equal(SimMasterHub.PpsInput.Rj45, ((SimMasterHub)hub).PpsSource);
                // Until GpsEnable(true) is called, the hub reports no pulse and GetGpsStream
                // returns null.
                Assert.False(hub.GpsPulsePresent());
                Assert.Null(hub.GetGpsStream());
                hub.GpsEnable(true);
                Assert.True(hub.GpsPulsePresent());
                // The stream is read only after a little over a second with GPS enabled.
                Thread.Sleep(1100);
                byte[] stream = hub.GetGpsStream();
                Assert.NotNull(stream);

                GPS gps = NewTrimble();
                // The length argument tells ParseData how many bytes of the array to use; here it
                // is the whole stream in one call.
                gps.ParseData(stream, stream.Length);
                Assert.True(gps.GpsDataValid);
                // The third argument is the decimal precision of the comparison, so the values
                // must match to nine places.
                Assert.Equal(51.5, gps.LatitudeDeg, 9);
                Assert.Equal(-0.12, gps.LongitudeDeg, 9);
                Assert.Equal(45.0, gps.Altitude, 9);
                Assert.Equal(18, gps.UtcOffset);
                // DateTime is in GPS time, which is ahead of UTC by UtcOffset seconds, so those 18
                // seconds are taken off before comparing with the system clock.
                DateTime utc = gps.DateTime.AddSeconds(-gps.UtcOffset);
                Assert.InRange((DateTime.UtcNow - utc).TotalSeconds, -0.5, 3.0);   // today's UTC date and time
                // GPS time counts weeks of 604800 seconds (7 × 24 × 3600) from the GPS epoch, so
                // the week number times that, plus the time of week, must equal the seconds from
                // the epoch to DateTime.
                Assert.Equal((gps.DateTime - new DateTime(1980, 1, 6)).TotalSeconds, gps.GpsWeekNumber * 604800.0 + gps.GpsTimeOfWeek);
                Assert.Contains("Receiver mode: Overdetermined clock", gps.StatusMessages);
                Assert.Contains("Reported time is GPS time", gps.StatusMessages);
                Assert.Empty(gps.ErrorMessages);

                // Writing no lines empties the list, as if the hub were pulled out, and after that
                // both the existing object and a new Create throw COMException.
                list.Write();                                                   // unplugged
                Assert.Throws<COMException>(() => hub.Check());
                Assert.Throws<COMException>(() => new ixtabex_com.sync.System().Create("MH0001GS"));
            }
        }

        [Fact]
        public void TsipStuffedSplitAndCorruptPackets()
        {
            byte[] ab = Frame(Body8FAB(16));            // UTC offset 16 = DLE, sent doubled
            byte[] ac = Frame(Body8FAC(0x0010));        // critical alarm 0x0010 = DLE, sent doubled
            // Body8FAB gives 17 bytes: the id, 4 for time of week, 2 for week, 2 for offset, 6
            // single bytes and 2 for the year. Framing adds 2 at the start and 2 at the end, plus
            // one doubled DLE from the offset's low byte 0x10.
            Assert.Equal(2 + 17 + 1 + 2, ab.Length);

            // Split between the two DLEs of the doubled byte in the 8F-AC packet.
            byte[] both = ab.Concat(ac).ToArray();
            // The 8F-AC body starts 2 bytes into its frame. The id and seven mode bytes come
            // first, so the alarm field's low byte 0x10 is body byte 9. The cut therefore falls
            // just past it, and both[cut] is its stuffed copy.
            int cut = ab.Length + 2 + 9 + 1;
            Assert.Equal(0x10, both[cut - 1]);
            Assert.Equal(0x10, both[cut]);
            GPS gps = NewTrimble();
            // The first call ends inside the 8F-AC, so only the 8F-AB is complete and the data is
            // not yet valid. The held partial bytes must be joined with the rest on the next call.
            gps.ParseData(both, cut);
            Assert.False(gps.GpsDataValid);
            byte[] rest = both.Skip(cut).ToArray();
            gps.ParseData(rest, rest.Length);
            Assert.True(gps.GpsDataValid);
            Assert.Equal(16, gps.UtcOffset);
            Assert.Equal(2400, gps.GpsWeekNumber);
            Assert.Equal(345618u, gps.GpsTimeOfWeek);
            Assert.Equal(new DateTime(2026, 4, 3, 12, 0, 18), gps.DateTime);
            Assert.Equal(0.6, gps.LatitudeRad);
            Assert.Equal(-0.002, gps.LongitudeRad);
            Assert.Equal(123.0, gps.Altitude);
            // The whole error list is compared, so the alarm value 0x0010 must yield this one
            // message and no other.
            Assert.Equal(new[] { "Oscillator control voltage at rail" }, gps.ErrorMessages);
            Assert.Contains("PPS offset: " + 1.5f.ToString("0.0") + " ns", gps.StatusMessages);
            Assert.Contains("Temperature: " + 41.5f.ToString("0.0") + " degC", gps.StatusMessages);

            // An 8F-AB whose DLE ETX was lost runs into an 8F-AC: both are dropped and the stored
            // packets forgotten, so data is valid again only when both kinds came anew.
            gps.ClearValid();
            // Dropping the last two bytes removes the 8F-AB's DLE ETX, so its bytes run straight
            // into the 8F-AC frame.
            byte[] corrupt = ab.Take(ab.Length - 2).Concat(ac).ToArray();
            gps.ParseData(corrupt, corrupt.Length);
            Assert.False(gps.GpsDataValid);
            gps.ParseData(ab, ab.Length);
            Assert.False(gps.GpsDataValid);
            // The body is cut to 40 of its 68 bytes. It is framed correctly but too short, so it
            // must not count as an 8F-AC.
            byte[] shortAc = Frame(Body8FAC(0).Take(40).ToArray());
            gps.ParseData(shortAc, shortAc.Length);
            Assert.False(gps.GpsDataValid);
            gps.ParseData(ac, ac.Length);
            Assert.True(gps.GpsDataValid);
        }

        /// <summary>DLE 0x8F body DLE ETX, each DLE in the body doubled.</summary>
        private static byte[] Frame(byte[] body)
        {
            // Every 0x10 in the body is followed by a second one, so a data byte cannot be read as
            // the DLE of a framing pair. DLE ETX ends the frame.
            List<byte> f = new List<byte> { 0x10, 0x8F };
            foreach (byte b in body)
            {
                f.Add(b);
                if (b == 0x10)
                    f.Add(0x10);
            }
            f.Add(0x10);
            f.Add(0x03);
            return f.ToArray();
        }

        private static byte[] Body8FAB(short utcOffset)
        {
            List<byte> b = new List<byte> { 0xAB };
            // The test's expected time of week 345618 and week 2400 come from these fields.
            Be(b, BitConverter.GetBytes(345618u));      // time of week
            Be(b, BitConverter.GetBytes((ushort)2400)); // week
            Be(b, BitConverter.GetBytes(utcOffset));
            b.AddRange(new byte[] { 0, 18, 0, 12, 3, 4 });   // flags, s, min, h, day, month
            Be(b, BitConverter.GetBytes((ushort)2026));
            return b.ToArray();
        }

        private static byte[] Body8FAC(ushort criticalAlarms)
        {
            // After the 0xAC id come seven single bytes, which is why the critical alarm bytes sit
            // at body offsets 8 and 9.
            List<byte> b = new List<byte> { 0xAC, 7, 0, 100, 0, 0, 0, 0 };   // modes, survey, holdover
            Be(b, BitConverter.GetBytes(criticalAlarms));
            b.AddRange(new byte[] { 0, 0, 0, 0, 0, 0 });   // minor alarms, decoding, activity, spares
            Be(b, BitConverter.GetBytes(1.5f));         // PPS offset
            Be(b, BitConverter.GetBytes(0.25f));        // 10 MHz offset
            Be(b, BitConverter.GetBytes(0x8000u));      // DAC value
            Be(b, BitConverter.GetBytes(0.0f));         // DAC voltage
            Be(b, BitConverter.GetBytes(41.5f));        // temperature
            Be(b, BitConverter.GetBytes(0.6));
            Be(b, BitConverter.GetBytes(-0.002));
            Be(b, BitConverter.GetBytes(123.0));
            b.AddRange(new byte[8]);
            return b.ToArray();
        }

        /// <summary>Appends a little-endian field big-endian.</summary>
        private static void Be(List<byte> b, byte[] field)
        {
            // Reversing the array turns the little-endian layout that BitConverter gives on the
            // test platform into the big-endian order of the packet fields.
            b.AddRange(field.Reverse());
        }
    }
}
