/*
 * Tests of the Legato module panel. Each test writes a simulated bus with `DeviceList` and builds
 * the panel as the tree's node-added handler does. It then drives the panel's controls, its modal
 * dialogs (answered by `Dialogs`) and its public methods. Finally it checks the simulated device
 * (`SimLegato`), the data blocks the panel hands out, or the files it writes. Reflection helpers
 * reach private fields, handlers and `On...` methods by name, so renaming one of those fields
 * breaks these tests at run time, not at compile time. The fixture's assembly attribute runs the
 * tests one at a time, because `DeviceList` sets a process-wide environment variable.
 */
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
        /// <summary>
        /// The Legato line carries product id FB12, which `Panel` waits for, and serial LG0071,
        /// which the information tab shows. MH0071 is the hub serial that the sync test opens.
        /// </summary>
        private static readonly string[] Bus = { "MH0071 FB11 - 1", "LG0071 FB12 MH0071 2" };

        /// <summary>
        /// `ModulePanel` pumps messages until the tree reports a device of product id 0xFB12 at
        /// connection speed 2 and its panel's `SetUp` succeeds. It fails the test after 20 s. One
        /// timer tick is then run before a test gets the panel.
        /// </summary>
        private static module_legato Panel(Form host, List<string> messages)
        {
            // The panel is docked into the host window and brought to the front, so the host must
            // stay alive for the whole test.
            module_legato panel = DeviceList.ModulePanel<module_legato>(host, messages, 0xFB12);
            panel.TimerTick(true);
            return panel;
        }

        /// <summary>
        /// `GetField` with `BindingFlags.Instance` does not return private fields that a base class
        /// declares, so the loop climbs from the runtime type through every base type. This is how
        /// `Tool` reaches `toolStrip1` on any `module_base` subclass.
        /// </summary>
        internal static T Field<T>(object owner, string name)
        {
            for (Type t = owner.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                if (f != null)
                    return (T)f.GetValue(owner);
            }
            // No type in the chain has the field. Using a wrong `T` for a found field throws
            // `InvalidCastException` instead.
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        internal static object Call(object owner, string method, params object[] args)
        {
            // Only the runtime type's non-public instance methods are searched, with no base-type
            // walk. A missing name makes `GetMethod` return null, so `Invoke` throws
            // `NullReferenceException`. Exceptions thrown by the handler arrive wrapped in
            // `TargetInvocationException`.
            return owner.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(owner, args);
        }

        internal static T Find<T>(Control parent, string name) where T : Control
        {
            // The `true` argument searches all descendants by `Name`. `First` throws
            // `InvalidOperationException` when nothing matches.
            return (T)parent.Controls.Find(name, true).First();
        }

        /// <summary>A user's click on a control.</summary>
        internal static void Click(Control control)
        {
            // The protected `OnClick` is invoked by reflection, so the call dispatches virtually.
            // A `CheckBox`'s own override therefore runs and toggles `Checked`, as the tests that
            // click `cableDelayCompEnable` and then read `CableCompEnabled` rely on.
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
        }

        /// <summary>
        /// Works only while the panel talks to the simulated device. The cast fails for any other
        /// `ILegato`.
        /// </summary>
        private static SimLegato Device(module_legato panel) { return (SimLegato)Field<ILegato>(panel, "legatoI"); }
        /// <summary>
        /// Index `i` of the array is the row captioned "Channel: i+1", as the configuration test
        /// checks.
        /// </summary>
        internal static legato_io_setup[] Rows(module_legato panel) { return Field<legato_io_setup[]>(panel, "ioChannels"); }

        internal static ToolStripButton Tool(module_base panel, string text)
        {
            // `Single` throws when no button, or more than one, has this text.
            return Field<ToolStrip>(panel, "toolStrip1").Items.OfType<ToolStripButton>().Single(b => b.Text == text);
        }

        /// <summary>Answers a file dialog: the file name (its second box) and Open, or Save.</summary>
        internal static void OpenFile(Form dialog, string path, string button = "Open")
        {
            // The filter on the exact `ComboBox` type skips subclasses of `ComboBox`. The second
            // remaining box is taken as the file-name entry. `ElementAt` throws when fewer than
            // two exist.
            Dialogs.All(dialog).OfType<ComboBox>().Where(c => c.GetType() == typeof(ComboBox)).ElementAt(1).Text = path;
            Dialogs.Press(dialog, button);
        }

        /// <summary>Presses Run; a refusal's message box is answered and fails the test.</summary>
        internal static void Run(module_base panel)
        {
            // The `Dialogs` timer only ticks while a message loop runs, which a refusal's modal
            // box provides. Pressing OK lets `PerformClick` return, and an empty `Seen` then
            // proves no box opened at all.
            using (Dialogs dialogs = new Dialogs((d, m) => Dialogs.Press(d, "OK")))
            {
                Tool(panel, "Run").PerformClick();
                Assert.Empty(dialogs.Seen);
            }
        }

        internal static void SetInput(legato_io_setup row)
        {
            // The radio's checked-change is what turns the channel into an input. The
            // configuration test shows the device's channel `Io` following it.
            Find<RadioButton>(row, "IoModeInRadio").Checked = true;
        }

        /// <summary>Runs the module a while and takes its data as MainForm's acquisition loop does.</summary>
        private static Block Acquire(module_legato panel, int ms)
        {
            // The sleep lets the simulated device produce this many milliseconds of input.
            // `DataUpdate` must report a new block, which `lastAcquisitionData` then holds as a
            // version 1.1 block.
            Thread.Sleep(ms);
            Assert.True(panel.DataUpdate());
            return (Block)panel.lastAcquisitionData;
        }

        private static ulong[] Times(Block block, int input)
        {
            // `nsTime` of every recorded event of one input, in block order.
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
                // Five rows exist, and their group captions number the channels from 1.
                Assert.Equal(new[] { "Channel: 1", "Channel: 2", "Channel: 3", "Channel: 4", "Channel: 5" },
                    rows.Select(r => Find<GroupBox>(r, "groupBox1").Text));

                // Rows 1 and 2 become inputs; row 1 gets the CMOS level and row 2 a custom level.
                // Rows 0 and 3 stay outputs, as the check below reads through the device.
                SetInput(rows[1]);
                Find<RadioButton>(rows[1], "IoLevCmosRadio").Checked = true;
                SetInput(rows[2]);
                Find<RadioButton>(rows[2], "IoLevCustomRadio").Checked = true;
                Find<NumericUpDown>(rows[2], "IoLevCustomUpDn").Value = 3.3m;
                Find<TextBox>(rows[0], "userNameText").Text = "Trigger";
                // Only the first four channels are compared. An output shows an orange LED and an
                // input a green one.
                Assert.Equal(new[] { false, true, true, false }, device.ChannelList.Take(4).Select(c => c.Io == LegatoIo.input));
                Assert.Equal(LegatoLedColor.Orange, device.ChannelList[0].Led);
                Assert.Equal(LegatoLedColor.Green, device.ChannelList[1].Led);
                Assert.Equal(2.0, device.ChannelList[1].Voltage);
                // The custom level passes through a decimal `NumericUpDown`, so it is compared to
                // six decimal places instead of exactly.
                Assert.Equal(3.3, device.ChannelList[2].Voltage, 6);
                Assert.Equal("Trigger", ((IO_interface)rows[0]).IoName());

                // "Set" loops output 1 back through the input the dialog offers first; a BNC row keeps the whole delay
                using (Dialogs dialogs = new Dialogs((d, m) => Dialogs.Press(d, "Measure delay")))
                    Find<Button>(rows[0], "cableDelayBut").PerformClick();
                // The delay is measured again straight on the device, with channel 2 as the
                // receiver. The edit must show that value in ns to one decimal; for example,
                // 2.34e-8 s shows as "23.4".
                double measured = device.ChannelList[0].MeasureTxRxDelay(device.ChannelList[1], null);
                Assert.Equal((measured * 1e9).ToString("#0.0"), Find<TextBox>(rows[0], "cableDelayEdit").Text);

                // The log-name box is disabled until the log check box is ticked. The file dialog
                // is then answered with the path, which must land in the box unchanged.
                Click(Find<CheckBox>(panel, "cableDelayCompEnable"));
                Assert.True(panel.CableCompEnabled);
                Assert.False(Find<TextBox>(panel, "logFileNameEdit").Enabled);
                Click(Find<CheckBox>(panel, "logFileCheck"));
                Assert.True(Find<TextBox>(panel, "logFileNameEdit").Enabled);
                string logName = Path.Combine(Path.GetTempPath(), "bench.dab");
                using (new Dialogs((d, m) => OpenFile(d, logName)))
                    Find<Button>(panel, "logFileNameBut").PerformClick();
                Assert.Equal(logName, Find<TextBox>(panel, "logFileNameEdit").Text);
                // No error reached the panel's message callback during all of the above.
                Assert.Empty(messages);
            }
        }

        private static void Mouse(Control target, string action, MouseButtons button, int x, int y)
        {
            // Builds the method name from the action, such as "OnMouseDown", and raises it with
            // one click, the given button and no wheel delta.
            typeof(Control).GetMethod("On" + action, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(target, new object[] { new MouseEventArgs(button, 1, x, y, 0) });
        }

        private static string Events(IO_interface io)
        {
            // Lists the pattern as tick plus H or L; for example, "0H 5L" is high from tick 0 and
            // low from tick 5. Ticks are 10 ns, as the editor test shows with 130 ns becoming 13.
            return string.Join(" ", Enumerable.Range(0, io.PatternEventCount()).Select(i => io.PatternEvent(i)).Select(e => e.tick + (e.tickEvent ? "H" : "L")));
        }

        [Fact]
        public void OutputTabEditsThePatternsThatStartSends()
        {
            using (new DeviceList(Bus))
            using (Form host = new Form())
            {
                module_legato panel = Panel(host, new List<string>());
                // The Output Settings tab is selected before the editor is driven, so its controls
                // are the ones on screen.
                legato_output_setup output = Find<legato_output_setup>(panel, "legato_output_setup1");
                TabControl tabs = Field<TabControl>(panel, "tabControl1");
                tabs.SelectedTab = Field<TabPage>(panel, "tabPageOutSettings");
                // `Io(n)` is the interface of the channel in row n, so `io0` is output 1 and `io1`
                // is output 2.
                IO_interface io0 = panel.Io(0), io1 = panel.Io(1);

                // the wizard of output 2: 2.5 MHz
                Button channel2 = Find<Panel>(output, "outputButsPanel").Controls.OfType<Button>().Single(b => 1.Equals(b.Tag));
                // Set from inside the dialog handler, which runs on the dialog's own message loop
                // before `PerformClick` returns.
                string inKHz = null;
                using (new Dialogs((d, m) =>
                {
                    // The frequency is entered in the first unit, then read back in the second
                    // unit. The first unit is selected again before OK, so the 2.5 is stored in
                    // its own unit.
                    Find<RadioButton>(d, "outTypeFreqRadio").Checked = true;
                    Find<ComboBox>(d, "outFreqUnitsCombo").SelectedIndex = 0;
                    Find<TextBox>(d, "outFreqEdit").Text = "2.5";
                    Find<ComboBox>(d, "outFreqUnitsCombo").SelectedIndex = 1;     // the same frequency in kHz
                    inKHz = Find<TextBox>(d, "outFreqEdit").Text;
                    Find<ComboBox>(d, "outFreqUnitsCombo").SelectedIndex = 0;
                    Dialogs.Press(d, "OK");
                }))
                    channel2.PerformClick();
                // The frequency is kept in Hz (2.5 MHz is 2.5e6) together with its display base.
                // The button caption ends with six decimals.
                Assert.Equal(OutputModeType.setFreq, io1.OutputMode());
                Assert.Equal(2.5e6, io1.OutputFreq());
                Assert.Equal(Com.Ixtabex.DataDef.FreqBase.MHz, io1.OutputFreqBase());
                Assert.EndsWith("Output, 2.500000 MHz", channel2.Text);
                // Formatting 2500 with the current culture matches the dialog's own formatting
                // whatever the decimal separator is.
                Assert.Equal(2500.ToString("#0.000000"), inKHz);

                // output 1 on the graphical editor: band 1 lies at y 25..55, a 5 ns tick is pixels_Tick wide after 20
                Panel view = Find<Panel>(output, "panel1");
                // With integer division in `x`, for example, x(100) is 20 + round(20 × px). Every
                // `ns` used here is a multiple of 5, so no rounding is lost.
                double px = Field<double>(output, "pixels_Tick");
                Func<int, int> x = ns => 20 + (int)Math.Round(ns / 5 * px);
                Func<string, ToolStripMenuItem> menu = name => Field<ToolStripMenuItem>(output, name);
                // A press and a release at the same point, which the editor handles as a click.
                Action<int, int, MouseButtons> click = (xx, yy, b) => { Mouse(view, "MouseDown", b, xx, yy); Mouse(view, "MouseUp", b, xx, yy); };
                click(x(0) + 1, 40, MouseButtons.Left);                     // toggle 0..50 ns
                Assert.Equal("0H 5L", Events(io0));
                // A right click at 100 ns opens the context menu there, and Set High adds 10H 15L.
                click(x(100) + 1, 40, MouseButtons.Right);
                menu("cmSetHighMenuItem").PerformClick();                   // 100..150 ns high
                // The drag from y 10 to y 70 spans band 1 (y 25..55). Toggle then turns 200..300
                // ns high, adding 20H 30L.
                Mouse(view, "MouseDown", MouseButtons.Left, x(200) + 1, 10);   // a rectangle over band 1, 200..299 ns
                Mouse(view, "MouseMove", MouseButtons.Left, x(295) + 1, 70);
                Mouse(view, "MouseUp", MouseButtons.Left, x(295) + 1, 70);
                menu("cmToggleMenuItem").PerformClick();
                Assert.Equal("0H 5L 10H 15L 20H 30L", Events(io0));
                // This press lands on the edge's own pixel, without the +1 used for clicks. This
                // grabs the low edge at tick 30 and moves it to tick 35.
                Mouse(view, "MouseDown", MouseButtons.Left, x(300), 40);    // drag the edge at 300 ns to 350 ns
                Mouse(view, "MouseMove", MouseButtons.Left, x(350), 40);
                Mouse(view, "MouseUp", MouseButtons.Left, x(350), 40);
                Assert.Equal("0H 5L 10H 15L 20H 35L", Events(io0));

                // Insert Delay: an empty entry and a word are refused, 0.1 us shifts what follows 60 ns
                List<string> refusals = new List<string>();
                using (new Dialogs((d, m) =>
                {
                    // The handler sees the `InputBox` once and types all three entries into it.
                    // The message boxes that the first two entries open are handled by the `else`
                    // branch on later ticks.
                    if (d is InputBox)
                    {
                        foreach (string entry in new[] { "", "ten", "0.1" })
                        {
                            Find<TextBox>(d, "inputText").Text = entry;
                            Dialogs.Press(d, "OK");
                        }
                    }
                    else
                    {
                        refusals.Add(m);
                        Dialogs.Press(d, "OK");
                    }
                }))
                {
                    // 0.1 us is 10 ticks. Every event from tick 6 on moves by 10: 10H becomes 20H,
                    // 30L becomes 40H's neighbour at 30H, and 35L becomes 45L, while 0H 5L stay
                    // put.
                    click(x(60) + 1, 40, MouseButtons.Right);
                    menu("cmInsertDelayMenuItem").PerformClick();
                }
                Assert.Equal(new[] { "Please enter a valid number", "Please enter a valid number" }, refusals);
                Assert.Equal("0H 5L 20H 25L 30H 45L", Events(io0));
                // Repeat at 600 ns adds the repeat point as a low event at tick 60 and sets the
                // loop-back mode checked below.
                click(x(600) + 1, 40, MouseButtons.Right);
                menu("cmRepeatMenuItem").PerformClick();
                Assert.Equal("0H 5L 20H 25L 30H 45L 60L", Events(io0));

                // the text grid shows a row per change; leaving it keeps every pattern
                TabControl outTabs = Find<TabControl>(output, "tabControl1");
                outTabs.SelectedTab = Find<TabPage>(output, "tabPageListSetup");
                DataGridView grid = Find<DataGridView>(output, "outputGrid");
                // Eight rows, one for each tick where either output changes: io0's 0, 5, 20, 25,
                // 30, 45, 60 and io1's 40. Their first character is output 1's level. The filter
                // on `Cells[0]` leaves out the grid's empty new row.
                Assert.Equal(new[] { "1X000", "0X000", "1X000", "0X000", "1X000", "1X000", "0X000", "0X000" },
                    grid.Rows.Cast<DataGridViewRow>().Where(r => r.Cells[0].Value != null).Select(r => (string)r.Cells[2].Value));
                // a double click on a channel cell of the empty new row changes nothing
                Call(output, "outputGrid_CellMouseDoubleClick", grid, new DataGridViewCellMouseEventArgs(3, grid.NewRowIndex, 0, 0, new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0)));
                // Leaving the grid writes it back, which must reproduce the patterns unchanged.
                Call(output, "outputGrid_Leave", grid, EventArgs.Empty);
                Assert.Equal("0H 5L 20H 25L 30H 45L 60L", Events(io0));
                Assert.Equal(legato_engine.PatternEmptyBehavour.emptyLoopBack, io0.PatternEmptyMode());
                // 2.5 MHz has a 400 ns period, so output 2 is high for 20 ticks and low for 20.
                Assert.Equal("0H 20L 40H", Events(io1));

                // Start sends them as run words
                Assert.Equal("", panel.ConfirmAcqStart());
                SimLegato device = Device(panel);
                // 0xC000 plus n is high for n ticks and 0x8000 plus n is low for n ticks. Output
                // 1's runs of 5, 15, 5, 5, 15 and 15 ticks give C005 800F C005 8005 C00F 800F.
                Assert.Equal(new ushort[] { 0xC005, 0x800F, 0xC005, 0x8005, 0xC00F, 0x800F }, ((SimLegatoChannel)device.ChannelList[0]).Pattern);
                Assert.True(((SimLegatoChannel)device.ChannelList[0]).PatternLoops);
                // High 20 ticks (0x14), low 20 ticks, as set by the 2.5 MHz wizard.
                Assert.Equal(new ushort[] { 0xC014, 0x8014 }, ((SimLegatoChannel)device.ChannelList[1]).Pattern);

                // a repeating pattern whose only event is at tick 0 is drawn out to the edge, and the paint ends
                io0.PatternEventsClear();
                io0.PatternEventAdd(0, true);
                io0.PatternEmptyModeSet(legato_engine.PatternEmptyBehavour.emptyLoopBack);
                using (System.Drawing.Bitmap image = new System.Drawing.Bitmap(view.Width, view.Height))
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(image))
                {
                    // The paint runs on its own thread so that a loop that never ends fails the
                    // check after 10 s instead of hanging the run.
                    Thread paint = new Thread(() => Call(output, "panel1_Paint", view, new PaintEventArgs(g, view.ClientRectangle)));
                    paint.Start();
                    bool ended = paint.Join(10000);
                    io0.PatternEventAdd(10, false);     // a paint that went on ends once the pattern has a length
                    // The unbounded join can only return because the event added above ends such a
                    // loop.
                    paint.Join();
                    Assert.True(ended, "the paint went on");
                }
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
                // Only rows 1 and 3 read input; row 0 stays an output and records nothing.
                SetInput(rows[1]);
                SetInput(rows[3]);

                Run(panel);
                Assert.Equal(module_base.ModState.modStateRunning, panel.ModuleState);
                Block block = Acquire(panel, 30);
                // input 2 sees 2 kHz and input 4 sees 4 kHz: an edge each 250 and 125 us from the start, high first
                ulong[] two = Times(block, 1), four = Times(block, 3);
                // 30 ms at one edge each 250 us is about 120 edges, well inside the allowed range.
                Assert.InRange(two.Length, 50, 1000);
                // The first edge lies at most 20 us before 250 us after the block start.
                Assert.InRange((long)(two[0] - block.startNs), 250000 - 20000, 250000);
                // Every edge sits a whole number of 250 us steps after the first. The count check
                // below also rules out missing steps.
                Assert.All(two.Select((t, i) => t - two[0]), (d) => Assert.Equal(0UL, d % 250000));
                Assert.Equal(two.Length, (int)((two.Last() - two[0]) / 250000) + 1);
                Assert.False(block.inputs[1].inputData[0].state);
                Assert.True(block.inputs[1].inputData[1].state);
                // Input 4's edges share input 2's grid at 125 us steps. Adding 250000 keeps the
                // `ulong` difference in range when `four[0]` is up to 250 us earlier: for example,
                // -125000 plus 250000 is 125000, which divides by 125000.
                Assert.Equal(0UL, (four[0] - two[0] + 250000) % 125000);
                Assert.Empty(block.inputs[0].inputData);

                // the next block goes on where this one ended
                Block next = Acquire(panel, 20);
                // The next block's first edge is exactly one step after this block's last edge, so
                // no edge is lost or repeated between blocks.
                Assert.Equal(250000UL, Times(next, 1)[0] - two.Last());

                Tool(panel, "Stop").PerformClick();
                Assert.Equal(module_base.ModState.modStateConfiguration, panel.ModuleState);
                // Once stopped, no new block is reported.
                Assert.False(panel.DataUpdate());
                Assert.Empty(messages);

                // a literal word is 14 samples, one a tick: 0x3F80 is high for 7 and low for 7, then 0xC005 goes high
                legato_engine engine = Field<legato_engine>(panel, "legatoEng");
                // The engine is run by itself, and raw words are pushed into the simulated
                // device's pending queue, so decoding is checked without the panel.
                engine.Start();
                foreach (ushort word in new ushort[] { 0x8001, 0x8008, 0, 0x3F80, 0xC005 })
                    Field<Queue<ushort>>(Device(panel), "pending").Enqueue(word);
                legato_engine.AcqDataClass acq = engine.GetData(0);
                engine.Stop();
                // The start level is high; a low edge at 8 and a high edge at 14 follow.
                Assert.True(acq.StartState(0));
                Assert.Equal("8L 14H", string.Join(" ", Enumerable.Range(0, acq.InputDataCount(0)).Select(k => acq.InputDataEvent(0, k)).Select(e => e.nsTime + (e.state ? "H" : "L"))));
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
                // A delay that does not parse refuses the start. Its message box names the
                // conversion and the module stays in configuration. After the text becomes "0.0",
                // the same Run succeeds.
                delay.Text = "five";
                using (Dialogs dialogs = new Dialogs((d, m) => Dialogs.Press(d, "OK")))
                {
                    Tool(panel, "Run").PerformClick();
                    Assert.Contains("converting delay time", dialogs.Seen.Single());
                }
                Assert.Equal(module_base.ModState.modStateConfiguration, panel.ModuleState);
                delay.Text = "0.0";
                Run(panel);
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
                // The reset question is answered Yes, and any other box OK; the two boxes must
                // appear in this order.
                using (Dialogs dialogs = new Dialogs((d, m) => Dialogs.Press(d, d.Text == "Module Reset" ? "Yes" : "OK")))
                {
                    Tool(panel, "Reset").PerformClick();
                    Tool(panel, "Test").PerformClick();
                    Assert.Equal(new[] { "Are you sure you want to reset the module ?", "Self Test:- Passed OK" }, dialogs.Seen);
                }
                List<LegatoLedColor> seen = new List<LegatoLedColor>();
                // Focus blocks inside `PerformClick`, so the LED is sampled every 100 ms from a
                // thread-pool timer instead of the UI thread.
                System.Threading.Timer watch = new System.Threading.Timer(s => seen.Add(device.ChannelList[0].Led), null, 0, 100);
                Tool(panel, "Focus").PerformClick();
                watch.Dispose();
                // Channel 1's LED blinks red and off. Afterwards it returns to orange as an
                // output, and the input row 5 stays green.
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
                    // A line starting " Channel" opens a channel section. Lines indented by three
                    // spaces are keyed by section plus name, so "Channel 5" and "Type" give
                    // "Channel 5Type".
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
                // The device keeps delays in seconds, and the list shows them in ns to one
                // decimal.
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
                // The hub is opened by the serial that the bus line gives it.
                IMasterHub hub = (IMasterHub)new ixtabex_com.sync.System().Create("MH0071");
                List<double> progress = new List<double>();
                // Sync reports progress fractions, ending at 1.0.
                Assert.True(panel.Sync(hub, new Progress(progress)));
                Assert.NotEmpty(progress);
                Assert.Equal(1.0, progress.Last());
                panel.TimerTick(true);
                // Being locked is not enough for `Synced`. Only `SetSyncDelayTime` sets it.
                Assert.False(panel.Synced);
                panel.SetSyncDelayTime(0, 0, 0);
                Assert.True(panel.Synced);
                // The panel's 10 ns counter is at most 100000 ticks (1 ms) behind the hub's.
                Assert.InRange((long)(panel.GetCurrent10NsTick() - hub.GetCurrentTime()), -100000, 0);

                Assert.Equal("", panel.ConfirmAcqStart());
                // 3000000 ticks of 10 ns are 30 ms.
                ulong tick = hub.GetCurrentTime() + 3000000;   // 30 ms on
                Assert.True(panel.StartOn10NsTick(tick, 0, DateTime.Now));
                // No block exists before the start tick is reached.
                Assert.False(panel.DataUpdate());
                // The wait is on the hub clock until 20 ms past the start, so some data exists.
                while (hub.GetCurrentTime() < tick + 2000000)
                    Thread.Sleep(5);
                Block block = Acquire(panel, 0);
                // Times are in ns, so the start tick times 10 plus 500 us is where the first edge
                // on input 1 must be.
                Assert.Equal(tick * 10 + 500000, block.inputs[0].inputData[0].nsTime);
                panel.Stop();
            }
        }

        /// <summary>The Input Definition rows' function choices, in row order.</summary>
        internal static List<ComboBox> FunctionCombos(module_legato panel)
        {
            // One combo per input row, in row order; three inputs give three combos.
            return Dialogs.All(Find<legato_input_setup>(panel, "legato_input_setup1")).OfType<ComboBox>().ToList();
        }

        [Fact]
        public void InputFunctionsShowTheirValuesWhileRunning()
        {
            using (new DeviceList(Bus))
            using (Form host = new Form())
            {
                module_legato panel = Panel(host, new List<string>());
                legato_io_setup[] rows = Rows(panel);
                SetInput(rows[1]);
                SetInput(rows[3]);
                SetInput(rows[4]);
                // A tick after the mode changes, before the function combos are read.
                panel.TimerTick(true);
                Field<TabControl>(panel, "tabControl1").SelectedTab = Field<TabPage>(panel, "tabPageInDefinition");
                List<ComboBox> functions = FunctionCombos(panel);
                Assert.Equal(3, functions.Count);
                functions[0].SelectedItem = "Frequency";
                functions[1].SelectedItem = "Period";
                functions[2].SelectedItem = "Edge count";

                Run(panel);
                Block block = Acquire(panel, 30);
                panel.DispLatestData();
                Tool(panel, "Stop").PerformClick();
                List<string> values = Dialogs.All(Find<legato_input_setup>(panel, "legato_input_setup1")).OfType<TextBox>().Select(t => t.Text).ToList();
                // Input 2 runs at 2 kHz, and input 4 at 4 kHz gives a 250 us period. The edge
                // count equals the events the block holds for input 5.
                Assert.Equal("2000.000 Hz", values[0]);
                Assert.Equal("250.000 us", values[1]);
                Assert.Equal(block.inputs[4].inputData.Length + " edges", values[2]);
                Assert.Equal(new[] { "Frequency", "Period", "Edge count" }, block.functions.Select(f => f.caption));
                // Default names are "I/O" plus the row number counted from 1.
                Assert.Equal(new[] { "I/O 2", "I/O 4", "I/O 5" }, block.functions.Select(f => f.userName));
            }
        }

        [Fact]
        public void GraphTabTriggersAndListsTheFunctions()
        {
            using (new DeviceList(Bus))
            using (Form host = new Form())
            {
                host.Size = new System.Drawing.Size(900, 700);
                module_legato panel = Panel(host, new List<string>());
                SetInput(Rows(panel)[2]);
                panel.TimerTick(true);
                FunctionCombos(panel)[0].SelectedItem = "Frequency";
                Field<TabControl>(panel, "tabControl1").SelectedTab = Field<TabPage>(panel, "tabPageGraph");
                legato_graph graph = Find<legato_graph>(panel, "legato_graph1");
                SyncGraph.RotarySwitch timeBase = Field<SyncGraph.RotarySwitch>(graph, "rotSwTimeBase");
                // The time-base switch sets the graph's ns per division.
                timeBase.SetValue(50000);
                Assert.Equal(50000, Field<int>(graph, "nS_Div"));
                Field<ComboBox>(graph, "trigChanCombo").SelectedIndex = 2;
                Field<TrackBar>(graph, "trigTypeTrack").Value = 1;

                Run(panel);
                Acquire(panel, 30);
                panel.DispLatestData();
                panel.TimerTick(true);
                Tool(panel, "Stop").PerformClick();
                // I/O 3 reads 3 kHz, in line with inputs 2 and 4 running at 2 and 4 kHz in the
                // other tests.
                ListViewItem function = Field<ListView>(graph, "funcListView").Items.Cast<ListViewItem>().Single();
                Assert.Equal(new[] { "I/O 3", "Frequency", "3000.000 Hz" }, function.SubItems.Cast<ListViewItem.ListViewSubItem>().Take(3).Select(i => i.Text));
                Label status = Field<Label>(graph, "trigLabel");
                // The trigger status is updated through the message loop, so it is pumped for up
                // to 10 s.
                Assert.True(DeviceList.Pump(() => status.Text == "Triggered", 10), "trigger status: " + status.Text);
            }
        }

        [Fact]
        public void LogFileWrittenWhileRunningConvertsToCsv()
        {
            string dir = Path.Combine(Path.GetTempPath(), "legato_log_test");
            Directory.CreateDirectory(dir);
            using (new DeviceList(Bus))
            using (Form host = new Form())
            {
                module_legato panel = Panel(host, new List<string>());
                legato_io_setup[] rows = Rows(panel);
                SetInput(rows[1]);
                SetInput(rows[2]);
                panel.TimerTick(true);
                FunctionCombos(panel)[0].SelectedItem = "Frequency";
                Click(Find<CheckBox>(panel, "logFileCheck"));
                Find<TextBox>(panel, "logFileNameEdit").Text = Path.Combine(dir, "run1");

                // a refused start leaves the file free for the next one
                Find<TextBox>(rows[4], "cableDelayEdit").Text = "x";
                // A non-empty answer is the refusal. The following Run must still be able to open
                // the log.
                Assert.NotEqual("", panel.ConfirmAcqStart());
                Find<TextBox>(rows[4], "cableDelayEdit").Text = "0";
                Run(panel);
                Assert.Equal(module_base.ModState.modStateRunning, panel.ModuleState);
                // Two blocks are written to the log while running.
                List<Block> blocks = new List<Block> { Acquire(panel, 20), Acquire(panel, 20) };
                Tool(panel, "Stop").PerformClick();

                string csvPath = Path.Combine(dir, "run1.csv");
                using (FileStream log = File.OpenRead(Path.Combine(dir, "run1.dab")))
                using (StreamWriter csv = new StreamWriter(csvPath))
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    // The file starts with a global header, followed by the module's own header.
                    GlobalFileHeader header = (GlobalFileHeader)formatter.Deserialize(log);
                    Assert.Equal("Legato", header.modType);
                    module_legato reader = new module_legato();
                    Assert.Equal("", reader.LogFileCheckModHeader(log, formatter, header.modVer));
                    // Each reader below consumes the stream, so the position after the headers is
                    // saved and restored before each pass.
                    long data = log.Position;
                    DateTime date;
                    ulong startNs;
                    Assert.True(reader.LogFileHeaderGetStartDate(log, formatter, out date, out startNs));
                    // The log's start date and start ns are those of the first block.
                    Assert.Equal(blocks[0].startNs, startNs);
                    Assert.Equal(blocks[0].date, date);
                    log.Position = data;
                    Block first = reader.LogFileDataToDataBlock(log, formatter);
                    Assert.Equal(blocks[0].inputs[1].inputData, first.inputs[1].inputData);
                    Assert.Equal(blocks[0].functions, first.functions);
                    log.Position = data;
                    // The header rows are written once, then one data record at a time until the
                    // end of the file.
                    Assert.True(reader.LogFileHeaderToCSV(log, csv, formatter, ","));
                    log.Position = data;
                    while (log.Position < log.Length)
                        Assert.True(reader.LogFileDataToCSV(log, csv, formatter, ","));
                }
                string[] lines = File.ReadAllLines(csvPath);
                Assert.Equal("Start Ref," + blocks[0].startNs, lines[3]);
                Assert.Equal(",Channel 0,Channel 1,Channel 2,Channel 3,Channel 4", lines[6]);
                Assert.Equal(",Input 0,Input 1,Input 2,Input 3,Input 4", lines[7]);
                Assert.Equal("Time (ns),I/O 1,I/O 2,I/O 3,I/O 4,I/O 5", lines[8]);
                List<string[]> rowsOut = lines.Skip(9).Select(l => l.Split(',')).ToList();
                // each transition is a row at its time with the new level in its column
                foreach (Block block in blocks)
                    foreach (int input in new[] { 1, 2 })
                        foreach (Block.InputDataStruct_1_1 edge in block.inputs[input].inputData)
                            Assert.Contains(rowsOut, r => r[0] == edge.nsTime.ToString() && r[1 + input] == (edge.state ? "1" : "0"));
                // The data row count equals twice the number of distinct edge times of inputs 2
                // and 3, summed over both blocks.
                Assert.Equal(2 * blocks.Sum(b => b.inputs[1].inputData.Concat(b.inputs[2].inputData).Select(d => d.nsTime).Distinct().Count()), rowsOut.Count);
            }
        }

        [Fact]
        public void ProjectXmlRestoresTheSettings()
        {
            using (new DeviceList(Bus))
            using (Form host = new Form())
            {
                module_legato panel = Panel(host, new List<string>());
                legato_io_setup[] rows = Rows(panel);
                IO_interface io0 = panel.Io(0), io1 = panel.Io(1), io2 = panel.Io(2);
                Find<TextBox>(rows[0], "userNameText").Text = "Clock";
                io0.PatternEventAdd(0, true);
                io0.PatternEventAdd(10, false);
                // A 500 ns repeat adds 50L and turns on loop-back, both checked after loading.
                io0.PatternEventsSetRepeat(500);
                io1.SetOutputMode(OutputModeType.setFreq);
                io1.SetOutputFreq(1e6);
                io1.SetOutputFreqBase(Com.Ixtabex.DataDef.FreqBase.KHz);
                SetInput(rows[2]);
                Find<RadioButton>(rows[2], "IoLevCmosRadio").Checked = true;
                Find<TextBox>(rows[3], "cableDelayEdit").Text = "12.5";
                Assert.Equal("", panel.ConfirmAcqStart());
                Click(Find<CheckBox>(panel, "cableDelayCompEnable"));
                Click(Find<CheckBox>(panel, "logFileCheck"));
                Find<TextBox>(panel, "logFileNameEdit").Text = "night_run";
                panel.UserName = "Bench";

                XmlDocument project = new XmlDocument();
                XmlElement modules = (XmlElement)project.AppendChild(project.CreateElement("MainSettings")).AppendChild(project.CreateElement("Modules"));
                // `SaveToXML` adds the panel's settings under the given element, and `InnerXml`
                // keeps them as text.
                Assert.True(panel.SaveToXML(project, modules));
                string saved = modules.InnerXml;

                // change everything, then load the project back
                Find<TextBox>(rows[0], "userNameText").Text = "Other";
                io0.PatternEventsClear();
                io1.SetOutputMode(OutputModeType.userDefined);
                Find<RadioButton>(rows[2], "IoModeOutRadio").Checked = true;
                Find<TextBox>(rows[3], "cableDelayEdit").Text = "0";
                Click(Find<CheckBox>(panel, "cableDelayCompEnable"));
                Click(Find<CheckBox>(panel, "logFileCheck"));
                Find<TextBox>(panel, "logFileNameEdit").Text = "";
                panel.UserName = "";
                // Everything was changed after saving, so each value below must come back from the
                // XML.
                Assert.True(panel.LoadFromXML(project, modules));

                Assert.Equal("Bench", panel.UserName);
                Assert.Equal("Clock", io0.IoName());
                Assert.Equal("0H 10L 50L", Events(io0));
                Assert.Equal(legato_engine.PatternEmptyBehavour.emptyLoopBack, io0.PatternEmptyMode());
                Assert.Equal(OutputModeType.setFreq, io1.OutputMode());
                Assert.Equal(1e6, io1.OutputFreq());
                Assert.Equal(Com.Ixtabex.DataDef.FreqBase.KHz, io1.OutputFreqBase());
                Assert.False(io2.IsOutput());
                Assert.Equal(2.0, Device(panel).ChannelList[2].Voltage);
                Assert.Equal("12.5", Find<TextBox>(rows[3], "cableDelayEdit").Text);
                Assert.True(panel.CableCompEnabled);
                Assert.True(Find<CheckBox>(panel, "logFileCheck").Checked);
                Assert.Equal("night_run", Find<TextBox>(panel, "logFileNameEdit").Text);
                XmlElement again = project.CreateElement("Modules");
                Assert.True(panel.SaveToXML(project, again));
                // A second save after loading gives the same XML, so saving and loading lose
                // nothing.
                Assert.Equal(saved, again.InnerXml);
            }
        }

        [Fact]
        public void DemoModeDisconnectsTheIoMeasurement()
        {
            using (new DeviceList(Bus))
            using (Form host = new Form())
            {
                module_legato panel = Panel(host, new List<string>());
                panel.SetDemoMode(true);
                Assert.Equal(ixtabex_com.sync.@private.LegatoIoMeasurement.IoCtrlDisconnected, Device(panel).IoMeasurement);
                panel.SetDemoMode(false);
                Assert.Equal(ixtabex_com.sync.@private.LegatoIoMeasurement.IoMeasureSync, Device(panel).IoMeasurement);
            }
        }

        [Fact]
        public void InternalOptionsShowTheDebugTabs()
        {
            string image = Path.Combine(Path.GetTempPath(), "legato_test.rbf");
            File.WriteAllBytes(image, new byte[] { 1, 2, 3, 4, 5 });
            using (new DeviceList(Bus))
            using (Form host = new Form())
            {
                // The option is read while the panel is built. The `finally` turns it off even
                // when `Panel` fails, so later tests do not see it.
                CommonSettings.Instance.SetShowInternalOptions(true);
                module_legato panel;
                try { panel = Panel(host, new List<string>()); }
                finally { CommonSettings.Instance.SetShowInternalOptions(false); }
                Assert.Contains("Sync Debug", Field<TabControl>(panel, "tabControl1").TabPages.Cast<TabPage>().Select(t => t.Text));
                Field<TabControl>(panel, "tabControl1").SelectedTab = Field<TabPage>(panel, "tabPageSyncDebug");
                Com.Ixtabex.modules.tabSyncDebug debug = Find<Com.Ixtabex.modules.tabSyncDebug>(panel, "tabSyncDebug1");
                fiberbyte_com.fx2.SimFx2 fpga = (fiberbyte_com.fx2.SimFx2)Device(panel).Fx2Device;

                // registers: a byte and a word written, then read back
                Find<TextBox>(debug, "FPGByteAddrText").Text = "0x20";
                Find<TextBox>(debug, "FPGAByteDataText").Text = "0x07";
                Find<Button>(debug, "FPGAByteWriteBut").PerformClick();
                Find<TextBox>(debug, "FPGAByteDataText").Text = "";
                Find<Button>(debug, "FPGAByteReadBut").PerformClick();
                Assert.Equal("0x07", Find<TextBox>(debug, "FPGAByteDataText").Text);
                Find<TextBox>(debug, "FPGAWordAddrText").Text = "0x40";
                Find<TextBox>(debug, "FPGAWordDataText").Text = "0xBEEF";
                Find<Button>(debug, "FPGAWordWriteBut").PerformClick();
                Find<TextBox>(debug, "FPGAWordDataText").Text = "";
                Find<Button>(debug, "FPGAWordReadBut").PerformClick();
                Assert.Equal("0xBEEF", Find<TextBox>(debug, "FPGAWordDataText").Text);

                // the command log records the register commands while it is on
                File.Delete(fpga.CommandLogPath);
                Button commandLog = Find<Button>(debug, "cmndLogBut");
                commandLog.PerformClick();
                Assert.Equal("Stop Command Log", commandLog.Text);
                Find<Button>(debug, "FPGAByteReadBut").PerformClick();
                commandLog.PerformClick();
                Find<Button>(debug, "FPGAByteReadBut").PerformClick();
                Assert.Equal("Start Command Log", commandLog.Text);
                Assert.Equal(new[] { "GetByte 0x20 0x07" }, File.ReadAllLines(fpga.CommandLogPath));

                // missed SOFs: the count register, logged at once and then each minute
                Click(Find<CheckBox>(debug, "debugMissedSofCheck"));
                Click(Find<CheckBox>(debug, "debugSyncParmsCheck"));
                // Twelve ticks give one missed-SOF entry, logged at once, and one sync-parameter
                // line per tick.
                for (int i = 0; i < 12; i++)
                    panel.TimerTick(true);
                Assert.StartsWith("7 @ ", (string)Find<ListBox>(debug, "debugMissedSofList").Items.Cast<object>().Single());
                Assert.Equal(12, Find<ListBox>(debug, "debugSyncParmsList").Items.Count);
                Assert.StartsWith("phinteg: 0x", (string)Find<ListBox>(debug, "debugSyncParmsList").Items[0]);
                Assert.NotEqual("", Find<TextBox>(debug, "debugPhintegMaxEdit").Text);
                Assert.NotEqual("", Find<TextBox>(debug, "debugPwmMinEdit").Text);

                // an FPGA image from a file
                using (new Dialogs((d, m) => OpenFile(d, image)))
                    Find<Button>(debug, "loadFpgaBut").PerformClick();
                Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, fpga.FpgaImage);
            }
        }

        // ---- the rules the jobs rest on ----

        [Fact]
        public void PatternWordsSplitLongRunsKeepTheLongestWholeAndRefuseMarkerWords()
        {
            using (new DeviceList(Bus))
            using (Form host = new Form())
            {
                List<string> messages = new List<string>();
                module_legato panel = Panel(host, messages);
                IO_interface io0 = panel.Io(0), io2 = panel.Io(2);
                io0.PatternEventAdd(0, true);
                io0.PatternEventAdd(16383, false);     // high for exactly the longest word
                io0.PatternEventAdd(56383, true);      // low for 40000 ticks: 16383 + 16383 + 7234
                io2.PatternEventAdd(0, true);
                io2.PatternEventAdd(10, false);
                io2.PatternEventAdd(11, true);         // low for one tick would read as the data-start token
                Assert.Equal("", panel.ConfirmAcqStart());
                SimLegato device = Device(panel);
                // High 16383 is 0xC000 plus 0x3FFF, giving 0xFFFF. Low 40000 splits into two
                // 0xBFFF words and 0x8000 plus 0x1C42 (7234), giving 0x9C42.
                Assert.Equal(new ushort[] { 0xFFFF, 0xBFFF, 0xBFFF, 0x9C42, 0xCFFF }, ((SimLegatoChannel)device.ChannelList[0]).Pattern);
                // No repeat was set, so the pattern does not loop.
                Assert.False(((SimLegatoChannel)device.ChannelList[0]).PatternLoops);
                // The channel whose pattern needs the refused word gets no pattern, and the
                // refusal reaches the message callback.
                Assert.Null(((SimLegatoChannel)device.ChannelList[2]).Pattern);
                Assert.Contains("Invalid FIFO word:- '0x8001", messages);
            }
        }

        [Fact]
        public void PatternEditorKeepsEdgesApartAndNothingPastTheRepeat()
        {
            using (new DeviceList(Bus))
            using (Form host = new Form())
            {
                IO_interface io = Panel(host, new List<string>()).Io(0);
                // Each coarse step sets a 50 ns block. Two high blocks give high 0..100, and the
                // fine move shifts the low edge from 100 to 130 ns.
                Assert.Equal("", io.PatternNsCoarseHiLo(0, true));
                Assert.Equal("", io.PatternNsCoarseHiLo(50, true));
                Assert.Equal("", io.PatternNsFineMove(100, 130));
                Assert.Equal("0H 13L", Events(io));
                // A toggle at 150 ns would put an edge 20 ns from 130. Moving the edge at 130 to
                // 20 ns would put it 20 ns from 0.
                Assert.Equal("A transition cannot be set nearer than 40 ns to another transition.", io.PatternNsCoarseToggle(150));
                Assert.Equal("A transition cannot be set nearer than 40 ns to another transition.", io.PatternNsFineMove(130, 20));
                // Edges after 60 ns shift out by 50 ns, from 13 to 18, then in by 30 ns, from 18
                // to 15.
                Assert.Equal("", io.PatternNsShiftFineOut(60, 50));
                Assert.Equal("0H 18L", Events(io));
                Assert.Equal("", io.PatternNsShiftFineIn(60, 30));
                Assert.Equal("0H 15L", Events(io));
                // The repeat point shows as a low event at tick 30. Nothing may be set past it,
                // and repeat 0 removes it and returns to the fill mode.
                io.PatternEventsSetRepeat(300);
                Assert.Equal("0H 15L 30L", Events(io));
                Assert.Equal("Cannot set events after the end of a repeating pattern.", io.PatternNsCoarseToggle(400));
                io.PatternEventsSetRepeat(0);
                Assert.Equal("0H 15L", Events(io));
                Assert.Equal(legato_engine.PatternEmptyBehavour.emptyFill, io.PatternEmptyMode());

                // a set frequency past the 10 MHz cap plays the capped square wave, half a period 5 ticks
                Assert.False(io.SetOutputFreq(20e6));
                Assert.Equal(1e7, io.OutputFreq());
                Assert.Equal("0H 5L 10H", Events(io));
            }
        }

        [Fact]
        public void CableDelayCompensationShiftsInputsAndAlignsOutputs()
        {
            using (new DeviceList(Bus))
            using (Form host = new Form())
            {
                module_legato panel = Panel(host, new List<string>());
                legato_io_setup[] rows = Rows(panel);
                // Cable delays in seconds are typed into the rows in ns with one decimal.
                double[] cable = { 20e-9, 10e-9, 0, 3e-9, 0 };
                for (int i = 0; i < rows.Length; i++)
                    Find<TextBox>(rows[i], "cableDelayEdit").Text = (cable[i] * 1e9).ToString("#0.0");
                SetInput(rows[1]);
                SetInput(rows[3]);
                Click(Find<CheckBox>(panel, "cableDelayCompEnable"));
                Run(panel);
                Block block = Acquire(panel, 20);
                Tool(panel, "Stop").PerformClick();

                // a BNC connection adds 1.9 ns to the channel's own delay; the cable is the rest
                LegatoInfo info = Device(panel).Info;
                Func<int, double> rx = i => cable[i] - info.ChannelList[i].RxDelay - 1.9e-9;
                Func<int, double> tx = i => cable[i] - info.ChannelList[i].TxDelay - 1.9e-9;
                // inputs: each edge comes earlier by the whole ns of its delay (the clock counts 10 ns)
                foreach (int input in new[] { 1, 3 })
                {
                    // For example, with early 5 every edge time ends in 5 ns, and with early 0 it
                    // ends in 0. For a negative early of -3, C#'s remainder gives (10 + 3) % 10,
                    // which is 3.
                    long early = (long)Math.Round(rx(input) * 1e9);
                    Assert.All(Times(block, input), t => Assert.Equal((ulong)((10 - early % 10) % 10), t % 10));
                }
                // outputs: each is held back so that all leave their cables 10 ns after the slowest
                double latest = new[] { 0, 2, 4 }.Max(tx) + 10e-9;
                for (int i = 0; i < rows.Length; i++)
                    Assert.Equal(latest - tx(i), Device(panel).ChannelList[i].Delay, 15);
                // The propagation delay reported for channel 1 is its cable share of the transmit
                // path.
                Assert.Equal(tx(0), panel.GetPropagationDelays[0], 15);
            }
        }

        [Fact]
        public void InputFunctionsNeedTwoRisingEdgesAndCountEveryEdge()
        {
            using (new DeviceList(Bus))
            using (Form host = new Form())
            {
                module_legato panel = Panel(host, new List<string>());
                legato_io_setup[] rows = Rows(panel);
                foreach (int i in new[] { 0, 1, 2, 3 })
                    SetInput(rows[i]);
                panel.TimerTick(true);
                List<ComboBox> functions = FunctionCombos(panel);
                functions[0].SelectedItem = "Frequency";
                functions[1].SelectedItem = "Period";
                functions[2].SelectedItem = "Frequency";
                legato_input_setup setup = Find<legato_input_setup>(panel, "legato_input_setup1");
                // `PrepareToRun` must follow every change of the function choices. The second call
                // after the edge-count choice shows this.
                setup.PrepareToRun(rows);

                // Each rising edge gets a falling edge 100 ns later, so edges come in pairs.
                Func<int, ulong[], Block.InputList> input = (n, rising) => new Block.InputList
                {
                    ioNum = n, userName = "in" + n, timebaseNs = 10,
                    inputData = rising.SelectMany(t => new[] { new Block.InputDataStruct_1_1 { state = true, nsTime = t }, new Block.InputDataStruct_1_1 { state = false, nsTime = t + 100 } }).ToArray()
                };
                Block block = new Block
                {
                    inputs = new[] { input(0, new ulong[] { 1000, 2000, 4000 }), input(1, new ulong[] { 1000, 2000, 4000 }), input(2, new ulong[] { 1000 }), input(3, new ulong[] { 5, 9 }) },
                    functions = new List<Block.InputFuncStruct_1_1>()
                };
                setup.ProcessAcqData(block);
                // Rising edges at 1000, 2000 and 4000 ns give intervals of 1000 and 2000 ns,
                // averaging 1500 ns: 666666.667 Hz or 1.500 us. One rising edge gives no interval,
                // so the value is "-" and the quality is false.
                Assert.Equal(new[] { "in0 Frequency 666666.667 Hz True", "in1 Period 1.500 us True", "in2 Frequency - Hz False" },
                    block.functions.Select(f => f.userName + " " + f.caption + " " + f.dispString + " " + f.dispUnits + " " + f.quality));
                Assert.Equal(1500.0, block.functions[1].rawValue);

                functions[3].SelectedItem = "Edge count";
                setup.PrepareToRun(rows);
                // `ProcessAcqData` appends to the list, so it is cleared first. The new result is
                // the last entry.
                block.functions.Clear();
                setup.ProcessAcqData(block);
                // Rising edges at 5 and 9 ns plus their falling edges make 4 edges.
                Assert.Equal("4 edges", block.functions.Last().dispString + " " + block.functions.Last().dispUnits);
            }
        }

        private class Progress : IProgress
        {
            /// <summary>
            /// Receives every fraction that `Sync` reports, in order.
            /// </summary>
            private readonly List<double> seen;
            public Progress(List<double> seen) { this.seen = seen; }
            public void SetProgress(double fraction) { seen.Add(fraction); }
        }
    }
}
