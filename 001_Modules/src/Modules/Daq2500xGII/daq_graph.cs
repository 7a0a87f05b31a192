/*
 * Plots acquired voltage samples as one coloured polyline per signal over a labelled grid, with
 * trigger, voltage-range and time-base controls beside the plot. SetUp must run first: it records
 * the designer's prototype row positions, clears those rows, fills the rotary switches and replays
 * the edit handlers. PrepareToRun and UpdateDisplay then sync the per-signal rows and trigger list
 * with the decoder's signal description. DispData stores each data block and invalidates the
 * picture box, whose Paint handler calls DrawGraph. DrawGraph rebuilds the grid bitmap through
 * ReGenBackBit when size or settings change, then draws over a copy of it; both share the scale,
 * borders, visible area and pixel multipliers.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Modules;
using static Com.Ixtabex.MessageForm;

namespace Modules.Daq2500xGII
{
	public class daq_graph : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.PictureBox graphPictureBox;

		/// <summary>
		/// True only while the constructor runs, so the Resize fired by InitializeComponent setting
		/// Size does not draw before SetUp.
		/// </summary>
		private bool busyInitialising = true;
		
		// data for all signals and their screen controls
		private System.Windows.Forms.GroupBox signalsGroupGrp;
		private System.Windows.Forms.Panel signalsGroup;
		private System.Windows.Forms.CheckBox sig1Check;
		private System.Windows.Forms.TextBox sig1Edit;
		private System.Windows.Forms.CheckBox sig0Check;
		private System.Windows.Forms.TextBox sig0Edit;
		/// <summary>
		/// One entry per channel/input pair currently reported; its order sets the on-screen row
		/// order.
		/// </summary>
		private List<SigControl> sigControls = new List<SigControl>(0);

		// data for vertical controls
		private System.Windows.Forms.GroupBox VoltRangeGroup;
		private System.Windows.Forms.TextBox voltDivEdit;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox dcOffsetEdit;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label6;
		private SyncGraph.RotarySwitch voltDivRotSw;
		private System.Windows.Forms.TrackBar dcOffsetTrack;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.CheckBox voltRangeAutoCheck;

		// data for trigger controls
		private System.Windows.Forms.GroupBox TriggerGroup;
		private System.Windows.Forms.Label trigTypeLabel3;
		private System.Windows.Forms.Label trigTypeLabel2;
		private System.Windows.Forms.Label trigTypeLabel1;
		private System.Windows.Forms.TrackBar trigLevelTrack;
		private System.Windows.Forms.ComboBox trigChanCombo;
		private Com.Ixtabex.NumericEntryTextBox trigLevelEdit;
		private System.Windows.Forms.Label trigLevelLabel;
		private System.Windows.Forms.TrackBar trigTypeTrack;
		/// <summary>
		/// Positions of trigTypeTrack (range -1..1) mapped to trigger modes in
		/// trigTypeTrack_Scroll.
		/// </summary>
		private const int graphTrigTypeOffIndex = 0;
		private const int graphTrigTypeRisingIndex = 1;
		private const int graphTrigTypeFallingIndex = -1;

		/// <summary>
		/// Set by every control that changes scale or time base; DrawGraph then rebuilds the grid
		/// bitmap and clears it.
		/// </summary>
		private bool graphSettingsChanged = true;
		private System.Windows.Forms.GroupBox groupBox1;
		private SyncGraph.RotarySwitch rotSwTimeBase;
		private Com.Ixtabex.MessageForm.MessageDelegate messDelegate;
		
		private TrigSettings trigSettings;
		private module_daq2500xGII.DataBlock_1_1 daqData;
		/// <summary>
		/// Grid and axis labels only, rebuilt by ReGenBackBit; copied into graphBitmap at the start
		/// of every draw.
		/// </summary>
		private Bitmap backBitmap;
		private Bitmap graphBitmap;
		private Pen gridPen = new Pen(Color.FromArgb(127,0,0,0), 1.0f);
		private Brush textBrush = new SolidBrush(Color.Black);
		private Color clearColor = Color.FromArgb(0xff, 0xff, 0xff);
		/// <summary>
		/// The data block last drawn; Paint compares references with daqData to skip redraws when
		/// nothing new arrived.
		/// </summary>
		private module_daq2500xGII.DataBlock_1_1 oldAcquisitionData;
		private float oldgWidth;
		private float oldgHeight;
		/// <summary>
		/// Holds margins in pixels, not a rectangle: x0 left, y0 top, x1 right, y1 bottom. It
		/// shadows System.Drawing.Rectangle inside this class.
		/// </summary>
		private Rectangle borders;
		/// <summary>
		/// Height of the plot area in pixels, set in ReGenBackBit.
		/// </summary>
		private double visibleY;
		private double visibleX;
		/// <summary>
		/// Pixels per volt; 0 when the voltage span is zero.
		/// </summary>
		private double yM;
		/// <summary>
		/// Pixels per time unit of timeBase; 0 when timeBase is zero.
		/// </summary>
		private double xM;
		// These member vars are all related to the on-screen size and position data 
		private int sigNameEditWidth;
		private int sigNameEditTop;
		private int sigNameEditYSpace;
		private int sigNameEditLeft;
		private int sigNameCheckWidth;
		private int sigNameCheckLeft;

		// this struct remembers everything about the status of the controls
		private DAQScale scale = new DAQScale();
		// We need this because we mess with the actual display scale and text in inconvenient ways
		private double scaleDispTimeMult;
		private string scaleDispTimeUnits;
		private string scaleDispTimeFormat;
		/// <summary>
		/// Start of the last non-skipped draw, used for the 100 ms throttle.
		/// </summary>
		private DateTime lastTimeDraw = DateTime.Now;

		struct SigControl
		{
			public int chanNum;
			public int inputNum;
			public string userName;
			public double maxV;
			public double minV;
			public TextBox colourTextBox;
			public CheckBox graphingEnabled;
			public Pen pen;
			
			/// <summary>
			/// Gives the label shown in the trigger combo and the colour box, falling back to
			/// "Chan. n, Input m" when no user name is set.
			/// </summary>
			public override string ToString()
			{
				if((userName == null) || (userName == ""))
				{
					return "Chan. " + chanNum.ToString() + ", Input " + inputNum.ToString();
				}
				else
				{
					return userName;
				}
			}
		}

		/// <summary>
		/// Trigger state read by DrawGraph. TrigSignal is a copy of the combo's selected entry, and
		/// only its channel and input numbers are used.
		/// </summary>
		struct TrigSettings
		{
			public enum ModeType
			{
				Off = graphTrigTypeOffIndex, 
				Rising = graphTrigTypeRisingIndex, 
				/// <summary>
				/// Falling has its own value rather than the track position, so modes are set in
				/// trigTypeTrack_Scroll and not by casting the track value.
				/// </summary>
				Falling = 2
			}
			
			public ModeType Mode;
			public double Level;
			public SigControl TrigSignal;
		}

		/// <summary>
		/// Vertical and horizontal scale state. The screen shows ten divisions above and below the
		/// negated offset; e.g. setVDiv 0.5 and setOffset 2 give VoltMax 3, VoltMin -7, LY 10.
		/// </summary>
		struct DAQScale
		{
			public double timeBase;
			public double timeStep;
			public double autoVoltMin;
			public double autoVoltMax;
			public double maxVDiv;
			public double minVDiv;
			public double maxOffset;
			public double minOffset;
			public double setVDiv;
			public double setOffset;
			public double voltStep;
			// Required for text display
			public double yTextLeft;
			public double yTextRight;
			public double xTextTop;
			public double xTextBottom;

			public double VoltMax
			{
				get { return -setOffset + setVDiv * 10; }
			}
			public double VoltMin
			{
				get { return -setOffset - setVDiv * 10; }
			}
			public double LY
			{
				get { return this.VoltMax - this.VoltMin; }
			}
		}

		/// <summary>
		/// Plain margins container; see the borders field.
		/// </summary>
		struct Rectangle
		{
			public double x0;
			public double x1;
			public double y0;
			public double y1;
		}

		public daq_graph()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Defaults so the struct is usable before SetUp; SetUp sets the same values again.
			scale.timeBase = 10;
			scale.maxVDiv = 10;
			scale.minVDiv = 0.01f;
			scale.maxOffset = 10;
			scale.minOffset = -10;
			scale.setVDiv = 1;
			scale.setOffset = 0;
			scale.yTextLeft = 5;
			scale.yTextRight = 5;
			scale.xTextTop = 0;
			scale.xTextBottom = 5;

			this.busyInitialising = false;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.signalsGroupGrp = new System.Windows.Forms.GroupBox();
			this.signalsGroup = new System.Windows.Forms.Panel();
			this.sig1Check = new System.Windows.Forms.CheckBox();
			this.sig1Edit = new System.Windows.Forms.TextBox();
			this.sig0Check = new System.Windows.Forms.CheckBox();
			this.sig0Edit = new System.Windows.Forms.TextBox();
			this.VoltRangeGroup = new System.Windows.Forms.GroupBox();
			this.voltDivEdit = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.dcOffsetEdit = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.voltDivRotSw = new SyncGraph.RotarySwitch();
			this.dcOffsetTrack = new System.Windows.Forms.TrackBar();
			this.label7 = new System.Windows.Forms.Label();
			this.voltRangeAutoCheck = new System.Windows.Forms.CheckBox();
			this.TriggerGroup = new System.Windows.Forms.GroupBox();
			this.trigTypeLabel3 = new System.Windows.Forms.Label();
			this.trigTypeLabel2 = new System.Windows.Forms.Label();
			this.trigTypeLabel1 = new System.Windows.Forms.Label();
			this.trigLevelTrack = new System.Windows.Forms.TrackBar();
			this.trigChanCombo = new System.Windows.Forms.ComboBox();
			this.trigLevelEdit = new Com.Ixtabex.NumericEntryTextBox();
			this.trigLevelLabel = new System.Windows.Forms.Label();
			this.trigTypeTrack = new System.Windows.Forms.TrackBar();
			this.graphPictureBox = new System.Windows.Forms.PictureBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.rotSwTimeBase = new SyncGraph.RotarySwitch();
			this.signalsGroupGrp.SuspendLayout();
			this.signalsGroup.SuspendLayout();
			this.VoltRangeGroup.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dcOffsetTrack)).BeginInit();
			this.TriggerGroup.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trigLevelTrack)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trigTypeTrack)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.graphPictureBox)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// signalsGroupGrp
			// 
			this.signalsGroupGrp.Controls.Add(this.signalsGroup);
			this.signalsGroupGrp.Location = new System.Drawing.Point(3, 295);
			this.signalsGroupGrp.Name = "signalsGroupGrp";
			this.signalsGroupGrp.Size = new System.Drawing.Size(192, 117);
			this.signalsGroupGrp.TabIndex = 14;
			this.signalsGroupGrp.TabStop = false;
			this.signalsGroupGrp.Text = "Analog Inputs";
			// 
			// signalsGroup
			// 
			this.signalsGroup.AutoScroll = true;
			this.signalsGroup.Controls.Add(this.sig1Check);
			this.signalsGroup.Controls.Add(this.sig1Edit);
			this.signalsGroup.Controls.Add(this.sig0Check);
			this.signalsGroup.Controls.Add(this.sig0Edit);
			this.signalsGroup.Dock = System.Windows.Forms.DockStyle.Fill;
			this.signalsGroup.Location = new System.Drawing.Point(3, 16);
			this.signalsGroup.Name = "signalsGroup";
			this.signalsGroup.Size = new System.Drawing.Size(186, 98);
			this.signalsGroup.TabIndex = 10;
			// 
			// sig1Check
			// 
			this.sig1Check.Location = new System.Drawing.Point(148, 27);
			this.sig1Check.Name = "sig1Check";
			this.sig1Check.Size = new System.Drawing.Size(20, 24);
			this.sig1Check.TabIndex = 11;
			this.sig1Check.Text = "checkBox2";
			// 
			// sig1Edit
			// 
			this.sig1Edit.Enabled = false;
			this.sig1Edit.Location = new System.Drawing.Point(3, 27);
			this.sig1Edit.Name = "sig1Edit";
			this.sig1Edit.Size = new System.Drawing.Size(140, 20);
			this.sig1Edit.TabIndex = 10;
			this.sig1Edit.Text = "textBox2";
			// 
			// sig0Check
			// 
			this.sig0Check.Location = new System.Drawing.Point(148, 3);
			this.sig0Check.Name = "sig0Check";
			this.sig0Check.Size = new System.Drawing.Size(20, 24);
			this.sig0Check.TabIndex = 9;
			this.sig0Check.Text = "checkBox1";
			// 
			// sig0Edit
			// 
			this.sig0Edit.Enabled = false;
			this.sig0Edit.Location = new System.Drawing.Point(3, 3);
			this.sig0Edit.Name = "sig0Edit";
			this.sig0Edit.Size = new System.Drawing.Size(140, 20);
			this.sig0Edit.TabIndex = 8;
			this.sig0Edit.Text = "textBox1";
			// 
			// VoltRangeGroup
			// 
			this.VoltRangeGroup.Controls.Add(this.voltDivEdit);
			this.VoltRangeGroup.Controls.Add(this.label2);
			this.VoltRangeGroup.Controls.Add(this.dcOffsetEdit);
			this.VoltRangeGroup.Controls.Add(this.label1);
			this.VoltRangeGroup.Controls.Add(this.label6);
			this.VoltRangeGroup.Controls.Add(this.voltDivRotSw);
			this.VoltRangeGroup.Controls.Add(this.dcOffsetTrack);
			this.VoltRangeGroup.Controls.Add(this.label7);
			this.VoltRangeGroup.Controls.Add(this.voltRangeAutoCheck);
			this.VoltRangeGroup.Location = new System.Drawing.Point(3, 101);
			this.VoltRangeGroup.Name = "VoltRangeGroup";
			this.VoltRangeGroup.Size = new System.Drawing.Size(192, 92);
			this.VoltRangeGroup.TabIndex = 13;
			this.VoltRangeGroup.TabStop = false;
			this.VoltRangeGroup.Text = "Voltage Range";
			// 
			// voltDivEdit
			// 
			this.voltDivEdit.Location = new System.Drawing.Point(90, 22);
			this.voltDivEdit.Name = "voltDivEdit";
			this.voltDivEdit.Size = new System.Drawing.Size(50, 20);
			this.voltDivEdit.TabIndex = 10;
			this.voltDivEdit.Leave += new System.EventHandler(this.voltDivEdit_Leave);
			this.voltDivEdit.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.voltDivEdit_KeyPress);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(77, 25);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(16, 13);
			this.label2.TabIndex = 14;
			this.label2.Text = "<-";
			// 
			// dcOffsetEdit
			// 
			this.dcOffsetEdit.Location = new System.Drawing.Point(90, 68);
			this.dcOffsetEdit.Name = "dcOffsetEdit";
			this.dcOffsetEdit.Size = new System.Drawing.Size(50, 20);
			this.dcOffsetEdit.TabIndex = 9;
			this.dcOffsetEdit.Leave += new System.EventHandler(this.dcOffsetEdit_Leave);
			this.dcOffsetEdit.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.dcOffsetEdit_KeyPress);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(138, 71);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(16, 13);
			this.label1.TabIndex = 13;
			this.label1.Text = "->";
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(92, 8);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(38, 13);
			this.label6.TabIndex = 4;
			this.label6.Text = "V/Div.";
			// 
			// voltDivRotSw
			// 
			this.voltDivRotSw.BackColor = System.Drawing.SystemColors.Control;
			this.voltDivRotSw.BorderBot = false;
			this.voltDivRotSw.BorderLeft = false;
			this.voltDivRotSw.BorderRight = false;
			this.voltDivRotSw.BorderTop = false;
			this.voltDivRotSw.Location = new System.Drawing.Point(4, 16);
			this.voltDivRotSw.Name = "voltDivRotSw";
			this.voltDivRotSw.Size = new System.Drawing.Size(80, 51);
			this.voltDivRotSw.TabIndex = 12;
			this.voltDivRotSw.Changed += new SyncGraph.RotarySwitch.SwChangedEventHandler(this.voltDivRotSw_Changed);
			// 
			// dcOffsetTrack
			// 
			this.dcOffsetTrack.Location = new System.Drawing.Point(147, 8);
			this.dcOffsetTrack.Name = "dcOffsetTrack";
			this.dcOffsetTrack.Orientation = System.Windows.Forms.Orientation.Vertical;
			this.dcOffsetTrack.Size = new System.Drawing.Size(42, 80);
			this.dcOffsetTrack.TabIndex = 11;
			this.dcOffsetTrack.TickFrequency = 20;
			this.dcOffsetTrack.TickStyle = System.Windows.Forms.TickStyle.Both;
			this.dcOffsetTrack.Scroll += new System.EventHandler(this.dcOffsetTrack_Scroll);
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(92, 54);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(35, 13);
			this.label7.TabIndex = 6;
			this.label7.Text = "Offset";
			// 
			// voltRangeAutoCheck
			// 
			this.voltRangeAutoCheck.Location = new System.Drawing.Point(11, 73);
			this.voltRangeAutoCheck.Name = "voltRangeAutoCheck";
			this.voltRangeAutoCheck.Size = new System.Drawing.Size(55, 17);
			this.voltRangeAutoCheck.TabIndex = 0;
			this.voltRangeAutoCheck.Text = "Auto";
			this.voltRangeAutoCheck.CheckedChanged += new System.EventHandler(this.voltRangeAutoCheck_CheckedChanged);
			// 
			// TriggerGroup
			// 
			this.TriggerGroup.Controls.Add(this.trigTypeLabel3);
			this.TriggerGroup.Controls.Add(this.trigTypeLabel2);
			this.TriggerGroup.Controls.Add(this.trigTypeLabel1);
			this.TriggerGroup.Controls.Add(this.trigLevelTrack);
			this.TriggerGroup.Controls.Add(this.trigChanCombo);
			this.TriggerGroup.Controls.Add(this.trigLevelEdit);
			this.TriggerGroup.Controls.Add(this.trigLevelLabel);
			this.TriggerGroup.Controls.Add(this.trigTypeTrack);
			this.TriggerGroup.Location = new System.Drawing.Point(3, 3);
			this.TriggerGroup.Name = "TriggerGroup";
			this.TriggerGroup.Size = new System.Drawing.Size(192, 92);
			this.TriggerGroup.TabIndex = 12;
			this.TriggerGroup.TabStop = false;
			this.TriggerGroup.Text = "Trigger";
			// 
			// trigTypeLabel3
			// 
			this.trigTypeLabel3.AutoSize = true;
			this.trigTypeLabel3.Location = new System.Drawing.Point(6, 68);
			this.trigTypeLabel3.Name = "trigTypeLabel3";
			this.trigTypeLabel3.Size = new System.Drawing.Size(37, 13);
			this.trigTypeLabel3.TabIndex = 14;
			this.trigTypeLabel3.Text = "Falling";
			// 
			// trigTypeLabel2
			// 
			this.trigTypeLabel2.AutoSize = true;
			this.trigTypeLabel2.Location = new System.Drawing.Point(6, 56);
			this.trigTypeLabel2.Name = "trigTypeLabel2";
			this.trigTypeLabel2.Size = new System.Drawing.Size(29, 13);
			this.trigTypeLabel2.TabIndex = 13;
			this.trigTypeLabel2.Text = "Auto";
			// 
			// trigTypeLabel1
			// 
			this.trigTypeLabel1.AutoSize = true;
			this.trigTypeLabel1.Location = new System.Drawing.Point(6, 44);
			this.trigTypeLabel1.Name = "trigTypeLabel1";
			this.trigTypeLabel1.Size = new System.Drawing.Size(36, 13);
			this.trigTypeLabel1.TabIndex = 12;
			this.trigTypeLabel1.Text = "Rising";
			// 
			// trigLevelTrack
			// 
			this.trigLevelTrack.Location = new System.Drawing.Point(146, 8);
			this.trigLevelTrack.Margin = new System.Windows.Forms.Padding(0);
			this.trigLevelTrack.Maximum = 100;
			this.trigLevelTrack.Minimum = -100;
			this.trigLevelTrack.Name = "trigLevelTrack";
			this.trigLevelTrack.Orientation = System.Windows.Forms.Orientation.Vertical;
			this.trigLevelTrack.Size = new System.Drawing.Size(42, 80);
			this.trigLevelTrack.TabIndex = 10;
			this.trigLevelTrack.TickFrequency = 20;
			this.trigLevelTrack.TickStyle = System.Windows.Forms.TickStyle.Both;
			this.trigLevelTrack.Scroll += new System.EventHandler(this.trigLevelTrack_Scroll);
			// 
			// trigChanCombo
			// 
			this.trigChanCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.trigChanCombo.Location = new System.Drawing.Point(11, 19);
			this.trigChanCombo.Name = "trigChanCombo";
			this.trigChanCombo.Size = new System.Drawing.Size(130, 21);
			this.trigChanCombo.TabIndex = 5;
			this.trigChanCombo.SelectedIndexChanged += new System.EventHandler(this.trigChanCombo_SelectedIndexChanged_1);
			// 
			// trigLevelEdit
			// 
			this.trigLevelEdit.AllowNegative = true;
			this.trigLevelEdit.FloatingPoint = true;
			this.trigLevelEdit.Location = new System.Drawing.Point(96, 66);
			this.trigLevelEdit.Name = "trigLevelEdit";
			this.trigLevelEdit.Size = new System.Drawing.Size(50, 20);
			this.trigLevelEdit.TabIndex = 3;
			this.trigLevelEdit.Text = "textBox1";
			this.trigLevelEdit.Leave += new System.EventHandler(this.trigLevelEdit_Leave);
			this.trigLevelEdit.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.trigLevelEdit_KeyPress);
			// 
			// trigLevelLabel
			// 
			this.trigLevelLabel.Location = new System.Drawing.Point(98, 52);
			this.trigLevelLabel.Name = "trigLevelLabel";
			this.trigLevelLabel.Size = new System.Drawing.Size(51, 15);
			this.trigLevelLabel.TabIndex = 2;
			this.trigLevelLabel.Text = "Trig Lev.";
			// 
			// trigTypeTrack
			// 
			this.trigTypeTrack.LargeChange = 1;
			this.trigTypeTrack.Location = new System.Drawing.Point(42, 37);
			this.trigTypeTrack.Margin = new System.Windows.Forms.Padding(0);
			this.trigTypeTrack.Maximum = 1;
			this.trigTypeTrack.Minimum = -1;
			this.trigTypeTrack.Name = "trigTypeTrack";
			this.trigTypeTrack.Orientation = System.Windows.Forms.Orientation.Vertical;
			this.trigTypeTrack.Size = new System.Drawing.Size(42, 51);
			this.trigTypeTrack.TabIndex = 11;
			this.trigTypeTrack.TickStyle = System.Windows.Forms.TickStyle.Both;
			this.trigTypeTrack.Scroll += new System.EventHandler(this.trigTypeTrack_Scroll);
			// 
			// graphPictureBox
			// 
			this.graphPictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.graphPictureBox.Location = new System.Drawing.Point(199, 7);
			this.graphPictureBox.Name = "graphPictureBox";
			this.graphPictureBox.Size = new System.Drawing.Size(271, 405);
			this.graphPictureBox.TabIndex = 15;
			this.graphPictureBox.TabStop = false;
			this.graphPictureBox.Paint += new System.Windows.Forms.PaintEventHandler(this.graphPictureBox_Paint);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.rotSwTimeBase);
			this.groupBox1.Location = new System.Drawing.Point(3, 197);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(192, 92);
			this.groupBox1.TabIndex = 16;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Time Base";
			// 
			// rotSwTimeBase
			// 
			this.rotSwTimeBase.BackColor = System.Drawing.SystemColors.Control;
			this.rotSwTimeBase.BorderBot = false;
			this.rotSwTimeBase.BorderLeft = false;
			this.rotSwTimeBase.BorderRight = false;
			this.rotSwTimeBase.BorderTop = false;
			this.rotSwTimeBase.Location = new System.Drawing.Point(2, 12);
			this.rotSwTimeBase.Name = "rotSwTimeBase";
			this.rotSwTimeBase.Size = new System.Drawing.Size(131, 76);
			this.rotSwTimeBase.TabIndex = 11;
			this.rotSwTimeBase.Changed += new SyncGraph.RotarySwitch.SwChangedEventHandler(this.rotSwTimeBase_Changed);
			// 
			// daq_graph
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6, 13);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.graphPictureBox);
			this.Controls.Add(this.signalsGroupGrp);
			this.Controls.Add(this.VoltRangeGroup);
			this.Controls.Add(this.TriggerGroup);
			this.Name = "daq_graph";
			this.Size = new System.Drawing.Size(473, 417);
			this.VisibleChanged += new System.EventHandler(this.daq_graph_VisibleChanged);
			this.Resize += new System.EventHandler(this.daq_graph_Resize);
			this.signalsGroupGrp.ResumeLayout(false);
			this.signalsGroup.ResumeLayout(false);
			this.signalsGroup.PerformLayout();
			this.VoltRangeGroup.ResumeLayout(false);
			this.VoltRangeGroup.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.dcOffsetTrack)).EndInit();
			this.TriggerGroup.ResumeLayout(false);
			this.TriggerGroup.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.trigLevelTrack)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trigTypeTrack)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.graphPictureBox)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Matches the decoder's signals to sigControls by channel and input number. Known entries
		/// get refreshed names and limits, new ones get a colour box, checkbox and trigger-combo
		/// item, and vanished ones are removed from all three. Rows are then restacked and the auto
		/// voltage limits recomputed.
		/// </summary>
		private void SyncSigList(module_daq2500xGII.DecodeDataStruct theSignals)
		{
			int found;
			int i;
			int j;
			SigControl s;
			SigControl s2;
			int seed;
			byte rr;
			byte gg;
			byte bb;

			// Ensure all signals appear in our list
			for(i = 0; i < theSignals.signals.Count; i++)
			{
				found = -1;
				for(j = 0; j < sigControls.Count; j++)
				{
					// SigControl is a struct, so this is a copy; the write back to sigControls[j]
					// below is what keeps the update.
					s = (SigControl)sigControls[j];
					if(	(s.chanNum == theSignals.signals[i].ChannelNum) &&
						(s.inputNum == theSignals.signals[i].InputNum))
					{
						found = j;
						s.userName = theSignals.signals[i].UserName;
						s.maxV = theSignals.signals[i].VoltMax;
						s.minV = theSignals.signals[i].VoltMin;
						sigControls[j] = s;
						break;
					}
				}
				if(found < 0)
				{
					s2 = new SigControl();
					s2.chanNum = theSignals.signals[i].ChannelNum;
					s2.inputNum = theSignals.signals[i].InputNum;
					s2.userName = theSignals.signals[i].UserName;
					// Colour is derived from channel and input; the byte casts wrap modulo 256 in
					// the default unchecked context. Channel 0 input 0 gives seed 1, so red 255,
					// green 400 wraps to 144, blue 600 wraps to 88.
					seed = s2.chanNum * 4 + s2.inputNum + 1;
					rr = (byte)(seed * 200 + 55);
					gg = (byte)((seed + 1) * 200);
					bb = (byte)((seed + 2) * 200);
					s2.pen = new Pen(Color.FromArgb(rr, gg, bb), 1);
					s2.maxV = theSignals.signals[i].VoltMax;
					s2.minV = theSignals.signals[i].VoltMin;
					s2.graphingEnabled = new CheckBox();
					s2.graphingEnabled.Checked = true;
					s2.graphingEnabled.Text = "";
					// Width and left come from the prototype rows captured in SetUp, so SetUp must
					// have run first.
					s2.graphingEnabled.Width = sigNameCheckWidth;
					s2.graphingEnabled.Left = sigNameCheckLeft;
					this.signalsGroup.Controls.Add(s2.graphingEnabled);
					s2.colourTextBox = new TextBox();
					s2.colourTextBox.Text = s2.ToString();
					s2.colourTextBox.Width = sigNameEditWidth;
					s2.colourTextBox.Left = sigNameEditLeft;
					s2.colourTextBox.ReadOnly = true;
					s2.colourTextBox.BackColor = s2.pen.Color;
					this.signalsGroup.Controls.Add(s2.colourTextBox);
					sigControls.Add(s2);
					this.trigChanCombo.Items.Add(s2);
					// Selects the first signal for triggering as soon as one exists, so
					// trigSettings.TrigSignal gets set through the selection handler.
					if(trigChanCombo.SelectedItem == null)
					{
						trigChanCombo.SelectedItem = trigChanCombo.Items[0];
					}
				}
			}
			// Delete obsolete signals
			for(i = 0; i < sigControls.Count; i++)
			{
				found = -1;
				for(j = 0; j < theSignals.signals.Count; j++)
				{
					if(	(((SigControl)sigControls[i]).chanNum == theSignals.signals[j].ChannelNum) &&
						(((SigControl)sigControls[i]).inputNum == theSignals.signals[j].InputNum))
					{
						found = j;
						break;
					}
				}
				if(found < 0)
				{
					this.signalsGroup.Controls.Remove(((SigControl)sigControls[i]).colourTextBox);
					this.signalsGroup.Controls.Remove(((SigControl)sigControls[i]).graphingEnabled);
					this.trigChanCombo.Items.Remove(((SigControl)sigControls[i]));
					sigControls.RemoveAt(i);
					// Step back so the element shifted into slot i by RemoveAt is checked too.
					i--;
				}
			}
			// intelligently adjust max and min for user
			double maxMax = Double.MinValue;
			double minMin = Double.MaxValue;
			// Restacks rows at the prototype spacing; the checkbox sits one pixel above its text
			// box, matching the designer's prototype rows.
			for(i = 0; i < sigControls.Count; i++)
			{
				((SigControl)sigControls[i]).colourTextBox.Top = 
					sigNameEditTop + sigNameEditYSpace * i;
				((SigControl)sigControls[i]).graphingEnabled.Top = 
					sigNameEditTop + sigNameEditYSpace * i - 1;
				if(maxMax < ((SigControl)sigControls[i]).maxV)
				{
					maxMax = ((SigControl)sigControls[i]).maxV;
				}
				if(minMin > ((SigControl)sigControls[i]).minV)
				{
					minMin = ((SigControl)sigControls[i]).minV;
				}
			}
			// With no signals the limits stay at Double.MinValue and Double.MaxValue.
			scale.autoVoltMax = maxMax;
			scale.autoVoltMin = minMin;
			// Replays the Auto checkbox handler so an active auto range follows the new limits.
			voltRangeAutoCheck_CheckedChanged(null, null);
			ReCalcSigGroupBoxSize(sigControls);

		}

		// This is how the DaqWmi object gets data used to display stuff
		public void PrepareToRun(module_daq2500xGII.DecodeDataStruct theSignals)
		{
			// Same limit scan as at the end of SyncSigList, then the auto range is applied again.
			SyncSigList(theSignals);
			double maxMax = Double.MinValue;
			double minMin = Double.MaxValue;
			for(int i = 0; i < sigControls.Count; i++)
			{
				if(maxMax < sigControls[i].maxV)
				{
					maxMax = sigControls[i].maxV;
				}
				if(minMin > sigControls[i].minV)
				{
					minMin = sigControls[i].minV;
				}
			}
			scale.autoVoltMax = maxMax;
			scale.autoVoltMin = minMin;
			voltRangeAutoCheck_CheckedChanged(null, null);
		}

		/// <summary>
		/// Must be called before data arrives: later methods depend on the captured layout, scale
		/// defaults and switch marks set here.
		/// </summary>
		public void SetUp(MessageDelegate newMmessDelegate)
		{
			// user owns the command delegate during this time !!!
			this.messDelegate = newMmessDelegate;

			// capture from the individual sig controls we use as prototypes
			sigNameEditWidth = this.sig0Edit.Width;
			sigNameEditTop = this.sig0Edit.Top;
			// Row pitch from the two designer rows; 27 - 3 gives 24 pixels with the designer
			// layout.
			sigNameEditYSpace = this.sig1Edit.Top - this.sig0Edit.Top;
			sigNameEditLeft = this.sig0Edit.Left;
			sigNameCheckWidth = this.sig0Check.Width;
			sigNameCheckLeft = this.sig0Check.Left;

			// Removes the designer prototype rows; real rows are created by SyncSigList.
			this.signalsGroup.Controls.Clear();

			this.trigChanCombo.Items.Clear();

			trigTypeTrack.Value = graphTrigTypeOffIndex;

			// Default values
			// Also done here because we need to make sure things are reasonable when we later
			// fake a sudden source change
			scale.maxVDiv = 10;
			scale.minVDiv = 0.01f;
			scale.maxOffset = 10;
			scale.minOffset = -10;
			scale.setVDiv = 1;
			scale.setOffset = 0;

			// Track units are tenths of a volt, so the ±10 V offset limits give a track range of
			// -100..100.
			dcOffsetTrack.Maximum = (int)scale.maxOffset*10;
			dcOffsetTrack.Minimum = (int)scale.minOffset*10;

			// volts Div controls
			voltDivRotSw.ClearMarks();
			voltDivRotSw.AddMark("", 0.05);
			voltDivRotSw.AddMark("", 0.1);
			voltDivRotSw.AddMark("", 0.2);
			voltDivRotSw.AddMark("", 0.5);
			voltDivRotSw.AddMark("", 1);
			// Index 4, the fifth mark in the order added here.
			voltDivRotSw.SetSel(4);
			voltDivRotSw.BuildImage();

			// Time Base Controls
			rotSwTimeBase.ClearMarks();
			rotSwTimeBase.AddMark("10 uS", 0.01);
			rotSwTimeBase.AddMark("50 uS", 0.05);
			rotSwTimeBase.AddMark("0.1 mS", 0.1);
			rotSwTimeBase.AddMark("0.5 mS", 0.5);
			rotSwTimeBase.AddMark("1 mS", 1);
			rotSwTimeBase.AddMark("5 mS", 5);
			rotSwTimeBase.AddMark("10 mS", 10);
			rotSwTimeBase.SetSel(4);
			rotSwTimeBase.BuildImage();

			// Full plot width is ten divisions, so the screen spans ten times the per-division
			// switch value.
			scale.timeBase = rotSwTimeBase.SwValue() * 10;

			scale.yTextLeft = 5;
			scale.yTextRight = 5;

			scale.xTextTop = 0;
			scale.xTextBottom = 5;

			// Starting margins; ReGenBackBit recomputes left (x0) and bottom (y1) from label
			// sizes.
			borders.x0 = 20;
			borders.y0 = 10;
			borders.x1 = 10;
			borders.y1 = 20;

			gridPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
			
			// Do this last to fake up a few event calls
			voltRangeAutoCheck.Checked = false;
			// Each handler is called once by hand so the text boxes, tracks, switches and
			// trigSettings all agree with the defaults above.
			voltRangeAutoCheck_CheckedChanged(null, null);
			voltDivEdit_Leave(null, null);
			dcOffsetEdit_Leave(null, null);
			trigLevelEdit_Leave(null, null);
			// these faked-up events regen the graph when necessary too
			rotSwTimeBase_Changed(null, null);
			trigTypeTrack_Scroll(null, null);
		}

		public void UpdateDisplay(module_daq2500xGII.DecodeDataStruct theSignals)
		{
			SyncSigList(theSignals);
		}

		/// <summary>
		/// Sizes the signal group to fit all rows: the span from first to last text box top, plus
		/// the last box's height and 25 pixels of padding. Three rows at pitch 24 from top 3 with
		/// 20-pixel boxes give 51 - 3 + 20 + 25 = 93. The height is capped at the parent's bottom
		/// edge, and an empty list leaves the height unchanged.
		/// </summary>
		void ReCalcSigGroupBoxSize(List<SigControl> theContList)
		{
			if(0 == theContList.Count)
			{
				return;
			}
			// the padding stuff here is completely arbitrary
			int padding = 25;
			int desiredh = ((SigControl)theContList[theContList.Count - 1]).colourTextBox.Top -
				((SigControl)theContList[0]).colourTextBox.Top + 
				((SigControl)theContList[theContList.Count - 1]).colourTextBox.Height + padding;
			// Assumes the group has a parent; the cap stops the group extending below the control.
			if((this.signalsGroupGrp.Top + desiredh) > this.signalsGroupGrp.Parent.Height)
			{
				// take up everything to the bottom of the parent
				desiredh = this.signalsGroupGrp.Parent.Height - this.signalsGroupGrp.Top;
			}
			
			this.signalsGroupGrp.Height = desiredh;

		}

		/// <summary>
		/// Accepts only DataBlock_1_1 blocks; anything else, including null, is ignored and the
		/// previous block stays displayed.
		/// </summary>
		public void DispData(object theData)
		{
			if(null == theData)
			{
				// no data from parent
				return;
			}
			if(!(theData is module_daq2500xGII.DataBlock_1_1))
			{
				// data was of wrong type
				return;
			}
			daqData = (module_daq2500xGII.DataBlock_1_1)theData;

			try
			{
				if(this.graphPictureBox.Visible)
				{
					// Drawing happens later in the Paint handler, not here.
					this.graphPictureBox.Invalidate();
				}
			}
			catch(Exception e)
			{
				if(messDelegate != null)
				{
					// Errors are reported through the delegate from SetUp, prefixed to identify
					// the source.
					messDelegate(this, "ModControlGraph:-" + e.ToString());
				}
			}
		}

		/// <summary>
		/// The picture box paints graphBitmap through its Image property; this handler only
		/// rebuilds that image when the data block or settings changed.
		/// </summary>
		private void graphPictureBox_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			if((oldAcquisitionData != daqData) || (this.graphSettingsChanged))
			{
				// redraw the whole thing
				DrawGraph();
			}
		}

		/// <summary>
		/// The level, channel and level-track controls are enabled only when triggering is on.
		/// Track value 1 is Rising and -1 is Falling.
		/// </summary>
		private void trigTypeTrack_Scroll(object sender, System.EventArgs e)
		{
			trigLevelEdit.Enabled = !(graphTrigTypeOffIndex == trigTypeTrack.Value);
			trigLevelLabel.Enabled = !(graphTrigTypeOffIndex == trigTypeTrack.Value);
			trigChanCombo.Enabled = !(graphTrigTypeOffIndex == trigTypeTrack.Value);
			trigLevelTrack.Enabled = !(graphTrigTypeOffIndex == trigTypeTrack.Value);
			if(graphTrigTypeOffIndex == trigTypeTrack.Value)
			{
				trigSettings.Mode = TrigSettings.ModeType.Off;
			}
			else if(graphTrigTypeRisingIndex == trigTypeTrack.Value)
			{
				trigSettings.Mode = TrigSettings.ModeType.Rising;
			}
			else if(graphTrigTypeFallingIndex == trigTypeTrack.Value)
			{
				trigSettings.Mode = TrigSettings.ModeType.Falling;
			}
		}

		private void trigLevelTrack_Scroll(object sender, System.EventArgs e)
		{
			// Track units are tenths of a volt, so position 25 becomes 2.5 V.
			float temp = ((float)trigLevelTrack.Value)/10;
			trigLevelEdit.Text = temp.ToString();
			// Passes the track as sender so the edit handler does not write back to the track.
			trigLevelEdit_Leave(trigLevelTrack, null);
		}
		/// <summary>
		/// Parses the trigger level with any "V" removed, using 0 when it does not parse, and shows
		/// it as "N2 V". The level itself is not clamped: "25" sets 25 V while the track is pinned
		/// at 100 (10 V). The (int) cast truncates, so 3.27 V sets track position 32.
		/// </summary>
		private void trigLevelEdit_Leave(object sender, System.EventArgs e)
		{
			string s = trigLevelEdit.Text;
			float f;
			s = s.Replace("V", "");
			try
			{
				f = Convert.ToSingle(s);
			}
			catch
			{
				f = 0;
			}
			trigSettings.Level = f;
			trigLevelEdit.Text = f.ToString("N2") + " V";
			if(sender != trigLevelTrack)
			{
				// update the track - so we pass through only this code a second time
				f *= 10;
				// restrict to track range
				if(f > trigLevelTrack.Maximum)
				{
					f = trigLevelTrack.Maximum;
				}
				if(f < trigLevelTrack.Minimum)
				{
					f = trigLevelTrack.Minimum;
				}
				trigLevelTrack.Value = (int)f;
			}
		}

		/// <summary>
		/// Enter commits the level without leaving the box; the edit is the sender, so the track is
		/// updated.
		/// </summary>
		private void trigLevelEdit_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if(e.KeyChar == (char)Keys.Enter)
			{
				trigLevelEdit_Leave(sender, null);	
			}
		}

		private void trigChanCombo_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			trigSettings.TrigSignal = (SigControl)trigChanCombo.SelectedItem;
		}

		/// <summary>
		/// In auto mode the manual controls are disabled and offset and V/div come from
		/// autoVoltMax/autoVoltMin, spreading the range over 20 divisions: limits 10 and -10 give
		/// offset 0 and 1 V/div. Leaving auto re-applies the values still in the manual text boxes.
		/// </summary>
		private void voltRangeAutoCheck_CheckedChanged(object sender, System.EventArgs e)
		{
			if(voltRangeAutoCheck.Checked)
			{
				voltDivRotSw.Enabled = false;
				voltDivEdit.Enabled = false;
				dcOffsetTrack.Enabled = false;
				dcOffsetEdit.Enabled = false;
				scale.setOffset = (scale.autoVoltMax + scale.autoVoltMin) / 2;
				scale.setVDiv = (scale.autoVoltMax - scale.autoVoltMin) / 20;
				graphSettingsChanged = true;
				graphPictureBox.Invalidate();
			}
			else
			{
				voltDivRotSw.Enabled = true;
				voltDivEdit.Enabled = true;
				dcOffsetTrack.Enabled = true;
				dcOffsetEdit.Enabled = true;
				dcOffsetEdit_Leave(null, null);
				voltDivEdit_Leave(null, null);
			}
		}

		/// <summary>
		/// Parses V/div with any "V" removed, uses 1.0 when it does not parse, and clamps to
		/// minVDiv..maxVDiv (0.01..10). It then syncs the rotary switch unless the switch made the
		/// call, and flags a grid rebuild.
		/// </summary>
		private void voltDivEdit_Leave(object sender, System.EventArgs e)
		{
			string s = voltDivEdit.Text;
			float f;
			s = s.Replace("V", "");
			try
			{
				f = Convert.ToSingle(s);
			}
			catch
			{
				f = 1.0f;
			}
			if(f > scale.maxVDiv)
			{
				f = (float)scale.maxVDiv;
			}
			if(f < scale.minVDiv)
			{
				f = (float)scale.minVDiv;
			}
			scale.setVDiv = f;
			voltDivEdit.Text = scale.setVDiv.ToString("N2") + " V";
			if(sender != voltDivRotSw)
			{
				// update the rotsw - so we pass through only this code a second time
				voltDivRotSw.SetValue(f);
			}
			graphSettingsChanged = true;
			graphPictureBox.Invalidate();
		}
		private void voltDivEdit_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if(e.KeyChar == (char)Keys.Enter)
			{
				voltDivEdit_Leave(null, null);
			}
		}

		/// <summary>
		/// Copies the switch's raw value into the text box, then commits it with the switch as
		/// sender so SetValue is not called back on it.
		/// </summary>
		private void voltDivRotSw_Changed(object sender, System.EventArgs e)
		{
			double d = voltDivRotSw.RawValue();
			float f = (float)d;
			voltDivEdit.Text = f.ToString();
			voltDivEdit_Leave(voltDivRotSw, null);
		}
		private void dcOffsetEdit_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if(e.KeyChar == (char)Keys.Enter)
			{
				dcOffsetEdit_Leave(null, null);
			}
		}

		/// <summary>
		/// Same pattern as voltDivEdit_Leave for the offset, with fallback 0 and clamp ±10 V. The
		/// track is in tenths of a volt, so -2.5 V sets position -25.
		/// </summary>
		private void dcOffsetEdit_Leave(object sender, System.EventArgs e)
		{
			string s = dcOffsetEdit.Text;
			float f;
			s = s.Replace("V", "");
			try
			{
				f = Convert.ToSingle(s);
			}
			catch
			{
				f = 0.0f;
			}
			if(f > scale.maxOffset)
			{
				f = (float)scale.maxOffset;
			}
			if(f < scale.minOffset)
			{
				f = (float)scale.minOffset;
			}
			scale.setOffset = f;
			dcOffsetEdit.Text = scale.setOffset.ToString("N2") + " V";
			if(sender != dcOffsetTrack)
			{
				// update the track - so we pass through only this code a second time
				f *= 10;
				// restrict to track range
				if(f > dcOffsetTrack.Maximum)
				{
					f = dcOffsetTrack.Maximum;
				}
				if(f < dcOffsetTrack.Minimum)
				{
					f = dcOffsetTrack.Minimum;
				}
				dcOffsetTrack.Value = (int)f;
			}
			graphPictureBox.Invalidate();
			graphSettingsChanged = true;
		}

		private void dcOffsetTrack_Scroll(object sender, System.EventArgs e)
		{
			double d = ((float)dcOffsetTrack.Value)/10;
			float f = (float)d;
			dcOffsetEdit.Text = f.ToString();
			dcOffsetEdit_Leave(dcOffsetTrack, null);
		}

		/// <summary>
		/// Per-division values above 0.05 are shown in mS unchanged, smaller ones in µS times 1000.
		/// Values that display as 1 or more use no decimals: 0.01 shows "10 µS", while 0.1 shows
		/// "0.1 mS".
		/// </summary>
		private void rotSwTimeBase_Changed(object sender, System.EventArgs e)
		{
			scale.timeBase = rotSwTimeBase.SwValue() * 10;
			graphSettingsChanged = true;
			// prepare then apply changes to the scale display
			if(rotSwTimeBase.SwValue() > 0.05)
			{
				scaleDispTimeMult = 1.0;
				scaleDispTimeUnits = "mS";
			}
			else
			{
				scaleDispTimeMult = 1.0E3;
				scaleDispTimeUnits = "µS";
			}
			if((rotSwTimeBase.SwValue() * scaleDispTimeMult) >= 1)
			{
				scaleDispTimeFormat = "N0";
			}
			else
			{
				scaleDispTimeFormat = "N1";
			}
			graphSettingsChanged = true;
			graphPictureBox.Invalidate();
		}

		/// <summary>
		/// Returns the power of base_ that brings x into about 0.1..1. With base 10, x = 250 steps
		/// through 25, 2.5 and 0.25 and returns 1000; x = 0.05 returns 0.1; x = 0 returns 1.
		/// </summary>
		private double Order(double x, double base_)
		{
			double y = 1;
			if(x > 1)
			{
				while (x > 1)
				{
					y *= base_;
					x /= base_;
				}
			}
			else if(x == 0.0)
			{
				return 1.0;
			}
			else
			{
				while (x < 0.1)
				{
					y /= base_;
					x *= base_;
				}
			}
			return y;
		}

		/// <summary>
		/// Rebuilds the grid bitmap and derives the margins, plot area and pixel multipliers that
		/// DrawGraph uses, so it must run before any trace is placed. A zero size or missing
		/// Graphics leaves backBitmap null.
		/// </summary>
		private void ReGenBackBit(int theX, int theY, Graphics theGraphic)
		{
			if(backBitmap != null)
			{
				backBitmap.Dispose();
			}
			if((theX <= 0) || (theY <= 0) || (theGraphic == null))
			{
				backBitmap = null;
				return;
			}
			// Generate an image to go in back
			// Just draw grid and text
			backBitmap = new Bitmap(theX, theY, theGraphic);
			Graphics g = Graphics.FromImage(backBitmap);
			g.Clear(clearColor);
			// Ten time divisions; voltage gridlines are every 1 V regardless of V/div.
			scale.timeStep = scale.timeBase/10;
			scale.voltStep = 1.0;
			double leftw = 0;
			// Assumes the display volt marks are round in decimal
			for(double x = 0; x <= scale.VoltMax; x = Math.Round(x*10.0E3)/10.0E3)
			{
				if(x >= scale.VoltMin)
				{
					double w = g.MeasureString(x.ToString(), this.Font).Width;
					if(leftw < w)
					{
						leftw = w;
					}
				}
				x += scale.voltStep;
			}
			for(double x = -scale.voltStep; x >= scale.VoltMin; x = Math.Round(x*10.0E3)/10.0E3)
			{
				if(x <= scale.VoltMax)
				{
					double w = g.MeasureString(x.ToString(), this.Font).Width;
					if(leftw < w)
					{
						leftw = w;
					}
				}
				x -= scale.voltStep;
			}
			// The left margin fits the widest voltage label plus padding on both sides.
			borders.x0 = scale.yTextLeft + leftw + scale.yTextRight;
			
			double bottomh = 0;
			for(double x = 0; x <= scale.timeBase; x += scale.timeStep)
			{
				double h = g.MeasureString(x.ToString(), this.Font).Height;
				if(bottomh < h)
				{
					bottomh = h;
				}
			}
			// The bottom margin holds the time labels plus a gap, and the text gap grows with the
			// label height.
			scale.xTextBottom = bottomh + 5;
			borders.y1 = scale.xTextTop + bottomh + scale.xTextBottom;

			visibleY = backBitmap.Height - borders.y1 - borders.y0;
			visibleX = backBitmap.Width - borders.x1 - borders.x0;
			// ensure we do not dib by zero - only voltages are like to be an issue
			yM = (scale.LY == 0) ? 0 : visibleY/scale.LY;
			xM = (scale.timeBase == 0) ? 0 : visibleX/scale.timeBase;
			// These two loops are to the known lengths defined by the max and min param values
			for(double x = 0; x <= scale.VoltMax; x = Math.Round(x*10.0E3)/10.0E3)
			{
				if(x >= scale.VoltMin)
				{
					// number text inside for neatness - verical, not horizontal
					string s = x.ToString();
					SizeF sf = g.MeasureString(s, this.Font);
					float h = sf.Height;
					float y = (float)(borders.y0 + visibleY - (x-scale.VoltMin)*yM);
					g.DrawString(s, this.Font, textBrush, 
						(float)(scale.yTextLeft + leftw - sf.Width), (float)(y - h/2));
					g.DrawLine(gridPen, (float)borders.x0, (float)y, 
						(float)(borders.x0+visibleX), (float)y);
				}
				x += scale.voltStep;
			}
			for(double x = -scale.voltStep; x >= scale.VoltMin; x = Math.Round(x*10.0E3)/10.0E3)
			{
				if(x <= scale.VoltMax)
				{
					// number text inside for neatness - verical, not horizontal
					string s = x.ToString();
					SizeF sf = g.MeasureString(s, this.Font);
					float h = sf.Height;
					float y = (float)(borders.y0 + visibleY - (x-scale.VoltMin)*yM);
					g.DrawString(s, this.Font, textBrush, 
						(float)(scale.yTextLeft + leftw - sf.Width), (float)(y - h/2));
					g.DrawLine(gridPen, (float)borders.x0, (float)y, 
						(float)(borders.x0+visibleX), (float)y);
				}
				x -= scale.voltStep;
			}
			// Time labels are centred on each vertical gridline at x0 + t * xM and drawn just
			// below the plot area.
			for(double x = 0; x <= scale.timeBase; x += scale.timeStep)
			{
				string s = x.ToString();
				double w = g.MeasureString(s, this.Font).Width;
				double rx = borders.x0 + x*xM;
				g.DrawString(s, this.Font, textBrush, (float)(rx - w/2),
					(float)(borders.y0 + visibleY + scale.xTextTop));
				g.DrawLine(gridPen, (float)rx, (float)borders.y0, 
					(float)(rx), (float)(borders.y0+visibleY));
			}
			g.Dispose();

	}

		/// <summary>
		/// Builds the displayed image: the grid is rebuilt when needed, then copied. Trigger
		/// detection sets the left-edge time; the elapsed-time line, trigger markers and enabled
		/// signals are drawn, clipped to the plot area.
		/// </summary>
		private void DrawGraph()
		{
			// this decouples drawing as required for a scheduled OnPaint event with
			// drawing as required when data changes
			float cwidth = (float)graphPictureBox.Width;
			float cheight = (float)graphPictureBox.Height;
			// draws a graph showing recent data
			if(!graphPictureBox.Visible || (cwidth <= 0) || (cheight <= 0))
			{
				return;
			}

			// force data regen when necessary
			bool forceRedraw = 
				((oldgWidth != cwidth) || (oldgHeight != cheight) || graphSettingsChanged);

			// don't allow high paint rates to MessUpTheGraph
			DateTime now = DateTime.Now;
			TimeSpan timeFromLast = now - lastTimeDraw;
			// Draws less than 100 ms apart are skipped unless new data or a forced rebuild is
			// pending. An elapsed time of zero or less does not throttle.
			if((timeFromLast > new TimeSpan(0)) && (timeFromLast < new TimeSpan(0,0,0,0,100)))
			{
				// we have done a draw <0.1 secs ago skip draw unless this is a change set
				// so make sure the last render is remembered
				oldgWidth = cwidth;
				oldgHeight = cheight;
				if((this.oldAcquisitionData == daqData) && !forceRedraw)
				{
					return;
				}
			}
			lastTimeDraw = now;

			forceRedraw = forceRedraw || (graphBitmap == null) || (backBitmap == null);
			// if we use a nominal size that is smaller - otherwise, match our pic size
			if(forceRedraw)
			{
				using(Graphics g_ = graphPictureBox.CreateGraphics())
				{
					ReGenBackBit((int)cwidth, (int)cheight, g_);
					graphSettingsChanged = false;
					Bitmap oldGraphBitmap = graphBitmap;
					// The old bitmap is disposed only after the picture box points at the new one;
					// on the first build Image is set at the end instead.
					graphBitmap = new Bitmap((int)cwidth, (int)cheight, g_);
					if(oldGraphBitmap != null)
					{
						graphPictureBox.Image = graphBitmap;
						oldGraphBitmap.Dispose();
					}
				}
			}

			Graphics bg = Graphics.FromImage(graphBitmap);
			// Draw backbitmap onto render bitmap first
			bg.DrawImage(backBitmap, 0, 0);

			// only draw rest of stuff if vvalid data
			if(daqData == null)
			{
				bg.Dispose();
				graphPictureBox.Image = graphBitmap;
				return;
			}
			// The first signal with samples whose channel and input match the trigger selection.
			int trigSigIndex = -1;
			for(int i = 0; i < daqData.signals.Length; i++)
			{
				if(	(daqData.signals[i].data.Length > 0) &&
					(daqData.signals[i].channelNum == trigSettings.TrigSignal.chanNum) &&
					(daqData.signals[i].inputNum == trigSettings.TrigSignal.inputNum))
				{
					trigSigIndex = i;
					break;
				}
			}
			// Find Time of trigger event
			double trigTimeNs = Double.MaxValue;
			double trigPointMS = Double.MaxValue;
			if((trigSettings.Mode == TrigSettings.ModeType.Rising) && (trigSigIndex >= 0))
			{
				// A rising crossing is the first sample at or above the level that follows a
				// sample at or below it.
				int i;
				for(i = 0; i < 
					daqData.signals[trigSigIndex].data.Length; i++)
				{
					if((daqData.signals[trigSigIndex].data[i]).voltage <= trigSettings.Level)
					{
						break;
					}
				}
				if(i < daqData.signals[trigSigIndex].data.Length)
				{
					for(i++; i < 
						daqData.signals[trigSigIndex].data.Length; i++)
					{
						if((daqData.signals[trigSigIndex].data[i]).voltage >= trigSettings.Level)
						{
							break;
						}
					}
					if(i < daqData.signals[trigSigIndex].data.Length)
					{
						trigPointMS = (daqData.signals[trigSigIndex].data[i]).nsTime/1.0E6;
						// Places the trigger one division (10% of the width) from the left, where
						// the vertical red marker is drawn. A crossing at 5,000,000 ns (5 ms) with
						// timeBase 10 puts the left edge at 4 ms.
						trigTimeNs = trigPointMS - scale.timeBase * 0.1;
					}
				}
			}
			else if((trigSettings.Mode == TrigSettings.ModeType.Falling) && (trigSigIndex >= 0))
			{
				// Mirror of the rising search: a sample at or above the level, followed by the
				// first one at or below it.
				int i;
				for(i = 0; i < 
					daqData.signals[trigSigIndex].data.Length; i++)
				{
					if(daqData.signals[trigSigIndex].data[i].voltage >= trigSettings.Level)
					{
						break;
					}
				}
				if(i < daqData.signals[trigSigIndex].data.Length)
				{
					for(i++; i < 
						daqData.signals[trigSigIndex].data.Length; i++)
					{
						if(daqData.signals[trigSigIndex].data[i].voltage <= trigSettings.Level)
						{
							break;
						}
					}
					if(i < daqData.signals[trigSigIndex].data.Length)
					{
						trigPointMS = (daqData.signals[trigSigIndex].data[i]).nsTime/1.0E6;
						trigTimeNs = trigPointMS - scale.timeBase * 0.1;
					}
				}
			}
			// Without a trigger, the left edge is the earliest first sample among all signals.
			if(trigTimeNs == Double.MaxValue)
			{
				for(int i = 0; i < daqData.signals.Length; i++)
				{
					if((daqData.signals[i].data.Length > 0) && 
						(trigTimeNs > (daqData.signals[i].data[0]).nsTime/1.0E6))
					{
						trigTimeNs = daqData.signals[i].data[0].nsTime/1.0E6;
					}
				}
			}
			// Converts milliseconds and nanoseconds to seconds since the scan start. 3725.5 s
			// splits into 1 h, 2 min and 5.5 s, shown as "1:02:05.500".
			double nsSinceScanStart = trigTimeNs/1.0E3 - daqData.startNs/1.0E9;
			int scanStartsHours = (int)Math.Floor(nsSinceScanStart/3600);
			int scanStartsMins = (int)Math.Floor(nsSinceScanStart/60) - scanStartsHours * 60;
			double scanStartsSecs = nsSinceScanStart;
			scanStartsSecs -= scanStartsMins * 60;
			scanStartsSecs -= scanStartsHours * 3600;
			string scanSStartMarkStr;
			if((scanStartsHours <= 0) && (scanStartsMins <= 0))
			{
				scanSStartMarkStr = scanStartsSecs.ToString("00.000");
			}
			else if(scanStartsHours <= 0)
			{
				scanSStartMarkStr = scanStartsMins.ToString("00") + ":" + scanStartsSecs.ToString("00.000");
			}
			else
			{
				scanSStartMarkStr = scanStartsHours.ToString() + ":" + 
					scanStartsMins.ToString("00") + ":" + scanStartsSecs.ToString("00.000");
			}
			scanSStartMarkStr = "Time since start " + scanSStartMarkStr + " secs, " + 
				(rotSwTimeBase.SwValue() * scaleDispTimeMult).ToString(scaleDispTimeFormat) + 
				" " + scaleDispTimeUnits + "/div";
			bg.DrawString(scanSStartMarkStr, this.Font, textBrush, (float)scale.yTextLeft, 
				(float)(graphPictureBox.Height - this.Font.Height - 5));

			// clip the contents to be inside the grid area
			bg.Clip = new Region(new System.Drawing.RectangleF
				((float)borders.x0, (float)borders.y0, 
				(float)(visibleX + 1), (float)(visibleY + 1)));
			// draw horizontal line for trigger - only when it is relevant
			if(TrigSettings.ModeType.Off != trigSettings.Mode)
			{
				bg.DrawLine(new Pen(Color.Red, 1),
					(int)borders.x0, (int)(borders.y0+visibleY - (trigSettings.Level - scale.VoltMin)*yM),
					(int)(borders.x0+visibleX), (int)(borders.y0+visibleY - (trigSettings.Level - scale.VoltMin)*yM));
				// Draw vertical line for trigger
				bg.DrawLine(new Pen(Color.Red, 1),
					(int)(borders.x0+visibleX*0.1), (int)borders.y0, 
					(int)(borders.x0+visibleX*0.1), (int)(borders.y0+visibleY));
			}
			// draw each signal
			for(int i = 0; i < daqData.signals.Length; i++)
			{
				int sigIndex = -1;
				for(int j = 0; j < sigControls.Count; j++)
				{
					if(	(((SigControl)sigControls[j]).chanNum == daqData.signals[i].channelNum) &&
						(((SigControl)sigControls[j]).inputNum == daqData.signals[i].inputNum))
					{
						sigIndex = j;
						break;
					}
				}
				if((daqData.signals[i].data.Length > 0) && (sigIndex >= 0) &&
					((SigControl)sigControls[sigIndex]).graphingEnabled.Checked)
				{
					Point[] pts = new Point[daqData.signals[i].data.Length];
					for(int j = 0; j < daqData.signals[i].data.Length; j++)
					{
						// Sample time in ms relative to the left edge, scaled by xM; voltage uses
						// the same mapping as the grid.
						double xrel = ((daqData.signals[i].data[j].nsTime/1.0E6) - trigTimeNs);// in ms
						pts[j] = new Point((int)(borders.x0+xrel*xM), 
							(int)(borders.y0+visibleY - (daqData.signals[i].data[j].voltage - scale.VoltMin)*yM)); 
						if(pts[j].X < 0)
						{
							// real points can be off to the left, but never to the right - so truncate
							pts[j].X = 0;
						}
					}
					bg.DrawLines(((SigControl)sigControls[sigIndex]).pen, pts);
				}
			}
			// decouples paint and prep for render events
			this.oldAcquisitionData = daqData;
			this.oldgWidth = cwidth;
			this.oldgHeight = cheight;
			bg.Dispose();
			graphPictureBox.Image = graphBitmap;
		}

		/// <summary>
		/// Stores a copy of the selected entry; DrawGraph uses only its channel and input numbers.
		/// </summary>
		private void trigChanCombo_SelectedIndexChanged_1(object sender, System.EventArgs e)
		{
			trigSettings.TrigSignal = (SigControl)trigChanCombo.SelectedItem;
		}

		/// <summary>
		/// Redraws immediately and refits the signal group to the new height, except during
		/// construction.
		/// </summary>
		private void daq_graph_Resize(object sender, System.EventArgs e)
		{
			if(this.busyInitialising)
			{
				return;
			}
			if(this.graphPictureBox.Visible)
			{
				DrawGraph();
			}
			ReCalcSigGroupBoxSize(sigControls);
		}

		private void daq_graph_VisibleChanged(object sender, System.EventArgs e)
		{
			if(this.graphPictureBox.Visible)
			{
				DrawGraph();
			}
		}
	}
}
