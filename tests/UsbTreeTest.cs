/*
 * Runs the built UsbTreeExample program against a simulated bus twice: once to print the tree, and
 * once with --watch to report a module plugged in while it runs. The first test compares the
 * indented tree lines exactly; the second reads standard output asynchronously and polls it with
 * WaitFor.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>The 004 example (UsbTreeExample) run as a user runs it, on the USB stand-in.</summary>
    public class UsbTreeTest
    {
        [Fact]
        public void ExamplePrintsTheMasterHubWithItsModules()
        {
            using (DeviceList list = new DeviceList("DX0051 F201 - 1", "MH0051GS FB11 - 2", "LG0051 FB12 MH0051GS 2", "DQ0051 FB13 MH0051GS 4"))
            {
                // Splitting on '\n' and trimming '\r' gives the same lines whether the program
                // ends lines with CRLF or LF; only lines starting with two spaces, the tree rows,
                // are kept, each level indenting two more.
                string[] lines = list.Run(DeviceList.BuildFile("UsbTreeExample.exe"), "").Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
                string[] tree = lines.Where(l => l.StartsWith("  ")).ToArray();
                Assert.Equal(new[]
                {
                    "  root  (USB Root Hub)",
                    "    vid 0ED5 pid F201 serial DX0051  (DAQ-2500X)",
                    "    vid 0ED5 pid FB11 serial MH0051GS  (Master Hub)",
                    "      vid 0ED5 pid FB12 serial LG0051  (Legato)",
                    "      vid 0ED5 pid FB13 serial DQ0051  (DAQ-2500X GII)"
                }, tree);
            }
        }

        [Fact]
        public void ExampleWatchPrintsAPluggedModule()
        {
            using (DeviceList list = new DeviceList("MH0052GS FB11 - 1"))
            {
                ProcessStartInfo psi = list.Program(DeviceList.BuildFile("UsbTreeExample.exe"), "--watch");
                StringBuilder output = new StringBuilder();
                using (Process p = Process.Start(psi))
                {
                    // OutputDataReceived runs on another thread, so its appends and WaitFor's
                    // reads share the lock on output.
                    p.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
                    p.BeginOutputReadLine();
                    try
                    {
                        Assert.True(WaitFor(output, "Watching for USB changes"), output.ToString());
                        // Writing the list again with a Legato on hub port 3 plugs it in; the
                        // six-space line expected next is a module one level below the hub.
                        list.Write("MH0052GS FB11 - 1", "LG0052 FB12 MH0052GS 3");
                        Assert.True(WaitFor(output, "\n      vid 0ED5 pid FB12 serial LG0052"), output.ToString());
                    }
                    finally
                    {
                        if (!p.HasExited)
                            p.Kill();
                        // the output reader ends before the process's pipes are closed by Dispose
                        p.WaitForExit();
                    }
                }
            }
        }

        /// <summary>
        /// Polls up to 300 times at 100 ms, about 30 s in all, returning true as soon as text
        /// appears in the collected output.
        /// </summary>
        private static bool WaitFor(StringBuilder output, string text)
        {
            for (int i = 0; i < 300; i++)
            {
                lock (output)
                {
                    if (output.ToString().Contains(text))
                        return true;
                }
                Thread.Sleep(100);
            }
            return false;
        }
    }
}
