/*
 * Drives one data-acquisition module from a WinForms control: SetDaq wraps the engine's IO for one
 * serial number in a Module_Engine, and the configuration widgets write their values straight into
 * its Config. A ModuleImage shared by most methods records which channel inputs are active, their
 * calibration, user names and last values. TimerTick refreshes that image, the buttons, the status
 * label, the tree node, the graph and the status list. Start builds a map of the raw cycle layout.
 * DataUpdate then pulls data into ProcessNewAcqData, which wraps each batch in a DataBlock_1_1,
 * counts cycle gaps, decodes the last cycle for display and appends the block to a binary log.
 * When reading a log back, LogFileCheckModHeader must run first, because the start-date and CSV
 * readers check the version it records.
 */
using System;
using System.Threading;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using hsi2;
using hsi;
using Com.Ixtabex;

namespace DaqModule
{
	public class Module_Base : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Written into the global file header by LogFileInit, ahead of the per-module header.
		/// </summary>
		public const string ModType = "DAQ-2500X";
		public const int ModVersion = 1;

		/// <summary>
		/// Conversion factors between sampling rate in samples per second and sample period in
		/// nanoseconds: period = 1000 * 1000000 / rate, so 10000 S/s gives a period of 100000 ns.
		/// </summary>
		public  const int nanoToMicro    = 1000;
		public  const int megaSS_to_SS   = 1000000;
		/// <summary>
		/// Positions of "Burst" and "Continuous" in acqModeCombo's item list; they must follow the
		/// order of the items added in InitializeComponent.
		/// </summary>
		private const int modModeBurstIndex = 0;
		private const int modModeContIndex  = 1;

		#region Dotnet generated variables
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.Label label;
		private System.Windows.Forms.ImageList imageListModule;
		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripButton toolStripButMRun;
		private System.Windows.Forms.ToolStripButton toolStripButMStop;
		private System.Windows.Forms.ToolStripButton toolStripButMReset;
		private System.Windows.Forms.ToolStripButton toolStripButMSelfTest;
		private System.Windows.Forms.ToolStripButton toolStripButMPing;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPageConfig;
		private System.Windows.Forms.Panel panelConfig;
		private module_DigIO digitals;
		private module_ADCchan module_ADCchan3;
		private module_ADCchan module_ADCchan2;
		private module_ADCchan module_ADCchan1;
		private module_ADCchan module_ADCchan0;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Button logFileNameBut;
		private System.Windows.Forms.TextBox logFileNameEdit;
		private System.Windows.Forms.Label logFileNameLabel;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.CheckBox logFileCheck;
		private System.Windows.Forms.ComboBox trigModeCombo;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.NumericUpDown numSamplesUpDn;
		private System.Windows.Forms.NumericUpDown acqRateUpDn;
		private System.Windows.Forms.ComboBox acqModeCombo;
		private System.Windows.Forms.Label numSamplesLabel;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TabPage tabPageGraph;
		private module_graph module_graph;
		private System.Windows.Forms.TabPage tabPageStatus;
		private System.Windows.Forms.ListView modStatusListView;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.TabPage tabPageInfo;
		private System.Windows.Forms.ListView modInfoListView;
		private System.Windows.Forms.ColumnHeader columnHeaderProperty;
		private System.Windows.Forms.ColumnHeader columnHeaderValue;
		private System.Windows.Forms.ToolStripLabel toolStripLabelPowerOn;
		private System.Windows.Forms.Label labelModStatus;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.NumericUpDown acqDelayUpDn;
		private System.Windows.Forms.Label acqDelayLabel;
		private System.ComponentModel.IContainer components;
		#endregion

		/// <summary>
		/// Starts true, so the first status refresh that sees power on runs a device self test.
		/// </summary>
		private bool powerFailed = true;
		/// <summary>
		/// Shown as the module's name and used as its key in XML until SetDaq supplies the real
		/// serial number.
		/// </summary>
		private string serialString = "???";
		/// <summary>
		/// Empty means no user name, in which case UserName and the header label fall back to the
		/// serial number.
		/// </summary>
		private string userName = "";
		private string fullLogFileName = "";
		/// <summary>
		/// Both stay -1 until LogFileCheckModHeader reads a version 1.1 module header; every log
		/// reader returns false while they hold any other value.
		/// </summary>
		private int expectedDataVer1 = -1;
		private int expectedDataVer2 = -1;
		private TreeNode dispNode;
		private Module_Engine daq;
		private Com.Ixtabex.MessageForm.MessageDelegate messDelegate;
		private hsi2.IEngine2 engine;
		private module_ADCchan[] channelControls;
		/// <summary>
		/// Reference value given to Start, either Environment.TickCount or a caller's value; it is
		/// copied into every data block and written to the CSV header.
		/// </summary>
		private int syncStartRef;
		/// <summary>
		/// Grows by 2^32 each time a block's first cycle number is lower than the previous block's,
		/// so readers can rebuild a cycle count that keeps increasing past the 32-bit counter.
		/// </summary>
		private ulong cycleCountOverflowCorr;
		public double dataStartOffsetTime;
		/// <summary>
		/// Time of the last run, stop or reset request; for 1000 ms after it TimerTick keeps the
		/// run/stop buttons and the configuration panel disabled.
		/// </summary>
		private DateTime moduleActionTime;
		public bool TempFlag;
		private ModuleImage moduleImage;
		/// <summary>
		/// Filled by DataUpdate only while the module is stopped, then taken and cleared under lock
		/// by TimerTick, so each snapshot is applied once.
		/// </summary>
		public hsi.IDaqAcquisitionCycleData lastMonitoredData;
		public DataBlock_1_1 lastAcquisitionData;
		/// <summary>
		/// Raw cycle layout set by BuildDataDecodeMap at Start; while rawDataCycleSize is zero or
		/// less, ProcessNewAcqData ignores incoming data.
		/// </summary>
		private int rawDataCycleSize;
		private int rawDataChanPerSlot;
		private int rawDataDigOffset;
		/// <summary>
		/// Number of the last cycle seen, carried from block to block so the gap count can compare
		/// the first cycle of a block with the end of the one before.
		/// </summary>
		public ulong lastCycleNumber;
		private ulong lastBeginningCycleNumber;
		public int cyclesCount;
		public int gapsCount;
		/// <summary>
		/// Reentrancy flag for TimerTick, read and set under lock(this) so that a nested call, for
		/// example from a handler that runs during a tick, returns at once.
		/// </summary>
		private bool inTimerTick = false;

