/*
 * Runs the built console programs on a simulated bus set up by DeviceList, feeds their standard
 * input and checks what they print and the files they write. Each DeviceList entry reads as
 * serial, product id, parent serial (or -) and port, the fields SimBus arranges into hubs and
 * ports. SampleReaderProgram is given a serial and then an Enter to quit; DaqRecorder is given
 * only the closing Enter.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>002 SampleReaderProgram and 003 DaqRecorder, run as a user runs them, on the DAQ engine stand-in.</summary>
    public class ConsoleProgramsTest
    {
        [Fact]
        public void SampleReaderPrintsFourHundredCalibratedSlots()
        {
            using (DeviceList list = new DeviceList("DX0042 F201 - 1"))
            {
                string output = list.Run(DeviceList.BuildFile("SampleReaderProgram.exe"), "DX0042\n\n");
                Assert.Contains("Connected modules:- DX0042", output);
                // Only lines carrying a time are sample rows. The 400 rows are 100 counter values
                // times four slots.
                string[] rows = output.Split('\n').Where(l => l.Contains("Time (ns): ")).ToArray();
                Assert.Equal(400, rows.Length);
                // slot times follow counter * period + slot * period / 4
                Assert.Contains("Time (ns): 25000, ", rows[1]);
                // With a period of 100,000 ns, row 1 is counter 0, slot 1: 0 + 100,000 / 4 =
                // 25,000. Row 399 is counter 99, slot 3: 9,900,000 + 75,000 = 9,975,000.
                Assert.Contains("Time (ns): 9975000, ", rows[399]);
                // the values are volts, not raw counts: within +-10 V and not all zero
                double[] volts = rows.SelectMany(r => r.Substring(r.IndexOf(", ") + 2).Split(',')).Select(v => double.Parse(v.Trim())).ToArray();
                // The values of each row follow the first ", " after the time and are split on
                // commas, so every cell of all 400 rows is range-checked.
                Assert.All(volts, v => Assert.InRange(v, -10.0, 10.0));
                // At least one reading larger than 0.5 V in size keeps a block of zeros from
                // passing the range check.
                Assert.Contains(volts, v => Math.Abs(v) > 0.5);
                Assert.Contains("Finished, press Enter to quit.", output);
            }
        }

        [Fact]
        public void SampleReaderReportsAnUnknownSerial()
        {
            using (DeviceList list = new DeviceList("DX0042 F201 - 1"))
            {
                // An unknown serial prints the exception and no samples, and the program still
                // reaches its closing prompt.
                string output = list.Run(DeviceList.BuildFile("SampleReaderProgram.exe"), "NOPE\n\n");
                Assert.Contains("COMException", output);
                Assert.DoesNotContain("Time (ns): ", output);
                Assert.Contains("Finished, press Enter to quit.", output);
            }
        }

        [Fact]
        public void DaqRecorderWritesBothSetUps()
        {
            using (DeviceList list = new DeviceList("MH0009GS FB11 - 1", "DX0043 F201 MH0009GS 2"))
            {
                // The file names come from the module serial and the set-up number. Old copies are
                // deleted so the reads below can only see this run's output.
                string first = DeviceList.BuildFile("DX0043_1.csv"), second = DeviceList.BuildFile("DX0043_2.csv");
                File.Delete(first);
                File.Delete(second);
                string output = list.Run(DeviceList.BuildFile("DaqRecorder.exe"), "\n");
                Assert.Contains("Connected module:- DX0043", output);

                string[] one = File.ReadAllLines(first);
                Assert.Equal("Time (ns),Chan0/Inp0,Chan1/Inp0,Chan2/Inp0,Chan3/Inp0,", one[0]);
                Assert.Equal(401, one.Length);
                // The header ends in a comma, so the rows do too, and the empty last cell is not
                // counted. Five cells are the time and the four channels.
                Assert.All(one.Skip(1), row => Assert.Equal(5, row.Split(',').Count(c => c.Length > 0)));

                string[] two = File.ReadAllLines(second);
                Assert.Equal("Time (ns),Chan0/Inp0,Chan1/Inp0,Chan1/Inp1,Chan2/Inp0,Chan2/Inp1,Chan2/Inp2,Chan2/Inp3,", two[0]);
                Assert.Equal(401, two.Length);
                // slot 1 samples channel 1 input 1 and channel 2 input 1, so those cells are filled there only
                string[] slot1 = two[2].Split(',');
                // two[2] is the row of slot 1. Its cells are: 0 time, 1 Chan0/Inp0, 2 Chan1/Inp0,
                // 3 Chan1/Inp1, 4 Chan2/Inp0, 5 Chan2/Inp1.
                Assert.Equal("25000", slot1[0]);
                Assert.Equal("", slot1[2]);
                Assert.NotEqual("", slot1[3]);
                Assert.NotEqual("", slot1[5]);
                Assert.Equal("", slot1[4]);
                // Deleted again so a later run starts without them.
                File.Delete(first);
                File.Delete(second);
            }
        }

        [Fact]
        public void DaqRecorderEndsWithNoModule()
        {
            // A Master Hub alone has no module on its ports, so the recorder stops at its
            // no-module prompt.
            using (DeviceList list = new DeviceList("MH0009GS FB11 - 1"))
            {
                string output = list.Run(DeviceList.BuildFile("DaqRecorder.exe"), "\n");
                Assert.Contains("No modules found, press enter to quit.", output);
                Assert.DoesNotContain("Connected module", output);
            }
        }
    }
}
