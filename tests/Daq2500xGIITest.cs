/*
 * Builds the DAQ-2500X GII panel on a simulated bus of a Master Hub with a GII on its port 3. It
 * then drives the panel's controls through reflection and checks the device settings, acquired
 * blocks, graph, log file, hub sync, project XML and information tab. Field, Find, Call, Run and
 * Tool come in through the static import of LegatoTest, and Row reaches the per-input controls
 * held in a channel's private inputs array. Acquire sleeps so data accrues, requires DataUpdate to
 * succeed and returns the last block. Expected and AssertSine recompute the simulated sine each
 * sample should read, clipped to its range.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Com.Ixtabex;
using ixtabex_com.sync;
using Modules;
using Modules.Daq2500xGII;
using Xunit;
using static Tests.LegatoTest;
using Block = Modules.Daq2500xGII.module_daq2500xGII.DataBlock_1_1;

namespace Tests
{
    /// <summary>The DAQ-2500X GII panel, made as MainForm makes it when the tree reports a GII on a Master Hub.</summary>
    public class Daq2500xGIITest
    {
        /// <summary>
        /// The GII's product id FB13 is the same one Panel passes to DeviceList.ModulePanel.
        /// </summary>
        private static readonly string[] Bus = { "MH0081 FB11 - 1", "DQ0081 FB13 MH0081 3" };

        private static module_daq2500xGII Panel(Form host, List<string> messages)
        {
            host.Size = new System.Drawing.Size(1100, 650);
            module_daq2500xGII panel = DeviceList.ModulePanel<module_daq2500xGII>(host, messages, 0xFB13);
            panel.TimerTick(true);
            return panel;
        }

        private static IDaq Device(module_daq2500xGII panel) { return Field<IDaq>(panel, "daq"); }
        private static daq_ADchan[] Channels(module_daq2500xGII panel) { return Field<daq_ADchan[]>(panel, "channels"); }

        /// <summary>A control of input row i of a channel: useCheck, textBox or rangeCombo.</summary>
        private static T Row<T>(daq_ADchan channel, int input, string control)
        {
            // inputs is an Array of row objects whose controls are public fields. The row is
            // fetched by index, then the control by field name.
            object row = Field<Array>(channel, "inputs").GetValue(input);
            return (T)row.GetType().GetField(control).GetValue(row);
        }

        private static Block Acquire(module_base panel, int ms)
        {
            Thread.Sleep(ms);
            // DataUpdate must report new data, which the running device has produced during the
            // sleep.
            Assert.True(panel.DataUpdate());
            return (Block)panel.lastAcquisitionData;
        }

        /// <summary>What input i of channel c reads at a time from the start, through a range.</summary>
        private static double Expected(int c, int i, double seconds, double range)
        {
            // Input i of channel c carries a sine of (i + 1) V at 1,000 × (c + 1) Hz. For example,
            // channel 2 input 2 is 3 V at 3 kHz.
            double volts = (i + 1) * Math.Sin(2 * Math.PI * 1000.0 * (c + 1) * seconds);
            // Clipped as a 16-bit code would be: down to -range, up to one count short of +range.
            // For ±1.25 V the top is 1.25 × 32767 / 32768 ≈ 1.24996 V.
            return Math.Max(-range, Math.Min(range * 32767 / 32768, volts));
        }

        private static void AssertSine(Block block, int signal, double range)
        {
            Block.SignalStruct_1_1 sig = block.signals[signal];
            Assert.NotEmpty(sig.data);
            Assert.Equal(range, sig.voltMax);
            // Each sample's time from the block start, in seconds, gives the expected value. The
            // tolerance 2 × range / 65536 is one count, about 0.000305 V on ±10 V.
            foreach (module_daq2500xGII.SampleStruct_1_1 sample in sig.data)
                Assert.Equal(Expected(sig.channelNum, sig.inputNum, (sample.nsTime - block.startNs) / 1e9, range), sample.voltage, 2 * range / 65536);
        }

        [Fact]
        public void ConfigTabSetsModesRangesFilterAndInputs()
        {
            using (new DeviceList(Bus))
            using (Form host = new Form())
            {
                List<string> messages = new List<string>();
                module_daq2500xGII panel = Panel(host, messages);
                IDaq device = Device(panel);
                daq_ADchan[] channels = Channels(panel);
                // Channel 1 is used for the checks. The slots array read here reflects every later
                // control change, so it is not fetched again.
                Assert.Equal(4, channels.Length);
                daq_ADchan ch1 = channels[1];
                DaqAnalogChannelTimeSlot[] slots = device.AnalogChannelList[1].TimeSlotList;

                // one input: every slot samples it, at the full rate
                Assert.Equal(new byte[] { 0, 0, 0, 0 }, slots.Select(s => s.Input));
                Find<NumericUpDown>(panel, "sampleRateUpDn").Value = 20000;
                // 20,000 S/s gives a period of 1,000,000,000 / 20,000 = 50,000 ns.
                Assert.Equal(50000u, device.SamplePeriod);
                Assert.Equal("Effective rate: 20,000 S/s", Find<Label>(ch1, "chanEffRateLabel").Text);

                // two inputs share the slots; the range combo sets the gain of its input's slots
                Row<CheckBox>(ch1, 2, "useCheck").Checked = true;
                // With inputs 0 and 2 the four slots alternate between them, so each input gets
                // half the rate: 10,000 S/s.
                Assert.Equal(new byte[] { 0, 2, 0, 2 }, slots.Select(s => s.Input));
                Assert.Equal("Effective rate: 10,000 S/s", Find<Label>(ch1, "chanEffRateLabel").Text);
                Assert.Equal(new[] { "10 V", "5 V", "2.5 V", "1.25 V" }, Row<ComboBox>(ch1, 2, "rangeCombo").Items.Cast<string>());
                // Index 3 is 1.25 V. Only slots 1 and 3, which sample input 2, take gain 3.
                Row<ComboBox>(ch1, 2, "rangeCombo").SelectedIndex = 3;
                Assert.Equal(new byte[] { 0, 3, 0, 3 }, slots.Select(s => s.Gain));

                // the last checked input cannot be cleared
                Row<CheckBox>(ch1, 0, "useCheck").Checked = false;
                // Once input 0 is cleared, input 2 is the only one left. Clearing it is undone,
                // and it takes all four slots.
                Row<CheckBox>(ch1, 2, "useCheck").Checked = false;
                Assert.True(Row<CheckBox>(ch1, 2, "useCheck").Checked);
                Assert.Equal(new byte[] { 2, 2, 2, 2 }, slots.Select(s => s.Input));

                // The filter box applies to every slot of the channel.
                Find<CheckBox>(ch1, "chanUseFilterCheck").Checked = true;
                Assert.All(slots, s => Assert.Equal(DaqAnalogChannelFilterMode.FilterActive, s.Filter));
                Row<TextBox>(ch1, 2, "textBox").Text = "Pressure";

                // differential pairs inputs 0/2 and 1/3: inputs 2 and 3 are off
                Find<ComboBox>(ch1, "chanModeCombo").SelectedIndex = 1;
                // Mode index 1 sets every slot to TS1. Input 0 stays on as the pair 0/2, input 2
                // goes off, and ranges are shown with ±.
                Assert.All(slots, s => Assert.Equal(DaqAnalogChannelTimeSlotMode.TS1, s.Mode));
                Assert.False(Row<CheckBox>(ch1, 2, "useCheck").Checked);
                Assert.True(Row<CheckBox>(ch1, 0, "useCheck").Checked);
                Assert.Equal("0/2", Row<Label>(ch1, 0, "descLabel").Text);
                Assert.Equal("±10 V", Row<ComboBox>(ch1, 0, "rangeCombo").Items[0]);
                // No message was reported through all of these changes.
                Assert.Empty(messages);
            }
        }

        [Fact]
        public void RunGivesTheSinesAtTheSetGainsAndStopStops()
        {
            using (new DeviceList(Bus))
            using (Form host = new Form())
            {
                module_daq2500xGII panel = Panel(host, new List<string>());
                daq_ADchan[] channels = Channels(panel);
                Row<ComboBox>(channels[0], 0, "rangeCombo").SelectedIndex = 2;   // 1 V on +-2.5 V
                Row<CheckBox>(channels[1], 3, "useCheck").Checked = true;         // 4 V on +-5 V beside 1 V on +-10 V
                Row<ComboBox>(channels[1], 3, "rangeCombo").SelectedIndex = 1;
                Row<CheckBox>(channels[2], 2, "useCheck").Checked = true;         // 3 V clipped to +-1.25 V
                Row<CheckBox>(channels[2], 0, "useCheck").Checked = false;
                Row<ComboBox>(channels[2], 2, "rangeCombo").SelectedIndex = 3;
                Row<TextBox>(channels[1], 3, "textBox").Text = "Flow";
                panel.TimerTick(true);

                Run(panel);
                Assert.Equal(module_base.ModState.modStateRunning, panel.ModuleState);
                Block block = Acquire(panel, 30);
                // Signals come in channel-then-input order, so Flow (channel 1 input 3) is signal
                // 2.
                Assert.Equal(new[] { "0/0", "1/0", "1/3", "2/2", "3/0" }, block.signals.Select(s => s.channelNum + "/" + s.inputNum));
                Assert.Equal("Flow", block.signals[2].userName);
                AssertSine(block, 0, 2.5);
                AssertSine(block, 1, 10);
                AssertSine(block, 2, 5);
                AssertSine(block, 3, 1.25);
                // A 3 V sine on ±1.25 V clips, so the bottom value -1.25 must occur.
                Assert.Contains(block.signals[3].data, s => s.voltage == -1.25);
                // 10,000 S/s: channel 0 every 100 us, the two inputs of channel 1 each every 200 us
                Assert.All(block.signals[0].data, s => Assert.Equal(0UL, (s.nsTime - block.startNs) % 100000));
                // Channel 1 alternates inputs 0 and 3 across slots, so input 3 falls 100 us after
                // each 200 us boundary.
                Assert.All(block.signals[2].data, s => Assert.Equal(100000UL, (s.nsTime - block.startNs) % 200000));
                Block next = Acquire(panel, 20);
                // The next block starts one period (100 us) after this block's last sample, so no
                // samples are lost between reads.
                Assert.Equal(block.signals[0].data.Last().nsTime + 100000, next.signals[0].data[0].nsTime);

                Tool(panel, "Stop").PerformClick();
                Assert.Equal(module_base.ModState.modStateConfiguration, panel.ModuleState);
                // Once stopped, DataUpdate has nothing new to report.
                Assert.False(panel.DataUpdate());
            }
        }

        [Fact]
        public void RefusedStartSaysWhy()
        {
            using (new DeviceList(Bus))
            using (Form host = new Form())
            {
                module_daq2500xGII panel = Panel(host, new List<string>());
                daq_ADchan channel = Channels(panel)[0];
                // Channel 0 gets two inputs with filtering at 20,000 S/s. Dialogs answers the
                // refusal box with OK and records its text, and Single requires exactly one box.
                Row<CheckBox>(channel, 1, "useCheck").Checked = true;
                Find<CheckBox>(channel, "chanUseFilterCheck").Checked = true;
                Find<NumericUpDown>(panel, "sampleRateUpDn").Value = 20000;      // 50 us: too fast to filter two inputs
                using (Dialogs dialogs = new Dialogs((d, m) => Dialogs.Press(d, "OK")))
                {
                    Tool(panel, "Run").PerformClick();
                    Assert.Contains("Channel 1 cannot use filtering at requested frequency", dialogs.Seen.Single());
                }
                // The refusal leaves the panel in configuration. At 5,000 S/s (200 us)
                // ConfirmAcqStart returns empty, which is acceptance.
                Assert.Equal(module_base.ModState.modStateConfiguration, panel.ModuleState);
                Find<NumericUpDown>(panel, "sampleRateUpDn").Value = 5000;
                Assert.Equal("", panel.ConfirmAcqStart());

                // mixed gains need 20 us and more
                Row<ComboBox>(channel, 1, "rangeCombo").SelectedIndex = 1;
                // With different gains on inputs 0 and 1, 50,000 S/s (a 20,000 ns period) is
                // refused and 40,000 S/s (25,000 ns) is accepted. The filter is cleared so only
                // the gain rule applies.
                Find<NumericUpDown>(panel, "sampleRateUpDn").Value = 50000;
                Find<CheckBox>(channel, "chanUseFilterCheck").Checked = false;
                Assert.Contains("Channel 1 cannot use different gains at requested frequency", panel.ConfirmAcqStart());
                Find<NumericUpDown>(panel, "sampleRateUpDn").Value = 40000;
                Assert.Equal("", panel.ConfirmAcqStart());
            }
        }
    
        [Fact]
        public void ResetTestAndFocusAnswerTheUser()
        {
            using (new DeviceList(Bus))
            using (Form host = new Form())
            {
                module_daq2500xGII panel = Panel(host, new List<string>());
                // usbDev is the tree node the panel was made for, and the Focus button selects it.
                FbUsbTree.IUsbDev node = Field<FbUsbTree.IUsbDev>(panel, "usbDev");
                Assert.False(node.IsSelected());
                Tool(panel, "Focus").PerformClick();
                Assert.True(node.IsSelected());
                // Answers Yes to the Module Reset question and OK to every other box.
                using (Dialogs dialogs = new Dialogs((d, m) => Dialogs.Press(d, d.Text == "Module Reset" ? "Yes" : "OK")))
                {
                    Tool(panel, "Test").PerformClick();
                    // The module is run first; Reset then returns it to configuration.
                    Run(panel);
                    Tool(panel, "Reset").PerformClick();
                    // Both boxes in order: the self-test result, then the reset question.
                    Assert.Equal(new[] { "Self Test:- Passed OK", "Are you sure you want to reset the module ?" }, dialogs.Seen);
                }
                Assert.Equal(module_base.ModState.modStateConfiguration, panel.ModuleState);
            }
        }

        private static int Pixels(daq_graph graph, System.Drawing.Color colour)
        {
            // Counts the pixels of one colour in the image the graph draws into.
            return DeviceList.Pixels(Field<PictureBox>(graph, "graphPictureBox").Image, colour);
        }

        private static object Scale(daq_graph graph, string name)
        {
            // Reads a named field of the graph's scale object through reflection.
            object scale = Field<object>(graph, "scale");
            return scale.GetType().GetField(name).GetValue(scale);
        }

        [Fact]
        public void GraphTabDrawsTheTracesWithItsSettings()
        {
            using (new DeviceList(Bus))
            using (Form host = new Form())
            {
                module_daq2500xGII panel = Panel(host, new List<string>());
                Field<TabControl>(panel, "tabControl1").SelectedTab = Field<TabPage>(panel, "tabPageGraph");
                daq_graph graph = Find<daq_graph>(panel, "daq_graph1");
                Panel signals = Field<Panel>(graph, "signalsGroup");
                // One checkbox per signal: the four default signals, input 0 of each channel.
                Assert.Equal(4, signals.Controls.OfType<CheckBox>().Count());
                TextBox signal0 = signals.Controls.OfType<TextBox>().First();
                Assert.Equal("Ch. 0 / Inp.  0", signal0.Text);

                // trigger: rising through 0.5 V on channel 1
                TrackBar type = Field<TrackBar>(graph, "trigTypeTrack");
                // Setting Value in code raises no Scroll event, and a text box gets no Leave event
                // without focus. The handlers are therefore called directly.
                type.Value = 1;
                Call(graph, "trigTypeTrack_Scroll", type, EventArgs.Empty);
                TextBox level = Field<TextBox>(graph, "trigLevelEdit");
                level.Text = "0.5";
                Call(graph, "trigLevelEdit_Leave", level, EventArgs.Empty);
                // The level track counts tenths of a volt, so 0.5 V is 5.
                Assert.Equal(5, Field<TrackBar>(graph, "trigLevelTrack").Value);
                Field<ComboBox>(graph, "trigChanCombo").SelectedIndex = 1;
                object trigger = Field<object>(graph, "trigSettings");
                Assert.Equal("Rising", trigger.GetType().GetField("Mode").GetValue(trigger).ToString());
                Assert.Equal(0.5, (double)trigger.GetType().GetField("Level").GetValue(trigger));
                object trigSignal = trigger.GetType().GetField("TrigSignal").GetValue(trigger);
                Assert.Equal(1, trigSignal.GetType().GetField("chanNum").GetValue(trigSignal));

                // volts: auto range spans the signals' ranges, then a set V/div and offset
                CheckBox auto = Field<CheckBox>(graph, "voltRangeAutoCheck");
                // With every signal on ±10 V, auto range gives 1.0 V per division.
                auto.Checked = true;
                Assert.Equal(1.0, (double)Scale(graph, "setVDiv"));
                auto.Checked = false;
                Field<SyncGraph.RotarySwitch>(graph, "voltDivRotSw").SetValue(0.2);
                // The edit box follows the switch, with two decimals.
                Assert.Equal("0.20 V", Field<TextBox>(graph, "voltDivEdit").Text);
                TextBox offset = Field<TextBox>(graph, "dcOffsetEdit");
                offset.Text = "1.5";
                Call(graph, "dcOffsetEdit_Leave", offset, EventArgs.Empty);
                // A 1.5 V offset is 15 tenths on the track.
                Assert.Equal(15, Field<TrackBar>(graph, "dcOffsetTrack").Value);
                Field<SyncGraph.RotarySwitch>(graph, "rotSwTimeBase").SetValue(0.5);
                // The switch's 0.5 is held in the scale as 5.0.
                Assert.Equal(5.0, (double)Scale(graph, "timeBase"));
                // Returned to 1 V per division before running.
                Field<SyncGraph.RotarySwitch>(graph, "voltDivRotSw").SetValue(1);

                Run(panel);
                Acquire(panel, 30);
                panel.DispLatestData();
                // Signal 0's trace is drawn in its name box's back colour, so more than 100 pixels
                // of that colour mark the trace.
                Assert.True(DeviceList.Pump(() => Pixels(graph, signal0.BackColor) > 100, 5), "no trace of signal 0");
                // an unticked signal is not drawn
                signals.Controls.OfType<CheckBox>().First().Checked = false;
                // After unticking, a new block and redraw must leave no pixel of that colour.
                Acquire(panel, 20);
                panel.DispLatestData();
                Assert.True(DeviceList.Pump(() => Pixels(graph, signal0.BackColor) == 0, 5), "signal 0 still drawn");
                Tool(panel, "Stop").PerformClick();
            }
        }

        [Fact]
        public void LogFileWrittenWhileRunningConvertsToCsv()
        {
            string dir = Path.Combine(Path.GetTempPath(), "gii_log_test");
            Directory.CreateDirectory(dir);
            using (new DeviceList(Bus))
            using (Form host = new Form())
            {
                module_daq2500xGII panel = Panel(host, new List<string>());
                // A fifth signal, channel 3 input 1 named Temp, becomes the last CSV column.
                Row<CheckBox>(Channels(panel)[3], 1, "useCheck").Checked = true;
                Row<TextBox>(Channels(panel)[3], 1, "textBox").Text = "Temp";
                Find<CheckBox>(panel, "logFileCheck").Checked = true;
                // The name is given without an extension; the log is read back as gii.dab.
                Find<TextBox>(panel, "logFileNameEdit").Text = Path.Combine(dir, "gii");
                Run(panel);
                // The two blocks are kept so every logged sample can be compared with the CSV.
                List<Block> blocks = new List<Block> { Acquire(panel, 20), Acquire(panel, 20) };
                Tool(panel, "Stop").PerformClick();

                string csvPath = Path.Combine(dir, "gii.csv");
                using (Stream log = File.OpenRead(Path.Combine(dir, "gii.dab")))
                using (StreamWriter csv = new StreamWriter(csvPath))
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    // The log opens with a GlobalFileHeader, followed by the module header that a
                    // fresh, unconfigured panel must accept for that version.
                    GlobalFileHeader header = (GlobalFileHeader)formatter.Deserialize(log);
                    Assert.Equal("DAQ-2500X_GII", header.modType);
                    module_daq2500xGII reader = new module_daq2500xGII();
                    Assert.Equal("", reader.LogFileCheckModHeader(log, formatter, header.modVer));
                    // data marks the end of the module header, and each reader below starts from
                    // there.
                    long data = log.Position;
                    DateTime date;
                    ulong startNs;
                    Assert.Equal("", reader.LogFileHeaderGetStartDate(log, formatter, out date, out startNs));
                    Assert.Equal(blocks[0].startNs, startNs);
                    Assert.Equal(blocks[0].date, date);
                    // Reading the start date moved the stream, so it is set back before the CSV
                    // header is written, and again before the data records.
                    log.Position = data;
                    Assert.True(reader.LogFileHeaderToCSV(log, csv, formatter, ","));
                    log.Position = data;
                    // Each call converts the next record, until the stream is exhausted.
                    while (log.Position < log.Length)
                        Assert.True(reader.LogFileDataToCSV(log, csv, formatter, ","));
                }
                string[] lines = File.ReadAllLines(csvPath);
                // Header lines: 3 is the start reference, 5 the serials, 6 the channels, 7 the
                // inputs and 8 the signal names, with Temp in place of a default name.
                Assert.Equal("Start Ref," + blocks[0].startNs, lines[3]);
                Assert.Equal(",DQ0081,DQ0081,DQ0081,DQ0081,DQ0081", lines[5]);
                Assert.Equal(",Channel 0,Channel 1,Channel 2,Channel 3,Channel 3", lines[6]);
                Assert.Equal(",Input 0,Input 0,Input 0,Input 0,Input 1", lines[7]);
                Assert.Equal("Time (ns),Ch. 0 / Inp.  0,Ch. 1 / Inp.  0,Ch. 2 / Inp.  0,Ch. 3 / Inp.  0,Temp", lines[8]);
                Dictionary<string, string[]> rows = lines.Skip(9).Select(l => l.Split(',')).ToDictionary(r => r[0]);
                // Signal i sits in column 1 + i, written with four decimals.
                foreach (Block block in blocks)
                    for (int i = 0; i < block.signals.Length; i++)
                        foreach (module_daq2500xGII.SampleStruct_1_1 sample in block.signals[i].data)
                            Assert.Equal(sample.voltage.ToString("0.0000"), rows[sample.nsTime.ToString()][1 + i]);
                // There is one row per distinct time in each block: signals sampled at the same
                // time share a row, and the two blocks' times do not overlap.
                Assert.Equal(blocks.Sum(b => b.signals.SelectMany(g => g.data).Select(d => d.nsTime).Distinct().Count()), rows.Count);
            }
        }

        [Fact]
        public void SyncLocksToTheHubAndStartsOnItsTick()
        {
            using (new DeviceList(Bus))
            using (Form host = new Form())
            {
                module_daq2500xGII panel = Panel(host, new List<string>());
                // A Master Hub object for MH0081, the hub on the simulated bus.
                IMasterHub hub = (IMasterHub)new ixtabex_com.sync.System().Create("MH0081");
                Assert.True(panel.Sync(hub, null));
                panel.TimerTick(true);
                // Sync alone does not mark the panel as synced; SetSyncDelayTime does.
                Assert.False(panel.Synced);
                panel.SetSyncDelayTime(0, 0, 0);
                Assert.True(panel.Synced);
                // The panel's 10 ns tick is at most 100,000 ticks (1 ms) behind the hub's and
                // never ahead of it.
                Assert.InRange((long)(panel.GetCurrent10NsTick() - hub.GetCurrentTime()), -100000, 0);

                Assert.Equal("", panel.ConfirmAcqStart());
                ulong tick = hub.GetCurrentTime() + 3000000;   // 30 ms on
                Assert.True(panel.StartOn10NsTick(tick, 0, DateTime.Now));
                // Before the start tick is reached, there is no data.
                Assert.False(panel.DataUpdate());
                // Waits until 20 ms of data lies past the start tick.
                while (hub.GetCurrentTime() < tick + 2000000)
                    Thread.Sleep(5);
                Block block = Acquire(panel, 0);
                // The first sample falls exactly on the start tick, converted to ns by × 10.
                Assert.Equal(tick * 10, block.signals[0].data[0].nsTime);
                Assert.True(block.isInSync);
                AssertSine(block, 0, 10);
                panel.Stop();
            }
        }

        [Fact]
        public void ProjectXmlRestoresTheSettings()
        {
            using (new DeviceList(Bus))
            using (Form host = new Form())
            {
                module_daq2500xGII panel = Panel(host, new List<string>());
                daq_ADchan[] channels = Channels(panel);
                // 2,500 S/s is a period of 400,000 ns, which is checked after loading.
                Find<NumericUpDown>(panel, "sampleRateUpDn").Value = 2500;
                Find<CheckBox>(panel, "logFileCheck").Checked = true;
                Find<TextBox>(panel, "logFileNameEdit").Text = "bench";
                // Differential mode on channel 0, then input 1 set to ±2.5 V.
                Find<ComboBox>(channels[0], "chanModeCombo").SelectedIndex = 1;
                Row<CheckBox>(channels[0], 1, "useCheck").Checked = true;
                Row<ComboBox>(channels[0], 1, "rangeCombo").SelectedIndex = 2;
                Find<CheckBox>(channels[2], "chanUseFilterCheck").Checked = true;
                Row<CheckBox>(channels[2], 3, "useCheck").Checked = true;
                Row<TextBox>(channels[2], 3, "textBox").Text = "Load";
                panel.UserName = "Rig";

                XmlDocument project = new XmlDocument();
                XmlElement modules = (XmlElement)project.AppendChild(project.CreateElement("MainSettings")).AppendChild(project.CreateElement("Modules"));
                Assert.True(panel.SaveToXML(project, modules));
                // The saved XML is kept so a second save after loading can be compared with it.
                string saved = modules.InnerXml;

                // Every setting is changed away before loading, so the checks show LoadFromXML
                // restored it.
                Find<NumericUpDown>(panel, "sampleRateUpDn").Value = 10000;
                Find<CheckBox>(panel, "logFileCheck").Checked = false;
                Find<ComboBox>(channels[0], "chanModeCombo").SelectedIndex = 0;
                Find<CheckBox>(channels[2], "chanUseFilterCheck").Checked = false;
                Row<CheckBox>(channels[2], 3, "useCheck").Checked = false;
                panel.UserName = "";
                Assert.True(panel.LoadFromXML(project, modules));

                Assert.Equal("Rig", panel.UserName);
                Assert.Equal(400000u, Device(panel).SamplePeriod);
                Assert.True(Find<CheckBox>(panel, "logFileCheck").Checked);
                Assert.Equal("±2.5 V", Row<ComboBox>(channels[0], 1, "rangeCombo").Text);
                Assert.Equal(DaqAnalogChannelTimeSlotMode.TS1, Device(panel).AnalogChannelList[0].TimeSlotList[0].Mode);
                Assert.Equal(DaqAnalogChannelFilterMode.FilterActive, Device(panel).AnalogChannelList[2].TimeSlotList[0].Filter);
                Assert.True(Row<CheckBox>(channels[2], 3, "useCheck").Checked);
                Assert.Equal("Load", Row<TextBox>(channels[2], 3, "textBox").Text);
                // An input without a user name keeps its default name, with two spaces before the
                // number.
                Assert.Equal("Ch. 2 / Inp.  0", Row<TextBox>(channels[2], 0, "textBox").Text);
                XmlElement again = project.CreateElement("Modules");
                Assert.True(panel.SaveToXML(project, again));
                // Saving the loaded settings gives the same XML, so the round trip loses nothing.
                Assert.Equal(saved, again.InnerXml);
            }
        }

        [Fact]
        public void InformationTabShowsTheDevice()
        {
            using (new DeviceList(Bus))
            using (Form host = new Form())
            {
                module_daq2500xGII panel = Panel(host, new List<string>());
                // Each row reads as its trimmed label, a colon and its value column.
                List<string> info = Find<ListView>(panel, "modInfoListView").Items.Cast<ListViewItem>().Select(i => i.Text.Trim() + ": " + i.SubItems[1].Text).ToList();
                Assert.Equal(new[] { "Module Type: DAQ-2500X GII", "Serial Number: DQ0081", "Channel 0: ", "Inputs: 4", "Maximum input: ±10.0 volts", "Gains: 1, 2, 4, 8" }, info.Take(6));
                // Two module rows plus four rows for each of the four channels make 18. Only the
                // first channel's four rows are checked by value.
                Assert.Equal(2 + 4 * 4, info.Count);
            }
        }
    }
}