		#region Component Designer generated code
		/// <summary>
		/// Creates and lays out every child control and wires their events. The sampling-rate
		/// control gets no range here; SetDaq sets it from the module's limits. The sample count is
		/// capped at 1,000,000 in steps of 100, and the start delay is capped at 1,000,000.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Module_Base));
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.label = new System.Windows.Forms.Label();
			this.imageListModule = new System.Windows.Forms.ImageList(this.components);
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.toolStripButMRun = new System.Windows.Forms.ToolStripButton();
			this.toolStripButMStop = new System.Windows.Forms.ToolStripButton();
			this.toolStripButMReset = new System.Windows.Forms.ToolStripButton();
			this.toolStripButMSelfTest = new System.Windows.Forms.ToolStripButton();
			this.toolStripButMPing = new System.Windows.Forms.ToolStripButton();
			this.toolStripLabelPowerOn = new System.Windows.Forms.ToolStripLabel();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPageConfig = new System.Windows.Forms.TabPage();
			this.panelConfig = new System.Windows.Forms.Panel();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.logFileNameBut = new System.Windows.Forms.Button();
			this.logFileNameEdit = new System.Windows.Forms.TextBox();
			this.logFileNameLabel = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.logFileCheck = new System.Windows.Forms.CheckBox();
			this.trigModeCombo = new System.Windows.Forms.ComboBox();
			this.label4 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.numSamplesUpDn = new System.Windows.Forms.NumericUpDown();
			this.acqRateUpDn = new System.Windows.Forms.NumericUpDown();
			this.acqModeCombo = new System.Windows.Forms.ComboBox();
			this.numSamplesLabel = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.tabPageGraph = new System.Windows.Forms.TabPage();
			this.tabPageStatus = new System.Windows.Forms.TabPage();
			this.modStatusListView = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.tabPageInfo = new System.Windows.Forms.TabPage();
			this.modInfoListView = new System.Windows.Forms.ListView();
			this.columnHeaderProperty = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderValue = new System.Windows.Forms.ColumnHeader();
			this.labelModStatus = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.acqDelayLabel = new System.Windows.Forms.Label();
			this.acqDelayUpDn = new System.Windows.Forms.NumericUpDown();
			this.digitals = new module_DigIO();
			this.module_ADCchan3 = new module_ADCchan();
			this.module_ADCchan2 = new module_ADCchan();
			this.module_ADCchan1 = new module_ADCchan();
			this.module_ADCchan0 = new module_ADCchan();
			this.module_graph = new module_graph();
			this.toolStrip1.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.tabPageConfig.SuspendLayout();
			this.panelConfig.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numSamplesUpDn)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.acqRateUpDn)).BeginInit();
			this.tabPageGraph.SuspendLayout();
			this.tabPageStatus.SuspendLayout();
			this.tabPageInfo.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.acqDelayUpDn)).BeginInit();
			this.SuspendLayout();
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
			// 
			// label
			// 
			this.label.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.label.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label.Dock = System.Windows.Forms.DockStyle.Top;
			this.label.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.label.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.label.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label.Location = new System.Drawing.Point(0, 0);
			this.label.Name = "label";
			this.label.Size = new System.Drawing.Size(824, 23);
			this.label.TabIndex = 4;
			this.label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// imageListModule
			// 
			this.imageListModule.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListModule.ImageStream")));
			this.imageListModule.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListModule.Images.SetKeyName(0, "");
			this.imageListModule.Images.SetKeyName(1, "");
			this.imageListModule.Images.SetKeyName(2, "");
			this.imageListModule.Images.SetKeyName(3, "");
			this.imageListModule.Images.SetKeyName(4, "");
			// 
			// toolStrip1
			// 
			this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.toolStripButMRun,
				this.toolStripButMStop,
				this.toolStripButMReset,
				this.toolStripButMSelfTest,
				this.toolStripButMPing,
				this.toolStripLabelPowerOn});
			this.toolStrip1.Location = new System.Drawing.Point(0, 23);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.toolStrip1.Size = new System.Drawing.Size(824, 36);
			this.toolStrip1.TabIndex = 17;
			this.toolStrip1.Text = "toolStrip1";
			// 
			// toolStripButMRun
			// 
			this.toolStripButMRun.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButMRun.Image")));
			this.toolStripButMRun.ImageTransparentColor = System.Drawing.Color.Olive;
			this.toolStripButMRun.Name = "toolStripButMRun";
			this.toolStripButMRun.Size = new System.Drawing.Size(30, 33);
			this.toolStripButMRun.Text = "Run";
			this.toolStripButMRun.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
			this.toolStripButMRun.Click += new System.EventHandler(this.toolStripButMRun_Click);
			// 
			// toolStripButMStop
			// 
			this.toolStripButMStop.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButMStop.Image")));
			this.toolStripButMStop.ImageTransparentColor = System.Drawing.Color.Olive;
			this.toolStripButMStop.Name = "toolStripButMStop";
			this.toolStripButMStop.Size = new System.Drawing.Size(33, 33);
			this.toolStripButMStop.Text = "Stop";
			this.toolStripButMStop.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
			this.toolStripButMStop.Click += new System.EventHandler(this.toolStripButMStop_Click);
			// 
			// toolStripButMReset
			// 
			this.toolStripButMReset.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButMReset.Image")));
			this.toolStripButMReset.ImageTransparentColor = System.Drawing.Color.Olive;
			this.toolStripButMReset.Name = "toolStripButMReset";
			this.toolStripButMReset.Size = new System.Drawing.Size(39, 33);
			this.toolStripButMReset.Text = "Reset";
			this.toolStripButMReset.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
			this.toolStripButMReset.Click += new System.EventHandler(this.toolStripButMReset_Click);
			// 
			// toolStripButMSelfTest
			// 
			this.toolStripButMSelfTest.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButMSelfTest.Image")));
			this.toolStripButMSelfTest.ImageTransparentColor = System.Drawing.Color.Olive;
			this.toolStripButMSelfTest.Name = "toolStripButMSelfTest";
			this.toolStripButMSelfTest.Size = new System.Drawing.Size(32, 33);
			this.toolStripButMSelfTest.Text = "Test";
			this.toolStripButMSelfTest.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
			this.toolStripButMSelfTest.Click += new System.EventHandler(this.toolStripButMSelfTest_Click);
			// 
			// toolStripButMPing
			// 
			this.toolStripButMPing.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButMPing.Image")));
			this.toolStripButMPing.ImageTransparentColor = System.Drawing.Color.Olive;
			this.toolStripButMPing.Name = "toolStripButMPing";
			this.toolStripButMPing.Size = new System.Drawing.Size(39, 33);
			this.toolStripButMPing.Text = "Focus";
			this.toolStripButMPing.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
			this.toolStripButMPing.Click += new System.EventHandler(this.toolStripButMPing_Click);
			// 
			// toolStripLabelPowerOn
			// 
			this.toolStripLabelPowerOn.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
			this.toolStripLabelPowerOn.Name = "toolStripLabelPowerOn";
			this.toolStripLabelPowerOn.Size = new System.Drawing.Size(54, 33);
			this.toolStripLabelPowerOn.Text = "Power On";
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPageConfig);
			this.tabControl1.Controls.Add(this.tabPageGraph);
			this.tabControl1.Controls.Add(this.tabPageStatus);
			this.tabControl1.Controls.Add(this.tabPageInfo);
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl1.ImageList = this.imageListModule;
			this.tabControl1.Location = new System.Drawing.Point(0, 59);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(824, 450);
			this.tabControl1.TabIndex = 18;
			// 
			// tabPageConfig
			// 
			this.tabPageConfig.Controls.Add(this.panelConfig);
			this.tabPageConfig.ImageIndex = 1;
			this.tabPageConfig.Location = new System.Drawing.Point(4, 23);
			this.tabPageConfig.Name = "tabPageConfig";
			this.tabPageConfig.Size = new System.Drawing.Size(816, 423);
			this.tabPageConfig.TabIndex = 0;
			this.tabPageConfig.Text = "Configuration";
			// 
			// panelConfig
			// 
			this.panelConfig.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panelConfig.Controls.Add(this.digitals);
			this.panelConfig.Controls.Add(this.module_ADCchan3);
			this.panelConfig.Controls.Add(this.module_ADCchan2);
			this.panelConfig.Controls.Add(this.module_ADCchan1);
			this.panelConfig.Controls.Add(this.module_ADCchan0);
			this.panelConfig.Controls.Add(this.groupBox2);
			this.panelConfig.Controls.Add(this.groupBox1);
			this.panelConfig.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelConfig.Location = new System.Drawing.Point(0, 0);
			this.panelConfig.Name = "panelConfig";
			this.panelConfig.Size = new System.Drawing.Size(816, 423);
			this.panelConfig.TabIndex = 0;
			this.panelConfig.VisibleChanged += new System.EventHandler(this.panelConfig_VisibleChanged);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.acqDelayUpDn);
			this.groupBox2.Controls.Add(this.acqDelayLabel);
			this.groupBox2.Controls.Add(this.logFileNameBut);
			this.groupBox2.Controls.Add(this.logFileNameEdit);
			this.groupBox2.Controls.Add(this.logFileNameLabel);
			this.groupBox2.Controls.Add(this.label5);
			this.groupBox2.Controls.Add(this.logFileCheck);
			this.groupBox2.Controls.Add(this.trigModeCombo);
			this.groupBox2.Controls.Add(this.label4);
			this.groupBox2.Location = new System.Drawing.Point(290, 8);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(398, 88);
			this.groupBox2.TabIndex = 1;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Options";
			// 
			// logFileNameBut
			// 
			this.logFileNameBut.Location = new System.Drawing.Point(366, 64);
			this.logFileNameBut.Name = "logFileNameBut";
			this.logFileNameBut.Size = new System.Drawing.Size(24, 20);
			this.logFileNameBut.TabIndex = 10;
			this.logFileNameBut.Text = "...";
			this.logFileNameBut.Click += new System.EventHandler(this.logFileNameBut_Click);
			// 
			// logFileNameEdit
			// 
			this.logFileNameEdit.Location = new System.Drawing.Point(64, 65);
			this.logFileNameEdit.Name = "logFileNameEdit";
			this.logFileNameEdit.Size = new System.Drawing.Size(296, 20);
			this.logFileNameEdit.TabIndex = 9;
			this.logFileNameEdit.Text = "textBox1";
			// 
			// logFileNameLabel
			// 
			this.logFileNameLabel.AutoSize = true;
			this.logFileNameLabel.Location = new System.Drawing.Point(6, 68);
			this.logFileNameLabel.Name = "logFileNameLabel";
			this.logFileNameLabel.Size = new System.Drawing.Size(54, 13);
			this.logFileNameLabel.TabIndex = 8;
			this.logFileNameLabel.Text = "File Name";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(6, 44);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(53, 13);
			this.label5.TabIndex = 7;
			this.label5.Text = "Log to file";
			// 
			// logFileCheck
			// 
			this.logFileCheck.Location = new System.Drawing.Point(64, 44);
			this.logFileCheck.Name = "logFileCheck";
			this.logFileCheck.Size = new System.Drawing.Size(24, 16);
			this.logFileCheck.TabIndex = 6;
			this.logFileCheck.CheckStateChanged += new System.EventHandler(this.logFileCheck_CheckStateChanged);
			// 
			// trigModeCombo
			// 
			this.trigModeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.trigModeCombo.Items.AddRange(new object[] {
				"Auto",
				"External Rising",
				"External Falling"});
			this.trigModeCombo.Location = new System.Drawing.Point(64, 16);
			this.trigModeCombo.Name = "trigModeCombo";
			this.trigModeCombo.Size = new System.Drawing.Size(95, 21);
			this.trigModeCombo.TabIndex = 5;
			this.trigModeCombo.SelectedIndexChanged += new System.EventHandler(this.trigModeCombo_SelectedIndexChanged);
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(6, 20);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(40, 13);
			this.label4.TabIndex = 4;
			this.label4.Text = "Trigger";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.numSamplesUpDn);
			this.groupBox1.Controls.Add(this.acqRateUpDn);
			this.groupBox1.Controls.Add(this.acqModeCombo);
			this.groupBox1.Controls.Add(this.numSamplesLabel);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Location = new System.Drawing.Point(4, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(280, 88);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Acquisition";
			// 
			// numSamplesUpDn
			// 
			this.numSamplesUpDn.Increment = new decimal(new int[] {
				100,
				0,
				0,
				0});
			this.numSamplesUpDn.Location = new System.Drawing.Point(164, 64);
			this.numSamplesUpDn.Maximum = new decimal(new int[] {
				1000000,
				0,
				0,
				0});
			this.numSamplesUpDn.Name = "numSamplesUpDn";
			this.numSamplesUpDn.Size = new System.Drawing.Size(108, 20);
			this.numSamplesUpDn.TabIndex = 5;
			this.numSamplesUpDn.ValueChanged += new System.EventHandler(this.numSamplesUpDn_ValueChanged);
			this.numSamplesUpDn.Leave += new System.EventHandler(this.numSamplesUpDn_Leave);
			this.numSamplesUpDn.KeyUp += new System.Windows.Forms.KeyEventHandler(this.numSamplesUpDn_KeyUp);
			// 
			// acqRateUpDn
			// 
			this.acqRateUpDn.Location = new System.Drawing.Point(164, 40);
			this.acqRateUpDn.Name = "acqRateUpDn";
			this.acqRateUpDn.Size = new System.Drawing.Size(108, 20);
			this.acqRateUpDn.TabIndex = 4;
			this.acqRateUpDn.ValueChanged += new System.EventHandler(this.acqRateUpDn_ValueChanged);
			this.acqRateUpDn.Leave += new System.EventHandler(this.acqRateUpDn_Leave);
			this.acqRateUpDn.KeyUp += new System.Windows.Forms.KeyEventHandler(this.acqRateUpDn_KeyUp);
			// 
			// acqModeCombo
			// 
			this.acqModeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.acqModeCombo.Items.AddRange(new object[] {
				"Burst",
				"Continuous"});
			this.acqModeCombo.Location = new System.Drawing.Point(164, 16);
			this.acqModeCombo.Name = "acqModeCombo";
			this.acqModeCombo.Size = new System.Drawing.Size(108, 21);
			this.acqModeCombo.TabIndex = 3;
			this.acqModeCombo.SelectedIndexChanged += new System.EventHandler(this.acqModeCombo_SelectedIndexChanged);
			// 
			// numSamplesLabel
			// 
			this.numSamplesLabel.Location = new System.Drawing.Point(8, 68);
			this.numSamplesLabel.Name = "numSamplesLabel";
			this.numSamplesLabel.Size = new System.Drawing.Size(152, 16);
			this.numSamplesLabel.TabIndex = 2;
			this.numSamplesLabel.Text = "Required number of samples";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 44);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(116, 16);
			this.label2.TabIndex = 1;
			this.label2.Text = "Sampling Rate, S/sec";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 20);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(76, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Mode";
			// 
			// tabPageGraph
			// 
			this.tabPageGraph.Controls.Add(this.module_graph);
			this.tabPageGraph.ImageIndex = 2;
			this.tabPageGraph.Location = new System.Drawing.Point(4, 23);
			this.tabPageGraph.Name = "tabPageGraph";
			this.tabPageGraph.Size = new System.Drawing.Size(816, 423);
			this.tabPageGraph.TabIndex = 1;
			this.tabPageGraph.Text = "Graph";
			// 
			// tabPageStatus
			// 
			this.tabPageStatus.Controls.Add(this.modStatusListView);
			this.tabPageStatus.ImageIndex = 3;
			this.tabPageStatus.Location = new System.Drawing.Point(4, 23);
			this.tabPageStatus.Name = "tabPageStatus";
			this.tabPageStatus.Size = new System.Drawing.Size(816, 423);
			this.tabPageStatus.TabIndex = 2;
			this.tabPageStatus.Text = "Status";
			// 
			// modStatusListView
			// 
			this.modStatusListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.columnHeader1,
				this.columnHeader2});
			this.modStatusListView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.modStatusListView.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.modStatusListView.GridLines = true;
			this.modStatusListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.modStatusListView.Location = new System.Drawing.Point(0, 0);
			this.modStatusListView.Name = "modStatusListView";
			this.modStatusListView.Size = new System.Drawing.Size(816, 423);
			this.modStatusListView.TabIndex = 1;
			this.modStatusListView.UseCompatibleStateImageBehavior = false;
			this.modStatusListView.View = System.Windows.Forms.View.Details;
			this.modStatusListView.Resize += new System.EventHandler(this.modStatusListView_Resize);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Property";
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Value";
			// 
			// tabPageInfo
			// 
			this.tabPageInfo.Controls.Add(this.modInfoListView);
			this.tabPageInfo.ImageIndex = 0;
			this.tabPageInfo.Location = new System.Drawing.Point(4, 23);
			this.tabPageInfo.Name = "tabPageInfo";
			this.tabPageInfo.Size = new System.Drawing.Size(816, 423);
			this.tabPageInfo.TabIndex = 3;
			this.tabPageInfo.Text = "Information";
			// 
			// modInfoListView
			// 
			this.modInfoListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.columnHeaderProperty,
				this.columnHeaderValue});
			this.modInfoListView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.modInfoListView.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.modInfoListView.GridLines = true;
			this.modInfoListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.modInfoListView.Location = new System.Drawing.Point(0, 0);
			this.modInfoListView.Name = "modInfoListView";
			this.modInfoListView.Size = new System.Drawing.Size(816, 423);
			this.modInfoListView.TabIndex = 0;
			this.modInfoListView.UseCompatibleStateImageBehavior = false;
			this.modInfoListView.View = System.Windows.Forms.View.Details;
			this.modInfoListView.Resize += new System.EventHandler(this.modInfoListView_Resize);
			// 
			// columnHeaderProperty
			// 
			this.columnHeaderProperty.Text = "Property";
			// 
			// columnHeaderValue
			// 
			this.columnHeaderValue.Text = "Value";
			// 
			// labelModStatus
			// 
			this.labelModStatus.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelModStatus.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.labelModStatus.Location = new System.Drawing.Point(247, 38);
			this.labelModStatus.Name = "labelModStatus";
			this.labelModStatus.Size = new System.Drawing.Size(56, 18);
			this.labelModStatus.TabIndex = 20;
			this.labelModStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// label6
			// 
			this.label6.BackColor = System.Drawing.SystemColors.ControlLight;
			this.label6.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label6.Location = new System.Drawing.Point(255, 25);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(37, 12);
			this.label6.TabIndex = 19;
			this.label6.Text = "Status";
			// 
			// acqDelayLabel
			// 
			this.acqDelayLabel.AutoSize = true;
			this.acqDelayLabel.Location = new System.Drawing.Point(180, 18);
			this.acqDelayLabel.Name = "acqDelayLabel";
			this.acqDelayLabel.Size = new System.Drawing.Size(79, 13);
			this.acqDelayLabel.TabIndex = 11;
			this.acqDelayLabel.Text = "Start delay (ms)";
			// 
			// acqDelayUpDn
			// 
			this.acqDelayUpDn.Location = new System.Drawing.Point(265, 16);
			this.acqDelayUpDn.Maximum = new decimal(new int[] {
				1000000,
				0,
				0,
				0});
			this.acqDelayUpDn.Name = "acqDelayUpDn";
			this.acqDelayUpDn.Size = new System.Drawing.Size(95, 20);
			this.acqDelayUpDn.TabIndex = 12;
			// 
			// digitals
			// 
			this.digitals.Location = new System.Drawing.Point(4, 344);
			this.digitals.Name = "digitals";
			this.digitals.Size = new System.Drawing.Size(684, 71);
			this.digitals.TabIndex = 6;
			// 
			// module_ADCchan3
			// 
			this.module_ADCchan3.Location = new System.Drawing.Point(520, 100);
			this.module_ADCchan3.Name = "module_ADCchan3";
			this.module_ADCchan3.Size = new System.Drawing.Size(168, 240);
			this.module_ADCchan3.TabIndex = 5;
			// 
			// module_ADCchan2
			// 
			this.module_ADCchan2.Location = new System.Drawing.Point(348, 100);
			this.module_ADCchan2.Name = "module_ADCchan2";
			this.module_ADCchan2.Size = new System.Drawing.Size(168, 240);
			this.module_ADCchan2.TabIndex = 4;
			// 
			// module_ADCchan1
			// 
			this.module_ADCchan1.Location = new System.Drawing.Point(176, 100);
			this.module_ADCchan1.Name = "module_ADCchan1";
			this.module_ADCchan1.Size = new System.Drawing.Size(168, 240);
			this.module_ADCchan1.TabIndex = 3;
			// 
			// module_ADCchan0
			// 
			this.module_ADCchan0.Location = new System.Drawing.Point(4, 100);
			this.module_ADCchan0.Name = "module_ADCchan0";
			this.module_ADCchan0.Size = new System.Drawing.Size(168, 240);
			this.module_ADCchan0.TabIndex = 2;
			// 
			// module_graph
			// 
			this.module_graph.Dock = System.Windows.Forms.DockStyle.Fill;
			this.module_graph.Location = new System.Drawing.Point(0, 0);
			this.module_graph.Name = "module_graph";
			this.module_graph.Size = new System.Drawing.Size(816, 423);
			this.module_graph.TabIndex = 0;
			this.module_graph.Load += new System.EventHandler(this.module_graph_Load);
			// 
			// Module_Base
			// 
			this.Controls.Add(this.labelModStatus);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.toolStrip1);
			this.Controls.Add(this.label);
			this.Name = "Module_Base";
			this.Size = new System.Drawing.Size(824, 509);
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.tabControl1.ResumeLayout(false);
			this.tabPageConfig.ResumeLayout(false);
			this.panelConfig.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numSamplesUpDn)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.acqRateUpDn)).EndInit();
			this.tabPageGraph.ResumeLayout(false);
			this.tabPageStatus.ResumeLayout(false);
			this.tabPageInfo.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.acqDelayUpDn)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		#region Module Display and communications routines

		/// <summary>
		/// daq stays null until SetDaq. Most members use daq without checking it, so SetDaq has to
		/// run before the control is used.
		/// </summary>
		public Module_Base()
		{
			daq = null;
			InitializeComponent();
		}
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		/// <summary>
		/// Returns the serial number, so lists and tree nodes that show this object by ToString
		/// display the module's serial.
		/// </summary>
		public override string ToString()
		{
			return serialString;
		}
		public TreeNode DispNode
		{
			get
			{
				return dispNode;
			}
		}
		public string SerialString
		{
			get
			{
				return serialString;
			}
		}
		/// <summary>
		/// The getter falls back to the serial number when no user name is set. The setter also
		/// renames the tree node, using that fallback when the new name is empty.
		/// </summary>
		public string UserName
		{
			get
			{
				if(userName == "")
				{
					return serialString;
				}
				return userName;
			}
			set
			{
				userName = value;
				if(dispNode != null)
				{
					dispNode.Text = UserName;
				}
			}
		}
		/// <summary>
		/// Reads and writes the start-delay control directly. Assigning a value outside its range
		/// (0 to 1,000,000) throws from NumericUpDown.
		/// </summary>
		public int AcqStartDelay
		{
			get
			{
				return (int)acqDelayUpDn.Value;
			}
			set
			{
				acqDelayUpDn.Value=value;
			}
		}
		public int SyncStartRef
		{
			get
			{
				return syncStartRef;
			}
		}
		public double DataStartOffsetTime
		{
			get
			{
				return dataStartOffsetTime;
			}
		}
		/// <summary>
		/// Brings moduleImage in line with the engine configuration, calibration and
		/// channel-control names, and sets configChanged when anything differs. The calibration
		/// array holds two numbers per channel: the gain multiplier at 2*i and the offset at 2*i+1.
		/// An input counts as active when any time slot of its enabled channel selects it; with
		/// slots {0,0,2,2} on a three-input channel, inputs 0 and 2 are active and input 1 is not.
		/// </summary>
		private void CheckUpdateModuleImage()
		{
			int i, j, k;
			Module_Engine.Configuration.AdcChannel theChan;
			bool changeActive;
			double[] modCal = daq.io.GetCurrentCalibration();

			moduleImage.configChanged = false;

			for(i=0;i<moduleImage.channelImages.Length;i++)
			{
				moduleImage.channelImages[i].gainMult = modCal[i*2+0];
				moduleImage.channelImages[i].gainOffset = modCal[i*2+1];

				// A channel is enabled for any mode other than Disabled. Disabling one clears
				// every input's active flag, so none of its inputs reach the signal list.
				changeActive = (daq.Config.AdcChannels[i].Mode != Module_Engine.AdcChannelMode.Disabled);
				if(changeActive != moduleImage.channelImages[i].isEnabled)
				{
					moduleImage.configChanged = true;
					moduleImage.channelImages[i].isEnabled=changeActive;
					if(!changeActive)
					{
						for(j=0;j<moduleImage.channelImages[i].inputImages.Length;j++)
						{
							moduleImage.channelImages[i].inputImages[j].isActive = false;
						}
					}
				}
				if(changeActive)
				{
					theChan = daq.Config.AdcChannels[i];
					// Copies the input chosen for each time slot. The channel image's timeSlots
					// array was sized from the same configuration in SetDaq, so the indexes line
					// up.
					for(k=0;k<moduleImage.channelImages[i].timeSlots.Length;k++)
					{
						if(moduleImage.channelImages[i].timeSlots[k] != theChan.TimeSlots[k].Input)
						{
							moduleImage.configChanged = true;
							moduleImage.channelImages[i].timeSlots[k] = theChan.TimeSlots[k].Input;
						}
					}
					for(j=0;j<moduleImage.channelImages[i].inputImages.Length;j++)
					{
						changeActive = false;
						for(k=0;k<theChan.TimeSlots.Length;k++)
						{
							if(moduleImage.channelImages[i].timeSlots[k] == j)
							{
								changeActive = true;
								break;
							}
						}
						if(changeActive != moduleImage.channelImages[i].inputImages[j].isActive)
						{
							moduleImage.configChanged = true;
							moduleImage.channelImages[i].inputImages[j].isActive = changeActive;
						}
						// Names typed in the channel controls also count as a configuration
						// change, so a rename rebuilds the signal list.
						if(moduleImage.channelImages[i].inputImages[j].userName != channelControls[i].InputUserName(j))
						{
							moduleImage.configChanged = true;
							moduleImage.channelImages[i].inputImages[j].userName = channelControls[i].InputUserName(j);
						}
					}
				}
			}

			// The signal list is rebuilt in two passes, first counting the active inputs to size
			// the array and then filling it in channel-then-input order. That order fixes the
			// signal numbers used by the decode map and the graph.
			if(moduleImage.configChanged)
			{
				int signalsCount = 0;
				for(i=0;i<moduleImage.channelImages.Length;i++)
				{
					if(moduleImage.channelImages[i].isEnabled)
					{
						for(j=0;j<moduleImage.channelImages[i].inputImages.Length;j++)
						{
							if(moduleImage.channelImages[i].inputImages[j].isActive)
							{
								signalsCount++;
							}
						}
					}
				}
				AnalogSignalList[] newSignalList = new AnalogSignalList[signalsCount];
				signalsCount = 0;
				for(i=0;i<moduleImage.channelImages.Length;i++)
				{
					if(moduleImage.channelImages[i].isEnabled)
					{
						for(j=0;j<moduleImage.channelImages[i].inputImages.Length;j++)
						{
							if(moduleImage.channelImages[i].inputImages[j].isActive)
							{
								// An existing entry for the same channel and input is carried
								// over, so its colour and the gains Start filled in survive a
								// rebuild. New entries start with zero gains until the next Start.
								bool isFound = false;
								for(int l=0;l<moduleImage.signalList.Length;l++)
								{
									if(moduleImage.signalList[l].chanNum==i && moduleImage.signalList[l].inputNum==j)
									{
										isFound = true;
										newSignalList[signalsCount] = moduleImage.signalList[l];
										break;
									}
								}
								if(!isFound)
								{
									newSignalList[signalsCount].chanNum = i;
									newSignalList[signalsCount].inputNum = j;
									// Colour bytes come from the input's position, and the byte
									// cast keeps only the low 8 bits. For channel 0 input 0, the
									// index is 1: red 255, green 400 becomes 144, blue 600 becomes
									// 88.
									int colourIndex = i * moduleImage.channelImages[i].inputImages.Length + j+1;
									byte red   = (byte)(colourIndex*200 + 55);
									byte green = (byte)((colourIndex+1)*200);
									byte blue  = (byte)((colourIndex+2)*200);
									newSignalList[signalsCount].dispColour = Color.FromArgb(red, green, blue);
								}
								newSignalList[signalsCount].userName = moduleImage.channelImages[i].inputImages[j].userName;
								signalsCount++;
							}
						}
					}
				}
				moduleImage.signalList = newSignalList;
			}
		}
		/// <summary>
		/// Sets the header label to "name (serial)" or just the serial, then enables buttons by
		/// module state. Stopped allows Run and Test, Running or DataReady allows Stop, and
		/// forceDisable suppresses both for a second after an action.
		/// </summary>
		public void RefreshButtonsIndicators(bool forceDisable)
		{
			string fullLabel;
			if(userName == "")
			{
				fullLabel = SerialString;
			}
			else
			{
				fullLabel = userName + " (" + SerialString + ")";
			}
			if(label.Text != fullLabel)
			{
				label.Text = fullLabel;
			}

			switch(daq.State)
			{
				case hsi.DaqState.Stopped:
					SetButtons(!forceDisable, false);
					break;
				case hsi.DaqState.Running:
				case hsi.DaqState.DataReady:
					SetButtons(false, !forceDisable);
					break;
				default:
					SetButtons(false, false);
					break;
			}
			// While the module's front button reads as pressed, the Focus button's colour flips on
			// every call, so it blinks at the timer rate.
			if(daq.FrontButtonState)
			{
				if(toolStripButMPing.BackColor == SystemColors.Control)
				{
					toolStripButMPing.BackColor = Color.CornflowerBlue;
				}
				else
				{
					toolStripButMPing.BackColor = SystemColors.Control;
				}
			}
			else
			{
				if(toolStripButMPing.BackColor != SystemColors.Control)
				{
					toolStripButMPing.BackColor = SystemColors.Control;
				}
			}

			// With power off, the label text changes and its background flips between yellow and
			// normal on each call, giving a blinking warning.
			if(daq.PowerState == false)
			{
				if(toolStripLabelPowerOn.Text != "Power Off !!!")
				{
					toolStripLabelPowerOn.Text = "Power Off !!!";
				}
				if(toolStripLabelPowerOn.BackColor == SystemColors.Control)
				{
					toolStripLabelPowerOn.BackColor = Color.Yellow;
				}
				else
				{
					toolStripLabelPowerOn.BackColor = SystemColors.Control;
				}
			}
			else
			{
				if(toolStripLabelPowerOn.Text != "Power On")
				{
					toolStripLabelPowerOn.Text = "Power On";
				}
				if(toolStripLabelPowerOn.BackColor != SystemColors.Control)
				{
					toolStripLabelPowerOn.BackColor = SystemColors.Control;
				}
			}
		}
		/// <summary>
		/// Marks the module as failed while power is off and runs one self test when power comes
		/// back. It turns the tree node red while failed or Undefined, and sets the status label
		/// text and tree icon for the current state.
		/// </summary>
		public void RefreshStatusIndicators()
		{
			if(daq.PowerState == false)
			{
				powerFailed = true;
			}
			else if(daq.PowerState == true && powerFailed == true)
			{
				// The self test runs only on the call where power is first seen back on, since
				// powerFailed is cleared right after it.
				daq.DeviceSelfTest();
				powerFailed = false;
			}
			if(daq.State == hsi.DaqState.Undefined || powerFailed==true)
			{
				if(dispNode.BackColor != Color.Red)
				{
					dispNode.BackColor = Color.Red;
				}
			}
			else
			{
				if(dispNode.BackColor != SystemColors.Window)
				{
					dispNode.BackColor = SystemColors.Window;
				}
			}

			// The label's Tag holds the last state shown. Each branch also compares the text and
			// icon index before assigning, so unchanged values are not written again.
			if(labelModStatus.Tag != (object)daq.State)
			{
				// Update New State Label etc...
				labelModStatus.Tag = daq.State;
				if(daq.State == hsi.DaqState.Stopped)
				{
					if(labelModStatus.Text != "Config.")
					{
						labelModStatus.Text = "Config.";
						labelModStatus.BackColor = SystemColors.Control;
					}
					// Image index 2 marks the stopped state. Index 1 is used for DataReady,
					// Running and Transferring, and index 0 for Undefined or any other state.
					if(dispNode.ImageIndex != 2)
					{
						dispNode.ImageIndex = 2;
						dispNode.SelectedImageIndex = dispNode.ImageIndex;
					}
				}
				else if(daq.State == hsi.DaqState.DataReady)
				{
					if(labelModStatus.Text != "Burst")
					{
						labelModStatus.Text = "Burst";
						labelModStatus.BackColor = SystemColors.Control;
					}
					if(dispNode.ImageIndex != 1)
					{
						dispNode.ImageIndex = 1;
						dispNode.SelectedImageIndex = dispNode.ImageIndex;
					}
				}
				else if(daq.State == hsi.DaqState.Running)
				{
					if(labelModStatus.Text != "Run")
					{
						labelModStatus.Text = "Run";
						labelModStatus.BackColor = SystemColors.Control;
					}
					if(dispNode.ImageIndex != 1)
					{
						dispNode.ImageIndex = 1;
						dispNode.SelectedImageIndex = dispNode.ImageIndex;					
					}
				}
				else if(daq.State == hsi.DaqState.Undefined)
				{
					if(labelModStatus.Text != "Error")
					{
						labelModStatus.Text = "Error";
						labelModStatus.BackColor = Color.Red;
					}
					if(dispNode.ImageIndex != 0)
					{
						dispNode.ImageIndex = 0;
						dispNode.SelectedImageIndex = dispNode.ImageIndex;
					}
				}
				else if(daq.State == hsi.DaqState.Transfering)
				{
					if(labelModStatus.Text != "Transfer")
					{
						labelModStatus.Text = "Transfer";
						labelModStatus.BackColor = SystemColors.Control;
					}
					if(dispNode.ImageIndex != 1)
					{
						dispNode.ImageIndex = 1;
						dispNode.SelectedImageIndex = dispNode.ImageIndex;
					}
				}
				else
				{
					if(labelModStatus.Text != "???")
					{
						labelModStatus.Text = "???";
						labelModStatus.BackColor = Color.Red;
					}
					if(dispNode.ImageIndex != 0)
					{
						dispNode.ImageIndex = 0;
						dispNode.SelectedImageIndex = dispNode.ImageIndex;
					}
				}
			}
		}
		/// <summary>
		/// Applies the requested run/stop enable states, with two overrides. While the shared sync
		/// unit is in any state other than stopped, Run and Test are disabled. Stop is enabled
		/// whenever the module state is Undefined, whatever the caller asked for. The Focus button
		/// is always enabled, and Reset is not touched here.
		/// </summary>
		private void SetButtons(bool start, bool stop)
		{
			Com.Ixtabex.CommonSettings comSet = Com.Ixtabex.CommonSettings.Instance;
			
			if(comSet.syncSettings.SyncState() != Com.Ixtabex.CommonSettings.SyncSettings.SyncStateEnum.syncStopped)
			{
				//start and stop are left to the sync unit when one is available
				start = false;
				stop = (ModState == hsi.DaqState.Undefined);
			}

			toolStripButMRun.Enabled = start;
			toolStripButMStop.Enabled = stop | (ModState == hsi.DaqState.Undefined);
			toolStripButMSelfTest.Enabled = start;
			toolStripButMPing.Enabled = true;
		}
		/// <summary>
		/// In Continuous mode the sample count is forced to 0 and greyed out; that assignment runs
		/// numSamplesUpDn_ValueChanged, which sets AcquisitionCyclesCount to 0. The log-file name
		/// widgets follow the log checkbox, and the start delay can be edited only with the Auto
		/// trigger (index 0).
		/// </summary>
		private void EnforceDisplayRules()
		{
			if(acqModeCombo.SelectedIndex == modModeBurstIndex)
			{
				numSamplesUpDn.Enabled = true;
				numSamplesLabel.Enabled = true;
			}
			else
			{
				if(acqModeCombo.SelectedIndex == modModeContIndex)
				{
					numSamplesUpDn.Value = 0;
					numSamplesUpDn.Enabled = false;
					numSamplesLabel.Enabled = false;
				}
			}
			logFileNameEdit.Enabled = logFileCheck.Checked;
			logFileNameBut.Enabled = logFileCheck.Checked;
			logFileNameLabel.Enabled = logFileCheck.Checked;
			acqDelayUpDn.Enabled = (trigModeCombo.SelectedIndex == 0);
			acqDelayLabel.Enabled = acqDelayUpDn.Enabled;
		}
		/// <summary>
		/// An index other than the two known ones leaves the engine's acquisition mode unchanged.
		/// </summary>
		private void acqModeCombo_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(acqModeCombo.SelectedIndex == modModeBurstIndex)
			{
				daq.Config.AcquisitionMode = Module_Engine.AcquisitionMode.Burst;
			}
			else if(acqModeCombo.SelectedIndex == modModeContIndex)
			{
				daq.Config.AcquisitionMode = Module_Engine.AcquisitionMode.Continuous;
			}
			EnforceDisplayRules();
		}
		/// <summary>
		/// Turns the rate into a period in ns, rounded to a multiple of the module's
		/// SamplePeriodResolution. For example, 3000 S/s gives 333333 ns, which becomes 333330 with
		/// a 10 ns resolution. The handler also scales the spinner step to the rate (10000 above
		/// 10000 S/s, then 1000, 100, 10, 1) and passes the new period to every channel control.
		/// </summary>
		private void acqRateUpDn_ValueChanged(object sender, System.EventArgs e)
		{
			int newSamplePeriod;
			newSamplePeriod = (int)Math.Round(((decimal)megaSS_to_SS*nanoToMicro)/acqRateUpDn.Value, 0);
			newSamplePeriod = (int)Math.Round((double)newSamplePeriod/(double)daq.Info.SamplePeriodResolution, 0)*daq.Info.SamplePeriodResolution;

			// At a rate of 1 S/s or below, none of the branches match and the previous increment
			// stays.
			if(acqRateUpDn.Value > 10000)
			{
				acqRateUpDn.Increment = 10000;
			}
			else if(acqRateUpDn.Value > nanoToMicro && acqRateUpDn.Value <= 10000)
			{
				acqRateUpDn.Increment = nanoToMicro;
			}
			else if(acqRateUpDn.Value > 100 && acqRateUpDn.Value <= nanoToMicro)
			{
				acqRateUpDn.Increment = 100;
			}
			else if(acqRateUpDn.Value > 10 && acqRateUpDn.Value <= 100)
			{
				acqRateUpDn.Increment = 10;
			}
			else if(acqRateUpDn.Value > 1 && acqRateUpDn.Value <= 10)
			{
				acqRateUpDn.Increment = 1;
			}

			daq.Config.SamplePeriod = newSamplePeriod;
			for(int i=0;i<channelControls.Length;i++)
			{
				channelControls[i].NewSettings(daq.Config.SamplePeriod);
			}
		}
		/// <summary>
		/// Leaving the control or releasing a key runs the same conversion, so the engine period
		/// follows the value shown.
		/// </summary>
		private void acqRateUpDn_Leave(object sender, System.EventArgs e)
		{
			acqRateUpDn_ValueChanged(sender, e);
		}
		private void acqRateUpDn_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			acqRateUpDn_ValueChanged(sender, e);
		}
		/// <summary>
		/// The engine counts whole cycles of all time slots, so the sample count is rounded up to a
		/// cycle count. With 4 slots, 1000 samples gives 250 cycles and 1001 gives 251.
		/// </summary>
		private void numSamplesUpDn_ValueChanged(object sender, System.EventArgs e)
		{
			int timeSlotCount = daq.Info.TimeSlotsCount;
			daq.Config.AcquisitionCyclesCount=((int)numSamplesUpDn.Value+timeSlotCount-1)/timeSlotCount;
		}
		private void numSamplesUpDn_Leave(object sender, System.EventArgs e)
		{
			numSamplesUpDn_ValueChanged(sender, e);
		}
		private void numSamplesUpDn_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			numSamplesUpDn_ValueChanged(sender, e);
		}
		private void trigModeCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Maps combo index 0, 1 and 2 to no trigger, external rising edge and external falling
			// edge; the order must match the items added in InitializeComponent.
			if(trigModeCombo.SelectedIndex == 0)
			{
				daq.Config.Trigger = Module_Engine.Configuration.TriggerType.None;
			}
			else if(trigModeCombo.SelectedIndex == 1)
			{
				daq.Config.Trigger = Module_Engine.Configuration.TriggerType.ExternalRaising;
			}
			else if(trigModeCombo.SelectedIndex == 2)
			{
				daq.Config.Trigger = Module_Engine.Configuration.TriggerType.ExternalFaling;
			}
			EnforceDisplayRules();
		}
		private void logFileCheck_CheckStateChanged(object sender, EventArgs e)
		{
			EnforceDisplayRules();
		}
		/// <summary>
		/// Lets the user pick or type a log file name that need not exist yet. The chosen path goes
		/// into the text box and is also passed to CommonSettings.SetDataDir.
		/// </summary>
		private void logFileNameBut_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog browseFoldersForm = new OpenFileDialog();

			Com.Ixtabex.CommonSettings commonSettings = Com.Ixtabex.CommonSettings.Instance;

			browseFoldersForm.InitialDirectory=commonSettings.DataDir;
			browseFoldersForm.CheckFileExists = false;
			browseFoldersForm.CheckPathExists = true;
			browseFoldersForm.Filter = commonSettings.BinaryFileFilter;
			if(browseFoldersForm.ShowDialog()==DialogResult.OK)
			{
				logFileNameEdit.Text=	browseFoldersForm.FileName;
				commonSettings.SetDataDir(browseFoldersForm.FileName);
			}
		}
		#endregion

		#region module function methods buttons and commands

		/// <summary>
		/// Fires when the configuration panel's visibility changes, but tests the visibility of the
		/// whole control, then forces a full refresh.
		/// </summary>
		private void panelConfig_VisibleChanged(object sender, System.EventArgs e)
		{
			if(this.Visible==true)
			{
				TimerTick(true);
			}
		}
		private void toolStripButMRun_Click(object sender, System.EventArgs e)
		{
			RequestAction(sender, ExternalActions.actStart);
		}
		private void toolStripButMStop_Click(object sender, System.EventArgs e)
		{
			RequestAction(sender, ExternalActions.actStop);
		}
		private void toolStripButMReset_Click(object sender, System.EventArgs e)
		{
			RequestAction(sender, ExternalActions.actReset);
		}
		private void toolStripButMSelfTest_Click(object sender, System.EventArgs e)
		{
			RequestAction(sender, ExternalActions.actTest);
		}
		private void toolStripButMPing_Click(object sender, System.EventArgs e)
		{
			RequestAction(sender, ExternalActions.actPing);
		}
		/// <summary>
		/// Actions that callers can request through IsRequestPossible and RequestAction; each is
		/// tied to one toolbar button whose enabled state decides whether it is allowed.
		/// </summary>
		public enum ExternalActions
		{
			actStart=0,
			actStop,
			actReset,
			actTest,
			actPing
		}

		/// <summary>
		/// Fetches data according to the module state and hands it to ProcessNewAcqData, whose
		/// result it returns. The DataReady state fetches nothing, so the result is false. Any
		/// exception is reported through the message delegate and also gives false.
		/// </summary>
		public bool DataUpdate()
		{
			hsi.IDaqData newData = null;

			try
			{
				switch(daq.State)
				{
					case hsi.DaqState.Stopped:
						newData = daq.GetData();
                        // When stopped with no pending acquired data, a single snapshot of current
                        // readings is kept for TimerTick to show as live values.
                        if(newData == null || newData.Count == 0)
						{
							this.lastMonitoredData = daq.GetCurrentData();
						}
						break;
					case hsi.DaqState.Running:
						newData = daq.GetData();
						break;
					case hsi.DaqState.Transfering:
						newData = daq.GetData();
						break;
					case hsi.DaqState.Undefined:
						if(messDelegate != null)
						{
							messDelegate(this, "Module Error:- " + UserName);
						}
						break;
				}
				return ProcessNewAcqData(newData);
			}
			catch(Exception ex)
			{
				if(messDelegate != null)
				{
					messDelegate(this, "Data Update:- " + ex.ToString());
				}
				return false;
            }
		}
		/// <summary>
		/// Describes the raw cycle layout. Each cycle holds two words of cycle number, then, for
		/// each time slot, one sample per enabled channel and one digital word when DIO input is
		/// on. With 2 enabled channels, 4 slots and DIO on, the cycle size is 2 + (2+1)*4 = 14
		/// words.
		/// </summary>
		private bool BuildDataDecodeMap(Module_Engine theDaq, AnalogSignalList[] theSignals, out int[][] theChanInputToSigMap, out int theCycleSize, out int theChanPerSlot, out int theDigOffset)
		{
			int i, j, k;
			int analogsCount = theDaq.io.Info.AnalogChannels.Count;
			int timeSlotsCount = theDaq.io.Info.TimeSlotsCount;
			hsi.IDaqConfig theConfig = theDaq.io.Config;

			if(theConfig.Dio.InputEnable == true)
			{
				theDigOffset = 1;
			}
			else
			{
				theDigOffset = 0;
			}

			// The map is indexed as [time slot][enabled-channel position] and holds the signal
			// index sampled there, or -1 when no signal in the list matches. Rows are sized for
			// every channel, but only the first theChanPerSlot columns are filled.
			theChanInputToSigMap = new int[timeSlotsCount][];
			for(i=0;i<timeSlotsCount;i++)
			{
				theChanInputToSigMap[i] = new int[analogsCount];
			}

			theChanPerSlot = 0;
			int lastUsedChannel = -1;
			for(i=0;i<analogsCount;i++)
			{
				if(theConfig.AnalogChannels[i].Mode != hsi.DaqAnalogChannelMode.Disabled)
				{
					// Counts only enabled channels, so the column index matches the order in which
					// the hardware packs samples within a slot.
					lastUsedChannel++;
					for(j=0;j<timeSlotsCount;j++)
					{
						int theInput = theConfig.AnalogChannels[i].TimeSlots[j].Input;
						int theSignalNum = -1;
						for(k=0;k<theSignals.Length;k++)
						{
							if(theSignals[k].chanNum == i && theSignals[k].inputNum==theInput)
							{
								theSignalNum = k;
								break;
							}
						}
						theChanInputToSigMap[j][lastUsedChannel] = theSignalNum;
					}
					theChanPerSlot++;
				}
			}
			theCycleSize=2+(theChanPerSlot+theDigOffset)*timeSlotsCount;

			return true;
		}
		/// <summary>
		/// Returns false for null or empty data, and before Start has set a positive cycle size.
		/// Otherwise it wraps the batch in a DataBlock_1_1 with everything needed to decode it
		/// offline, updates the cycle and gap counters, stores the last cycle's values in the
		/// module image, and appends the block to the log when logging is on.
		/// </summary>
		private bool ProcessNewAcqData(hsi.IDaqData theNewData)
		{
			if(theNewData == null)
			{
				return false;
			}

			int cyclesCount = theNewData.Count;
			if(cyclesCount == 0)
			{
				return false;
			}
			if(rawDataCycleSize <= 0)
			{
				return false;
			}

			DataBlock_1_1 dataBlock;
			dataBlock = new DataBlock_1_1(theNewData, this.daq);
			dataBlock.SerialString = serialString;
			dataBlock.UserName = userName;
			dataBlock.syncStartRef = syncStartRef;

			int numSignals = moduleImage.signalList.Length;
			dataBlock.signals = new DataBlock_1_1.SignalList[numSignals];
			int k;
			for(k=0;k<numSignals;k++)
			{
				dataBlock.signals[k].channelNum   = moduleImage.signalList[k].chanNum;
				dataBlock.signals[k].inputNum     = moduleImage.signalList[k].inputNum;
				dataBlock.signals[k].gainMult     = moduleImage.signalList[k].gainMult;
				dataBlock.signals[k].gainOffset   = moduleImage.signalList[k].gainOffset;
				// The nominal gain is looked up in the channel's gain table, using the gain index
				// chosen in the engine configuration.
				dataBlock.signals[k].nominalGain  = daq.Info.AdcChannels[dataBlock.signals[k].channelNum].Gains[daq.Config.AdcChannels[dataBlock.signals[k].channelNum].Gain].value_;
				dataBlock.signals[k].userName     = moduleImage.signalList[k].userName;
				dataBlock.signals[k].voltMax      = daq.Info.AdcChannels[dataBlock.signals[k].channelNum].voltageMax;
				dataBlock.signals[k].voltMin      = daq.Info.AdcChannels[dataBlock.signals[k].channelNum].voltageMin;
			}

			dataBlock.rawDataSignalDecodeMap = moduleImage.rawDataSignalDecodeMap;
			dataBlock.rawDataCycleSize = rawDataCycleSize;
			dataBlock.rawDataChanPerSlot = rawDataChanPerSlot;
			dataBlock.rawNumTimeSlots = daq.Info.TimeSlotsCount;
			dataBlock.rawDataDigOffset = rawDataDigOffset;
			dataBlock.dataStartOffsetTime = dataStartOffsetTime;

			// Each cycle begins with two 16-bit words forming a 32-bit counter, (word0 << 16) +
			// word1. A block starting lower than the previous block means the counter wrapped, so
			// 2^32 is added to the correction carried by this and later blocks.
			ulong thisBeginningCycleNumber = ((ulong)dataBlock.rawDataArray[0+0] << 16) + (ulong)dataBlock.rawDataArray[0+1];
			if(thisBeginningCycleNumber < lastBeginningCycleNumber)
			{
				cycleCountOverflowCorr += 0x100000000UL;
			}
			dataBlock.cycleCountOverflowCorr = cycleCountOverflowCorr;
			lastBeginningCycleNumber = thisBeginningCycleNumber;

			int ii, jj;
			ulong nextCycleNumber;
			int dumCycleCountsCorr;
			nextCycleNumber = lastCycleNumber;
			// Steps cycle by cycle and adds missing cycles to gapsCount. If the previous cycle was
			// 100 and the next is 103, the difference 103 - 100 - 1 adds 2 gaps; only positive
			// differences count.
			for(ii=0;ii<dataBlock.rawDataSize;ii+=dataBlock.rawDataCycleSize)
			{
				thisBeginningCycleNumber = ((ulong)dataBlock.rawDataArray[ii+0] << 16) + (ulong)dataBlock.rawDataArray[ii+1];
				dumCycleCountsCorr = (int)(thisBeginningCycleNumber-nextCycleNumber-1);
				if(dumCycleCountsCorr>0)
				{
					gapsCount += dumCycleCountsCorr;
				}
				nextCycleNumber = thisBeginningCycleNumber;
			}
			lastCycleNumber = nextCycleNumber;

			this.cyclesCount += dataBlock.rawDataSize/dataBlock.rawDataCycleSize;

			int[] inputsCount = null;
			dataBlock.InputPositions(ref inputsCount);
			// Offset of the last cycle in the block. Only that cycle is decoded for live display;
			// the full block goes to the log.
			int dumIndex = dataBlock.rawDataSize-dataBlock.rawDataCycleSize;

			for(jj=0;jj<dataBlock.rawNumTimeSlots;jj++)
			{
				for(ii=0;ii<dataBlock.rawDataChanPerSlot;ii++)
				{
					int dataIndex;
					double tempVal;
					int signalNum = dataBlock.rawDataSignalDecodeMap[jj][ii];
					int chanNum = dataBlock.signals[signalNum].channelNum;
					int inputNum = dataBlock.signals[signalNum].inputNum;

					// Sample position inside a cycle is 2 header words, plus (channels per slot +
					// digital word) for each earlier slot, plus the channel's position. With 2
					// channels, DIO on and slot 1, channel 1 is at 2 + 3*1 + 1 = 6.
					dataIndex = dumIndex + 2 + (dataBlock.rawDataChanPerSlot + dataBlock.rawDataDigOffset)*jj + ii;
					tempVal = dataBlock.rawDataArray[dataIndex];

					// Raw ADC counts become calibrated values as counts * gainMult + gainOffset,
					// using the gains Start copied from the module calibration.
					tempVal = tempVal * dataBlock.signals[signalNum].gainMult + dataBlock.signals[signalNum].gainOffset;

					moduleImage.channelImages[chanNum].inputImages[inputNum].lastValue = tempVal;

				}
				// The digital word follows the analog samples of its slot; bit b sets digital
				// input b. Each later slot overwrites the earlier one, so the last slot's word is
				// what remains.
				if(dataBlock.rawDataDigOffset==1)
				{
					ushort tempVal = dataBlock.rawDataArray[dumIndex+2+(dataBlock.rawDataChanPerSlot+dataBlock.rawDataDigOffset)*jj+dataBlock.rawDataChanPerSlot];
					for(int bb=0;bb<moduleImage.digitalInputs.Length;bb++)
					{
						moduleImage.digitalInputs[bb] = (((tempVal>>bb)&1)==1);
					}
				}
			}

			lastAcquisitionData = dataBlock;

			if(logFileCheck.Checked==true)
			{
				LogFileSave(this.lastAcquisitionData);
			}

			return true;
		}
		/// <summary>
		/// Draws whatever block ProcessNewAcqData stored last.
		/// </summary>
		public void DispLatestData()
		{
			module_graph.DispData(lastAcquisitionData);
		}
		public int CyclesCount
		{
			get
			{
				return cyclesCount;
			}
		}
		/// <summary>
		/// Integer arithmetic truncates before the result becomes a double, so 1 of 3 cycles
		/// reports 33. A zero cycle target, as in Continuous mode, reports 0.
		/// </summary>
		public double Percent
		{
			get
			{
				int totalCycles = daq.Config.AcquisitionCyclesCount;
				if(totalCycles==0)
				{
					return 0;
				}
				return 100*this.cyclesCount/totalCycles;
			}
		}
		public int GapsCount
		{
			get
			{
				return this.gapsCount;
			}
		}
		/// <summary>
		/// Share of missing cycles among all expected ones; the long multiply keeps 100 * gaps from
		/// overflowing int. For example, 5 gaps and 95 received cycles give 5.
		/// </summary>
		public double GapsPercent
		{
			get
			{
				if(cyclesCount==0)
				{
					return 0;
				}
				return 100L*this.gapsCount/(gapsCount+this.cyclesCount);
			}
		}
		
		/// <summary>
		/// Binds the control to one module and must run before any other use. It creates the engine
		/// wrapper, resets the device, and sets a default period of 100000 ns with digital input
		/// off. It then sizes the module image from the module's reported channels and binds the
		/// channel controls. Last, it loads the widgets; their change handlers write back into the
		/// engine configuration.
		/// </summary>
		public void SetDaq(hsi2.IEngine2 theEngine, string theSerialNum, TreeNode theDispNode, Com.Ixtabex.MessageForm.MessageDelegate newMmessDelegate)
		{
			messDelegate = newMmessDelegate;
			this.dispNode = theDispNode;
			this.engine = theEngine;
			this.serialString = theSerialNum;
			this.daq = new Module_Engine((hsi2.IDaqIo2)this.engine.CreateIo(this.serialString), messDelegate);
			daq.DeviceReset(false);
			/*Set Default mode stuff*/

			daq.Config.SamplePeriod = 100000;
			daq.Config.Dio.InputEnable = false;

			moduleImage = new ModuleImage();
			moduleImage.signalList = new AnalogSignalList[0];
			moduleImage.channelImages = new ChannelImage[daq.Info.AdcChannels.Length];
			moduleImage.digitalInputs = new bool[daq.Info.DioCount];

			int i;
			for (i=0;i<moduleImage.channelImages.Length;i++)
			{
				moduleImage.channelImages[i].chanNum = i;
				moduleImage.channelImages[i].isEnabled = false;
				moduleImage.channelImages[i].inputImages = new InputImage[daq.Info.AdcChannels[i].InputsCount];
				// Time slots start at -1, so the first CheckUpdateModuleImage sees every enabled
				// channel as changed and builds the signal list.
				moduleImage.channelImages[i].timeSlots   = new int[daq.Config.AdcChannels[i].TimeSlots.Length];

				int j;
				for(j=0;j<moduleImage.channelImages[i].inputImages.Length;j++)
				{
					moduleImage.channelImages[i].inputImages[j].inputNum = j;
					moduleImage.channelImages[i].inputImages[j].isActive = false;
				}
				for(j=0;j<moduleImage.channelImages[i].timeSlots.Length;j++)
				{
					moduleImage.channelImages[i].timeSlots[j] = -1;
				}
			}

			// The four designer channel controls serve the first four channels. Channels beyond
			// four get controls that are created but not placed on any panel. Controls for
			// channels the module lacks are removed from the components container.
			channelControls = new module_ADCchan[daq.Info.AdcChannels.Length];
			if(daq.Info.AdcChannels.Length > 0)
			{
				channelControls[0] = module_ADCchan0;
			}
			else
			{
				components.Remove(module_ADCchan0);
			}
			if(daq.Info.AdcChannels.Length > 1)
			{
				channelControls[1] = module_ADCchan1;
			}
			else
			{
				components.Remove(module_ADCchan1);
			}
			if(daq.Info.AdcChannels.Length > 2)
			{
				channelControls[2] = module_ADCchan2;
			}
			else
			{
				components.Remove(module_ADCchan2);
			}
			if(daq.Info.AdcChannels.Length > 3)
			{
				channelControls[3] = module_ADCchan3;
			}
			else
			{
				components.Remove(module_ADCchan3);
			}
			for(i=0;i<channelControls.Length;i++)
			{
				if(channelControls[i] == null)
				{
					channelControls[i] = new module_ADCchan();
				}
				channelControls[i].SetDaq(daq.Config.AdcChannels[i], daq.Info.AdcChannels[i]);
			}

			if(daq.Config.AcquisitionMode == Module_Engine.AcquisitionMode.Continuous)
			{
				acqModeCombo.SelectedIndex = modModeContIndex;
			}
			else if(daq.Config.AcquisitionMode == Module_Engine.AcquisitionMode.Burst)
			{
				acqModeCombo.SelectedIndex = modModeBurstIndex;
			}
			else
			{
				if(acqModeCombo.SelectedIndex != -1)
				{
					acqModeCombo.SelectedIndex = -1;
				}
			}
			acqRateUpDn.DecimalPlaces = 0;
			acqRateUpDn.ThousandsSeparator = true;

			// Rate limits come from the module's period limits, rate = 1 / (period / 1000) *
			// 1000000. Maximum is set before Value so the rate of the default period fits the
			// range, and setting Value runs the rate handler, which writes the period back rounded
			// to the resolution.
			acqRateUpDn.Maximum = Convert.ToDecimal(1.0/(daq.Info.SamplePeriodMin/nanoToMicro)*megaSS_to_SS);
			acqRateUpDn.Tag     = Convert.ToDecimal(1.0/(daq.Config.SamplePeriod/nanoToMicro)*megaSS_to_SS);
			acqRateUpDn.Value   = Convert.ToDecimal(1.0/(daq.Config.SamplePeriod/nanoToMicro)*megaSS_to_SS);
			acqRateUpDn.Minimum = Convert.ToDecimal(1.0/(daq.Info.SamplePeriodMax/nanoToMicro)*megaSS_to_SS);

			// Selecting the first trigger item runs its handler, which sets the engine trigger to
			// none. The log file name defaults to the serial number.
			trigModeCombo.SelectedIndex=0;
			logFileCheck.Checked=false;
			logFileNameEdit.Text= serialString;

			for(i=0;i<channelControls.Length;i++)
			{
				channelControls[i].NewSettings(daq.Config.SamplePeriod);
			}

			digitals.SetDaq(daq.Config.Dio, daq.Info.DioCount);
			module_graph.SetDaq(daq, messDelegate);

			modStatusListBuild(daq.Info);
			modInfoListBuild(daq.Info);
			EnforceDisplayRules();
		}
		/// <summary>
		/// Periodic refresh. It returns at once if a tick is already running. Within 1000 ms of an
		/// action it forces buttons and the configuration panel disabled. The image, monitored
		/// values and buttons are updated only when the control is visible, a full update is asked
		/// for, or the configuration changed; the graph and status list are refreshed only when
		/// shown or forced.
		/// </summary>
		public void TimerTick(bool updateAll)
		{
			lock(this)
			{
				if(inTimerTick)
				{
					return;
				}
				inTimerTick = true;
			}

			try
			{
				TimeSpan timeSinceModAction;
				DateTime curTime = System.DateTime.Now;
				timeSinceModAction = curTime.Subtract(moduleActionTime);
				bool forceDisable = (timeSinceModAction.TotalMilliseconds<1000);

				if(this.Visible==true || updateAll==true || moduleImage.configChanged==true)
				{
					CheckUpdateModuleImage();
                    hsi.IDaqAcquisitionCycleData tempData = null;
					// Takes the snapshot and clears the field under lock, so a snapshot stored by
					// DataUpdate at the same moment is applied once, by this tick or the next.
					lock(this)
					{
						tempData = lastMonitoredData;
						lastMonitoredData = null;
					}
					if(tempData != null)
					{
						int n;
						int[][] rawMonData;
						{
							// how many time slots?
							n = tempData.Count;
							// array mapping time slot to the values of the channels read in that slot
							rawMonData = new int[n][];
							// rawMonData[slot][k] holds the reading of the k-th enabled channel in
							// that slot, which is why dataIndex below counts only enabled
							// channels.
							for (n = 0; n < rawMonData.Length; n++)
								{
								hsi.IDaqTimeSlotData oneSlotData = tempData[n];
								hsi.IDaqAnalogChannelsData oneSlotChannelsData = oneSlotData.AnalogChannels;
								rawMonData[n] = new int[oneSlotChannelsData.Count];
								for (int k = 0; k < rawMonData[n].Length; k++)
								{
									rawMonData[n][k] = oneSlotChannelsData[k];
								}
							}
						}
						int i,j, inputNum;
						double tempVal;
						int dataIndex = -1;
						for(i=0;i<moduleImage.channelImages.Length;i++)
						{
							if(moduleImage.channelImages[i].isEnabled)
							{
								dataIndex++;
								for(j=0;j<moduleImage.channelImages[i].timeSlots.Length;j++)
								{
									// The channel's time-slot table names which input was read in
									// slot j, so the reading updates that input's last value after
									// calibration.
									inputNum = moduleImage.channelImages[i].timeSlots[j];
									// skip slots and channels that were not read back
									if ((j >= rawMonData.Length) || (dataIndex >= rawMonData[j].Length))
										continue;
									int monData = rawMonData[j][dataIndex];
									tempVal = monData;
									tempVal = tempVal * moduleImage.channelImages[i].gainMult + moduleImage.channelImages[i].gainOffset;
									moduleImage.channelImages[i].inputImages[inputNum].lastValue = tempVal;
								}
							}
						}
						// Digital inputs are taken from the first time slot only; when the
						// snapshot has none, all inputs show as off.
						if(tempData[0].DigitalInputs != null)
						{
							for(i=0;i<moduleImage.digitalInputs.Length; i++)
							{
								moduleImage.digitalInputs[i] = tempData[0].DigitalInputs[i];
							}
						}
						else
						{
							for(i=0;i<moduleImage.digitalInputs.Length; i++)
							{
								moduleImage.digitalInputs[i] = false;
							}
						}
					}
					RefreshButtonsIndicators(forceDisable);
				}
				RefreshStatusIndicators();
				// Configuration can be edited only while the module is stopped and no action
				// happened in the last second.
				panelConfig.Enabled = (daq.State == hsi.DaqState.Stopped && forceDisable==false);

				if(updateAll==true || moduleImage.configChanged==true || module_graph.Visible==true)
				{
					module_graph.TimerTick(ref moduleImage);
				}
				if(updateAll==true || moduleImage.configChanged==true || tabPageStatus.Visible==true)
				{
					modStatusListUpdate(daq.Config, daq.Info, moduleImage);
				}

				lock(this)
				{
					inTimerTick = false;
				}
			}
			catch(Exception ex)
			{
				if(messDelegate != null)
				{
					messDelegate(this, "TimerTick:-" + ex.ToString());
				}
				// After an exception the flag is cleared without the lock, so the next tick can
				// run again.
				inTimerTick = false;
			}
		}
		/// <summary>
		/// Lets callers check an action against the same button states that RequestAction tests.
		/// </summary>
		public bool IsRequestPossible(ExternalActions theAction)
		{
			if(theAction == ExternalActions.actStart)
			{
				return toolStripButMRun.Enabled;
			}
			else if(theAction == ExternalActions.actStop)
			{
				return toolStripButMStop.Enabled;
			}
			else if(theAction == ExternalActions.actReset)
			{
				return toolStripButMReset.Enabled;
			}
			else if(theAction == ExternalActions.actTest)
			{
				return toolStripButMSelfTest.Enabled;
			}
			else if(theAction == ExternalActions.actPing)
			{
				return toolStripButMPing.Enabled;
			}
			return false;
		}
		/// <summary>
		/// Carries out a toolbar or external action. It returns false when the action's button is
		/// disabled or the start check fails, and true once the action is issued. Run, Stop and
		/// Reset record the action time and run a tick so the buttons update at once.
		/// </summary>
		public bool RequestAction(object sender, ExternalActions theAction)
		{
			if(theAction == ExternalActions.actStart)
			{
				if(toolStripButMRun.Enabled == false)
				{
					return false;
				}
				// A non-empty reply lists every reason the start was refused, and the run does not
				// begin.
				string reply = ConfirmAcqStart();
				if(reply != "")
				{
					MessageBox.Show(reply, "Unable to start", MessageBoxButtons.OK, MessageBoxIcon.Stop);
					return false;
				}
				hsi.IExternalTrigger  theTrigger;
				switch(daq.Config.Trigger)
				{
					case Module_Engine.Configuration.TriggerType.None:
						// The sync reference for a start from this control is the current tick
						// count. External triggers are created by the engine with the edge chosen
						// in the configuration.
						Start(null, System.Environment.TickCount);
						break;
					case Module_Engine.Configuration.TriggerType.ExternalRaising:
						theTrigger = engine.CreateExternalTrigger();
						theTrigger.RisingEdge = true;
						Start(theTrigger, System.Environment.TickCount);
						break;
					case Module_Engine.Configuration.TriggerType.ExternalFaling:
						theTrigger = engine.CreateExternalTrigger();
						theTrigger.RisingEdge = false;
						Start(theTrigger, System.Environment.TickCount);
						break;
				}
				moduleActionTime = System.DateTime.Now;
				TimerTick(false);
				return true;
			}
			if(theAction == ExternalActions.actStop)
			{
				if(toolStripButMStop.Enabled == false)
				{
					return false;
				}
				daq.Stop(null);
				moduleActionTime = System.DateTime.Now;
				TimerTick(false);
				return true;
			}
			if(theAction == ExternalActions.actReset)
			{
				if(toolStripButMReset.Enabled == false)
				{
					return false;
				}
				// The action time is recorded even when the user answers No, so the buttons still
				// pause for a second.
				if(MessageBox.Show("Are you sure you want to reset the module ?", "Module Reset", MessageBoxButtons.YesNo, MessageBoxIcon.Question)==DialogResult.Yes)
				{
					DeviceReset(false);
				}
				moduleActionTime = System.DateTime.Now;
				TimerTick(false);
				return true;
			}
			if(theAction == ExternalActions.actTest)
			{
				if(toolStripButMSelfTest.Enabled == false)
				{
					return false;
				}
				try
				{
					// A passing test holds a wait cursor for one second before showing the result.
					// On failure, CheckLastError is used to show any error the engine reports;
					// when it throws nothing, the message says no errors were reported.
					if(daq.DeviceSelfTest() == true)
					{
						Cursor.Current = Cursors.WaitCursor;
						System.Threading.Thread.Sleep(1000);
						Cursor.Current =  Cursors.Default;
						MessageBox.Show("Self Test:- Passed OK", "Module Self Test Results");
					}
					else
					{
						try
						{
							engine.CheckLastError();
							MessageBox.Show("Self Test Fail !!!\nNo reported errors.", "Module Self Test Results");
						}
						catch(Exception ex)
						{
							MessageBox.Show("Self Test Fail !!!\nError: " + ex.ToString(), "Module Self Test Results");
						}
					}
					return true;
				}
				catch(Exception ex)
				{
					if(messDelegate != null)
					{
						messDelegate(this, "ModButton:-" + ex.ToString());
					}
					return false;
				}
			}
			if(theAction == ExternalActions.actPing)
			{
				if(toolStripButMPing.Enabled == false)
				{
					return false;
				}
				// Ping skips the tick and the action time, so buttons are not paused after it.
				daq.DevicePing();
				return true;
			}
			return false;
		}
		/// <summary>
		/// Collects every reason a start is not possible rather than stopping at the first. When
		/// logging is on it initialises the log file, creating or overwriting it, even if another
		/// check fails. A non-empty result begins with the module's display name.
		/// </summary>
		public string ConfirmAcqStart()
		{
			string retErrString = "";
			if(daq.PowerState == false)
			{
				retErrString +=	"Module power not connected\n";
			}
			if(daq.State != hsi.DaqState.Stopped)
			{
				retErrString +=	"Module not in Configuration mode\n";
			}
			if(daq.Config.AcquisitionMode==Module_Engine.AcquisitionMode.Burst && daq.Config.AcquisitionCyclesCount==0) 
			{
				retErrString +=	"Number of samples cannot be zero in Burst mode\n";
			}
			if(logFileCheck.Checked==true)
			{
				string errString = LogFileInit();
				if(errString != "")
				{
					retErrString +=	"Error initialising log file '" + errString + "'\n";
				}
			}
			if(retErrString != "")
			{
				retErrString = UserName + "\n" + retErrString + "\n";
			}
			return retErrString;
		}
		/// <summary>
		/// Applies acquisition settings from code and returns one line for each value the controls
		/// did not keep. The handlers are called directly because assigning an unchanged value
		/// raises no change event, and the engine configuration would otherwise not be refreshed.
		/// </summary>
		public string SetAcq(int theAcqMode, int theAcqRate, int theNumSamples, bool theLogFile, string theLogFileName)
		{
			string ret="";
			acqModeCombo.SelectedIndex = theAcqMode;
			acqModeCombo_SelectedIndexChanged(null, null);
			if(acqModeCombo.SelectedIndex!=theAcqMode)
			{
				ret += UserName + " - acquisition mode '" + acqModeCombo.Text +  "'\n";
			}
			// Assigning a rate outside the control's range throws from NumericUpDown, so callers
			// must pass a rate within the module's limits.
			acqRateUpDn.Value = theAcqRate;
			acqRateUpDn_Leave(null, null);
			if(acqRateUpDn.Value!=theAcqRate)
			{
				ret += UserName + " - acquisition rate '" + acqRateUpDn.Value.ToString() +  "'\n";
			}
			numSamplesUpDn.Value = theNumSamples;
			numSamplesUpDn_Leave(null, null);
			if(numSamplesUpDn.Value!=theNumSamples)
			{
				ret += UserName + " - number of samples '" + numSamplesUpDn.Value.ToString() +  "'\n";
			}
			logFileCheck.Checked = theLogFile;
			logFileCheck_CheckStateChanged(null, null);
			if(logFileCheck.Checked!=theLogFile)
			{
				ret += UserName + " - log to file \n";
			}
			// The file name is applied only when logging ends up enabled.
			if(logFileCheck.Checked == true)
			{
				logFileNameEdit.Text=theLogFileName;
				if(logFileNameEdit.Text != theLogFileName)
				{
					ret += UserName + " - log file name '" + logFileNameEdit.Text + "'\n";
				}
			}
			return ret;
		}
		/// <summary>
		/// Refreshes the image, resets cycle and gap counters, builds the decode map from the
		/// current signal list, and copies calibration into each signal. It then prepares the
		/// graph, records the sync reference and trigger offset, and starts the engine. Errors are
		/// reported and give false.
		/// </summary>
		public bool Start(hsi.ITrigger trigger, int theSyncStartRef)
		{
			try 
			{
				//make sure number samples and acq rate are correct and setups are valid
				//then start the module
				TimerTick(true);

				if(this.daq == null)
				{
					return false;
				}
			
				lastCycleNumber          = 0;
				lastBeginningCycleNumber = 0;
				cyclesCount              = 0;
				gapsCount                = 0;
				BuildDataDecodeMap(daq, moduleImage.signalList, out moduleImage.rawDataSignalDecodeMap, out rawDataCycleSize, out rawDataChanPerSlot, out rawDataDigOffset);

				double[] modCal = daq.io.GetCurrentCalibration();
				for(int i=0;i<moduleImage.signalList.Length;i++)
				{
					int chanNum = moduleImage.signalList[i].chanNum;
					// Only channels with both calibration numbers present get new gains; others
					// keep their previous values.
					if(chanNum>= 0 && chanNum*2 < modCal.Length)
					{
						moduleImage.signalList[i].gainMult = modCal[chanNum*2+0];
						moduleImage.signalList[i].gainOffset = modCal[chanNum*2+1];
					}
				}		
				module_graph.PrepareToRun(moduleImage.signalList);
				syncStartRef = theSyncStartRef;
				// Only offset triggers carry a start offset; it is stored in every data block and
				// added to the CSV time stamps.
				if(trigger is hsi2.IOffsetTrigger2)
				{
					dataStartOffsetTime = ((hsi2.IOffsetTrigger2)trigger).Offset2;
				}
				else
				{
					dataStartOffsetTime = 0;
				}
				daq.Start(trigger);
				return true;
			}
			catch(Exception ex)
			{
				if(messDelegate != null)
				{
					messDelegate(this, "Start:-" + ex.ToString());
				}
				return false;
			}
		}
		public bool Stop(hsi.ITrigger trigger)
		{
			try
			{
				daq.Stop(trigger);
				return true;
			}
			catch(Exception ex)
			{
				if(messDelegate != null)
				{
					messDelegate(this, "Stop:-" + ex.ToString());
				}
				return false;
			}
		}

		/// <summary>
		/// Clears the reentrancy flag before resetting, so the next TimerTick runs even if an
		/// earlier one was left marked as running.
		/// </summary>
		public void DeviceReset(bool reloadReset)
		{
			inTimerTick = false;
			daq.DeviceReset(reloadReset);
		}

		/// <summary>
		/// True when the module's tree node is checked; false when there is no tree node.
		/// </summary>
		public bool SyncSelected
		{
			get
			{
				if(dispNode==null)
				{
					return false;
				}
				return dispNode.Checked;
			}
		}
		public bool FrontButtonState
		{
			get
			{
				if(daq != null)
				{
					return daq.FrontButtonState;
				}
				return false;
			}
		}
		public bool HasModule
		{
			get
			{
				return daq != null;
			}
		}
        /// <summary>
        /// Reports Undefined until SetDaq has created the engine wrapper.
        /// </summary>
        public hsi.DaqState ModState
		{
			get
			{
				if(daq == null)
				{
					return hsi.DaqState.Undefined;
				}
				return daq.State;
			}
		}

		#endregion

		#region Status Display stuff
		/// <summary>
		/// Fills the Information tab with fixed module facts. A bipolar channel's range is shown as
		/// ±voltageMax, a unipolar one as 0 to +voltageMax.
		/// </summary>
		private void modInfoListBuild(Module_Engine.Information modInfo)
		{
			modInfoListView.Items.Clear();
			ListViewItem item = modInfoListView.Items.Add(" Module Type");
			item.SubItems.Add(modInfo.Type);
			item = modInfoListView.Items.Add(" Serial Number");
			item.SubItems.Add(this.SerialString);
			item = modInfoListView.Items.Add(" Max sample period");
			item.SubItems.Add(modInfo.SamplePeriodMax.ToString("N0") + " ns");
			item = modInfoListView.Items.Add(" Min sample period");
			item.SubItems.Add(modInfo.SamplePeriodMin.ToString("N0") + " ns");
			item = modInfoListView.Items.Add(" Sample period resolution");
			item.SubItems.Add(modInfo.SamplePeriodResolution.ToString("N0") + " ns");
			item = modInfoListView.Items.Add(" Number of time slots");
			item.SubItems.Add(modInfo.TimeSlotsCount.ToString("N0") + " slots");
			item = modInfoListView.Items.Add(" RAM buffer size");
			item.SubItems.Add(modInfo.BufferSize.ToString("N0") + " bytes");
			item = modInfoListView.Items.Add(" Analog input channels");
			item.SubItems.Add(modInfo.AdcChannels.Length.ToString("N0") + " channels");
			for(int i=0;i<modInfo.AdcChannels.Length;i++)
			{
				item = modInfoListView.Items.Add("         Analog channel #" + i.ToString("N0"));
				item = modInfoListView.Items.Add("                 Number of inputs");
				item.SubItems.Add(modInfo.AdcChannels[i].InputsCount.ToString("N0") + " inputs");
				item = modInfoListView.Items.Add("                 Voltage range");
				if(modInfo.AdcChannels[i].isBipolar)
				{
					item.SubItems.Add("-" + modInfo.AdcChannels[i].voltageMax.ToString("N0") + "...+" + modInfo.AdcChannels[i].voltageMax.ToString("N0") + " volts");
				}
				else
				{
					item.SubItems.Add("0...+" + modInfo.AdcChannels[i].voltageMax.ToString("N0") + " volts");
				}
				item = modInfoListView.Items.Add("                 Channel has filter");
				if(modInfo.AdcChannels[i].Filter)
				{
					item.SubItems.Add("Channel has filter");
				}
				else
				{
					item.SubItems.Add("No filter");
				}
			}
			item = modInfoListView.Items.Add(" Number of digital IO");
			item.SubItems.Add(modInfo.DioCount.ToString("N0"));

		}
		/// <summary>
		/// Splits the width, less 4 pixels, into two equal columns; integer division happens first,
		/// so a width of 820 gives columns of 408.
		/// </summary>
		private void modInfoListView_Resize(object sender, System.EventArgs e)
		{
			modInfoListView.Columns[0].Width = (int)Math.Floor((double)((modInfoListView.Width-4)/2));
			modInfoListView.Columns[1].Width = modInfoListView.Columns[0].Width;
		}
		/// <summary>
		/// Updates the second column of rows made by modStatusListBuild and relies on the same row
		/// order: a header, then for each channel one mode row followed by one row per input, then
		/// the digital row. Both must be built from the same module information.
		/// </summary>
		private void modStatusListUpdate(Module_Engine.Configuration thisModConfig, Module_Engine.Information thisModInfo, ModuleImage thisModImage)
		{
			int nextItem = 1;     //modStatusList[0] is the Analog master label

			for(int i=0;i<thisModInfo.AdcChannels.Length;i++)
			{
				if(thisModConfig.AdcChannels[i].Mode == Module_Engine.AdcChannelMode.Differential)
				{
					modStatusListView.Items[nextItem].SubItems[1].Text = "Differential";
				}
				else if(thisModConfig.AdcChannels[i].Mode == Module_Engine.AdcChannelMode.Disabled)
				{
					modStatusListView.Items[nextItem].SubItems[1].Text = "Disabled";
				}
				else if(thisModConfig.AdcChannels[i].Mode == Module_Engine.AdcChannelMode.SingleEnded)
				{
					modStatusListView.Items[nextItem].SubItems[1].Text = "Single Ended";
				}
				nextItem++;

				for(int j=0;j<thisModInfo.AdcChannels[i].InputsCount;j++)
				{
					if(thisModImage.channelImages[i].inputImages[j].isActive)
					{
						// Active inputs show their last calibrated value with three decimals;
						// inputs not chosen by any time slot show a placeholder.
						modStatusListView.Items[nextItem].SubItems[1].Text = thisModImage.channelImages[i].inputImages[j].lastValue.ToString("N3");
					}
					else
					{
						modStatusListView.Items[nextItem].SubItems[1].Text = "(not selected)";
					}
					nextItem++;
				}
			}
			if(thisModConfig.Dio.InputEnable)
			{
				modStatusListView.Items[nextItem].SubItems[1].Text="";
				// Shows each digital input as X (on) or O (off), with two extra spaces before
				// every group of four and four before every group of eight. Eight inputs read "X O
				// O O   O O O O ".
				for(int i=0;i<thisModImage.digitalInputs.Length;i++)
				{
					if(i%4==0 && i!=0)
					{
						modStatusListView.Items[nextItem].SubItems[1].Text+="  ";
					}
					if(i%8==0 && i!=0)
					{
						modStatusListView.Items[nextItem].SubItems[1].Text+="  ";
					}
					if(thisModImage.digitalInputs[i])
					{
						modStatusListView.Items[nextItem].SubItems[1].Text+="X ";
					}
					else
					{
						modStatusListView.Items[nextItem].SubItems[1].Text+="O ";
					}
				}
			}
			else
			{
				modStatusListView.Items[nextItem].SubItems[1].Text="(disabled)";
			}
			nextItem++;
		}
		/// <summary>
		/// Creates the rows that modStatusListUpdate fills in, with an empty second column for
		/// each.
		/// </summary>
		private void modStatusListBuild(Module_Engine.Information thisModInfo)
		{
			modStatusListView.Items.Clear();
			ListViewItem theItem;
			theItem = modStatusListView.Items.Add(" Analog Inputs");
			theItem.SubItems.Add("");
			for(int i=0;i<thisModInfo.AdcChannels.Length;i++)
			{
				theItem = modStatusListView.Items.Add("         Analog channel #" + i.ToString("N0"));
				theItem.SubItems.Add("");
				for(int j=0;j<thisModInfo.AdcChannels[i].InputsCount;j++)
				{
					theItem = modStatusListView.Items.Add("                 Input #" + j.ToString("N0"));
					theItem.SubItems.Add("");
				}
			}
			theItem = modStatusListView.Items.Add(" Digital inputs");
			theItem.SubItems.Add("");			
		}
		private void modStatusListView_Resize(object sender, System.EventArgs e)
		{
			modStatusListView.Columns[0].Width = (int)Math.Floor((double)((modStatusListView.Width-4)/2));
			modStatusListView.Columns[1].Width = modStatusListView.Columns[0].Width;
		}
		#endregion

		#region functions to load and save state to XML
		/// <summary>
		/// Writes one Module element keyed by SerialNum. Settings are saved as the text or value
		/// shown in each control, followed by each channel control's own XML under its ChannelNum
		/// and the digital control under DigitalNum 0. Errors are reported and return false.
		/// </summary>
		public bool SaveToXML(XmlDocument xDoc, XmlElement xRootElement)
		{
			try
			{
				XmlElement xModElem, xItemElem, xSubElem, xChMasterElem, xDigMasterElem, xDigElem;

				xModElem = (XmlElement)xRootElement.AppendChild(xDoc.CreateElement("Module"));
				xItemElem = (XmlElement)xModElem.AppendChild(xDoc.CreateElement("SerialNum"));
				xItemElem.InnerText  = SerialString;
				xItemElem = (XmlElement)xModElem.AppendChild(xDoc.CreateElement("UserName"));
				xItemElem.InnerText  = userName;

				xItemElem = (XmlElement)xModElem.AppendChild(xDoc.CreateElement("AcqMode"));
				xItemElem.InnerText = acqModeCombo.Text;
				xItemElem = (XmlElement)xModElem.AppendChild(xDoc.CreateElement("AcqRate"));
				xItemElem.InnerText = acqRateUpDn.Value.ToString();
				xItemElem = (XmlElement)xModElem.AppendChild(xDoc.CreateElement("AcqSamples"));
				xItemElem.InnerText = numSamplesUpDn.Value.ToString();
				xItemElem = (XmlElement)xModElem.AppendChild(xDoc.CreateElement("TrigType"));
				xItemElem.InnerText = trigModeCombo.Text;
				xItemElem = (XmlElement)xModElem.AppendChild(xDoc.CreateElement("LogToFile"));
				xItemElem.InnerText = logFileCheck.Checked.ToString();
				xItemElem = (XmlElement)xModElem.AppendChild(xDoc.CreateElement("LogFilName"));
				xItemElem.InnerText = logFileNameEdit.Text;
				xItemElem = (XmlElement)xModElem.AppendChild(xDoc.CreateElement("AcqDelay"));
				xItemElem.InnerText = acqDelayUpDn.Value.ToString();

				xChMasterElem = (XmlElement)xModElem.AppendChild(xDoc.CreateElement("Channels"));
				for(int i=0;i<channelControls.Length;i++)
				{
					xSubElem = (XmlElement)xChMasterElem.AppendChild(xDoc.CreateElement("Channel"));
					xItemElem = (XmlElement)xSubElem.AppendChild(xDoc.CreateElement("ChannelNum"));
					xItemElem.InnerText = i.ToString();
					channelControls[i].SaveToXML(xDoc, xSubElem);
				}

				xDigMasterElem = (XmlElement)xModElem.AppendChild(xDoc.CreateElement("Digitals"));
				xDigElem = (XmlElement)xDigMasterElem.AppendChild(xDoc.CreateElement("Digital"));
				xItemElem = (XmlElement)xDigElem.AppendChild(xDoc.CreateElement("DigitalNum"));
				xItemElem.InnerText = "0";
				digitals.SaveToXML(xDoc, xDigElem);
				
				return true;
			}
			catch(Exception ex)
			{
				if(messDelegate != null)
				{
					messDelegate(this, "SaveXML:-" + ex.ToString());
				}
				return false;
			}			
		}
		/// <summary>
		/// Finds the Module element whose SerialNum matches this module and returns false if none
		/// exists. A missing UserName clears the name, while other missing settings leave their
		/// controls unchanged. Setting each control raises its change handler, which pushes the
		/// value into the engine configuration.
		/// </summary>
		public bool LoadFromXML(XmlDocument xDoc, XmlElement xRootElement)
		{
			try
			{
				XmlNode theModNode;
				theModNode = xRootElement.SelectSingleNode("Module[SerialNum='" + SerialString +"']");
				if(theModNode != null)
				{
					XmlNode settingsNode, settingsNode2;
					settingsNode = theModNode.SelectSingleNode("UserName");
					if(settingsNode != null)
					{
						this.UserName = settingsNode.InnerText;
					}
					else
					{
						this.UserName = "";
					}
					settingsNode = theModNode.SelectSingleNode("AcqMode");
					if(settingsNode != null)
					{
						// The mode and trigger are restored by item text, which matches because
						// SaveToXML writes the combo's Text; text that matches no item leaves the
						// selection unchanged.
						acqModeCombo.SelectedItem = settingsNode.InnerText;
					}
					settingsNode = theModNode.SelectSingleNode("AcqRate");
					if(settingsNode != null)
					{
						acqRateUpDn.Value = (decimal)Convert.ToInt32(settingsNode.InnerText);
					}
					settingsNode = theModNode.SelectSingleNode("AcqSamples");
					if(settingsNode != null)
					{
						numSamplesUpDn.Value = Convert.ToInt32(settingsNode.InnerText);
					}
					settingsNode = theModNode.SelectSingleNode("TrigType");
					if(settingsNode != null)
					{
						trigModeCombo.SelectedItem = settingsNode.InnerText;
					}
					settingsNode = theModNode.SelectSingleNode("LogToFile");
					if(settingsNode != null)
					{
						logFileCheck.Checked = System.Convert.ToBoolean(settingsNode.InnerText);
					}
					settingsNode = theModNode.SelectSingleNode("LogFilName");
					if(settingsNode != null)
					{
						logFileNameEdit.Text = settingsNode.InnerText;
					}
					settingsNode = theModNode.SelectSingleNode("AcqDelay");
					if(settingsNode != null)
					{
						acqDelayUpDn.Value = (decimal)Convert.ToInt32(settingsNode.InnerText);
					}

					settingsNode = theModNode.SelectSingleNode("Channels");
					if(settingsNode != null)
					{
						for(int i=0;i<channelControls.Length;i++)
						{
							settingsNode2 = settingsNode.SelectSingleNode("Channel[ChannelNum='" + i.ToString("N0") + "']");
							if(settingsNode2 != null)
							{
								if(settingsNode2.GetType() == typeof(XmlElement))
								{
									channelControls[i].LoadFromXML(xDoc, (XmlElement)settingsNode2);
								}
							}
						}
					}
					settingsNode = theModNode.SelectSingleNode("Digitals");
					if(settingsNode != null)
					{
						settingsNode2 = settingsNode.SelectSingleNode("Digital[DigitalNum='0']");
						if(settingsNode2 != null)
						{
							if(settingsNode2.GetType() == typeof(XmlElement))
							{
								digitals.LoadFromXML(xDoc, (XmlElement)settingsNode2);
							}
						}
					}

					return true;
				}
				return false;
			}
			catch(Exception ex)
			{
				if(messDelegate != null)
				{
					messDelegate(this, "LoadXML:-" + ex.ToString());
				}
				return false;
			}			
		}
		#endregion

		#region Code to save data to a Log file
		/// <summary>
		/// Second record in a log file after the global header; version 1.1 marks the DataBlock_1_1
		/// format that follows.
		/// </summary>
		[Serializable]
		public struct ModuleHeader
		{
			public int  verNum1, verNum2;
			public string sNum, uNum;
			public ModuleHeader(int theVerNum1, int theVerNum2, string theSNum, string theUName)
			{
				this.verNum1 = theVerNum1;
				this.verNum2 = theVerNum2;
				this.sNum = theSNum;
				this.uNum = theUName;
			}
		}
		/// <summary>
		/// One serialized record for each batch of acquired data. It holds the raw words plus the
		/// decode map, layout sizes, signal calibration and time references, so the CSV export can
		/// decode it without the live module.
		/// </summary>
		[Serializable]
		public class DataBlock_1_1
		{
			public string SerialString;
			public string UserName;

			public DataBlock_1_1.SignalList[] signals;

			public ushort[] rawDataArray;
			public int[][] rawDataSignalDecodeMap;
			public int rawDataSize;
			public int rawDataCycleSize;
			public int rawDataChanPerSlot;
			public int rawNumTimeSlots;
			public int rawDataDigOffset;

			public int     usb_frame;
			public UInt32  pc_clock;
			public DateTime date;
			public int     syncStartRef;
			public ulong cycleCountOverflowCorr;
			public double dataStartOffsetTime;

			public int  time_slots_count;
			public int  sample_period;
			public int  adc_channels_count;
			public int[] adc_channel_numbers;
			public int[,] adc_channel_inputs;
			public bool dio;

			public DataBlock_1_1(hsi.IDaqData theData, Module_Engine theDaq)
			{
				this.rawDataArray = theData.GetRawData();
				this.rawDataSize = this.rawDataArray.Length;
				this.time_slots_count = theDaq.Info.TimeSlotsCount;
				this.sample_period = theDaq.Config.SamplePeriod;
				this.adc_channels_count = theData.AnalogChannelsCount;
				this.dio = theDaq.Config.Dio.InputEnable;
				this.adc_channel_numbers = new int[this.adc_channels_count];
				// For each channel, the input number sampled in each time slot, read from the data
				// rather than the current configuration.
				this.adc_channel_inputs  = new int[theData.AnalogChannelsCount, this.time_slots_count];

				hsi.ITime theTime;
				theTime = theData.StartTime;
				this.usb_frame = theTime.UsbFrame;
				this.pc_clock = theTime.PcClock;
				this.date = theTime.Date;

				for(int i=0;i<this.adc_channels_count;i++)
				{
					this.adc_channel_numbers[i] = theData.GetAnalogChannelNumber(i);
					for(int j=0;j<this.time_slots_count;j++)
					{
						this.adc_channel_inputs[i,j] = theData.GetAnalogChannelInput(i, j);
					}
				}
			}
			/// <summary>
			/// Counts the distinct inputs each channel samples across the time slots and stores
			/// them in inputsCounts. It returns the largest number of slots per distinct input, or
			/// the slot count when digital input is on. With 4 slots sampling inputs {0,1,0,1}, the
			/// count is 2 and the result is 4/2 = 2.
			/// </summary>
			public int InputPositions(ref int[] inputsCounts)
			{
				int maxInputs = 1;
				inputsCounts = new int[this.adc_channels_count];
				for(int i=0;i<this.adc_channels_count;i++)
				{
					int curInputs=0;
					bool[] validInputs = new bool[this.time_slots_count];
					int j, theInput;
					for(j=0;j<this.time_slots_count;j++)
					{
						theInput = this.adc_channel_inputs[i,j];
						if(validInputs[theInput]==false)
						{
							curInputs++;
							validInputs[theInput]=true;
						}
					}
					inputsCounts[i] = curInputs;
					int tempInputs = this.time_slots_count/curInputs;
					if(maxInputs < tempInputs)
					{
						maxInputs = tempInputs;
					}
				}
				if(this.dio==true)
				{
					maxInputs = this.time_slots_count;
				}
				return maxInputs;
			}
			[Serializable]
			public struct SignalList
			{
				public int    channelNum;
				public int    inputNum;
				public double gainMult;
				public double gainOffset;
				public int    nominalGain;
				public double voltMax;
				public double voltMin;

				public string userName;
			}
		}
		/// <summary>
		/// Live picture of the module shared by the control, the graph and the status list. Being a
		/// struct, copies share the arrays but not configChanged, which is why module_graph
		/// receives it by ref.
		/// </summary>
		public struct ModuleImage
		{
			public bool configChanged;
			public ChannelImage[] channelImages;
			public bool[] digitalInputs;
			public AnalogSignalList[] signalList;
			public int[][] rawDataSignalDecodeMap;
		}
		/// <summary>
		/// timeSlots holds the input read in each time slot, or -1 until the first
		/// CheckUpdateModuleImage.
		/// </summary>
		public struct ChannelImage
		{
			public int chanNum;
			public bool isEnabled;
			public double gainMult;
			public double gainOffset;
			public InputImage[] inputImages;
			public int[] timeSlots;
		}
		public struct InputImage
		{
			public int inputNum;
			public bool isActive;
			public double lastValue;
			public string userName;
		}
		/// <summary>
		/// Entry of the active-signal list; its position in the list is the signal number stored in
		/// the decode map and used for CSV column order.
		/// </summary>
		public struct AnalogSignalList
		{
			public int chanNum;
			public int inputNum;
			public double gainMult;
			public double gainOffset;
			public string userName;
			public Color dispColour;
		}
		/// <summary>
		/// One CSV cell per signal; hasData is cleared for each row so signals not sampled in a
		/// slot leave an empty cell.
		/// </summary>
		private struct DumSigStruct
		{
			public bool hasData;
			public double tempVal;
		}

		public string FullLogFileName
		{
			get
			{
				return fullLogFileName;
			}
		}
		/// <summary>
		/// The extension is the last four characters of the binary file filter; a filter ending in
		/// "*.bin" turns "run1" into "run1.bin". The file is created or overwritten and given the
		/// global header and a 1.1 module header. The method returns an empty string on success or
		/// the exception text on failure.
		/// </summary>
		public string LogFileInit()
		{
			try
			{
				Com.Ixtabex.CommonSettings commonSettings = Com.Ixtabex.CommonSettings.Instance;
				string tempFilt = commonSettings.BinaryFileFilter;

				fullLogFileName = Path.ChangeExtension(logFileNameEdit.Text, tempFilt.Substring(tempFilt.Length - 4));
				fullLogFileName = commonSettings.CheckAppendDataDir(fullLogFileName);

				System.IO.FileStream file = File.Create(fullLogFileName);
				BinaryFormatter bf = new BinaryFormatter();
				Com.Ixtabex.GlobalFileHeader globSurHdr = new Com.Ixtabex.GlobalFileHeader(Module_Base.ModType, Module_Base.ModVersion);
				bf.Serialize(file, globSurHdr);
				ModuleHeader hdr = new ModuleHeader(1, 1, this.SerialString, this.userName);
				bf.Serialize(file, hdr);
				file.Close();
				return "";
			}
			catch(Exception ex)
			{
				return ex.ToString();
			}
		}
		/// <summary>
		/// Reopens the file on every call and moves to its end, so each block is appended after the
		/// headers and earlier blocks. Any failure returns false without reporting.
		/// </summary>
		public bool LogFileSave(DataBlock_1_1 theDataBlock)
		{
			try
			{
				System.IO.Stream file;
				file = File.OpenWrite(fullLogFileName);
				file.Position = file.Length;
				BinaryFormatter bf = new BinaryFormatter();
				bf.Serialize(file, theDataBlock);
				file.Close();
				return true;
			}
			catch
			{
				return false;
			}
		}
		/// <summary>
		/// Resets the expected version first, so a failed or unknown header leaves every later
		/// reader returning false. Only module version 1 is recognised, and its header must read
		/// 1.1.
		/// </summary>
		public bool LogFileCheckModHeader(FileStream theBinaryStream, BinaryFormatter theFormatter, int theModVer)
		{
			try
			{
				this.expectedDataVer1 = -1;
				this.expectedDataVer2 = -1;
				if(theModVer == 1)
				{
					ModuleHeader thisHeader;
					thisHeader = (ModuleHeader)theFormatter.Deserialize(theBinaryStream);
					if(thisHeader.verNum1 == 1 && thisHeader.verNum2 == 1)
					{
						this.expectedDataVer1 = thisHeader.verNum1;
						this.expectedDataVer2 = thisHeader.verNum2;
						return true;
					}
					return false;
				}
				return false;
			}
			catch
			{
				return false;
			}
		}
		/// <summary>
		/// Reads the next data block from the stream, so that block is consumed, and returns its
		/// start date, USB frame and sync reference. The outputs hold -1 and MinValue when reading
		/// fails.
		/// </summary>
		public bool LogFileHeaderGetStartDate(FileStream theBinaryStream, BinaryFormatter theFormatter, out DateTime theStartDate, out int theUsbStartFrame, out int theSyncStartRef)
		{
			theUsbStartFrame = -1;
			theSyncStartRef = -1;
			theStartDate = DateTime.MinValue;
			try
			{
				if(this.expectedDataVer1 == 1 && this.expectedDataVer2 == 1)
				{
					DataBlock_1_1 dataBlock;
					dataBlock = (DataBlock_1_1)theFormatter.Deserialize(theBinaryStream);
					theUsbStartFrame = dataBlock.usb_frame;
					theStartDate = dataBlock.date;
					theSyncStartRef = dataBlock.syncStartRef;
					return true;
				}
				return false;
			}
			catch
			{
				return false;
			}
		}
		/// <summary>
		/// Reads one data block and writes the CSV title rows: start time, frame, sync reference,
		/// then rows of user name, serial, channel and input numbers repeated per counted input.
		/// Last comes the column title row with "Time (s)" and each signal's name, or "ADC c.i"
		/// when unnamed. The block is consumed from the stream.
		/// </summary>
		public bool LogFileHeaderToCSV(FileStream theBinaryStream, StreamWriter theCsvWriter, BinaryFormatter theFormatter, string listSep)
		{
			int i, j, k, l, m, n, o, p, q;
			try
			{
                if(this.expectedDataVer1 == 1 && this.expectedDataVer2 == 1)
				{
					DataBlock_1_1 dataBlock;
					dataBlock = (DataBlock_1_1)theFormatter.Deserialize(theBinaryStream);
					int[] inputsCounts = null;
					dataBlock.InputPositions(ref inputsCounts);
					theCsvWriter.WriteLine("Module file data");
					theCsvWriter.WriteLine("Start time" + listSep + dataBlock.date.ToShortDateString() + listSep + dataBlock.date.ToLongTimeString());
					theCsvWriter.WriteLine("Frame" + listSep + dataBlock.usb_frame.ToString());
                    theCsvWriter.WriteLine("Sync Start Ref" + listSep + dataBlock.syncStartRef.ToString());
					for(i = 0; i < dataBlock.adc_channels_count; i++)
					{
						for(j=0;j<inputsCounts[i];j++)
						{
							if(dataBlock.UserName != "")
							{
								theCsvWriter.Write(listSep + dataBlock.UserName);
							}
							else
							{
								theCsvWriter.Write(listSep);
							}
						}
					}
					theCsvWriter.WriteLine("");

					for(k = 0; k < dataBlock.adc_channels_count; k++)
					{
						for(l=0;l<inputsCounts[k];l++)
						{
							theCsvWriter.Write(listSep + dataBlock.SerialString);
						}
					}
					theCsvWriter.WriteLine("");
					for(m = 0; m < dataBlock.adc_channels_count; m++)
					{
						for(n=0;n<inputsCounts[m];n++)
						{
							theCsvWriter.Write(listSep + "Channel " + dataBlock.adc_channel_numbers[m].ToString());
						}
					}
					theCsvWriter.WriteLine("");
					for(o = 0; o < dataBlock.adc_channels_count; o++)
					{
						for(p=0;p<inputsCounts[o];p++)
						{
							theCsvWriter.Write(listSep + "Input " + dataBlock.adc_channel_inputs[o,p].ToString());
						}
					}
					theCsvWriter.WriteLine("");
					theCsvWriter.Write("Time (s)");
					for(q = 0; q < dataBlock.adc_channels_count; q++)
					{
						for(n=0;n<inputsCounts[q];n++)
						{
							int dumSignum = -1;
							// Keeps the last signal in the block that matches this channel and
							// input; a channel or input with no matching signal falls back to the
							// "ADC c.i" title.
							for(int h=0;h<dataBlock.signals.Length;h++)
							{
								if(dataBlock.signals[h].channelNum == dataBlock.adc_channel_numbers[q] && dataBlock.signals[h].inputNum == dataBlock.adc_channel_inputs[q,n])
								{
									dumSignum = h;
								}
							}
							if(dumSignum >= 0 && dataBlock.signals[dumSignum].userName != "")
							{
								theCsvWriter.Write(listSep + dataBlock.signals[dumSignum].userName);
							}
							else
							{
								theCsvWriter.Write(listSep + "ADC " + dataBlock.adc_channel_numbers[q].ToString() + "." + dataBlock.adc_channel_inputs[q,n].ToString());
							}
						}
					}
					if(dataBlock.dio)
					{
						theCsvWriter.Write(listSep + "Digital input");
					}
					theCsvWriter.WriteLine();
					return true;
				}
				return false;
			}
			catch
			{
				return false;
			}
		}
		/// <summary>
		/// Reads one data block and writes one CSV row per time slot of every cycle: the time, one
		/// cell per signal in signal-list order, and the digital word in hex when present.
		/// </summary>
		public bool LogFileDataToCSV(FileStream theBinaryStream, StreamWriter theCsvWriter, BinaryFormatter theFormatter, string listSep)
		{
			try
			{
                if(this.expectedDataVer1 == 1 && this.expectedDataVer2 == 1)
				{
					DataBlock_1_1 dataBlock;
					dataBlock = (DataBlock_1_1)theFormatter.Deserialize(theBinaryStream);
					int[] inputsCounts = null;
					DumSigStruct[] theDumSignals = new DumSigStruct[dataBlock.signals.Length];

					dataBlock.InputPositions(ref inputsCounts);
			
					ulong nextCycleNumber;
					// Cycle numbers include the block's wrap correction; a further 2^32 is added
					// when the counter wraps inside the block.
					nextCycleNumber = ((ulong)dataBlock.rawDataArray[0+0] << 16) + (ulong)dataBlock.rawDataArray[0+1] + dataBlock.cycleCountOverflowCorr;
					for(int ii=0;ii<dataBlock.rawDataSize;ii+=dataBlock.rawDataCycleSize)
					{
						ulong curCycleNumber;
						curCycleNumber = ((ulong)dataBlock.rawDataArray[ii+0] << 16) + (ulong)dataBlock.rawDataArray[ii+1] + dataBlock.cycleCountOverflowCorr;
						if(curCycleNumber < nextCycleNumber)
						{
							curCycleNumber += 0x100000000UL;
						}

						for(int jj=0;jj<dataBlock.rawNumTimeSlots;jj++)
						{
							double theTime;
							// Time in seconds from the cycle and slot: with a 100000 ns period and
							// 4 slots, cycle 10 slot 1 is (10*100000*4 + 100000)/1e9 = 0.0041 s.
							// The trigger offset is divided by 1000 before being added.
							theTime = ((double)curCycleNumber*dataBlock.sample_period*dataBlock.rawNumTimeSlots + (double)jj*dataBlock.sample_period)/1000000000.0;
							theTime += dataBlock.dataStartOffsetTime/1000.0;
							for(int dum=0; dum<theDumSignals.Length; dum++)
							{
								theDumSignals[dum].hasData  = false;
							}

							for(int ii2=0;ii2<dataBlock.rawDataChanPerSlot;ii2++)
							{
								int signalNum;
								int dataIndex;
								double tempVal;
								signalNum = dataBlock.rawDataSignalDecodeMap[jj][ii2];
								// Same sample layout as in ProcessNewAcqData: 2 header words, then
								// (channels per slot + digital word) per earlier slot, then the
								// channel position.
								dataIndex = ii + 2 + (dataBlock.rawDataChanPerSlot+dataBlock.rawDataDigOffset)*jj + ii2;
								tempVal = dataBlock.rawDataArray[dataIndex];

								tempVal = tempVal * dataBlock.signals[signalNum].gainMult + dataBlock.signals[signalNum].gainOffset;

								theDumSignals[signalNum].hasData  = true;
								theDumSignals[signalNum].tempVal  = tempVal;
							}
							theCsvWriter.Write(theTime.ToString("N5") + listSep);
							for(int dum=0; dum<theDumSignals.Length; dum++)
							{
								if(theDumSignals[dum].hasData)
								{
									theCsvWriter.Write(theDumSignals[dum].tempVal.ToString());
								}
								theCsvWriter.Write(listSep);
							}
							if(dataBlock.rawDataDigOffset==1)
							{
								ushort tempVal;
								tempVal = dataBlock.rawDataArray[ii+2+(dataBlock.rawDataChanPerSlot+dataBlock.rawDataDigOffset)*jj+dataBlock.rawDataChanPerSlot];
								theCsvWriter.Write(tempVal.ToString("X"));
							}
							theCsvWriter.WriteLine();
						}
						nextCycleNumber = curCycleNumber+1;
					}
					return true;
				}
				return false;
			}
			catch
			{
				return false;
			}
		}
		#endregion

		/// <summary>
		/// Attached to the graph's Load event in InitializeComponent; it does nothing.
		/// </summary>
		private void module_graph_Load(object sender, System.EventArgs e)
		{
		
		}

		private void toolBarModule_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
		
		}
	}
}
