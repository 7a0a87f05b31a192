/*
 * A user control that draws the last data block's signals as voltage-against-time traces on a
 * panel. SetDaq supplies the message delegate. PrepareToRun sets the signal list and drops the old
 * block, TimerTick takes a new signal list when the image reports a configuration change, and
 * DispData stores each block. These calls only store data and invalidate. graphPanel_Paint does
 * the work: it decodes the block through the static Traces, scales to the widest voltage range and
 * the latest time, and reports failures through the delegate.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DaqModule
{
	/// <summary>
	/// The Graph tab of Module_Base: the signals of the last data block, in volts against the
	/// time from the block's first cycle, one trace per signal in its display colour, with the
	/// signal names as a legend.
	/// </summary>
	public class module_graph : System.Windows.Forms.UserControl
	{
		private Module_Engine daq;
		private Com.Ixtabex.MessageForm.MessageDelegate messDelegate;
		/// <summary>
		/// Starts empty rather than null, so SignalColour can loop before any list arrives; it
		/// supplies only colours, matched by channel and input.
		/// </summary>
		private Module_Base.AnalogSignalList[] signalList = new Module_Base.AnalogSignalList[0];
		private Module_Base.DataBlock_1_1 dataBlock;
		private Panel graphPanel;

		public module_graph()
		{
			InitializeComponent();
		}

		public void SetDaq(Module_Engine theDaq, Com.Ixtabex.MessageForm.MessageDelegate newMessDelegate)
		{
			daq = theDaq;
			messDelegate = newMessDelegate;
		}

		/// <summary>Follows the module's signals (names and colours) while it is configured.</summary>
		public void TimerTick(ref Module_Base.ModuleImage theImage)
		{
			// Only a changed configuration replaces the list.
			if(theImage.signalList != null && theImage.configChanged)
			{
				signalList = theImage.signalList;
				graphPanel.Invalidate();
			}
		}

		/// <summary>The signals of the run, with their calibration and colours.</summary>
		public void PrepareToRun(Module_Base.AnalogSignalList[] theSignals)
		{
			signalList = theSignals;
			dataBlock = null;
			graphPanel.Invalidate();
		}

		public void DispData(Module_Base.DataBlock_1_1 theData)
		{
			// A null block keeps the previous block on screen.
			if(theData == null)
			{
				return;
			}
			dataBlock = theData;
			graphPanel.Invalidate();
		}

		/// <summary>
		/// The points of each of the block's signals: time (s) from its first cycle, volts. A cycle
		/// holds one word per time slot and sampled channel, which the decode map gives a signal.
		/// </summary>
		public static List<PointF>[] Traces(Module_Base.DataBlock_1_1 theBlock)
		{
			List<PointF>[] traces = new List<PointF>[theBlock.signals.Length];
			for(int i = 0; i < traces.Length; i++)
			{
				traces[i] = new List<PointF>();
			}
			// Each cycle begins with a count spread over two words, high word first; for example,
			// words 1 and 2 give 65538.
			ulong firstCycle = ((ulong)theBlock.rawDataArray[0] << 16) + theBlock.rawDataArray[1];
			// Only whole cycles are read; a partial cycle at the end is ignored.
			for(int ii = 0; ii + theBlock.rawDataCycleSize <= theBlock.rawDataSize; ii += theBlock.rawDataCycleSize)
			{
				ulong cycle = ((ulong)theBlock.rawDataArray[ii] << 16) + theBlock.rawDataArray[ii + 1];
				// A count below the first one is taken to have wrapped past 32 bits. Adding 2^32
				// keeps time rising: a first count of 0xFFFFFFFF followed by 0 gives one cycle
				// later.
				if(cycle < firstCycle)
				{
					cycle += 0x100000000UL;
				}
				for(int jj = 0; jj < theBlock.rawNumTimeSlots; jj++)
				{
					// Each cycle spans rawNumTimeSlots sample periods, slot jj starts jj periods
					// in, and dividing by 1e9 gives seconds. With a period of 1000, 4 slots, 2
					// cycles in and slot 1, this gives (8000 + 1000) / 1e9 = 9 µs.
					double seconds = ((double)(cycle - firstCycle) * theBlock.sample_period * theBlock.rawNumTimeSlots + (double)jj * theBlock.sample_period) / 1e9;
					for(int kk = 0; kk < theBlock.rawDataChanPerSlot; kk++)
					{
						// A negative map entry marks a channel position that carries no signal.
						int signalNum = theBlock.rawDataSignalDecodeMap[jj][kk];
						if(signalNum < 0)
						{
							continue;
						}
						// Slot data starts after the two count words, at a stride of
						// rawDataChanPerSlot + rawDataDigOffset. With 3 channels and an offset of
						// 1, slot 2 channel 0 is at ii + 10.
						double raw = theBlock.rawDataArray[ii + 2 + (theBlock.rawDataChanPerSlot + theBlock.rawDataDigOffset) * jj + kk];
						traces[signalNum].Add(new PointF((float)seconds, (float)(raw * theBlock.signals[signalNum].gainMult + theBlock.signals[signalNum].gainOffset)));
					}
				}
			}
			return traces;
		}

		private Color SignalColour(int theChannel, int theInput)
		{
			foreach(Module_Base.AnalogSignalList signal in signalList)
			{
				if(signal.chanNum == theChannel && signal.inputNum == theInput)
				{
					return signal.dispColour;
				}
			}
			return Color.Black;
		}

		private void graphPanel_Paint(object sender, PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.Clear(Color.White);
			// Leaves 40 pixels on the left for the volt labels and 30 below for the time and
			// legend; Math.Max keeps the plot at least 1 pixel in a tiny panel.
			Rectangle plot = new Rectangle(40, 10, Math.Max(1, graphPanel.Width - 50), Math.Max(1, graphPanel.Height - 40));
			Pen gridPen = new Pen(Color.Silver);
			for(int i = 0; i <= 10; i++)
			{
				g.DrawLine(gridPen, plot.Left + plot.Width * i / 10, plot.Top, plot.Left + plot.Width * i / 10, plot.Bottom);
				g.DrawLine(gridPen, plot.Left, plot.Top + plot.Height * i / 10, plot.Right, plot.Top + plot.Height * i / 10);
			}
			// The grid is drawn even without data; traces need at least one whole cycle.
			if(dataBlock == null || dataBlock.signals == null || dataBlock.signals.Length == 0 || dataBlock.rawDataSize < dataBlock.rawDataCycleSize)
			{
				return;
			}

			try
			{
				List<PointF>[] traces = Traces(dataBlock);
				double voltMax = 0, timeMax = 0;
				foreach(Module_Base.DataBlock_1_1.SignalList signal in dataBlock.signals)
				{
					// The scale is symmetric, set by the largest absolute limit of any signal, so
					// all traces share one axis.
					voltMax = Math.Max(voltMax, Math.Max(Math.Abs(signal.voltMax), Math.Abs(signal.voltMin)));
				}
				foreach(List<PointF> trace in traces)
				{
					foreach(PointF p in trace)
					{
						timeMax = Math.Max(timeMax, p.X);
					}
				}
				// Avoids division by zero below, for example when a block of one cycle and one
				// slot puts every point at time 0.
				if(voltMax <= 0 || timeMax <= 0)
				{
					return;
				}
				g.DrawString("+" + voltMax.ToString("0.##") + " V", Font, Brushes.Black, 0, plot.Top);
				g.DrawString("-" + voltMax.ToString("0.##") + " V", Font, Brushes.Black, 0, plot.Bottom - Font.Height);
				g.DrawString((timeMax * 1000).ToString("0.###") + " ms", Font, Brushes.Black, plot.Right - 60, plot.Bottom + 4);

				for(int k = 0; k < traces.Length; k++)
				{
					// Looks up the colour by channel and input in signalList, falling back to
					// black when no entry matches.
					Color colour = SignalColour(dataBlock.signals[k].channelNum, dataBlock.signals[k].inputNum);
					// Legend entries sit 120 pixels apart along the bottom; a blank user name
					// falls back to "ADC channel.input".
					g.DrawString(dataBlock.signals[k].userName != "" ? dataBlock.signals[k].userName : "ADC " + dataBlock.signals[k].channelNum + "." + dataBlock.signals[k].inputNum,
						Font, new SolidBrush(colour), plot.Left + 5 + 120 * k, plot.Bottom + 4);
					// DrawLines needs at least two points.
					if(traces[k].Count < 2)
					{
						continue;
					}
					Point[] points = new Point[traces[k].Count];
					for(int i = 0; i < points.Length; i++)
					{
						points[i].X = plot.Left + (int)Math.Round(traces[k][i].X / timeMax * plot.Width);
						// +voltMax maps to the top and -voltMax to the bottom, with values beyond
						// the range clamped. With voltMax 5, a value of 2.5 sits (5 - 2.5) / 10 =
						// a quarter of the way down.
						points[i].Y = plot.Top + (int)Math.Round((voltMax - Math.Max(-voltMax, Math.Min(voltMax, traces[k][i].Y))) / (2 * voltMax) * plot.Height);
					}
					g.DrawLines(new Pen(colour), points);
				}
			}
			catch(Exception ex)
			{
				// A paint failure is reported rather than rethrown, so the panel keeps repainting.
				if(messDelegate != null)
				{
					messDelegate(this, "ModuleGraph:-" + ex.ToString());
				}
			}
		}

		private void InitializeComponent()
		{
			this.graphPanel = new Panel();
			this.SuspendLayout();
			//
			// graphPanel
			//
			this.graphPanel.BackColor = Color.White;
			this.graphPanel.Dock = DockStyle.Fill;
			this.graphPanel.Name = "graphPanel";
			this.graphPanel.Paint += new PaintEventHandler(this.graphPanel_Paint);
			this.graphPanel.Resize += new EventHandler((s, e) => this.graphPanel.Invalidate());
			//
			// module_graph
			//
			this.Controls.Add(this.graphPanel);
			this.Name = "module_graph";
			this.Size = new Size(816, 423);
			this.ResumeLayout(false);
		}
	}
}
