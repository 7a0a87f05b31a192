/*
 * Drives the control program's main window against a simulated USB bus, using its menus, toolbar,
 * tree and dialogs as a user would. ControlProgram owns one MainForm on a device list of its own,
 * and waits through DeviceList.Pump until the tree holds every device on the bus. The form's
 * private controls and handlers are reached by name. While a click runs, a Dialogs timer answers
 * modal windows, so each test can compare what appeared in Seen. When Tests.exe runs alone,
 * ListeningProgram is its entry point; the remote sync test starts it as a second process and
 * talks to it over standard input and output.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Com.Ixtabex;
using Modules;
using Modules.Board36;
using Modules.DAQ2500X;
using Modules.Daq2500xGII;
using Modules.Legato;
using Modules.MasterHub;
using Xunit;
using static Tests.LegatoTest;

namespace Tests
{
    /// <summary>Test helper: the control program as Main builds it, on a device list of its own.</summary>
    internal sealed class ControlProgram : IDisposable
    {
        /// <summary>A GPS Master Hub holding a Legato, a DAQ-2500X GII and a DAQ-2500X, and a Board36 on the root hub.</summary>
        internal static readonly string[] Bus = { "MH0091GS FB11 - 1", "LG0091 FB12 MH0091GS 2", "DQ0091 FB13 MH0091GS 3", "DX0091 F201 MH0091GS 4", "BD0091 DB10 - 2" };

        /// <summary>
        /// Made before the form, so SIM_DEVICES already names this list when MainForm starts
        /// enumerating. It is disposed last, so the variable is restored only after every window is
        /// gone.
        /// </summary>
        public readonly DeviceList Devices;
        public readonly MainForm Form;

        /// <summary>
        /// The arguments go straight to MainForm, as from a command line; the tests pass either
        /// none or the internal options argument.
        /// </summary>
        public ControlProgram(params string[] args)
        {
            Devices = new DeviceList(Bus);
            Form = new MainForm(args);
            Form.Show();
            // Construction blocks until the tree counts all five Bus devices, or 40 seconds pass.
            // On timeout, the assertion message carries the form's messages, so a failed start
            // shows what the program reported.
            Assert.True(DeviceList.Pump(() => Tree.FbModuleCount == Bus.Length, 40), string.Join(" | ", Messages));
        }

        /// <summary>
        /// The tree is looked up again on each access rather than held, so it is the form's current
        /// tree control.
        /// </summary>
        public FbUsbTree Tree { get { return Field<FbUsbTree>(Form, "usbSelTreeView"); } }
        /// <summary>
        /// Each call builds a new list from the message window's items as text. It is a snapshot
        /// and does not change with later messages.
        /// </summary>
        public List<string> Messages { get { return Field<MessageForm>(Form, "messagesForm").ListMessages.Items.Cast<object>().Select(m => m.ToString()).ToList(); } }
        public MenuItem Menu(string name) { return Field<MenuItem>(Form, name); }

        /// <summary>
        /// A linear search of the tree's modules by serial. It returns null once the device is
        /// unplugged, and the cast throws if the module is not a T.
        /// </summary>
        public T Module<T>(string serial) where T : module_base
        {
            for (int pos = 0; pos < Tree.FbModuleCount; pos++)
                if (Tree.FbModule(pos).SerialString == serial)
                    return (T)Tree.FbModule(pos);
            return null;
        }

        /// <summary>
        /// Searches every node at every depth of the tree's only TreeView. Single throws when no
        /// node, or more than one node, carries this text, so serials must be unique on the bus.
        /// </summary>
        public TreeNode Node(string serial)
        {
            return Nodes(Tree.Controls.OfType<TreeView>().Single().Nodes).Single(n => n.Text == serial);
        }

        /// <summary>
        /// Depth-first, so a node comes before all the nodes under it, and a hub is listed before
        /// the modules plugged into it.
        /// </summary>
        private static IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                yield return node;
                foreach (TreeNode inner in Nodes(node.Nodes))
                    yield return inner;
            }
        }

        /// <summary>Checks the Legato and the GII for a sync run, the Legato with input 2 in use.</summary>
        public void CheckForSync()
        {
            module_legato legato = Module<module_legato>("LG0091");
            // Rows and SetInput come from LegatoTest; row index 1 is the second input, the one
            // this method puts in use.
            SetInput(Rows(legato)[1]);
            // TimerTick(true) runs the Legato's timer step once with the new input before its node
            // is checked.
            legato.TimerTick(true);
            // Checking the two nodes marks the modules for a sync run, and the final Tick then
            // runs one pass of the main timer with both checked.
            Node("LG0091").Checked = true;
            Node("DQ0091").Checked = true;
            Tick();
        }

        /// <summary>A user's click on a toolbar button.</summary>
        public void Press(string button)
        {
            // The event args carry the button read from the form's field of that name.
            // OnButtonClick is protected, so it is invoked by reflection, which raises the
            // ButtonClick event that the form handles.
            ToolBar toolBar = Field<ToolBar>(Form, "toolBar");
            typeof(ToolBar).GetMethod("OnButtonClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(toolBar, new object[] { new ToolBarButtonClickEventArgs(Field<ToolBarButton>(Form, button)) });
        }

        /// <summary>Opens a menu as a user does, which runs its Popup handler.</summary>
        public void Open(string menu)
        {
            // OnPopup raises Popup; tests call this before reading the Enabled state of the
            // Control menu's items.
            typeof(MenuItem).GetMethod("OnPopup", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Menu(menu), new object[] { EventArgs.Empty });
        }

        /// <summary>Answers a file dialog with the path, and what that opens with OK.</summary>
        public static Dialogs FileAnswer(string path, string button)
        {
            // A dialog that has a button with this text, such as Save or Open, gets the path
            // through LegatoTest's OpenFile. Every other dialog that the answer opens, such as a
            // confirmation or result box, is closed with OK.
            return new Dialogs((d, m) =>
            {
                if (Dialogs.All(d).OfType<Button>().Any(b => b.Text == button))
                    OpenFile(d, path, button);
                else
                    Dialogs.Press(d, "OK");
            });
        }

        /// <summary>A sysfs of one USB host controller (vendor 8086, device a36d) for the WMI stand-in, while used.</summary>
        public static IDisposable Sysfs()
        {
            // A fresh GUID names a new directory on each call, so a tree left from an earlier run
            // is never picked up.
            string root = Path.Combine(Path.GetTempPath(), "sysfs" + Guid.NewGuid().ToString("N"));
            // Only this device gets vendor and device files. The second device below has a class
            // file alone, with another class value, and the tests expect only this one among the
            // host controllers.
            string dev = Path.Combine(root, "bus/pci/devices/0000:00:14.0");
            Directory.CreateDirectory(dev);
            File.WriteAllText(Path.Combine(dev, "class"), "0x0c0330\n");
            File.WriteAllText(Path.Combine(dev, "vendor"), "0x8086\n");
            File.WriteAllText(Path.Combine(dev, "device"), "0xa36d\n");
            Directory.CreateDirectory(Path.Combine(root, "bus/pci/devices/0000:00:02.0"));
            File.WriteAllText(Path.Combine(root, "bus/pci/devices/0000:00:02.0/class"), "0x030000\n");
            // The variable is process-wide, so Sysfs must be entered before ControlProgram, as the
            // using blocks in the tests do.
            Environment.SetEnvironmentVariable("SIM_SYSFS", root);
            // Undoing clears the variable first, then deletes the whole directory tree.
            return new Undo(() => { Environment.SetEnvironmentVariable("SIM_SYSFS", null); Directory.Delete(root, true); });
        }

        /// <summary>
        /// The action runs at each Dispose, so a second Dispose would run it again.
        /// </summary>
        public sealed class Undo : IDisposable
        {
            private readonly Action undo;
            public Undo(Action undo) { this.undo = undo; }
            public void Dispose() { undo(); }
        }

        /// <summary>A user's rename of a device: the tree's Rename item, the new text, Enter.</summary>
        public void Rename(TreeNode node, string name)
        {
            // The node is made the selected one before the Rename item is clicked, just as a
            // user's selection comes before the menu.
            node.TreeView.SelectedNode = node;
            Field<ToolStripMenuItem>(Tree, "usbTreeMenu_Rename").PerformClick();
            // The Rename item leaves one TextBox, the label editor, inside the TreeView; Single
            // throws if no edit began.
            Dialogs.All(node.TreeView).OfType<TextBox>().Single().Text = name;
            // EndEdit with cancel set to false commits the typed text, as Enter does.
            node.EndEdit(false);
        }

        /// <summary>One tick of the main timer.</summary>
        public void Tick() { Call(Form, "timer_Tick", Form, EventArgs.Empty); }

        public void Dispose()
        {
            // A test that leaves through File > Exit has already disposed the form, so Close is
            // skipped in that case.
            if (!Form.IsDisposed)
                Form.Close();
            Form.Dispose();
            // the windows that the program opened end with it, as at its exit: Mono leaves owned windows open,
            // and one left to the finalizer at the runner's exit throws there (a ToolStripTextBox's font is gone)
            foreach (Form window in Application.OpenForms.Cast<Form>().ToList())
                window.Dispose();
            // Last in order, so SIM_DEVICES is restored and the list file deleted only after no
            // window can read them.
            Devices.Dispose();
        }
    }

    /// <summary>
    /// Test helper: Tests.exe run by itself is the listening program of the remote sync start test, a
    /// second program in a process of its own, as on a second PC (Mono's drawing breaks when two threads
    /// draw windows at once). It checks its Legato and GII for a sync run, listens, prints "listening",
    /// and answers each "state" line with its rough-sync offset and the two modules' states; "quit" ends it.
    /// A message box it shows (such as the listening port's error) is printed and answered, so the test reads it.
    /// </summary>
    internal static class ListeningProgram
    {
        /// <summary>
        /// WinForms needs its UI thread in a single-threaded apartment.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            // The Dialogs timer starts before the program, so message boxes shown during start-up
            // are also printed and answered. Being the outer using, it is disposed after the
            // program.
            using (new Dialogs((d, m) => { Console.WriteLine(m); Dialogs.Press(d, "OK"); }))
            using (ControlProgram slave = new ControlProgram("-ShowIxtabexOptions"))
            {
                slave.CheckForSync();
                // The remote start button fills the form's syncStartWin field with the window that
                // the next lines drive.
                Field<Button>(slave.Form, "demoRemoteStartBut").PerformClick();
                RemoteSyncStart listener = Field<RemoteSyncStart>(slave.Form, "syncStartWin");
                // The slave option makes the window listen, rather than connect, when Listen is
                // pressed.
                Field<RadioButton>(listener, "slaveRadioBut").Checked = true;
                Field<Button>(listener, "syncListenBut").PerformClick();
                // Standard input is read on a thread of its own, because the UI thread sits in
                // Application.Run. Replies are queued onto the UI thread with BeginInvoke, since
                // the controls are read there. Any line other than state, or the end of input,
                // ends the loop and closes the form, which ends Application.Run. IsBackground
                // stops the thread from holding the process open.
                new Thread(() =>
                {
                    while (Console.ReadLine() == "state")
                        slave.Form.BeginInvoke((Action)(() => Console.WriteLine(Field<TextBox>(listener, "offsetTotalText").Text + " "
                            + slave.Module<module_base>("LG0091").ModuleState + " " + slave.Module<module_base>("DQ0091").ModuleState)));
                    slave.Form.BeginInvoke((Action)slave.Form.Close);
                }) { IsBackground = true }.Start();
                // Printed only after Listen has been pressed; the master test reads this line
                // before it connects.
                Console.WriteLine("listening");
                // Replies queued earlier run once this loop starts. When the form closes, the
                // usings dispose the program first, then the Dialogs.
                Application.Run(slave.Form);
            }
        }
    }

    /// <summary>The main window: its start, tree, menus and toolbar, driven as a user does.</summary>
    public class MainFormTest
    {
        [Fact]
        public void StartShowsTheSplashThenTheWindowAndExitClosesEverything()
        {
            using (ControlProgram program = new ControlProgram())
            {
                SplashWin splash = Field<SplashWin>(program.Form, "splashWin");
                // Without the internal options argument, the splash is created and shown at start.
                Assert.True(splash.Visible);
                // Only the visible top menus are compared, in order.
                Assert.Equal(new[] { "&File", "&Control", "&Tools", "&Setup", "&Window", "&Help" },
                    program.Form.Menu.MenuItems.Cast<MenuItem>().Where(m => m.Visible).Select(m => m.Text));
                Assert.False(Field<Button>(program.Form, "demoBut").Visible);
                Assert.False(program.Menu("mainMenuWindowMainFunction").Visible);
                // The splash disposes itself within 10 seconds of pumping the message loop.
                Assert.True(DeviceList.Pump(() => splash.IsDisposed, 10));
                program.Tick();
                // One Tick writes the local time into the status panel in long time format;
                // padding is trimmed before the ordinal comparison.
                Assert.Equal(DateTime.Now.ToLongTimeString(), Field<StatusBarPanel>(program.Form, "statusBarTime").Text.Trim(), StringComparer.Ordinal);

                // The field name is used as the form declares it. The reference is taken before
                // Exit, so the thread can still be checked after the form is gone.
                MainForm.LoopThread acquisition = Field<MainForm.LoopThread>(program.Form, "aqcuisition_thread");
                program.Menu("mainMenuFileExit").PerformClick();
                Assert.True(program.Form.IsDisposed);
                // Exit must both dispose the form and end the acquisition thread before
                // PerformClick returns.
                Assert.False(Field<Thread>(acquisition, "thread").IsAlive);
            }
        }

        [Fact]
        public void InternalOptionsShowTheDiagnosticsMenuDemoButtonsAndCpuBar()
        {
            using (ControlProgram program = new ControlProgram("-ShowIxtabexOptions"))
            {
                // With the option set, the splash is never created, so its field stays null.
                Assert.Null(Field<SplashWin>(program.Form, "splashWin"));
                Assert.True(program.Menu("mainMenuDiagnostics").Visible);
                Assert.True(program.Menu("mainMenuWindowMainFunction").Visible);
                Assert.True(Field<Button>(program.Form, "demoBut").Visible);
                Assert.True(Field<CheckBox>(program.Form, "demoCheckBox").Visible);
                Assert.True(Field<BarGraph>(program.Form, "processorBarGraph").Visible);
            }
        }

        [Fact]
        public void EachPluggedModuleGetsItsPanelAndUnpluggingAllShowsTheNoModuleLabel()
        {
            using (ControlProgram program = new ControlProgram())
            {
                // Each device kind in Bus gets its own panel class, found here by serial.
                Assert.IsType<module_master_hub>(program.Module<module_base>("MH0091GS"));
                Assert.IsType<module_legato>(program.Module<module_base>("LG0091"));
                Assert.IsType<module_daq2500xGII>(program.Module<module_base>("DQ0091"));
                Assert.IsType<module_daq2500x_obsolete>(program.Module<module_base>("DX0091"));
                Assert.IsType<module_board36>(program.Module<module_base>("BD0091"));
                // the Legato and the GII are synced to the hub on connect
                program.Tick();
                Assert.True(program.Module<module_base>("LG0091").Synced);
                Assert.True(program.Module<module_base>("DQ0091").Synced);
                Label noModule = Field<Label>(program.Form, "labelUsbBackground");

                // Rewriting the list without the Legato line acts as unplugging it, and the tree
                // drops from five modules to four.
                program.Devices.Write(ControlProgram.Bus.Where(l => !l.StartsWith("LG")).ToArray());
                Assert.True(DeviceList.Pump(() => program.Tree.FbModuleCount == 4, 10));
                Assert.Null(program.Module<module_base>("LG0091"));
                program.Tick();
                // The no-module label stays hidden, even after a Tick, while any module is left.
                Assert.False(noModule.Visible);

                // An empty list unplugs everything; the label is shown only after the next Tick.
                program.Devices.Write();
                Assert.True(DeviceList.Pump(() => program.Tree.FbModuleCount == 0, 10));
                program.Tick();
                Assert.True(noModule.Visible);
            }
        }
    
        [Fact]
        public void RemoteSyncStartStartsAndStopsTheListeningProgramsModules()
        {
            // the listening program is a second program, in a process of its own (ListeningProgram); it
            // starts first, so its hub's clock is ahead and the offset that the rough sync gives is negative
            using (DeviceList list = new DeviceList(ControlProgram.Bus))
            {
                // Tests.exe from the build directory runs ListeningProgram with the same device
                // list through SIM_DEVICES, so both programs see one simulated bus. Standard input
                // is redirected for the state and quit lines.
                ProcessStartInfo psi = list.Program(DeviceList.BuildFile("Tests.exe"), "");
                psi.RedirectStandardInput = true;
                using (Process slave = Process.Start(psi))
                {
                    // Blocks until the listener's first line. A message box met during its start
                    // would be printed first and fail this check, showing its text.
                    Assert.Equal("listening", slave.StandardOutput.ReadLine());
                    // Each call sends one state line and reads one reply, split into the offset
                    // and the states of the Legato and the GII.
                    Func<string[]> slaveState = () =>
                    {
                        slave.StandardInput.WriteLine("state");
                        return slave.StandardOutput.ReadLine().Split(' ');
                    };
                    using (ControlProgram master = new ControlProgram("-ShowIxtabexOptions"))
                    {
                        master.CheckForSync();
                        Field<Button>(master.Form, "demoRemoteStartBut").PerformClick();
                        RemoteSyncStart remote = Field<RemoteSyncStart>(master.Form, "syncStartWin");
                        // Every box gets OK, and Seen is checked after each step, so an error box
                        // shows up as a failed assertion rather than a hang.
                        using (Dialogs dialogs = new Dialogs((d, m) => Dialogs.Press(d, "OK")))
                        {
                            // Both programs run on this machine, so the slave address is
                            // localhost.
                            Field<TextBox>(remote, "slavesList").Text = "localhost";
                            Field<Button>(remote, "syncConnectBut").PerformClick();
                            Field<Button>(remote, "syncSendTime").PerformClick();
                            // Field 0 of the reply is the rough-sync offset, parsed as a signed
                            // long.
                            Assert.True(long.Parse(slaveState()[0]) < 0);
                            Field<Button>(remote, "syncStartBut").PerformClick();
                            Assert.Empty(dialogs.Seen);
                            string running = module_base.ModState.modStateRunning.ToString();
                            // Skip(1) drops the offset and leaves the two states, which must both
                            // be running on the listener, as the master's own GII is.
                            Assert.Equal(new[] { running, running }, slaveState().Skip(1));
                            Assert.Equal(module_base.ModState.modStateRunning, master.Module<module_base>("DQ0091").ModuleState);

                            Field<Button>(remote, "syncStopBut").PerformClick();
                            Assert.Empty(dialogs.Seen);
                            // After the stop, neither remote module may still be running.
                            Assert.DoesNotContain(running, slaveState().Skip(1));
                        }
                        // The close button disposes the window rather than hiding it.
                        Field<Button>(remote, "closeBut").PerformClick();
                        Assert.True(remote.IsDisposed);
                        // a closed window is made again
                        Field<Button>(master.Form, "demoRemoteStartBut").PerformClick();
                        Assert.False(Field<RemoteSyncStart>(master.Form, "syncStartWin").IsDisposed);
                    }
                    // Any line but state ends the listener's loop, which closes its form, and the
                    // process must exit within 60 seconds.
                    slave.StandardInput.WriteLine("quit");
                    Assert.True(slave.WaitForExit(60000));
                }
            }
        }
    
        [Fact]
        public void SelectedModulesFillOneOrTwoPanelsAndARenameSetsTheUserName()
        {
            using (ControlProgram program = new ControlProgram())
            {
                Panel first = Field<Panel>(program.Form, "modPanel_0");
                Panel modPanel = Field<Panel>(program.Form, "modPanel");
                module_base legato = program.Module<module_base>("LG0091"), daq = program.Module<module_base>("DQ0091");
                // Selecting the Legato's node places its panel as the first control of the first
                // module panel.
                program.Node("LG0091").TreeView.SelectedNode = program.Node("LG0091");
                Assert.Same(legato, first.Controls[0]);

                // After two clicks of the two-module item, the window holds exactly one Splitter,
                // and the GII's panel is in the second module panel.
                program.Menu("mainMenuWindow2Module").PerformClick();
                program.Menu("mainMenuWindow2Module").PerformClick();
                Assert.Single(modPanel.Controls.OfType<Splitter>());
                Assert.Same(daq, Field<Panel>(program.Form, "modPanel_1").Controls[0]);
                // Back at one module, the splitter is removed and the Legato stays in the first
                // panel.
                program.Menu("mainMenuWindow1Module").PerformClick();
                Assert.Empty(modPanel.Controls.OfType<Splitter>());
                Assert.Same(legato, first.Controls[0]);

                // Renaming the tree node sets the module's UserName to the new text.
                program.Rename(program.Node("DQ0091"), "Pump A");
                Assert.Equal("Pump A", daq.UserName);
            }
        }

        [Fact]
        public void ModuleCommandsActOnTheSelectedModuleWhenItAllowsThem()
        {
            // Prompts that start with "Are you sure" get Yes, and every other box gets OK.
            using (ControlProgram program = new ControlProgram())
            using (Dialogs dialogs = new Dialogs((d, m) => Dialogs.Press(d, m.StartsWith("Are you sure") ? "Yes" : "OK")))
            {
                module_base daq = program.Module<module_base>("DQ0091");
                program.Node("DQ0091").TreeView.SelectedNode = program.Node("DQ0091");
                // Open runs the Control menu's Popup, which sets the items' Enabled state for the
                // selected module.
                program.Open("mainMenuControl");
                Assert.True(program.Menu("mainMenuControlModStart").Enabled);
                program.Menu("mainMenuControlModStart").PerformClick();
                Assert.Equal(module_base.ModState.modStateRunning, daq.ModuleState);

                program.Open("mainMenuControl");
                // While the GII runs, Start is disabled and Stop is enabled; Stop returns it to
                // configuration.
                Assert.False(program.Menu("mainMenuControlModStart").Enabled);
                Assert.True(program.Menu("mainMenuControlModStop").Enabled);
                program.Menu("mainMenuControlModStop").PerformClick();
                Assert.Equal(module_base.ModState.modStateConfiguration, daq.ModuleState);

                program.Open("mainMenuControl");
                program.Menu("mainMenuControlModTest").PerformClick();
                program.Menu("mainMenuControlModReset").PerformClick();
                // Test and Reset each open exactly one box, in this order: the self-test result,
                // then the reset prompt, which is answered Yes.
                Assert.Equal(new[] { "Self Test:- Passed OK", "Are you sure you want to reset the module ?" }, dialogs.Seen);
            }
        }

        [Fact]
        public void SyncStartStartsTheCheckedModulesOnOneHubTickUntilSyncStop()
        {
            using (ControlProgram program = new ControlProgram())
            {
                program.CheckForSync();
                module_base legato = program.Module<module_base>("LG0091"), daq = program.Module<module_base>("DQ0091");
                module_master_hub hub = program.Module<module_master_hub>("MH0091GS");
                // The hub's clock in 10 ns ticks, read before the start for the start-time check
                // below.
                ulong before = hub.GetCurrent10NsTick();
                using (Dialogs dialogs = new Dialogs((d, m) => Dialogs.Press(d, "OK")))
                {
                    program.Press("toolBarButtonSyncRun");
                    // No box may appear, since any error during the sync start would be listed in
                    // Seen.
                    Assert.Empty(dialogs.Seen);
                }
                Assert.Equal(module_base.ModState.modStateRunning, legato.ModuleState);
                Assert.Equal(module_base.ModState.modStateRunning, daq.ModuleState);
                // a sync check is refused while the run is on
                program.Node("BD0091").Checked = true;
                Assert.False(program.Node("BD0091").Checked);

                // Pumps for up to 10 seconds until both modules have received acquisition data.
                Assert.True(DeviceList.Pump(() => legato.lastAcquisitionData != null && daq.lastAcquisitionData != null, 10));
                ulong start = Field<ulong>(legato.lastAcquisitionData, "startNs");
                Assert.Equal(start, Field<ulong>(daq.lastAcquisitionData, "startNs"));
                // Both modules start at the same hub time. startNs is in nanoseconds, so dividing
                // by 10 gives hub ticks, and the start must lie 2.0 to 2.1 seconds after the
                // earlier reading. For example, before = 500,000,000 and startNs = 7,000,000,000
                // give 700,000,000 − 500,000,000 = 200,000,000 ticks, which is 2.0 s.
                Assert.InRange(start / 10 - before, 200000000UL, 210000000UL);

                // The Sync Stop menu item returns both modules to configuration.
                program.Menu("mainMenuControlSyncStop").PerformClick();
                Assert.Equal(module_base.ModState.modStateConfiguration, legato.ModuleState);
                Assert.Equal(module_base.ModState.modStateConfiguration, daq.ModuleState);
            }
        }

        [Fact]
        public void ASyncStartThatAModuleRefusesShowsItsText()
        {
            using (ControlProgram program = new ControlProgram())
            {
                // Checked alone, without the setup that CheckForSync does, the Legato returns a
                // non-empty refusal from ConfirmAcqStart.
                program.Node("LG0091").Checked = true;
                string refusal = program.Module<module_base>("LG0091").ConfirmAcqStart();
                Assert.NotEqual("", refusal);
                using (Dialogs dialogs = new Dialogs((d, m) => Dialogs.Press(d, "OK")))
                {
                    program.Menu("mainMenuControlSyncStart").PerformClick();
                    // The sync start shows exactly that text in one box, and the module stays in
                    // configuration.
                    Assert.Equal(new[] { refusal }, dialogs.Seen);
                }
                Assert.Equal(module_base.ModState.modStateConfiguration, program.Module<module_base>("LG0091").ModuleState);
            }
        }

        [Fact]
        public void ReSyncSyncsTheCheckedModulesAgainThroughTheSyncWindow()
        {
            using (ControlProgram program = new ControlProgram())
            {
                using (Dialogs dialogs = new Dialogs((d, m) => Dialogs.Press(d, "OK")))
                {
                    // With nothing checked, ReSync shows one box about the missing selection and
                    // does nothing else.
                    program.Press("toolBarButtonSyncReSync");
                    Assert.Equal(new[] { "No Sync-capable devices selected for synchronisation." }, dialogs.Seen);
                }
                program.CheckForSync();
                module_base legato = program.Module<module_base>("LG0091");
                // Clearing the sync delay leaves the Legato unsynced, so the ReSync below has work
                // to do.
                legato.ClearSyncDelayTime();
                Assert.False(legato.Synced);
                // The sync window is not a message box, so Seen holds its title; the answer
                // presses its Sync button, then Close.
                using (Dialogs dialogs = new Dialogs((d, m) => { Dialogs.Press(d, "Sync"); Dialogs.Press(d, "Close"); }))
                {
                    program.Press("toolBarButtonSyncReSync");
                    Assert.Equal(new[] { "Sync" }, dialogs.Seen);
                }
                Assert.True(legato.Synced);
                // The status line counts both checked modules, the Legato and the GII.
                Assert.Equal("Synced 2 module(s)", Field<Label>(Field<SyncForm>(program.Form, "syncWin"), "statusLabel").Text);
            }
        }

        [Fact]
        public void SyncSetupAppliesTheLogToEveryCheckedModuleInAFileOfItsOwn()
        {
            using (ControlProgram program = new ControlProgram())
            {
                program.CheckForSync();
                program.Menu("mainMenuSetupSyncSetup").PerformClick();
                SyncGroupSetupForm setup = Field<SyncGroupSetupForm>(program.Form, "syncSetupForm");
                Assert.True(setup.Visible);
                // A fixed folder in the temp directory; CreateDirectory does nothing when the
                // folder already exists.
                string dir = Path.Combine(Path.GetTempPath(), "syncsetup");
                Directory.CreateDirectory(dir);
                // The log check is ticked before the name and rate are set, and Apply then copies
                // these to every checked module.
                Click(Field<CheckBox>(setup, "logFileCheck"));
                Field<TextBox>(setup, "logFileNameEdit").Text = Path.Combine(dir, "run.dab");
                Field<NumericUpDown>(setup, "acqRateUpDn").Value = 5000;
                using (Dialogs dialogs = new Dialogs((d, m) => Dialogs.Press(d, "OK")))
                {
                    Field<Button>(setup, "applyBut").PerformClick();
                    Assert.Empty(dialogs.Seen);
                }
                // Each module gets the base name with an underscore and its serial inserted before
                // the extension, so run.dab becomes run_LG0091.dab and run_DQ0091.dab, and no two
                // modules share one file.
                Assert.Equal(Path.Combine(dir, "run_LG0091.dab"), Find<TextBox>(program.Module<module_base>("LG0091"), "logFileNameEdit").Text);
                Assert.Equal(Path.Combine(dir, "run_DQ0091.dab"), Find<TextBox>(program.Module<module_base>("DQ0091"), "logFileNameEdit").Text);
                // The acquisition rate lands in the GII's sample rate control.
                Assert.Equal(5000, Find<NumericUpDown>(program.Module<module_base>("DQ0091"), "sampleRateUpDn").Value);
            }
        }
    
        [Fact]
        public void ProjectSaveLoadAndRecentListBringBackModuleAndFunctionSettings()
        {
            // A fresh name on each run, so the project file and the recent list entry come only
            // from this run.
            string proj = Path.Combine(Path.GetTempPath(), "proj" + Guid.NewGuid().ToString("N") + ".fpr");
            using (ControlProgram program = new ControlProgram())
            {
                module_base daq = program.Module<module_base>("DQ0091");
                NumericUpDown rate = Find<NumericUpDown>(daq, "sampleRateUpDn");
                rate.Value = 5000;
                // The Function All button opens the main function window, whose tree has one node
                // per module with the serial as its Tag.
                program.Press("toolBarButtonFunctionAll");
                TreeView functions = Field<TreeView>(Field<MainFunctionForm>(program.Form, "mainFunctionForm"), "functionTree");
                functions.Nodes.Cast<TreeNode>().Single(n => (string)n.Tag == "DQ0091").Checked = false;
                // FileAnswer gives the path to the Save dialog; Single means no other box, such as
                // an error, appeared.
                using (Dialogs dialogs = ControlProgram.FileAnswer(proj, "Save"))
                {
                    program.Menu("mainMenuFileSaveProj").PerformClick();
                    Assert.Single(dialogs.Seen);
                }
                XmlDocument saved = new XmlDocument();
                saved.Load(proj);
                // Module settings and the function window's enabled flags are saved in separate
                // sections, each keyed by serial.
                Assert.Equal("5000", saved.SelectSingleNode("/MainSettings/Modules/Module[SerialNum='DQ0091']/SampleRate").InnerText);
                Assert.Equal("False", saved.SelectSingleNode("/MainSettings/MainFunctions/Module[SerialNum='DQ0091']/Enabled").InnerText);
                // Saving puts the path first in the recent projects menu and in the status bar.
                Assert.Equal(proj, program.Menu("mainMenuFileLastProj0").Text);
                Assert.Equal(proj, Field<StatusBarPanel>(program.Form, "statusBarLoadedProj").Text);

                rate.Value = 1000;
                functions.Nodes.Cast<TreeNode>().Single(n => (string)n.Tag == "DQ0091").Checked = true;
                using (Dialogs dialogs = ControlProgram.FileAnswer(proj, "Open"))
                {
                    program.Menu("mainMenuFileLoadSet").PerformClick();
                    Assert.Single(dialogs.Seen);
                }
                // Loading restores the saved rate and the unchecked function node, undoing the
                // changes just made.
                Assert.Equal(5000, rate.Value);
                Assert.False(functions.Nodes.Cast<TreeNode>().Single(n => (string)n.Tag == "DQ0091").Checked);

                rate.Value = 1000;
                // The first recent item reloads the same project with no dialog, since none is
                // answered here.
                program.Menu("mainMenuFileLastProj0").PerformClick();
                Assert.Equal(5000, rate.Value);

                // a cancelled save is no error
                using (Dialogs dialogs = new Dialogs((d, m) => Dialogs.Press(d, "Cancel")))
                {
                    // The Save dialog, answered with Cancel, is the only box seen.
                    program.Menu("mainMenuFileSaveProj").PerformClick();
                    Assert.Single(dialogs.Seen);
                }
            }
            // Deleted only after the program has closed.
            File.Delete(proj);
        }

        [Fact]
        public void FileConvertOpensBelowTheToolbar()
        {
            using (ControlProgram program = new ControlProgram())
            {
                int top = -1;
                // The Convert window is modal, so the Dialogs timer catches it, records its top
                // edge and closes it.
                using (Dialogs dialogs = new Dialogs((d, m) => { top = d.Top; d.Close(); }))
                    program.Press("toolBarButtonConvert");
                ToolBar toolBar = Field<ToolBar>(program.Form, "toolBar");
                // Its top must equal the toolbar's bottom edge in screen coordinates.
                Assert.Equal(toolBar.PointToScreen(new System.Drawing.Point(0, toolBar.Height)).Y, top);
            }
        }

        [Fact]
        public void DiagnosticsLogHoldsTheModulesMessagesAndHostControllers()
        {
            // A unique log name, deleted after the program has closed.
            string log = Path.Combine(Path.GetTempPath(), "diag" + Guid.NewGuid().ToString("N") + ".xml");
            using (ControlProgram.Sysfs())
            using (ControlProgram program = new ControlProgram())
            {
                // A message in the form's list, which the log must then carry among its errors.
                program.Form.AddMessage_LocalThread(program.Form, "Test:- a message");
                using (Dialogs dialogs = ControlProgram.FileAnswer(log, "Save"))
                {
                    program.Menu("mainMenuToolsDiagLog").PerformClick();
                    // The last box reports the created file, while the first box seen is the Save
                    // dialog.
                    Assert.Equal("Created file :- " + log, dialogs.Seen.Last());
                }
                XmlDocument saved = new XmlDocument();
                saved.Load(log);
                // Serials are the first word of each Bus line. Both sides are sorted, so the order
                // in the log does not matter.
                Assert.Equal(ControlProgram.Bus.Select(l => l.Split(' ')[0]).OrderBy(n => n),
                    saved.SelectNodes("/Application/Modules/Module/SerialNumber").Cast<XmlNode>().Select(n => n.InnerText).OrderBy(n => n));
                Assert.Contains("Test:- a message", saved.SelectNodes("/Application/Errors/Error/ErrorText").Cast<XmlNode>().Select(n => n.InnerText));
                // Only the controller built by Sysfs is listed, named from its vendor and device
                // files.
                Assert.Equal(new[] { "PCI\\VEN_8086&DEV_A36D" }, saved.SelectNodes("/Application/WMI/HostControllers/HostController/Name").Cast<XmlNode>().Select(n => n.InnerText));
            }
            File.Delete(log);
        }

        [Fact]
        public void HardwareCompatibilityWarnsOfAListedControllerFromTheMenuAndAtFirstStart()
        {
            // The configuration file next to the program is read here and written back in the
            // finally block, so a failing step cannot leave the listed controllers in place.
            string config = Path.Combine(System.Windows.Forms.Application.StartupPath, "controlcenter_config.xml");
            string shipped = File.ReadAllText(config);
            using (ControlProgram.Sysfs())
            using (ControlProgram program = new ControlProgram())
            using (Dialogs dialogs = new Dialogs((d, m) => Dialogs.Press(d, "OK")))
            {
                program.Menu("mainMenuToolsHardCompat").PerformClick();
                // With no listed controller present, the menu item shows a single box saying so.
                Assert.Equal(new[] { "No known hardware incompatibilities found" }, dialogs.Seen);
                // Called with a null sender and nothing to warn about, the handler shows no box,
                // so Seen still holds just one.
                Call(program.Form, "mainMenuToolsHardCompat_Click", null, EventArgs.Empty);
                Assert.Single(dialogs.Seen);

                try
                {
                    // Two controllers are listed, with & escaped for XML: the one Sysfs builds,
                    // and one that is not present.
                    File.WriteAllText(config, shipped.Replace("<Controllers>", "<Controllers><Controller>PCI\\VEN_8086&amp;DEV_A36D</Controller><Controller>PCI\\VEN_1234&amp;DEV_0001</Controller>"));
                    program.Menu("mainMenuToolsHardCompat").PerformClick();
                    Call(program.Form, "mainMenuToolsHardCompat_Click", null, EventArgs.Empty);
                }
                finally
                {
                    File.WriteAllText(config, shipped);
                }
                string warning = "These USB host controllers are known to give problems with the modules:\n\rPCI\\VEN_8086&DEV_A36D\n\r";
                // Both the menu click and the null-sender call warn, each listing only the
                // controller that is present, with a newline and carriage return after each name.
                Assert.Equal(new[] { warning, warning }, dialogs.Seen.Skip(1));
            }
        }
    
        [Fact]
        public void MainGraphAndFunctionAreFedLiveAndTheMessagesButtonBlinks()
        {
            using (ControlProgram program = new ControlProgram())
            {
                program.CheckForSync();
                program.Press("toolBarButtonGraphAll");
                program.Press("toolBarButtonFunctionAll");
                // FunctionCombos comes from LegatoTest. The Legato's first function is set to
                // Frequency, whose values the function window shows in Hz.
                FunctionCombos(program.Module<module_legato>("LG0091"))[0].SelectedItem = "Frequency";
                program.Press("toolBarButtonSyncRun");
                SyncGraph.MainGraphForm graph = Field<SyncGraph.MainGraphForm>(program.Form, "mainGraphForm");
                TreeView signals = Field<TreeView>(graph, "treeViewSignals");
                TreeView functions = Field<TreeView>(Field<MainFunctionForm>(program.Form, "mainFunctionForm"), "functionTree");
                // The graph's signal tree fills once acquisition data arrives.
                Assert.True(DeviceList.Pump(() => signals.Nodes.Count > 0, 10));
                // Each pass ticks the main timer until the Legato's node in the function tree has
                // a child whose text holds Hz.
                Assert.True(DeviceList.Pump(() => { program.Tick(); return functions.Nodes.Cast<TreeNode>().Single(n => (string)n.Tag == "LG0091").Nodes.Cast<TreeNode>().Any(n => n.Text.Contains("Hz")); }, 10));
                program.Press("toolBarButtonSyncStop");

                ToolBarButton messages = Field<ToolBarButton>(program.Form, "toolBarButtonMessages");
                // Clearing the message list first makes the toolbar button show image 8 on the
                // next tick.
                Field<MessageForm>(program.Form, "messagesForm").ListMessages.Items.Clear();
                program.Tick();
                Assert.Equal(8, messages.ImageIndex);
                program.Form.AddMessage_LocalThread(program.Form, "Test:- a message");
                program.Tick();
                // After a new message, the button shows image 9 on one tick and image 8 on the
                // next.
                Assert.Equal(9, messages.ImageIndex);
                program.Tick();
                Assert.Equal(8, messages.ImageIndex);
                program.Press("toolBarButtonMessages");
                // The Messages button shows the message window.
                Assert.True(Field<MessageForm>(program.Form, "messagesForm").Visible);
                // the program's exit ends its graph and function windows
                program.Form.Close();
                Assert.True(graph.IsDisposed && Field<MainFunctionForm>(program.Form, "mainFunctionForm").IsDisposed);
            }
        }

        [Fact]
        public void HelpOpensTheManualsFromTheDocFolderOrSaysWhatIsMissing()
        {
            // The doc folder next to the program. It is created for the second part and deleted in
            // the finally block.
            string doc = Path.Combine(System.Windows.Forms.Application.StartupPath, "doc");
            using (ControlProgram program = new ControlProgram())
            {
                string[] items = { "mainMenuHelpGettingStarted", "mainMenuHelpMasterHubManual", "mainMenuHelpDaqManual", "mainMenuHelpLegatoManual", "mainMenuHelpFeedBack" };
                using (Dialogs dialogs = new Dialogs((d, m) => Dialogs.Press(d, "OK")))
                {
                    foreach (string item in items)
                        program.Menu(item).PerformClick();
                    // Without the doc folder, each of the five items shows one box: four for
                    // missing manuals, then one for the missing feedback document.
                    Assert.Equal(5, dialogs.Seen.Count);
                    Assert.All(dialogs.Seen.Take(4), m => Assert.StartsWith("Could not find manual", m));
                    Assert.StartsWith("Could not find document", dialogs.Seen[4]);
                }

                // with the Legato manual in the doc folder, the item opens it in the desktop's viewer
                string bin = Path.Combine(Path.GetTempPath(), "viewer" + Guid.NewGuid().ToString("N"));
                // A script named xdg-open is placed first on PATH and writes its first argument to
                // this file, so the test can see what the program asked to open.
                string opened = Path.Combine(bin, "opened");
                Directory.CreateDirectory(bin);
                File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" > \"" + opened + "\"\n");
                // chmod makes the script executable, and the call waits for it to finish.
                Process.Start(new ProcessStartInfo("chmod", "+x \"" + Path.Combine(bin, "xdg-open") + "\"") { UseShellExecute = false }).WaitForExit();
                string path = Environment.GetEnvironmentVariable("PATH");
                Directory.CreateDirectory(doc);
                // Any * in the manual's file name is filled with _v1, so the written file has a
                // name that matches the manual's pattern.
                string manual = module_legato.UserManualFileName.Replace("*", "_v1");
                File.WriteAllText(Path.Combine(doc, manual), "manual");
                try
                {
                    // Prepended so this script is found before any other xdg-open; the old PATH is
                    // restored in the finally block.
                    Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
                    using (Dialogs dialogs = new Dialogs((d, m) => Dialogs.Press(d, "OK")))
                    {
                        program.Menu("mainMenuHelpLegatoManual").PerformClick();
                        Assert.Empty(dialogs.Seen);
                    }
                    // The viewer runs as a process of its own, so the test waits for the file it
                    // writes.
                    Assert.True(DeviceList.Pump(() => File.Exists(opened), 10));
                    Assert.Equal(Path.Combine(doc, manual), File.ReadAllText(opened).Trim());
                    File.Delete(opened);

                    // About: name, version and the two addresses; its web link goes to the same viewer
                    string about = null;
                    using (Dialogs dialogs = new Dialogs((d, m) =>
                    {
                        // All label texts of the About box are joined with | and compared below as
                        // one string.
                        about = string.Join("|", Dialogs.All(d).OfType<Label>().Select(l => l.Text));
                        LinkLabel web = Field<LinkLabel>(d, "webLink");
                        // OnLinkClicked is protected, so it is invoked through Call with the first
                        // link, as a click on the link would.
                        Call(web, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(web.Links[0]));
                        Dialogs.Press(d, "OK");
                    }))
                        program.Press("toolBarButtonAbout");
                    CommonSettings settings = CommonSettings.Instance;
                    Assert.Equal(System.Windows.Forms.Application.ProductName + "\nVersion " + System.Windows.Forms.Application.ProductVersion + "|" + settings.IxtaBexEMailAddr + "|" + settings.IxtaBexWebAddr, about);
                    Assert.True(DeviceList.Pump(() => File.Exists(opened), 10));
                    Assert.Equal("http://" + settings.IxtaBexWebAddr, File.ReadAllText(opened).Trim());
                }
                finally
                {
                    // PATH, the doc folder and the script folder are put back even when an
                    // assertion fails.
                    Environment.SetEnvironmentVariable("PATH", path);
                    Directory.Delete(doc, true);
                    Directory.Delete(bin, true);
                }
            }
        }

        [Fact]
        public void DiagnosticsShowTheirFiguresTheHostControllersAndTheCrashTest()
        {
            using (ControlProgram.Sysfs())
            using (ControlProgram program = new ControlProgram("-ShowIxtabexOptions"))
            {
                program.Menu("mainMenuDiagnosticsForm").PerformClick();
                DiagnosticsForm diagnostics = Field<DiagnosticsForm>(program.Form, "diagForm");
                // Cleared first, so the check proves that the Tick rewrote the label.
                Field<Label>(diagnostics, "backTimerSecsLabel").Text = "";
                program.Tick();
                // The figure is digits, a point and two decimals.
                Assert.Matches(@"^\d+\.\d\d$", Field<Label>(diagnostics, "backTimerSecsLabel").Text);

                program.Menu("mainMenuDiagnosticsWmi").PerformClick();
                WMI_Library.formWMI wmi = System.Windows.Forms.Application.OpenForms.OfType<WMI_Library.formWMI>().Single();
                // The WMI window lists the Sysfs controller first.
                Assert.Equal("PCI\\VEN_8086&DEV_A36D", Field<ListView>(wmi, "controllerList").Items[0].Text);
                wmi.Close();

                // the crash test throws from its click into the message loop, whose unhandled-exception
                // handler shows it in a dialog on Windows, and the program goes on (Mono prints it and ends)
                Assert.Throws<DivideByZeroException>(() => program.Menu("menuItem7").PerformClick());
                // The form survives the exception and keeps ticking.
                program.Tick();
                Assert.False(program.Form.IsDisposed);
            }
        }

        [Fact]
        public void DemoCheckBoxSetsLegatoDemoModeAndTheClockDemoShowsEachModulesClock()
        {
            using (ControlProgram program = new ControlProgram("-ShowIxtabexOptions"))
            {
                module_legato legato = program.Module<module_legato>("LG0091");
                // Ticking the demo check puts the Legato in demo mode, which its label shows.
                Click(Field<CheckBox>(program.Form, "demoCheckBox"));
                Assert.Equal("LG0091 (Demo mode)", Field<Label>(legato, "label").Text);

                Field<Button>(program.Form, "demoBut").PerformClick();
                syncClockDemo demo = System.Windows.Forms.Application.OpenForms.OfType<syncClockDemo>().Single();
                ListView clocks = Field<ListView>(demo, "clockList");
                // One row per device on the bus, five in all, the Board36 included.
                Assert.Equal(ControlProgram.Bus.Length, clocks.Items.Count);
                ulong hub = program.Module<module_base>("MH0091GS").GetCurrent10NsTick();
                Func<string, ulong> clock = serial => ulong.Parse(clocks.Items.Cast<ListViewItem>().Single(i => i.Text == serial).SubItems[1].Text);
                // Waits until the Legato's shown clock passes the hub reading taken just before
                // it, which proves the list is being updated.
                Assert.True(DeviceList.Pump(() => clock("LG0091") > hub, 5));
                // the modules synced to the hub count its clock
                Assert.InRange((long)(clock("LG0091") - clock("MH0091GS")), -5000000L, 5000000L);
                // Each difference is cast to long, so a module behind the hub gives a negative
                // number rather than a wrapped one. Both must lie within 5,000,000 of the hub's
                // row.
                Assert.InRange((long)(clock("DQ0091") - clock("MH0091GS")), -5000000L, 5000000L);
                // The Board36, which sits on the root hub outside the Master Hub, shows 0.
                Assert.Equal("0", clocks.Items.Cast<ListViewItem>().Single(i => i.Text == "BD0091").SubItems[1].Text);
                demo.Close();
            }
        }
    
        [Fact]
        public void TheTopLevelMasterHubIsTheOneOfEveryCheckedModule()
        {
            using (ControlProgram program = new ControlProgram())
            {
                List<module_base> list;
                string error;
                // Nothing is checked after start, so there is no top hub and the list is empty.
                Assert.Null(program.Form.FindTopLevelMasterHub(out list, out error));
                Assert.Empty(list);

                // a Legato on the root hub, outside any Master Hub
                program.Devices.Write(ControlProgram.Bus.Concat(new[] { "LG0092 FB12 - 3" }).ToArray());
                // The - parent in the added line puts LG0092 on the root hub; pumping waits until
                // the tree has added it.
                Assert.True(DeviceList.Pump(() => program.Module<module_base>("LG0092") != null, 20));
                program.Node("LG0092").Checked = true;
                FbUsbTree.IUsbDev top = program.Form.FindTopLevelMasterHub(out list, out error);
                // The node returned for a module on the root hub has no parent.
                Assert.Null(top.Parent());
                Assert.Equal(new[] { "LG0092" }, list.Select(m => m.SerialString));
                Assert.Equal("", error);

                program.Node("LG0092").Checked = false;
                program.Node("DQ0091").Checked = true;
                program.Node("LG0091").Checked = true;
                top = program.Form.FindTopLevelMasterHub(out list, out error);
                Assert.Same(program.Module<module_base>("MH0091GS"), top.RefObject());
                // The list follows tree order, not the order of checking: DQ0091 was checked first
                // yet comes second.
                Assert.Equal(new[] { "LG0091", "DQ0091" }, list.Select(m => m.SerialString));
                Assert.Equal("", error);

                program.Node("LG0092").Checked = true;
                program.Form.FindTopLevelMasterHub(out list, out error);
                // Checking modules under two different top-level hubs gives this error.
                Assert.Equal("Selected units are attached to more than one top-level Master Hub.", error);
            }
        }

        [Fact]
        public void AProjectSavedWithoutTheGraphOrFunctionWindowKeepsTheLoadedOnesSettings()
        {
            string proj = Path.Combine(Path.GetTempPath(), "proj" + Guid.NewGuid().ToString("N") + ".fpr");
            string again = Path.ChangeExtension(proj, ".2.fpr");
            // A hand-written project with one module setting, one graph with marker 7 and one
            // function flag. No graph or function window is opened in this test.
            File.WriteAllText(proj, "<?xml version='1.0'?><MainSettings><Modules><Module><SerialNum>DQ0091</SerialNum><SampleRate>2000</SampleRate></Module></Modules>"
                + "<MainGraphs><Graph><Signals /><Marker>7</Marker></Graph></MainGraphs><MainFunctions><Module><SerialNum>LG0091</SerialNum><Enabled>False</Enabled></Module></MainFunctions></MainSettings>");
            using (ControlProgram program = new ControlProgram())
            {
                // A missing file makes LoadXmlProject return false.
                Assert.False((bool)Call(program.Form, "LoadXmlProject", proj + ".missing"));
                Assert.True((bool)Call(program.Form, "LoadXmlProject", proj));
                Assert.Equal(2000, Find<NumericUpDown>(program.Module<module_base>("DQ0091"), "sampleRateUpDn").Value);
                // Saving with the loaded document as the second argument keeps its graph and
                // function sections, because neither window exists to supply its own.
                Assert.True((bool)Call(program.Form, "SaveXmlProject", again, Field<XmlDocument>(program.Form, "xLoadedProj")));
            }
            XmlDocument saved = new XmlDocument();
            saved.Load(again);
            // The saved file starts with this XML comment.
            Assert.Equal("Ixtabex DAQ project", saved.SelectSingleNode("/comment()").Value);
            Assert.Equal("2000", saved.SelectSingleNode("/MainSettings/Modules/Module[SerialNum='DQ0091']/SampleRate").InnerText);
            Assert.Equal("7", saved.SelectSingleNode("/MainSettings/MainGraphs/Graph/Marker").InnerText);
            Assert.Equal("False", saved.SelectSingleNode("/MainSettings/MainFunctions/Module[SerialNum='LG0091']/Enabled").InnerText);
            File.Delete(proj);
            File.Delete(again);
        }

        [Fact]
        public void KnownErrorsAreIgnoredOrShownOnceTrappedAndOthersShown()
        {
            using (ControlProgram program = new ControlProgram())
            {
                // The obsolete DAQ module's inner panel is the sender whose messages are filtered
                // here.
                object daqPanel = Field<object>(program.Module<module_base>("DX0091"), "daqPanel");
                Assert.Equal("DaqModule.Module_Base", daqPanel.GetType().FullName);
                MessageForm messages = Field<MessageForm>(program.Form, "messagesForm");
                messages.ListMessages.Items.Clear();

                // TimerTick from that panel and TimerSync from the form are dropped and never
                // reach the list.
                program.Form.AddMessage_LocalThread(daqPanel, "TimerTick:- ignored");
                program.Form.AddMessage_LocalThread(program.Form, "TimerSync:- ignored");
                Assert.Empty(program.Messages);

                // a known error repeated fast is shown until its rate traps it, then once in a summary
                for (int i = 0; i < 5; i++)
                    program.Form.AddMessage_LocalThread(daqPanel, "Module Error:- " + i);
                // Of five rapid Module Error messages, two are shown, then the summary line, and
                // the rest are dropped.
                Assert.Equal(new[] { "Module Error:- 0", "Module Error:- 1", "Module is in error mode, please reset it." }, program.Messages);

                messages.ListMessages.Items.Clear();
                // The same prefix from another sender, the Legato, is shown, and so is an unknown
                // text from the panel.
                program.Form.AddMessage_LocalThread(program.Module<module_base>("LG0091"), "TimerTick:- shown");
                program.Form.AddMessage_LocalThread(daqPanel, "Other:- shown");
                Assert.Equal(new[] { "TimerTick:- shown", "Other:- shown" }, program.Messages);
                // A shown error also goes to the status bar, prefixed with "Error : ".
                Assert.Equal("Error : Other:- shown", Field<StatusBarPanel>(program.Form, "statusBarMessage").Text);
            }
        }

        [Fact]
        public void SyncFormSyncsToTheHubAndReportsAModuleThatCannotSync()
        {
            using (ControlProgram program = new ControlProgram())
            using (SyncForm sync = new SyncForm())
            {
                List<string> messages = new List<string>();
                module_base legato = program.Module<module_base>("LG0091"), daq = program.Module<module_base>("DQ0091");
                legato.ClearSyncDelayTime();
                daq.ClearSyncDelayTime();
                // Both modules were unsynced first, so SyncAuto must sync them to the hub;
                // messages collects whatever it reports.
                sync.Setup(program.Module<module_master_hub>("MH0091GS"), new List<module_base> { legato, daq }, (o, m) => messages.Add(m));
                sync.Show();
                Assert.True(sync.SyncAuto());
                program.Tick();
                Assert.True(legato.Synced);
                Assert.True(daq.Synced);
                // The progress bar ends full.
                Assert.Equal(Field<ProgressBar>(sync, "progressBar").Maximum, Field<ProgressBar>(sync, "progressBar").Value);
                Assert.Empty(messages);

                // With no hub and only the Board36, syncing fails and is reported once for that
                // module.
                sync.Setup(null, new List<module_base> { program.Module<module_base>("BD0091") }, (o, m) => messages.Add(m));
                Assert.False(sync.SyncAuto());
                Assert.Equal(new[] { "Sync:- Module BD0091 could not be synced" }, messages);
                Assert.Equal("1 of 1 module(s) failed to sync", Field<Label>(sync, "statusLabel").Text);
                sync.Close();
                // Close leaves this form undisposed, so the using block is what disposes it.
                Assert.False(sync.IsDisposed);
            }
        }
    }
}
