using System;
using System.Diagnostics;
using System.IO;
using Stubs;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Test helper: a device list of a test's own (SIM_DEVICES), and running a program as a user does.</summary>
    public sealed class DeviceList : IDisposable
    {
        public readonly string Path = System.IO.Path.GetTempFileName();
        private readonly string before = Environment.GetEnvironmentVariable(SimDevices.PathVariable);

        public DeviceList(params string[] lines)
        {
            Write(lines);
            Environment.SetEnvironmentVariable(SimDevices.PathVariable, Path);
        }

        public void Write(params string[] lines) { File.WriteAllLines(Path, lines); }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable(SimDevices.PathVariable, before);
            File.Delete(Path);
        }

        /// <summary>Runs a program of the build under Mono with this list, types the input, returns what it printed.</summary>
        public string Run(string exe, string input)
        {
            ProcessStartInfo psi = Program(exe, "");
            psi.RedirectStandardInput = true;
            using (Process p = Process.Start(psi))
            {
                p.StandardInput.Write(input);
                p.StandardInput.Close();
                string output = p.StandardOutput.ReadToEnd();
                if (!p.WaitForExit(60000))
                    p.Kill();
                return output;
            }
        }

        /// <summary>How to start a program of the build under Mono with this list, its output redirected.</summary>
        public ProcessStartInfo Program(string exe, string arguments)
        {
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = System.IO.Path.GetDirectoryName(exe)
            };
            psi.EnvironmentVariables[SimDevices.PathVariable] = Path;
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            return psi;
        }

        /// <summary>Runs the WinForms message loop until done() or the time is up.</summary>
        public static bool Pump(Func<bool> done, int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done() && DateTime.Now < end)
            {
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            return done();
        }

        public static string BuildFile(string name)
        {
            return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
        }
    }
}
