using System;
using System.Collections.Generic;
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

        public readonly DeviceList Devices;
        public readonly MainForm Form;

        public ControlProgram(params string[] args)
        {
            Devices = new DeviceList(Bus);
            Form = new MainForm(args);
            Form.Show();
            Assert.True(DeviceList.Pump(() => Tree.FbModuleCount == Bus.Length, 40), string.Join(" | ", Messages));
        }

        public FbUsbTree Tree { get { return Field<FbUsbTree>(Form, "usbSelTreeView"); } }
        public List<string> Messages { get { return Field<MessageForm>(Form, "messagesForm").ListMessages.Items.Cast<object>().Select(m => m.ToString()).ToList(); } }
        public MenuItem Menu(string name) { return Field<MenuItem>(Form, name); }

        public T Module<T>(string serial) where T : module_base
        {
            for (int pos = 0; pos < Tree.FbModuleCount; pos++)
                if (Tree.FbModule(pos).SerialString == serial)
                    return (T)Tree.FbModule(pos);
            return null;
        }

        public TreeNode Node(string serial)
        {
            return Nodes(Tree.Controls.OfType<TreeView>().Single().Nodes).Single(n => n.Text == serial);
        }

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
            SetInput(Rows(legato)[1]);
            legato.TimerTick(true);
            Node("LG0091").Checked = true;
            Node("DQ0091").Checked = true;
            Tick();
        }

        /// <summary>A user's click on a toolbar button.</summary>
        public void Press(string button)
        {
            ToolBar toolBar = Field<ToolBar>(Form, "toolBar");
            typeof(ToolBar).GetMethod("OnButtonClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(toolBar, new object[] { new ToolBarButtonClickEventArgs(Field<ToolBarButton>(Form, button)) });
        }

        /// <summary>Opens a menu as a user does, which runs its Popup handler.</summary>
        public void Open(string menu)
        {
            typeof(MenuItem).GetMethod("OnPopup", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Menu(menu), new object[] { EventArgs.Empty });
        }

        /// <summary>One tick of the main timer.</summary>
        public void Tick() { Call(Form, "timer_Tick", Form, EventArgs.Empty); }

        public void Dispose()
        {
            if (!Form.IsDisposed)
                Form.Close();
            Form.Dispose();
            Devices.Dispose();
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
                Assert.True(splash.Visible);
                Assert.Equal(new[] { "&File", "&Control", "&Tools", "&Setup", "&Window", "&Help" },
                    program.Form.Menu.MenuItems.Cast<MenuItem>().Where(m => m.Visible).Select(m => m.Text));
                Assert.False(Field<Button>(program.Form, "demoBut").Visible);
                Assert.False(program.Menu("mainMenuWindowMainFunction").Visible);
                Assert.True(DeviceList.Pump(() => splash.IsDisposed, 10));
                program.Tick();
                Assert.Equal(DateTime.Now.ToLongTimeString(), Field<StatusBarPanel>(program.Form, "statusBarTime").Text.Trim(), StringComparer.Ordinal);

                MainForm.LoopThread acquisition = Field<MainForm.LoopThread>(program.Form, "aqcuisition_thread");
                program.Menu("mainMenuFileExit").PerformClick();
                Assert.True(program.Form.IsDisposed);
                Assert.False(Field<Thread>(acquisition, "thread").IsAlive);
            }
        }

        [Fact]
        public void InternalOptionsShowTheDiagnosticsMenuDemoButtonsAndCpuBar()
        {
            using (ControlProgram program = new ControlProgram("-ShowIxtabexOptions"))
            {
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

                program.Devices.Write(ControlProgram.Bus.Where(l => !l.StartsWith("LG")).ToArray());
                Assert.True(DeviceList.Pump(() => program.Tree.FbModuleCount == 4, 10));
                Assert.Null(program.Module<module_base>("LG0091"));
                program.Tick();
                Assert.False(noModule.Visible);

                program.Devices.Write();
                Assert.True(DeviceList.Pump(() => program.Tree.FbModuleCount == 0, 10));
                program.Tick();
                Assert.True(noModule.Visible);
            }
        }
    
        [Fact]
        public void RemoteSyncStartStartsAndStopsTheListeningProgramsModules()
        {
            // the listening program runs on a message loop of its own, as a second program does; it
            // starts first, so its hub's clock is ahead and the offset that the rough sync gives is negative
            ControlProgram slave = null;
            RemoteSyncStart listener = null;
            ManualResetEvent listening = new ManualResetEvent(false);
            Thread slaveThread = new Thread(() =>
            {
                slave = new ControlProgram("-ShowIxtabexOptions");
                slave.CheckForSync();
                Field<Button>(slave.Form, "demoRemoteStartBut").PerformClick();
                listener = Field<RemoteSyncStart>(slave.Form, "syncStartWin");
                Field<RadioButton>(listener, "slaveRadioBut").Checked = true;
                Field<Button>(listener, "syncListenBut").PerformClick();
                listening.Set();
                Application.Run(slave.Form);
                slave.Dispose();
            });
            slaveThread.SetApartmentState(ApartmentState.STA);
            slaveThread.Start();
            Assert.True(listening.WaitOne(60000));
            Func<Func<object>, object> onSlave = f => slave.Form.Invoke(f);

            using (ControlProgram master = new ControlProgram("-ShowIxtabexOptions"))
            {
                master.CheckForSync();
                Field<Button>(master.Form, "demoRemoteStartBut").PerformClick();
                RemoteSyncStart remote = Field<RemoteSyncStart>(master.Form, "syncStartWin");
                using (Dialogs dialogs = new Dialogs((d, m) => Dialogs.Press(d, "OK")))
                {
                    Field<TextBox>(remote, "slavesList").Text = "localhost";
                    Field<Button>(remote, "syncConnectBut").PerformClick();
                    Field<Button>(remote, "syncSendTime").PerformClick();
                    Assert.True(long.Parse((string)onSlave(() => Field<TextBox>(listener, "offsetTotalText").Text)) < 0);
                    Field<Button>(remote, "syncStartBut").PerformClick();
                    Assert.Empty(dialogs.Seen);
                    Assert.Equal(module_base.ModState.modStateRunning, onSlave(() => slave.Module<module_base>("LG0091").ModuleState));
                    Assert.Equal(module_base.ModState.modStateRunning, onSlave(() => slave.Module<module_base>("DQ0091").ModuleState));
                    Assert.Equal(module_base.ModState.modStateRunning, master.Module<module_base>("DQ0091").ModuleState);

                    Field<Button>(remote, "syncStopBut").PerformClick();
                    Assert.Empty(dialogs.Seen);
                    Assert.NotEqual(module_base.ModState.modStateRunning, onSlave(() => slave.Module<module_base>("LG0091").ModuleState));
                    Assert.NotEqual(module_base.ModState.modStateRunning, onSlave(() => slave.Module<module_base>("DQ0091").ModuleState));
                }
                Field<Button>(remote, "closeBut").PerformClick();
                Assert.True(remote.IsDisposed);
                // a closed window is made again
                Field<Button>(master.Form, "demoRemoteStartBut").PerformClick();
                Assert.False(Field<RemoteSyncStart>(master.Form, "syncStartWin").IsDisposed);
            }
            onSlave(() => { slave.Form.Close(); return null; });
            Assert.True(slaveThread.Join(20000));
        }
    
        [Fact]
        public void SelectedModulesFillOneOrTwoPanelsAndARenameSetsTheUserName()
        {
            using (ControlProgram program = new ControlProgram())
            {
                Panel first = Field<Panel>(program.Form, "modPanel_0");
                Panel modPanel = Field<Panel>(program.Form, "modPanel");
                module_base legato = program.Module<module_base>("LG0091"), daq = program.Module<module_base>("DQ0091");
                program.Node("LG0091").TreeView.SelectedNode = program.Node("LG0091");
                Assert.Same(legato, first.Controls[0]);

                program.Menu("mainMenuWindow2Module").PerformClick();
                program.Menu("mainMenuWindow2Module").PerformClick();
                Assert.Single(modPanel.Controls.OfType<Splitter>());
                Assert.Same(daq, Field<Panel>(program.Form, "modPanel_1").Controls[0]);
                program.Menu("mainMenuWindow1Module").PerformClick();
                Assert.Empty(modPanel.Controls.OfType<Splitter>());
                Assert.Same(legato, first.Controls[0]);

                TreeNode node = program.Node("DQ0091");
                node.TreeView.SelectedNode = node;
                Field<ToolStripMenuItem>(program.Tree, "usbTreeMenu_Rename").PerformClick();
                Dialogs.All(node.TreeView).OfType<TextBox>().Single().Text = "Pump A";
                node.EndEdit(false);
                Assert.Equal("Pump A", daq.UserName);
            }
        }

        [Fact]
        public void ModuleCommandsActOnTheSelectedModuleWhenItAllowsThem()
        {
            using (ControlProgram program = new ControlProgram())
            using (Dialogs dialogs = new Dialogs((d, m) => Dialogs.Press(d, m.StartsWith("Are you sure") ? "Yes" : "OK")))
            {
                module_base daq = program.Module<module_base>("DQ0091");
                program.Node("DQ0091").TreeView.SelectedNode = program.Node("DQ0091");
                program.Open("mainMenuControl");
                Assert.True(program.Menu("mainMenuControlModStart").Enabled);
                program.Menu("mainMenuControlModStart").PerformClick();
                Assert.Equal(module_base.ModState.modStateRunning, daq.ModuleState);

                program.Open("mainMenuControl");
                Assert.False(program.Menu("mainMenuControlModStart").Enabled);
                Assert.True(program.Menu("mainMenuControlModStop").Enabled);
                program.Menu("mainMenuControlModStop").PerformClick();
                Assert.Equal(module_base.ModState.modStateConfiguration, daq.ModuleState);

                program.Open("mainMenuControl");
                program.Menu("mainMenuControlModTest").PerformClick();
                program.Menu("mainMenuControlModReset").PerformClick();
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
                ulong before = hub.GetCurrent10NsTick();
                using (Dialogs dialogs = new Dialogs((d, m) => Dialogs.Press(d, "OK")))
                {
                    program.Press("toolBarButtonSyncRun");
                    Assert.Empty(dialogs.Seen);
                }
                Assert.Equal(module_base.ModState.modStateRunning, legato.ModuleState);
                Assert.Equal(module_base.ModState.modStateRunning, daq.ModuleState);
                // a sync check is refused while the run is on
                program.Node("BD0091").Checked = true;
                Assert.False(program.Node("BD0091").Checked);

                Assert.True(DeviceList.Pump(() => legato.lastAcquisitionData != null && daq.lastAcquisitionData != null, 10));
                ulong start = Field<ulong>(legato.lastAcquisitionData, "startNs");
                Assert.Equal(start, Field<ulong>(daq.lastAcquisitionData, "startNs"));
                Assert.InRange(start / 10 - before, 200000000UL, 210000000UL);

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
                program.Node("LG0091").Checked = true;
                string refusal = program.Module<module_base>("LG0091").ConfirmAcqStart();
                Assert.NotEqual("", refusal);
                using (Dialogs dialogs = new Dialogs((d, m) => Dialogs.Press(d, "OK")))
                {
                    program.Menu("mainMenuControlSyncStart").PerformClick();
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
                program.CheckForSync();
                module_base legato = program.Module<module_base>("LG0091");
                legato.ClearSyncDelayTime();
                Assert.False(legato.Synced);
                using (Dialogs dialogs = new Dialogs((d, m) => { Dialogs.Press(d, "Sync"); Dialogs.Press(d, "Close"); }))
                {
                    program.Press("toolBarButtonSyncReSync");
                    Assert.Equal(new[] { "Sync" }, dialogs.Seen);
                }
                Assert.True(legato.Synced);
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
                string dir = Path.Combine(Path.GetTempPath(), "syncsetup");
                Directory.CreateDirectory(dir);
                Click(Field<CheckBox>(setup, "logFileCheck"));
                Field<TextBox>(setup, "logFileNameEdit").Text = Path.Combine(dir, "run.dab");
                Field<NumericUpDown>(setup, "acqRateUpDn").Value = 5000;
                using (Dialogs dialogs = new Dialogs((d, m) => Dialogs.Press(d, "OK")))
                {
                    Field<Button>(setup, "applyBut").PerformClick();
                    Assert.Empty(dialogs.Seen);
                }
                Assert.Equal(Path.Combine(dir, "run_LG0091.dab"), Find<TextBox>(program.Module<module_base>("LG0091"), "logFileNameEdit").Text);
                Assert.Equal(Path.Combine(dir, "run_DQ0091.dab"), Find<TextBox>(program.Module<module_base>("DQ0091"), "logFileNameEdit").Text);
                Assert.Equal(5000, Find<NumericUpDown>(program.Module<module_base>("DQ0091"), "sampleRateUpDn").Value);
            }
        }
    }
}
