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
        private static readonly string[] Bus = { "MH0101 FB11 - 1", "LG0101 FB12 MH0101 2", "DQ0101 FB13 MH0101 3" };

        /// <summary>A GII block of one signal a channel, sampled every step ns from fromNs.</summary>
        private static GiiBlock Block(string serial, ulong startNs, ulong fromNs, int count, ulong stepNs, Func<double, double> volts, params int[] channels)
        {
            GiiBlock block = new GiiBlock { SerialString = serial, UserName = "", startNs = startNs, isInSync = true, date = DateTime.Now };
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
                Call(graph, "trigLevelText_Leave", level, EventArgs.Empty);
                Assert.Equal("Armed...", TriggerButton(graph));

                // 10 ms low, then a rise through 0.5 V at 10 ms, then high
                Func<double, double> step = t => t < 0.010 ? 0.0 : 1.0;
                Feed(graph, Block("DQ1", 0, 0, 100, 100000, step, 0));
                Assert.Equal("Armed...", TriggerButton(graph));
                Feed(graph, Block("DQ1", 0, 10000000, 100, 100000, step, 0));
                Assert.Equal("Collecting...", TriggerButton(graph));
                Assert.False(Field<ToolStripButton>(graph, "toolStripButDataSave").Enabled);
                // a second of data after the edge completes the shot, which then holds
                for (ulong from = 20000000; from < 1100000000; from += 100000000)
                    Feed(graph, Block("DQ1", 0, from, 1000, 100000, step, 0));
                Assert.Equal("Trigger", TriggerButton(graph));
                Assert.True(Field<ToolStripButton>(graph, "toolStripButDataSave").Enabled);
                Assert.False(graph.NewData(Block("DQ1", 0, 1100000000, 10, 100000, step, 0)));
                // the button arms it again
                Field<Button>(graph, "trigReArmBut").PerformClick();
                Assert.Equal("Armed...", TriggerButton(graph));

                // normal mode arms again by itself once the shot is drawn
                Field<RadioButton>(graph, "trigModeNormalCheck").Checked = true;
                Func<double, double> fall = t => t < 1.2 ? 1.0 : 0.0;
                Field<TrackBar>(graph, "trigEdgeTrack").Value = 0;
                Call(graph, "trigEdgeTrack_Scroll", null, EventArgs.Empty);
                Feed(graph, Block("DQ1", 0, 1100000000, 1000, 100000, fall, 0));
                Feed(graph, Block("DQ1", 0, 1200000000, 1000, 100000, fall, 0));
                Assert.Equal("Collecting...", TriggerButton(graph));
                for (ulong from = 1300000000; from < 2300000000; from += 100000000)
                    Feed(graph, Block("DQ1", 0, from, 1000, 100000, fall, 0));
                Assert.True(DeviceList.Pump(() => TriggerButton(graph) == "Armed...", 5), "normal mode stayed " + TriggerButton(graph));
            }
        }
    
        private static void Mouse(Control target, string action, MouseButtons button, int x, int y)
        {
            typeof(Control).GetMethod("On" + action, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(target, new object[] { new MouseEventArgs(button, 1, x, y, 0) });
        }

        private static object Signal(MainGraphForm graph, int index)
        {
            return Field<TreeView>(graph, "treeViewSignals").Nodes[index].Tag;
        }

        private static T Member<T>(object owner, string name, params object[] args)
        {
            System.Reflection.PropertyInfo property = owner.GetType().GetProperty(name);
            if (property != null)
                return (T)property.GetValue(owner);
            return (T)owner.GetType().GetMethod(name).Invoke(owner, args);
        }

        /// <summary>A single shot of two GII channels: channel 1 steps up at 10 ms and goes on for 1.1 s; channel 0 has no sample near the edge.</summary>
        private static MainGraphForm SingleShot()
        {
            MainGraphForm graph = new MainGraphForm((o, m) => { });
            graph.Show();
            Field<RotarySwitch>(graph, "rotSwTimeBase").SetValue(0.0001);
            Field<RadioButton>(graph, "trigModeSingleCheck").Checked = true;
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
            Assert.Equal("Trigger", TriggerButton(graph));
            return graph;
        }

        [Fact]
        public void SingleShotIsExportedSavedZoomedAndReadByTheCursor()
        {
            string dir = Path.Combine(Path.GetTempPath(), "graph_test");
            Directory.CreateDirectory(dir);
            using (MainGraphForm graph = SingleShot())
            {
                // Save Data: every sample of the window, channel 0 having none there
                string csv = Path.Combine(dir, "shot.csv");
                File.Delete(csv);
                using (new Dialogs((d, m) => OpenFile(d, csv, "Save")))
                    Field<ToolStripButton>(graph, "toolStripButDataSave").PerformClick();
                string[] lines = File.ReadAllLines(csv);
                string sep = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;
                Assert.Equal("Time (nS)" + sep + "Signal 1" + sep + "Signal 2", lines[8]);
                List<string[]> rows = lines.Skip(9).Select(l => l.Split(new[] { sep }, StringSplitOptions.None)).ToList();
                object shown = Signal(graph, 1);
                int start = Member<int>(shown, "IndexFromTime", (double)Field<ulong>(graph, "graphStartNs"));
                int end = Member<int>(shown, "IndexFromTime", (double)Field<ulong>(graph, "graphEndNs"));
                Assert.Equal(Member<int>(shown, "IndexDifference", start, end), rows.Count);
                Assert.All(rows, r => Assert.Equal("", r[1]));
                Assert.All(rows, r => double.Parse(r[2]));

                // Save Image writes a bitmap file; Copy Image says so
                string bmp = Path.Combine(dir, "shot.bmp");
                File.Delete(bmp);
                using (new Dialogs((d, m) => OpenFile(d, bmp, "Save")))
                    Field<ToolStripButton>(graph, "toolStripButGraphSave").PerformClick();
                Assert.Equal("BM", new string(File.ReadAllBytes(bmp).Take(2).Select(b => (char)b).ToArray()));
                using (Dialogs dialogs = new Dialogs((d, m) => Dialogs.Press(d, "OK")))
                {
                    Field<ToolStripButton>(graph, "toolStripButGraphClip").PerformClick();
                    Assert.Equal(new[] { "Graph image copied to clipboard" }, dialogs.Seen);
                }

                // zoom into the left half, then back out
                PictureBox picture = Field<PictureBox>(graph, "pictureBoxGraph");
                ToolStripButton zoomIn = Field<ToolStripButton>(graph, "toolStripButZoomIn"), zoomOut = Field<ToolStripButton>(graph, "toolStripButZoomOut");
                zoomIn.PerformClick();
                int left = Field<int>(graph, "gLeft"), right = Field<int>(graph, "gRight"), top = Field<int>(graph, "gTop"), bottom = Field<int>(graph, "gBot");
                Mouse(picture, "MouseDown", MouseButtons.Left, left, top);
                Mouse(picture, "MouseMove", MouseButtons.Left, (left + right) / 2, bottom);
                Mouse(picture, "MouseUp", MouseButtons.Left, (left + right) / 2, bottom);
                Assert.Equal(10f, Field<float>(graph, "tDivMax"), 1);
                Assert.True(zoomOut.Enabled);
                zoomOut.PerformClick();
                Assert.Equal(20f, Field<float>(graph, "tDivMax"));

                // reset peak hold clears the peaks shown under a signal
                Field<ToolStripButton>(graph, "toolStripButResetPeakHold").PerformClick();
                Call(graph, "panel2_Paint", null, null);
                Assert.Equal("Max ----", Field<TreeView>(graph, "treeViewSignals").Nodes[1].Nodes[3].Text);

                // the cursor follows the trace and reads volts and seconds
                ToolStripButton cursor = Field<ToolStripButton>(graph, "toolStripButCursor");
                cursor.PerformClick();
                Mouse(picture, "MouseDown", MouseButtons.Left, (left + right) / 2, (top + bottom) / 2);
                Mouse(picture, "MouseMove", MouseButtons.None, (left + right) / 2 + 5, (top + bottom) / 2);
                string readout = Field<ToolStripTextBox>(graph, "toolStripTextCursor").Text;
                Assert.Matches(@"^-?[\d.,]+ volts @ [\d.,]+ sec$", readout);
                double seconds = double.Parse(readout.Substring(readout.IndexOf('@') + 1).Replace("sec", ""));
                Assert.InRange(seconds, 0.0, 1.2);
            }
        }
    }
}
