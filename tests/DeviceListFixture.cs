using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Modules;
using Stubs;
using Xunit;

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

        /// <summary>Shows the tree of the list in a window and sets up the panel of the device of this
        /// product id, as MainForm's NodeAdded does.</summary>
        public static T ModulePanel<T>(Form host, List<string> messages, int pid) where T : module_base, new()
        {
            ixtabex_com.sync.ISystem syncSystem = new ixtabex_com.sync.System();
            FbUsbTree tree = new FbUsbTree();
            T panel = null;
            tree.FiberbyteNodeAdded += (s, dev) =>
            {
                if (dev.Pid() != pid || dev.ConnSpeed() != 2)
                    return;
                T newMod = new T();
                newMod.Dock = DockStyle.Fill;
                dev.SetText(dev.SerialNum());
                newMod.Text = dev.SerialNum();
                if (newMod.SetUp(syncSystem, dev, (o, m) => messages.Add(m), (module_base.ModChangedDelegate)(m => { })))
                {
                    dev.SetRefObject(newMod);
                    panel = newMod;
                }
            };
            host.Controls.Add(tree);
            host.Show();
            tree.Init((o, m) => messages.Add(m));
            Assert.True(Pump(() => panel != null, 20), "no panel: " + string.Join(" | ", messages));
            host.Controls.Add(panel);
            panel.BringToFront();
            return panel;
        }

        /// <summary>How many pixels of a picture have this colour.</summary>
        public static int Pixels(System.Drawing.Image image, System.Drawing.Color colour)
        {
            System.Drawing.Bitmap bitmap = (System.Drawing.Bitmap)image;
            int count = 0;
            for (int x = 0; bitmap != null && x < bitmap.Width; x++)
                for (int y = 0; y < bitmap.Height; y++)
                    if (bitmap.GetPixel(x, y).ToArgb() == colour.ToArgb())
                        count++;
            return count;
        }

        public static string BuildFile(string name)
        {
            return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
        }
    }

    /// <summary>
    /// Test helper: answers the modal dialogs and message boxes that the code opens, as the user
    /// would, while it runs. Each dialog is handed once to answer, with its message (a message box's
    /// text, else the title); Seen lists them.
    /// </summary>
    public sealed class Dialogs : IDisposable
    {
        public readonly List<string> Seen = new List<string>();
        private readonly Timer timer = new Timer();
        private readonly HashSet<Form> handled = new HashSet<Form>();

        public Dialogs(Action<Form, string> answer)
        {
            timer.Interval = 50;
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Visible && !handled.Contains(f));
                if (dialog == null)
                    return;
                handled.Add(dialog);
                FieldInfo text = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                string message = text != null ? (string)text.GetValue(dialog) : dialog.Text;
                Seen.Add(message);
                // answered from the dialog's own loop, so that the timer also answers what the answer opens
                dialog.BeginInvoke((Action)(() => answer(dialog, message)));
            };
            timer.Start();
        }

        /// <summary>Presses the dialog's button of this text.</summary>
        public static void Press(Control dialog, string buttonText)
        {
            Button button = All(dialog).OfType<Button>().First(b => b.Text == buttonText);
            button.PerformClick();
        }

        public static IEnumerable<Control> All(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control inner in All(c))
                    yield return inner;
            }
        }

        public void Dispose()
        {
            timer.Stop();
            timer.Dispose();
        }
    }
}
