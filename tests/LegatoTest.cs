using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Com.Ixtabex;
using ixtabex_com.sync;
using Modules;
using Modules.Legato;
using Xunit;
using Block = Modules.Legato.module_legato.LegatoDataBlock_1_1;

namespace Tests
{
    /// <summary>The Legato panel, made as MainForm makes it when the tree reports a Legato on a Master Hub.</summary>
    public class LegatoTest
    {
        private static readonly string[] Bus = { "MH0071 FB11 - 1", "LG0071 FB12 MH0071 2" };

        private static module_legato Panel(Form host, List<string> messages)
        {
            module_legato panel = DeviceList.ModulePanel<module_legato>(host, messages, 0xFB12);
            panel.TimerTick(true);
            return panel;
        }

        internal static T Field<T>(object owner, string name)
        {
            for (Type t = owner.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                if (f != null)
                    return (T)f.GetValue(owner);
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        internal static object Call(object owner, string method, params object[] args)
        {
            return owner.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(owner, args);
        }

        internal static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).First();
        }

        /// <summary>A user's click on a control.</summary>
        internal static void Click(Control control)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
        }

        private static SimLegato Device(module_legato panel) { return (SimLegato)Field<ILegato>(panel, "legatoI"); }
        private static legato_io_setup[] Rows(module_legato panel) { return Field<legato_io_setup[]>(panel, "ioChannels"); }

        private static ToolStripButton Tool(module_legato panel, string text)
        {
            return Field<ToolStrip>(panel, "toolStrip1").Items.OfType<ToolStripButton>().Single(b => b.Text == text);
        }

        private static void SetInput(legato_io_setup row)
        {
            Find<RadioButton>(row, "IoModeInRadio").Checked = true;
        }

        /// <summary>Runs the module a while and takes its data as MainForm's acquisition loop does.</summary>
        private static Block Acquire(module_legato panel, int ms)
        {
            Thread.Sleep(ms);
            Assert.True(panel.DataUpdate());
            return (Block)panel.lastAcquisitionData;
        }

        private static ulong[] Times(Block block, int input)
        {
            return block.inputs[input].inputData.Select(d => d.nsTime).ToArray();
        }

        [Fact]
        public void ConfigTabSetsTheChannelsAndStoresTheMeasuredCableDelay()
        {
            using (new DeviceList(Bus))
            using (Form host = new Form())
            {
                List<string> messages = new List<string>();
                module_legato panel = Panel(host, messages);
                SimLegato device = Device(panel);
                legato_io_setup[] rows = Rows(panel);
                Assert.Equal(new[] { "Channel: 1", "Channel: 2", "Channel: 3", "Channel: 4", "Channel: 5" },
                    rows.Select(r => Find<GroupBox>(r, "groupBox1").Text));

                SetInput(rows[1]);
                Find<RadioButton>(rows[1], "IoLevCmosRadio").Checked = true;
                SetInput(rows[2]);
                Find<RadioButton>(rows[2], "IoLevCustomRadio").Checked = true;
                Find<NumericUpDown>(rows[2], "IoLevCustomUpDn").Value = 3.3m;
                Find<TextBox>(rows[0], "userNameText").Text = "Trigger";
                Assert.Equal(new[] { false, true, true, false }, device.ChannelList.Take(4).Select(c => c.Io == LegatoIo.input));
                Assert.Equal(LegatoLedColor.Orange, device.ChannelList[0].Led);
                Assert.Equal(LegatoLedColor.Green, device.ChannelList[1].Led);
                Assert.Equal(2.0, device.ChannelList[1].Voltage);
                Assert.Equal(3.3, device.ChannelList[2].Voltage, 6);
                Assert.Equal("Trigger", ((IO_interface)rows[0]).IoName());

                // "Set" loops output 1 back through the input the dialog offers first; a BNC row keeps the whole delay
                using (Dialogs dialogs = new Dialogs((d, m) => Dialogs.Press(d, "Measure delay")))
                    Find<Button>(rows[0], "cableDelayBut").PerformClick();
                double measured = device.ChannelList[0].MeasureTxRxDelay(device.ChannelList[1], null);
                Assert.Equal((measured * 1e9).ToString("#0.0"), Find<TextBox>(rows[0], "cableDelayEdit").Text);

                Click(Find<CheckBox>(panel, "cableDelayCompEnable"));
                Assert.True(panel.CableCompEnabled);
                Assert.False(Find<TextBox>(panel, "logFileNameEdit").Enabled);
                Click(Find<CheckBox>(panel, "logFileCheck"));
                Assert.True(Find<TextBox>(panel, "logFileNameEdit").Enabled);
                Assert.Empty(messages);
            }
        }

