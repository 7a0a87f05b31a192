/*
 * Drives the main graph, main function and file convert windows the way MainForm uses them. They
 * are fed either hand-built DAQ-2500X GII blocks or live blocks from a Legato and a GII panel
 * started together on the simulated hub. Private controls, fields and handlers are reached through
 * Field, Call, Click, OpenFile and Find imported from LegatoTest, and modal message and file
 * dialogs are answered by Dialogs callbacks. SyncRun sets up the two modules, starts them on one
 * hub tick and polls their blocks for the graph, function and convert tests.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Com.Ixtabex;
using ixtabex_com.sync;
using Modules;
using Modules.Daq2500xGII;
using Modules.Legato;
using SyncGraph;
using Xunit;
using static Tests.LegatoTest;
using GiiBlock = Modules.Daq2500xGII.module_daq2500xGII.DataBlock_1_1;

namespace Tests
{
    /// <summary>The main graph, main function and file convert windows, made as MainForm makes them.</summary>
    public class WindowsTest
    {
        /// <summary>
        /// One master hub with a Legato on port 2 and a GII on port 3; SyncRun creates its hub by
        /// the MH0101 serial, so the two must match.
        /// </summary>
        private static readonly string[] Bus = { "MH0101 FB11 - 1", "LG0101 FB12 MH0101 2", "DQ0101 FB13 MH0101 3" };

        /// <summary>A GII block of one signal a channel, sampled every step ns from fromNs.</summary>
        private static GiiBlock Block(string serial, ulong startNs, ulong fromNs, int count, ulong stepNs, Func<double, double> volts, params int[] channels)
        {
            // startNs, the serial and the date belong to the block, while each sample's nsTime
            // comes from fromNs: with fromNs 10,000,000, stepNs 100,000 and count 100 the samples
            // run from 10.0 ms to 19.9 ms.
            GiiBlock block = new GiiBlock { SerialString = serial, UserName = "", startNs = startNs, isInSync = true, date = DateTime.Now };
            // One signal per channel number given, all with the same sample times and voltMax 10;
            // volts receives each sample's time in seconds.
            block.signals = channels.Select(c => new GiiBlock.SignalStruct_1_1
            {
                channelNum = c,
                inputNum = 0,
                userName = "",
                voltMax = 10,
                data = Enumerable.Range(0, count).Select(i => new module_daq2500xGII.SampleStruct_1_1
                {
                    nsTime = fromNs + (ulong)i * stepNs,
                    voltage = volts((fromNs + (ulong)i * stepNs) / 1e9)
                }).ToArray()
            }).ToArray();
            return block;
        }

        /// <summary>
        /// NewData takes every block first, then five DoEvents passes let queued paint and control
        /// updates run before the caller checks the window.
        /// </summary>
        private static void Feed(MainGraphForm graph, params object[] blocks)
        {
            foreach (object block in blocks)
                graph.NewData(block);
            for (int i = 0; i < 5; i++)
                Application.DoEvents();
        }

        private static string TriggerButton(MainGraphForm graph) { return Field<Button>(graph, "trigReArmBut").Text; }

        [Fact]
        public void SingleShotWaitsForTheEdgeThenGathersASecondAndHolds()
        {
            using (MainGraphForm graph = new MainGraphForm((o, m) => { }))
            {
                graph.Show();
                Field<RotarySwitch>(graph, "rotSwTimeBase").SetValue(0.0001);          // 0.1 ms/div: 2.2 ms of history arms it
                Field<RadioButton>(graph, "trigModeSingleCheck").Checked = true;
                TextBox level = Field<TextBox>(graph, "trigLevelText");
                level.Text = "0.5";
                // Running the Leave handler applies the typed level the way leaving the box does;
                // only then is the armed state checked.
                Call(graph, "trigLevelText_Leave", level, EventArgs.Empty);
                Assert.Equal("Armed...", TriggerButton(graph));

                // 10 ms low, then a rise through 0.5 V at 10 ms, then high
                Func<double, double> step = t => t < 0.010 ? 0.0 : 1.0;
                // The first block covers 0 to 9.9 ms, all at 0 V, so it holds no crossing and the
                // trigger stays armed; the second starts at 10 ms at 1 V and triggers.
                Feed(graph, Block("DQ1", 0, 0, 100, 100000, step, 0));
                Assert.Equal("Armed...", TriggerButton(graph));
                Feed(graph, Block("DQ1", 0, 10000000, 100, 100000, step, 0));
                Assert.Equal("Collecting...", TriggerButton(graph));
                Assert.False(Field<ToolStripButton>(graph, "toolStripButDataSave").Enabled);
                // a second of data after the edge completes the shot, which then holds
                for (ulong from = 20000000; from < 1100000000; from += 100000000)
                    Feed(graph, Block("DQ1", 0, from, 1000, 100000, step, 0));
                // The loop fed 11 blocks of 1000 samples from 20 ms, reaching 1119.9 ms, more than
                // a second past the 10 ms edge. The shot is then complete, Save Data is enabled,
                // and NewData returns false for a further block while it holds.
                Assert.Equal("Trigger", TriggerButton(graph));
                Assert.True(Field<ToolStripButton>(graph, "toolStripButDataSave").Enabled);
                Assert.False(graph.NewData(Block("DQ1", 0, 1100000000, 10, 100000, step, 0)));
                // the button arms it again
                Field<Button>(graph, "trigReArmBut").PerformClick();
                Assert.Equal("Armed...", TriggerButton(graph));

                // normal mode arms again by itself once the shot is drawn
                Field<RadioButton>(graph, "trigModeNormalCheck").Checked = true;
                Func<double, double> fall = t => t < 1.2 ? 1.0 : 0.0;
                // Edge track 0, with its Scroll handler run, makes the falling step at 1.2 s count
                // as the trigger, as the Collecting state after the 1.2 s block shows.
                Field<TrackBar>(graph, "trigEdgeTrack").Value = 0;
                Call(graph, "trigEdgeTrack_Scroll", null, EventArgs.Empty);
                Feed(graph, Block("DQ1", 0, 1100000000, 1000, 100000, fall, 0));
                Feed(graph, Block("DQ1", 0, 1200000000, 1000, 100000, fall, 0));
                Assert.Equal("Collecting...", TriggerButton(graph));
                for (ulong from = 1300000000; from < 2300000000; from += 100000000)
                    Feed(graph, Block("DQ1", 0, from, 1000, 100000, fall, 0));
                // Ten blocks from 1.3 s reach 2.3 s, over a second after the fall; normal mode
                // then re-arms without a click, which Pump waits for.
                Assert.True(DeviceList.Pump(() => TriggerButton(graph) == "Armed...", 5), "normal mode stayed " + TriggerButton(graph));
            }
        }
    
        /// <summary>
        /// Calls the protected OnMouseDown, OnMouseMove or OnMouseUp of target through reflection
        /// with a single click at (x, y), so the control's mouse handlers run without real input.
        /// </summary>
        private static void Mouse(Control target, string action, MouseButtons button, int x, int y)
        {
            typeof(Control).GetMethod("On" + action, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(target, new object[] { new MouseEventArgs(button, 1, x, y, 0) });
        }

        private static object Signal(MainGraphForm graph, int index)
        {
            // The Tag of each top-level node in the signal tree is its signal object, so index
            // follows the tree's order.
            return Field<TreeView>(graph, "treeViewSignals").Nodes[index].Tag;
        }

        private static T Member<T>(object owner, string name, params object[] args)
        {
            // A public property of that name wins and args are then ignored; otherwise the public
            // method of that name is invoked with args, which must match its parameters.
            System.Reflection.PropertyInfo property = owner.GetType().GetProperty(name);
            if (property != null)
                return (T)property.GetValue(owner);
            return (T)owner.GetType().GetMethod(name).Invoke(owner, args);
        }

        /// <summary>A single shot of two GII channels: channel 1 steps up at 10 ms and goes on for 1.1 s; channel 0 has no sample near the edge.</summary>
        private static MainGraphForm SingleShot()
        {
            // Each trigger signal selection follows the block that introduces its channel, channel
            // 0 before index 0 and channel 1 before index 1.
            MainGraphForm graph = new MainGraphForm((o, m) => { });
            graph.Show();
            Field<RotarySwitch>(graph, "rotSwTimeBase").SetValue(0.0001);
            Field<RadioButton>(graph, "trigModeSingleCheck").Checked = true;
            // Zero before 10 ms, then 1 plus a sine of amplitude 1, so channel 1 rises through 0.5
            // V at the 10 ms step.
            Func<double, double> step = t => t < 0.010 ? 0.0 : 1.0 + Math.Sin(t * 2000);
            Feed(graph, Block("DQ2", 0, 0, 50, 100000, step, 0));
            Field<ComboBox>(graph, "trigSignalCombo").SelectedIndex = 0;
            Feed(graph, Block("DQ2", 0, 0, 100, 100000, step, 1));
            Field<ComboBox>(graph, "trigSignalCombo").SelectedIndex = 1;
            TextBox level = Field<TextBox>(graph, "trigLevelText");
            level.Text = "0.5";
            Call(graph, "trigLevelText_Leave", level, EventArgs.Empty);
            // channel 0 goes on with one sample a block, 50 ms into it
            for (ulong from = 10000000; from < 1200000000; from += 100000000)
                Feed(graph, Block("DQ2", 0, from, 1000, 100000, step, 1), Block("DQ2", 0, from + 50000000, 1, 100000, step, 0));
            // The loop gives channel 1 samples from 10 ms to 1209.9 ms and channel 0 single
            // samples at 60, 160 and on to 1160 ms; none of channel 0's fall in the graphed
            // window, as the empty column in the export test shows.
            Assert.Equal("Trigger", TriggerButton(graph));
            return graph;
        }

        [Fact]
        public void SingleShotIsExportedSavedZoomedAndReadByTheCursor()
        {
            // Files go to a fixed temp subfolder; each is deleted before its dialog so the checks
            // read only what this run wrote.
            string dir = Path.Combine(Path.GetTempPath(), "graph_test");
            Directory.CreateDirectory(dir);
            using (MainGraphForm graph = SingleShot())
            {
                // Save Data: every sample of the window, channel 0 having none there
                string csv = Path.Combine(dir, "shot.csv");
                File.Delete(csv);
                // Dialogs answers the Save dialog with the csv path through OpenFile while the
                // button's handler runs.
                using (new Dialogs((d, m) => OpenFile(d, csv, "Save")))
                    Field<ToolStripButton>(graph, "toolStripButDataSave").PerformClick();
                string[] lines = File.ReadAllLines(csv);
                string sep = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;
                Assert.Equal("Time (nS)" + sep + "Signal 1" + sep + "Signal 2", lines[8]);
                List<string[]> rows = lines.Skip(9).Select(l => l.Split(new[] { sep }, StringSplitOptions.None)).ToList();
                object shown = Signal(graph, 1);
                int start = Member<int>(shown, "IndexFromTime", (double)Field<ulong>(graph, "graphStartNs"));
                int end = Member<int>(shown, "IndexFromTime", (double)Field<ulong>(graph, "graphEndNs"));
                // The row count must equal the samples of the shown signal between the graph's
                // start and end times, found with IndexFromTime and IndexDifference; the first
                // signal's column is empty on every row and the second parses as a number.
                Assert.Equal(Member<int>(shown, "IndexDifference", start, end), rows.Count);
                Assert.All(rows, r => Assert.Equal("", r[1]));
                Assert.All(rows, r => double.Parse(r[2]));

                // Save Image writes a bitmap file; Copy Image says so
                string bmp = Path.Combine(dir, "shot.bmp");
                File.Delete(bmp);
                using (new Dialogs((d, m) => OpenFile(d, bmp, "Save")))
                    Field<ToolStripButton>(graph, "toolStripButGraphSave").PerformClick();
                // A bitmap file begins with the two bytes B and M.
                Assert.Equal("BM", new string(File.ReadAllBytes(bmp).Take(2).Select(b => (char)b).ToArray()));
                // no picture is left where later file dialogs open: Mono's dialog can hang closing while it makes a thumbnail
                File.Delete(bmp);
                using (Dialogs dialogs = new Dialogs((d, m) => Dialogs.Press(d, "OK")))
                {
                    Field<ToolStripButton>(graph, "toolStripButGraphClip").PerformClick();
                    // Copy Image puts up one message box, which Dialogs closes with OK and records
                    // in Seen.
                    Assert.Equal(new[] { "Graph image copied to clipboard" }, dialogs.Seen);
                }

                // zoom into the left half, then back out
                PictureBox picture = Field<PictureBox>(graph, "pictureBoxGraph");
                ToolStripButton zoomIn = Field<ToolStripButton>(graph, "toolStripButZoomIn"), zoomOut = Field<ToolStripButton>(graph, "toolStripButZoomOut");
                zoomIn.PerformClick();
                // gLeft, gRight, gTop and gBot are the plot edges in picture pixels; dragging from
                // the top-left corner to the bottom middle selects the left half.
                int left = Field<int>(graph, "gLeft"), right = Field<int>(graph, "gRight"), top = Field<int>(graph, "gTop"), bottom = Field<int>(graph, "gBot");
                Mouse(picture, "MouseDown", MouseButtons.Left, left, top);
                Mouse(picture, "MouseMove", MouseButtons.Left, (left + right) / 2, bottom);
                Mouse(picture, "MouseUp", MouseButtons.Left, (left + right) / 2, bottom);
                // Half the width takes tDivMax from 20 to about 10, compared to one decimal place;
                // zoom out then restores exactly 20.
                Assert.Equal(10f, Field<float>(graph, "tDivMax"), 1);
                Assert.True(zoomOut.Enabled);
                zoomOut.PerformClick();
                Assert.Equal(20f, Field<float>(graph, "tDivMax"));

                // reset peak hold clears the peaks shown under a signal
                Field<ToolStripButton>(graph, "toolStripButResetPeakHold").PerformClick();
                // The assertion reads the node texts after panel2_Paint has run once with a null
                // sender and null args; node 1's fourth child then shows Max with dashes.
                Call(graph, "panel2_Paint", null, null);
                Assert.Equal("Max ----", Field<TreeView>(graph, "treeViewSignals").Nodes[1].Nodes[3].Text);

                // the cursor follows the trace and reads volts and seconds
                ToolStripButton cursor = Field<ToolStripButton>(graph, "toolStripButCursor");
                cursor.PerformClick();
                // Mouse down at the plot centre places the cursor; a 5 px move with no button held
                // updates the volts-at-seconds readout.
                Mouse(picture, "MouseDown", MouseButtons.Left, (left + right) / 2, (top + bottom) / 2);
                Mouse(picture, "MouseMove", MouseButtons.None, (left + right) / 2 + 5, (top + bottom) / 2);
                string readout = Field<ToolStripTextBox>(graph, "toolStripTextCursor").Text;
                Assert.Matches(@"^-?[\d.,]+ volts @ [\d.,]+ sec$", readout);
                // The seconds are the text between '@' and 'sec', parsed in the current culture,
                // and must lie within the 0 to 1.2 s span of the shot.
                double seconds = double.Parse(readout.Substring(readout.IndexOf('@') + 1).Replace("sec", ""));
                Assert.InRange(seconds, 0.0, 1.2);
            }
        }
    
        /// <summary>A Legato (input 2 with its frequency) and a GII on the hub, started on one tick of the
        /// hub's clock as MainForm's sync start does; Blocks collects their data as the acquisition loop does.</summary>
        private sealed class SyncRun
        {
            /// <summary>
            /// Both panels are built by ModulePanel on the caller's host and share one messages
            /// list, which must stay empty through the whole setup.
            /// </summary>
            public readonly module_legato Legato;
            public readonly module_daq2500xGII Daq;

            public SyncRun(Form host, string logDir)
            {
                List<string> messages = new List<string>();
                Legato = DeviceList.ModulePanel<module_legato>(host, messages, 0xFB12);
                Daq = DeviceList.ModulePanel<module_daq2500xGII>(host, messages, 0xFB13);
                // SetInput and FunctionCombos come from LegatoTest; input row 1 is I/O 2, whose
                // Frequency value the function window test reads.
                SetInput(Rows(Legato)[1]);
                Legato.TimerTick(true);
                FunctionCombos(Legato)[0].SelectedItem = "Frequency";
                if (logDir != null)
                {
                    // Given a log folder, the two modules log to lg and dq there, which the
                    // convert test later reads as lg.dab and dq.dab.
                    Click(Find<CheckBox>(Legato, "logFileCheck"));
                    Find<TextBox>(Legato, "logFileNameEdit").Text = Path.Combine(logDir, "lg");
                    Find<CheckBox>(Daq, "logFileCheck").Checked = true;
                    Find<TextBox>(Daq, "logFileNameEdit").Text = Path.Combine(logDir, "dq");
                }
                IMasterHub hub = (IMasterHub)new ixtabex_com.sync.System().Create("MH0101");
                // One start tick, 2,000,000 ticks past the hub's current time, is shared by both
                // modules so that their data begin together.
                ulong tick = hub.GetCurrentTime() + 2000000;
                DateTime date = DateTime.Now;
                // Each module is synced to the hub with zero delay and must confirm with an empty
                // message before either is started; the second loop then starts both on the same
                // tick and date.
                foreach (module_base module in new module_base[] { Legato, Daq })
                {
                    module.Sync(hub, null);
                    module.SetSyncDelayTime(0, 0, 0);
                    module.TimerTick(true);
                    Assert.Equal("", module.ConfirmAcqStart());
                }
                foreach (module_base module in new module_base[] { Legato, Daq })
                    Assert.True(module.StartOn10NsTick(tick, 0, date));
                Assert.Empty(messages);
            }

            public List<object> Blocks(int ms)
            {
                // Sleeps ms, then takes each module's latest block only when DataUpdate reports
                // new data, so a call returns zero, one or two blocks.
                Thread.Sleep(ms);
                List<object> blocks = new List<object>();
                foreach (module_base module in new module_base[] { Legato, Daq })
                    if (module.DataUpdate())
                        blocks.Add(module.lastAcquisitionData);
                return blocks;
            }

            public void Stop()
            {
                Legato.Stop();
                Daq.Stop();
            }
        }

        [Fact]
        public void MainGraphShowsTheModulesSignalsWithTheirSettings()
        {
            using (new DeviceList(Bus))
            using (Form host = new Form())
            using (MainGraphForm graph = new MainGraphForm((o, m) => { }))
            {
                SyncRun run = new SyncRun(host, null);
                graph.Show();
                // Eight rounds of 50 ms polls feed the graph before the modules stop.
                for (int i = 0; i < 8; i++)
                    Feed(graph, run.Blocks(50).ToArray());
                run.Stop();

                // the Legato's input and the GII's four channels, each drawn in its colour
                TreeView tree = Field<TreeView>(graph, "treeViewSignals");
                List<object> signals = tree.Nodes.Cast<TreeNode>().Select(n => n.Tag).ToList();
                // Four GII channels and the Legato's input give five signals, compared after
                // sorting by their SourceMod serial.
                Assert.Equal(new[] { "DQ0101", "DQ0101", "DQ0101", "DQ0101", "LG0101" }, signals.Select(g => Member<string>(g, "SourceMod")).OrderBy(x => x));
                // Pixels counts the image pixels in a signal's colour; every signal must show at
                // least one within Pump's wait.
                Assert.True(DeviceList.Pump(() => signals.All(g => DeviceList.Pixels(Field<PictureBox>(graph, "pictureBoxGraph").Image, Member<Color>(g, "DispColour")) > 0), 5), "a signal is not drawn");

                // disable and enable, rename, colour
                ComboBox trigger = Field<ComboBox>(graph, "trigSignalCombo");
                tree.SelectedNode = tree.Nodes[0];
                // The menu handler toggles the selected signal: disabled, it leaves the trigger
                // combo with 4 items; enabled again, with 5.
                Call(graph, "menuItemSigTreeEnDis_Click", null, EventArgs.Empty);
                Assert.False(Member<bool>(signals[0], "Enabled"));
                Assert.Equal(4, trigger.Items.Count);
                Call(graph, "menuItemSigTreeEnDis_Click", null, EventArgs.Empty);
                Assert.Equal(5, trigger.Items.Count);
                Call(graph, "treeViewSignals_AfterLabelEdit", tree, new NodeLabelEditEventArgs(tree.Nodes[0], "Pressure"));
                Assert.Equal("Pressure", signals[0].ToString());
                Color before = Member<Color>(signals[0], "DispColour");
                using (new Dialogs((d, m) =>
                {
                    // The colour dialog's callback clicks its 21st SmallColorControl and presses
                    // OK; any swatch other than the old colour passes, and the node's text colour
                    // must follow the signal's.
                    Click(Dialogs.All(d).Where(c => c.GetType().Name == "SmallColorControl").ElementAt(20));
                    Dialogs.Press(d, "OK");
                }))
                    Call(graph, "menuItemSigTreeSelColour_Click", null, EventArgs.Empty);
                Color after = Member<Color>(signals[0], "DispColour");
                Assert.NotEqual(before.ToArgb(), after.ToArgb());
                Assert.Equal(after, tree.Nodes[0].ForeColor);

                // a Y control sets its signal's V/div; the master sets every signal's offset
                YGraphSettings y = Field<YGraphSettings[]>(graph, "ySigSettings")[0];
                // The first Y control, pointed at signal 1 and switched to 2, sets that signal's
                // volts per division; the master's offset edit, applied by its Leave handler, sets
                // 1.5 V on all five signals.
                y.signalCombo.SelectedItem = signals[1];
                y.voltDivRotSw.SetValue(2);
                Assert.Equal(2f, Member<float>(signals[1], "ScaleVoltsDiv"));
                YGraphSettings master = Field<YGraphSettings>(graph, "yMasterGraphSettings");
                TextBox offset = Field<TextBox>(master, "dcOffsetEdit");
                offset.Text = "1.5";
                Call(master, "dcOffsetEdit_Leave", offset, EventArgs.Empty);
                Assert.All(signals, g => Assert.Equal(1.5f, Member<float>(g, "ScaleOffsetVolt")));

                // time base; a word in the trigger level reads 0 V
                Field<RotarySwitch>(graph, "rotSwTimeBase").SetValue(0.01);
                object settings = Field<object>(graph, "trigSettings");
                // requiredNs is time per division × 20 × 1.1 in ns: 0.01 × 20 × 1.1 × 1e9 =
                // 220,000,000 ns, or 0.22 s.
                Assert.Equal((ulong)(0.01 * 20 * 1.1 * 1e9), (ulong)settings.GetType().GetField("requiredNs").GetValue(settings));
                TextBox level = Field<TextBox>(graph, "trigLevelText");
                level.Text = "abc";
                Call(graph, "trigLevelText_Leave", level, EventArgs.Empty);
                // Unparsable text becomes 0 formatted N2 in the current culture, followed by ' V'.
                Assert.Equal(0.ToString("N2") + " V", level.Text);

                // the project keeps the signal settings
                XmlDocument project = new XmlDocument();
                XmlElement graphs = (XmlElement)project.AppendChild(project.CreateElement("MainSettings")).AppendChild(project.CreateElement("MainGraphs"));
                // Saved under MainSettings/MainGraphs. The later changes (5 V/div, a new name,
                // disabling signal 0) must all be undone by LoadFromXML, along with the saved
                // colour and offset.
                Assert.True(graph.SaveToXML(project, graphs));
                float savedVoltDiv = Member<float>(signals[1], "ScaleVoltsDiv");
                y.voltDivRotSw.SetValue(5);
                Assert.Equal(5f, Member<float>(signals[1], "ScaleVoltsDiv"));
                Call(graph, "treeViewSignals_AfterLabelEdit", tree, new NodeLabelEditEventArgs(tree.Nodes[0], "Other"));
                tree.SelectedNode = tree.Nodes[0];
                Call(graph, "menuItemSigTreeEnDis_Click", null, EventArgs.Empty);
                Assert.True(graph.LoadFromXML(project, graphs));
                Assert.Equal("Pressure", signals[0].ToString());
                Assert.True(Member<bool>(signals[0], "Enabled"));
                Assert.Equal(after.ToArgb(), Member<Color>(signals[0], "DispColour").ToArgb());
                Assert.Equal(savedVoltDiv, Member<float>(signals[1], "ScaleVoltsDiv"));
                Assert.Equal(1.5f, Member<float>(signals[1], "ScaleOffsetVolt"));
            }
        }
    
        [Fact]
        public void MainFunctionWindowShowsEachModulesFunctions()
        {
            using (new DeviceList(Bus))
            using (Form host = new Form())
            using (MainFunctionForm functions = new MainFunctionForm((o, m) => { }))
            {
                // SyncRun's panels share one FbUsbTree on host; here only the GII's device is
                // given run.Daq as its reference object.
                SyncRun run = new SyncRun(host, null);
                // one tree holds both modules, as MainForm's does
                FbUsbTree tree = host.Controls.OfType<FbUsbTree>().First();
                Enumerable.Range(0, tree.FbUsbDevCount).Select(tree.FbUsbDev).Single(d => d.SerialNum() == "DQ0101").SetRefObject(run.Daq);
                functions.Show();
                // UpdateTree builds the module nodes from the device tree, PrepareToRun readies
                // them for a run, and three 30 ms polls feed its blocks; TimerTick after Stop
                // shows the values.
                functions.UpdateTree(tree);
                functions.PrepareToRun();
                for (int i = 0; i < 3; i++)
                    foreach (object block in run.Blocks(30))
                        functions.NewData(block);
                run.Stop();
                functions.TimerTick();
                TreeView view = Field<TreeView>(functions, "functionTree");
                TreeNode legato = view.Nodes.Cast<TreeNode>().Single(n => (string)n.Tag == "LG0101");
                TreeNode daq = view.Nodes.Cast<TreeNode>().Single(n => (string)n.Tag == "DQ0101");
                // Nodes are matched by their Tag serial; the Legato shows one line for I/O 2's
                // frequency and the GII none.
                Assert.Equal(new[] { "I/O 2 Frequency: 2000.000 Hz" }, legato.Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.Empty(daq.Nodes);

                // ticked off, a module shows no functions; the project keeps that, and new values wait for the next run
                legato.Checked = false;
                // Unticking a module empties its node at once.
                Assert.Empty(legato.Nodes);
                XmlDocument project = new XmlDocument();
                XmlElement element = (XmlElement)project.AppendChild(project.CreateElement("MainFunctions"));
                Assert.True(functions.SaveToXML(project, element));
                using (MainFunctionForm again = new MainFunctionForm((o, m) => { }))
                {
                    // A second window loads the saved project; with updates ignored, UpdateTree
                    // adds no node, and once they are allowed it adds both modules with their
                    // saved ticks.
                    Assert.True(again.LoadFromXML(project, element));
                    again.SetIgnoreUpdates(true);
                    again.UpdateTree(tree);
                    Assert.Empty(Field<TreeView>(again, "functionTree").Nodes);
                    again.SetIgnoreUpdates(false);
                    again.UpdateTree(tree);
                    // Sorted by Tag, DQ0101 comes before LG0101; reversing gives LG unticked then
                    // DQ ticked, matching false, true.
                    Assert.Equal(new[] { false, true }, Field<TreeView>(again, "functionTree").Nodes.Cast<TreeNode>().OrderBy(n => (string)n.Tag).Select(n => n.Checked).Reverse());
                }
                legato.Checked = true;
                // Ticked again, the kept frequency value returns on the next tick; PrepareToRun
                // then drops it, so the node stays empty until new data arrives.
                functions.TimerTick();
                Assert.Single(legato.Nodes);
                functions.PrepareToRun();
                functions.TimerTick();
                Assert.Empty(legato.Nodes);
            }
        }

        /// <summary>
        /// Puts the sources one per line in the source box and the destination in its box, then
        /// runs the Convert handler. It returns every message box text seen, each answered with OK;
        /// an empty list means the conversion reported nothing.
        /// </summary>
        private static List<string> Convert(ConvertForm form, string dest, params string[] sources)
        {
            Field<TextBox>(form, "textBoxSource").Text = string.Join("\r\n", sources);
            Field<TextBox>(form, "textBoxDest").Text = dest;
            using (Dialogs dialogs = new Dialogs((d, m) => Dialogs.Press(d, "OK")))
            {
                Call(form, "buttonConvert_Click", null, EventArgs.Empty);
                return dialogs.Seen;
            }
        }

        [Fact]
        public void FileConvertMakesACsvOfAFileOrMergesASynchronisedRun()
        {
            string dir = Path.Combine(Path.GetTempPath(), "convert_test");
            Directory.CreateDirectory(dir);
            string sep = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;
            using (new DeviceList(Bus))
            using (Form host = new Form())
            using (ConvertForm form = new ConvertForm((o, m) => { }))
            {
                // With a log folder, SyncRun leaves lg.dab and dq.dab there after three 20 ms
                // polls and Stop.
                SyncRun run = new SyncRun(host, dir);
                List<object> blocks = new List<object>();
                for (int i = 0; i < 3; i++)
                    blocks.AddRange(run.Blocks(20));
                run.Stop();
                string legato = Path.Combine(dir, "lg.dab"), daq = Path.Combine(dir, "dq.dab");

                Assert.Empty(Convert(form, Path.Combine(dir, "lg.csv"), legato));
                string[] one = File.ReadAllLines(Path.Combine(dir, "lg.csv"));
                Assert.Equal("Time (ns)" + sep + "I/O 1" + sep + "I/O 2" + sep + "I/O 3" + sep + "I/O 4" + sep + "I/O 5", one[8]);
                Assert.Empty(Convert(form, Path.Combine(dir, "dq.csv"), daq));
                Assert.StartsWith("Time (ns)" + sep + "Ch. 0 / Inp.  0", File.ReadAllLines(Path.Combine(dir, "dq.csv"))[8]);

                // the two of one run merge on time: every row of each file, its columns beside the other's
                string merged = Path.Combine(dir, "run.csv");
                Assert.Empty(Convert(form, merged, legato, daq));
                string[] lines = File.ReadAllLines(merged);
                Assert.Equal("Merged module file data", lines[0]);
                Assert.Equal(sep + string.Join(sep, Enumerable.Repeat("LG0101", 5).Concat(Enumerable.Repeat("DQ0101", 4))) + sep, lines[5]);
                Assert.Equal(sep + "Channel 0" + sep + "Channel 1" + sep + "Channel 2" + sep + "Channel 3" + sep + "Channel 4" + sep
                    + "Channel 0" + sep + "Channel 1" + sep + "Channel 2" + sep + "Channel 3" + sep, lines[6]);
                List<string[]> rows = lines.Skip(9).Select(l => l.Split(new[] { sep }, StringSplitOptions.None)).ToList();
                List<double> times = rows.Select(r => double.Parse(r[0])).ToList();
                Assert.Equal(times.OrderBy(t => t), times);
                AssertLegatoRows(blocks, rows);
                List<module_daq2500xGII.SampleStruct_1_1> samples = blocks.OfType<GiiBlock>().SelectMany(b => b.signals[0].data).ToList();
                // Each GII channel 0 sample must appear as a row with its exact ns time and, in
                // column 6, its voltage to four places: column 6 is the first GII column after the
                // time and five Legato columns.
                Assert.All(samples, sample => Assert.Contains(rows, r => r[0] == sample.nsTime.ToString() && r[6] == sample.voltage.ToString("0.0000")));
                // 1 time + 5 Legato + 4 GII + 1 empty field from the trailing separator = 11
                // fields on every row.
                Assert.All(rows, r => Assert.Equal(1 + 5 + 4 + 1, r.Length));

                // files of different runs, and no file, are refused
                Find<TextBox>(run.Legato, "logFileNameEdit").Text = Path.Combine(dir, "lg2");
                // A Legato run started with Start rather than on the hub tick writes lg2.dab with
                // its own start; merging it with dq.dab is refused with one message, and so is an
                // empty source list.
                Assert.Equal("", run.Legato.ConfirmAcqStart());
                run.Legato.Start();
                Thread.Sleep(20);
                run.Legato.DataUpdate();
                run.Legato.Stop();
                List<string> refused = Convert(form, merged, Path.Combine(dir, "lg2.dab"), daq);
                Assert.StartsWith("The selected files do not have a common start date/time", refused.Single());
                refused = Convert(form, merged);
                Assert.StartsWith("Please enter a file name / names to convert from.", refused.Single());
            }
        }

        /// <summary>Each Legato transition is a row at its time with the new level in its input's column.</summary>
        private static void AssertLegatoRows(List<object> blocks, List<string[]> rows)
        {
            // Column 2 is I/O 2, held in inputs[1]; each transition must appear as a row at its ns
            // time with its state written as 1 or 0.
            foreach (module_legato.LegatoDataBlock_1_1 block in blocks.OfType<module_legato.LegatoDataBlock_1_1>())
                foreach (module_legato.LegatoDataBlock_1_1.InputDataStruct_1_1 edge in block.inputs[1].inputData)
                    Assert.Contains(rows, r => r[0] == edge.nsTime.ToString() && r[2] == (edge.state ? "1" : "0"));
        }
    }
}
