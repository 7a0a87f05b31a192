/*
 * Holds the vertical settings of one graph signal, keeps them within the set limits and reports
 * user changes through events. Each user input (rotary switch, the two text entries, the track
 * bar) passes through ShowVoltsPerDiv or ShowOffset, which clamp the value, store it and update
 * the displays. After that, RaiseSettingsChanged reports the stored offset, volts per division and
 * colour. SetValues and SetMasterValues show values from outside with settingValues set, so those
 * updates raise no event. MaxVDiv, MinVDiv, MaxOffset and MinOffset should be set before any value
 * is shown, because every value is clamped to them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SyncGraph
{
	/// <summary>
	/// The vertical settings of one graph signal: the signal, its volts per division (rotary
	/// switch and entry) and its offset (entry and track), clamped to the set limits. A change
	/// raises SigSettingsChanged with the signal; choosing another signal raises
	/// NewSignalSelected. The master control has a caption in place of the signal choice.
	/// </summary>
	public class YGraphSettings : UserControl
	{
		/// <summary>
		/// Carries the signal (null from a master control), the clamped offset and volts per
		/// division, and the colour last given to SetValues.
		/// </summary>
		public delegate void SettingsChangedEventHandler(object sender, EventArgs e, object theSignal, float newOffset, float newVoltDiv, Color newColour);
		public delegate void SigChangedEventHandler(object sender, EventArgs e, object newSignal);

		public event SettingsChangedEventHandler SigSettingsChanged;
		public event SigChangedEventHandler NewSignalSelected;

		public RotarySwitch voltDivRotSw;
		public ComboBox signalCombo;
		private Label captionLabel;
		private Label voltDivLabel;
		private TextBox voltDivEdit;
		private Label offsetLabel;
		private TextBox dcOffsetEdit;
		private TrackBar dcOffsetTrack;

		private bool borderLeft, borderRight, borderTop, borderBot;
		private double maxVDiv, minVDiv, maxOffset, minOffset;
		private float voltsPerDiv = 1f;
		private float offset = 0f;
		private Color colour = SystemColors.Control;
		/// <summary>
		/// True while values are pushed in from outside; RaiseSettingsChanged does nothing while it
		/// is set.
		/// </summary>
		private bool settingValues;

		public YGraphSettings()
		{
			InitializeComponent();
		}

		public bool BorderLeft { get { return borderLeft; } set { borderLeft = value; Invalidate(); } }
		public bool BorderRight { get { return borderRight; } set { borderRight = value; Invalidate(); } }
		public bool BorderTop { get { return borderTop; } set { borderTop = value; Invalidate(); } }
		public bool BorderBot { get { return borderBot; } set { borderBot = value; Invalidate(); } }

		public double MaxVDiv { get { return maxVDiv; } set { maxVDiv = value; } }
		public double MinVDiv { get { return minVDiv; } set { minVDiv = value; } }
		public double MaxOffset
		{
			get { return maxOffset; }
			// The track bar works in tenths of a volt, so a limit of 2.5 V becomes 25.
			set { maxOffset = value; dcOffsetTrack.Maximum = (int)Math.Round(value * 10); }
		}
		public double MinOffset
		{
			get { return minOffset; }
			set { minOffset = value; dcOffsetTrack.Minimum = (int)Math.Round(value * 10); }
		}

		/// <summary>Shows a signal's settings, raising no event.</summary>
		public void SetValues(float theOffset, float theVoltsPerDiv, Color theColour)
		{
			colour = theColour;
			signalCombo.BackColor = theColour;
			SetMasterValues(theOffset, theVoltsPerDiv);
		}

		/// <summary>Shows the settings the master gave, raising no event.</summary>
		public void SetMasterValues(float theOffset, float theVoltsPerDiv)
		{
			settingValues = true;
			ShowVoltsPerDiv(theVoltsPerDiv);
			ShowOffset(theOffset);
			// The switch is set after the clamp, so it shows the clamped value. If this raises the
			// switch's Changed event, that handler runs while settingValues is still true and
			// reports nothing.
			voltDivRotSw.SetValue(voltsPerDiv);
			settingValues = false;
		}

		/// <summary>Makes this the control that sets every signal, under a caption.</summary>
		public void MakeMaster(string theCaption)
		{
			captionLabel.Text = theCaption;
			captionLabel.Visible = true;
			signalCombo.Visible = false;
		}

		/// <summary>Enables the settings; the signal choice stays usable.</summary>
		public void EnableAll(bool theEnable)
		{
			voltDivRotSw.Enabled = theEnable;
			voltDivEdit.Enabled = theEnable;
			dcOffsetEdit.Enabled = theEnable;
			dcOffsetTrack.Enabled = theEnable;
		}

		private void ShowVoltsPerDiv(float theVoltsPerDiv)
		{
			// With both limits still at 0, every value clamps to 0.
			voltsPerDiv = (float)Math.Max(minVDiv, Math.Min(maxVDiv, theVoltsPerDiv));
			voltDivEdit.Text = voltsPerDiv.ToString("N2") + " V";
		}

		private void ShowOffset(float theOffset)
		{
			offset = (float)Math.Max(minOffset, Math.Min(maxOffset, theOffset));
			dcOffsetEdit.Text = offset.ToString("N2") + " V";
			// The offset is truncated to tenths (1.27 V puts the thumb at 12) and kept within the
			// track's rounded limits.
			dcOffsetTrack.Value = Math.Max(dcOffsetTrack.Minimum, Math.Min(dcOffsetTrack.Maximum, (int)(offset * 10)));
		}

		/// <summary>The number in an entry ("1.5 V" reads 1.5), or the fallback.</summary>
		private static float Entry(TextBox theBox, float theFallback)
		{
			float value;
			// A unit of "V" is stripped. Text that does not parse returns the fallback, which the
			// callers pass as the current value, so a bad entry just shows the old value again.
			if (float.TryParse(theBox.Text.Replace("V", "").Trim(), out value)) return value;
			return theFallback;
		}

		private void RaiseSettingsChanged()
		{
			if (settingValues || SigSettingsChanged == null) return;
			// The master hides the combo, so its event passes null as the signal.
			SigSettingsChanged(this, EventArgs.Empty, signalCombo.Visible ? signalCombo.SelectedItem : null, offset, voltsPerDiv, colour);
		}

		private void voltDivRotSw_Changed(object sender, EventArgs e)
		{
			ShowVoltsPerDiv((float)voltDivRotSw.RawValue());
			RaiseSettingsChanged();
		}

		private void voltDivEdit_Leave(object sender, EventArgs e)
		{
			ShowVoltsPerDiv(Entry(voltDivEdit, voltsPerDiv));
			RaiseSettingsChanged();
		}

		private void dcOffsetEdit_Leave(object sender, EventArgs e)
		{
			ShowOffset(Entry(dcOffsetEdit, offset));
			RaiseSettingsChanged();
		}

		private void dcOffsetTrack_Scroll(object sender, EventArgs e)
		{
			// Converts tenths back to volts; position 12 gives 1.2 V.
			ShowOffset(dcOffsetTrack.Value / 10f);
			RaiseSettingsChanged();
		}

		private void entry_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Enter applies the entry as leaving the box would. Any sender other than voltDivEdit
			// is taken to be the offset box.
			if (e.KeyChar == (char)Keys.Enter)
			{
				if (sender == voltDivEdit) voltDivEdit_Leave(sender, e);
				else dcOffsetEdit_Leave(sender, e);
			}
		}

		private void signalCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (NewSignalSelected != null) NewSignalSelected(this, e, signalCombo.SelectedItem);
		}

		private void YGraphSettings_Paint(object sender, PaintEventArgs e)
		{
			Pen pen = SystemPens.ControlDark;
			// Edges are drawn at Width - 1 and Height - 1, the last pixel inside the control.
			if (borderLeft) e.Graphics.DrawLine(pen, 0, 0, 0, Height - 1);
			if (borderRight) e.Graphics.DrawLine(pen, Width - 1, 0, Width - 1, Height - 1);
			if (borderTop) e.Graphics.DrawLine(pen, 0, 0, Width - 1, 0);
			if (borderBot) e.Graphics.DrawLine(pen, 0, Height - 1, Width - 1, Height - 1);
		}

		private void InitializeComponent()
		{
			this.signalCombo = new ComboBox();
			this.captionLabel = new Label();
			this.voltDivRotSw = new RotarySwitch();
			this.voltDivLabel = new Label();
			this.voltDivEdit = new TextBox();
			this.offsetLabel = new Label();
			this.dcOffsetEdit = new TextBox();
			this.dcOffsetTrack = new TrackBar();
			((System.ComponentModel.ISupportInitialize)(this.dcOffsetTrack)).BeginInit();
			this.SuspendLayout();
			//
			// signalCombo
			//
			this.signalCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			this.signalCombo.Location = new Point(4, 4);
			this.signalCombo.Name = "signalCombo";
			this.signalCombo.Size = new Size(160, 21);
			this.signalCombo.TabIndex = 0;
			this.signalCombo.SelectedIndexChanged += new EventHandler(this.signalCombo_SelectedIndexChanged);
			//
			// captionLabel
			//
			this.captionLabel.Location = new Point(4, 6);
			this.captionLabel.Name = "captionLabel";
			this.captionLabel.Size = new Size(160, 17);
			this.captionLabel.Visible = false;
			//
			// voltDivRotSw
			//
			this.voltDivRotSw.Location = new Point(4, 30);
			this.voltDivRotSw.Name = "voltDivRotSw";
			this.voltDivRotSw.Size = new Size(80, 51);
			this.voltDivRotSw.TabIndex = 1;
			this.voltDivRotSw.Changed += new RotarySwitch.SwChangedEventHandler(this.voltDivRotSw_Changed);
			//
			// voltDivLabel
			//
			this.voltDivLabel.AutoSize = true;
			this.voltDivLabel.Location = new Point(88, 28);
			this.voltDivLabel.Name = "voltDivLabel";
			this.voltDivLabel.Text = "V/Div.";
			//
			// voltDivEdit
			//
			this.voltDivEdit.Location = new Point(88, 44);
			this.voltDivEdit.Name = "voltDivEdit";
			this.voltDivEdit.Size = new Size(56, 20);
			this.voltDivEdit.TabIndex = 2;
			this.voltDivEdit.Leave += new EventHandler(this.voltDivEdit_Leave);
			this.voltDivEdit.KeyPress += new KeyPressEventHandler(this.entry_KeyPress);
			//
			// offsetLabel
			//
			this.offsetLabel.AutoSize = true;
			this.offsetLabel.Location = new Point(88, 68);
			this.offsetLabel.Name = "offsetLabel";
			this.offsetLabel.Text = "Offset";
			//
			// dcOffsetEdit
			//
			this.dcOffsetEdit.Location = new Point(88, 84);
			this.dcOffsetEdit.Name = "dcOffsetEdit";
			this.dcOffsetEdit.Size = new Size(56, 20);
			this.dcOffsetEdit.TabIndex = 3;
			this.dcOffsetEdit.Leave += new EventHandler(this.dcOffsetEdit_Leave);
			this.dcOffsetEdit.KeyPress += new KeyPressEventHandler(this.entry_KeyPress);
			//
			// dcOffsetTrack
			//
			this.dcOffsetTrack.Location = new Point(146, 28);
			this.dcOffsetTrack.Name = "dcOffsetTrack";
			this.dcOffsetTrack.Orientation = Orientation.Vertical;
			this.dcOffsetTrack.Size = new Size(22, 100);
			this.dcOffsetTrack.TabIndex = 4;
			this.dcOffsetTrack.TickStyle = TickStyle.None;
			this.dcOffsetTrack.Scroll += new EventHandler(this.dcOffsetTrack_Scroll);
			//
			// YGraphSettings
			//
			this.Controls.Add(this.signalCombo);
			this.Controls.Add(this.captionLabel);
			this.Controls.Add(this.voltDivRotSw);
			this.Controls.Add(this.voltDivLabel);
			this.Controls.Add(this.voltDivEdit);
			this.Controls.Add(this.offsetLabel);
			this.Controls.Add(this.dcOffsetEdit);
			this.Controls.Add(this.dcOffsetTrack);
			this.Name = "YGraphSettings";
			this.Size = new Size(172, 132);
			this.Paint += new PaintEventHandler(this.YGraphSettings_Paint);
			((System.ComponentModel.ISupportInitialize)(this.dcOffsetTrack)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