        [Fact]
        public void RunDecodesTheInputsAndStopStops()
        {
            using (new DeviceList(Bus))
            using (Form host = new Form())
            {
                List<string> messages = new List<string>();
                module_legato panel = Panel(host, messages);
                legato_io_setup[] rows = Rows(panel);
                SetInput(rows[1]);
                SetInput(rows[3]);

                Tool(panel, "Run").PerformClick();
                Assert.Equal(module_base.ModState.modStateRunning, panel.ModuleState);
                Block block = Acquire(panel, 30);
                // input 2 sees 2 kHz and input 4 sees 4 kHz: an edge each 250 and 125 us from the start, high first
                ulong[] two = Times(block, 1), four = Times(block, 3);
                Assert.InRange(two.Length, 50, 1000);
                Assert.InRange((long)(two[0] - block.startNs), 250000 - 20000, 250000);
                Assert.All(two.Select((t, i) => t - two[0]), (d) => Assert.Equal(0UL, d % 250000));
                Assert.Equal(two.Length, (int)((two.Last() - two[0]) / 250000) + 1);
                Assert.False(block.inputs[1].inputData[0].state);
                Assert.True(block.inputs[1].inputData[1].state);
                Assert.Equal(0UL, (four[0] - two[0] + 250000) % 125000);
                Assert.Empty(block.inputs[0].inputData);

                // the next block goes on where this one ended
                Block next = Acquire(panel, 20);
                Assert.Equal(250000UL, Times(next, 1)[0] - two.Last());

                Tool(panel, "Stop").PerformClick();
                Assert.Equal(module_base.ModState.modStateConfiguration, panel.ModuleState);
                Assert.False(panel.DataUpdate());
                Assert.Empty(messages);
            }
        }

        [Fact]
        public void RefusedStartSaysWhyAndStaysInConfiguration()
        {
            using (new DeviceList(Bus))
            using (Form host = new Form())
            {
                module_legato panel = Panel(host, new List<string>());
                TextBox delay = Find<TextBox>(Rows(panel)[2], "cableDelayEdit");
                delay.Text = "five";
                using (Dialogs dialogs = new Dialogs((d, m) => Dialogs.Press(d, "OK")))
                {
                    Tool(panel, "Run").PerformClick();
                    Assert.Contains("converting delay time", dialogs.Seen.Single());
                }
                Assert.Equal(module_base.ModState.modStateConfiguration, panel.ModuleState);
                delay.Text = "0.0";
                Tool(panel, "Run").PerformClick();
                Assert.Equal(module_base.ModState.modStateRunning, panel.ModuleState);
                Tool(panel, "Stop").PerformClick();
            }
        }

