// Stand-in support: the list of simulated USB devices shared by every stand-in in stubs/.
// One line a device: serial, USB product id (hex), parent serial ("-" = the host's root hub), port.
// The list is read again at each call, so editing the file while a program runs plugs or
// unplugs devices. The environment variable SIM_DEVICES may point at another list.
using System;
using System.Collections.Generic;
using System.IO;

namespace Stubs
{
    /// <summary>One simulated device: a line of the device list.</summary>
    public class SimDevice
    {
        public string Serial;
        public int Pid;
        public string Parent;
        public int Port;
    }

    /// <summary>Reads the shared list of simulated devices.</summary>
    public static class SimDevices
    {
        public const string PathVariable = "SIM_DEVICES";

        /// <summary>SIM_DEVICES, else the first stubs/devices.txt found from the program's folder upward,
        /// else devices.txt beside the program.</summary>
        public static string ListPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(PathVariable);
                if (!string.IsNullOrEmpty(path))
                    return path;
                for (DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
                {
                    string candidate = Path.Combine(Path.Combine(dir.FullName, "stubs"), "devices.txt");
                    if (File.Exists(candidate))
                        return candidate;
                }
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "devices.txt");
            }
        }

        /// <summary>The devices plugged in now; a missing list means none.</summary>
        public static List<SimDevice> Read()
        {
            List<SimDevice> devices = new List<SimDevice>();
            string path = ListPath;
            if (!File.Exists(path))
                return devices;
            string[] lines;
            try { lines = File.ReadAllLines(path); }
            catch (IOException) { return devices; }   // the file is being written: it is read again next time
            foreach (string raw in lines)
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                string[] f = line.Split(new[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (f.Length < 4)
                    continue;
                devices.Add(new SimDevice
                {
                    Serial = f[0],
                    Pid = Convert.ToInt32(f[1].StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? f[1].Substring(2) : f[1], 16),
                    Parent = f[2] == "-" ? null : f[2],
                    Port = int.Parse(f[3])
                });
            }
            return devices;
        }

        /// <summary>The device with this serial, or null when it is not plugged in.</summary>
        public static SimDevice Find(string serial)
        {
            return Read().Find(d => d.Serial == serial);
        }
    }
}
