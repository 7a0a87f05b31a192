/*
 * Drives the data-acquisition panel through its WinForms controls, inside a DeviceList scope and a
 * host Form, and checks what reaches the engine's Configuration, the log file, the project XML,
 * the status list and the graph. Helpers walk from the outer panel to its inner Module_Base, to
 * the engine held there and to the channel controls, so each test can set a control and read the
 * matching configuration value. Burst runs a 100-cycle acquisition that other tests reuse for
 * data. Later tests check the slot-filling rules and the cycle-counter decoding with hand-made
 * records.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Com.Ixtabex;
using DaqModule;
using Modules;
using Modules.Board36;
using Modules.DAQ2500X;
using Xunit;
using static Tests.LegatoTest;

namespace Tests
{
    /// <summary>The DAQ-2500X panel of the hsi engine and the Board36 panel, made as MainForm makes them.</summary>
    public class Daq2500xTest
    {
        /// <summary>
        /// Handed to every DeviceList in this class except the three tests that pass their own
        /// lines.
        /// </summary>
        private static readonly string[] Bus = { "MH0091 FB11 - 1", "DX0091 F201 MH0091 4" };

        /// <summary>
        /// Builds the panel for one test; the caller owns host and messages, and the tests assert
        /// messages stays empty.
        /// </summary>
        private static module_daq2500x_obsolete Panel(Form host, List<string> messages)
        {
            // The host gets a fixed 1000 by 700 size before the panel is made inside it.
            host.Size = new System.Drawing.Size(1000, 700);
            module_daq2500x_obsolete panel = DeviceList.ModulePanel<module_daq2500x_obsolete>(host, messages, 0xF201);
            // One timer tick after creation, so the first assertions see the panel as a tick
            // leaves it, such as the "Config." status label.
            panel.TimerTick(true);
            return panel;
        }

        /// <summary>
        /// The outer panel wraps a Module_Base held in its daqPanel field, and the engine and
        /// channel controls are read from that inner object.
        /// </summary>
        private static Module_Base Inner(module_daq2500x_obsolete panel) { return Field<Module_Base>(panel, "daqPanel"); }
        private static Module_Engine Engine(module_daq2500x_obsolete panel) { return Field<Module_Engine>(Inner(panel), "daq"); }
        /// <summary>
        /// Channels are found as module_ADCchan0 to module_ADCchan3 by adding the index to the
        /// name; the tests use indexes 0 to 3.
        /// </summary>
        private static module_ADCchan Channel(module_daq2500x_obsolete panel, int i) { return Field<module_ADCchan>(Inner(panel), "module_ADCchan" + i); }

        /// <summary>
        /// Index input of the channel's inputsCheck array, one check box per input.
        /// </summary>
        private static CheckBox InputCheck(module_ADCchan channel, int input) { return Field<CheckBox[]>(channel, "inputsCheck")[input]; }

        private static void Select(Control parent, string combo, string item)
        {
            ComboBox box = Field<ComboBox>(parent, combo);
            // IndexOf gives -1 for text that is not in the list, and SelectedIndex -1 clears the
            // selection rather than throwing, so a mistyped item shows up only when a later
            // assertion fails.
            box.SelectedIndex = box.Items.IndexOf(item);
        }

        [Fact]
        public void ConfigurationTabSetsTheEngine()
        {
            using (new DeviceList(Bus))
            using (Form host = new Form())
            {
                List<string> messages = new List<string>();
                module_daq2500x_obsolete panel = Panel(host, messages);
                Module_Base inner = Inner(panel);
                Module_Engine.Configuration config = Engine(panel).Config;

                Select(inner, "acqModeCombo", "Continuous");
                Assert.Equal(Module_Engine.AcquisitionMode.Continuous, config.AcquisitionMode);
                Assert.False(Field<NumericUpDown>(inner, "numSamplesUpDn").Enabled);
                Select(inner, "acqModeCombo", "Burst");
                Field<NumericUpDown>(inner, "numSamplesUpDn").Value = 400;
                // 400 samples become 100 cycles, which is 400 divided by the four time slots a
                // cycle holds.
                Assert.Equal(100, config.AcquisitionCyclesCount);
                Field<NumericUpDown>(inner, "acqRateUpDn").Value = 20000;
                // SamplePeriod is in nanoseconds: 1e9 / 20000 S/s = 50000 ns.
                Assert.Equal(50000, config.SamplePeriod);
                Select(inner, "trigModeCombo", "External Rising");
                Assert.Equal(Module_Engine.Configuration.TriggerType.ExternalRaising, config.Trigger);

                // channel 1: single-ended on inputs 0 and 2 at +-2.5 V; the filter only with one input
                module_ADCchan ch1 = Channel(panel, 1);
                Select(ch1, "chanModeCombo", "Single-Ended");
                Assert.Equal(Module_Engine.AdcChannelMode.SingleEnded, config.AdcChannels[1].Mode);
                Select(ch1, "chanRangeCombo", "-2.5 <-> 2.5 V");
                Assert.Equal(2, config.AdcChannels[1].Gain);
                InputCheck(ch1, 2).Checked = true;
                // The four slots take the checked inputs in order and start again from the first:
                // inputs 0 and 2 give 0, 2, 0, 2.
                Assert.Equal(new[] { 0, 2, 0, 2 }, config.AdcChannels[1].TimeSlots.Select(s => s.Input));
                // Each of the two inputs holds 2 of the 4 slots, so 20000 S/s times 2/4 gives
                // 10,000 S/s.
                Assert.Equal("Effective rate: 10,000 S/s", Field<Label>(ch1, "chanEffRateLabel").Text);
                // Two inputs are checked, so the filter box is disabled; it is enabled again only
                // after input 0 is unchecked and input 2 is left alone.
                Assert.False(Field<CheckBox>(ch1, "chanUseFilterCheck").Enabled);
                InputCheck(ch1, 0).Checked = false;
                Field<CheckBox>(ch1, "chanUseFilterCheck").Checked = true;
                Assert.True(config.AdcChannels[1].Filter);
                InputCheck(ch1, 0).Checked = true;      // a second input turns it off
                Assert.False(config.AdcChannels[1].Filter);
                Field<TextBox[]>(ch1, "inputsText")[2].Text = "Strain";
                Assert.Equal("Strain", ch1.InputUserName(2));
                Select(ch1, "chanModeCombo", "Disabled");
                Assert.Equal(Module_Engine.AdcChannelMode.Disabled, config.AdcChannels[1].Mode);

                // digital I/O
                module_DigIO digitals = Field<module_DigIO>(inner, "digitals");
                Field<CheckBox>(digitals, "digIOenableCheck").Checked = true;
                Assert.True(config.Dio.InputEnable);
                Find<CheckBox>(digitals, "bitOutConfig_3_check").Checked = true;
                // Checking an output bit sets that bit both in Outputs and in AcqOuts.
                Assert.True(config.Dio.Outputs[3].Output);
                Assert.True(config.Dio.AcqOuts[3].Output);
                Field<CheckBox>(digitals, "digOutSetCheck").Checked = true;
                // The acquisition-output check enables AcqOuts and also sets bit 0 there.
                Assert.True(config.Dio.AcqOutEnable);
                Assert.True(config.Dio.AcqOuts[0].Output);

                // log to file, the name through "..."
                Click(Field<CheckBox>(inner, "logFileCheck"));
                // Clicking the log check is what enables the file-name box.
                Assert.True(Field<TextBox>(inner, "logFileNameEdit").Enabled);
                string logName = Path.Combine(Path.GetTempPath(), "dx.dab");
                // While this Dialogs scope lasts, the file dialog that the "..." button opens is
                // answered with logName; the box then shows that path.
                using (new Dialogs((d, m) => OpenFile(d, logName)))
                    Field<Button>(inner, "logFileNameBut").PerformClick();
                Assert.Equal(logName, Field<TextBox>(inner, "logFileNameEdit").Text);
                Assert.Empty(messages);
            }
        }
    
        private static ToolStripButton Button(Module_Base inner, string text)
        {
            // Single throws unless exactly one tool-strip button carries the text, so a missing or
            // repeated "Run" fails the test at once.
            return Field<ToolStrip>(inner, "toolStrip1").Items.OfType<ToolStripButton>().Single(b => b.Text == text);
        }

        /// <summary>A burst of 100 cycles: Run, then the acquisition loop's DataUpdate until it has all.</summary>
        private static List<Module_Base.DataBlock_1_1> Burst(module_daq2500x_obsolete panel)
        {
            Module_Base inner = Inner(panel);
            Select(inner, "acqModeCombo", "Burst");
            Field<NumericUpDown>(inner, "numSamplesUpDn").Value = 400;
            // Any dialog the Run click opens is pressed OK and recorded, and Seen must stay empty,
            // so a run that raises a warning fails here.
            using (Dialogs dialogs = new Dialogs((d, m) => Dialogs.Press(d, "OK")))
            {
                Button(inner, "Run").PerformClick();
                Assert.Empty(dialogs.Seen);
            }
            List<Module_Base.DataBlock_1_1> blocks = new List<Module_Base.DataBlock_1_1>();
            // Ten seconds bound the polling, so a stalled engine fails the CyclesCount assertion
            // instead of hanging the test.
            DateTime end = DateTime.Now.AddSeconds(10);
            while (inner.CyclesCount < 100 && DateTime.Now < end)
            {
                Thread.Sleep(5);
                // DataUpdate is polled every 5 ms; each true return adds the block it produced, in
                // arrival order, which the log test compares against the file.
                if (panel.DataUpdate())
                    blocks.Add((Module_Base.DataBlock_1_1)panel.lastAcquisitionData);
            }
            Assert.Equal(100, inner.CyclesCount);
            return blocks;
        }

        /// <summary>Paints the Graph tab's plot into a picture and counts the pixels of a colour.</summary>
        private static int GraphPixels(Module_Base inner, System.Drawing.Color colour)
        {
            module_graph graph = Field<module_graph>(inner, "module_graph");
            Panel plot = Field<Panel>(graph, "graphPanel");
            // The bitmap is at least 200 by 200 pixels, so a plot panel that has not been laid out
            // yet still gets a surface to paint on.
            using (System.Drawing.Bitmap image = new System.Drawing.Bitmap(Math.Max(200, plot.Width), Math.Max(200, plot.Height)))
            {
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(image))
                    Call(graph, "graphPanel_Paint", plot, new PaintEventArgs(g, new System.Drawing.Rectangle(0, 0, image.Width, image.Height)));
                return DeviceList.Pixels(image, colour);
            }
        }

        [Fact]
        public void BurstRunEndsByItselfAndShowsItsData()
        {
            using (new DeviceList(Bus))
            using (Form host = new Form())
            {
                List<string> messages = new List<string>();
                module_daq2500x_obsolete panel = Panel(host, messages);
                Module_Base inner = Inner(panel);
                Assert.Equal("Config.", Field<Label>(inner, "labelModStatus").Text);
                List<Module_Base.DataBlock_1_1> blocks = Burst(panel);
                Assert.NotEmpty(blocks);
                // 100 cycles arrive with no lost records: no gaps and 0 percent.
                Assert.Equal(0, panel.GapsCount);
                Assert.Equal(0.0, panel.GapsPercent);
                panel.TimerTick(true);
                // A burst stops by itself: one tick after the loop shows Stopped without any Stop
                // action.
                Assert.Equal(hsi.DaqState.Stopped, inner.ModState);
                Assert.Equal("Config.", Field<Label>(inner, "labelModStatus").Text);
                // Status tab: each sampled input's last volts
                ListView status = Field<ListView>(inner, "modStatusListView");
                Assert.Equal("Single Ended", status.Items[1].SubItems[1].Text);
                // Item 2 must hold a number; Parse throws if the last-volts cell is not numeric.
                double.Parse(status.Items[2].SubItems[1].Text);
                Assert.Equal("(not selected)", status.Items[3].SubItems[1].Text);

                // Graph tab: a trace per signal in its colour
                panel.DispLatestData();
                Module_Base.AnalogSignalList[] signals = Field<Module_Base.ModuleImage>(inner, "moduleImage").signalList;
                // Four signals, and more than 50 pixels in the first one's colour show its trace
                // was drawn.
                Assert.Equal(4, signals.Length);
                Assert.True(GraphPixels(inner, signals[0].dispColour) > 50);

                // The reset confirmation is answered Yes and every other dialog OK; Seen keeps
                // their texts in order for the check below.
                using (Dialogs dialogs = new Dialogs((d, m) => Dialogs.Press(d, d.Text == "Module Reset" ? "Yes" : "OK")))
                {
                    // a continuous run goes on until Stop; the buttons wait a second after an action
                    Select(inner, "acqModeCombo", "Continuous");
                    // 1100 ms gets past the one-second wait after the mode change with 100 ms to
                    // spare.
                    Thread.Sleep(1100);
                    panel.TimerTick(true);
                    Assert.True(panel.RequestAction(this, module_base.ExternalActions.actStart));
                    Thread.Sleep(1100);
                    panel.TimerTick(true);
                    Assert.Equal(hsi.DaqState.Running, inner.ModState);
                    Assert.True(panel.RequestAction(this, module_base.ExternalActions.actStop));
                    // Stop takes effect at once, with no tick needed between the action and the
                    // state check.
                    Assert.Equal(hsi.DaqState.Stopped, inner.ModState);
                    Thread.Sleep(1100);
                    panel.TimerTick(true);
                    Assert.True(panel.RequestAction(this, module_base.ExternalActions.actTest));
                    Assert.True(panel.RequestAction(this, module_base.ExternalActions.actReset));
                    Assert.True(panel.RequestAction(this, module_base.ExternalActions.actPing));
                    // Of the five actions only the self test and the reset confirmation show
                    // dialogs; start, stop and ping open none.
                    Assert.Equal(new[] { "Self Test:- Passed OK", "Are you sure you want to reset the module ?" }, dialogs.Seen);
                }
                Assert.Empty(messages);
            }
        }

        [Fact]
        public void LogFileHoldsTheHeaderAndTheBlocks()
        {
            // The directory is created once and reused; CreateDirectory does nothing when it
            // already exists.
            string dir = Path.Combine(Path.GetTempPath(), "dx_log_test");
            Directory.CreateDirectory(dir);
            using (new DeviceList(Bus))
            using (Form host = new Form())
            {
                module_daq2500x_obsolete panel = Panel(host, new List<string>());
                Module_Base inner = Inner(panel);
                Click(Field<CheckBox>(inner, "logFileCheck"));
                // The name is typed without an extension, and the log is then opened as dx.dab, so
                // the extension is added when the file is written.
                Field<TextBox>(inner, "logFileNameEdit").Text = Path.Combine(dir, "dx");
                List<Module_Base.DataBlock_1_1> blocks = Burst(panel);

                using (FileStream log = File.OpenRead(Path.Combine(dir, "dx.dab")))
                using (StringWriter text = new StringWriter())
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    // The log is a BinaryFormatter stream: a global header first, then a module
                    // header that LogFileCheckModHeader reads and checks against the global
                    // header's modVer, then data blocks until the end of the file.
                    GlobalFileHeader header = (GlobalFileHeader)formatter.Deserialize(log);
                    Assert.Equal("DAQ-2500X", header.modType);
                    Module_Base reader = new Module_Base();
                    Assert.True(reader.LogFileCheckModHeader(log, formatter, header.modVer));
                    int rows = 0;
                    for (int b = 0; log.Position < log.Length; b++)
                    {
                        Module_Base.DataBlock_1_1 block = (Module_Base.DataBlock_1_1)formatter.Deserialize(log);
                        // Block b of the file must hold the same raw words as block b that
                        // DataUpdate returned during the run.
                        Assert.Equal(blocks[b].rawDataArray, block.rawDataArray);
                        // Each block holds rawDataSize / rawDataCycleSize cycles, and the sum over
                        // all blocks must come back to the burst's 100.
                        rows += block.rawDataSize / block.rawDataCycleSize;
                    }
                    Assert.Equal(100, rows);
                }
            }
        }

        [Fact]
        public void ProjectXmlRestoresTheSettings()
        {
            using (new DeviceList(Bus))
            using (Form host = new Form())
            {
                module_daq2500x_obsolete panel = Panel(host, new List<string>());
                Module_Base inner = Inner(panel);
                Select(inner, "acqModeCombo", "Continuous");
                Field<NumericUpDown>(inner, "acqRateUpDn").Value = 5000;
                Select(inner, "trigModeCombo", "External Falling");
                module_ADCchan ch2 = Channel(panel, 2);
                Select(ch2, "chanModeCombo", "Differential");
                Select(ch2, "chanRangeCombo", "-1.25 <-> 1.25 V");
                InputCheck(ch2, 1).Checked = true;
                Field<TextBox[]>(ch2, "inputsText")[1].Text = "Bridge";
                module_DigIO digitals = Field<module_DigIO>(inner, "digitals");
                Find<CheckBox>(digitals, "bitOutConfig_5_check").Checked = true;
                Field<CheckBox>(digitals, "digIOenableCheck").Checked = true;

                XmlDocument project = new XmlDocument();
                // The panel saves into a Modules element under a MainSettings root.
                XmlElement modules = (XmlElement)project.AppendChild(project.CreateElement("MainSettings")).AppendChild(project.CreateElement("Modules"));
                Assert.True(panel.SaveToXML(project, modules));
                string saved = modules.InnerXml;

                // Settings are changed after saving, so the load must restore each of them and not
                // just leave them as they were.
                Select(inner, "acqModeCombo", "Burst");
                Field<NumericUpDown>(inner, "acqRateUpDn").Value = 10000;
                Select(ch2, "chanModeCombo", "Single-Ended");
                Find<CheckBox>(digitals, "bitOutConfig_5_check").Checked = false;
                Field<CheckBox>(digitals, "digIOenableCheck").Checked = false;
                Assert.True(panel.LoadFromXML(project, modules));

                Module_Engine.Configuration config = Engine(panel).Config;
                Assert.Equal(Module_Engine.AcquisitionMode.Continuous, config.AcquisitionMode);
                // The 5000 S/s rate reads back as a 200000 ns period, since 1e9 / 5000 = 200000.
                Assert.Equal(200000, config.SamplePeriod);
                Assert.Equal(Module_Engine.AdcChannelMode.Differential, config.AdcChannels[2].Mode);
                Assert.Equal(3, config.AdcChannels[2].Gain);
                Assert.Equal("Bridge", ch2.InputUserName(1));
                Assert.True(config.Dio.Outputs[5].Output);
                Assert.True(config.Dio.InputEnable);
                XmlElement again = project.CreateElement("Modules");
                Assert.True(panel.SaveToXML(project, again));
                // Saving again after the load must give the same XML, so save and load carry the
                // same settings.
                Assert.Equal(saved, again.InnerXml);
            }
        }

        [Fact]
        public void ARenameReachesTheHeaderAndTheProjectAndALoadedNameTheTree()
        {
            // A GUID makes the project file name unique; the file is deleted after the program is
            // disposed.
            string proj = Path.Combine(Path.GetTempPath(), "proj" + Guid.NewGuid().ToString("N") + ".fpr");
            using (ControlProgram program = new ControlProgram())
            {
                module_daq2500x_obsolete daq = program.Module<module_daq2500x_obsolete>("DX0091");
                Label header = Field<Label>(Inner(daq), "label");
                TreeNode node = program.Node("DX0091");
                program.Rename(node, "HSI-West");
                // The header label changes only after a tick, and then shows the user name with
                // the serial in brackets.
                program.Tick();
                Assert.Equal("HSI-West (DX0091)", header.Text);
                using (ControlProgram.FileAnswer(proj, "Save"))
                    program.Menu("mainMenuFileSaveProj").PerformClick();
                XmlDocument saved = new XmlDocument();
                saved.Load(proj);
                // The saved project keeps the user name in the Module element whose SerialNum
                // matches.
                Assert.Equal("HSI-West", saved.SelectSingleNode("/MainSettings/Modules/Module[SerialNum='DX0091']/UserName").InnerText);

                daq.UserName = "";
                program.Tick();
                // With an empty user name and a tick, the header falls back to the serial alone.
                Assert.Equal("DX0091", header.Text);
                using (ControlProgram.FileAnswer(proj, "Open"))
                    program.Menu("mainMenuFileLoadSet").PerformClick();
                // Loading the saved project puts the stored name back on the tree node, even
                // though the panel's name was cleared.
                Assert.Equal("HSI-West", node.Text);
            }
            File.Delete(proj);
        }

        [Fact]
        public void UnknownSerialThrowsTheEnginesError()
        {
            using (new DeviceList("MH0092 FB11 - 1", "DB0092 DB10 MH0092 2"))
            using (Form host = new Form())
            {
                Exception error = null;
                FbUsbTree tree = new FbUsbTree();
                tree.FiberbyteNodeAdded += (s, dev) =>
                {
                    // Devices with any other product id are skipped, so only the device whose
                    // serial the engine does not know is set up.
                    if (dev.Pid() != 0xDB10)
                        return;
                    // a serial the hsi engine does not know
                    try { new module_daq2500x_obsolete().SetUp(new ixtabex_com.sync.System(), dev, (o, m) => { }, x => { }); }
                    catch (Exception e) { error = e; }
                };
                host.Controls.Add(tree);
                host.Show();
                tree.Init((o, m) => { });
                // Pump runs until the handler has stored an error, with a limit of 20; false means
                // SetUp never threw.
                Assert.True(DeviceList.Pump(() => error != null, 20));
                Assert.IsType<COMException>(error);
                Assert.Contains("DB0092", error.Message);
            }
        }

        [Fact]
        public void Board36PanelComesAndGoesWithItsBoard()
        {
            using (DeviceList list = new DeviceList("MH0093 FB11 - 1", "DB0093 DB10 MH0093 2"))
            using (Form host = new Form())
            {
                module_board36 panel = DeviceList.ModulePanel<module_board36>(host, new List<string>(), 0xDB10);
                panel.TimerTick(true);
                Assert.Equal("Board36 DB0093", Field<Label>(panel, "label").Text);
                Assert.Equal("Board36", panel.ShortTypeDescriptor);

                FbUsbTree tree = host.Controls.OfType<FbUsbTree>().Single();
                // Removing a device drops the control that the device carries as its RefObject,
                // which is how the Board36 panel leaves the form.
                tree.FiberbyteNodeDeleted += (s, dev) => host.Controls.Remove((Control)dev.RefObject());
                // Writing the list with only the first line takes the board away.
                list.Write("MH0093 FB11 - 1");
                Assert.True(DeviceList.Pump(() => !host.Controls.Contains(panel), 20), "the panel stayed");
            }
        }

        // ---- the rules the jobs rest on ----

        [Fact]
        public void ChannelSlotsFollowTheCheckedInputsAndDifferentialPairs()
        {
            using (new DeviceList(Bus))
            using (Form host = new Form())
            {
                module_daq2500x_obsolete panel = Panel(host, new List<string>());
                module_ADCchan ch0 = Channel(panel, 0);
                Module_Engine.Configuration.AdcChannel config = Engine(panel).Config.AdcChannels[0];
                Select(ch0, "chanModeCombo", "Single-Ended");
                InputCheck(ch0, 1).Checked = true;
                InputCheck(ch0, 3).Checked = true;
                // Inputs 0, 1 and 3 fill the four slots in order and wrap back to 0 for the last
                // one.
                Assert.Equal(new[] { 0, 1, 3, 0 }, config.TimeSlots.Select(s => s.Input));
                // At 10000 S/s, inputs 1 and 3 hold one slot of four each: 10000 / 4 = 2500 S/s.
                Assert.Equal("Effective rate: 2,500 S/s", Field<Label>(ch0, "chanEffRateLabel").Text);
                // the last checked input stays
                InputCheck(ch0, 0).Checked = false;
                InputCheck(ch0, 1).Checked = false;
                InputCheck(ch0, 3).Checked = false;
                // Unchecking input 3, the only one still checked, does not take: at least one
                // input stays checked and it takes all four slots.
                Assert.True(InputCheck(ch0, 3).Checked);
                Assert.Equal(new[] { 3, 3, 3, 3 }, config.TimeSlots.Select(s => s.Input));
                // differential: pairs 0/2 and 1/3, so inputs 2 and 3 go and input 0 takes over
                Select(ch0, "chanModeCombo", "Differential");
                Assert.False(InputCheck(ch0, 3).Checked);
                Assert.False(InputCheck(ch0, 3).Enabled);
                // In differential mode the inputs are pairs 0/2 and 1/3; the third and fourth rows
                // show "-", and their check boxes are cleared and disabled.
                Assert.Equal(new[] { "0/2", "1/3", "-", "-" }, Field<Label[]>(ch0, "inputsLabel").Select(l => l.Text));
                // With input 3 gone, input 0 becomes the checked input and takes all four slots.
                Assert.Equal(new[] { 0, 0, 0, 0 }, config.TimeSlots.Select(s => s.Input));
            }
        }

        /// <summary>Raw records as the engine hands them out: a 32-bit cycle counter, high word first, then one word a slot.</summary>
        private class Records : hsi.IDaqData, hsi.ITime
        {
            /// <summary>
            /// One record per cycle number; Count and GetRawData both come from this array.
            /// </summary>
            private readonly uint[] cycles;
            public Records(params uint[] cycles) { this.cycles = cycles; }
            public int Count { get { return cycles.Length; } }
            public int AnalogChannelsCount { get { return 1; } }
            public hsi.ITime StartTime { get { return this; } }
            public int GetAnalogChannelNumber(int index) { return 0; }
            public int GetAnalogChannelInput(int index, int timeSlot) { return 0; }
            public int UsbFrame { get { return 0; } }
            public uint PcClock { get { return 0; } }
            public DateTime Date { get { return DateTime.Now; } }
            public ushort[] GetRawData()
            {
                // Each cycle becomes six words: the counter's high and low halves, then four
                // identical slot words. For example 0xFFFFFFFE gives 0xFFFF, 0xFFFE, then the four
                // slot words.
                return cycles.SelectMany(c => new ushort[] { (ushort)(c >> 16), (ushort)c, 0x8000, 0x8000, 0x8000, 0x8000 }).ToArray();
            }
        }

        [Fact]
        public void RecordDecodeCountsGapsAndFollowsTheCounterOverItsWrap()
        {
            using (new DeviceList(Bus))
            using (Form host = new Form())
            {
                module_daq2500x_obsolete panel = Panel(host, new List<string>());
                Module_Base inner = Inner(panel);
                for (int c = 1; c < 4; c++)
                    Select(Channel(panel, c), "chanModeCombo", "Disabled");
                // The burst leaves the decoder set up for this configuration, but it also leaves
                // its own last cycle number and gap count behind.
                Burst(panel);
                Func<Records, Module_Base.DataBlock_1_1> decode = records =>
                {
                    // ProcessNewAcqData is called directly with the hand-made records, and the
                    // block it builds is read back from lastAcquisitionData.
                    Assert.True((bool)Call(inner, "ProcessNewAcqData", records));
                    return inner.lastAcquisitionData;
                };
                // Both are reset after the burst, so cycle 1 follows 0 and the first block counts
                // no gap.
                inner.lastCycleNumber = 0;
                inner.gapsCount = 0;
                decode(new Records(1, 2, 3));
                decode(new Records(6, 7));                    // 4 and 5 lost
                // The jump from 3 to 6 loses cycles 4 and 5, one gap each.
                Assert.Equal(2, inner.GapsCount);
                decode(new Records(0xFFFFFFFE, 0xFFFFFFFF));
                Module_Base.DataBlock_1_1 wrapped = decode(new Records(0, 1));
                // The wrap from 0xFFFFFFFF to 0 is followed by adding 2^32 to the cycle count.
                Assert.Equal(0x100000000UL, wrapped.cycleCountOverflowCorr);
                decode(new Records(2, 3));
                // Still 2: the blocks from 0xFFFFFFFE through the wrap to 3 add no gaps.
                Assert.Equal(2, inner.GapsCount);
                // the wrapped block's times go on from the counter: (2^32 + cycle) * 4 slots * 100 us
                string path = Path.GetTempFileName();
                using (FileStream file = File.Create(path))
                    new BinaryFormatter().Serialize(file, wrapped);
                using (FileStream file = File.OpenRead(path))
                using (StreamWriter writer = new StreamWriter(path + ".csv"))
                {
                    Module_Base reader = new Module_Base();
                    foreach (string version in new[] { "expectedDataVer1", "expectedDataVer2" })
                        typeof(Module_Base).GetField(version, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(reader, 1);
                    Assert.True(reader.LogFileDataToCSV(file, writer, new BinaryFormatter(), ";"));
                }
                // The first CSV field is the first row's time in seconds, 2^32 * 4 * 100000 ns /
                // 1e9 = 1717986.9184, formatted with N5 exactly as the CSV writes it.
                Assert.Equal((0x100000000UL * 4 * 100000 / 1e9).ToString("N5"), File.ReadAllLines(path + ".csv")[0].Split(';')[0]);
            }
        }
    }
}