        [Fact]
        public void ResetTestAndFocusAnswerTheUser()
        {
            using (new DeviceList(Bus))
            using (Form host = new Form())
            {
                module_legato panel = Panel(host, new List<string>());
                SimLegato device = Device(panel);
                SetInput(Rows(panel)[4]);
                using (Dialogs dialogs = new Dialogs((d, m) => Dialogs.Press(d, d.Text == "Module Reset" ? "Yes" : "OK")))
                {
                    Tool(panel, "Reset").PerformClick();
                    Tool(panel, "Test").PerformClick();
                    Assert.Equal(new[] { "Are you sure you want to reset the module ?", "Self Test:- Passed OK" }, dialogs.Seen);
                }
                List<LegatoLedColor> seen = new List<LegatoLedColor>();
                System.Threading.Timer watch = new System.Threading.Timer(s => seen.Add(device.ChannelList[0].Led), null, 0, 100);
                Tool(panel, "Focus").PerformClick();
                watch.Dispose();
                Assert.Contains(LegatoLedColor.Red, seen);
                Assert.Contains(LegatoLedColor.Off, seen);
                Assert.Equal(LegatoLedColor.Orange, device.ChannelList[0].Led);
                Assert.Equal(LegatoLedColor.Green, device.ChannelList[4].Led);
            }
        }

        [Fact]
        public void InformationTabShowsTheDevice()
        {
            using (new DeviceList(Bus))
            using (Form host = new Form())
            {
                module_legato panel = Panel(host, new List<string>());
                Dictionary<string, string> info = new Dictionary<string, string>();
                string channel = "";
                foreach (ListViewItem item in Find<ListView>(panel, "modInfoListView").Items)
                {
                    if (item.Text.StartsWith(" Channel"))
                        channel = item.Text.Trim();
                    info[item.Text.StartsWith("   ") ? channel + item.Text.Trim() : item.Text.Trim()] = item.SubItems[1].Text;
                }
                LegatoInfo device = Device(panel).Info;
                Assert.Equal("Legato", info["Module Type"]);
                Assert.Equal("LG0071", info["Serial Number"]);
                Assert.Equal(device.FlashSize + "MBit", info["Flash memory"]);
                Assert.Equal("Input protection installed", info["Input protection"]);
                Assert.Equal("BNC", info["Channel 5Type"]);
                Assert.Equal((device.ChannelList[4].TxDelay * 1e9).ToString("#0.0") + " ns", info["Channel 5Internal Tx Delay"]);
                Assert.Equal((device.ChannelList[4].RxDelay * 1e9).ToString("#0.0") + " ns", info["Channel 5Internal Rx Delay"]);
                Assert.Equal(device.ChannelVoltage.Max.ToString("#0.0") + " volts", info["Max. input trigger threshold"]);
            }
        }

        [Fact]
        public void SyncLocksToTheHubAndStartsOnItsTick()
        {
            using (new DeviceList(Bus))
            using (Form host = new Form())
            {
                module_legato panel = Panel(host, new List<string>());
                SetInput(Rows(panel)[0]);
                IMasterHub hub = (IMasterHub)new ixtabex_com.sync.System().Create("MH0071");
                List<double> progress = new List<double>();
                Assert.True(panel.Sync(hub, new Progress(progress)));
                Assert.NotEmpty(progress);
                Assert.Equal(1.0, progress.Last());
                panel.TimerTick(true);
                Assert.False(panel.Synced);
                panel.SetSyncDelayTime(0, 0, 0);
                Assert.True(panel.Synced);
                Assert.InRange((long)(panel.GetCurrent10NsTick() - hub.GetCurrentTime()), -100000, 0);

                Assert.Equal("", panel.ConfirmAcqStart());
                ulong tick = hub.GetCurrentTime() + 3000000;   // 30 ms on
                Assert.True(panel.StartOn10NsTick(tick, 0, DateTime.Now));
                Assert.False(panel.DataUpdate());
                while (hub.GetCurrentTime() < tick + 2000000)
                    Thread.Sleep(5);
                Block block = Acquire(panel, 0);
                Assert.Equal(tick * 10 + 500000, block.inputs[0].inputData[0].nsTime);
                panel.Stop();
            }
        }

        private class Progress : IProgress
        {
            private readonly List<double> seen;
            public Progress(List<double> seen) { this.seen = seen; }
            public void SetProgress(double fraction) { seen.Add(fraction); }
        }
    }
}
