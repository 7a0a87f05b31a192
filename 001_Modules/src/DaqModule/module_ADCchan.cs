/*
 * A WinForms user control that edits one ADC channel's configuration object and shows its
 * effective sample rate. SetDaq binds the configuration and information objects, fills the range
 * list from the channel's gains and builds one checkbox/textbox/label row per input, using the
 * designer's input 0 and 1 rows as templates. Control events write straight back into the bound
 * configuration: mode, gain index, filter flag and the input assignment of every time slot.
 * EnforceDisplayRules ties the rows to the chosen mode, and RefreshData redraws the rate from the
 * sample period given to NewSettings. SaveToXML and LoadFromXML store the visible control state,
 * matching combo entries by their text.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;

namespace DaqModule
{
	public class module_ADCchan : System.Windows.Forms.UserControl
	{
		#region Constants

		/// <summary>
		/// Item positions in chanModeCombo, in the same order as the designer's item list.
		/// </summary>
		const int chanModeDisIndex = 0;
		const int chanModeSingleIndex = 1;
		const int chanModeDiffIndex = 2;

		const int Disabled = 0;
		const int SingleEnded = 1;
		const int Differential = 2;

		#endregion

		#region Members

		/// <summary>
		/// Bound by SetDaq; the event handlers below write into this object directly, so it must be
		/// set before any control event fires.
		/// </summary>
		Module_Engine.Configuration.AdcChannel chanConfig;
		Module_Engine.Information.AdcChannel chanInfo;

		double voltageMax;
		double voltageMin;
		string voltageRange;
		double samplePeriod;

		/// <summary>
		/// Number of checked input boxes, recounted by inputCheck_CheckedChanged and read by
		/// EnforceDisplayRules to decide whether the filter is allowed.
		/// </summary>
		int anInCount;
		/// <summary>
		/// Re-entrancy guard: EnforceDisplayRules and inputCheck_CheckedChanged call each other,
		/// and the guard stops that loop after one round.
		/// </summary>
		bool inEnforceDisplayRules = false;

		/// <summary>
		/// Parallel arrays, one element per input, where the index is the input number; they are
		/// rebuilt by each SetDaq call.
		/// </summary>
		CheckBox[] inputsCheck;
		TextBox[] inputsText;
		Label[] inputsLabel;
		/// <summary>
		/// While true, text changes are not copied into a TextBox's Tag, so default or loaded names
		/// are not taken as user-entered names.
		/// </summary>
		bool defaultsLoading;

		#endregion

		#region Controls

		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox chanModeCombo;
		private System.Windows.Forms.ComboBox chanRangeCombo;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.CheckBox chanUseFilterCheck;
		private System.Windows.Forms.Label chanEffRateLabel;
		private System.Windows.Forms.Label chanUseFilterLabel;
		private System.Windows.Forms.GroupBox singleEndedGroupBox;
		private System.Windows.Forms.Label input3Label;
		private System.Windows.Forms.Label input0Label;
		private System.Windows.Forms.Label input2Label;
		private System.Windows.Forms.TextBox input3Text;
		private System.Windows.Forms.Label input1Label;
		private System.Windows.Forms.TextBox input2Text;
		private System.Windows.Forms.TextBox input1Text;
		private System.Windows.Forms.TextBox input0Text;
		private System.Windows.Forms.CheckBox input3Check;
		private System.Windows.Forms.CheckBox input2Check;
		private System.Windows.Forms.CheckBox input1Check;
		private System.Windows.Forms.CheckBox input0Check;

		#endregion

		#region Construction|Destruction
		private System.ComponentModel.Container components = null;

		public module_ADCchan()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		// Clean up any resources being used.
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

		#endregion

		#region Designer generated code

		// Required method for Designer support - do not modify
		// the contents of this method with the code editor.
		//
		private void InitializeComponent()
		{
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.singleEndedGroupBox = new System.Windows.Forms.GroupBox();
			this.input0Check = new System.Windows.Forms.CheckBox();
			this.input1Check = new System.Windows.Forms.CheckBox();
			this.input2Check = new System.Windows.Forms.CheckBox();
			this.input3Check = new System.Windows.Forms.CheckBox();
			this.input0Text = new System.Windows.Forms.TextBox();
			this.input1Text = new System.Windows.Forms.TextBox();
			this.input2Text = new System.Windows.Forms.TextBox();
			this.input3Text = new System.Windows.Forms.TextBox();
			this.input1Label = new System.Windows.Forms.Label();
			this.input2Label = new System.Windows.Forms.Label();
			this.input3Label = new System.Windows.Forms.Label();
			this.input0Label = new System.Windows.Forms.Label();
			this.chanEffRateLabel = new System.Windows.Forms.Label();
			this.chanUseFilterLabel = new System.Windows.Forms.Label();
			this.chanUseFilterCheck = new System.Windows.Forms.CheckBox();
			this.chanRangeCombo = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.chanModeCombo = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			this.singleEndedGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.singleEndedGroupBox);
			this.groupBox1.Controls.Add(this.chanEffRateLabel);
			this.groupBox1.Controls.Add(this.chanUseFilterLabel);
			this.groupBox1.Controls.Add(this.chanUseFilterCheck);
			this.groupBox1.Controls.Add(this.chanRangeCombo);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.chanModeCombo);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupBox1.Location = new System.Drawing.Point(0, 0);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(312, 384);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "ADC channel";
			// 
			// singleEndedGroupBox
			// 
			this.singleEndedGroupBox.Controls.Add(this.input3Label);
			this.singleEndedGroupBox.Controls.Add(this.input0Label);
			this.singleEndedGroupBox.Controls.Add(this.input2Label);
			this.singleEndedGroupBox.Controls.Add(this.input3Text);
			this.singleEndedGroupBox.Controls.Add(this.input1Label);
			this.singleEndedGroupBox.Controls.Add(this.input2Text);
			this.singleEndedGroupBox.Controls.Add(this.input1Text);
			this.singleEndedGroupBox.Controls.Add(this.input0Text);
			this.singleEndedGroupBox.Controls.Add(this.input3Check);
			this.singleEndedGroupBox.Controls.Add(this.input2Check);
			this.singleEndedGroupBox.Controls.Add(this.input1Check);
			this.singleEndedGroupBox.Controls.Add(this.input0Check);
			this.singleEndedGroupBox.Location = new System.Drawing.Point(3, 127);
			this.singleEndedGroupBox.Name = "singleEndedGroupBox";
			this.singleEndedGroupBox.Size = new System.Drawing.Size(161, 104);
			this.singleEndedGroupBox.TabIndex = 9;
			this.singleEndedGroupBox.TabStop = false;
			this.singleEndedGroupBox.Text = "Analog Inputs";
			// 
			// input0Check
			// 
			this.input0Check.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.input0Check.Location = new System.Drawing.Point(133, 20);
			this.input0Check.Name = "input0Check";
			this.input0Check.Size = new System.Drawing.Size(20, 16);
			this.input0Check.TabIndex = 11;
			this.input0Check.CheckedChanged += new System.EventHandler(this.inputCheck_CheckedChanged);
			// 
			// input1Check
			// 
			this.input1Check.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.input1Check.Location = new System.Drawing.Point(133, 40);
			this.input1Check.Name = "input1Check";
			this.input1Check.Size = new System.Drawing.Size(20, 16);
			this.input1Check.TabIndex = 12;
			// 
			// input2Check
			// 
			this.input2Check.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.input2Check.Location = new System.Drawing.Point(133, 60);
			this.input2Check.Name = "input2Check";
			this.input2Check.Size = new System.Drawing.Size(20, 16);
			this.input2Check.TabIndex = 13;
			// 
			// input3Check
			// 
			this.input3Check.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.input3Check.Location = new System.Drawing.Point(133, 80);
			this.input3Check.Name = "input3Check";
			this.input3Check.Size = new System.Drawing.Size(20, 16);
			this.input3Check.TabIndex = 14;
			// 
			// input0Text
			// 
			this.input0Text.Location = new System.Drawing.Point(26, 18);
			this.input0Text.Name = "input0Text";
			this.input0Text.Size = new System.Drawing.Size(104, 20);
			this.input0Text.TabIndex = 15;
			this.input0Text.Text = "textBox1";
			this.input0Text.TextChanged += new System.EventHandler(this.inputText_TextChanged);
			this.input0Text.Leave += new System.EventHandler(this.inputText_Leave);
			this.input0Text.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.inputText_KeyPress);
			// 
			// input1Text
			// 
			this.input1Text.Location = new System.Drawing.Point(26, 38);
			this.input1Text.Name = "input1Text";
			this.input1Text.Size = new System.Drawing.Size(104, 20);
			this.input1Text.TabIndex = 16;
			this.input1Text.Text = "textBox2";
			// 
			// input2Text
			// 
			this.input2Text.Location = new System.Drawing.Point(26, 58);
			this.input2Text.Name = "input2Text";
			this.input2Text.Size = new System.Drawing.Size(104, 20);
			this.input2Text.TabIndex = 17;
			this.input2Text.Text = "textBox3";
			// 
			// input3Text
			// 
			this.input3Text.Location = new System.Drawing.Point(26, 80);
			this.input3Text.Name = "input3Text";
			this.input3Text.Size = new System.Drawing.Size(104, 20);
			this.input3Text.TabIndex = 18;
			this.input3Text.Text = "textBox4";
			// 
			// input1Label
			// 
			this.input1Label.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.input1Label.Location = new System.Drawing.Point(2, 40);
			this.input1Label.Name = "input1Label";
			this.input1Label.Size = new System.Drawing.Size(22, 13);
			this.input1Label.TabIndex = 27;
			this.input1Label.Text = "1";
			this.input1Label.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// input2Label
			// 
			this.input2Label.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.input2Label.Location = new System.Drawing.Point(2, 61);
			this.input2Label.Name = "input2Label";
			this.input2Label.Size = new System.Drawing.Size(22, 13);
			this.input2Label.TabIndex = 28;
			this.input2Label.Text = "2";
			this.input2Label.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// input3Label
			// 
			this.input3Label.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.input3Label.Location = new System.Drawing.Point(2, 79);
			this.input3Label.Name = "input3Label";
			this.input3Label.Size = new System.Drawing.Size(22, 13);
			this.input3Label.TabIndex = 29;
			this.input3Label.Text = "3";
			this.input3Label.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// input0Label
			// 
			this.input0Label.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.input0Label.Location = new System.Drawing.Point(2, 21);
			this.input0Label.Name = "input0Label";
			this.input0Label.Size = new System.Drawing.Size(22, 13);
			this.input0Label.TabIndex = 24;
			this.input0Label.Text = "0";
			this.input0Label.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// chanEffRateLabel
			// 
			this.chanEffRateLabel.Location = new System.Drawing.Point(4, 108);
			this.chanEffRateLabel.Name = "chanEffRateLabel";
			this.chanEffRateLabel.Size = new System.Drawing.Size(152, 16);
			this.chanEffRateLabel.TabIndex = 7;
			this.chanEffRateLabel.Text = "Effective rate:";
			// 
			// chanUseFilterLabel
			// 
			this.chanUseFilterLabel.Location = new System.Drawing.Point(4, 80);
			this.chanUseFilterLabel.Name = "chanUseFilterLabel";
			this.chanUseFilterLabel.Size = new System.Drawing.Size(76, 16);
			this.chanUseFilterLabel.TabIndex = 5;
			this.chanUseFilterLabel.Text = "Low pass filter";
			// 
			// chanUseFilterCheck
			// 
			this.chanUseFilterCheck.Location = new System.Drawing.Point(92, 80);
			this.chanUseFilterCheck.Name = "chanUseFilterCheck";
			this.chanUseFilterCheck.Size = new System.Drawing.Size(16, 16);
			this.chanUseFilterCheck.TabIndex = 4;
			this.chanUseFilterCheck.CheckedChanged += new System.EventHandler(this.chanUseFilter_CheckedChanged);
			// 
			// chanRangeCombo
			// 
			this.chanRangeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.chanRangeCombo.Items.AddRange(new object[] {
																"Disabled",
																"Single-Ended",
																"Differential"});
			this.chanRangeCombo.Location = new System.Drawing.Point(48, 48);
			this.chanRangeCombo.Name = "chanRangeCombo";
			this.chanRangeCombo.Size = new System.Drawing.Size(116, 21);
			this.chanRangeCombo.TabIndex = 3;
			this.chanRangeCombo.SelectedIndexChanged += new System.EventHandler(this.chanRangeCombo_SelectedIndexChanged);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(4, 52);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(44, 16);
			this.label2.TabIndex = 2;
			this.label2.Text = "Range";
			// 
			// chanModeCombo
			// 
			this.chanModeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.chanModeCombo.Items.AddRange(new object[] {
															   "Disabled",
															   "Single-Ended",
															   "Differential"});
			this.chanModeCombo.Location = new System.Drawing.Point(48, 24);
			this.chanModeCombo.Name = "chanModeCombo";
			this.chanModeCombo.Size = new System.Drawing.Size(116, 21);
			this.chanModeCombo.TabIndex = 1;
			this.chanModeCombo.SelectedIndexChanged += new System.EventHandler(this.chanModeCombo_SelectedIndexChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(4, 28);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(40, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Mode";
			// 
			// module_ADCchan
			// 
			this.Controls.Add(this.groupBox1);
			this.Name = "module_ADCchan";
			this.Size = new System.Drawing.Size(312, 384);
			this.groupBox1.ResumeLayout(false);
			this.singleEndedGroupBox.ResumeLayout(false);
			this.singleEndedGroupBox.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		#region Set Daq 

		/// <summary>
		/// Only valid after SetDaq has created the arrays.
		/// </summary>
		public int NumInputs
		{
			get
			{
				return inputsText.Length;
			}
		}

		/// <summary>
		/// The user name is kept in the TextBox Tag, so an input whose text was never edited, or an
		/// index outside the range, gives an empty string.
		/// </summary>
		public string InputUserName(int theInputIndex)
		{
			if (theInputIndex < 0 || theInputIndex >= inputsText.Length)
				return "";

			if (inputsText[theInputIndex].Tag == null)
				return "";

			return (string) inputsText[theInputIndex].Tag;
		}

		/// <summary>
		/// Setting SelectedIndex on the combos below raises their change handlers, which write the
		/// same values back into chanConfig and run EnforceDisplayRules before the input rows
		/// exist; the null checks there cover that first pass.
		/// </summary>
		public void SetDaq(Module_Engine.Configuration.AdcChannel theChannelConfig, Module_Engine.Information.AdcChannel theChannelInfo)
		{
			chanConfig = theChannelConfig;
			chanInfo = theChannelInfo;

			// Mode combo
			if (chanConfig.Mode == Module_Engine.AdcChannelMode.Disabled)
				chanModeCombo.SelectedIndex = chanModeDisIndex;
			else if (chanConfig.Mode == Module_Engine.AdcChannelMode.SingleEnded)
				chanModeCombo.SelectedIndex = chanModeSingleIndex;
			else if (chanConfig.Mode == Module_Engine.AdcChannelMode.Differential)
				chanModeCombo.SelectedIndex = chanModeDiffIndex;

			// Range Combo
			voltageMax = theChannelInfo.voltageMax;
			// A bipolar channel spans symmetrically around zero, otherwise it starts at zero.
			voltageMin = (theChannelInfo.isBipolar) ? -theChannelInfo.voltageMax : 0;
			voltageRange = voltageMin + ".." + voltageMax + " V";

			double min = voltageMin;
			double max = voltageMax;
			int gainCount = theChannelInfo.Gains.Length;

			// The designer's placeholder items are replaced by one entry per gain, each the full
			// span divided by the gain; for example voltageMax 10, bipolar and gain 2 gives "-5
			// <-> 5 V".
			chanRangeCombo.Items.Clear();
			for(int i=0; i < gainCount; i++)
			{
				int gain = theChannelInfo.Gains[i].value_;
				chanRangeCombo.Items.Add(
					(min/gain).ToString("0.##") + " <-> " + (max/gain).ToString("0.##") + " V"
				);
			}

			// The stored gain is used as an index into this list, so it has to lie within
			// 0..Gains.Length-1.
			chanRangeCombo.SelectedIndex = chanConfig.Gain;

			// Filter Check
			chanUseFilterCheck.Checked = chanConfig.Filter;

			// remove all single input controls
			singleEndedGroupBox.Controls.Remove(input1Check);
			singleEndedGroupBox.Controls.Remove(input1Text);
			singleEndedGroupBox.Controls.Remove(input1Label);
			singleEndedGroupBox.Controls.Remove(input2Check);
			singleEndedGroupBox.Controls.Remove(input2Text);
			singleEndedGroupBox.Controls.Remove(input2Label);
			singleEndedGroupBox.Controls.Remove(input3Check);
			singleEndedGroupBox.Controls.Remove(input3Text);
			singleEndedGroupBox.Controls.Remove(input3Label);

			inputsCheck = new CheckBox[chanInfo.InputsCount];
			inputsText = new TextBox[chanInfo.InputsCount];
			inputsLabel = new Label[chanInfo.InputsCount];

			// With no inputs even row 0 is removed and the arrays stay empty.
			if (chanInfo.InputsCount <= 0)
			{
				singleEndedGroupBox.Controls.Remove(input0Check);
				singleEndedGroupBox.Controls.Remove(input0Text);
				singleEndedGroupBox.Controls.Remove(input0Label);
			}
			else
			{
				inputsCheck[0] = input0Check;
				inputsText[0] = input0Text;
				inputsLabel[0] = input0Label;
			}

			// Suppresses Tag tracking while the default "Input # n" texts are written below.
			defaultsLoading = true;
			// this will handle adding the checkboxes and controls
			for (int i = 0; i < chanInfo.InputsCount; i++)
			{
				// Row 0 reuses the designer controls; other rows are cloned from them and placed
				// by the row pitch between the input0 and input1 templates, e.g. check tops 20 and
				// 40 give a pitch of 20, so input 5 sits at 20 + 20*5 = 120.
				if (inputsCheck[i] == null)
				{
					inputsCheck[i] = new CheckBox();
					inputsCheck[i].CheckAlign = input0Check.CheckAlign;
					inputsCheck[i].Width = input0Check.Width;
					inputsCheck[i].Height = input0Check.Height;
					inputsCheck[i].Left = input0Check.Left;
					// set check position
					inputsCheck[i].Top = input0Check.Top + (input1Check.Top - input0Check.Top) * i;

					inputsText[i] = new TextBox();
					inputsText[i].Width = input0Text.Width;
					inputsText[i].Height = input0Text.Height;
					inputsText[i].Left = input0Text.Left;
					// set text position
					inputsText[i].Top = input0Text.Top + (input1Text.Top - input0Text.Top) * i;

					inputsLabel[i] = new Label();
					inputsLabel[i].Width = input0Label.Width;
					inputsLabel[i].Height = input0Label.Height;
					inputsLabel[i].Left = input0Label.Left;
					// set label position
					inputsLabel[i].Top = input0Label.Top + (input1Label.Top - input0Label.Top) * i;
					inputsLabel[i].Font = input0Label.Font;
					inputsLabel[i].Top = input0Label.Top + (input1Label.Top - input0Label.Top)*i;
					inputsLabel[i].TextAlign = input0Label.TextAlign;

					singleEndedGroupBox.Controls.Add(inputsCheck[i]);
					singleEndedGroupBox.Controls.Add(inputsText[i]);
					singleEndedGroupBox.Controls.Add(inputsLabel[i]);
				}

				inputsCheck[i].Text = "";
				inputsText[i].Text = "Input # " + i.ToString().PadLeft(2);
				inputsCheck[i].CheckedChanged += new EventHandler(inputCheck_CheckedChanged);
				inputsText[i].TextChanged += new EventHandler(inputText_TextChanged);
				inputsText[i].Leave += new EventHandler(inputText_Leave);
				inputsText[i].KeyPress += new KeyPressEventHandler(inputText_KeyPress);

				inputsLabel[i].Text = (i).ToString();
			}
			defaultsLoading = false;

			// Applies the mode rules now that the rows exist, which also assigns time slots and
			// refreshes the rate.
			EnforceDisplayRules();
		}

		/// <summary>
		/// Stores the period used by RefreshData and redraws the rate at once.
		/// </summary>
		public void NewSettings(double theSamplePeriod)
		{
			samplePeriod = theSamplePeriod;

			RefreshData();
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Converts the sample period into a rate, e.g. a period of 1000 gives 1 / (1000/1000) *
		/// 1000000 = 1,000,000, then divides by how many distinct inputs the time slots use.
		/// </summary>
		public void RefreshData()
		{
			// calculate the channel effective rate
			double chanSampleRate = (1 / (samplePeriod / 1000)) * 1000000;

			// count how many inputs are referenced by the time slots
			int timeSlotCount = 0;
			// Each input is counted at most once, however many slots point to it, so slots
			// assigned 1,3,1,3 give a count of 2.
			for (int input = 0; input < chanInfo.InputsCount; input++)
			{
				for (int timeSlot = 0; timeSlot < chanConfig.TimeSlots.Length; timeSlot++)
				{
					if (chanConfig.TimeSlots[timeSlot].Input == input)
					{
						timeSlotCount++;
						break;
					}
				}
			}

			// display effective rate
			switch (timeSlotCount)
			{
				case 0:
					chanEffRateLabel.Text = "Not sampled";
					break;
				case 1:
					chanEffRateLabel.Text = "Effective rate: " + (chanSampleRate).ToString("N0") + " S/s";
					break;
				case 2:
					chanEffRateLabel.Text = "Effective rate: " + (chanSampleRate/2).ToString("N0") + " S/s";
					break;
				// Three or four distinct inputs both divide the rate by four.
				case 3:
				case 4:
					chanEffRateLabel.Text = "Effective rate: " + (chanSampleRate/4).ToString("N0") + " S/s";
					break;
				default:
					chanEffRateLabel.Text = "Effective rate: ??? S/s";
					break;
			}

		}

		/// <summary>
		/// Applies the mode rules to the controls, runs the input check handler so time slots and
		/// anInCount match the checks, then refreshes the rate label.
		/// </summary>
		void EnforceDisplayRules()
		{
			if (inEnforceDisplayRules) return;
			inEnforceDisplayRules = true;

			if (chanModeCombo.SelectedIndex == chanModeDisIndex)
			{
				// Disabled mode greys out every control inside the group, nested ones included,
				// and then re-enables only the mode selector so the channel can be switched back
				// on.
				EnableAll(groupBox1, false);
				chanModeCombo.Enabled = true;

				// Labels
				if ( inputsLabel != null )
					for (int input = 0; input < inputsCheck.Length; input++)
					{
						inputsLabel[input].Text = (input).ToString();
					}
			}
			else if (chanModeCombo.SelectedIndex == chanModeSingleIndex)
			{
				EnableAll(groupBox1, true);

				// Recounts the checks and reassigns time slots; its own call back into this method
				// returns at once because of the guard.
				inputCheck_CheckedChanged(null,null);

				// disallow filter if more than one channel is in use
				chanUseFilterCheck.Enabled = (anInCount == 1);
				chanUseFilterLabel.Enabled = chanUseFilterCheck.Enabled;
				chanConfig.Filter = (chanUseFilterCheck.Checked && chanUseFilterCheck.Enabled);

				// Labels
				if ( inputsLabel != null )
					for (int input = 0; input < inputsCheck.Length; input++)
					{
						inputsLabel[input].Text = (input).ToString();
					}
			}
			else if (chanModeCombo.SelectedIndex == chanModeDiffIndex)
			{
				EnableAll(groupBox1, true);

				// Labels
				if ( inputsLabel != null )
				{
					// Only the first two inputs are used as pairs, labelled "0/2" and "1/3", so
					// this branch reads labels 0 and 1 and needs at least two inputs.
					for (int input = 0; input < 2; input++)
					{
						inputsLabel[input].Text = input + "/" + (input + 2);
					}
					for (int input = 2; input < inputsCheck.Length; input++)
					{
						inputsCheck[input].Enabled = false;
						// Unchecking raises CheckedChanged, and the resulting handler run reaches
						// this method again only to be stopped by the guard.
						inputsCheck[input].Checked = false;
						inputsText[input].Enabled = false;
						inputsLabel[input].Enabled = false;
						inputsLabel[input].Text = "-";
					}
				}
				inputCheck_CheckedChanged(null,null);

				// disallow filter if more than one channel is in use
				chanUseFilterCheck.Enabled = (anInCount == 1);
				chanUseFilterLabel.Enabled = chanUseFilterCheck.Enabled;
				chanConfig.Filter = (chanUseFilterCheck.Checked && chanUseFilterCheck.Enabled);
			}

			RefreshData();

			inEnforceDisplayRules = false;
		}

		/// <summary>
		/// Recurses into children, so controls inside singleEndedGroupBox are switched as well.
		/// </summary>
		void EnableAll(System.Windows.Forms.Control parentControl, bool theEnable)
		{
			for (int i = 0; i < parentControl.Controls.Count; i++)
			{
				parentControl.Controls[i].Enabled = theEnable;
				EnableAll(parentControl.Controls[i], theEnable);
			}
		}

		#endregion

		#region Control Event Handlers

		/// <summary>
		/// Maps the combo position onto the channel mode; any other index leaves the mode
		/// unchanged, and the display rules are reapplied in every case.
		/// </summary>
		void chanModeCombo_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (chanModeCombo.SelectedIndex == chanModeDisIndex)
				chanConfig.Mode = Module_Engine.AdcChannelMode.Disabled;
			else if (chanModeCombo.SelectedIndex == chanModeSingleIndex)
				chanConfig.Mode = Module_Engine.AdcChannelMode.SingleEnded;
			else if (chanModeCombo.SelectedIndex == chanModeDiffIndex)
				chanConfig.Mode = Module_Engine.AdcChannelMode.Differential;
			EnforceDisplayRules();
		}

		private void chanRangeCombo_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			chanConfig.Gain = chanRangeCombo.SelectedIndex;
		}

		private void chanUseFilter_CheckedChanged(object sender, System.EventArgs e)
		{
			// A ticked box that is disabled because several inputs are in use does not turn the
			// filter on.
			chanConfig.Filter = (chanUseFilterCheck.Checked && chanUseFilterCheck.Enabled);
		}

		/// <summary>
		/// Also called directly with null arguments from EnforceDisplayRules; after this method, at
		/// least one input is always checked.
		/// </summary>
		private void inputCheck_CheckedChanged(object sender, System.EventArgs e)
		{
			// guard agains calls with invalid programming
			if ( inputsCheck == null || inputsCheck.Length == 0 )
				return;

			anInCount = 0;
			for (int i = 0; i < inputsCheck.Length; i++)
			{
				if (inputsCheck[i].Checked)
					anInCount++;
			}

			// At least one input must stay selected: the box the user just cleared is ticked again
			// if it is enabled, otherwise input 0 is. Setting Checked raises this handler again.
			if (anInCount <= 0)
			{
				if (sender != null && sender is CheckBox && (sender as CheckBox).Enabled)
					(sender as CheckBox).Checked = true;
				else
					(inputsCheck[0]).Checked = true;
			}

			// count selected inputs
			int[] selectedInputs = new int[inputsCheck.Length];
			int selectedInputsCount = 0;
			for (int i = 0; i < inputsCheck.Length; i++)
			{
				if (inputsCheck[i].Checked)
				{
					selectedInputs[selectedInputsCount] = i;
					selectedInputsCount ++;
				}
			}

			if ( selectedInputsCount == 0 )
				throw new System.Exception("inputsCount == 0");

			// first n time slots are used, where n = count of inputs
			// we do it this way so we can change the sample rate to
			// compensate for a slow input
			for (int i = 0; i < chanConfig.TimeSlots.Length; i++)
			{
				// Time slots cycle through the checked inputs in order; with inputs 1 and 3
				// checked and four slots the slots become 1, 3, 1, 3.
				chanConfig.TimeSlots[i].Input = selectedInputs[i%selectedInputsCount];
			}

			EnforceDisplayRules();
		}

		private void inputText_TextChanged(object sender, System.EventArgs e)
		{
			// If the sender is a TextBox, track it's .Text as the Tag of the TextBox
			// this will let us export the user specified names on demand
			if (sender is TextBox && !defaultsLoading)
			{
				(sender as TextBox).Tag = (sender as TextBox).Text;
			}
		}

		private void inputText_Leave(object sender, System.EventArgs e)
		{
		}

		private void inputText_KeyPress(object sender, KeyPressEventArgs e)
		{
			// hit enter is really the same as leaving
			if (e.KeyChar == (char) Keys.Enter)
				inputText_Leave(sender, null);
		}
		#endregion

		#region SaveLoadSettingss
	

		/// <summary>
		/// Stores display strings, such as the mode text and range text "-5 &lt;-&gt; 5 V", so
		/// LoadFromXML can select the combo items by matching that text.
		/// </summary>
		public bool SaveToXML(XmlDocument xDoc, XmlElement xRootElement)
		{
			XmlElement newElement;

			newElement = (XmlElement) xRootElement.AppendChild(xDoc.CreateElement("Mode"));
			newElement.InnerText = chanModeCombo.Text;
			newElement = (XmlElement) xRootElement.AppendChild(xDoc.CreateElement("Range"));
			newElement.InnerText = chanRangeCombo.Text;
			newElement = (XmlElement) xRootElement.AppendChild(xDoc.CreateElement("Filter"));
			newElement.InnerText = chanUseFilterCheck.Checked.ToString();

			XmlElement inputsElement = (XmlElement) xRootElement.AppendChild(xDoc.CreateElement("Inputs"));
			XmlElement inputElement;
			for (int i=0; i < inputsCheck.Length; i++)
			{
				inputElement = (XmlElement) inputsElement.AppendChild(xDoc.CreateElement("Input"));
				newElement = (XmlElement) inputElement.AppendChild(xDoc.CreateElement("InputNum"));
				newElement.InnerText = (i).ToString();
				newElement = (XmlElement) inputElement.AppendChild(xDoc.CreateElement("Selected"));
				newElement.InnerText = inputsCheck[i].Checked.ToString();
				// A UserName element is written only for inputs whose Tag holds a non-empty name;
				// inputs still showing the default text get none.
				if( inputsText[i].Tag != null && ((string) inputsText[i].Tag) != "" )
				{
					newElement = (XmlElement) inputElement.AppendChild(xDoc.CreateElement("UserName"));
					newElement.InnerText = inputsText[i].Text;
				}
			}

			return true;
		}

		/// <summary>
		/// Returns false only when the root element is null; missing child elements leave their
		/// controls as they are.
		/// </summary>
		public bool LoadFromXML(XmlDocument xDoc, XmlElement xRootElement)
		{
			if (xRootElement != null)
			{
				XmlNode thisNode;
				XmlNode inputsNode;
				XmlNode inputsChannelNode;

				thisNode = xRootElement.SelectSingleNode("Mode");
				if (thisNode != null)
				{
					// Selecting by text raises the mode handler, which updates chanConfig and
					// reapplies the display rules.
					chanModeCombo.SelectedItem = thisNode.InnerText;
				}

				thisNode = xRootElement.SelectSingleNode("Range");
				if (thisNode != null)
				{
					chanRangeCombo.SelectedItem = thisNode.InnerText;
				}

				thisNode = xRootElement.SelectSingleNode("Filter");
				if (thisNode != null)
				{
					chanUseFilterCheck.Checked = System.Convert.ToBoolean(thisNode.InnerText);
				}

				inputsNode = xRootElement.SelectSingleNode("Inputs");

				// turn off tag updating
				defaultsLoading = true;

				// show all user names first, then update checks
				for(int pass = 0; pass < 2; pass++)
				{

					for (int i = 0; i < inputsCheck.Length; i++)
					{
						// XPath picks the Input element whose InputNum child equals the index, so
						// the order of entries in the file does not matter.
						inputsChannelNode = inputsNode.SelectSingleNode("Input[InputNum='" + i.ToString() + "']");
						if (inputsChannelNode != null && inputsChannelNode.GetType() == typeof(XmlElement))
						{

							thisNode = inputsChannelNode.SelectSingleNode("Selected");
							if (thisNode != null)
							{
								inputsCheck[i].Checked = System.Convert.ToBoolean(thisNode.InnerText);
							}

							thisNode = inputsChannelNode.SelectSingleNode("UserName");
							if (thisNode != null && thisNode.InnerText != "")
							{
								inputsText[i].Text = thisNode.InnerText;
								// Tag is set by hand because defaultsLoading stops TextChanged
								// from copying the name.
								inputsText[i].Tag = thisNode.InnerText;
							}
							else
							{
								inputsText[i].Text = "Input # " + i.ToString().PadLeft(2);
								inputsText[i].Tag = null;
							}
						}
					}
				}
				// turn on tag updating
				defaultsLoading = false;

				return true;
			}
			return false;

		}

		#endregion

	}

}
