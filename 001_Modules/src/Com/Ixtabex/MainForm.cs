/*
 * Runs the main window of a USB data-acquisition program. It finds connected modules through the
 * FbUsbTree control and builds a module control for each one, chosen by USB product id. It shows
 * one or two modules in panels and starts, stops and re-synchronises the selected modules
 * together. A LoopThread keeps calling Acquisition on a worker thread, while a Windows Forms timer
 * polls module state, refreshes the sync buttons and adapts its own interval. Messages from any
 * thread pass through AddMessage to the UI thread, where a known-error table shows, drops or
 * replaces them, and xLoadedProj keeps the last project so modules and windows that appear later
 * still get their saved settings.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;
using System.Xml;
using System.Runtime.InteropServices;
using ixtabex_com.sync;
using Modules;
using SyncGraph;
using Modules.MasterHub;
using Modules.Daq2500xGII;
using Modules.DAQ2500X;
using Modules.Legato;
using Modules.Board36;


namespace Com.Ixtabex
{
    /// <summary>
    /// Summary description for MainForm.
    /// </summary>
    public class MainForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Wraps Stopwatch timestamps behind a Win32-style signature that always succeeds. A
        /// difference of two readings divided by countFreq gives seconds, so a difference equal to
        /// Stopwatch.Frequency is exactly one second.
        /// </summary>
        private static bool QueryPerformanceCounter(out long lpPerformanceCount) { lpPerformanceCount = Stopwatch.GetTimestamp(); return true; }

        /// <summary>
        /// Ticks per second for the readings above. The constructor stores it in countFreq once,
        /// and every elapsed-time figure in this form divides by it.
        /// </summary>
        private static bool QueryPerformanceFrequency(out long lpFrequency) { lpFrequency = Stopwatch.Frequency; return true; }

        /// <summary>Opens a document or link in its viewer: the shell's file association, or xdg-open on Linux,
        /// where Mono's shell runs only programs; the viewer gets the program's \ paths with /.</summary>
        internal static void OpenDocument(string document)
        {
            // The path is wrapped in double quotes so a path with spaces reaches xdg-open as one
            // argument. UseShellExecute is false because xdg-open is started as an ordinary
            // program.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                Process.Start(new ProcessStartInfo("xdg-open", "\"" + document.Replace('\\', '/') + "\"") { UseShellExecute = false });
            else
                Process.Start(document);
        }

        /// <summary>The COM server's type, or null where the runtime has no COM activation (Mono).</summary>
        private static Type GetTypeFromProgID(string progID, string server, bool throwOnError)
        {
            // With throwOnError false an unknown ProgID also returns null, so the diagnostics-log
            // caller needs only a null test to cover both an unregistered server and a runtime
            // without COM activation.
            try { return Type.GetTypeFromProgID(progID, server, throwOnError); }
            catch (NotImplementedException) { return null; }
        }


        /// <summary>
        /// Designer container that owns the timer, both image lists and the main menu; Dispose
        /// releases them through it.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Set from the command line. When true, the splash is skipped and the CPU bar graph, the
        /// diagnostics menu and the demo controls stay visible. AddMessage then shows every message
        /// without filtering.
        /// </summary>
        bool showInternalOptions = false;
        /// <summary>
        /// COM sync server passed to each module's SetUp. It stays null when the constructor cannot
        /// create it, and is then passed on as null.
        /// </summary>
        private ixtabex_com.sync.ISystem syncSystem = null;
        /// <summary>
        /// Calls Acquisition over and over on its own thread, from the constructor until
        /// MainForm_Closing stops it.
        /// </summary>
        private LoopThread aqcuisition_thread = null;
        /// <summary>
        /// Pause in milliseconds at the end of each Acquisition pass, so the module read loop runs
        /// about ten times a second at most, plus the time the reads take.
        /// </summary>
        private const int constAcquisitionSleepTime = 100;
        /// <summary>
        /// Smoothed duration in seconds of one Acquisition pass, not counting the sleep. The
        /// acquisition thread writes it and timer_Tick reads it for the diagnostics window.
        /// </summary>
        private double aqcuisition_thread_time = 0;
        /// <summary>
        /// Created once in the constructor and reused; conversion problems come back through
        /// AddMessage.
        /// </summary>
        private ConvertForm convertForm = null;
        /// <summary>
        /// Created once in the constructor and never replaced, so timer_Tick and
        /// AddMessage_LocalThread use it without a null check.
        /// </summary>
        private MessageForm messagesForm = null;
        /// <summary>
        /// Created on demand by the Window menu and recreated after its window closes. The field
        /// keeps the disposed object, so uses test both null and IsDisposed.
        /// </summary>
        private MainGraphForm mainGraphForm = null;
        /// <summary>
        /// Follows the same create-on-demand pattern as mainGraphForm; while it exists, Acquisition
        /// and timer_Tick feed it data and button updates.
        /// </summary>
        private MainFunctionForm mainFunctionForm = null;
        private System.Windows.Forms.MenuItem mainMenuDiagnosticsForm;
        /// <summary>
        /// Fed once per timer tick with timing and data-gap figures while it is open.
        /// </summary>
        private DiagnosticsForm diagForm = null;
        /// <summary>
        /// Sync group setup window; SetSyncButtons enables or disables its controls together with
        /// the sync setup menu item.
        /// </summary>
        private SyncGroupSetupForm syncSetupForm = null;
        private System.Windows.Forms.MenuItem menuItem6;
        private System.Windows.Forms.MenuItem mainMenuWindow1Module;
        private System.Windows.Forms.MenuItem mainMenuWindow2Module;
        /// <summary>
        /// Second module slot, present only in the two-module view. A null value means single view,
        /// and several handlers use that null test to pick the layout.
        /// </summary>
        private System.Windows.Forms.Panel modPanel_1;
        private System.Windows.Forms.Splitter modSplitter1;
        private System.Windows.Forms.Panel modPanel;
        /// <summary>
        /// First module slot, always present. When it is empty, a newly connected module is
        /// selected in the tree so it gets displayed.
        /// </summary>
        private System.Windows.Forms.Panel modPanel_0;
        /// <summary>
        /// Shown over the module area while no module is connected; UsbCheck toggles it on every
        /// timer tick.
        /// </summary>
        private System.Windows.Forms.Label labelUsbBackground;
        /// <summary>
        /// Tree of connected USB devices. Each device's RefObject holds the module control built
        /// for it in usbSelTreeView_IxtabexNodeAdded, and most methods here reach modules only
        /// through it.
        /// </summary>
        private FbUsbTree usbSelTreeView;
        private System.Windows.Forms.MenuItem mainMenuToolsHardCompat;
        private System.Windows.Forms.ToolBarButton toolBarButtonSyncReSync;
        private System.Windows.Forms.MenuItem mainMenuControlSyncReSync;
        private System.Windows.Forms.Button demoBut;
        private System.Windows.Forms.CheckBox demoCheckBox;
        private System.Windows.Forms.MenuItem menuItem7;
        private System.Windows.Forms.MenuItem mainMenuSetupLegatoSimulator;
        private System.Windows.Forms.MenuItem mainMenuHelpDaqManual;
        private System.Windows.Forms.MenuItem mainMenuHelpMasterHubManual;
        private System.Windows.Forms.MenuItem mainMenuHelpLegatoManual;
        private System.Windows.Forms.MenuItem menuItem19;
        private System.Windows.Forms.MenuItem mainMenuHelpFeedBack;
        private System.Windows.Forms.MenuItem mainMenuWindowMainFunction;
        private System.Windows.Forms.ToolBarButton toolBarButtonFunctionAll;
        private System.Windows.Forms.Button demoRemoteStartBut;
        private System.Windows.Forms.MenuItem mainMenuHelpGettingStarted;
        private System.Windows.Forms.Timer timer;
        private System.Windows.Forms.ToolBar toolBar;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.ToolBarButton toolBarButtonSeparator;
        private System.Windows.Forms.ToolBarButton toolBarButtonConvert;
        private System.Windows.Forms.ToolBarButton toolBarButtonSyncRun;
        private System.Windows.Forms.ToolBarButton toolBarButtonSyncStop;
        private System.Windows.Forms.MainMenu mainMenu;
        private System.Windows.Forms.ToolBarButton toolBarSeperator2;
        private System.Windows.Forms.ToolBarButton toolBarButtonMessages;
        private System.Windows.Forms.Splitter splitter3;
        private System.Windows.Forms.StatusBarPanel statusBarMessage;
        private System.Windows.Forms.StatusBarPanel statusBarTime;
        private System.Windows.Forms.StatusBar statusBarPanel;
        private System.Windows.Forms.ToolBarButton toolBarButtonAbout;
        private System.Windows.Forms.ToolBarButton toolBarButtonGraphAll;
        /// <summary>
        /// Total CPU counter read each tick for the bar graph. It is created only with internal
        /// options and left null when the counter cannot be opened; the bar graph is hidden in that
        /// case.
        /// </summary>
        private System.Diagnostics.PerformanceCounter PC;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem4;
        private BarGraph processorBarGraph;
        private System.Windows.Forms.MenuItem menuItem8;
        private System.Windows.Forms.MenuItem mainMenuFileExit;
        private System.Windows.Forms.MenuItem mainMenuHelpAbout;
        private System.Windows.Forms.MenuItem mainMenuSetupDaqSimulator;
        private System.Windows.Forms.MenuItem mainMenuFileLoadSet;
        private System.Windows.Forms.MenuItem mainMenuFileSaveProj;
        private System.Windows.Forms.StatusBarPanel statusBarLoadedProj;
        private System.Windows.Forms.MenuItem mainMenuFileLastProjSep;
        private System.Windows.Forms.MenuItem mainMenuFileLastProj0;
        private System.Windows.Forms.MenuItem mainMenuFileLastProj1;
        private System.Windows.Forms.MenuItem mainMenuFileLastProj2;
        private System.Windows.Forms.MenuItem mainMenuFileLastProj3;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.MenuItem mainMenuToolsFileConvert;
        private System.Windows.Forms.MenuItem menuItem10;
        private System.Windows.Forms.MenuItem mainMenuControlSyncStart;
        private System.Windows.Forms.MenuItem mainMenuControlSyncStop;
        private System.Windows.Forms.MenuItem mainMenuControlModStart;
        private System.Windows.Forms.MenuItem mainMenuControlModStop;
        private System.Windows.Forms.MenuItem mainMenuControlModReset;
        private System.Windows.Forms.MenuItem mainMenuControlModTest;
        private System.Windows.Forms.MenuItem mainMenuWindowMessages;
        private System.Windows.Forms.MenuItem mainMenuWindowMainGraph;
        private System.Windows.Forms.MenuItem mainMenuControl;
        private System.Windows.Forms.MenuItem mainMenuToolsDiagLog;
        private System.Windows.Forms.MenuItem menuItem3;
        private System.Windows.Forms.MenuItem mainMenuSetup;
        private System.Windows.Forms.MenuItem mainMenuWindow;
        private System.Windows.Forms.MenuItem mainMenuHelp;
        private System.Windows.Forms.MenuItem mainMenuDiagnostics;
        private System.Windows.Forms.MenuItem mainMenuDiagnosticsWmi;
        private System.Windows.Forms.ImageList modSelImageList;
        private System.Windows.Forms.ToolBarButton toolBarButtonSyncSetup;
        private System.Windows.Forms.MenuItem mainMenuSetupSyncSetup;
        private System.Windows.Forms.MenuItem menuItem5;
        private System.Windows.Forms.MenuItem mainMenuTools;

        /// <summary>
        /// Builds the controls first, because every later step touches them. It then applies the
        /// command line, sets up the message filter table and creates the COM server. The
        /// acquisition thread and timer start last, so they begin after the fields they read are
        /// set.
        /// </summary>
        public MainForm(string[] args)
        {
            InitializeComponent();

            showInternalOptions = false;
        
            // Any argument equal to -ShowIxtabexOptions turns on the internal options. Other
            // arguments are ignored.
            for (int pos = 0; pos < args.Length; pos++)
            {
                if (args[pos] == "-ShowIxtabexOptions")
                {
                    showInternalOptions = true;
                }
            }

            // countFreq must be set before the acquisition thread and timer start, since both
            // divide by it.
            QueryPerformanceFrequency(out countFreq);

            CommonSettings TheCommonSettings = CommonSettings.Instance;
            // The shared settings singleton receives the internal-options flag here so other
            // windows can read it from there.
            TheCommonSettings.SetShowInternalOptions(showInternalOptions);

            if (!showInternalOptions)
            {
                // The splash window is centred horizontally and placed a third of the way down the
                // primary screen; MainForm_Load later lets it close.
                splashWin = new Com.Ixtabex.SplashWin();          // Ixtabex splash win.
                splashWin.Left = (Screen.PrimaryScreen.Bounds.Width - splashWin.Width) / 2;
                splashWin.Top = (Screen.PrimaryScreen.Bounds.Height - splashWin.Height) / 3;
                splashWin.Show();
                splashWin.Refresh();
                
                // Internal Use only.
                processorBarGraph.Visible = false;
                mainMenuDiagnostics.Visible = false;
                demoBut.Visible = false;
                demoCheckBox.Visible = false;
                demoRemoteStartBut.Visible = false;
                mainMenuWindowMainFunction.Visible = false;
            }
            else
            {
                # region "Internal use Only (CPU Load Bar Graph)"

                // If the performance counter cannot be opened, PC stays null and the bar graph is
                // hidden. timer_Tick reads PC only while the bar graph is visible, so the two must
                // change together.
                try
                {
                    PC = new System.Diagnostics.PerformanceCounter ("Processor", "% Processor Time", "_Total");

                    processorBarGraph.Text = "CPU";
                    processorBarGraph.SafeValue = (float)66.0;
                }
                catch
                {
                    PC = null;
                    processorBarGraph.Visible = false;
                }

                #endregion

            }

            // The converter and message windows are created up front because the timer and
            // AddMessage_LocalThread use messagesForm with no null check.
            convertForm = new ConvertForm(new MessageForm.MessageDelegate(AddMessage));
            messagesForm = new MessageForm();
            messagesForm.Owner = this;

            // Table of known errors read by AddMessage_LocalThread. An entry matches when the
            // sender's runtime type full name equals senderType and the message starts with
            // messageHeader. Entries 1 to 3 are dropped outright. Entries 0 and 4 are shown until
            // trapped and then replaced by a fixed text chosen by index in a switch, so reordering
            // the entries changes which substitute text appears.
            knownErrors = new KnownErr[5];

            knownErrors[0].senderType = "Com.Ixtabex.MainForm";
            knownErrors[0].messageHeader = "UsbCheck:-";
            knownErrors[0].isTrapped = false;
            knownErrors[0].ignoreError = false;
            knownErrors[0].errRate = 0;
            knownErrors[0].lastErrSecs = 0;

            knownErrors[1].senderType = "DaqModule.Module_Base";
            knownErrors[1].messageHeader = "TimerTick:-";
            knownErrors[1].isTrapped = false;
            knownErrors[1].ignoreError = true;
            knownErrors[1].errRate = 0;
            knownErrors[1].lastErrSecs = 0;

            knownErrors[2].senderType = "DaqModule.Module_Base";
            knownErrors[2].messageHeader = "Data Update:-";
            knownErrors[2].isTrapped = false;
            knownErrors[2].ignoreError = true;
            knownErrors[2].errRate = 0;
            knownErrors[2].lastErrSecs = 0;

            knownErrors[3].senderType = "Com.Ixtabex.MainForm";
            knownErrors[3].messageHeader = "TimerSync:-";
            knownErrors[3].isTrapped = false;
            knownErrors[3].ignoreError = true;
            knownErrors[3].errRate = 0;
            knownErrors[3].lastErrSecs = 0;

            knownErrors[4].senderType = "DaqModule.Module_Base";
            knownErrors[4].messageHeader = "Module Error:-";
            knownErrors[4].isTrapped = false;
            knownErrors[4].ignoreError = false;
            knownErrors[4].errRate = 0;
            knownErrors[4].lastErrSecs = 0;
     
            // First check for COM object
            try
            {
                // Failing to create the COM server is reported but does not stop start-up; the
                // program goes on with syncSystem null.
                syncSystem = (ixtabex_com.sync.ISystem)new ixtabex_com.sync.System();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error starting the Ixtabex COM server.\n\nPlease ensure the software has been correctly installed from the CD,\nand the computer has the latest version of the Microsoft .NET framework installed.\n\nThis is available as a free download from Microsoft, but is also included on the Ixtabex installation CD.\n\n" + ex.ToString(), "Error");
            }

            try
            {

                // The closing handler is attached before the thread starts, so a started thread is
                // stopped when the window closes.
                Closing += new CancelEventHandler(this.MainForm_Closing);
                aqcuisition_thread = new LoopThread (new ThreadStart (Acquisition));
                aqcuisition_thread.Start();
              
                // Tag carries the smoothed tick duration in seconds as a boxed double, starting at
                // 1.0 from the 1000 ms interval. timer_Tick unboxes it with a double cast, which
                // would throw if a boxed float or int were stored here.
                this.timer.Interval = 1000;
                this.timer.Tag = (object)(double)((float)timer.Interval / 1000);
                this.timer.Enabled = true;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
            }

            // Until this line both Resize handlers return early, so any Resize raised while the
            // constructor runs leaves the layout untouched.
            busyInitialising = false;


        }

        /// <summary>
        /// Closes each module's USB connection, then stops the acquisition thread. Stop joins the
        /// thread, so closing waits for the current pass, including its 100 ms sleep.
        /// </summary>
        private void MainForm_Closing(object sender, CancelEventArgs e)
        {
            // Close USB connection to Modules.
            for (int count = usbSelTreeView.FbModuleCount, pos = 0; pos < count; pos++)
            {
                module_base mod = usbSelTreeView.FbModule(pos);
                if (mod != null)
                {
                    mod.Close();
                }
            }

            if (aqcuisition_thread != null)
            {
                aqcuisition_thread.Stop();
            }

            // The windows this form made end with it; Mono would leave them to the finalizer.
            if (mainGraphForm != null) mainGraphForm.Dispose();
            if (mainFunctionForm != null) mainFunctionForm.Dispose();
        }


        /// <summary>
        /// Runs on every timer tick. With no modules it shows the no-device label. Otherwise it
        /// hides the label, refreshes the sync buttons and forces a full garbage collection.
        /// </summary>
        private void UsbCheck()
        {
            if (usbSelTreeView.FbModuleCount <= 0)
            {
                this.labelUsbBackground.Visible = true;
            }
            else
            {
                this.labelUsbBackground.Visible = false;
                this.UpdateSyncMenu();
                GC.Collect();
            }
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }

            }
        
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.toolBar = new System.Windows.Forms.ToolBar();
            this.toolBarButtonSyncRun = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonSyncStop = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonSyncSetup = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonSyncReSync = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonSeparator = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonGraphAll = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonFunctionAll = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonConvert = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonMessages = new System.Windows.Forms.ToolBarButton();
            this.toolBarSeperator2 = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonAbout = new System.Windows.Forms.ToolBarButton();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.statusBarPanel = new System.Windows.Forms.StatusBar();
            this.statusBarLoadedProj = new System.Windows.Forms.StatusBarPanel();
            this.statusBarMessage = new System.Windows.Forms.StatusBarPanel();
            this.statusBarTime = new System.Windows.Forms.StatusBarPanel();
            this.mainMenu = new System.Windows.Forms.MainMenu(this.components);
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.mainMenuFileLoadSet = new System.Windows.Forms.MenuItem();
            this.mainMenuFileSaveProj = new System.Windows.Forms.MenuItem();
            this.mainMenuFileLastProjSep = new System.Windows.Forms.MenuItem();
            this.mainMenuFileLastProj0 = new System.Windows.Forms.MenuItem();
            this.mainMenuFileLastProj1 = new System.Windows.Forms.MenuItem();
            this.mainMenuFileLastProj2 = new System.Windows.Forms.MenuItem();
            this.mainMenuFileLastProj3 = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.mainMenuFileExit = new System.Windows.Forms.MenuItem();
            this.mainMenuControl = new System.Windows.Forms.MenuItem();
            this.mainMenuControlSyncStart = new System.Windows.Forms.MenuItem();
            this.mainMenuControlSyncStop = new System.Windows.Forms.MenuItem();
            this.mainMenuControlSyncReSync = new System.Windows.Forms.MenuItem();
            this.menuItem10 = new System.Windows.Forms.MenuItem();
            this.mainMenuControlModStart = new System.Windows.Forms.MenuItem();
            this.mainMenuControlModStop = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.mainMenuControlModReset = new System.Windows.Forms.MenuItem();
            this.mainMenuControlModTest = new System.Windows.Forms.MenuItem();
            this.mainMenuTools = new System.Windows.Forms.MenuItem();
            this.mainMenuToolsFileConvert = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.mainMenuToolsDiagLog = new System.Windows.Forms.MenuItem();
            this.mainMenuToolsHardCompat = new System.Windows.Forms.MenuItem();
            this.mainMenuSetup = new System.Windows.Forms.MenuItem();
            this.mainMenuSetupSyncSetup = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.mainMenuSetupDaqSimulator = new System.Windows.Forms.MenuItem();
            this.mainMenuSetupLegatoSimulator = new System.Windows.Forms.MenuItem();
            this.mainMenuWindow = new System.Windows.Forms.MenuItem();
            this.mainMenuWindowMainGraph = new System.Windows.Forms.MenuItem();
            this.mainMenuWindowMainFunction = new System.Windows.Forms.MenuItem();
            this.mainMenuWindowMessages = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.mainMenuWindow1Module = new System.Windows.Forms.MenuItem();
            this.mainMenuWindow2Module = new System.Windows.Forms.MenuItem();
            this.mainMenuHelp = new System.Windows.Forms.MenuItem();
            this.mainMenuHelpGettingStarted = new System.Windows.Forms.MenuItem();
            this.mainMenuHelpMasterHubManual = new System.Windows.Forms.MenuItem();
            this.mainMenuHelpDaqManual = new System.Windows.Forms.MenuItem();
            this.mainMenuHelpLegatoManual = new System.Windows.Forms.MenuItem();
            this.menuItem8 = new System.Windows.Forms.MenuItem();
            this.mainMenuHelpAbout = new System.Windows.Forms.MenuItem();
            this.menuItem19 = new System.Windows.Forms.MenuItem();
            this.mainMenuHelpFeedBack = new System.Windows.Forms.MenuItem();
            this.mainMenuDiagnostics = new System.Windows.Forms.MenuItem();
            this.mainMenuDiagnosticsForm = new System.Windows.Forms.MenuItem();
            this.mainMenuDiagnosticsWmi = new System.Windows.Forms.MenuItem();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.splitter3 = new System.Windows.Forms.Splitter();
            this.modSelImageList = new System.Windows.Forms.ImageList(this.components);
            this.modPanel = new System.Windows.Forms.Panel();
            this.labelUsbBackground = new System.Windows.Forms.Label();
            this.modPanel_0 = new System.Windows.Forms.Panel();
            this.demoBut = new System.Windows.Forms.Button();
            this.demoCheckBox = new System.Windows.Forms.CheckBox();
            this.demoRemoteStartBut = new System.Windows.Forms.Button();
            this.processorBarGraph = new Com.Ixtabex.BarGraph();
            this.usbSelTreeView = new Modules.FbUsbTree();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarLoadedProj)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarMessage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarTime)).BeginInit();
            this.modPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // timer
            // 
            this.timer.Interval = 1000;
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // toolBar
            // 
            resources.ApplyResources(this.toolBar, "toolBar");
            this.toolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.toolBarButtonSyncRun,
            this.toolBarButtonSyncStop,
            this.toolBarButtonSyncSetup,
            this.toolBarButtonSyncReSync,
            this.toolBarButtonSeparator,
            this.toolBarButtonGraphAll,
            this.toolBarButtonFunctionAll,
            this.toolBarButtonConvert,
            this.toolBarButtonMessages,
            this.toolBarSeperator2,
            this.toolBarButtonAbout});
            this.toolBar.Divider = false;
            this.toolBar.ImageList = this.imageList;
            this.toolBar.Name = "toolBar";
            this.toolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);
            // 
            // toolBarButtonSyncRun
            // 
            resources.ApplyResources(this.toolBarButtonSyncRun, "toolBarButtonSyncRun");
            this.toolBarButtonSyncRun.Name = "toolBarButtonSyncRun";
            // 
            // toolBarButtonSyncStop
            // 
            resources.ApplyResources(this.toolBarButtonSyncStop, "toolBarButtonSyncStop");
            this.toolBarButtonSyncStop.Name = "toolBarButtonSyncStop";
            // 
            // toolBarButtonSyncSetup
            // 
            resources.ApplyResources(this.toolBarButtonSyncSetup, "toolBarButtonSyncSetup");
            this.toolBarButtonSyncSetup.Name = "toolBarButtonSyncSetup";
            // 
            // toolBarButtonSyncReSync
            // 
            resources.ApplyResources(this.toolBarButtonSyncReSync, "toolBarButtonSyncReSync");
            this.toolBarButtonSyncReSync.Name = "toolBarButtonSyncReSync";
            // 
            // toolBarButtonSeparator
            // 
            this.toolBarButtonSeparator.Name = "toolBarButtonSeparator";
            this.toolBarButtonSeparator.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // toolBarButtonGraphAll
            // 
            resources.ApplyResources(this.toolBarButtonGraphAll, "toolBarButtonGraphAll");
            this.toolBarButtonGraphAll.Name = "toolBarButtonGraphAll";
            // 
            // toolBarButtonFunctionAll
            // 
            resources.ApplyResources(this.toolBarButtonFunctionAll, "toolBarButtonFunctionAll");
            this.toolBarButtonFunctionAll.Name = "toolBarButtonFunctionAll";
            // 
            // toolBarButtonConvert
            // 
            resources.ApplyResources(this.toolBarButtonConvert, "toolBarButtonConvert");
            this.toolBarButtonConvert.Name = "toolBarButtonConvert";
            // 
            // toolBarButtonMessages
            // 
            resources.ApplyResources(this.toolBarButtonMessages, "toolBarButtonMessages");
            this.toolBarButtonMessages.Name = "toolBarButtonMessages";
            // 
            // toolBarSeperator2
            // 
            this.toolBarSeperator2.Name = "toolBarSeperator2";
            this.toolBarSeperator2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // toolBarButtonAbout
            // 
            resources.ApplyResources(this.toolBarButtonAbout, "toolBarButtonAbout");
            this.toolBarButtonAbout.Name = "toolBarButtonAbout";
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "");
            this.imageList.Images.SetKeyName(1, "");
            this.imageList.Images.SetKeyName(2, "");
            this.imageList.Images.SetKeyName(3, "");
            this.imageList.Images.SetKeyName(4, "");
            this.imageList.Images.SetKeyName(5, "");
            this.imageList.Images.SetKeyName(6, "");
            this.imageList.Images.SetKeyName(7, "");
            this.imageList.Images.SetKeyName(8, "");
            this.imageList.Images.SetKeyName(9, "");
            this.imageList.Images.SetKeyName(10, "");
            this.imageList.Images.SetKeyName(11, "");
            this.imageList.Images.SetKeyName(12, "");
            this.imageList.Images.SetKeyName(13, "");
            this.imageList.Images.SetKeyName(14, "ReSync.ico");
            this.imageList.Images.SetKeyName(15, "function.ico");
            // 
            // statusBarPanel
            // 
            resources.ApplyResources(this.statusBarPanel, "statusBarPanel");
            this.statusBarPanel.Name = "statusBarPanel";
            this.statusBarPanel.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.statusBarLoadedProj,
            this.statusBarMessage,
            this.statusBarTime});
            this.statusBarPanel.ShowPanels = true;
            // 
            // statusBarLoadedProj
            // 
            this.statusBarLoadedProj.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
            resources.ApplyResources(this.statusBarLoadedProj, "statusBarLoadedProj");
            // 
            // statusBarMessage
            // 
            this.statusBarMessage.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
            resources.ApplyResources(this.statusBarMessage, "statusBarMessage");
            // 
            // statusBarTime
            // 
            resources.ApplyResources(this.statusBarTime, "statusBarTime");
            this.statusBarTime.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            // 
            // mainMenu
            // 
            this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem1,
            this.mainMenuControl,
            this.mainMenuTools,
            this.mainMenuSetup,
            this.mainMenuWindow,
            this.mainMenuHelp,
            this.mainMenuDiagnostics});
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 0;
            this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mainMenuFileLoadSet,
            this.mainMenuFileSaveProj,
            this.mainMenuFileLastProjSep,
            this.mainMenuFileLastProj0,
            this.mainMenuFileLastProj1,
            this.mainMenuFileLastProj2,
            this.mainMenuFileLastProj3,
            this.menuItem4,
            this.mainMenuFileExit});
            resources.ApplyResources(this.menuItem1, "menuItem1");
            // 
            // mainMenuFileLoadSet
            // 
            this.mainMenuFileLoadSet.Index = 0;
            resources.ApplyResources(this.mainMenuFileLoadSet, "mainMenuFileLoadSet");
            this.mainMenuFileLoadSet.Click += new System.EventHandler(this.mainMenuFileLoadSet_Click);
            // 
            // mainMenuFileSaveProj
            // 
            this.mainMenuFileSaveProj.Index = 1;
            resources.ApplyResources(this.mainMenuFileSaveProj, "mainMenuFileSaveProj");
            this.mainMenuFileSaveProj.Click += new System.EventHandler(this.mainMenuFileSaveProj_Click);
            // 
            // mainMenuFileLastProjSep
            // 
            this.mainMenuFileLastProjSep.Index = 2;
            resources.ApplyResources(this.mainMenuFileLastProjSep, "mainMenuFileLastProjSep");
            // 
            // mainMenuFileLastProj0
            // 
            this.mainMenuFileLastProj0.Index = 3;
            resources.ApplyResources(this.mainMenuFileLastProj0, "mainMenuFileLastProj0");
            this.mainMenuFileLastProj0.Click += new System.EventHandler(this.mainMenuFileLastProj0_Click);
            // 
            // mainMenuFileLastProj1
            // 
            this.mainMenuFileLastProj1.Index = 4;
            resources.ApplyResources(this.mainMenuFileLastProj1, "mainMenuFileLastProj1");
            this.mainMenuFileLastProj1.Click += new System.EventHandler(this.mainMenuFileLastProj0_Click);
            // 
            // mainMenuFileLastProj2
            // 
            this.mainMenuFileLastProj2.Index = 5;
            resources.ApplyResources(this.mainMenuFileLastProj2, "mainMenuFileLastProj2");
            this.mainMenuFileLastProj2.Click += new System.EventHandler(this.mainMenuFileLastProj0_Click);
            // 
            // mainMenuFileLastProj3
            // 
            this.mainMenuFileLastProj3.Index = 6;
            resources.ApplyResources(this.mainMenuFileLastProj3, "mainMenuFileLastProj3");
            this.mainMenuFileLastProj3.Click += new System.EventHandler(this.mainMenuFileLastProj0_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Index = 7;
            resources.ApplyResources(this.menuItem4, "menuItem4");
            // 
            // mainMenuFileExit
            // 
            this.mainMenuFileExit.Index = 8;
            resources.ApplyResources(this.mainMenuFileExit, "mainMenuFileExit");
            this.mainMenuFileExit.Click += new System.EventHandler(this.mainMenuFileExit_Click);
            // 
            // mainMenuControl
            // 
            this.mainMenuControl.Index = 1;
            this.mainMenuControl.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mainMenuControlSyncStart,
            this.mainMenuControlSyncStop,
            this.mainMenuControlSyncReSync,
            this.menuItem10,
            this.mainMenuControlModStart,
            this.mainMenuControlModStop,
            this.menuItem3,
            this.mainMenuControlModReset,
            this.mainMenuControlModTest});
            resources.ApplyResources(this.mainMenuControl, "mainMenuControl");
            this.mainMenuControl.Popup += new System.EventHandler(this.mainMenuControl_Popup);
            // 
            // mainMenuControlSyncStart
            // 
            resources.ApplyResources(this.mainMenuControlSyncStart, "mainMenuControlSyncStart");
            this.mainMenuControlSyncStart.Index = 0;
            this.mainMenuControlSyncStart.Click += new System.EventHandler(this.mainMenuControlSyncStart_Click);
            // 
            // mainMenuControlSyncStop
            // 
            resources.ApplyResources(this.mainMenuControlSyncStop, "mainMenuControlSyncStop");
            this.mainMenuControlSyncStop.Index = 1;
            this.mainMenuControlSyncStop.Click += new System.EventHandler(this.mainMenuControlSyncStop_Click);
            // 
            // mainMenuControlSyncReSync
            // 
            resources.ApplyResources(this.mainMenuControlSyncReSync, "mainMenuControlSyncReSync");
            this.mainMenuControlSyncReSync.Index = 2;
            this.mainMenuControlSyncReSync.Click += new System.EventHandler(this.mainMenuControlSyncReSync_Click);
            // 
            // menuItem10
            // 
            this.menuItem10.Index = 3;
            resources.ApplyResources(this.menuItem10, "menuItem10");
            // 
            // mainMenuControlModStart
            // 
            this.mainMenuControlModStart.Index = 4;
            resources.ApplyResources(this.mainMenuControlModStart, "mainMenuControlModStart");
            this.mainMenuControlModStart.Click += new System.EventHandler(this.mainMenuControlModStart_Click);
            // 
            // mainMenuControlModStop
            // 
            this.mainMenuControlModStop.Index = 5;
            resources.ApplyResources(this.mainMenuControlModStop, "mainMenuControlModStop");
            this.mainMenuControlModStop.Click += new System.EventHandler(this.mainMenuControlModStop_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 6;
            resources.ApplyResources(this.menuItem3, "menuItem3");
            // 
            // mainMenuControlModReset
            // 
            this.mainMenuControlModReset.Index = 7;
            resources.ApplyResources(this.mainMenuControlModReset, "mainMenuControlModReset");
            this.mainMenuControlModReset.Click += new System.EventHandler(this.mainMenuControlModReset_Click);
            // 
            // mainMenuControlModTest
            // 
            this.mainMenuControlModTest.Index = 8;
            resources.ApplyResources(this.mainMenuControlModTest, "mainMenuControlModTest");
            this.mainMenuControlModTest.Click += new System.EventHandler(this.mainMenuControlModTest_Click);
            // 
            // mainMenuTools
            // 
            this.mainMenuTools.Index = 2;
            this.mainMenuTools.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mainMenuToolsFileConvert,
            this.menuItem2,
            this.mainMenuToolsDiagLog,
            this.mainMenuToolsHardCompat});
            resources.ApplyResources(this.mainMenuTools, "mainMenuTools");
            // 
            // mainMenuToolsFileConvert
            // 
            this.mainMenuToolsFileConvert.Index = 0;
            resources.ApplyResources(this.mainMenuToolsFileConvert, "mainMenuToolsFileConvert");
            this.mainMenuToolsFileConvert.Click += new System.EventHandler(this.mainMenuToolsFileConvert_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 1;
            resources.ApplyResources(this.menuItem2, "menuItem2");
            // 
            // mainMenuToolsDiagLog
            // 
            this.mainMenuToolsDiagLog.Index = 2;
            resources.ApplyResources(this.mainMenuToolsDiagLog, "mainMenuToolsDiagLog");
            this.mainMenuToolsDiagLog.Click += new System.EventHandler(this.mainMenuToolsDiagLog_Click);
            // 
            // mainMenuToolsHardCompat
            // 
            this.mainMenuToolsHardCompat.Index = 3;
            resources.ApplyResources(this.mainMenuToolsHardCompat, "mainMenuToolsHardCompat");
            this.mainMenuToolsHardCompat.Click += new System.EventHandler(this.mainMenuToolsHardCompat_Click);
            // 
            // mainMenuSetup
            // 
            this.mainMenuSetup.Index = 3;
            this.mainMenuSetup.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mainMenuSetupSyncSetup,
            this.menuItem5,
            this.mainMenuSetupDaqSimulator,
            this.mainMenuSetupLegatoSimulator});
            resources.ApplyResources(this.mainMenuSetup, "mainMenuSetup");
            // 
            // mainMenuSetupSyncSetup
            // 
            this.mainMenuSetupSyncSetup.Index = 0;
            resources.ApplyResources(this.mainMenuSetupSyncSetup, "mainMenuSetupSyncSetup");
            this.mainMenuSetupSyncSetup.Click += new System.EventHandler(this.mainMenuSetupSyncSetup_Click);
            // 
            // menuItem5
            // 
            this.menuItem5.Index = 1;
            resources.ApplyResources(this.menuItem5, "menuItem5");
            // 
            // mainMenuSetupDaqSimulator
            // 
            resources.ApplyResources(this.mainMenuSetupDaqSimulator, "mainMenuSetupDaqSimulator");
            this.mainMenuSetupDaqSimulator.Index = 2;
            this.mainMenuSetupDaqSimulator.Click += new System.EventHandler(this.mainMenuSetupDemo_Click);
            // 
            // mainMenuSetupLegatoSimulator
            // 
            resources.ApplyResources(this.mainMenuSetupLegatoSimulator, "mainMenuSetupLegatoSimulator");
            this.mainMenuSetupLegatoSimulator.Index = 3;
            // 
            // mainMenuWindow
            // 
            this.mainMenuWindow.Index = 4;
            this.mainMenuWindow.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mainMenuWindowMainGraph,
            this.mainMenuWindowMainFunction,
            this.mainMenuWindowMessages,
            this.menuItem6,
            this.mainMenuWindow1Module,
            this.mainMenuWindow2Module});
            resources.ApplyResources(this.mainMenuWindow, "mainMenuWindow");
            // 
            // mainMenuWindowMainGraph
            // 
            this.mainMenuWindowMainGraph.Index = 0;
            resources.ApplyResources(this.mainMenuWindowMainGraph, "mainMenuWindowMainGraph");
            this.mainMenuWindowMainGraph.Click += new System.EventHandler(this.mainMenuWindowMainGraph_Click);
            // 
            // mainMenuWindowMainFunction
            // 
            this.mainMenuWindowMainFunction.Index = 1;
            resources.ApplyResources(this.mainMenuWindowMainFunction, "mainMenuWindowMainFunction");
            this.mainMenuWindowMainFunction.Click += new System.EventHandler(this.mainMenuWindowMainFunction_Click);
            // 
            // mainMenuWindowMessages
            // 
            this.mainMenuWindowMessages.Index = 2;
            resources.ApplyResources(this.mainMenuWindowMessages, "mainMenuWindowMessages");
            this.mainMenuWindowMessages.Click += new System.EventHandler(this.mainMenuWindowMessages_Click);
            // 
            // menuItem6
            // 
            this.menuItem6.Index = 3;
            resources.ApplyResources(this.menuItem6, "menuItem6");
            // 
            // mainMenuWindow1Module
            // 
            this.mainMenuWindow1Module.Index = 4;
            resources.ApplyResources(this.mainMenuWindow1Module, "mainMenuWindow1Module");
            this.mainMenuWindow1Module.Click += new System.EventHandler(this.mainMenuWindow1Module_Click);
            // 
            // mainMenuWindow2Module
            // 
            this.mainMenuWindow2Module.Index = 5;
            resources.ApplyResources(this.mainMenuWindow2Module, "mainMenuWindow2Module");
            this.mainMenuWindow2Module.Click += new System.EventHandler(this.mainMenuWindow2Module_Click);
            // 
            // mainMenuHelp
            // 
            this.mainMenuHelp.Index = 5;
            this.mainMenuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mainMenuHelpGettingStarted,
            this.mainMenuHelpMasterHubManual,
            this.mainMenuHelpDaqManual,
            this.mainMenuHelpLegatoManual,
            this.menuItem8,
            this.mainMenuHelpAbout,
            this.menuItem19,
            this.mainMenuHelpFeedBack});
            resources.ApplyResources(this.mainMenuHelp, "mainMenuHelp");
            // 
            // mainMenuHelpGettingStarted
            // 
            this.mainMenuHelpGettingStarted.Index = 0;
            resources.ApplyResources(this.mainMenuHelpGettingStarted, "mainMenuHelpGettingStarted");
            this.mainMenuHelpGettingStarted.Click += new System.EventHandler(this.mainMenuHelpManual_Click);
            // 
            // mainMenuHelpMasterHubManual
            // 
            this.mainMenuHelpMasterHubManual.Index = 1;
            resources.ApplyResources(this.mainMenuHelpMasterHubManual, "mainMenuHelpMasterHubManual");
            this.mainMenuHelpMasterHubManual.Click += new System.EventHandler(this.mainMenuHelpManual_Click);
            // 
            // mainMenuHelpDaqManual
            // 
            this.mainMenuHelpDaqManual.Index = 2;
            resources.ApplyResources(this.mainMenuHelpDaqManual, "mainMenuHelpDaqManual");
            this.mainMenuHelpDaqManual.Click += new System.EventHandler(this.mainMenuHelpManual_Click);
            // 
            // mainMenuHelpLegatoManual
            // 
            this.mainMenuHelpLegatoManual.Index = 3;
            resources.ApplyResources(this.mainMenuHelpLegatoManual, "mainMenuHelpLegatoManual");
            this.mainMenuHelpLegatoManual.Click += new System.EventHandler(this.mainMenuHelpManual_Click);
            // 
            // menuItem8
            // 
            this.menuItem8.Index = 4;
            resources.ApplyResources(this.menuItem8, "menuItem8");
            // 
            // mainMenuHelpAbout
            // 
            this.mainMenuHelpAbout.Index = 5;
            resources.ApplyResources(this.mainMenuHelpAbout, "mainMenuHelpAbout");
            this.mainMenuHelpAbout.Click += new System.EventHandler(this.mainMenuHelpAbout_Click);
            // 
            // menuItem19
            // 
            this.menuItem19.Index = 6;
            resources.ApplyResources(this.menuItem19, "menuItem19");
            // 
            // mainMenuHelpFeedBack
            // 
            this.mainMenuHelpFeedBack.Index = 7;
            resources.ApplyResources(this.mainMenuHelpFeedBack, "mainMenuHelpFeedBack");
            this.mainMenuHelpFeedBack.Click += new System.EventHandler(this.mainMenuHelpFeedBack_Click);
            // 
            // mainMenuDiagnostics
            // 
            this.mainMenuDiagnostics.Index = 6;
            this.mainMenuDiagnostics.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mainMenuDiagnosticsForm,
            this.mainMenuDiagnosticsWmi,
            this.menuItem7});
            resources.ApplyResources(this.mainMenuDiagnostics, "mainMenuDiagnostics");
            // 
            // mainMenuDiagnosticsForm
            // 
            this.mainMenuDiagnosticsForm.Index = 0;
            resources.ApplyResources(this.mainMenuDiagnosticsForm, "mainMenuDiagnosticsForm");
            this.mainMenuDiagnosticsForm.Click += new System.EventHandler(this.mainMenuDiagnosticsForm_Click);
            // 
            // mainMenuDiagnosticsWmi
            // 
            this.mainMenuDiagnosticsWmi.Index = 1;
            resources.ApplyResources(this.mainMenuDiagnosticsWmi, "mainMenuDiagnosticsWmi");
            this.mainMenuDiagnosticsWmi.Click += new System.EventHandler(this.mainMenuDiagnosticsWmi_Click);
            // 
            // menuItem7
            // 
            this.menuItem7.Index = 2;
            resources.ApplyResources(this.menuItem7, "menuItem7");
            this.menuItem7.Click += new System.EventHandler(this.menuItem7_Click);
            // 
            // splitter3
            // 
            resources.ApplyResources(this.splitter3, "splitter3");
            this.splitter3.Name = "splitter3";
            this.splitter3.TabStop = false;
            // 
            // modSelImageList
            // 
            this.modSelImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("modSelImageList.ImageStream")));
            this.modSelImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.modSelImageList.Images.SetKeyName(0, "bang.ico");
            this.modSelImageList.Images.SetKeyName(1, "acquisition.ico");
            this.modSelImageList.Images.SetKeyName(2, "Config.ico");
            // 
            // modPanel
            // 
            this.modPanel.Controls.Add(this.labelUsbBackground);
            this.modPanel.Controls.Add(this.modPanel_0);
            resources.ApplyResources(this.modPanel, "modPanel");
            this.modPanel.Name = "modPanel";
            this.modPanel.Resize += new System.EventHandler(this.modPanel_Resize);
            // 
            // labelUsbBackground
            // 
            this.labelUsbBackground.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.labelUsbBackground, "labelUsbBackground");
            this.labelUsbBackground.Name = "labelUsbBackground";
            // 
            // modPanel_0
            // 
            resources.ApplyResources(this.modPanel_0, "modPanel_0");
            this.modPanel_0.BackColor = System.Drawing.SystemColors.Control;
            this.modPanel_0.Name = "modPanel_0";
            // 
            // demoBut
            // 
            resources.ApplyResources(this.demoBut, "demoBut");
            this.demoBut.Name = "demoBut";
            this.demoBut.UseVisualStyleBackColor = true;
            this.demoBut.Click += new System.EventHandler(this.button1_Click);
            // 
            // demoCheckBox
            // 
            resources.ApplyResources(this.demoCheckBox, "demoCheckBox");
            this.demoCheckBox.Name = "demoCheckBox";
            this.demoCheckBox.UseVisualStyleBackColor = true;
            this.demoCheckBox.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // demoRemoteStartBut
            // 
            resources.ApplyResources(this.demoRemoteStartBut, "demoRemoteStartBut");
            this.demoRemoteStartBut.Name = "demoRemoteStartBut";
            this.demoRemoteStartBut.UseVisualStyleBackColor = true;
            this.demoRemoteStartBut.Click += new System.EventHandler(this.demoRemoteStartBut_Click);
            // 
            // processorBarGraph
            // 
            this.processorBarGraph.BackColor = System.Drawing.SystemColors.Control;
            this.processorBarGraph.GraphMax = 100F;
            this.processorBarGraph.GraphMin = 0F;
            this.processorBarGraph.GraphPos = 50F;
            resources.ApplyResources(this.processorBarGraph, "processorBarGraph");
            this.processorBarGraph.Name = "processorBarGraph";
            this.processorBarGraph.SafeValue = 0F;
            // 
            // usbSelTreeView
            // 
            resources.ApplyResources(this.usbSelTreeView, "usbSelTreeView");
            this.usbSelTreeView.Name = "usbSelTreeView";
            this.usbSelTreeView.FiberbyteUsbTreeChanged += new Modules.FbUsbTree.FiberbyteUsbTreeChangedEventHandler(this.usbSelTreeView_IxtabexUsbTreeChanged);
            this.usbSelTreeView.FiberbyteNodeEdited += new Modules.FbUsbTree.FiberbyteNodeEditedEventHandler(this.usbSelTreeView_IxtabexNodeEdited);
            this.usbSelTreeView.FiberbyteNodeDeleted += new Modules.FbUsbTree.FiberbyteNodeDeletedEventHandler(this.usbSelTreeView_IxtabexNodeDeleted);
            this.usbSelTreeView.FiberbyteSubNodeChanged += new Modules.FbUsbTree.FiberbyteSubNodeChangedEventHandler(this.usbSelTreeView_IxtabexSubNodeChanged);
            this.usbSelTreeView.FiberbyteNodeSelected += new Modules.FbUsbTree.FiberbyteNodeSelectedEventHandler(this.usbSelTreeView_IxtabexNodeSelected);
            this.usbSelTreeView.FiberbyteNodeAdded += new Modules.FbUsbTree.FiberbyteNodeAddedEventHandler(this.usbSelTreeView_IxtabexNodeAdded);
            this.usbSelTreeView.FiberbyteNodeChecked += new Modules.FbUsbTree.FiberbyteNodeCheckedEventHandler(this.usbSelTreeView_IxtabexNodeChecked);
            // 
            // MainForm
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.demoRemoteStartBut);
            this.Controls.Add(this.demoCheckBox);
            this.Controls.Add(this.demoBut);
            this.Controls.Add(this.modPanel);
            this.Controls.Add(this.processorBarGraph);
            this.Controls.Add(this.splitter3);
            this.Controls.Add(this.usbSelTreeView);
            this.Controls.Add(this.toolBar);
            this.Controls.Add(this.statusBarPanel);
            this.Menu = this.mainMenu;
            this.Name = "MainForm";
            this.Resize += new System.EventHandler(this.MainForm_Resize);
            this.Load += new System.EventHandler(this.MainForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.statusBarLoadedProj)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarMessage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarTime)).EndInit();
            this.modPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Runs the message loop on this single-threaded-apartment thread until the form
            // closes. The arguments go to the constructor, which looks only for
            // -ShowIxtabexOptions.
            Application.Run(new MainForm(args));
        }

        /// <summary>
        /// One pass of the acquisition loop, called repeatedly by LoopThread on a worker thread.
        /// Each module is asked for new data. When a graph or function window is open, the data
        /// block goes straight to those windows from this thread and timer_Tick refreshes the
        /// module displays. Otherwise the module's own display update is queued on the UI thread.
        /// Exceptions go to AddMessage and the loop simply calls this method again.
        /// </summary>
        private void Acquisition()
        {
            try
            {

                long freqCount1;
                // Start reading for the smoothed pass timing below.
                QueryPerformanceCounter(out freqCount1);

                // Read Usb Moduls
                for (int count = usbSelTreeView.FbModuleCount, pos = 0; pos < count; pos++)
                {
          
                    module_base mod = usbSelTreeView.FbModule(pos);
                    if (mod != null)
                    {
                        // A true result means the module has a new block in lastAcquisitionData to
                        // forward or display.
                        bool calcData = mod.DataUpdate();

                        if (calcData)
                        {
                            // With either window open, data goes to the windows and the module's
                            // own display is left to timer_Tick.
                            if (
                                    ((mainGraphForm != null) && (!mainGraphForm.IsDisposed))
                                 || ((mainFunctionForm != null) && (!mainFunctionForm.IsDisposed))
                                )
                            {

                                if ((mainGraphForm != null) && (!mainGraphForm.IsDisposed))
                                {
                                    mainGraphForm.NewData (mod.lastAcquisitionData);
                                }

                                if ((mainFunctionForm != null) && (!mainFunctionForm.IsDisposed))
                                {
                                    mainFunctionForm.NewData(mod.lastAcquisitionData);
                                }
                            }
                            else
                            {
                                // BeginInvoke does not wait, so a slow UI does not stall
                                // acquisition; DispLatestData runs later on the UI thread that
                                // owns the module control.
                                this.BeginInvoke(new UpDateModGraphDelegate (mod.DispLatestData));
                            }
                        }
                    }
                }


                long freqCount2;
                QueryPerformanceCounter(out freqCount2);

                // Exponential moving average with weight 0.1 on the newest pass. If passes take 20
                // ms and the average starts at 0, it becomes 0.002, then 0.0038, and approaches
                // 0.02 seconds.
                aqcuisition_thread_time = aqcuisition_thread_time * 0.9 + ((double)(freqCount2 - freqCount1) / countFreq) * 0.1;


                // The sleep is inside the try block, so a pass that throws skips it and the next
                // pass starts at once.
                Thread.Sleep(constAcquisitionSleepTime);
            }
            catch (Exception exUSB100)
            {
                AddMessage(this, "Acquisition:-" + exUSB100.ToString());
            }
        }

        /// <summary>
        /// Public delegate to update Module graphs, as this may be called from non-interface threads/
        /// </summary>
        public delegate void UpDateModGraphDelegate();

        /// <summary>
        /// Enable/disable start sync and stop sync buttons as necessary
        /// </summary>
        private void SetSyncButtons(bool runEnabled, bool stopEnabled)
        {
            // A flag is applied only when it differs from the current menu state, and the start
            // menu item's Enabled value is the reference. The setup menu, the run, setup and
            // re-sync toolbar buttons and the open setup window all follow it, so they change only
            // when that one item changes.
            if (this.mainMenuControlSyncStart.Enabled != runEnabled)
            {
                this.mainMenuControlSyncStart.Enabled = runEnabled;
                this.mainMenuSetupSyncSetup.Enabled = mainMenuControlSyncStart.Enabled;
                toolBarButtonSyncRun.Enabled = mainMenuControlSyncStart.Enabled;

                this.toolBarButtonSyncSetup.Enabled = mainMenuControlSyncStart.Enabled;
                this.toolBarButtonSyncReSync.Enabled = mainMenuControlSyncStart.Enabled;

                if ((syncSetupForm != null) && (!syncSetupForm.IsDisposed))
                {
                    syncSetupForm.EnableControls(mainMenuSetupSyncSetup.Enabled);
                }

            }

            // The stop menu item is the reference for the stop toolbar button in the same way.
            if (this.mainMenuControlSyncStop.Enabled != stopEnabled )
            {
                mainMenuControlSyncStop.Enabled = stopEnabled;
                toolBarButtonSyncStop.Enabled = mainMenuControlSyncStop.Enabled;
            }


        }


        /// <summary>
        /// Enables/disables synchronous control buttons as necessary.
        /// </summary>
        private void UpdateSyncMenu()
        {
            // Sorts the sync-selected modules into three groups: count holds those still in
            // configuration state, runningMods notes any that are running, and stoppedMods notes
            // any in another state.
            int count = 0;
            bool runningMods = false;
            bool pendingMods = false;
            bool stoppedMods = false;

            try
            {

                for (int dumPos = usbSelTreeView.FbModuleCount, dumCount = 0; dumCount < dumPos; dumCount++)
                {
                    module_base mod = usbSelTreeView.FbModule(dumCount);

                    if ( ( mod != null) && ( mod.SyncSelected ) )
                    {
                        if ((mod.ModuleState == module_base.ModState.modStateConfiguration) )
                        {
                            // Can't start this till modules are configured.
                            count++;
                        }
                        else if (mod.ModuleState == module_base.ModState.modStateRunning)
                        {
                            // Must allow sync stop.
                            runningMods = true;
                        }
                        else
                        {
                            stoppedMods = true;
                        }

                    }
                }

                // pendingMods means at least one selected module is waiting in configuration
                // state.
                if (count > 0)
                {
                    // If we are in this situation, how the f*** do we get here?
                    // at start sync "SyncStart" returns an error if the modules are still in the config state.
                    // Therefore the start button will be enabled.
                    pendingMods = true;
                }

                CommonSettings TheCommonSettings = CommonSettings.Instance;
                // With no selected module running, the shared sync state is reset before it is
                // read below.
                if (!runningMods)
                {
                    TheCommonSettings.syncSettings.ResetSyncState();
                }

                if (TheCommonSettings.syncSettings.SyncState() != 0)
                {
                    // No new start while a sync is in progress.
                    pendingMods = false;
                }


                // During any non-zero sync state other than syncRunning, running modules do not
                // enable the stop button.
                if ((TheCommonSettings.syncSettings.SyncState() != 0)  && (TheCommonSettings.syncSettings.SyncState() != Com.Ixtabex.CommonSettings.SyncSettings.SyncStateEnum.syncRunning))
                {
                    runningMods = false;
                }


                // Worked cases: two selected modules in configuration state, with the state at
                // zero, enable start only. One configured and one stopped module enable stop only,
                // because stoppedMods blocks start. Any running module during syncRunning enables
                // stop only.
                SetSyncButtons(pendingMods && !stoppedMods, runningMods || stoppedMods);

            }
            catch (Exception exSync)
            {
                AddMessage(this, "UpdateSyncModule:-" + exSync.ToString());
            }


        }

        /// <summary>
        /// Readings taken at the start and end of each timer_Tick to measure how long the tick
        /// handler ran.
        /// </summary>
        long startBackTime = 0;
        long endBackTime = 0;


        #region Event Handlers

        /// <summary>
        /// Main Timer routine to read module 'status', reask for data periodically(?),
        /// cope with (small number of) known system errors, etc...
        /// </summary>
        private void timer_Tick(object sender, System.EventArgs e)
        {
            // The whole tick is timed from here to endBackTime. The smoothed result feeds the
            // diagnostics window and sets the next timer interval.
            QueryPerformanceCounter(out startBackTime);

            try
            {
                UsbCheck();

                for (int count = usbSelTreeView.FbModuleCount, pos = 0; pos < count; pos++)
                {

                    module_base mod = usbSelTreeView.FbModule(pos);
                    if (mod != null)
                    {
                        // Each module gets its periodic tick here on the UI thread.
                        mod.TimerTick(false);
                    }

                }

            }
            catch (Exception exSync)
            {
                // An exception from any module skips the remaining modules for this tick. It is
                // reported with the TimerSync header, which the known-error table drops unless
                // internal options are on.
                AddMessage(this, "TimerSync:-" + exSync.ToString());
            }

            if (
                ((mainGraphForm != null) && (!mainGraphForm.IsDisposed))
                || ((mainFunctionForm != null) && (!mainFunctionForm.IsDisposed))
                )
            {
                // With a graph or function window open, Acquisition stops queuing display updates,
                // so module displays are refreshed here once per tick instead.
                for (int count = usbSelTreeView.FbModuleCount, pos = 0; pos < count; pos++)
                {

                    module_base mod = usbSelTreeView.FbModule(pos);
                    if (mod != null)
                    {
                        mod.DispLatestData();
                    }

                }
            }

            // This will set the button states
            if ((mainFunctionForm != null) && (!mainFunctionForm.IsDisposed))
            {
                // Lets the function window update its button states after the module displays have
                // been refreshed.
                mainFunctionForm.TimerTick();
            }


            this.statusBarTime.Text = System.DateTime.Now.ToLongTimeString() + " ";

            // Only the internal-options path leaves the bar graph visible, and only after PC was
            // created.
            if (this.processorBarGraph.Visible)
            {
                processorBarGraph.GraphPos = PC.NextValue();
            }

            // While messages exist, the toolbar icon alternates between images 8 and 9 each tick
            // so it blinks. With no messages it settles on 8 and the status-bar message is
            // cleared. An icon index other than 8 or 9 is left alone until the list empties.
            if (messagesForm.MessageCount > 0)
            {
                if (toolBar.Buttons["toolBarButtonMessages"].ImageIndex == 8)
                {
                    toolBar.Buttons["toolBarButtonMessages"].ImageIndex = 9;
                }
                else if (toolBar.Buttons["toolBarButtonMessages"].ImageIndex == 9)
                {
                    toolBar.Buttons["toolBarButtonMessages"].ImageIndex = 8;
                }
            }
            else
            {
                if (toolBar.Buttons["toolBarButtonMessages"].ImageIndex != 8)
                {
                    toolBar.Buttons["toolBarButtonMessages"].ImageIndex = 8;
                }

                if (this.statusBarMessage.Text != "")
                {
                    this.statusBarMessage.Text = "";
                }

            }

            QueryPerformanceCounter(out endBackTime);

            // Smoothed tick duration in seconds, with the same 0.9/0.1 weighting as the
            // acquisition timing; it starts from the 1.0 the constructor put in Tag.
            double backPeriod = (double)(timer.Tag);

            backPeriod = backPeriod * 0.9 + ((double)(endBackTime - startBackTime) / countFreq) * 0.1;

            timer.Tag = backPeriod;

            
            if ( (diagForm != null) && (!diagForm.IsDisposed))
            {
                int pendingGraphMessages = 0;
                if ((mainGraphForm != null) && (!mainGraphForm.IsDisposed))
                {
                    pendingGraphMessages = mainGraphForm.NumQueuedBlocks();
                }

                int gapsCount = 0;
                double gapsPerc = (double)0;

                FbUsbTree.IUsbDev sel = usbSelTreeView.SelectedDevice;
                if ((sel != null)  && (sel.RefObject() is module_base))
                {
                    gapsCount = ((module_base)sel.RefObject()).GapsCount;
                    gapsPerc = ((module_base)sel.RefObject()).GapsPercent;
                }


                // The diagnostics window receives the UI and acquisition timings, the blocks
                // queued in the graph window, and the gap figures of the module selected in the
                // tree, or zeros when no module is selected.
                diagForm.SetPeriodic(backPeriod,  aqcuisition_thread_time, pendingGraphMessages, gapsCount, gapsPerc);

            }


            // The next interval is twice the smoothed duration in milliseconds, never below 1000.
            // From 1.0 with 50 ms ticks, backPeriod becomes 0.905, giving 1810 ms, and it hits the
            // 1000 ms floor on the eighth tick. A steady 800 ms tick settles near 1600 ms.
            backPeriod = backPeriod *2* 1000;
            if (backPeriod < 1000)
            {
                backPeriod = 1000;
            }
            timer.Interval = (int)backPeriod;
        }



        /// <summary>
        /// Some button functionality moved out of menu items.
        /// </summary>
        private void toolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
        {

            // Each toolbar button forwards to its menu handler with null EventArgs, which none of
            // those handlers reads. Any exception is reported with its message text only.
            try
            {

                if (e.Button == toolBarButtonSyncRun)
                {
                    mainMenuControlSyncStart_Click(sender, null);
                }
                else if (e.Button == toolBarButtonSyncStop)
                {
                    mainMenuControlSyncStop_Click (sender, null);
                }
                else if (e.Button == toolBarButtonSyncSetup)
                {
                    mainMenuSetupSyncSetup_Click(sender, null);
                }
                else if (e.Button == toolBarButtonSyncReSync)
                {
                    mainMenuControlSyncReSync_Click(sender, null);
                }
                else if (e.Button == toolBarButtonGraphAll)
                {
                    mainMenuWindowMainGraph_Click(sender, null);
                } 
                else if (e.Button == toolBarButtonFunctionAll)
                {
                    mainMenuWindowMainFunction_Click  (sender, null);
                } 
                else if (e.Button == toolBarButtonConvert)
                {
                    mainMenuToolsFileConvert_Click(sender, null);
                }
                else if (e.Button == toolBarButtonMessages)
                {
                    mainMenuWindowMessages_Click(sender, null);
                }
                else if (e.Button == toolBarButtonAbout)
                {
                    mainMenuHelpAbout_Click(sender, null);
                }

                
            }
            catch (Exception exTBut)
            {

                AddMessage(this, "ToolBarButton - " + exTBut.Message);
            }
        }

        /// <summary>
        /// Resets some stuff on program Load....
        /// </summary>		
        private void MainForm_Load(object sender, System.EventArgs e)
        {
            // Sizes the window to 890 by 630 and centres it using the working area's width and
            // height.
            Rectangle theWinRect = Screen.GetWorkingArea(this);

            this.Width = 890;
            this.Height = 630;

            Left = (theWinRect.Width - this.Width)/2;
            Top = (theWinRect.Height - this.Height)/2;

            CommonSettings TheCommonSettings = CommonSettings.Instance;

            // Fills the recent-project menu items from the settings.
            ReDoLastProjSettings(TheCommonSettings);
            
            // Puts the module area into single-module view and ticks the matching menu item.
            this.mainMenuWindow1Module_Click (null, null);
            // Init receives AddMessage so tree and device problems reach the message window.
            this.usbSelTreeView.Init (new MessageForm.MessageDelegate (this.AddMessage));

            // If creating the data directory fails, the hardware compatibility check runs with a
            // null sender. That keeps it quiet unless incompatible host controllers are found or
            // the config file cannot be read.
            if (!TheCommonSettings.CreateDataDir() )
            {
                this.mainMenuToolsHardCompat_Click(null, null);
            }

            if (splashWin != null)
            {
                // Only runs without internal options create a splash window, so it is null with
                // -ShowIxtabexOptions.
                splashWin.SetAllowClose(3000);
            }

        }

        #endregion




        // Constructed as a delegate, so can be called from other threads
        public void AddMessage(object sender, string theNewMessage)
        {
            // Callable from the acquisition thread or any other thread. BeginInvoke queues the
            // real work on the UI thread and returns at once, so the caller does not wait for the
            // message window.
            this.BeginInvoke(new MessageForm.MessageDelegate(AddMessage_LocalThread), new object[] { sender, theNewMessage });
        }


        /// <summary>
        /// Runs on the UI thread. With internal options, every message is shown at once with a
        /// Masked Error prefix, and the known-error table is neither read nor updated.
        /// </summary>
        public void AddMessage_LocalThread(object sender, string theNewMessage)
        {
            if (showInternalOptions)
            {
                messagesForm.AddMessage(theNewMessage);
                this.statusBarMessage.Text = "Masked Error : " + theNewMessage;
                return;
            }


            int knownErrorPos = -1;
            bool trapped = false;            


            // Finds the first entry whose sender type and message prefix both match; only that
            // entry's rate and trap state change.
            for(int cntPos = 0; cntPos < knownErrors.Length; cntPos ++)
            {
                if (knownErrors[cntPos].senderType != sender.GetType().FullName)
                {
                    continue;
                }

                if (!theNewMessage.StartsWith(knownErrors[cntPos].messageHeader))
                {
                    continue;
                }


                knownErrorPos = cntPos;


                // DateTime ticks count 100 ns units, so dividing by ten million gives seconds.
                double dtNow = DateTime.Now.Ticks / 10000000.0;

                // An entry becomes trapped when its rate, as it stood before this message, exceeds
                // 0.5 per second; the local trapped flag marks the message that did the trapping.
                // A trapped entry is released, with its rate cleared, once more than 10 seconds
                // pass between two matching messages.
                if (!knownErrors[knownErrorPos].isTrapped)
                {
                    if (knownErrors[knownErrorPos].errRate > 0.5)
                    {
                        knownErrors[knownErrorPos].isTrapped = true;
                        trapped = true;
                    }
                }
                else
                {
                    if (dtNow - knownErrors[knownErrorPos].lastErrSecs > 10)
                    {
                        knownErrors[knownErrorPos].errRate = 0;
                        knownErrors[knownErrorPos].isTrapped = false;
                    }
                }

                // Moving average of the rate in messages per second, with weight 0.1 on 1/gap. On
                // the first match lastErrSecs is zero, the gap is the whole clock value, and the
                // rate stays near zero. With messages one second apart the rate runs 0.1, 0.19,
                // 0.27, 0.34, 0.41, 0.47, 0.52, so the ninth message traps the entry. A zero gap
                // makes the double rate infinite, and the next match traps.
                knownErrors[knownErrorPos].errRate = knownErrors[cntPos].errRate * 0.9 + (1 / (dtNow - knownErrors[knownErrorPos].lastErrSecs)) * 0.1;
                knownErrors[knownErrorPos].lastErrSecs = dtNow;

                break;
            }


            if (knownErrorPos < 0)
            {
                // Diplay all unknown errors
                messagesForm.AddMessage(theNewMessage);
                this.statusBarMessage.Text = "Error : " + theNewMessage;
                return;
            }


            // Messages that match entries 1 to 3 are dropped even before trapping, so they never
            // reach the window in normal mode.
            if (knownErrors[knownErrorPos].ignoreError)
            {
                return;
            }

            if (!knownErrors[knownErrorPos].isTrapped)
            {
                // Diplay all known but untrapped errors
                messagesForm.AddMessage(theNewMessage);
                this.statusBarMessage.Text = "Error : " + theNewMessage;
                return;
            }

            if (!trapped)
            {
                // Known and trapped only need one message when the error occurs.
                return;
            }


            // On the message that traps an entry, its index picks the replacement text; only
            // entries 0 and 4 have one.
            switch (knownErrorPos)
            {
                // Device disconnected from bus.
                // Server is locked up, but with no real way to test for this as it does not literally 'crash'
                // Regular call to a function will always raise an exception on this situation, but the server stays alive
                // & returns.
                case 0:
                {
                    theNewMessage = "Continuous server error, server may need manual stop via Task Manager";         
                    messagesForm.AddMessage(theNewMessage);
                    this.statusBarMessage.Text = "Error : " + theNewMessage;
                    return;
                }

                // ACCESS VIOLATION
                //	reason:	  Cannot map  virtual address 0x00B91428 of file 'ObjRef'
                //	AccessViolationException at 
                //  at ixtabex_com.sync.System.UpdateGeneralData (Byte& data, UInt32) 
                //  at Ixtabex.DAQ2500X.module_daq2500x.UpdateGenIOData
                //
                // Occurs at random intervals as the server is plugged & unplugged.
                case 4:
                {
                          
                    theNewMessage = "Module is in error mode, please reset it.";         
                    messagesForm.AddMessage(theNewMessage);
                    this.statusBarMessage.Text = "Error : " + theNewMessage;
                    return;
                }

                default:
                {

                    return;
                }
            }
        }





        /// <summary>
        /// Keeps the CPU bar graph 10 pixels in from the right edge, measured against the outer
        /// window width.
        /// </summary>
        private void MainForm_Resize(object sender, System.EventArgs e)
        {
            if (busyInitialising)
            {
                return;
            }

            processorBarGraph.Left = this.Width
				- processorBarGraph.Width - 10;
        }


       

        /// <summary>
        /// Called by modules when their configuration changes and by tree events; it refreshes only
        /// the function window's tree. The module argument may be null.
        /// </summary>
        private void ModConfigChanged(module_base theMod)
        {
            if ((mainFunctionForm != null) && (!mainFunctionForm.IsDisposed))
            {
                mainFunctionForm.UpdateTree (usbSelTreeView);
            }

        }



        #region Main Menu functions





        /// <summary>
        /// Enables each module command only when the selected module reports that request as
        /// possible; with no module selected, all four are disabled.
        /// </summary>
        private void mainMenuControl_Popup(object sender, System.EventArgs e)
        {
            FbUsbTree.IUsbDev sel = usbSelTreeView.SelectedDevice;
            if ((sel != null)  && (sel.RefObject() is module_base))
            {
                module_base mod = (module_base)sel.RefObject();
                this.mainMenuControlModStart.Enabled = mod.IsRequestPossible(module_base.ExternalActions.actStart);
                this.mainMenuControlModStop.Enabled = mod.IsRequestPossible(module_base.ExternalActions.actStop);
                this.mainMenuControlModReset.Enabled = mod.IsRequestPossible(module_base.ExternalActions.actReset);
                this.mainMenuControlModTest.Enabled = mod.IsRequestPossible(module_base.ExternalActions.actTest);
            }
            else
            {

                this.mainMenuControlModStart.Enabled = false;
                this.mainMenuControlModStop.Enabled = false;
                this.mainMenuControlModReset.Enabled = false;
                this.mainMenuControlModTest.Enabled = false;
            }

        }

        /// <summary>
        /// Checks the per-module start conditions before trying the start, and shows whichever step
        /// fails first in an error box. SyncStart(0) means trigger two seconds after the current
        /// clock reading.
        /// </summary>
        public void mainMenuControlSyncStart_Click(object sender, System.EventArgs e)
        {
            string err = this.ConfirmSyncStart();

            if (err != "")
            {
                MessageBox.Show(err, "Unable to start", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            err = this.SyncStart(0);
            if (err != "")
            {
                MessageBox.Show(err, "Unable to start", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        /// <summary>
        /// Confirms that sync start is OK (all user set info is OK, and GUI set info is OK).
        /// Only call from main thread.
        /// </summary>
        /// <returns>"" = OK, or error string.</returns>
        public string ConfirmSyncStart()
        {
            // Joins the error texts of all sync-selected modules, so an empty result means every
            // module accepted, including the case where none are selected.
            string errString = "";

            for (int dumPos = usbSelTreeView.FbModuleCount, dumCount = 0; dumCount < dumPos; dumCount++)
            {
                module_base mod = usbSelTreeView.FbModule(dumCount);

                if ((mod != null)  && (mod.SyncSelected))
                {
                    errString += mod.ConfirmAcqStart();
                }
            }

            return errString;
        }

        /// <summary>
        /// Start sync start process. (A start can be queued).
        /// Any errors become a message box.
        /// </summary>
        public string SyncStart (UInt64 absTimeTrigNs)
        {
            // Returns an empty string on success, otherwise the text of the first failure.
            // absTimeTrigNs is an absolute trigger time in nanoseconds, or 0 for two seconds from
            // now.
            string errString = "";

            CommonSettings TheCommonSettings = CommonSettings.Instance;

            // Find topLevelHub to look at propagation delay, if one exists.

            List<module_base > startList; // Get Sync connected modules.

            module_master_hub topHub = null;
            // Collects the selected sync-capable modules and checks that they share one top-level
            // master hub and one host; an error here ends the start before any module is touched.
            FbUsbTree.IUsbDev topHubDev = this.FindTopLevelMasterHub(out startList, out errString);

            if ((topHubDev != null) && (topHubDev.RefObject() is module_master_hub))
                {
                topHub = (module_master_hub)topHubDev.RefObject();
                }


            if (errString != "")
            {
                // Error finding topLevel Hub.
                return errString;
            }

            if (startList.Count > 0)
            {
                // Make sure modules are all synced correctly.
                for (int dum = 0; dum < startList.Count; dum++)
                {
                    // Every module must report Synced; a single unsynced module blocks the whole
                    // start.
                    if (!startList[dum].Synced)
                    {
                        return "Modules may not be synchronised correctly, please re-synchronise.";
                    }
                }

                if (mainFunctionForm != null && !mainFunctionForm.IsDisposed)
                {
                    mainFunctionForm.PrepareToRun();
                }


                // Calculate and set propagation delays
                double maxDelay = 0;
                int maxCableDelayChannels = 0;

                // Finds the largest propagation delay, in seconds, over all channels of modules
                // with cable compensation enabled.
                for (int dumCount = 0; dumCount < startList.Count; dumCount ++ )
                {
                    module_base mod = startList[dumCount];
                    if (mod.CableCompEnabled)
                    {
                        double [] delayArr = mod.GetPropagationDelays;
                        maxCableDelayChannels += delayArr.Length;
                        for (int dum = 0; dum < delayArr.Length; dum ++)
                        {
                            if (maxDelay < delayArr[dum])
                            {
                                maxDelay = delayArr[dum];
                            }
                        }
                    }
                }
                maxDelay += 1e-8;			// 10 ns to allow for average delays of arb functs taking place.


                // Set propagation delays
                for (int dumCount = 0; dumCount < startList.Count; dumCount++)
                {
                    // Each channel's compensation is its gap to the largest delay, so all outputs
                    // line up on the slowest channel plus 10 ns. For example, delays of 30 ns and
                    // 50 ns give a maximum of 60 ns and compensations of 30 ns and 10 ns. The
                    // first module that rejects its values ends the start with that error.
                    module_base mod = startList[dumCount];
                    if (mod.CableCompEnabled)
                    {
                        double[] delayArr = mod.GetPropagationDelays;

                        for (int dum = 0; dum < delayArr.Length; dum++)
                        {
                            delayArr[dum] = maxDelay - delayArr[dum];
                        }
                        double[] slaveDelays;
                        errString = mod.SetPropagationDelayComp(delayArr, out slaveDelays);
                        if (errString != "")
                        {
                            return "Error setting output delay compensations:- '" + errString + "'.";
                        }
                    }
                }



                // The trigger is counted in 10 ns ticks, so 200,000,000 ticks are 2 seconds, read
                // from the top hub's clock or else from the first listed module. A caller's
                // nanosecond time is divided by ten, so 5,000,000,000 ns becomes tick 500,000,000.
                if (absTimeTrigNs == 0)
                {
                    if (topHub != null)
                    {
                       absTimeTrigNs = topHub.GetCurrent10NsTick() + 200000000; // 2s;
                    }
                    else
                    {
                        absTimeTrigNs = startList[0].GetCurrent10NsTick() + 200000000; // 2s;
                    }
                }
                else
                {
                    absTimeTrigNs = absTimeTrigNs / 10;
                }


                // TickCount and the wall-clock time are captured once, so every module receives
                // the same reference along with the same trigger tick.
                int currentTickCount = System.Environment.TickCount;
                DateTime currentTickTime = DateTime.Now;

                for (int dumCount = 0; dumCount < startList.Count; dumCount ++)
                {
                    startList[dumCount].StartOn10NsTick(absTimeTrigNs, currentTickCount, currentTickTime);
                }


                // Marks the sync as starting and disables both buttons; UpdateSyncMenu on later
                // timer ticks re-enables them from the modules' states.
                TheCommonSettings.syncSettings.SetSyncStarting();
                this.SetSyncButtons(false, false);


            }
            else
            {

                return "No modules selected for Synchronous Start.";
            }

            return "";
        }


        /// <summary>
        /// Lists the sync-capable, sync-selected modules and walks each one's parent chain to the
        /// root. For a module under hub A, under hub B, under host H, foundDevice ends as B, the
        /// master hub nearest the root, and hostDevice ends as H. The first module's pair becomes
        /// the reference. A later module with a different pair ends the search with an error, and
        /// the reference device is returned.
        /// </summary>
        public FbUsbTree.IUsbDev FindTopLevelMasterHub(out List<module_base> startList, out string errStr)
        {
            startList = new List<module_base>();
            FbUsbTree.IUsbDev foundTopHub = null;
            FbUsbTree.IUsbDev foundHost = null;

            errStr = "";

            for (int dumCount = 0; dumCount < usbSelTreeView.FbUsbDevCount; dumCount++)
            {

                FbUsbTree.IUsbDev currDev = usbSelTreeView.FbUsbDev(dumCount);

                if ((currDev != null) && (currDev.RefObject() != null) && (currDev.RefObject() is module_base))
                {

                    module_base mod = (module_base)currDev.RefObject();

                    if (mod.SyncDelayCapable && mod.SyncSelected)
                    {
                        //  Find top level Master Hub.
                        FbUsbTree.IUsbDev dumDev;
                        dumDev = currDev.Parent();

                        FbUsbTree.IUsbDev foundDevice = null;
                        FbUsbTree.IUsbDev hostDevice = null;
                        while (dumDev != null)
                        {
                            if (dumDev.RefObject() is module_master_hub)
                            {
                                foundDevice = dumDev;
                            }

                            hostDevice = dumDev;
                            dumDev = dumDev.Parent();
                        }

                        if (foundTopHub == null)
                        {
                            foundTopHub = foundDevice;    // This must be the first found top level device.
                        }

                        if (foundHost == null)
                        {
                            foundHost = hostDevice;       // First host device.
                        }

                        if (foundTopHub != foundDevice)
                        {
                            errStr = "Selected units are attached to more than one top-level Master Hub.";
                            return foundTopHub;
                        }

                        if (foundHost != hostDevice)
                        {
                            errStr = "Selected units are attached to more than one USB Host Controller.";
                            return foundHost;
                        }

                        startList.Add(mod);
                    }
                }
            }

            // Returns the top-level master hub when one was found; otherwise it returns the shared
            // root device, or null when there is none.
            if (foundTopHub != null)
            {
                return foundTopHub;
            }

            return foundHost;
        }


        public void mainMenuControlSyncStop_Click(object sender, System.EventArgs e)
        {
            this.SyncStop();
        }

        /// <summary>
        /// Stop sync process, and set so can start again...
        /// </summary>
        public string SyncStop()
        {
            // Sends Stop to every sync-selected module, marks the sync as stopping and disables
            // both buttons until UpdateSyncMenu re-enables them on a later tick; it always returns
            // an empty string.
            CommonSettings TheCommonSettings = CommonSettings.Instance;

            for (int dumPos = usbSelTreeView.FbModuleCount, dumCount = 0; dumCount < dumPos; dumCount++)
            {

                module_base mod = usbSelTreeView.FbModule(dumCount);

                if ((mod != null) && (mod.SyncSelected))
                {
                    mod.Stop();
                }
            }


            TheCommonSettings.syncSettings.SetSyncStopping();
            this.SetSyncButtons(false, false);

            return "";

        }

        /// <summary>
        /// Gathers sync-capable modules whose tree node is sync-checked, recording for each the
        /// master hub nearest the root and the root device. Modules under hubs must share one
        /// top-level hub; without any hub they must share one root. The re-sync itself runs in the
        /// modal SyncForm.
        /// </summary>
        private void mainMenuControlSyncReSync_Click(object sender, System.EventArgs e)
        {
            // Get Sync connected modules.
            module_master_hub topHub = null;
            FbUsbTree.IUsbDev topHubDev = null;
            bool hasMultipleHubs1 = false;
            bool hasMultipleHubs2 = false;

            List<module_base> startList = new List<module_base>();
            for (int pos2 = 0; pos2 < this.usbSelTreeView.FbUsbDevCount; pos2++)
            {
                FbUsbTree.IUsbDev dumDev = usbSelTreeView.FbUsbDev(pos2);
                if ((dumDev.RefObject() != null) && (dumDev.RefObject() is module_base))
                {
                    module_base mod = (module_base)dumDev.RefObject();
                    if (mod.SyncDelayCapable && dumDev.SyncChecked())
                    {
                        FbUsbTree.IUsbDev currDev = dumDev.Parent();
                        FbUsbTree.IUsbDev currTopHubDev = dumDev.Parent();

                        module_master_hub currHub = null;


                        while (currDev != null)
                        {
                            if (currDev.RefObject() is module_master_hub)
                            {
                                currHub = (module_master_hub)currDev.RefObject();
                            }

                            currTopHubDev = currDev;
                            currDev = currDev.Parent();
                        }

                        if (topHub == null)
                        {
                            //first device.
                            topHub = currHub;
                        }

                        // Any module whose top hub differs from the first module's marks the
                        // selection as spanning several hubs.
                        if (currHub != topHub)
                        {
                            hasMultipleHubs1 = true;
                        }

                        if (topHubDev == null)
                        {
                            //first device.
                            topHubDev = currTopHubDev;
                        }

                        // Same test on the root device, used only when no master hub was found.
                        if (currTopHubDev != topHubDev)
                        {
                            hasMultipleHubs2 = true;
                        }

                        startList.Add(mod);
                    }
                }
            }

            if (startList.Count == 0)
            {
                MessageBox.Show("No Sync-capable devices selected for synchronisation.");
                return;
            }

            if (topHub != null)
            {
                if ((hasMultipleHubs1))
                {
                    // Multiple top-level hubbes.
                    MessageBox.Show("Selected units are attached to more than one top-level Master Hub.");
                    return;
                }
            }
            else
            {
                if (hasMultipleHubs2)
                {
                    // Multiple Hosts.
                    MessageBox.Show("Selected units are attached to more than one top-level Hub.");
                    return;
                }

                topHub = null;
            }

            // The sync buttons are disabled before the modal window opens; the timer's
            // UpdateSyncMenu later sets them again from the module states.
            this.SetSyncButtons(false, false);
            // One SyncForm is created on first use and reused by later re-syncs and by automatic
            // syncs of newly connected modules.
            if (syncWin == null)
            {
                syncWin = new SyncForm();
            }

            syncWin.Setup(topHub, startList, new MessageForm.MessageDelegate(AddMessage));
            syncWin.ShowDialog();

        }

        /// <summary>
        /// Syncs a device on connection, and returns whether the sync process succeeded.
        /// </summary>
        /// <param name="dumDev"></param>
        /// <returns></returns>
        private bool SyncUsbModule(FbUsbTree.IUsbDev dumDev)
        {
            // Synchronises a single newly connected module by itself. It returns false without
            // acting unless the device holds a sync-capable module. Otherwise it finds the master
            // hub nearest the root and runs SyncAuto in the shared SyncForm, shown non-modally and
            // hidden again afterwards.
            List<module_base> startList = new List<module_base>();
            
            if (dumDev.RefObject() == null)
            {
                return false;
            }

            if (!(dumDev.RefObject() is module_base))
            {
                return false;
            }


            module_base mod = (module_base)dumDev.RefObject();
            if (!mod.SyncDelayCapable)
            {
                return false;
            }

            FbUsbTree.IUsbDev currDev = dumDev.Parent();
            module_master_hub currHub = null;

            while (currDev != null)
            {
                // The last master hub met on the way up, the one nearest the root, is the one
                // used.
                if (currDev.RefObject() is module_master_hub)
                {
                    currHub = (module_master_hub)currDev.RefObject();
                }

                currDev = currDev.Parent();
            }

            startList.Add(mod);
            


            if (startList.Count == 0)
            {
                return false;
            }

            if (syncWin == null)
            {
                syncWin = new SyncForm();
            }

            syncWin.Setup(currHub, startList, new MessageForm.MessageDelegate(AddMessage));
            syncWin.Show();
            bool  retVal =  syncWin.SyncAuto();
            syncWin.Hide();
            // Repaints this window once the sync form has been hidden.
            this.Refresh();

            return retVal;
        }




        /// <summary>
        /// Send 'Start' to selected module.
        /// </summary>
        private void mainMenuControlModStart_Click(object sender, System.EventArgs e)
        {
            // Each of these four handlers sends one request to the module selected in the tree and
            // does nothing when the selection is not a module; the Control menu's Popup handler
            // has already disabled requests the module reports as impossible.
            FbUsbTree.IUsbDev sel = usbSelTreeView.SelectedDevice;
            if ((sel != null)  && (sel.RefObject() is module_base))
            {
                ((module_base)sel.RefObject()).RequestAction(sender, module_base.ExternalActions.actStart );
            }

        }

        private void mainMenuControlModStop_Click(object sender, System.EventArgs e)
        {
            FbUsbTree.IUsbDev sel = usbSelTreeView.SelectedDevice;
            if ((sel != null)  && (sel.RefObject() is module_base))
            {
                ((module_base)sel.RefObject()).RequestAction(sender, module_base.ExternalActions.actStop);
            }

        }
        private void mainMenuControlModReset_Click(object sender, System.EventArgs e)
        {
            FbUsbTree.IUsbDev sel = usbSelTreeView.SelectedDevice;
            if ((sel != null) && (sel.RefObject() is module_base))
            {
                ((module_base)sel.RefObject()).RequestAction(sender, module_base.ExternalActions.actReset);
            }
        }


        private void mainMenuControlModTest_Click(object sender, System.EventArgs e)
        {
            FbUsbTree.IUsbDev sel = usbSelTreeView.SelectedDevice;
            if ((sel != null) && (sel.RefObject() is module_base))
            {
                ((module_base)sel.RefObject()).RequestAction(sender, module_base.ExternalActions.actTest);
            }

        }

      


        #region Tools functions

        private void mainMenuToolsFileConvert_Click(object sender, System.EventArgs e)
        {
            // Places the converter just below the toolbar at the mouse's horizontal position,
            // converting the toolbar's bottom edge to screen coordinates.
            convertForm.Left = Control.MousePosition.X;
            Point currPoint = new Point (0, toolBar.Top + toolBar.Height);
            convertForm.Top = toolBar.PointToScreen(currPoint).Y;
            convertForm.ShowDialog();
        }

        /// <summary>
        /// Writes a diagnostics XML file holding the application name and version, the COM server
        /// executable and its version, and versions of the driver files listed in settings. It also
        /// holds the connected modules by index and serial, every message in the message window,
        /// and the WMI hardware export.
        /// </summary>
        private void mainMenuToolsDiagLog_Click(object sender, System.EventArgs e)
        {
            CommonSettings TheCommonSettings = CommonSettings.Instance;

            SaveFileDialog saveLogDialog = new SaveFileDialog();
            saveLogDialog.InitialDirectory = TheCommonSettings.DataDir;
            saveLogDialog.CheckFileExists = false;
            saveLogDialog.CheckPathExists = true;
            saveLogDialog.FileName = TheCommonSettings.DiagnosticsLogFile;

            if (saveLogDialog.ShowDialog() == DialogResult.OK )
            {
                Cursor.Current = Cursors.WaitCursor;
                // create xml document
                XmlDocument xdoc = new XmlDocument();
                // create the instruction tag
                XmlProcessingInstruction pit = xdoc.CreateProcessingInstruction("xml", "version='1.0'");
                xdoc.AppendChild(pit);				// add to xml document
                XmlComment cmt = xdoc.CreateComment("Ixtabex Diagnostics Log");
                xdoc.AppendChild(cmt);
                XmlElement mainNode = xdoc.CreateElement("Application");
                xdoc.AppendChild(mainNode);

                XmlElement node1 = (XmlElement)mainNode.AppendChild(xdoc.CreateElement("Name"));
                node1.InnerText = Application.ProductName;

                node1 = (XmlElement)mainNode.AppendChild(xdoc.CreateElement("Version"));
                node1.InnerText = Application.ProductVersion;


                // The server's executable path is the default value of its LocalServer32 key under
                // CLSID. On Mono comType is null and the Server element is left out.
                Type comType = GetTypeFromProgID (TheCommonSettings.ComServerProgID, "localhost", false);
                
                if (comType != null)
                {
                    Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("CLSID\\{" + comType.GUID.ToString() + "}\\LocalServer32", false);
                    string regFile = (string)regKey.GetValue("");
                    if (regFile != "")
                    {
                        if (System.IO.File.Exists(regFile))
                        {
                            System.Diagnostics.FileVersionInfo info = System.Diagnostics.FileVersionInfo.GetVersionInfo(regFile);

                            XmlElement node2 = (XmlElement)mainNode.AppendChild(xdoc.CreateElement("Server"));
                            node1 = (XmlElement)node2.AppendChild(xdoc.CreateElement("Name"));
                            node1.InnerText = System.IO.Path.GetFileName(regFile);

                            node1 = (XmlElement)node2.AppendChild(xdoc.CreateElement("Version"));
                            node1.InnerText = info.FileVersion;

                        }
                    }
                }


                node1 = (XmlElement)mainNode.AppendChild(xdoc.CreateElement("Drivers"));
                for (int pos = 0; pos < TheCommonSettings.driverFiles.Length; pos ++)
                {
                    // Driver files are looked up in the drivers folder under the system directory;
                    // missing ones are skipped and get no entry.
                    string file = System.Environment.SystemDirectory  +  "\\drivers\\" + TheCommonSettings.driverFiles[pos];

                    if (System.IO.File.Exists(file))
                    {
                        System.Diagnostics.FileVersionInfo info = System.Diagnostics.FileVersionInfo.GetVersionInfo(file);


                        file = System.IO.Path.GetFileName (file);
                        string version = info.FileVersion;

                        XmlElement node2 = (XmlElement)node1.AppendChild(xdoc.CreateElement("Driver"));
                        node2.SetAttribute("Name", file);
                        XmlElement node3 = (XmlElement)node2.AppendChild(xdoc.CreateElement("Name"));
                        node3.InnerText = file;
                        node3 = (XmlElement)node2.AppendChild(xdoc.CreateElement("Version"));
                        node3.InnerText = version;

                    }
                }



                node1 = (XmlElement)mainNode.AppendChild(xdoc.CreateElement("Modules"));
                for (int count = this.usbSelTreeView.FbModuleCount, pos = 0; pos < count; pos++)
                {
                    module_base mod = usbSelTreeView.FbModule(pos);
                    if (mod != null)
                    {
                        XmlElement node2 = (XmlElement)node1.AppendChild(xdoc.CreateElement("Module"));
                        node2.SetAttribute("Name", mod.SerialString);

                        XmlElement node3 = (XmlElement)node2.AppendChild(xdoc.CreateElement("Index"));
                        node3.InnerText = pos.ToString();

                        node3 = (XmlElement)node2.AppendChild(xdoc.CreateElement("SerialNumber"));
                        node3.InnerText = mod.SerialString;

                    }
                }

                node1 = (XmlElement)mainNode.AppendChild(xdoc.CreateElement("Errors"));
                for (int pos = 0; pos < messagesForm.ListMessages.Items.Count; pos++)
                {
                    XmlElement node2 = (XmlElement)node1.AppendChild(xdoc.CreateElement("Error"));
                    node2.SetAttribute("Index", pos.ToString());

                    XmlElement node3 = (XmlElement)node2.AppendChild(xdoc.CreateElement("ErrorNum"));
                    node3.InnerText = pos.ToString();

                    node3 = (XmlElement)node2.AppendChild(xdoc.CreateElement("ErrorText"));
                    node3.InnerText = messagesForm.ListMessages.Items[pos].ToString ();
                }


                // WMI data is rebuilt before export; a rebuild error is shown, but the export and
                // save still go ahead.
                WMI_Library.formWMI axxx = new WMI_Library.formWMI();
                string theErr = axxx.RebuildAll();
                if (theErr != "")
                {
                    MessageBox.Show(theErr);
                }

                axxx.ExportToXML(xdoc, mainNode);

                xdoc.Save(saveLogDialog.FileName);
                Cursor.Current = Cursors.Default;


                MessageBox.Show("Created file :- " + saveLogDialog.FileName, "Log File", MessageBoxButtons.OK, MessageBoxIcon.Information);

            }
        }

        /// <summary>
        /// Compares the host controllers named in the config file with those WMI reports as
        /// present. A null sender, as from MainForm_Load, suppresses the WMI error boxes and the
        /// all-clear box. Config errors and the incompatibility warning are still shown.
        /// </summary>
        private void mainMenuToolsHardCompat_Click(object sender, System.EventArgs e)
        {
            CommonSettings TheCommonSettings = CommonSettings.Instance;
            string cfgFile = TheCommonSettings.ConfigFileName();

            if (cfgFile == "")
            {
                MessageBox.Show("Could not find settings file.");
                return;
            }

            Cursor.Current = Cursors.WaitCursor;


            string errCheck = "";
            WMI_Library.formWMI wmiForm = null;
            try
            {
                wmiForm = new WMI_Library.formWMI();
                errCheck = wmiForm.RebuildAll();

            }
            catch
            {
                Cursor.Current = Cursors.Default;
                if (sender != null)
                {
                    MessageBox.Show("Error reading WMI information"); 
                }

                return;
            }
            if ((errCheck != "") && (sender != null))
            {
                MessageBox.Show(errCheck);
            }


            XmlDocument localConfig;

            try
            {
                localConfig = new XmlDocument();
                localConfig.Load(cfgFile);
            }
            catch
            {
                Cursor.Current = Cursors.Default;
                MessageBox.Show("Error loading config file");
                return;
            }


            bool badLoad = false;
            string badString = "";

            // An XPath that starts with // searches the whole document, so the Controllers and
            // Message lookups below are not limited to the HostControllers node.
            XmlNode hardMessages = localConfig.SelectSingleNode("//Hardware//HostControllers");
            badLoad = (hardMessages == null);
            if (!badLoad)
            {
                XmlNode controllerMessages = hardMessages.SelectSingleNode("//Controllers");
                badLoad = (controllerMessages == null);
                if (!badLoad)
                {
                    // Each child of Controllers whose text WMI reports as present is added to the
                    // warning list, one per line.
                    for (int pos = 0; pos < controllerMessages.ChildNodes.Count; pos++)
                    {
                        if (wmiForm.HasHostController(controllerMessages.ChildNodes[pos].InnerText))
                        {
                            badString = badString + controllerMessages.ChildNodes[pos].InnerText + "\n\r";
                        }
                    }
                }
            }
            Cursor.Current = Cursors.Default;

            if (badLoad)
            {
                MessageBox.Show("Error reading config file");
                return;
            }


            if (badString != "")
            {
                MessageBox.Show(hardMessages.SelectSingleNode("//Message").InnerText +"\n\r" + badString,
                    "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                if (sender != null)
                {
                    MessageBox.Show("No known hardware incompatibilities found");
                }
            }
        }


        #endregion

        #region Window Functions

        private void mainMenuFileExit_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void mainMenuWindowMainGraph_Click(object sender, System.EventArgs e)
        {

            // A non-modal window that has been closed is disposed, so a new one is created here.
            // The loaded project's graph section is reapplied every time the window is shown.
            if ((mainGraphForm == null) || (mainGraphForm.IsDisposed))
            {	
                mainGraphForm = new MainGraphForm(new MessageForm.MessageDelegate(AddMessage));
                mainGraphForm.Owner = this;
            }

            this.LoadXMLGraph();


            mainGraphForm.Show();
        }
  
  
        private void mainMenuWindowMainFunction_Click(object sender, System.EventArgs e)
        {

            // Same pattern as the graph window; in addition, the function window's tree is rebuilt
            // from the current devices.
            if ((mainFunctionForm == null) || (mainFunctionForm.IsDisposed))
            {	
                mainFunctionForm = new MainFunctionForm(new MessageForm.MessageDelegate(AddMessage));
                mainFunctionForm.Owner = this;
            }



            this.LoadXMLFunction();

            mainFunctionForm.UpdateTree (usbSelTreeView);

            mainFunctionForm.Show();
        }




        private void mainMenuWindowMessages_Click(object sender, System.EventArgs e)
        {
            // Opens the message window at the mouse position, pulled left if it would pass the
            // right edge of the primary screen.
            this.messagesForm.Top = Control.MousePosition.Y;
            this.messagesForm.Left =  Control.MousePosition.X;
            if (messagesForm.Right > Screen.PrimaryScreen.Bounds.Width)
            {
                this.messagesForm.Left = Screen.PrimaryScreen.Bounds.Width - this.messagesForm.Width;
            }
            this.messagesForm.Show();
        }

        #endregion


        #region Help Functions


        private void mainMenuHelpAbout_Click(object sender, System.EventArgs e)
        {
            // A new About window is created for each use and shown modally.
            AboutForm about = new AboutForm(new MessageForm.MessageDelegate(AddMessage));


            about.ShowDialog();
        }

        /// <summary>
        /// Opens M/SWord manual, if one exists.
        /// </summary>
        private void mainMenuHelpManual_Click(object sender, System.EventArgs e)
        {
            string fileName = "";

            // One handler serves the four manual items. The sender picks the file name, which is
            // mapped into the documentation folder and opened in its viewer. Any other sender
            // returns without action.
            if (sender == this.mainMenuHelpGettingStarted)
            {
                fileName = CommonSettings.GettingStartedManualFileName;
            }
            else if (sender == this.mainMenuHelpDaqManual)
            {
                fileName = module_daq2500xGII.UserManualFileName;
            }
            else if (sender == this.mainMenuHelpMasterHubManual)
            {
                fileName = module_master_hub.UserManualFileName;
            }
            else if (sender == this.mainMenuHelpLegatoManual)
            {
                fileName = module_legato.UserManualFileName;
            }
            else
            {
                return;
            }

            CommonSettings TheCommonSettings = CommonSettings.Instance;
            fileName = TheCommonSettings.MapDocDir(fileName);

            if (!System.IO.File.Exists(fileName))
            {
                MessageBox.Show("Could not find manual\n'" + fileName + "'", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }


            try
            {

                OpenDocument(fileName);

            }
            catch (Exception fileE)
            {
                AddMessage(this, "Manual:- " + fileE.Message);
            }
        }

        private void mainMenuHelpFeedBack_Click(object sender, System.EventArgs e)
        {
            // Fixed document name mapped into the documentation folder, then checked and opened
            // the same way as the manuals.
            string fileName = "Beta customer feedback.doc";
         
            CommonSettings TheCommonSettings = CommonSettings.Instance;
            fileName = TheCommonSettings.MapDocDir(fileName);

            if (!System.IO.File.Exists(fileName))
            {
                MessageBox.Show("Could not find document\n'" + fileName + "'", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }


            try
            {
                OpenDocument(fileName);

            }
            catch (Exception fileE)
            {
                AddMessage(this, "Feedback:- " + fileE.Message);
            }
        }



        #endregion

        #region 'Diagnostic' Menu order

        private void mainMenuSetupDemo_Click(object sender, System.EventArgs e)
        {
            // Nothing for the moment
        }



        private void mainMenuSetupSyncSetup_Click(object sender, EventArgs e)
        {

            // Created once and reused while open. Setup runs on every show so the window reflects
            // the current device tree.
            if ((syncSetupForm == null) || (syncSetupForm.IsDisposed))
            {
                syncSetupForm = new SyncGroupSetupForm();
                syncSetupForm.Owner = this;
            }

            syncSetupForm.Left = MousePosition.X;
            syncSetupForm.Top = MousePosition.Y;
            syncSetupForm.Setup(usbSelTreeView);
            syncSetupForm.Show();
        }



        #endregion



        #endregion

        private void mainMenuFileSaveProj_Click(object sender, System.EventArgs e)
        {
            // The dialog starts at the most recent project, or at the default when there is none.
            // The current project document is passed so that sections of windows never opened
            // survive the save.
            CommonSettings TheCommonSettings = CommonSettings.Instance;
            SaveFileDialog saveFileDialog = new SaveFileDialog();

            string projLocation = TheCommonSettings.LastProj(0);
            if (projLocation == "")
            {
                projLocation = TheCommonSettings.DefaultProj();
            }

            saveFileDialog.Filter = TheCommonSettings.ProjFilter;
            saveFileDialog.InitialDirectory = Path.GetDirectoryName(projLocation);
            saveFileDialog.FileName = Path.GetFileName(projLocation);

            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                // Only a successful save records the file with SetLastProj and refreshes the
                // recent-project menu.
                if (SaveXmlProject(saveFileDialog.FileName, xLoadedProj))
                {
                    TheCommonSettings.SetLastProj(saveFileDialog.FileName);
                    this.ReDoLastProjSettings(TheCommonSettings);
                }
                else
                {
                    MessageBox.Show ("Error saving project", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void mainMenuFileLoadSet_Click(object sender, System.EventArgs e)
        {
            // Starts at the same location as Save; only a successful load records the file with
            // SetLastProj.
            CommonSettings TheCommonSettings = CommonSettings.Instance;

            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = TheCommonSettings.ProjFilter;
            
            string projLocation = TheCommonSettings.LastProj(0);
            if (projLocation == "")
            {
                projLocation = TheCommonSettings.DefaultProj();
            }
            openFileDialog.InitialDirectory = Path.GetDirectoryName(projLocation);
            openFileDialog.FileName = Path.GetFileName(projLocation);


            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                if (LoadXmlProject(openFileDialog.FileName))
                {
                    TheCommonSettings.SetLastProj(openFileDialog.FileName);
                    this.ReDoLastProjSettings(TheCommonSettings);
                }
                else
                {
                    MessageBox.Show ("Error loading project", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
         
            }
        }

        private void mainMenuFileLastProj0_Click(object sender, System.EventArgs e)
        {
            // Shared by the four recent-project items; each item's text is the full path, which is
            // loaded and then recorded with SetLastProj.
            if ((sender is MenuItem) && (LoadXmlProject(((MenuItem)sender).Text )))
            {
                CommonSettings TheCommonSettings = CommonSettings.Instance;

                TheCommonSettings.SetLastProj(((MenuItem)sender).Text);
                this.ReDoLastProjSettings(TheCommonSettings);
            }
        }

        private void ReDoLastProjSettings(CommonSettings theSettings)
        {
            // Shows the four recent-project slots, hiding empty ones, and hides the separator when
            // all four are hidden.
            if (theSettings == null)
            {
                theSettings = CommonSettings.Instance;
            }

            // Fill last Projects
            this.mainMenuFileLastProj0.Text = theSettings.LastProj(0);
            this.mainMenuFileLastProj1.Text = theSettings.LastProj(1);
            this.mainMenuFileLastProj2.Text = theSettings.LastProj(2);
            this.mainMenuFileLastProj3.Text = theSettings.LastProj(3);
            this.mainMenuFileLastProj0.Visible = (this.mainMenuFileLastProj0.Text != "");
            this.mainMenuFileLastProj1.Visible = (this.mainMenuFileLastProj1.Text != "");
            this.mainMenuFileLastProj2.Visible = (this.mainMenuFileLastProj2.Text != "");
            this.mainMenuFileLastProj3.Visible = (this.mainMenuFileLastProj3.Text != "");


            this.mainMenuFileLastProjSep.Visible = this.mainMenuFileLastProj0.Visible || this.mainMenuFileLastProj1.Visible
                || this.mainMenuFileLastProj2.Visible|| this.mainMenuFileLastProj3.Visible;
        }

        private void mainMenuDiagnosticsForm_Click(object sender, System.EventArgs e)
        {
            // Created once and reused while open; it opens at the mouse position.
            if ((diagForm == null) || (diagForm.IsDisposed))
            {
                diagForm = new DiagnosticsForm();
                diagForm.Owner = this;
            }

            diagForm.Left = MousePosition.X;
            diagForm.Top = MousePosition.Y;
            diagForm.Show();
        }

        private void mainMenuDiagnosticsWmi_Click(object sender, System.EventArgs e)
        {
            // Rebuilds the WMI hardware view under a wait cursor, reports any rebuild error and
            // then shows the view.
            Cursor.Current = Cursors.WaitCursor;
            WMI_Library.formWMI axxx = new WMI_Library.formWMI();
            string theErr = axxx.RebuildAll();
            Cursor.Current = Cursors.Default;
            if (theErr != "")
            {
                MessageBox.Show(theErr);
            }


            axxx.Show();
        }

        private void menuItem7_Click(object sender, System.EventArgs e)
        {
            // pos runs -1, 0, 1. At 0 the integer division 1 / pos throws DivideByZeroException,
            // which this handler does not catch.
            for (int pos = -1; pos < 2; pos ++)
            {
                int junk = 1 / pos;
            }
        }

        private bool SaveXmlProject(string theProjName, XmlDocument oldProj)
        {
            // Builds a new document with a MainSettings root holding Modules, then MainGraphs and
            // MainFunctions. Each section comes from its window when the window's field is set,
            // otherwise it is copied from oldProj. On success the new document replaces
            // xLoadedProj; any failure is reported and returns false.
            try
            {

                // create xml document
                XmlDocument xdoc = new XmlDocument();

                // create the instruction tag
                XmlProcessingInstruction pit = xdoc.CreateProcessingInstruction("xml", "version='1.0'");

                // add to xml document
                xdoc.AppendChild(pit);
                XmlComment cmt = xdoc.CreateComment("Ixtabex DAQ project");
                xdoc.AppendChild(cmt);

                XmlElement mainNode = xdoc.CreateElement("MainSettings");
                xdoc.AppendChild(mainNode);

                XmlElement modNode = xdoc.CreateElement("Modules");
                mainNode.AppendChild(modNode);

                for (int pos = 0; pos < this.usbSelTreeView.FbModuleCount; pos++)
                {
                    // Every connected module writes its own element into Modules.
                    usbSelTreeView.FbModule(pos).SaveToXML(xdoc, modNode);
                }
        

                if (mainGraphForm != null)
                {
                    XmlElement graphNode = xdoc.CreateElement("MainGraphs");
                    mainNode.AppendChild(graphNode);
                    mainGraphForm.SaveToXML(xdoc, graphNode);
                }
                else if (oldProj != null)
                {
                    XmlNode graphs = oldProj.SelectSingleNode("//MainSettings//MainGraphs");
                    if ((oldProj != null) && (graphs != null)
                        && (graphs.GetType() == typeof(XmlElement)))
                    {
                        // ImportNode with deep set to true copies the old section into this
                        // document, since a node from another document cannot be appended
                        // directly.
                        mainNode.AppendChild(xdoc.ImportNode(graphs, true));
                    }
                }

                if (mainFunctionForm != null)
                {
                    XmlElement functionNode = xdoc.CreateElement("MainFunctions");
                    mainNode.AppendChild(functionNode);
                    mainFunctionForm.SaveToXML(xdoc, functionNode);
                }
                else if (oldProj != null)
                {
                    XmlNode functions = oldProj.SelectSingleNode("//MainSettings//MainFunctions");
                    if ((oldProj != null) && (functions != null)
                        && (functions.GetType() == typeof(XmlElement)))
                    {
                        mainNode.AppendChild(xdoc.ImportNode(functions, true));
                    }
                }

                

                xdoc.Save (theProjName);
                this.xLoadedProj = xdoc;
                this.statusBarLoadedProj.Text = theProjName;
                return true;

            }
            catch (Exception exSaveProj)
            {
                AddMessage(this, "SaveProj:-" + exSaveProj.ToString());
                return false;
            }

        }

        /// <summary>
        /// Returns false for a missing file, or for any load error after reporting it. Settings are
        /// applied to the modules connected now and to graph and function windows that exist. The
        /// whole document is kept in xLoadedProj, so windows opened later and modules that connect
        /// later receive their sections then.
        /// </summary>
        private bool LoadXmlProject(string theProjName)
        {
            if (!File.Exists(theProjName))
            {
                return false;
            }

            try
            {
                XmlDocument xdoc = new XmlDocument();
                xdoc.Load (theProjName);

                if (xdoc == null)
                {
                    return false;
                }

                XmlNode modules = xdoc.SelectSingleNode("//MainSettings//Modules");

                // The section must be an element; every connected module is handed the whole
                // Modules element.
                if ((modules != null) && (modules.GetType() == typeof(XmlElement)))
                {
                    for (int pos = 0; pos < this.usbSelTreeView.FbModuleCount; pos++)
                    {
                        usbSelTreeView.FbModule(pos).LoadFromXML(xdoc, (XmlElement)modules);
                    }
                
                }

                XmlNode graphs = xdoc.SelectSingleNode("//MainSettings//MainGraphs");

                if ((graphs != null) && (graphs.GetType() == typeof(XmlElement)) && (mainGraphForm != null))
                {
                    mainGraphForm.LoadFromXML(xdoc, (XmlElement)graphs);
                }


                XmlNode functions = xdoc.SelectSingleNode("//MainSettings//MainFunctions");

                if ((functions != null) && (functions.GetType() == typeof(XmlElement)) && (mainFunctionForm != null))
                {
                    mainFunctionForm.LoadFromXML(xdoc, (XmlElement)functions);
                }

                this.xLoadedProj = xdoc;
                this.statusBarLoadedProj.Text = theProjName;
                return true;

            }
            catch (Exception exLoadProj)
            {
                AddMessage(this, "LoadProj:-" + exLoadProj.ToString());
                return false;
            }
        }

        /// <summary>
        /// Applies the Modules section of theProj to one module. It returns false only when there
        /// is no project, and true even when the section is absent.
        /// </summary>
        private bool LoadXmlModule(module_base theModule, XmlDocument theProj)
        {
            if (theProj == null)
            {
                return false;
            }

            XmlNode modules = theProj.SelectSingleNode("//MainSettings//Modules");

            if ((modules != null) && (modules.GetType() == typeof(XmlElement)))
            {
                theModule.LoadFromXML(theProj, (XmlElement)modules);
            }


            return true;
        }

        /// <summary>
        /// Needs mainGraphForm to exist; the Window menu calls it just after creating that window.
        /// </summary>
        private void LoadXMLGraph()
        {
            if (xLoadedProj != null)
            {
                XmlNode graphs = xLoadedProj.SelectSingleNode("//MainSettings//MainGraphs");
                if ((graphs != null) && (graphs.GetType() == typeof(XmlElement)))
                {
                    mainGraphForm.LoadFromXML(xLoadedProj, (XmlElement)graphs);
                }
            }
        }

        /// <summary>
        /// Needs mainFunctionForm to exist; the Window menu calls it just after creating that
        /// window.
        /// </summary>
        private void LoadXMLFunction()
        {
            if (xLoadedProj != null)
            {
                XmlNode functions = xLoadedProj.SelectSingleNode("//MainSettings//MainFunctions");
                if ((functions != null) && (functions.GetType() == typeof(XmlElement)))
                {
                    this.mainFunctionForm.LoadFromXML(xLoadedProj, (XmlElement)functions);
                }
            }
        }

        /// <summary>
        /// Switches to the two-module view by adding a splitter and a second panel, both docked at
        /// the bottom, and then reruns selection so the new slot is filled. It does nothing when
        /// the second panel already exists.
        /// </summary>
        private void mainMenuWindow2Module_Click(object sender, EventArgs e)
        {
            if (modPanel_1 != null)
            {
                return;
            }

            modSplitter1 = new Splitter();
            modSplitter1.Parent = modPanel;
            modSplitter1.Dock = DockStyle.Bottom;

            modPanel_1 = new Panel();
            modPanel_1.Dock = DockStyle.Bottom;
            // The panel takes half the height left after the splitter: with a 400-pixel area and a
            // 3-pixel splitter it starts at 198 pixels.
            modPanel_1.Height = (modPanel.Height - modSplitter1.Height) / 2;
            modPanel_1.Parent = modPanel;

            mainMenuWindow1Module.Checked = false;
            mainMenuWindow2Module.Checked = true;

            this.usbSelTreeView_IxtabexNodeSelected(null, usbSelTreeView.SelectedDevice);
        }

        /// <summary>
        /// Returns to single-module view by removing the splitter and second panel and nulling
        /// their fields, which is how the other handlers tell the views apart; selection is rerun
        /// to refill the first slot.
        /// </summary>
        private void mainMenuWindow1Module_Click(object sender, EventArgs e)
        {
            this.modPanel.Controls.Remove(this.modSplitter1);
            this.modSplitter1 = null;
            this.modPanel.Controls.Remove(this.modPanel_1);
            this.modPanel_1 = null;



            mainMenuWindow1Module.Checked = true;
            mainMenuWindow2Module.Checked = false;

            this.usbSelTreeView_IxtabexNodeSelected(null, usbSelTreeView.SelectedDevice);
        }

        private void modPanel_Resize(object sender, EventArgs e)
        {
            if (busyInitialising)
            {
                return;
            }

                // Centres the no-device label horizontally and places it one third of the way down
                // the module area.
                labelUsbBackground.Left = (modPanel.Width - labelUsbBackground.Width) / 2;
            labelUsbBackground.Top = (modPanel.Height - labelUsbBackground.Height) / 3;
        }

        #region FbUsbTree Events

        private void usbSelTreeView_IxtabexNodeAdded(object sender, FbUsbTree.IUsbDev theUsbDevice)
        {
            // Creates the module control that matches the device's USB product id and hands it the
            // COM server and callbacks. On success it stores the control in the device's
            // RefObject, which is how every other method finds the module. Function-window updates
            // are suppressed while this runs.
            try
            {
                module_base retNewMod =  null;

                if ((mainFunctionForm != null) && (!mainFunctionForm.IsDisposed))
                {
                    mainFunctionForm.SetIgnoreUpdates (true);
                }

                switch (theUsbDevice.Pid())
                {
                    case 0xFB13:
                    {
                        // Product ids FB13, FB11 and FB12 are rejected unless the device reports
                        // connection speed 2, which the error text calls USB 2; the exception
                        // reaches the catch below as a creation error.
                        if (theUsbDevice.ConnSpeed() != 2)
                        {
                            throw new Exception("Device '" + theUsbDevice.SerialNum() + "' did not connect as a USB 2 device");
                        }

                        module_daq2500xGII newMod = new module_daq2500xGII();
                        newMod.Dock = DockStyle.Fill;
                        theUsbDevice.SetText(theUsbDevice.SerialNum());
                        newMod.Text = theUsbDevice.SerialNum();

                        if (newMod.SetUp(syncSystem, theUsbDevice,
                            new MessageForm.MessageDelegate(AddMessage),
                            new module_base.ModChangedDelegate(ModConfigChanged)))
                        {
                            // Once SetUp succeeds, the module is registered, given its saved
                            // settings from the loaded project, and synchronised by itself.
                            theUsbDevice.SetRefObject(newMod);
                            this.LoadXmlModule(newMod, xLoadedProj);
                            this.SyncUsbModule(theUsbDevice);


                            retNewMod = newMod;
                        }

                        break;
                    }
                        
                    case 0xF201:
                    {
                        // This type is registered without a speed check, without project settings
                        // and without an automatic sync.
                        module_daq2500x_obsolete newMod = new module_daq2500x_obsolete();
                        newMod.Dock = DockStyle.Fill;
                        theUsbDevice.SetText(theUsbDevice.SerialNum());
                        newMod.Text = theUsbDevice.SerialNum();
                            

                        if (newMod.SetUp(syncSystem, theUsbDevice,
                            new MessageForm.MessageDelegate(AddMessage),
                            new module_base.ModChangedDelegate(ModConfigChanged)))
                        {
                            theUsbDevice.SetRefObject(newMod);
                            retNewMod = newMod;
                        }

                        break;
                    }

                    case 0xFB11:
                    {
                            if (theUsbDevice.ConnSpeed() != 2)
                            {
                                throw new Exception("Device '" + theUsbDevice.SerialNum() + "' did not connect as a USB 2 device");
                            }

                            // Master hubs receive project settings but no automatic sync.
                            module_master_hub newMod = new module_master_hub();
                            newMod.Dock = DockStyle.Fill;
                            theUsbDevice.SetText(theUsbDevice.SerialNum());
                            newMod.Text = theUsbDevice.SerialNum();
                
                            if (newMod.SetUp(syncSystem, theUsbDevice,
                                new MessageForm.MessageDelegate(AddMessage),
                                new module_base.ModChangedDelegate(ModConfigChanged)))
                            {
                                theUsbDevice.SetRefObject(newMod);
                                this.LoadXmlModule(newMod, xLoadedProj);
                                retNewMod = newMod;
                            }

                            break;
                    }

                    case 0xFB12:
                    {
                        if (theUsbDevice.ConnSpeed() != 2)
                        {
                            throw new Exception("Device '" + theUsbDevice.SerialNum() + "' did not connect as a USB 2 device");
                        }

                        module_legato newMod = new module_legato();
                        newMod.Dock = DockStyle.Fill;
                        theUsbDevice.SetText(theUsbDevice.SerialNum());
                        newMod.Text = theUsbDevice.SerialNum();

                        if (newMod.SetUp(syncSystem, theUsbDevice,
                            new MessageForm.MessageDelegate(AddMessage),
                            new module_base.ModChangedDelegate(ModConfigChanged)))
                        {
                            theUsbDevice.SetRefObject(newMod);
                            this.LoadXmlModule(newMod, xLoadedProj);
                            this.SyncUsbModule(theUsbDevice);
                            retNewMod = newMod;

                        }

                        break;
                    }
 
                    case 0xDB10:
                        {
                            module_board36 newMod = new module_board36();
                            newMod.Dock = DockStyle.Fill;
                            theUsbDevice.SetText(theUsbDevice.SerialNum());
                            newMod.Text = theUsbDevice.SerialNum();

                            if (newMod.SetUp(syncSystem, theUsbDevice, new MessageForm.MessageDelegate(AddMessage),
                                new module_base.ModChangedDelegate(ModConfigChanged)))
                            {
                                theUsbDevice.SetRefObject(newMod);
                                this.LoadXmlModule(newMod, xLoadedProj);
                                this.SyncUsbModule(theUsbDevice);
                                retNewMod = newMod;

                            }

                            break;
                        }                    
                        
                    // Any other product id gets no module and only triggers the tree refresh
                    // below.
                    default:
                    {

                        break;
                    }
                }


                #region New Device Stuff
                

                if ((mainFunctionForm != null) && (!mainFunctionForm.IsDisposed))
                {
                    mainFunctionForm.SetIgnoreUpdates(false);
                }


                // When the first display slot is empty, the new module is selected in the tree so
                // it can be shown.
                if ((retNewMod != null)  && (this.modPanel_0.Controls.Count == 0))
                {
                    retNewMod.UsbDev.SetSelected();
                }

                // Refreshes the function window's tree even when no module was created.
                ModConfigChanged(retNewMod);
                #endregion



            }
            catch (Exception exNewMod)
            {
                AddMessage(this, "Error creating module:-" + exNewMod.ToString());
            }

        }

        /// <summary>
        /// Closes the departing module's USB connection, removes its control from the display slots
        /// and refreshes the function window's tree.
        /// </summary>
        private void usbSelTreeView_IxtabexNodeDeleted(object sender, FbUsbTree.IUsbDev theUsbDevice)
        {
            if (theUsbDevice.RefObject() is module_base)
            {
                // Remove component from panel holders.
                module_base dmodDeleted = (module_base)theUsbDevice.RefObject();
                dmodDeleted.Close();

                // Take out of panels
                if (modPanel_0 != null)
                {
                    this.modPanel_0.Controls.Remove(dmodDeleted);
                }

                if (modPanel_1 != null)
                {
                    this.modPanel_1.Controls.Remove(dmodDeleted);
                }


                this.ModConfigChanged(dmodDeleted);

            }
        }

        /// <summary>
        /// Fills the display slots for the selected device. A module already on show only leads to
        /// filling an empty second slot with its next neighbour, or else its previous one. In
        /// single view the selection takes slot 0. In two-module view the module whose
        /// SelectedMod() is true stays, the selection replaces the other one, and the lower Index
        /// goes to slot 0. For example, with active Index 2, selecting 1 gives slots 1 and 2, and
        /// selecting 5 gives 2 and 5.
        /// </summary>
        private void usbSelTreeView_IxtabexNodeSelected(object sender, FbUsbTree.IUsbDev theUsbDevice)
        {
            if (theUsbDevice == null)
            {
                return;
            }

            if (theUsbDevice.RefObject() is module_base)
            {
                module_base selMod = (module_base)theUsbDevice.RefObject();

                if (
                    ((modPanel_0 != null) && (modPanel_0.Controls.Count > 0) && selMod.Equals(modPanel_0.Controls[0]))
                    || ((modPanel_1 != null) && (modPanel_1.Controls.Count > 0) && selMod.Equals(modPanel_1.Controls[0]))
                )
                {
                    // Already displayed, only fill an empty second slot.
                    if ((modPanel_1 != null) && (modPanel_1.Controls.Count <= 0))
                    {
                        FbUsbTree.IUsbDev goodDev = this.usbSelTreeView.NextFiberByteDevice(theUsbDevice);

                        if (goodDev == null)
                        {
                            goodDev = this.usbSelTreeView.PrevFiberByteDevice(theUsbDevice);
                        }

                        if (goodDev != null)
                        {
                            module_base goodMod = (module_base)goodDev.RefObject();

                            // The pair is ordered by Index, lower in slot 0, higher in slot 1.
                            if (selMod.Index < goodMod.Index)
                            {
                                // A control has only one parent, so adding a module to one slot
                                // takes it out of any other; the Equals checks avoid clearing a
                                // slot that already holds the right module.
                                if ((modPanel_0.Controls.Count <= 0) ||
                                   (!((Control)modPanel_0.Controls[0]).Equals(selMod)))
                                {

                                    this.modPanel_0.Controls.Clear();
                                    this.modPanel_0.Controls.Add(selMod);
                                }
                                if ((modPanel_1.Controls.Count <= 0) ||
                                    (!((Control)modPanel_1.Controls[0]).Equals(goodMod)))
                                {
                                    this.modPanel_1.Controls.Clear();
                                    this.modPanel_1.Controls.Add(goodMod);
                                }
                            }
                            else
                            {
                                if ((modPanel_0.Controls.Count <= 0) ||
                                   (!((Control)modPanel_0.Controls[0]).Equals(goodMod)))
                                {
                                    this.modPanel_0.Controls.Clear();
                                    this.modPanel_0.Controls.Add(goodMod);
                                }
                                if ((modPanel_1.Controls.Count <= 0) ||
                                    (!((Control)modPanel_1.Controls[0]).Equals(selMod)))
                                {
                                    this.modPanel_1.Controls.Clear();
                                    this.modPanel_1.Controls.Add(selMod);
                                }
                            }
                        }
                    }
                }
                else if (this.modPanel_1 == null)
                {
                    // Single module view.
                    if ((modPanel_0.Controls.Count <= 0) ||
                       (!((Control)modPanel_0.Controls[0]).Equals(selMod)))
                    {
                        this.modPanel_0.Controls.Clear();
                        this.modPanel_0.Controls.Add(selMod);
                    }
                }
                else
                {
                    module_base activeMod = null;

                    // The active module is the displayed one that reports SelectedMod(), with slot
                    // 0 checked first.
                    if ((modPanel_0.Controls.Count >  0) && (modPanel_0.Controls[0] != null)
                        &&  (modPanel_0.Controls[0] is module_base)
                        && ((module_base)modPanel_0.Controls[0]).SelectedMod())
                    {
                        activeMod = (module_base)modPanel_0.Controls[0];
                    }
                    else if ((modPanel_1.Controls.Count > 0) && (modPanel_1.Controls[0] != null)
                        && (modPanel_1.Controls[0] is module_base)
                        && ((module_base)modPanel_1.Controls[0]).SelectedMod())
                    {
                        activeMod = (module_base)modPanel_1.Controls[0];
                    }


                    if (activeMod == null)
                    {
                        // With no active module, the selection takes slot 0, and its next
                        // neighbour, or else its previous one, takes slot 1.
                        if ((modPanel_0.Controls.Count <= 0) ||
                               (!((Control)modPanel_0.Controls[0]).Equals(selMod)))
                        {
                            // Plonk selected one in first slot.
                            this.modPanel_0.Controls.Clear();
                            this.modPanel_0.Controls.Add(selMod);
                        }

                        // Put next Module in second slot.
                        if (this.usbSelTreeView.NextFiberByteDevice(theUsbDevice) != null)
                        {
                            FbUsbTree.IUsbDev nextDev = this.usbSelTreeView.NextFiberByteDevice(theUsbDevice);
                            activeMod = (module_base)nextDev.RefObject();
                            if ((modPanel_1.Controls.Count <= 0) ||
                                       (!((Control)modPanel_1.Controls[0]).Equals(activeMod)))
                            {
                                this.modPanel_1.Controls.Clear();
                                this.modPanel_1.Controls.Add((Control)activeMod);
                            }
                        }
                        else if (this.usbSelTreeView.PrevFiberByteDevice(theUsbDevice) != null)
                        {
                            // Put previous Module in second slot.
                            FbUsbTree.IUsbDev prevDev = this.usbSelTreeView.PrevFiberByteDevice(theUsbDevice);
                            activeMod = (module_base)prevDev.RefObject();
                            if ((modPanel_1.Controls.Count <= 0) ||
                                       (!((Control)modPanel_1.Controls[0]).Equals(activeMod)))
                            {
                                this.modPanel_1.Controls.Clear();
                                this.modPanel_1.Controls.Add((Control)activeMod);
                            }
                        }
                    }
                    else
                    { 
                        if (selMod.Index < activeMod.Index)
                        {
                            if ((modPanel_0.Controls.Count <= 0) ||
                                (!((Control)modPanel_0.Controls[0]).Equals(selMod))
                                    )
                            {
                                // Plonk selected one in first slot.
                                this.modPanel_0.Controls.Clear();
                                this.modPanel_0.Controls.Add(selMod);
                            }
                            
                            // And other one on second slot..
                            if ((modPanel_1.Controls.Count <= 0) ||
                                (!((Control)modPanel_1.Controls[0]).Equals(activeMod)))
                            {
                                this.modPanel_1.Controls.Clear();
                                this.modPanel_1.Controls.Add((Control)activeMod);
                            }
                        }
                        else
                        {

                            if ((modPanel_0.Controls.Count <= 0) ||
                                (!((Control)modPanel_0.Controls[0]).Equals(activeMod)))
                            {
                                // Active one stays in first slot.
                                this.modPanel_0.Controls.Clear();
                                this.modPanel_0.Controls.Add((Control)activeMod);
                            }

                            // And selected one on second slot..
                            if ((modPanel_1.Controls.Count <= 0) ||
                                (!((Control)modPanel_1.Controls[0]).Equals(selMod)))
                            {
                                this.modPanel_1.Controls.Clear();
                                this.modPanel_1.Controls.Add(selMod);
                            }
                        }
                    }
                }


                // refresh selected buttons.
                for (int count = usbSelTreeView.FbModuleCount, pos = 0; pos < count; pos++)
                {
                    // Every module then refreshes its own selected-state display.
                    module_base mod = usbSelTreeView.FbModule(pos);
                    if (mod != null)
                    {
                        mod.SelectedModUpdate();
                    }
                }
            }
       
        }


        /// <summary>
        /// Vetoes any change to a module's sync check box unless the shared sync state is
        /// syncStopped.
        /// </summary>
        void usbSelTreeView_IxtabexNodeChecked(object sender, FbUsbTree.IUsbDev theUsbDevice, ref bool Cancel)
        {
            if (theUsbDevice.RefObject() is module_base)
            {
                CommonSettings TheCommonSettings = CommonSettings.Instance;
                if (TheCommonSettings.syncSettings.SyncState() != Com.Ixtabex.CommonSettings.SyncSettings.SyncStateEnum.syncStopped)
                {
                    Cancel = true;
                }
            }
        }


        /// <summary>
        /// Stores the edited text as the module's UserName, leaves the name unchanged when newText
        /// is null, and always cancels the tree's own edit. The function window's tree is then
        /// refreshed.
        /// </summary>
        void usbSelTreeView_IxtabexNodeEdited(object sender, FbUsbTree.IUsbDev theUsbDevice, ref String newText, ref bool Cancel)
        {
            if (theUsbDevice.RefObject() is module_base)
            {
                module_base mod = (module_base)theUsbDevice.RefObject();

                if (newText != null)
                {
                    ((module_base)mod).UserName = newText;
                }

                Cancel = true;
                ModConfigChanged(mod);

            }
        }


        #endregion

        /// <summary>
        /// A change below a master hub node makes that hub call UpdatePorts.
        /// </summary>
        private void usbSelTreeView_IxtabexSubNodeChanged(object sender, FbUsbTree.IUsbDev theUsbDevice)
        {
            if (theUsbDevice.RefObject() is module_master_hub)
            {
                ((module_master_hub)theUsbDevice.RefObject()).UpdatePorts();
            }
        }

        /// <summary>
        /// Any structural change in the device tree refreshes the function window's tree; errors
        /// are reported, not thrown.
        /// </summary>
        private void usbSelTreeView_IxtabexUsbTreeChanged(object sender)
        {
            try
            {
                this.ModConfigChanged(null);
            }
            catch (Exception exTreeChange)
            {
                AddMessage(this, "Error updating tree config:-" + exTreeChange.ToString());
            }
       
        }


        #region "Demo stuff"


        // Just a demo for syncronous data transfer.
        private void button1_Click(object sender, EventArgs e)
        {
            // Opens a new sync clock demo window on every click, given this form and the device
            // tree.
            syncClockDemo winSyncDemo;
           

            winSyncDemo = new syncClockDemo (this, usbSelTreeView);
           
            winSyncDemo.Show();

        }

        /// <summary>
        /// Applies the demo check box to every connected module_legato.
        /// </summary>
        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            for (int dumCount = 0; dumCount < usbSelTreeView.FbModuleCount; dumCount ++)
            {
                if (usbSelTreeView.FbModule(dumCount) is module_legato)
                {
                    ((module_legato)usbSelTreeView.FbModule(dumCount)).SetDemoMode(demoCheckBox.Checked);
                }
            }
        }








        /// <summary>
        /// Created on first use by a re-sync or an automatic sync and kept for the life of the
        /// form.
        /// </summary>
        SyncForm syncWin = null;
        /// <summary>
        /// Set only when internal options are off; MainForm_Load tests it for null.
        /// </summary>
        SplashWin splashWin = null;
        /// <summary>
        /// Stopwatch ticks per second, set in the constructor before any timing is taken.
        /// </summary>
        long countFreq = 0;


        /// <summary>
        /// The RemoteSyncStart window is reused while open and recreated after it closes; Setup
        /// hands it this form every time it is shown.
        /// </summary>
        private void demoRemoteStartBut_Click(object sender, EventArgs e)
        {
            if ((syncStartWin == null) || (syncStartWin.IsDisposed))
            {
                syncStartWin = new RemoteSyncStart();
            }

            
            this.syncStartWin.Setup (this);
            this.syncStartWin.Show();

        }


        /// <summary>
        /// Most recently loaded or saved project document, or null before either. It supplies saved
        /// settings to modules on connection and to windows when they open, and it supplies old
        /// sections when saving.
        /// </summary>
        XmlDocument xLoadedProj = null;
        RemoteSyncStart syncStartWin = null;
        #endregion



        /// Create a thread, execute a method inside a loop. 
        /// A 'while(true)' always ends in panic, this solves that.
        public class LoopThread
        {
            /// <summary>
            /// Runs iteration repeatedly on a dedicated thread until stop is set. A stop takes
            /// effect only between iterations, so Stop waits for the current one to return.
            /// </summary>
            readonly ThreadStart iteration = null;
            readonly Thread thread = null;

            bool stop = false;
            /// <summary>
            /// The thread's loop body. Acquisition catches its own exceptions, so one failing pass
            /// does not end the loop.
            /// </summary>
            void Func()
            {
                while (!stop)
                {
                    iteration();
                }
            }

            /// <summary>
            /// A Thread can be started only once, so Start cannot restart the loop after Stop.
            /// </summary>
            public void Start()
            {
                stop = false;
                thread.Start();
            }
            /// <summary>
            /// Join blocks the caller until the current iteration finishes; MainForm_Closing calls
            /// it on the UI thread.
            /// </summary>
            public void Stop()
            {
                stop = true;
                thread.Join();
            }
            public LoopThread(ThreadStart iteration)
            {
                this.iteration = iteration;
                this.thread = new Thread(this.Func);
            }
            /// <summary>
            /// The finalizer also calls Stop, which joins the thread.
            /// </summary>
            ~LoopThread()
            {
                Stop();
            }
        }


        #region "masked errors"

        /// <summary>
        /// One row of the known-error table. senderType and messageHeader select matching messages
        /// and ignoreError drops them. isTrapped, errRate in messages per second and lastErrSecs in
        /// seconds track the rate used to suppress bursts.
        /// </summary>
        struct KnownErr
        {
            public string senderType;
            public string messageHeader;
            public bool isTrapped;
            public bool ignoreError;
            public double errRate;
            public double lastErrSecs;
        }

        /// <summary>
        /// True from construction until the end of the constructor; the Resize handlers skip their
        /// layout work while it is set.
        /// </summary>
        bool busyInitialising = true;

        /// <summary>
        /// Filled with five entries in the constructor; AddMessage_LocalThread refers to entries 0
        /// and 4 by index.
        /// </summary>
        KnownErr[] knownErrors = null;
        #endregion
    }
}
