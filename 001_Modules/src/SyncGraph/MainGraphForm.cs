/*
 * Shows voltage signals from acquisition-module data blocks as a scrolling, triggerable graph,
 * with a signal tree, per-signal Y-scale controls, zoom, cursor and CSV/image export. NewData
 * queues incoming blocks and uses BeginInvoke to run ProcessBlocks on the form's thread.
 * ProcessBlocks decodes each block into per-signal ring buffers, creating signals and their tree
 * nodes through AddSignalMapping and AddNode, and feeds every sample to CheckTrigger. Painting
 * calls ReGenGraphBit, which lays the signals over the grid bitmap made by ReGenBackBit and then,
 * in the repeating trigger modes, rearms the trigger and empties the buffers. The handlers share
 * the signals collection, the trigger state, the division ranges and the drawn time window, so a
 * change to any of these is followed by setting graphUpDateRequired and invalidating the picture
 * box.
 */
using System;
using System.Drawing;
using System.Xml;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Globalization;

namespace SyncGraph
{
	/// <summary>
	/// Form that owns the signal buffers, the trigger state machine and every control that views or
	/// edits them; each method runs on the form's thread, and the one public entry for data,
	/// NewData, hands its work to that thread through BeginInvoke.
	/// </summary>
	public class MainGraphForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Nanoseconds per second. In the normal and single trigger modes, a trigger stops
		/// gathering once common time is one second past the trigger.
		/// </summary>
		const UInt64 TenPower9 = 1000000000;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ContextMenu contextMenuSignalTree;
		private System.Windows.Forms.MenuItem menuItemSigTreeEnDis;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TrackBar trigEdgeTrack;
		private System.Windows.Forms.Button trigReArmBut;
		private Com.Ixtabex.NumericEntryTextBox trigLevelText;
		private System.Windows.Forms.TrackBar trigLevTrack;
		private System.Windows.Forms.ComboBox trigSignalCombo;
		private System.Windows.Forms.Label trigLevelLabel;
		private System.Windows.Forms.Label trigEdgeFLabel;
		private System.Windows.Forms.Label trigEdgeRLabel;
		private System.Windows.Forms.Panel botControlsPanel;
		private SyncGraph.RotarySwitch rotSwTimeBase;
		private System.Windows.Forms.Panel rotSwPanel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.RadioButton trigModeNoneCheck;
		private System.Windows.Forms.RadioButton trigModeNormalCheck;
		private System.Windows.Forms.RadioButton trigModeSingleCheck;
		private System.Windows.Forms.MenuItem menuItemSigTreeSelColour;
		private System.Windows.Forms.ImageList imageListSignalTree;
		private System.Windows.Forms.ImageList imageListToolBar;

		/// <summary>
		/// Default count of horizontal divisions. tDivMin and tDivMax hold the live range, which
		/// zoom narrows and ZoomReset restores to 0..20.
		/// </summary>
		private const float TDivMax = 20f;
		private float tDivMax = TDivMax;
		private const float TDivMin = 0f;
		/// <summary>
		/// Default vertical range of -10..+10 divisions, so 20 rows. yDivMin and yDivMax hold the
		/// live, zoomable copy.
		/// </summary>
		private const float YDivMax = 10f;
		private float yDivMax = YDivMax;
		private const float YDivMin = -10f;
		private float yDivMin = YDivMin;
		private SyncGraph.YGraphSettings yMasterGraphSettings;
		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripButton toolStripButDataSave;
		private System.Windows.Forms.ToolStripButton toolStripButGraphSave;
		private System.Windows.Forms.ToolStripButton toolStripButGraphClip;
		private System.Windows.Forms.ToolStripButton toolStripButZoomIn;
		private System.Windows.Forms.ToolStripButton toolStripButZoomOut;
		private System.Windows.Forms.ToolStripButton toolStripButResetPeakHold;
		private System.Windows.Forms.ToolStripButton toolStripButCursor;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.TreeView treeViewSignals;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label inSyncLabel;
		private System.Windows.Forms.HScrollBar hScrollBar1;
		private System.Windows.Forms.PictureBox pictureBoxGraph;
		private System.Windows.Forms.ToolStripTextBox toolStripTextCursor;
		private System.Windows.Forms.MenuItem menuItemSigTreeRename;
		/// <summary>
		/// Pixels per nanosecond and pixels per vertical division from the last draw. They stay at
		/// -1 until a graph with a valid time window has been drawn, and the mouse cursor code
		/// divides by xScale.
		/// </summary>
		private double xScale = -1f;
		private double yScale = -1f;
		private System.Windows.Forms.Splitter splitter1;
		/// <summary>
		/// Returns the Stopwatch tick rate and always reports success.
		/// </summary>
		public static bool QueryPerformanceFrequency(out long freq) { freq = System.Diagnostics.Stopwatch.Frequency; return true; }
		/// <summary>
		/// Callback that receives error text from the catch blocks. When it is null, errors are
		/// caught and dropped.
		/// </summary>
		private Com.Ixtabex.MessageForm.MessageDelegate messDelegate = null;

		/// <summary>
		/// Signature for the parameterless bool methods passed to BeginInvoke.
		/// </summary>
		private delegate bool BoolDelegate();

		// --Data processing stuff------------------
		System.Collections.ArrayList dataBlocksToProcess;
        /// <summary>
        /// Common time window across online signals: the lowest LatestNs and the highest EarliestNs
        /// seen. The sentinels 0 and UInt64.MaxValue mean "no data yet", and trigger rearm and
        /// rearm-button clicks restore them.
        /// </summary>
        UInt64 latestGlobalNs = 0;
        UInt64 earliestGlobalNs = UInt64.MaxValue;
		/// <summary>
		/// Starts at MinValue, so the first NewData call always finds more than two seconds of
		/// silence and marks every signal offline.
		/// </summary>
		DateTime lastDataRecievedTime = DateTime.MinValue;
		bool dataIsInSync = false;
		/// <summary>
		/// Start reference of the first signal that came online. Zero means unset; SetAllSigOffline
		/// clears it, and the next signal to arrive sets it again.
		/// </summary>
		UInt64 globalStartNsRef = 0;
		/// <summary>
		/// Guard that stops a queued ProcessBlocks call from starting a second decode pass while
		/// one is running.
		/// </summary>
		bool processingBlocks = false;

		// --Time scale values----------------------
		float tDivMin = TDivMin;
		/// <summary>
		/// Multiplier from seconds to displayed time units: 1e3 for ms and 1e6 for µs.
		/// TimeBaseChanged chooses it together with the unit text and the number format.
		/// </summary>
		double scaleDispTimeMult = 1e6;
		string scaleDispTimeUnits = "";
		string scaleDispTimeFormat = "";

		// --Amplitude scale values-----------------
		float scaleDispVoltOffset = 0f;
		/// <summary>
		/// Common volts-per-division and offset used for the Y-axis labels. They are valid only
		/// when every enabled signal has the same offset and the same scale.
		/// </summary>
		float scaleDispVolt_Div = 1;
		bool scaleDispVoltValid = false;

		// --Graph draw values----------------------
		int gLeft = 0;
		int gRight = 0;
		int gTop = 0;
		int gBot = 0;
		/// <summary>
		/// Time window of the last drawn graph, in signal-relative nanoseconds. The cursor, the
		/// zoom rectangle and the CSV export all map pixels to time through these values.
		/// </summary>
		UInt64 graphStartNs = 0;
		UInt64 graphEndNs = 0;
		System.Drawing.SolidBrush whiteBrush;
		System.Drawing.SolidBrush textBrush;
		System.Drawing.SolidBrush lightBrush;
		System.Drawing.Pen ctrlLightLightPen;
		System.Drawing.Pen ctrlLightPen;
		System.Drawing.Pen ctrlPen;
		System.Drawing.Pen ctrlDarkPen;
		System.Drawing.Pen ctrlDarkDarkPen;
		System.Drawing.Pen ctrlTrigPen;
		/// <summary>
		/// backBitmap holds the grid and borders; graphBitmap is a copy of it with the signals
		/// drawn over it and becomes the picture box image.
		/// </summary>
		System.Drawing.Bitmap backBitmap = null;
		System.Drawing.Bitmap graphBitmap = null;
		/// <summary>
		/// Paint regenerates graphBitmap only when this flag is set; ReGenGraphBit clears it when
		/// it completes.
		/// </summary>
		bool graphUpDateRequired = false;
		/// <summary>
		/// Flat list of alternating x,y pixel values reused for every signal's polyline.
		/// tempPtListNdx counts the used entries, and the list only grows.
		/// </summary>
		System.Collections.Generic.List<int> tempPtList = new System.Collections.Generic.List<int>();
		int tempPtListNdx = 0;

		// --Signal data contents------------------
		public delegate void NodeDelegate(TreeNode theNode);

		/// <summary>
		/// One sample. nS is the sample time minus the signal's baseline offset, so samples from
		/// different modules line up on one axis.
		/// </summary>
		private struct DataPointStruct
		{
			public UInt64 nS;
			public float volts;
		}

		/// <summary>
		/// One input channel of one module: a ring buffer of 200000 samples, display scale and
		/// colour, peak-hold values, and the tree node that shows its status.
		/// </summary>
		private class SignalStruct
		{
			/// <summary>
			/// theIDNum is the form's shared counter passed by ref, so each new signal takes the
			/// next number and the default name "Signal n".
			/// </summary>
			public SignalStruct(ref int theIDNum,
				string theModSNum, string theModUserName, string theInpUserName, 
				int theChannel, int theInput, 
				UInt64 theStartNsRef, double voltsPerDiv)
			{
				theIDNum++;
				signalName="Signal " + theIDNum.ToString();
				signalUserName="";
				moduleSNum=theModSNum;
				moduleUserName = theModUserName;
				inputUserName = theInpUserName;
				channel=theChannel;
				input=theInput;
				startNsRef = theStartNsRef;
				Enabled=true;
				OnLine = true;
				dataPoints = new DataPointStruct[200000];
				lastIndex=0;
				firstIndex=0;
				validDataPoints=0;
				baseLineDataNs=0;
				latestNs=0;
				earliestNs=0;
				ScaleOffsetVolt=0.0f;
				ScaleVoltsDiv=(float)voltsPerDiv;
				maxVolts = float.MinValue;
				minVolts = float.MaxValue;
				// Default colour from the signal number, truncated to a byte: for signal 1, red
				// 255 stays 255, green 400 becomes 144 and blue 600 becomes 88.
				byte red = (byte)(theIDNum * 200 + 55);
				byte green = (byte)((theIDNum + 1) * 200);
				byte blue = (byte)((theIDNum + 2) * 200);
				this.dispColour = Color.FromArgb(red, green, blue);

				dataUpDated = false;
			}

			/// <summary>
			/// Offset subtracted from every incoming time by AddPoint. SyncTime sets it.
			/// </summary>
			public UInt64 BaseLineDataNs
			{
				get{return baseLineDataNs;}
			}

			/// <summary>
			/// Combo boxes display items through this, so a user name, when set, replaces the
			/// default name everywhere.
			/// </summary>
			public override string ToString()
			{			
				if (signalUserName == "")
				{
					return signalName;
				}
				else
				{
					return (signalUserName);
				}
			}

			public string SourceModUser
			{
				get{return (moduleUserName);}
			}
			public string SourceMod
			{
				get{return (moduleSNum);}
			}
			public int SourceChan
			{
				get{return (channel);}
			}
			public int SourceInput
			{
				get{return (input);}
			}
			public string SourceInputUser
			{
				get{return (inputUserName);}
			}
			
			/// <summary>
			/// Identity of a signal: module serial, channel and input. User names do not take part
			/// in the match.
			/// </summary>
			public bool IsThisYou(string theSerialNum,int theChannel,int theInput)
			{
				return((moduleSNum==theSerialNum)&&(channel==theChannel)&&(input==theInput));
			}

			/// <summary>
			/// Ring buffer append. lastIndex is the newest slot and firstIndex the oldest. When the
			/// write position reaches firstIndex, the oldest point is dropped; after a Reset,
			/// firstIndex is moved onto the new point, so the buffer holds exactly one point. For
			/// example, after Reset with both at 7, the first call writes slot 8 and sets both to
			/// 8, and the second writes 9 with firstIndex still 8.
			/// </summary>
			public void AddPoint(UInt64 theNs,double theYvolts)
			{
				// We always want to make sure that there is always a least one value to measure from
				oldValue = dataPoints[lastIndex].volts;
				lastIndex++;
				if (lastIndex>=dataPoints.Length) lastIndex=0;
				if (firstIndex == lastIndex) firstIndex++;
				if (firstIndex>=dataPoints.Length) firstIndex=0;
				dataPoints[lastIndex].nS = theNs - baseLineDataNs;
				dataPoints[lastIndex].volts=(float)theYvolts;
				if (validDataPoints==0)
				{
					firstIndex++;
					if (firstIndex>=dataPoints.Length) firstIndex=0;
				}
				if (validDataPoints<dataPoints.Length) validDataPoints++;
				latestNs = dataPoints[lastIndex].nS;
				earliestNs = dataPoints[firstIndex].nS;
				latestValue = dataPoints[lastIndex].volts;

				// Peak hold. A new extreme flags the tree node for refresh and invalidates the
				// tree's parent panel, whose Paint handler calls RefreshNode. The node must
				// already be attached to a tree; AddSignalMapping attaches it before any point is
				// added.
				float temp1 = (float)theYvolts;
				if (maxVolts < temp1)
				{
					maxVolts = temp1;
					nodeNeedsRefresh = true;
					node.TreeView.Parent.Invalidate();
				}
				if (minVolts > temp1)
				{
					minVolts = temp1;
					nodeNeedsRefresh = true;
					node.TreeView.Parent.Invalidate();
				}
				// ProcessBlocks advances the common time only after every online signal has this
				// flag set, and ReGenGraphBit clears it after each draw.
				dataUpDated = true;
			}

			public string SignalName
			{
				get
				{
					if (signalUserName == "")
					{
						return(signalName);
					}
					else
					{
						return(signalUserName);
					}
				}
			}
			public string SignalUserName
			{
				get{return(signalUserName);}
				set{signalUserName=value;}
			}

			/// <summary>
			/// Setting this flags a tree refresh, but the setter returns early while the node is
			/// missing or detached, as it is during construction.
			/// </summary>
			public bool Enabled
			{
				get{return(enabled);}
				set
				{
					enabled=value;
					if (node == null) return;
					if (node.TreeView==null) return;
					nodeNeedsRefresh = true;
					node.TreeView.Parent.Invalidate();

				}
			}

			/// <summary>
			/// Offline signals are skipped by drawing, timing and export, and their tree node is
			/// struck through.
			/// </summary>
			public bool OnLine
			{
				get{return(onLine);}
				set
				{
					onLine = value;
					if (node == null) return;
					if (node.TreeView==null) return;
					node.TreeView.Parent.Invalidate();
					nodeNeedsRefresh = true;
				}
			}

			public bool InSync
			{
				get{return(inSync);}
				set{inSync=value;}
			}

			public UInt64 EarliestNs
			{
				get{return(earliestNs);}
			}
			public UInt64 LatestNs
			{
				get{return(latestNs);}
			}

			/// <summary>
			/// Slot of the newest sample. CheckTrigger stores it as the trigger position.
			/// </summary>
			public int LatestIndex
			{
				get{return(lastIndex);}
			}

			/// <summary>
			/// Value of the sample that was newest before the last AddPoint. CheckTrigger compares
			/// it with the new value to detect a level crossing.
			/// </summary>
			public float OldValue
			{
				get{return oldValue;}
			}
			public float LatestValue
			{
				get{return latestValue;}
			}
			/// <summary>
			/// Forward distance between two ring indices, wrapping at the end: with 200000 slots,
			/// from 199990 to 5 gives 5-199990+200000 = 15.
			/// </summary>
			public int IndexDifference(int startIndex, int endIndex)
			{
				int temp = endIndex - startIndex;
				if (temp < 0) temp = dataPoints.Length + temp;
				return (temp);
			}

			public float ScaleOffsetVolt
			{
				get{return scaleOffsetVolt;}
				set{scaleOffsetVolt=value;}
			}
			public float ScaleVoltsDiv
			{
				get{return scaleVoltsDiv;}
				set{scaleVoltsDiv=value;}
			}
			/// <summary>
			/// Empties the buffer logically without clearing the array; the next AddPoint starts a
			/// fresh sequence.
			/// </summary>
			public void Reset()
			{
				firstIndex=lastIndex;
				validDataPoints=0;
			}

			public bool DataUpDated
			{
				get{return dataUpDated;	}
				set{dataUpDated = value;}
			}
			// this function will return the latest index to a data point that has
			// an absolute time of less than theTime
			public int IndexFromTime(double theTime)
			{
				int temp = lastIndex;
				int count=0;
				while ((dataPoints[temp].nS > theTime)&&(count < dataPoints.Length)) 
				{
					temp = IncIndex(temp, -1);
					count++;
				}
				if (count >= dataPoints.Length) temp = firstIndex;
				return(temp);
			}
			/// <summary>
			/// An out-of-range index returns slot 0 instead of throwing, so a triggeredIndex of -1
			/// reads slot 0.
			/// </summary>
			public DataPointStruct GetDataPoint(int theIndex)
			{
				if ((theIndex < 0)||(theIndex >= dataPoints.Length))
				{
					return(dataPoints[0]);
				}
				return(dataPoints[theIndex]);
			}
			/// <summary>
			/// Clears peak hold back to the sentinels, which RefreshNode shows as "----".
			/// </summary>
			public void ResetMaxMin()
			{
				minVolts = float.MaxValue;
				maxVolts = float.MinValue;
				nodeNeedsRefresh = true;
				node.TreeView.Parent.Invalidate();
			}
			/// <summary>
			/// Adds an offset of either sign and wraps it into 0..Length-1; for example,
			/// IncIndex(1, -3) with 200000 slots gives 199998.
			/// </summary>
			public int IncIndex(int theIndex, int theIncrement)
			{
				theIndex += theIncrement;
				while (theIndex >= dataPoints.Length) theIndex -= dataPoints.Length;
				while (theIndex < 0) theIndex += dataPoints.Length;
				return (theIndex);
			}
			/// <summary>
			/// Aligns this signal's time axis. When its start reference differs from the global
			/// one, the baseline becomes syncNs-baseNs, so its latest sample maps to the current
			/// common time: syncNs 5e9 and baseNs 3e9 give a baseline of 2e9, and a later point at
			/// 5.1e9 is stored as 3.1e9. With a matching reference the baseline is 0. The buffer is
			/// then emptied.
			/// </summary>
			public bool SyncTime(ulong syncNs, ulong baseNs, UInt64 theNewStartNsRef, UInt64 theGlobalStartNsRef)
			{
				if (startNsRef != theNewStartNsRef)
				{
					startNsRef = theNewStartNsRef;				
				}
									
				UInt64 temp = 0;
				if (startNsRef != theGlobalStartNsRef)
				{
					temp = syncNs-baseNs;
				}
				baseLineDataNs = temp;

				latestNs = syncNs;
				earliestNs = latestNs;
				firstIndex=lastIndex;
				validDataPoints=0;
				return(true);
			}
			public TreeNode Node
			{
				get{return(node);}
				set{node=value;}
			}
			/// <summary>
			/// Reassigns both properties to themselves so their setters flag the node and
			/// invalidate the panel.
			/// </summary>
			public void UpdateNode()
			{
				// need to force an update to all graphical elements
				Enabled = enabled;
				OnLine = onLine;
			}

			/// <summary>
			/// Updates the child nodes by position, so it relies on AddNode's order: 2 is status, 3
			/// is the positive peak and 4 is the negative peak. The root image is 0 when enabled
			/// and 1 when disabled, and a new Font is created on every refresh.
			/// </summary>
			public void RefreshNode()
			{
				if (nodeNeedsRefresh)
					{
					if (maxVolts == float.MinValue)
					{
						node.Nodes[3].Text = "Max ----";
					}
					else
					{
						node.Nodes[3].Text = "+Peak = " + maxVolts.ToString("N3") + " volts";
					}
					if (minVolts == float.MaxValue)
					{
						node.Nodes[4].Text = "Min ----";
					}
					else
					{
						node.Nodes[4].Text = "-Peak = " + minVolts.ToString("N3") + " volts";
					}

					String tempStr = "Status - ";
					if (enabled)
					{
						node.ImageIndex=0;
						tempStr = tempStr + "Enabled";
					}
					else
					{
						node.ImageIndex=1;
						tempStr = tempStr + "Disabled";
					}						
					if (onLine)
					{
						node.NodeFont = new Font(node.TreeView.Font, node.TreeView.Font.Style);
						tempStr = tempStr + "";
						
					}
					else
					{
						node.NodeFont = new Font(node.TreeView.Font, node.TreeView.Font.Style | System.Drawing.FontStyle.Strikeout);
						tempStr = tempStr + ", No Data";
					}
					node.SelectedImageIndex = node.ImageIndex;
					node.Nodes[2].Text = tempStr;
					nodeNeedsRefresh=false;
				}
			}
			public Color DispColour
			{
				get{return (dispColour);}
				set{dispColour=value;}
			}
			private string signalName;
			private string signalUserName;
			private UInt64 startNsRef;
			private UInt64 baseLineDataNs;
			private string moduleSNum;
			private string moduleUserName;
			private string inputUserName;
			private int channel;
			private int input;
			private bool enabled;
			private bool onLine;
			private bool inSync;
			/// <summary>
			/// Ring storage of 200000 samples, allocated once per signal and never resized.
			/// </summary>
			private DataPointStruct[] dataPoints;
			private bool dataUpDated;
			private int lastIndex;
			private int firstIndex;
			/// <summary>
			/// Count of live samples, capped at the array length. Zero makes the next AddPoint also
			/// move firstIndex.
			/// </summary>
			private int validDataPoints;
			private UInt64 latestNs;
			private UInt64 earliestNs;
			private float oldValue;
			private float latestValue;
			private float scaleOffsetVolt;
			private float scaleVoltsDiv;

			private float maxVolts;
			private float minVolts;
			private TreeNode node;
			private bool nodeNeedsRefresh;
			private Color dispColour;
		}
		// ------- define a striongly typed collection of SignalStruct objects
		private class SignalCollection : System.Collections.CollectionBase 
		{
			public SignalStruct this[int index] 
			{
				get { return( (SignalStruct) List[index] ); }
				set { List[index] = value; }
			}

			public int Add( SignalStruct value ) { return( List.Add( value ) ); }
			public int IndexOf( SignalStruct value ) { return( List.IndexOf( value ) ); }
			public void Insert( int index, SignalStruct value ) { List.Insert( index, value ); }
			public void Remove( SignalStruct value ) { List.Remove( value ); }
			public bool Contains( SignalStruct value ) 
			{
				return( List.Contains( value ) );
			}

			protected override void OnInsert( int index, Object value ) 
			{
				if ( value.GetType().Name  != "SignalStruct" )
				{
					throw new ArgumentException("value must be of type SignalStruct.");
				}
			}

			protected override void OnRemove( int index, Object value ) 
			{
				if ( value.GetType().Name  != "SignalStruct" )
				{
					throw new ArgumentException("value must be of type SignalStruct.");
				}
			}

			protected override void OnSet( int index, Object oldValue, Object newValue ) 
			{
				if ( newValue.GetType().Name  != "SignalStruct" )
				{
					throw new ArgumentException("value must be of type SignalStruct.");
				}
			}

			protected override void OnValidate( Object value ) 
			{
				if ( value.GetType().Name  != "SignalStruct" )
				{
					throw new ArgumentException("value must be of type SignalStruct.");
				}
			}
		}
		/// <summary>
		/// Every signal ever seen, in order of arrival. trigSignalIndex and cursorSignalNdx are
		/// positions in this list.
		/// </summary>
		private SignalCollection signals;
		/// <summary>
		/// Counter that SignalStruct's constructor increments by ref to number new signals.
		/// </summary>
		private int signalUniqueNum = 0;

		// ------- define a typed array for each Y control
		private YGraphSettings[] ySigSettings;		

		// ------- Trigger related stuff
		private struct TrigSettings
		{
			/// <summary>
			/// FreeRun is the "auto" button, AutoRetrig the "normal" button and OneShot the
			/// "single" button.
			/// </summary>
			public enum TrigMode
			{
				TrigFreeRun =0,
				TrigAutoRetrig,
				TrigOneShot
			}
			public TrigMode trigMode;
			public int trigSignalIndex;
			public float trigVolts;
			public enum TrigSlope
			{
				TslopeRising =0,
				TslopeFalling
			}
			public TrigSlope trigSlope;
			/// <summary>
			/// The usual cycle is Waiting, then Gathering once CheckTrigger finds an edge, then
			/// Complete once ProcessBlocks sees enough data after the trigger. ReGenGraphBit
			/// returns to Waiting in the auto and normal modes; the Trigger button does so in
			/// single mode.
			/// </summary>
			public enum TrigStates
			{
				TrigWaiting =0,
				TrigGathering,
				TrigComplete
			}
			private TrigStates trigState;
			public TrigStates TrigState
			{
				get{return(trigState);}
			}
			public TrigStates SetTrigState(TrigStates reqState)
			{
				trigState = reqState;
				return(trigState);
			}
			/// <summary>
			/// Time of the triggering sample. Zero means the auto-mode timeout completed without a
			/// trigger, and the graph then shows the latest data instead of centring on a trigger.
			/// </summary>
			public UInt64 triggeredNs;
			public float triggeredVolts;
			public int triggeredIndex;
			/// <summary>
			/// Length of the drawn time window plus 10%, set by TimeBaseChanged.
			/// </summary>
			public UInt64 requiredNs;
			/// <summary>
			/// When the trigger was last rearmed; the auto-mode timeout is measured from it.
			/// </summary>
			public DateTime lastRedrawTime;
		}

		TrigSettings trigSettings;

		// ------- Y Axis related stuff
		private struct yVoltRangeDef
		{
			public string Desc;
			public double Mult;
			public yVoltRangeDef(string theDesc, double theMult)
			{
				Desc = theDesc;
				Mult = theMult;
			}
		}

		/// <summary>
		/// Volts-per-division choices for every voltage switch. Index 4 (1 V) is the default
		/// selection, and AddSignalMapping picks a new signal's scale from this table.
		/// </summary>
		private yVoltRangeDef[] yVoltRangeDefs = new yVoltRangeDef[]{new
																		 yVoltRangeDef("50 mV",0.05),
																		 new yVoltRangeDef("0.1 V", 0.1), 
																		 new yVoltRangeDef("0.2 V", 0.2),
																		 new yVoltRangeDef("0.5 V", 0.5),
																		 new yVoltRangeDef("1 V", 1.0)};
		// ------- Xml project stuff
		private System.Xml.XmlElement xProjElement;

		// ------- zoom related stuff
		private struct ZoomSettings
		{
			public float yDivMin;
			public float yDivMax;
			public float tDivMin;
			public float tDivMax;
			public UInt64 zoomEndNs;		
		}
		/// <summary>
		/// Zoom history. Index 0 is the newest zoom, zoomMaxIndex is the deepest stored entry, and
		/// zoomIndex is -1 when the view is not zoomed.
		/// </summary>
		private ZoomSettings[] zoomSettings = new ZoomSettings[10];
		private int zoomMaxIndex = -1;
		private int zoomIndex = -1;
		private Point startSelPoint = new Point(0,0);
		private Rectangle selectedRect = new Rectangle(0,0,0,0);
		
		private enum ZoomMode
		{
			zoomDisabled = 0,
			zoomEnabled,
			zoomDragging,
			zoomZoomed
		}

		private ZoomMode zoomState = ZoomMode.zoomDisabled;
		/// <summary>
		/// Right edge of the graph, in nanoseconds, while zoomed or scrolled; the window then stops
		/// following new data.
		/// </summary>
		private UInt64 zoomEndNs = 0;

		// ------- cursor related stuff
		private int cursorSignalNdx = -1;
		private Point cursorPnt = new Point();

		private enum CursorMode
		{
			cursorDisabled = 0,
			cursorEnabled,
			cursorLatched
		}

		private CursorMode cursorState = CursorMode.cursorDisabled;

		// ------- Scrolling related stuff---------
		private enum ScrollMode
		{
			scrollEnabled = 0,
			scrollDisabled
		}

		/// <summary>
		/// Set by the scroll bar and cleared when a trigger completes. While enabled, the window is
		/// fixed at zoomEndNs.
		/// </summary>
		private ScrollMode scrollState = ScrollMode.scrollDisabled;

		// =======================================================================================
		private void InitializeComponent()
		{		
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainGraphForm));
			this.imageListToolBar = new System.Windows.Forms.ImageList(this.components);
			this.botControlsPanel = new System.Windows.Forms.Panel();
			this.yMasterGraphSettings = new SyncGraph.YGraphSettings();
			this.rotSwPanel = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.rotSwTimeBase = new SyncGraph.RotarySwitch();
			this.panel3 = new System.Windows.Forms.Panel();
			this.trigModeSingleCheck = new System.Windows.Forms.RadioButton();
			this.trigModeNormalCheck = new System.Windows.Forms.RadioButton();
			this.trigModeNoneCheck = new System.Windows.Forms.RadioButton();
			this.trigEdgeTrack = new System.Windows.Forms.TrackBar();
			this.trigEdgeFLabel = new System.Windows.Forms.Label();
			this.trigEdgeRLabel = new System.Windows.Forms.Label();
			this.trigReArmBut = new System.Windows.Forms.Button();
			this.trigLevelLabel = new System.Windows.Forms.Label();
			this.trigLevelText = new Com.Ixtabex.NumericEntryTextBox();
			this.trigLevTrack = new System.Windows.Forms.TrackBar();
			this.trigSignalCombo = new System.Windows.Forms.ComboBox();
			this.label8 = new System.Windows.Forms.Label();
			this.contextMenuSignalTree = new System.Windows.Forms.ContextMenu();
			this.menuItemSigTreeEnDis = new System.Windows.Forms.MenuItem();
			this.menuItemSigTreeRename = new System.Windows.Forms.MenuItem();
			this.menuItemSigTreeSelColour = new System.Windows.Forms.MenuItem();
			this.imageListSignalTree = new System.Windows.Forms.ImageList(this.components);
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.toolStripButDataSave = new System.Windows.Forms.ToolStripButton();
			this.toolStripButGraphSave = new System.Windows.Forms.ToolStripButton();
			this.toolStripButGraphClip = new System.Windows.Forms.ToolStripButton();
			this.toolStripButZoomIn = new System.Windows.Forms.ToolStripButton();
			this.toolStripButZoomOut = new System.Windows.Forms.ToolStripButton();
			this.toolStripButResetPeakHold = new System.Windows.Forms.ToolStripButton();
			this.toolStripButCursor = new System.Windows.Forms.ToolStripButton();
			this.toolStripTextCursor = new System.Windows.Forms.ToolStripTextBox();
			this.panel2 = new System.Windows.Forms.Panel();
			this.treeViewSignals = new System.Windows.Forms.TreeView();
			this.panel1 = new System.Windows.Forms.Panel();
			this.inSyncLabel = new System.Windows.Forms.Label();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.hScrollBar1 = new System.Windows.Forms.HScrollBar();
			this.pictureBoxGraph = new System.Windows.Forms.PictureBox();
			this.botControlsPanel.SuspendLayout();
			this.rotSwPanel.SuspendLayout();
			this.panel3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trigEdgeTrack)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trigLevTrack)).BeginInit();
			this.toolStrip1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxGraph)).BeginInit();
			this.SuspendLayout();
			// 
			// imageListToolBar
			// 
			this.imageListToolBar.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListToolBar.ImageStream")));
			this.imageListToolBar.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListToolBar.Images.SetKeyName(0, "");
			this.imageListToolBar.Images.SetKeyName(1, "");
			this.imageListToolBar.Images.SetKeyName(2, "");
			this.imageListToolBar.Images.SetKeyName(3, "");
			this.imageListToolBar.Images.SetKeyName(4, "");
			this.imageListToolBar.Images.SetKeyName(5, "Max.ico");
			this.imageListToolBar.Images.SetKeyName(6, "GraphCursor.ico");
			// 
			// botControlsPanel
			// 
			this.botControlsPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.botControlsPanel.Controls.Add(this.yMasterGraphSettings);
			this.botControlsPanel.Controls.Add(this.rotSwPanel);
			this.botControlsPanel.Controls.Add(this.panel3);
			this.botControlsPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.botControlsPanel.Location = new System.Drawing.Point(0, 366);
			this.botControlsPanel.Name = "botControlsPanel";
			this.botControlsPanel.Size = new System.Drawing.Size(908, 136);
			this.botControlsPanel.TabIndex = 0;
			this.botControlsPanel.Resize += new System.EventHandler(this.botControlsPanel_Resize);
			// 
			// yMasterGraphSettings
			// 
			this.yMasterGraphSettings.BorderBot = true;
			this.yMasterGraphSettings.BorderLeft = true;
			this.yMasterGraphSettings.BorderRight = true;
			this.yMasterGraphSettings.BorderTop = true;
			this.yMasterGraphSettings.Dock = System.Windows.Forms.DockStyle.Right;
			this.yMasterGraphSettings.Location = new System.Drawing.Point(344, 0);
			this.yMasterGraphSettings.MaxOffset = 0;
			this.yMasterGraphSettings.MaxVDiv = 0;
			this.yMasterGraphSettings.MinOffset = 0;
			this.yMasterGraphSettings.MinVDiv = 0;
			this.yMasterGraphSettings.Name = "yMasterGraphSettings";
			this.yMasterGraphSettings.Size = new System.Drawing.Size(172, 132);
			this.yMasterGraphSettings.TabIndex = 6;
			this.yMasterGraphSettings.SigSettingsChanged += new SyncGraph.YGraphSettings.SettingsChangedEventHandler(this.yMasterGraphSettings_SigSettingsChanged);
			// 
			// rotSwPanel
			// 
			this.rotSwPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.rotSwPanel.Controls.Add(this.label1);
			this.rotSwPanel.Controls.Add(this.rotSwTimeBase);
			this.rotSwPanel.Dock = System.Windows.Forms.DockStyle.Right;
			this.rotSwPanel.Location = new System.Drawing.Point(516, 0);
			this.rotSwPanel.Name = "rotSwPanel";
			this.rotSwPanel.Size = new System.Drawing.Size(172, 132);
			this.rotSwPanel.TabIndex = 5;
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.Location = new System.Drawing.Point(4, 4);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(64, 16);
			this.label1.TabIndex = 4;
			this.label1.Text = "Time Base";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// rotSwTimeBase
			// 
			this.rotSwTimeBase.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.rotSwTimeBase.BackColor = System.Drawing.Color.Transparent;
			this.rotSwTimeBase.BorderBot = false;
			this.rotSwTimeBase.BorderLeft = false;
			this.rotSwTimeBase.BorderRight = false;
			this.rotSwTimeBase.BorderTop = false;
			this.rotSwTimeBase.Location = new System.Drawing.Point(0, 20);
			this.rotSwTimeBase.Name = "rotSwTimeBase";
			this.rotSwTimeBase.Size = new System.Drawing.Size(172, 112);
			this.rotSwTimeBase.TabIndex = 3;
			// 
			// panel3
			// 
			this.panel3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel3.Controls.Add(this.trigModeSingleCheck);
			this.panel3.Controls.Add(this.trigModeNormalCheck);
			this.panel3.Controls.Add(this.trigModeNoneCheck);
			this.panel3.Controls.Add(this.trigEdgeTrack);
			this.panel3.Controls.Add(this.trigEdgeFLabel);
			this.panel3.Controls.Add(this.trigEdgeRLabel);
			this.panel3.Controls.Add(this.trigReArmBut);
			this.panel3.Controls.Add(this.trigLevelLabel);
			this.panel3.Controls.Add(this.trigLevelText);
			this.panel3.Controls.Add(this.trigLevTrack);
			this.panel3.Controls.Add(this.trigSignalCombo);
			this.panel3.Controls.Add(this.label8);
			this.panel3.Dock = System.Windows.Forms.DockStyle.Right;
			this.panel3.Location = new System.Drawing.Point(688, 0);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(216, 132);
			this.panel3.TabIndex = 1;
			// 
			// trigModeSingleCheck
			// 
			this.trigModeSingleCheck.Appearance = System.Windows.Forms.Appearance.Button;
			this.trigModeSingleCheck.Location = new System.Drawing.Point(112, 32);
			this.trigModeSingleCheck.Name = "trigModeSingleCheck";
			this.trigModeSingleCheck.Size = new System.Drawing.Size(48, 20);
			this.trigModeSingleCheck.TabIndex = 20;
			this.trigModeSingleCheck.Text = "single";
			this.trigModeSingleCheck.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.trigModeSingleCheck.CheckedChanged += new System.EventHandler(this.trigModeNoneCheck_CheckedChanged);
			// 
			// trigModeNormalCheck
			// 
			this.trigModeNormalCheck.Appearance = System.Windows.Forms.Appearance.Button;
			this.trigModeNormalCheck.Location = new System.Drawing.Point(60, 32);
			this.trigModeNormalCheck.Name = "trigModeNormalCheck";
			this.trigModeNormalCheck.Size = new System.Drawing.Size(52, 20);
			this.trigModeNormalCheck.TabIndex = 19;
			this.trigModeNormalCheck.Text = "normal";
			this.trigModeNormalCheck.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.trigModeNormalCheck.CheckedChanged += new System.EventHandler(this.trigModeNoneCheck_CheckedChanged);
			// 
			// trigModeNoneCheck
			// 
			this.trigModeNoneCheck.Appearance = System.Windows.Forms.Appearance.Button;
			this.trigModeNoneCheck.Location = new System.Drawing.Point(8, 32);
			this.trigModeNoneCheck.Name = "trigModeNoneCheck";
			this.trigModeNoneCheck.Size = new System.Drawing.Size(52, 20);
			this.trigModeNoneCheck.TabIndex = 18;
			this.trigModeNoneCheck.Text = "auto";
			this.trigModeNoneCheck.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.trigModeNoneCheck.CheckedChanged += new System.EventHandler(this.trigModeNoneCheck_CheckedChanged);
			// 
			// trigEdgeTrack
			// 
			this.trigEdgeTrack.LargeChange = 1;
			this.trigEdgeTrack.Location = new System.Drawing.Point(48, 80);
			this.trigEdgeTrack.Maximum = 1;
			this.trigEdgeTrack.Name = "trigEdgeTrack";
			this.trigEdgeTrack.Orientation = System.Windows.Forms.Orientation.Vertical;
			this.trigEdgeTrack.Size = new System.Drawing.Size(42, 44);
			this.trigEdgeTrack.TabIndex = 9;
			this.trigEdgeTrack.TickStyle = System.Windows.Forms.TickStyle.Both;
			this.trigEdgeTrack.Value = 1;
			this.trigEdgeTrack.Scroll += new System.EventHandler(this.trigEdgeTrack_Scroll);
			// 
			// trigEdgeFLabel
			// 
			this.trigEdgeFLabel.Location = new System.Drawing.Point(12, 104);
			this.trigEdgeFLabel.Name = "trigEdgeFLabel";
			this.trigEdgeFLabel.Size = new System.Drawing.Size(44, 16);
			this.trigEdgeFLabel.TabIndex = 11;
			this.trigEdgeFLabel.Text = "Falling";
			// 
			// trigEdgeRLabel
			// 
			this.trigEdgeRLabel.Location = new System.Drawing.Point(12, 80);
			this.trigEdgeRLabel.Name = "trigEdgeRLabel";
			this.trigEdgeRLabel.Size = new System.Drawing.Size(44, 16);
			this.trigEdgeRLabel.TabIndex = 10;
			this.trigEdgeRLabel.Text = "Rising";
			// 
			// trigReArmBut
			// 
			this.trigReArmBut.Location = new System.Drawing.Point(8, 56);
			this.trigReArmBut.Name = "trigReArmBut";
			this.trigReArmBut.Size = new System.Drawing.Size(152, 20);
			this.trigReArmBut.TabIndex = 8;
			this.trigReArmBut.Text = "Trigger";
			this.trigReArmBut.Click += new System.EventHandler(this.trigReArmBut_Click);
			// 
			// trigLevelLabel
			// 
			this.trigLevelLabel.Location = new System.Drawing.Point(112, 88);
			this.trigLevelLabel.Name = "trigLevelLabel";
			this.trigLevelLabel.Size = new System.Drawing.Size(56, 16);
			this.trigLevelLabel.TabIndex = 7;
			this.trigLevelLabel.Text = "Trig Level";
			// 
			// trigLevelText
			// 
			this.trigLevelText.AllowNegative = true;
			this.trigLevelText.FloatingPoint = true;
			this.trigLevelText.Location = new System.Drawing.Point(112, 104);
			this.trigLevelText.Name = "trigLevelText";
			this.trigLevelText.Size = new System.Drawing.Size(56, 20);
			this.trigLevelText.TabIndex = 6;
			this.trigLevelText.Text = "textBox1";
			this.trigLevelText.Leave += new System.EventHandler(this.trigLevelText_Leave);
			this.trigLevelText.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.trigLevelText_KeyPress);
			// 
			// trigLevTrack
			// 
			this.trigLevTrack.Cursor = System.Windows.Forms.Cursors.Default;
			this.trigLevTrack.Location = new System.Drawing.Point(172, 0);
			this.trigLevTrack.Maximum = 100;
			this.trigLevTrack.Minimum = -100;
			this.trigLevTrack.Name = "trigLevTrack";
			this.trigLevTrack.Orientation = System.Windows.Forms.Orientation.Vertical;
			this.trigLevTrack.Size = new System.Drawing.Size(42, 132);
			this.trigLevTrack.TabIndex = 2;
			this.trigLevTrack.TickFrequency = 10;
			this.trigLevTrack.TickStyle = System.Windows.Forms.TickStyle.Both;
			this.trigLevTrack.Value = 2;
			this.trigLevTrack.Scroll += new System.EventHandler(this.trigLevTrack_Scroll);
			// 
			// trigSignalCombo
			// 
			this.trigSignalCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.trigSignalCombo.Location = new System.Drawing.Point(54, 4);
			this.trigSignalCombo.Name = "trigSignalCombo";
			this.trigSignalCombo.Size = new System.Drawing.Size(106, 21);
			this.trigSignalCombo.TabIndex = 1;
			this.trigSignalCombo.SelectedIndexChanged += new System.EventHandler(this.trigSignalCombo_SelectedIndexChanged);
			// 
			// label8
			// 
			this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label8.Location = new System.Drawing.Point(4, 4);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(52, 16);
			this.label8.TabIndex = 0;
			this.label8.Text = "Trigger";
			this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// contextMenuSignalTree
			// 
			this.contextMenuSignalTree.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																								   this.menuItemSigTreeEnDis,
																								   this.menuItemSigTreeRename,
																								   this.menuItemSigTreeSelColour});
			this.contextMenuSignalTree.Popup += new System.EventHandler(this.contextMenuSignalTree_Popup);
			// 
			// menuItemSigTreeEnDis
			// 
			this.menuItemSigTreeEnDis.Index = 0;
			this.menuItemSigTreeEnDis.Text = "Disable";
			this.menuItemSigTreeEnDis.Click += new System.EventHandler(this.menuItemSigTreeEnDis_Click);
			// 
			// menuItemSigTreeRename
			// 
			this.menuItemSigTreeRename.Index = 1;
			this.menuItemSigTreeRename.Text = "Rename";
			this.menuItemSigTreeRename.Click += new System.EventHandler(this.menuItem1_Click);
			// 
			// menuItemSigTreeSelColour
			// 
			this.menuItemSigTreeSelColour.Index = 2;
			this.menuItemSigTreeSelColour.Text = "Set Colour";
			this.menuItemSigTreeSelColour.Click += new System.EventHandler(this.menuItemSigTreeSelColour_Click);
			// 
			// imageListSignalTree
			// 
			this.imageListSignalTree.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListSignalTree.ImageStream")));
			this.imageListSignalTree.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListSignalTree.Images.SetKeyName(0, "");
			this.imageListSignalTree.Images.SetKeyName(1, "");
			this.imageListSignalTree.Images.SetKeyName(2, "");
			this.imageListSignalTree.Images.SetKeyName(3, "");
			this.imageListSignalTree.Images.SetKeyName(4, "");
			this.imageListSignalTree.Images.SetKeyName(5, "");
			this.imageListSignalTree.Images.SetKeyName(6, "");
			// 
			// toolStrip1
			// 
			this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
																						this.toolStripButDataSave,
																						this.toolStripButGraphSave,
																						this.toolStripButGraphClip,
																						this.toolStripButZoomIn,
																						this.toolStripButZoomOut,
																						this.toolStripButResetPeakHold,
																						this.toolStripButCursor,
																						this.toolStripTextCursor});
			this.toolStrip1.Location = new System.Drawing.Point(0, 0);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.toolStrip1.Size = new System.Drawing.Size(908, 36);
			this.toolStrip1.TabIndex = 9;
			this.toolStrip1.Text = "toolStrip1";
			this.toolStrip1.Click += new System.EventHandler(this.toolStripButCursor_Click);
			// 
			// toolStripButDataSave
			// 
			this.toolStripButDataSave.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButDataSave.Image")));
			this.toolStripButDataSave.ImageTransparentColor = System.Drawing.Color.Olive;
			this.toolStripButDataSave.Name = "toolStripButDataSave";
			this.toolStripButDataSave.Size = new System.Drawing.Size(61, 33);
			this.toolStripButDataSave.Text = "Save Data";
			this.toolStripButDataSave.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
			this.toolStripButDataSave.ToolTipText = "Save graph data to text file";
			this.toolStripButDataSave.Click += new System.EventHandler(this.toolStripButton1_Click);
			// 
			// toolStripButGraphSave
			// 
			this.toolStripButGraphSave.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButGraphSave.Image")));
			this.toolStripButGraphSave.ImageTransparentColor = System.Drawing.Color.Olive;
			this.toolStripButGraphSave.Name = "toolStripButGraphSave";
			this.toolStripButGraphSave.Size = new System.Drawing.Size(68, 33);
			this.toolStripButGraphSave.Text = "Save Image";
			this.toolStripButGraphSave.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
			this.toolStripButGraphSave.ToolTipText = "Save graph image to file";
			this.toolStripButGraphSave.Click += new System.EventHandler(this.toolStripButGraphSave_Click);
			// 
			// toolStripButGraphClip
			// 
			this.toolStripButGraphClip.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButGraphClip.Image")));
			this.toolStripButGraphClip.ImageTransparentColor = System.Drawing.Color.Olive;
			this.toolStripButGraphClip.Name = "toolStripButGraphClip";
			this.toolStripButGraphClip.Size = new System.Drawing.Size(69, 33);
			this.toolStripButGraphClip.Text = "Copy Image";
			this.toolStripButGraphClip.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
			this.toolStripButGraphClip.ToolTipText = "Copy graph image to clipboard";
			this.toolStripButGraphClip.Click += new System.EventHandler(this.toolStripButGraphClip_Click);
			// 
			// toolStripButZoomIn
			// 
			this.toolStripButZoomIn.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButZoomIn.Image")));
			this.toolStripButZoomIn.ImageTransparentColor = System.Drawing.Color.Olive;
			this.toolStripButZoomIn.Name = "toolStripButZoomIn";
			this.toolStripButZoomIn.Size = new System.Drawing.Size(50, 33);
			this.toolStripButZoomIn.Text = "Zoom In";
			this.toolStripButZoomIn.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
			this.toolStripButZoomIn.ToolTipText = "Use the mouse to \'drag\' a rectangle over the desired area";
			this.toolStripButZoomIn.Click += new System.EventHandler(this.toolStripButZoomIn_Click);
			// 
			// toolStripButZoomOut
			// 
			this.toolStripButZoomOut.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButZoomOut.Image")));
			this.toolStripButZoomOut.ImageTransparentColor = System.Drawing.Color.Olive;
			this.toolStripButZoomOut.Name = "toolStripButZoomOut";
			this.toolStripButZoomOut.Size = new System.Drawing.Size(58, 33);
			this.toolStripButZoomOut.Text = "Zoom Out";
			this.toolStripButZoomOut.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
			this.toolStripButZoomOut.ToolTipText = "Click to rest the zoom";
			this.toolStripButZoomOut.Click += new System.EventHandler(this.toolStripButZoomOut_Click);
			// 
			// toolStripButResetPeakHold
			// 
			this.toolStripButResetPeakHold.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButResetPeakHold.Image")));
			this.toolStripButResetPeakHold.ImageTransparentColor = System.Drawing.Color.Olive;
			this.toolStripButResetPeakHold.Name = "toolStripButResetPeakHold";
			this.toolStripButResetPeakHold.Size = new System.Drawing.Size(86, 33);
			this.toolStripButResetPeakHold.Text = "Reset PeakHold";
			this.toolStripButResetPeakHold.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
			this.toolStripButResetPeakHold.ToolTipText = "Reset the maximum and minimum values displayed in the signals tree view";
			this.toolStripButResetPeakHold.Click += new System.EventHandler(this.toolStripButResetMaxMin_Click);
			// 
			// toolStripButCursor
			// 
			this.toolStripButCursor.CheckOnClick = true;
			this.toolStripButCursor.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButCursor.Image")));
			this.toolStripButCursor.ImageTransparentColor = System.Drawing.Color.Olive;
			this.toolStripButCursor.Name = "toolStripButCursor";
			this.toolStripButCursor.Size = new System.Drawing.Size(43, 33);
			this.toolStripButCursor.Text = "Cursor";
			this.toolStripButCursor.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
			this.toolStripButCursor.ToolTipText = "Enable / disable the cursor. When enabled, click on a signal to display the curso" +
				"r";
			this.toolStripButCursor.Click += new System.EventHandler(this.toolStripButCursor_Click);
			// 
			// toolStripTextCursor
			// 
			this.toolStripTextCursor.Name = "toolStripTextCursor";
			this.toolStripTextCursor.ReadOnly = true;
			this.toolStripTextCursor.Size = new System.Drawing.Size(140, 36);
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.treeViewSignals);
			this.panel2.Controls.Add(this.panel1);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Left;
			this.panel2.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.panel2.Location = new System.Drawing.Point(0, 36);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(160, 330);
			this.panel2.TabIndex = 10;
			this.panel2.Paint += new System.Windows.Forms.PaintEventHandler(this.panel2_Paint);
			// 
			// treeViewSignals
			// 
			this.treeViewSignals.ContextMenu = this.contextMenuSignalTree;
			this.treeViewSignals.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeViewSignals.HideSelection = false;
			this.treeViewSignals.ImageIndex = 0;
			this.treeViewSignals.ImageList = this.imageListSignalTree;
			this.treeViewSignals.Location = new System.Drawing.Point(0, 20);
			this.treeViewSignals.Name = "treeViewSignals";
			this.treeViewSignals.SelectedImageIndex = 0;
			this.treeViewSignals.Size = new System.Drawing.Size(160, 310);
			this.treeViewSignals.TabIndex = 2;
			this.treeViewSignals.DoubleClick += new System.EventHandler(this.treeViewSignals_DoubleClick);
			this.treeViewSignals.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.treeViewSignals_AfterLabelEdit);
			this.treeViewSignals.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewSignals_AfterSelect);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.inSyncLabel);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(160, 20);
			this.panel1.TabIndex = 8;
			// 
			// inSyncLabel
			// 
			this.inSyncLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.inSyncLabel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.inSyncLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.inSyncLabel.Location = new System.Drawing.Point(0, 0);
			this.inSyncLabel.Name = "inSyncLabel";
			this.inSyncLabel.Size = new System.Drawing.Size(160, 20);
			this.inSyncLabel.TabIndex = 8;
			this.inSyncLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// splitter1
			// 
			this.splitter1.Location = new System.Drawing.Point(160, 36);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(8, 330);
			this.splitter1.TabIndex = 12;
			this.splitter1.TabStop = false;
			// 
			// hScrollBar1
			// 
			this.hScrollBar1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.hScrollBar1.Location = new System.Drawing.Point(168, 350);
			this.hScrollBar1.Maximum = 10000;
			this.hScrollBar1.Name = "hScrollBar1";
			this.hScrollBar1.Size = new System.Drawing.Size(740, 16);
			this.hScrollBar1.TabIndex = 14;
			this.hScrollBar1.Scroll += new System.Windows.Forms.ScrollEventHandler(this.hScrollBar1_Scroll);
			// 
			// pictureBoxGraph
			// 
			this.pictureBoxGraph.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureBoxGraph.Location = new System.Drawing.Point(168, 36);
			this.pictureBoxGraph.Name = "pictureBoxGraph";
			this.pictureBoxGraph.Size = new System.Drawing.Size(740, 314);
			this.pictureBoxGraph.TabIndex = 15;
			this.pictureBoxGraph.TabStop = false;
			this.pictureBoxGraph.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBoxGraph_MouseDown);
			this.pictureBoxGraph.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBoxGraph_MouseMove);
			this.pictureBoxGraph.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBoxGraph_Paint);
			this.pictureBoxGraph.Resize += new System.EventHandler(this.pictureBoxGraph_Resize);
			this.pictureBoxGraph.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureBoxGraph_MouseUp);
			// 
			// MainGraphForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(908, 502);
			this.Controls.Add(this.pictureBoxGraph);
			this.Controls.Add(this.hScrollBar1);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.toolStrip1);
			this.Controls.Add(this.botControlsPanel);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "MainGraphForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Control Center Graph";
			this.botControlsPanel.ResumeLayout(false);
			this.rotSwPanel.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.panel3.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.trigEdgeTrack)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trigLevTrack)).EndInit();
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.panel2.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxGraph)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
			busyInitialising = false;

		}
		/// <summary>
		/// True while InitializeComponent runs, so that resize events raised during layout return
		/// before the form is ready.
		/// </summary>
		private bool busyInitialising = true;

		/// <summary>
		/// Order matters: controls first, then drawing resources and data structures, then the time
		/// base and trigger settings, and bitmaps last, because ReGenGraphBit needs the back bitmap
		/// and the scales.
		/// </summary>
		public MainGraphForm(Com.Ixtabex.MessageForm.MessageDelegate newMessDelegate)
		{
			InitializeComponent();
			messDelegate = newMessDelegate;
			long timeVar;
			QueryPerformanceFrequency(out timeVar);
			
			whiteBrush = new System.Drawing.SolidBrush(Color.White);
			textBrush = new System.Drawing.SolidBrush(System.Drawing.SystemColors.ControlText);
			lightBrush = new System.Drawing.SolidBrush(System.Drawing.SystemColors.ControlLight);
			ctrlLightLightPen = new System.Drawing.Pen(System.Drawing.SystemBrushes.ControlLightLight);
			ctrlLightPen = new System.Drawing.Pen(System.Drawing.SystemBrushes.ControlLight);
			ctrlPen = new System.Drawing.Pen(System.Drawing.SystemBrushes.Control);
			ctrlDarkPen = new System.Drawing.Pen(System.Drawing.SystemBrushes.ControlDark);
			ctrlDarkDarkPen = new System.Drawing.Pen(System.Drawing.SystemBrushes.ControlDarkDark);
			ctrlTrigPen = new System.Drawing.Pen(System.Drawing.Brushes.Red);

			signals = new SignalCollection();
			// NewData appends while ProcessBlocks reads and removes; the Synchronized wrapper
			// locks each individual list call.
			dataBlocksToProcess = ArrayList.Synchronized(new ArrayList());

			lastDataRecievedTime = DateTime.MinValue;
			latestGlobalNs = 0;
			earliestGlobalNs = UInt64.MaxValue;
			graphUpDateRequired = false;

			rotSwTimeBase.ClearMarks();
			// Marks are seconds per division; selection 6 is 1 ms/div.
			rotSwTimeBase.AddMark("1 us",(double)0.000001);
			rotSwTimeBase.AddMark("5 us",(double)0.000005);
			rotSwTimeBase.AddMark("10 us",(double)0.000010);
			rotSwTimeBase.AddMark("50 us",(double)0.000050);
			rotSwTimeBase.AddMark("100 us",(double)0.000100);
			rotSwTimeBase.AddMark("0.5 ms",(double)0.0005);
			rotSwTimeBase.AddMark("1 ms",(double)0.0010);
			rotSwTimeBase.AddMark("5 ms",(double)0.0050);
			rotSwTimeBase.AddMark("10 ms",(double)0.0100);			
			rotSwTimeBase.AddMark("50 ms",(double)0.0500);
			rotSwTimeBase.AddMark("100 ms",(double)0.1);
			rotSwTimeBase.SetSel(6);
			rotSwTimeBase.BuildImage();
			rotSwTimeBase.Changed+=new SyncGraph.RotarySwitch.SwChangedEventHandler(TimeBaseChanged);
			// Called directly so that requiredNs, the time units and the time format are set
			// before the first draw.
			TimeBaseChanged(null,null);

			YScaleChanged();

			trigSignalCombo.Items.Clear();
			// Each handler is called directly so trigSettings matches the control values: no
			// trigger signal, 0 V, rising edge, auto mode.
			trigSignalCombo_SelectedIndexChanged(null,null);
			trigLevTrack.Value=0;
			trigLevTrack_Scroll(null,null);
			trigEdgeTrack.Value=1;
			trigEdgeTrack_Scroll(null,null);
			trigModeNoneCheck.Checked=true;
			trigModeNoneCheck_CheckedChanged(null,null);
			// Starting in Complete makes NewData drop blocks until the first paint has drawn the
			// empty grid and, in auto mode, rearmed the trigger to Waiting.
			SetTrigState(TrigSettings.TrigStates.TrigComplete); // set for an initial update on the first data
			trigSettings.lastRedrawTime = DateTime.Now;

			// Limits for the master control: 0.01 to 10 V/div and offsets of -10 to +10 V.
			yMasterGraphSettings.MaxVDiv = 10;
			yMasterGraphSettings.MinVDiv = 0.01;
			yMasterGraphSettings.MaxOffset = 10.0;
			yMasterGraphSettings.MinOffset = -10.0;
			// the voltage rotSw control is recycled too often to store these in the actual control.
			yMasterGraphSettings.voltDivRotSw.ClearMarks();
			for(int ctr=0;ctr<yVoltRangeDefs.Length;ctr++)
			{
				yMasterGraphSettings.voltDivRotSw.AddMark(yVoltRangeDefs[ctr].Desc,
					yVoltRangeDefs[ctr].Mult);
			}
			// Selects the 1 V mark, matching the SetValues scale of 1 that follows.
			yMasterGraphSettings.voltDivRotSw.SetSel(4);
			yMasterGraphSettings.voltDivRotSw.BuildImage();
			yMasterGraphSettings.SetValues(0f,1f,SystemColors.Control);
			yMasterGraphSettings.MakeMaster("Voltage Master");

			// An empty array lets RebuildYControls treat every control as new on the first build.
			ySigSettings = new YGraphSettings[0];
			RebuildYControls();


			// The back bitmap must exist before ReGenGraphBit, which returns early without it.
			ReGenBackBit();
			ReGenGraphBit();	
			ResetGraph();
		}



		// ======================================================================================
		protected override void Dispose( bool disposing )
		{
			// This function is overridden to dispose of anything we may have made
			// such as using "new"
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}


		// ======================================================================================
		private void botControlsPanel_Resize(object sender, System.EventArgs e)
		{
			// Rebuilds the Y controls because their count follows the free width left of the
			// master control.
			if (busyInitialising) return;

			RebuildYControls();
		}

		/// <summary>
		/// Selects the node under the mouse and sets the Enable/Disable item to match its signal.
		/// Clicking a child node acts on its parent signal.
		/// </summary>
		private void contextMenuSignalTree_Popup(object sender, System.EventArgs e)
		{
			Point cursorPt = treeViewSignals.PointToClient(Cursor.Position);
			TreeNode tempNode = treeViewSignals.GetNodeAt(cursorPt);

			// check for click on empty area of treeview
			if (tempNode == null)
			{
				// With no node under the mouse, the item is disabled and its caption is left
				// unchanged.
				this.menuItemSigTreeEnDis.Enabled=false;
				this.menuItemSigTreeEnDis.Checked=false;
				return;
			}
			
			treeViewSignals.SelectedNode=tempNode;

			// make use of only expanding the root node.
			TreeNode tempRootNode;
			// Signal nodes are roots with one level of children, so checking one parent is enough.
			if ((treeViewSignals.SelectedNode.Parent!=null)
				&&(treeViewSignals.SelectedNode.Parent.Tag is SignalStruct))
			{
				tempRootNode = treeViewSignals.SelectedNode.Parent;
			}
			else
			{
				tempRootNode = treeViewSignals.SelectedNode;
			}

			if (tempRootNode.Tag is SignalStruct)
			{
				SignalStruct tempSig = (SignalStruct)tempRootNode.Tag;
				this.menuItemSigTreeEnDis.Enabled=true;
				if (tempSig.Enabled)
				{
					this.menuItemSigTreeEnDis.Text="Disable";
				}
				else
				{
					this.menuItemSigTreeEnDis.Text="Enable";
				}
			}
			else
			{
				this.menuItemSigTreeEnDis.Enabled=false;
				this.menuItemSigTreeEnDis.Text="Disable";
			}

		}
		/// <summary>
		/// Toggles the signal's Enabled flag. Enabled signals are added, without duplicates, to the
		/// trigger list and to every Y control's list; disabled ones are removed from all of them.
		/// The common Y scale is then recomputed and the graph redrawn.
		/// </summary>
		private void menuItemSigTreeEnDis_Click(object sender, System.EventArgs e)
		{
			if (treeViewSignals.SelectedNode ==null) return;

			TreeNode tempRootNode;
			if ((treeViewSignals.SelectedNode.Parent!=null)
				&&(treeViewSignals.SelectedNode.Parent.Tag is SignalStruct))
			{
				tempRootNode = treeViewSignals.SelectedNode.Parent;
			}
			else
			{
				tempRootNode = treeViewSignals.SelectedNode;
			}

			if (!(tempRootNode.Tag is SignalStruct)) return;
			SignalStruct tempSig = (SignalStruct)tempRootNode.Tag;

			// THIS DOES ACTUALLY DISABLE A SIGNAL
			tempSig.Enabled= !tempSig.Enabled;

			if (tempSig.Enabled)
			{
				if (!trigSignalCombo.Items.Contains(tempSig))
				{
					trigSignalCombo.Items.Add(tempSig);
				}
				for(int ctr=0;ctr<this.ySigSettings.Length;ctr++)
				{
					if (!ySigSettings[ctr].signalCombo.Items.Contains(tempSig))
					{
						ySigSettings[ctr].signalCombo.Items.Add(tempSig);
					}				
				}
			}
			else
			{
				trigSignalCombo.Items.Remove(tempSig);
				for(int ctr=0;ctr<this.ySigSettings.Length;ctr++)
				{
					ySigSettings[ctr].signalCombo.Items.Remove(tempSig);
				}
			}
			YScaleChanged();
			graphUpDateRequired=true;
			this.pictureBoxGraph.Invalidate();

		}

		/// <summary>
		/// Starts an in-place rename of a root node. LabelEdit stays on until AfterLabelEdit turns
		/// it off.
		/// </summary>
		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			TreeNode tempRootNode = treeViewSignals.SelectedNode;
			if (tempRootNode == null) return;
			if (tempRootNode.Parent != null) return;
			treeViewSignals.LabelEdit = true;
			tempRootNode.BeginEdit();
		}

		/// <summary>
		/// A double-click toggles the selected signal on or off.
		/// </summary>
		private void treeViewSignals_DoubleClick(object sender, System.EventArgs e)
		{
			menuItemSigTreeEnDis_Click(null,null);
		}

		/// <summary>
		/// Selecting any node of a signal shows that signal in the first Y control, when its list
		/// holds it, and redraws the graph so the signal is drawn with a thicker line.
		/// </summary>
		private void treeViewSignals_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			if (e.Node == null) return;
			TreeNode tempRootNode = e.Node;
			while (tempRootNode.Parent != null)
			{
				tempRootNode = tempRootNode.Parent;
			}
			// if the control doesn't yet have a signal list... quit
			if (ySigSettings.Length<=0) return;
			if (tempRootNode.Tag is SignalStruct)
			{
				
				SignalStruct tempSig = (SignalStruct)tempRootNode.Tag;
				if (ySigSettings[0].signalCombo.Items.Contains(tempSig))
				{
					ySigSettings[0].signalCombo.SelectedItem = tempSig;
				}
			}	
			graphUpDateRequired=true;
			this.pictureBoxGraph.Invalidate();
		}

		/// <summary>
		/// After a colour is confirmed, the signal, its tree node and every Y control showing it
		/// are updated.
		/// </summary>
		private void menuItemSigTreeSelColour_Click(object sender, System.EventArgs e)
		{
			if (treeViewSignals.SelectedNode ==null) return;

			TreeNode tempRootNode;
			if ((treeViewSignals.SelectedNode.Parent!=null)
				&&(treeViewSignals.SelectedNode.Parent.Tag is SignalStruct))
			{
				tempRootNode = treeViewSignals.SelectedNode.Parent;
			}
			else
			{
				tempRootNode = treeViewSignals.SelectedNode;
			}

			if (!(tempRootNode.Tag is SignalStruct)) return;
			SignalStruct tempSig = (SignalStruct)tempRootNode.Tag;

			ColorDialog newColourDialog = new ColorDialog();
			newColourDialog.AllowFullOpen=false;
			newColourDialog.ShowHelp=true;
			newColourDialog.Color=tempSig.DispColour;
			if (newColourDialog.ShowDialog()==System.Windows.Forms.DialogResult.OK)
			{
				tempSig.DispColour = newColourDialog.Color;
				tempSig.Node.ForeColor = tempSig.DispColour;
				for(int ctr=0;ctr<ySigSettings.Length;ctr++)
				{
					if (ySigSettings[ctr].signalCombo.SelectedItem == tempSig)
					{
						ySigSettings[ctr].SetValues(tempSig.ScaleOffsetVolt,tempSig.ScaleVoltsDiv,tempSig.DispColour);
					}
				}
				graphUpDateRequired=true;
				this.pictureBoxGraph.Invalidate();
			}
		}
		private void treeViewSignals_AfterLabelEdit(object sender, System.Windows.Forms.NodeLabelEditEventArgs e)
		{
			//verify that this is a signal (not a root node)
			if (e.Node.Parent!=null)
			{
				e.CancelEdit=true;
				return;
			}
			// Label is null when the edit is cancelled, and the user name is then kept. The Tag of
			// a root node is taken to be a SignalStruct.
			if (e.Label != null)
			{
				SignalStruct tempSig = (SignalStruct)e.Node.Tag;
				tempSig.SignalUserName = e.Label;
			}
			treeViewSignals.LabelEdit=false;
		}
		// -------------------------------------------------------------------------------------
		public int NumQueuedBlocks()
		{
			return(dataBlocksToProcess.Count);
		}

		// ------------------------------------------------------------------------------------		
		public bool NewData(object theData)
		{
			// if no data has arrived for a while, mark all signals offline
            if (System.DateTime.Now.Subtract(lastDataRecievedTime).TotalSeconds > 2)
			{
				// The silence test runs before the timestamp is updated. SetAllSigOffline also
				// clears globalStartNsRef, so the next signal to arrive sets a new time reference.
				this.BeginInvoke(new BoolDelegate(this.SetAllSigOffline));
			}

            lastDataRecievedTime = System.DateTime.Now;

            if (trigSettings.TrigState == TrigSettings.TrigStates.TrigComplete)
			{
				return false;
			}

			if (theData == null) return false;
			
			// The block is queued before the size check, so the 201st block is added and then
			// cleared along with the rest.
			dataBlocksToProcess.Add(theData);

			if (dataBlocksToProcess.Count > 200)
			{
				this.BeginInvoke(new BoolDelegate(this.ResetGraph));
				return false;
			}

            this.BeginInvoke(new BoolDelegate(this.ProcessBlocks));
            
            return true;
		}
		/// <summary>
		/// Marks the data unsynchronised, clears the queue and the processing guard, and takes
		/// every signal offline.
		/// </summary>
		private bool ResetGraph()
		{
			dataIsInSync = false;
			inSyncLabel.Text = "Data not InSync";
			inSyncLabel.BackColor = SystemColors.Control;
			dataBlocksToProcess.Clear();
			this.SetAllSigOffline();
			this.processingBlocks=false;
			return(true);
		}
		// ------------------------------------------------------------------------------------
		private bool SetAllSigOffline()
		{
			for(int ctr = 0;ctr<signals.Count;ctr++)
			{
				signals[ctr].OnLine = false;
			}
			globalStartNsRef = 0;
			return(true);
		}

		// ------------------------------------------------------------------------------------
		private bool ProcessBlocks()
		{
			if (dataBlocksToProcess.Count <= 0) return(false);
			if (processingBlocks) return(false);
			processingBlocks = true;
			try
			{
				do
				{
					if (dataBlocksToProcess[0] is Modules.Daq2500xGII.module_daq2500xGII.DataBlock_1_1)
					{
						this.DecodeDaq2500xGII((Modules.Daq2500xGII.module_daq2500xGII.DataBlock_1_1)dataBlocksToProcess[0]);
					}
					else 	if (dataBlocksToProcess[0] is Modules.Legato.module_legato.LegatoDataBlock_1_1)
					{
						this.DecodeLegato((Modules.Legato.module_legato.LegatoDataBlock_1_1)dataBlocksToProcess[0]);
					}
					dataBlocksToProcess.RemoveAt(0);
				} while (dataBlocksToProcess.Count > 0);

				// find the latest data
				UInt64 tempTimeNsLatest = 0;
				int ctr = 0;
				for(ctr=0;ctr<signals.Count;ctr++)
				{
					if ((signals[ctr].OnLine)&&
						(tempTimeNsLatest < signals[ctr].LatestNs))
					{						
						tempTimeNsLatest = signals[ctr].LatestNs;
					}
				}

				// Check to see if all pieces of data are in sync with each other
				bool tempDataInSync = true;
				double tempDataTimeBase = 0.0;
				for(ctr=0;ctr<signals.Count;ctr++)
				{
					if (signals[ctr].OnLine)
					{
						if (tempDataTimeBase==0.0)
						{
							tempDataTimeBase = signals[ctr].BaseLineDataNs;
						}
						else
						{
							if (tempDataTimeBase != signals[ctr].BaseLineDataNs)
							{
								tempDataInSync = false;
							}
						}

						if (signals[ctr].InSync == false)
						{
							tempDataInSync = false;
						}
						// A signal more than 2e9 ns (two seconds) behind the newest signal is
						// marked offline.
						if (( signals[ctr].LatestNs + 2000000000 < tempTimeNsLatest //2 seconds old
							)&&signals[ctr].OnLine)
						{
							signals[ctr].OnLine = false;
						}
					}
				}
				if (dataIsInSync != tempDataInSync)
				{
					dataIsInSync = tempDataInSync;
					if (dataIsInSync==false)
					{
						inSyncLabel.Text = "Data not InSync";
						inSyncLabel.BackColor = SystemColors.Control;
					}
					else
					{
						inSyncLabel.Text = "Data InSync";
						inSyncLabel.BackColor = Color.Lime;
					}
				}

				// Pass three: the common window is the earliest LatestNs and the latest EarliestNs
				// over online signals. The flag stays true only when every online signal received
				// data since the last draw.
				tempTimeNsLatest = UInt64.MaxValue;
				UInt64 tempTimeNsEarliest = (UInt64)0;
				bool tempNoneDataUpDated = true;
				for(ctr=0;ctr<signals.Count;ctr++)
				{
					if (signals[ctr].OnLine)
					{
						if (tempTimeNsLatest > signals[ctr].LatestNs)
						{
							tempTimeNsLatest = signals[ctr].LatestNs;
						}
						if (tempTimeNsEarliest < signals[ctr].EarliestNs)
						{
							tempTimeNsEarliest = signals[ctr].EarliestNs;
						}
						if (!signals[ctr].DataUpDated)
						{
							tempNoneDataUpDated = false;
						}
					}
				}
				// earliestGlobalNs only moves earlier here; a rearm or AddSignalMapping resets it.
				if (tempTimeNsEarliest < earliestGlobalNs)
				{
					earliestGlobalNs = tempTimeNsEarliest;
				}
				if ((tempNoneDataUpDated)&&(tempTimeNsLatest > latestGlobalNs))
				{
					latestGlobalNs = tempTimeNsLatest;
					// Auto mode: gathering ends once requiredNs has passed since the trigger.
					// While waiting, the trace is forced to complete after max(0.5 s, 1.25 ×
					// requiredNs). At 1 ms/div, requiredNs is 22e6 ns, giving 0.0275 s, so 0.5 s
					// applies; at 100 ms/div the timeout is 2.75 s.
					if (trigSettings.trigMode == TrigSettings.TrigMode.TrigFreeRun)
					{
						if ((trigSettings.TrigState == TrigSettings.TrigStates.TrigGathering)
							&&((latestGlobalNs-trigSettings.triggeredNs) > trigSettings.requiredNs))
						{
							SetTrigState(TrigSettings.TrigStates.TrigComplete);
							ZoomReset();
							scrollState = ScrollMode.scrollDisabled;
						}
						else
						{
							if (trigSettings.TrigState == TrigSettings.TrigStates.TrigWaiting)
							{
								if (DateTime.Now.Subtract(trigSettings.lastRedrawTime).TotalSeconds > 
									System.Math.Max(0.5,(trigSettings.requiredNs*1.25)/1000000000))
								{
									// A timeout leaves no trigger position, so the next draw
									// follows the latest data.
									trigSettings.triggeredIndex=-1;
									trigSettings.triggeredNs=0;
									SetTrigState(TrigSettings.TrigStates.TrigComplete);
									ZoomReset();								
									scrollState = ScrollMode.scrollDisabled;
								}
							}
						}
					}
					else
					{
						// Normal and single modes wait only for a real edge and stop gathering one
						// second after it, whatever the time base.
						if ((trigSettings.TrigState == TrigSettings.TrigStates.TrigGathering)
							&&((latestGlobalNs-trigSettings.triggeredNs) > TenPower9))
						{
							SetTrigState(TrigSettings.TrigStates.TrigComplete);
							ZoomReset();
							scrollState = ScrollMode.scrollDisabled;
						}
					}

					
					graphUpDateRequired=true;
					this.pictureBoxGraph.Invalidate();
				}

			}
			catch(Exception ex)
			{
				if (messDelegate != null)
				{
					messDelegate(this, "GraphDecode"+ex.ToString());
				}
			}
			processingBlocks = false;
			return(true);
		}

		// ------------------------------------------------------------------------------------
		private void DecodeDaq2500xGII(Modules.Daq2500xGII.module_daq2500xGII.DataBlock_1_1 theBlock)
		{
			bool isNewSignal;
			int sigNdx;
			for(int ctr=0;ctr<theBlock.signals.Length;ctr++)
			{
				if (theBlock.signals[ctr].data.Length == 0) continue;
				// find the corresponding signal structure
				sigNdx = 
					AddSignalMapping(theBlock.SerialString,theBlock.UserName,theBlock.signals[ctr].userName,
					theBlock.signals[ctr].channelNum,
					theBlock.signals[ctr].inputNum, 
					out isNewSignal,
					theBlock.startNs,
					theBlock.signals[ctr].data[theBlock.signals[ctr].data.Length-1].nsTime, // the most recent updatetime
					theBlock.signals[ctr].voltMax);

				if (sigNdx >= 0)
				{
					//signal is/exist 
					signals[sigNdx].InSync = theBlock.isInSync;
					for(int ptCtr=0;ptCtr<theBlock.signals[ctr].data.Length;ptCtr++)
					{
						signals[sigNdx].AddPoint(theBlock.signals[ctr].data[ptCtr].nsTime,theBlock.signals[ctr].data[ptCtr].voltage);
						CheckTrigger(sigNdx,theBlock.signals[ctr].data[ptCtr].nsTime,theBlock.signals[ctr].data[ptCtr].voltage);
					}
				}				
			}
		}
		// ------------------------------------------------------------------------------------
        private void DecodeLegato(Modules.Legato.module_legato.LegatoDataBlock_1_1 theBlock)
        {
            try
            {
                bool isNewSignal;
                int sigNdx;
                double volts;
                for (int i = 0; i < theBlock.inputs.Length; i++)
                {
                    if (theBlock.inputs[i].inputData.Length > 0)
                    {
                        // find the corresponding signal structure
                        sigNdx =
                        AddSignalMapping(theBlock.SerialString, theBlock.UserName, theBlock.inputs[i].userName,
                        theBlock.inputs[i].ioNum,
                        0,
                        out isNewSignal,
                        theBlock.startNs,
                        theBlock.inputs[i].inputData[theBlock.inputs[i].inputData.Length - 1].nsTime, // the most recent updatetime
                        5.0);

                        if (sigNdx >= 0)
                        {
                            //signal is/exist 
                            signals[sigNdx].InSync = theBlock.isInSync;
                            for (int j = 0; j < theBlock.inputs[i].inputData.Length; j++)
                            {
                                volts = (theBlock.inputs[i].inputData[j].state) ? 5.0 : 0.0;

                                // A new signal's LatestValue starts at 0, so leading off states
                                // add no points.
                                if (signals[sigNdx].LatestValue != volts)
                                {
                                    signals[sigNdx].AddPoint(theBlock.inputs[i].inputData[j].nsTime, signals[sigNdx].LatestValue);
                                    signals[sigNdx].AddPoint(theBlock.inputs[i].inputData[j].nsTime, volts);
                                    CheckTrigger(sigNdx, theBlock.inputs[i].inputData[j].nsTime, volts);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Console.WriteLine("{0} Exception caught.", exc);
            }
        }
		// ------------------------------------------------------------------------------------
		private void CheckTrigger(int theSigNdx, UInt64 theNs, double theVolts)
		{
			if (trigSettings.TrigState == TrigSettings.TrigStates.TrigWaiting)
			{
				if (trigSettings.trigSignalIndex == theSigNdx)
				{
					if (latestGlobalNs-earliestGlobalNs > trigSettings.requiredNs)
					{
						if ((trigSettings.trigSlope == TrigSettings.TrigSlope.TslopeRising)
							&&(theVolts > trigSettings.trigVolts)
							&&(signals[theSigNdx].OldValue <= trigSettings.trigVolts))
						{
							trigSettings.triggeredIndex = signals[theSigNdx].LatestIndex;
							trigSettings.triggeredNs = theNs;
							trigSettings.triggeredVolts = (float)theVolts;
							SetTrigState(TrigSettings.TrigStates.TrigGathering);
						}
						else
						{
							if ((trigSettings.trigSlope==TrigSettings.TrigSlope.TslopeFalling)
								&&(theVolts < trigSettings.trigVolts)
								&&(signals[theSigNdx].OldValue >= trigSettings.trigVolts))
							{
								trigSettings.triggeredIndex = signals[theSigNdx].LatestIndex;
								trigSettings.triggeredNs = theNs;
								trigSettings.triggeredVolts = (float)theVolts;
								SetTrigState(TrigSettings.TrigStates.TrigGathering);
							}
						}
					}
				}
			}
		}

		// ------------------------------------------------------------------------------------
		private void ReGenBackBit()
		{
			int GrLeft = 40;

			// Define the border of the graph
			int width = pictureBoxGraph.Width;
			int height = pictureBoxGraph.Height;
			gLeft = GrLeft;
			gRight = width - 10;
			gTop = this.Font.Height*2;
			gBot = height - this.Font.Height*2 - 3 ; //for the border

			// create New Background image based on display settings
			if ((width <= 0)||(height <= 0))
			{
				backBitmap = null;
				return;
			}

			backBitmap = new System.Drawing.Bitmap(width,height);
			
			// create a graphics object for the background image
			Graphics BufferGraphics = Graphics.FromImage(backBitmap); 

			// Clear the FrontPanel graphics image
			BufferGraphics.Clear(Color.White);
			
			//draw the 3d border around the graph area.
			BufferGraphics.DrawLine(ctrlLightPen,1,height-2,width-2,height-2);
			BufferGraphics.DrawLine(ctrlLightPen,width-2,height-2,width-2,1);
			BufferGraphics.DrawLine(ctrlDarkPen,0,height-2,0,0);
			BufferGraphics.DrawLine(ctrlDarkPen,0,0,width-2,0);
			BufferGraphics.DrawLine(ctrlDarkDarkPen,1,height-3,1,1);
			BufferGraphics.DrawLine(ctrlDarkDarkPen,1,1,width-3,1);

			// Draw the graph layout
			float tempPixels;
			tempPixels = gBot-gTop;
			float tempDivPixels;
			tempDivPixels = gRight-gLeft;

			// draw the internal grid
			for (int i=1;i<(yDivMax-yDivMin);i++)
			{
				BufferGraphics.DrawLine(ctrlLightPen,gLeft,
					(tempPixels /(yDivMax-yDivMin))*i + gTop,
					gRight,
					(tempPixels /(yDivMax-yDivMin))*i + gTop);											  
			}
			for (int i=1;i<(tDivMax-tDivMin);i++)
			{
				BufferGraphics.DrawLine(ctrlLightPen,(tempDivPixels /(tDivMax-tDivMin))*i + gLeft,
					gTop,
					(tempDivPixels /(tDivMax-tDivMin))*i + gLeft,
					gBot);
			}

			// draw the graph's 3d border	
			BufferGraphics.DrawLine(ctrlDarkPen,gLeft,gTop,gRight,gTop);
			BufferGraphics.DrawLine(ctrlDarkPen,gRight,gTop,gRight,gBot);
			BufferGraphics.DrawLine(ctrlDarkPen,gRight,gBot,gLeft,gBot);
			BufferGraphics.DrawLine(ctrlDarkPen,gLeft,gBot,gLeft,gTop);

			// the back bit is complete...
		}

		// ------------------------------------------------------------------------------------
		private void ReGenGraphBit()
		{
			try
			{
				UInt64 graphDurationNs;
				bool draggingTo =false;
				if ((zoomState == ZoomMode.zoomZoomed)||(scrollState == ScrollMode.scrollEnabled))
				{
					// Window length is seconds per division × divisions × 1e9; at 1 ms/div over 20
					// divisions that is 20,000,000 ns. A zoom narrows the division range and so
					// shortens the window.
					graphDurationNs = (UInt64)(this.rotSwTimeBase.SwValue()*(tDivMax-tDivMin)*1e9);				
					graphEndNs = zoomEndNs;
				}
				else
				{
					graphDurationNs = (UInt64)(this.rotSwTimeBase.SwValue()*(tDivMax-tDivMin)*1e9);
					//insert very simple check of current data vs graph duration
					graphEndNs = latestGlobalNs;
				
					if (trigSettings.TrigState == TrigSettings.TrigStates.TrigComplete)
					{
						if (trigSettings.triggeredNs > 0)
						{
							draggingTo = true;
							// Places the trigger 25% from the left edge: a trigger at 5e9 with a
							// 2e7 ns window ends at 5.015e9 and starts at 4.995e9.
							graphEndNs = trigSettings.triggeredNs +(UInt64)System.Math.Round(graphDurationNs*0.75);
						}
					}
					else
					{
						// While waiting or gathering nothing is redrawn, so the previous finished
						// trace stays visible and the update flag stays set.
						if ((trigSettings.TrigState == TrigSettings.TrigStates.TrigGathering)||
							(trigSettings.TrigState == TrigSettings.TrigStates.TrigWaiting))
						{
							return;
						}
					}
				}

				
				if (scrollState != ScrollMode.scrollDisabled)
				{
					// Maps the window end proportionally into the common data span: an end at 5 s
					// within 0 to 10 s on a 0..10000 bar gives 5000, clamped to the bar's range.
					int intTemp = (int)(((float)graphEndNs-(float)earliestGlobalNs)/1000000000*(float)(hScrollBar1.Maximum-hScrollBar1.Minimum)/((float)(latestGlobalNs-earliestGlobalNs)/1000000000))+hScrollBar1.Minimum;
					if (intTemp < hScrollBar1.Minimum) intTemp = hScrollBar1.Minimum;
					if (intTemp > hScrollBar1.Maximum) intTemp = hScrollBar1.Maximum;
					hScrollBar1.Value=intTemp;
				}

				// Unsigned subtraction: an end earlier than the window length wraps to a very
				// large start, which the window check below rejects.
				graphStartNs = graphEndNs - graphDurationNs;

				// if there is no backBitmap return;
				if (backBitmap == null) return;
				// The overlay bitmap is reallocated only when the background size changes, then
				// refilled with the background.
				if ((graphBitmap == null)||(graphBitmap.Width != backBitmap.Width)|| graphBitmap.Height!= backBitmap.Height)
				{
					graphBitmap = new System.Drawing.Bitmap(backBitmap.Width,backBitmap.Height);
				}
				Graphics BufferGraphics = Graphics.FromImage(graphBitmap); 
				BufferGraphics.DrawImage(backBitmap,0,0);

				yScale = (gBot-gTop)/(yDivMax - yDivMin);

				// draw the graphic cursor
				// Collect information to draw the graphics display
				float tempTrigVolts; // this is in display terms
				// The trigger level in divisions is (volts + offset) / V-per-div; 2 V with no
				// offset at 0.5 V/div is 4 divisions, drawn 14 divisions above the bottom of the
				// default -10..10 range.
				if ((trigSettings.trigSignalIndex>=0) && trigSettings.trigSignalIndex < signals.Count)
				{
					tempTrigVolts = (trigSettings.trigVolts+signals[trigSettings.trigSignalIndex].ScaleOffsetVolt)/
						signals[trigSettings.trigSignalIndex].ScaleVoltsDiv;
				}
				else
				{
					tempTrigVolts = trigSettings.trigVolts;
				}

				BufferGraphics.DrawLine(ctrlTrigPen,(float)gLeft,(float)(gBot-(tempTrigVolts - yDivMin)*yScale),(float)gRight,(float)(gBot-(tempTrigVolts-yDivMin)*yScale));
				// Vertical line at 25% of the width, where a completed trigger is placed.
				BufferGraphics.DrawLine(ctrlTrigPen,(float)((gRight-gLeft) * 0.25+gLeft),(float)gTop,(float)((gRight-gLeft) * 0.25+gLeft),(float)gBot);

				// scale the number the appropriate exponent
				int i;
				String tempString;
				// Time labels count up from 0 in displayed units: at 1 ms/div they read 0 to 20.
				for (i=0;i<=(tDivMax - tDivMin);i++)
				{
					tempString = (i*rotSwTimeBase.SwValue()*scaleDispTimeMult).ToString(scaleDispTimeFormat);
					BufferGraphics.DrawString(tempString,
						this.Font,
						textBrush,
						(gRight-gLeft)/(tDivMax - tDivMin)*i+gLeft-BufferGraphics.MeasureString(tempString,this.Font).Width/2,
						gBot);
				}

				// Collect information to draw the Y scale
				if (scaleDispVoltValid)
				{
					tempString="Volts";
					BufferGraphics.DrawString(tempString, 
						this.Font,
						textBrush,
						gLeft - BufferGraphics.MeasureString(tempString,this.Font).Width-2,
						(float)(gTop-this.Font.Height*1.5));
					for (i=0;i<=(yDivMax - yDivMin);i++)
					{
						float TempY;
						TempY = (gBot-gTop)/(yDivMax - yDivMin)*i+gTop - (this.Font.Height/2);
						tempString = ((yDivMax-yDivMin)*scaleDispVolt_Div/2 - scaleDispVolt_Div*i - scaleDispVoltOffset).ToString("N1"); 
						BufferGraphics.DrawString(tempString,
							this.Font,
							textBrush,
							gLeft - BufferGraphics.MeasureString(tempString,this.Font).Width-2,
							TempY);
					}
				}
				else
				{
					// Rotating by -90° maps the drawn point (-y, x) back to screen (x, y), so the
					// text reads upwards, centred on the left axis.
					tempString = "No common scale";
					Font tempFont = new System.Drawing.Font(this.Font.Name,this.Font.Size*2);
					int x = (int)(gLeft - tempFont.Height*1.2);
					int y = (int)(gBot - (gBot-gTop-BufferGraphics.MeasureString(tempString,tempFont).Width)/2);
					BufferGraphics.RotateTransform(-90.0f);
					BufferGraphics.DrawString(tempString,
						tempFont,
						lightBrush,-y,x);
					BufferGraphics.ResetTransform();
 
				}
				// Collect info on graph scales
				if ((graphStartNs < graphEndNs)&&(graphStartNs != 0)&&(graphEndNs!=UInt64.MaxValue))
				{
					// Pixels per nanosecond: 690 px over 2e7 ns gives 3.45e-5.
					xScale = (double)(gRight-gLeft)/(double)(graphEndNs-graphStartNs);
					yScale = (gBot-gTop)/(yDivMax - yDivMin);

					double tempDbl;
					// Window start as time since the global reference, split into h:m:s: 3725.5 s
					// gives hour 1, minute 62-60 = 2 and second 5.5, shown as "1:02:05.500".
					tempDbl = (graphStartNs-globalStartNsRef)/1e9;
					int tempHour = (int)System.Math.Floor((double)tempDbl /3600.0);
					int tempMin = (int)System.Math.Floor((double)tempDbl /60.0)-tempHour*60;
					double tempSec = (double)tempDbl;
					tempSec = tempSec - (tempMin*60)-(tempHour*3600);
					tempString = "";
					if ((tempHour <= 0)&&(tempMin <= 0))
					{
						tempString = tempSec.ToString("00.000");
					}
					else 
					{
						if (tempHour<=0)
						{
							tempString = tempMin.ToString("00")+":"+tempSec.ToString("00.000");
						}
						else
						{
							tempString = (tempHour).ToString()+":"+tempMin.ToString("00")+":"+tempSec.ToString("00.000");
						}
					}
					tempString = "Time since start "+ tempString + " secs, " +(rotSwTimeBase.SwValue()*scaleDispTimeMult).ToString(scaleDispTimeFormat)+" "+ scaleDispTimeUnits+ "/div";
					BufferGraphics.DrawString(tempString,this.Font,textBrush,YDivMax,pictureBoxGraph.Height-this.Font.Height-2);

					// Draw each graph line
					if (draggingTo)
					{
						// draw a "cross" indicating the position of the trigger
						DataPointStruct tempPt = signals[trigSettings.trigSignalIndex].GetDataPoint(trigSettings.triggeredIndex);
						tempTrigVolts = (tempPt.volts + signals[trigSettings.trigSignalIndex].ScaleOffsetVolt)/signals[trigSettings.trigSignalIndex].ScaleVoltsDiv;
						BufferGraphics.DrawLine(ctrlTrigPen,
							(float)((long)(tempPt.nS - graphStartNs)*xScale)+gLeft-3f,
							(float)(gBot-(tempTrigVolts - yDivMin)*yScale)-3f,
							(float)((long)(tempPt.nS - graphStartNs)*xScale)+gLeft+3f,
							(float)(gBot-(tempTrigVolts - yDivMin)*yScale)+3f);
						BufferGraphics.DrawLine(ctrlTrigPen,
							(float)((long)(tempPt.nS - graphStartNs)*xScale)+gLeft-3f,
							(float)(gBot-(tempTrigVolts - yDivMin)*yScale)+3f,
							(float)((long)(tempPt.nS - graphStartNs)*xScale)+gLeft+3f,
							(float)(gBot-(tempTrigVolts - yDivMin)*yScale)-3f);
					}

					// find out which signal is selected
					TreeNode tempRootNode = treeViewSignals.SelectedNode;
					SignalStruct selectedSig = null;
					if (tempRootNode != null)
					{
						while (tempRootNode.Parent != null)
						{
							tempRootNode = tempRootNode.Parent;
						}
						if (tempRootNode.Tag is SignalStruct)
						{
							selectedSig = (SignalStruct)tempRootNode.Tag;
						}
					}
					// set the clipping rectangle to within the drawable graticule
					BufferGraphics.Clip = new System.Drawing.Region(new RectangleF(gLeft,gTop,gRight-gLeft,gBot-gTop));

					// draw each signals
					this.tempPtListNdx = 0;
					for(int signalCtr = 0; signalCtr < signals.Count;signalCtr++)
					{
						if ((signals[signalCtr].Enabled)&&(signals[signalCtr].OnLine))
						{

							DataPointStruct tempPt;			
							// The range runs from the last sample at or before the start to four
							// samples past the last one at or before the end, so the trace reaches
							// the right edge. Fewer than 20 samples adds a marker at each vertex.
							int startIndex = signals[signalCtr].IndexFromTime(graphStartNs);
							int endIndex = signals[signalCtr].IndexFromTime(graphEndNs);
							endIndex = signals[signalCtr].IncIndex(endIndex,4);	 // to be safe :)
							if (startIndex == endIndex) continue;

							int diffIndex = signals[signalCtr].IndexDifference(startIndex,endIndex);
							bool tempPtMarkers = diffIndex < 20;

							Pen signalPen = new System.Drawing.Pen(signals[signalCtr].DispColour);
							if (selectedSig==signals[signalCtr])
							{
								signalPen.Width=2;
							}
							tempPt = signals[signalCtr].GetDataPoint(startIndex);
							UInt64 graphTimeNs = tempPt.nS;
							tempTrigVolts = (tempPt.volts + signals[signalCtr].ScaleOffsetVolt)/signals[signalCtr].ScaleVoltsDiv;							
							int pixelX = (int)((long)(graphTimeNs-graphStartNs)*xScale + gLeft);
							int pixelY = (int)(gBot - (tempTrigVolts - yDivMin)*yScale);


							// The point list is restarted for each signal and begins with the
							// first sample.
							this.tempPtListNdx=0;

							tempPtListNdx+=2;
							while (tempPtList.Count<tempPtListNdx)
							{
								tempPtList.Add(0);
							}

							tempPtList[tempPtListNdx-2]=pixelX;
							tempPtList[tempPtListNdx-1]=pixelY;

							startIndex = signals[signalCtr].IncIndex(startIndex,1);
							int pixelMaxPending = int.MinValue;
							int pixelMinPending = int.MaxValue;

							// Culls points to pixel columns. While samples stay in one column, the
							// highest and lowest pixel rows are tracked. When the column advances,
							// the pending extremes are emitted (skipping one equal to the last
							// row) and then the previous point. Samples in column 100 at rows 50,
							// 40 and 60, followed by one in column 101, give vertices (100,50),
							// (100,40), (100,60), (100,60). A sample in an earlier column adds
							// nothing.
							while (startIndex!=endIndex)
							{
								tempPt = signals[signalCtr].GetDataPoint(startIndex);
								graphTimeNs = tempPt.nS;
								tempTrigVolts = (tempPt.volts + signals[signalCtr].ScaleOffsetVolt)/signals[signalCtr].ScaleVoltsDiv;							
								int newPixelX = (int)((long)(graphTimeNs-graphStartNs)*xScale + gLeft);
								int newPixelY = (int)(gBot - (tempTrigVolts - yDivMin)*yScale);
								
								// cull the data so that we only have something to plot when the time value changes
								if (newPixelX > pixelX)
								{
									// the new data is ready for plotting...
									// first check to see if we have an outstanding pending line.
									if (pixelMaxPending >= pixelMinPending)
									{
										// if the min or max values were not old data...
										// add them in now in the order we found them
										if (pixelMaxPending != pixelY)
										{
											// first check to make sure that the max was not the
											// actual value we just drew...
											tempPtListNdx+=2;
											while (tempPtList.Count<tempPtListNdx)
											{
												tempPtList.Add(0);
											}
											tempPtList[tempPtListNdx-2]=pixelX;
											tempPtList[tempPtListNdx-1]=pixelMaxPending;
										}
										if (pixelMinPending != pixelY)
										{
											// first check to make sure that the min was not the
											// actual value we just drew
											tempPtListNdx+=2;
											while (tempPtList.Count<tempPtListNdx)
											{
												tempPtList.Add(0);
											}
											tempPtList[tempPtListNdx-2]=pixelX;
											tempPtList[tempPtListNdx-1]=pixelMinPending;
										}
										// finally put down the data point we sent to the graph...
										tempPtListNdx+=2;
										while (tempPtList.Count<tempPtListNdx)
										{
											tempPtList.Add(0);
										}
										tempPtList[tempPtListNdx-2]=pixelX;
										tempPtList[tempPtListNdx-1]=pixelY;

										// make sure not to put these in again
										pixelMaxPending = int.MinValue;
										pixelMinPending = int.MaxValue;
									}

									// now add the actual data point
									tempPtListNdx+=2;
									while (tempPtList.Count<tempPtListNdx)
									{
										tempPtList.Add(0);
									}
									tempPtList[tempPtListNdx-2]=pixelX;
									tempPtList[tempPtListNdx-1]=pixelY;
								}
								else
								{
									if (newPixelX == pixelX)
									{
										// still on the same line... track max and min pixels
										if (pixelMaxPending<newPixelY) pixelMaxPending= newPixelY; //max							
										if (pixelMinPending>newPixelY) pixelMinPending= newPixelY; //min
										if (pixelMaxPending<pixelY) pixelMaxPending= pixelY; //max							
										if (pixelMinPending>pixelY) pixelMinPending= pixelY; //min
									}
									// else not here yet...
								}
								pixelX = newPixelX;
								pixelY = newPixelY;
						
								startIndex = signals[signalCtr].IncIndex(startIndex,1);
							}

							// A single point draws nothing. X is clamped to ±1,000,000,000 before
							// drawing, and Y is passed unchanged.
							if (tempPtListNdx>2)
							{
								// add the last point and draw the data.
								System.Drawing.Point[] temp = new Point[tempPtListNdx/2];
								for(int ptCtr = 0;ptCtr < temp.Length;ptCtr++)
								{
									if (tempPtList[ptCtr*2]<-1000000000)
									{
										temp[ptCtr].X=-1000000000;
									}
									else if (tempPtList[ptCtr*2]>1000000000)
									{
										temp[ptCtr].X=1000000000;
									}
									else
									{
										temp[ptCtr].X=tempPtList[ptCtr*2];
									}
									temp[ptCtr].Y=tempPtList[ptCtr*2+1];
								}
								BufferGraphics.DrawLines(signalPen,temp);

								if (tempPtMarkers)
								{
									for(int ptCtr = 0;ptCtr < temp.Length;ptCtr++)
									{
										BufferGraphics.DrawLine(ctrlTrigPen,temp[ptCtr].X -3,temp[ptCtr].Y -3,temp[ptCtr].X +3,temp[ptCtr].Y+3);
										BufferGraphics.DrawLine(ctrlTrigPen,temp[ptCtr].X -3,temp[ptCtr].Y +3,temp[ptCtr].X +3,temp[ptCtr].Y-3);
									}
								}
							}
						}
					}					
				}

				// reset data flags
				for(int sigCtr = 0;sigCtr < signals.Count;sigCtr++)
				{
					signals[sigCtr].DataUpDated = false;
				}
				graphUpDateRequired = false;
				pictureBoxGraph.Image=graphBitmap;
				// In the auto and normal modes, a completed trace is drawn once and then the
				// trigger is rearmed with empty buffers and a cleared common window. Single mode
				// stays Complete until the Trigger button is pressed.
				if (((trigSettings.trigMode == TrigSettings.TrigMode.TrigAutoRetrig)&&(trigSettings.TrigState==TrigSettings.TrigStates.TrigComplete))
					||
					((trigSettings.trigMode == TrigSettings.TrigMode.TrigFreeRun)&&(trigSettings.TrigState==TrigSettings.TrigStates.TrigComplete)))
				{
					SetTrigState(TrigSettings.TrigStates.TrigWaiting);
					trigSettings.lastRedrawTime = DateTime.Now;
					for(int ctr=0;ctr<signals.Count;ctr++)
					{
						signals[ctr].Reset();
					}
					earliestGlobalNs = UInt64.MaxValue;
					latestGlobalNs = 0;
				}
			}
			catch(Exception ex)
			{
				if (messDelegate != null)
				{
					messDelegate(this, "GraphRegen"+ex.ToString());
				}
			}
		}
		

		// ======================================================================================		
		private void pictureBoxGraph_Resize(object sender, System.EventArgs e)
		{
			if (busyInitialising) return;
			ReGenBackBit();
			graphUpDateRequired=true;
			this.pictureBoxGraph.Invalidate();
		}
				
		// ======================================================================================		
		private void pictureBoxGraph_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{			
			if (graphUpDateRequired)
			{
				ReGenGraphBit();
			}
		}

		// ======================================================================================
		private void TimeBaseChanged(object sender, System.EventArgs e)
		{
			trigSettings.requiredNs = (UInt64)(this.rotSwTimeBase.SwValue()*(tDivMax-tDivMin)*1.10*1000000000);
			if (this.rotSwTimeBase.SwValue()>=0.0005)
			{
				this.scaleDispTimeMult = 1e3;
				this.scaleDispTimeUnits = "mS";
			}
			else
			{
				this.scaleDispTimeMult = 1e6;
				this.scaleDispTimeUnits = "µS";
			}
			if ((this.rotSwTimeBase.SwValue()*this.scaleDispTimeMult)>=1)
			{
				scaleDispTimeFormat="N0";
			}
			else
			{
				scaleDispTimeFormat="N1";
			}
			graphUpDateRequired=true;
			this.pictureBoxGraph.Invalidate();
		}

		// ======================================================================================
		private void YScaleChanged()
		{
			if (this.signals.Count <= 0)
			{
				scaleDispVoltValid = true;
				scaleDispVoltOffset = 0;
				scaleDispVolt_Div = 1;
				return;
			}
			scaleDispVoltValid = false;
			for(int ctr=0;ctr<signals.Count;ctr++)
			{
				if (signals[ctr].Enabled)
				{
					scaleDispVoltOffset=signals[ctr].ScaleOffsetVolt;
					scaleDispVolt_Div=signals[ctr].ScaleVoltsDiv;
					scaleDispVoltValid = true;
					break;
				}
			}
			if (scaleDispVoltValid)
			{
				// check to see if all values match
                for (int ctr = 0; ctr < signals.Count; ctr++)
                {
                    if (signals[ctr].Enabled)
					{
						if ((scaleDispVoltOffset != signals[ctr].ScaleOffsetVolt)
							||(scaleDispVolt_Div != signals[ctr].ScaleVoltsDiv))
						{
							scaleDispVoltValid = false;
							return;
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the index of the signal matching serial, channel and input, creating it if
		/// needed. A known offline signal is brought back online and its time base realigned, and
		/// when no signal is online the common window and trigger restart from this signal. For a
		/// new signal, the scale, project settings, tree node and time alignment are set up, and
		/// the node is added on the tree's thread before the index is returned.
		/// </summary>
		private int AddSignalMapping(string theModSNum,
			string theModUserName,
			string theInpUserName,
			int theChannel,
			int theInput,
			out bool isNewSignal, // true if this is a new signal
			UInt64 theStartNsRef,
			UInt64 signalNs,
			double maxVoltage)
		{
			isNewSignal = false;

			// for every signal in the list check to see if it fits the source description.
			for (int ctr=0;ctr< signals.Count;ctr++)
			{				
				if (signals[ctr].IsThisYou(theModSNum,theChannel,theInput))
				{
					// if the signal is disabled... reset it
					if (!signals[ctr].OnLine)
					{
						// check to see if any signals are already online...
						bool existingOnline = false;
						for(int ctr2=0;ctr2<signals.Count;ctr2++)
						{
							if (signals[ctr2].OnLine) existingOnline = true;
						}
						//if none are then wipe the slate...
						if (existingOnline == false)
						{
							latestGlobalNs = signalNs;
							earliestGlobalNs = signalNs;
							SetTrigState(TrigSettings.TrigStates.TrigWaiting);
						}
						if (globalStartNsRef == 0)
						{
							globalStartNsRef = theStartNsRef;
						}
						signals[ctr].SyncTime(signalNs,latestGlobalNs,theStartNsRef,globalStartNsRef);
						signals[ctr].OnLine = true;
                    }
					return(ctr);
				}
			}
			isNewSignal = true;
			if (latestGlobalNs == 0) 
			{
				latestGlobalNs = signalNs;
			}
			if (globalStartNsRef == 0)
			{
				globalStartNsRef = theStartNsRef;
			}

			// round voltage up to the next vDiv
			double Voltspd = (float)(maxVoltage/((yDivMax - yDivMin)/2));
			double bestVdivMult = Double.MaxValue;

            int bestVdivNdx = -1;
            for (int ctr = 0; ctr < yVoltRangeDefs.Length; ctr++)
            {
                if ((Voltspd < yVoltRangeDefs[ctr].Mult) && (bestVdivMult > (yVoltRangeDefs[ctr].Mult - Voltspd)))
                {
                    bestVdivMult = yVoltRangeDefs[ctr].Mult - Voltspd;
                    bestVdivNdx = ctr;
                }
            }
            if (bestVdivNdx >= 0)
            {
                Voltspd = yVoltRangeDefs[(int)bestVdivNdx].Mult;
            }
            else
            {
                Voltspd = 1.0;
            }

			//add a new signal...
			SignalStruct tempSig = new SignalStruct(
				ref signalUniqueNum,
				theModSNum,
				theModUserName,
				theInpUserName,
				theChannel,
				theInput, 
				theStartNsRef,
				Voltspd);
			// Saved project settings, when present, override the default name, enabled state,
			// scale and colour.
			LoadSignalFromProj(tempSig);

			//add entry to the treenode listview
			TreeNode tempNode = new TreeNode();
			tempNode.Text = tempSig.SignalName;
			tempNode.ForeColor = tempSig.DispColour;
			tempNode.Tag = tempSig;
			tempSig.Node = tempNode;
			signals.Add(tempSig);

			signals[signals.Count-1].SyncTime(signalNs,latestGlobalNs,theStartNsRef,globalStartNsRef);

			NodeDelegate tempDlgt = new NodeDelegate(this.AddNode);
			try
			{
				// Invoke runs AddNode on the tree view's thread and waits for it, so the node is
				// attached before any point reaches AddPoint.
				this.treeViewSignals.Invoke(tempDlgt,new object[]{tempNode});
			}
			catch(Exception ex)
			{
				if (messDelegate != null)
				{
					messDelegate(this, "GraphAddSignal:-"+ex.ToString());
				}
			}
			return(signals.Count-1);
		}
		/// <summary>
		/// Adds the root node and its five children in a fixed order: module, channel/input,
		/// status, positive peak, negative peak. RefreshNode updates the last three by position.
		/// Enabled signals are added to the trigger list, which selects the first item if none is
		/// selected, and to every Y control.
		/// </summary>
		public void AddNode(TreeNode theNode)
		{
			SignalStruct tempSig = (SignalStruct)theNode.Tag;
			TreeNode tempNode;

			this.treeViewSignals.Nodes.Add(theNode);

			//make modsnum node
			tempNode = new TreeNode();
			if (tempSig.SourceModUser == "")
			{
				tempNode.Text = tempSig.SourceMod;
			}
			else
			{
				tempNode.Text = tempSig.SourceModUser;
			}
			tempNode.ImageIndex=2;
			tempNode.SelectedImageIndex=tempNode.ImageIndex;
			theNode.Nodes.Add(tempNode);

			//make module + input num
			tempNode = new TreeNode();
			if (tempSig.SourceInputUser == "")
			{
				tempNode.Text = "channel " + tempSig.SourceChan.ToString() + ", input "+tempSig.SourceInput.ToString();
			}
			else
			{
				tempNode.Text = tempSig.SourceInputUser;
			}
			tempNode.ImageIndex=3;
			tempNode.SelectedImageIndex=tempNode.ImageIndex;
			theNode.Nodes.Add(tempNode);

			//status
			tempNode = new TreeNode();
			tempNode.Text = "Status ----";
			tempNode.ImageIndex=4;
			tempNode.SelectedImageIndex=tempNode.ImageIndex;
			theNode.Nodes.Add(tempNode);

			//max value
			tempNode = new TreeNode();
			tempNode.Text = "Max ----";
			tempNode.ImageIndex=5;
			tempNode.SelectedImageIndex=tempNode.ImageIndex;
			theNode.Nodes.Add(tempNode);

			//min value
			tempNode = new TreeNode();
			tempNode.Text = "Min ----";
			tempNode.ImageIndex=6;
			tempNode.SelectedImageIndex=tempNode.ImageIndex;
			theNode.Nodes.Add(tempNode);

			// This forces it to check all children and fix itself;
			tempSig.UpdateNode();

			if (tempSig.Enabled)
			{
				this.trigSignalCombo.Items.Add(tempSig);
				if (trigSignalCombo.SelectedIndex<0)
				{
					trigSignalCombo.SelectedIndex=0;
				}
				for(int ctr=0;ctr<this.ySigSettings.Length;ctr++)
				{
					ySigSettings[ctr].signalCombo.Items.Add(tempSig);
				}
				// A Y control with nothing selected takes the new signal when the signal's
				// position in its list equals the control's own position, so the third signal goes
				// to the third control.
				for(int ctr=0;ctr<this.ySigSettings.Length;ctr++)
				{
					if ((ySigSettings[ctr].signalCombo.SelectedIndex<0)&&
						((ctr)==(ySigSettings[ctr].signalCombo.Items.Count-1)))
					{
						ySigSettings[ctr].signalCombo.SelectedIndex=ctr;
					}
				}
				YScaleChanged();
			}
		}
		/// <summary>
		/// Removes the node and the signal's list entries; the signal itself stays in the
		/// collection.
		/// </summary>
		public void RemoveNode(TreeNode theNode)
		{
			SignalStruct tempSig = (SignalStruct)theNode.Tag;
			treeViewSignals.Nodes.Remove(theNode);
			this.trigSignalCombo.Items.Remove(tempSig);
			for(int ctr=0;ctr<this.ySigSettings.Length;ctr++)
			{
				ySigSettings[ctr].signalCombo.Items.Remove(tempSig);
			}
			YScaleChanged();
		}

		// ======================================================================================
		private void panel2_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			for(int ctr=0;ctr<signals.Count;ctr++)
			{
				signals[ctr].RefreshNode();
			}
		}

		// ======================================================================================		
		private void RebuildYControls()
		{
			// work out how many structures we really need
			// this is based on window width
			int winWidth = yMasterGraphSettings.Left;
			int value1 = (int)System.Math.Floor((double)
                (winWidth/168f));
			int yCount = value1;
			int baseWidth = (int)System.Math.Floor((double)winWidth/(float)value1);
			int odd = winWidth - (baseWidth*yCount);

			// remove the currently used controls from the display
			for(int ctr = 0;ctr < ySigSettings.Length;ctr++)
			{
				if (ySigSettings[ctr]!=null)
				{
					botControlsPanel.Controls.Remove(ySigSettings[ctr]);
				}
			}

			// Build a new array of Y controls.
			YGraphSettings[] temp = new YGraphSettings[((int)Math.Max(yCount,((Int32)0)))];

			// copy over the ones already here (This if more efficient than starting from scratch)
			for(int ctr=0;ctr<Math.Min(ySigSettings.Length,temp.Length);ctr++)
			{
				temp[ctr]=ySigSettings[ctr];
			}
			// properly initialsie the new controls.
			for(int ctr=ySigSettings.Length;ctr<temp.Length;ctr++)
			{
				temp[ctr]=new YGraphSettings();
				temp[ctr].Dock = System.Windows.Forms.DockStyle.Left;
				temp[ctr].BorderBot=true;
				temp[ctr].BorderTop=true;
				temp[ctr].BorderLeft=true;
				temp[ctr].BorderRight=true;
				temp[ctr].EnableAll(false);
				temp[ctr].NewSignalSelected+=new YGraphSettings.SigChangedEventHandler(this.YSigChanged);
				temp[ctr].SigSettingsChanged+=new YGraphSettings.SettingsChangedEventHandler(YSigSettingsChanged);
				temp[ctr].MaxVDiv = 10;
				temp[ctr].MinVDiv = 0.01;
				temp[ctr].MaxOffset = 10;
				temp[ctr].MinOffset = -10;
				// insert values into voltdiv control
				temp[ctr].voltDivRotSw.ClearMarks();
				for(int ctr1=0;ctr1<yVoltRangeDefs.Length;ctr1++)
				{
					temp[ctr].voltDivRotSw.AddMark(yVoltRangeDefs[ctr1].Desc,
						yVoltRangeDefs[ctr1].Mult);
				}
				temp[ctr].voltDivRotSw.SetSel(4);
				temp[ctr].voltDivRotSw.BuildImage();
				// A new control lists every signal, including disabled ones. It preselects the
				// signal at its own position only when that is not the last item: with three
				// signals, controls 0 and 1 select signals 0 and 1, and control 2 selects nothing.
				for(int ctr1=0;ctr1<signals.Count;ctr1++)
				{
					temp[ctr].signalCombo.Items.Add(signals[ctr1]);
				}
				// if there is no sig already have a shot at adding one in this control
				if ((temp[ctr].signalCombo.SelectedIndex<0) &&
					(ctr < temp[ctr].signalCombo.Items.Count-1))
				{
					temp[ctr].signalCombo.SelectedIndex=ctr;
				}
			}

			// set the dimensions of all the new controls.
			for(int ctr=0;ctr<temp.Length;ctr++)
			{
				temp[ctr].Width = baseWidth;
			}

			// give any remaining width to the first control.
			if (temp.Length>0)
			{
				temp[0].Width = temp[0].Width + odd;
			}

			// finally switch out this structure of objects
			lock(this)
			{
				ySigSettings = temp;
			}
			// make sure they are being shown.
			botControlsPanel.Controls.AddRange(ySigSettings);
		}

		// ======================================================================================		
		private void YSigChanged(Object sender, System.EventArgs e, Object newSignal)
		{
			if (!(sender is YGraphSettings)) return;
			YGraphSettings tempControl = (YGraphSettings)sender;
			if (!(newSignal is SignalStruct))
			{
				tempControl.EnableAll(false);
			}
			else
			{
				SignalStruct tempSig = (SignalStruct)newSignal;
				tempControl.EnableAll(true);
				tempControl.SetValues(tempSig.ScaleOffsetVolt,tempSig.ScaleVoltsDiv,tempSig.DispColour);
			}
		}

		// ======================================================================================		
		private void YSigSettingsChanged(Object sender, System.EventArgs e,
			Object theSignal, float newOffset, float newVoltDiv, Color newColour)
		{
			if (!(sender is YGraphSettings)) return;
			if (!(theSignal is SignalStruct)) return;
			SignalStruct tempSig = (SignalStruct)theSignal;
			tempSig.ScaleOffsetVolt = newOffset;
			tempSig.ScaleVoltsDiv = newVoltDiv;
			tempSig.DispColour = newColour;
			tempSig.Node.ForeColor = newColour;
			YScaleChanged();
			graphUpDateRequired=true;
			this.pictureBoxGraph.Invalidate();
		}

		// ======================================================================================		
		private void yMasterGraphSettings_SigSettingsChanged(Object sender, System.EventArgs e,
			Object theSignal, float newOffset, float newVoltDiv, Color newColour)
		{
			if (!(sender is YGraphSettings)) return;
			for(int ctr=0;ctr<signals.Count;ctr++)
			{
				signals[ctr].ScaleOffsetVolt = newOffset;
				signals[ctr].ScaleVoltsDiv = newVoltDiv;
				for(int ctr2=0;ctr2<ySigSettings.Length;ctr2++)
				{
					if (ySigSettings[ctr2].signalCombo.SelectedItem==signals[ctr])
					{
						ySigSettings[ctr2].SetMasterValues(signals[ctr].ScaleOffsetVolt,signals[ctr].ScaleVoltsDiv);
					}
				}
			}
			YScaleChanged();
			graphUpDateRequired=true;
			this.pictureBoxGraph.Invalidate();
		}

		/// <summary>
		/// Sets the state, then the Trigger button caption and the toolbar enabling, which depend
		/// on that state.
		/// </summary>
		private bool SetTrigState(TrigSettings.TrigStates reqState)
		{
			trigSettings.SetTrigState(reqState);
			switch(trigSettings.TrigState)
			{
				case TrigSettings.TrigStates.TrigWaiting: trigReArmBut.Text = "Armed...";
					break;
				case TrigSettings.TrigStates.TrigGathering: trigReArmBut.Text = "Collecting...";
					break;
				case TrigSettings.TrigStates.TrigComplete: trigReArmBut.Text = "Trigger";
					break;
				default: trigReArmBut.Text = "???";
					break;
			}
			SetButtonStates();
			return(true);
		}

		/// <summary>
		/// All three mode buttons share this handler, so one click runs it for the button that
		/// turns off and for the one that turns on; the checked button decides the result. Every
		/// mode arms the trigger. Only single mode enables the Trigger button, and with no button
		/// checked the trigger controls are disabled.
		/// </summary>
		private void trigModeNoneCheck_CheckedChanged(object sender, System.EventArgs e)
		{
			if (trigModeNoneCheck.Checked)
			{
				trigSettings.trigMode = TrigSettings.TrigMode.TrigFreeRun;
				SetTrigState(TrigSettings.TrigStates.TrigWaiting);
				trigReArmBut.Enabled = false;
				trigLevTrack.Enabled = true;
				trigSignalCombo.Enabled = true;
				trigEdgeTrack.Enabled = true;
				trigEdgeRLabel.Enabled = trigEdgeTrack.Enabled;
				trigEdgeFLabel.Enabled = trigEdgeTrack.Enabled;
				trigLevelText.Enabled = true;
				trigLevelLabel.Enabled = trigLevelText.Enabled;
			}
			else 
				if (trigModeNormalCheck.Checked)
			{
				trigSettings.trigMode = TrigSettings.TrigMode.TrigAutoRetrig;
				SetTrigState(TrigSettings.TrigStates.TrigWaiting);
				trigReArmBut.Enabled = false;
				trigLevTrack.Enabled = true;
				trigSignalCombo.Enabled = true;
				trigEdgeTrack.Enabled = true;
				trigEdgeRLabel.Enabled = trigEdgeTrack.Enabled;
				trigEdgeFLabel.Enabled = trigEdgeTrack.Enabled;
				trigLevelText.Enabled = true;
				trigLevelLabel.Enabled = trigLevelText.Enabled;
			}
			else 
				if (trigModeSingleCheck.Checked)
			{
				trigSettings.trigMode = TrigSettings.TrigMode.TrigOneShot;
				SetTrigState(TrigSettings.TrigStates.TrigWaiting);
				trigReArmBut.Enabled = true;
				trigLevTrack.Enabled = true;
				trigSignalCombo.Enabled = true;
				trigEdgeTrack.Enabled = true;
				trigEdgeRLabel.Enabled = trigEdgeTrack.Enabled;
				trigEdgeFLabel.Enabled = trigEdgeTrack.Enabled;
				trigLevelText.Enabled = true;
				trigLevelLabel.Enabled = trigLevelText.Enabled;
			}
			else
			{
				trigSettings.trigMode = TrigSettings.TrigMode.TrigFreeRun;
				SetTrigState(TrigSettings.TrigStates.TrigWaiting);
				trigReArmBut.Enabled = false;
				trigLevTrack.Enabled = false;
				trigSignalCombo.Enabled = false;
				trigEdgeTrack.Enabled = false;
				trigEdgeRLabel.Enabled = trigEdgeTrack.Enabled;
				trigEdgeFLabel.Enabled = trigEdgeTrack.Enabled;
				trigLevelText.Enabled = false;
				trigLevelLabel.Enabled = trigLevelText.Enabled;	
			}
			graphUpDateRequired=true;
			this.pictureBoxGraph.Invalidate();
		}

		/// <summary>
		/// A track value of -100..100 maps to -10..10 V, so 25 gives 2.5 V. The track is passed as
		/// sender so the text handler does not set it back.
		/// </summary>
		private void trigLevTrack_Scroll(object sender, System.EventArgs e)
		{
			float tempSingle = ((float)trigLevTrack.Value / YDivMax);
			trigLevelText.Text = tempSingle.ToString();
			trigLevelText_Leave(trigLevTrack,null);
		}

		/// <summary>
		/// "V" is removed so the formatted "2.50 V" parses again; Convert.ToSingle uses the current
		/// culture. The value is reformatted and, unless it came from the track, copied to the
		/// track at ×10, truncated and clamped: 0.37 V gives 3, and 12 V gives 100.
		/// </summary>
		private void trigLevelText_Leave(object sender, System.EventArgs e)
		{
			String tempStr = trigLevelText.Text;
			tempStr = tempStr.Replace("V","");
			float tempSingle;
			try
			{
				tempSingle = System.Convert.ToSingle(tempStr);
			}
			catch
			{
				// Text that does not convert, such as "" or "-", gives 0 V.
				tempSingle = 0;
			}
			trigSettings.trigVolts=tempSingle;
			trigLevelText.Text=tempSingle.ToString("N2")+" V";
			if (sender!=trigLevTrack)
			{
				tempSingle *=YDivMax;
				if (tempSingle>trigLevTrack.Maximum) tempSingle = trigLevTrack.Maximum;
				if (tempSingle<trigLevTrack.Minimum) tempSingle= trigLevTrack.Minimum;
				trigLevTrack.Value = (int)tempSingle;
			}
			graphUpDateRequired=true;
			this.pictureBoxGraph.Invalidate();
		}
		/// <summary>
		/// Enter commits the typed level without leaving the box.
		/// </summary>
		private void trigLevelText_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if (e.KeyChar == '\r')
			{
				trigLevelText_Leave(null,null);
			}
		}

		/// <summary>
		/// The track value is an integer, so 0 selects the falling edge and 1 the rising edge.
		/// </summary>
		private void trigEdgeTrack_Scroll(object sender, System.EventArgs e)
		{
			if (trigEdgeTrack.Value < 0.5)
			{
				trigSettings.trigSlope = TrigSettings.TrigSlope.TslopeFalling;
			}
			else
			{
				trigSettings.trigSlope = TrigSettings.TrigSlope.TslopeRising;
			}

		}

		/// <summary>
		/// Stores the selected signal's position in the collection, or -1 when nothing is selected.
		/// </summary>
		private void trigSignalCombo_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (trigSignalCombo.SelectedItem is SignalStruct)
			{
				trigSettings.trigSignalIndex = 
					signals.IndexOf((SignalStruct)trigSignalCombo.SelectedItem);
			}
			else
			{
				trigSettings.trigSignalIndex = -1;
			}
		}

		/// <summary>
		/// Arms a fresh capture from empty buffers and a cleared window; single mode needs this
		/// after every capture.
		/// </summary>
		private void trigReArmBut_Click(object sender, System.EventArgs e)
		{
			SetTrigState(TrigSettings.TrigStates.TrigWaiting);
			for(int ctr=0;ctr<signals.Count;ctr++)
			{
				signals[ctr].Reset();
			}
			earliestGlobalNs = UInt64.MaxValue;
			latestGlobalNs = 0;
		}

		// =============================================================================
		public bool SaveToXML(XmlDocument xDoc, XmlElement xRootElement)
		{
			try
			{
				XmlElement tempGraphElement = (XmlElement)xRootElement.AppendChild(xDoc.CreateElement("Graph"));
				XmlElement tempSignalsElement = (XmlElement)tempGraphElement.AppendChild(xDoc.CreateElement("Signals"));
				for(int sigCtr = 0; sigCtr < signals.Count;sigCtr++)
				{
					XmlElement  tempSigElement = (XmlElement)tempSignalsElement.AppendChild(xDoc.CreateElement("Signal"));
					
					XmlElement tempElement;

					tempElement = (XmlElement)tempSigElement.AppendChild(xDoc.CreateElement("SignalNum"));
					tempElement.InnerText=sigCtr.ToString();

					if (!(signals[sigCtr].SignalUserName==""))
					{
						tempElement = (XmlElement)tempSigElement.AppendChild(xDoc.CreateElement("SignalUserName"));
						tempElement.InnerText=signals[sigCtr].SignalUserName;
					}

					tempElement = (XmlElement)tempSigElement.AppendChild(xDoc.CreateElement("ModSNum"));
					tempElement.InnerText=signals[sigCtr].SourceMod;

					tempElement = (XmlElement)tempSigElement.AppendChild(xDoc.CreateElement("ModChannel"));
					tempElement.InnerText=signals[sigCtr].SourceChan.ToString();

					tempElement = (XmlElement)tempSigElement.AppendChild(xDoc.CreateElement("ModInput"));
					tempElement.InnerText=signals[sigCtr].SourceInput.ToString();

					tempElement = (XmlElement)tempSigElement.AppendChild(xDoc.CreateElement("Enabled"));
					tempElement.InnerText=signals[sigCtr].Enabled.ToString();

					tempElement = (XmlElement)tempSigElement.AppendChild(xDoc.CreateElement("Volt_Offset"));
					tempElement.InnerText=signals[sigCtr].ScaleOffsetVolt.ToString();			
				
					tempElement = (XmlElement)tempSigElement.AppendChild(xDoc.CreateElement("Volt_Div"));
					tempElement.InnerText=signals[sigCtr].ScaleVoltsDiv.ToString();	
			
					tempElement = (XmlElement)tempSigElement.AppendChild(xDoc.CreateElement("Colour"));
					tempElement.InnerText=signals[sigCtr].DispColour.ToArgb().ToString();
				}
				this.xProjElement = tempGraphElement;


			}
			catch(Exception ex)
			{
				if (messDelegate !=null)
				{
					messDelegate(this, "SaveXML:-"+ex.ToString());
				}
				return false;				
			}
			return true;
		}

		// =============================================================================
		public bool LoadFromXML(XmlDocument xDoc, XmlElement xRootElement)
		{			
			try
			{
				XmlNode graphNode = xRootElement.SelectSingleNode("Graph");
				graphNode = graphNode.SelectSingleNode("Signals");
				if (graphNode != null)
				{
					for(int sigCtr = 0; sigCtr < signals.Count;sigCtr++)
					{
						if (LoadSignalXML(signals[sigCtr],graphNode))
						{
							if (signals[sigCtr].Enabled)
							{
								if (!trigSignalCombo.Items.Contains(signals[sigCtr]))
								{
									trigSignalCombo.Items.Add(signals[sigCtr]);
								}
								for(int ctr=0;ctr<this.ySigSettings.Length;ctr++)
								{
									if (!ySigSettings[ctr].signalCombo.Items.Contains(signals[sigCtr]))
									{
										ySigSettings[ctr].signalCombo.Items.Add(signals[sigCtr]);
									}
									if (ySigSettings[ctr].signalCombo.SelectedItem==signals[sigCtr])
									{
										ySigSettings[ctr].SetValues(signals[sigCtr].ScaleOffsetVolt,signals[sigCtr].ScaleVoltsDiv,signals[sigCtr].DispColour);
									}
								}
							}
							else
							{
								trigSignalCombo.Items.Remove(signals[sigCtr]);
								for(int ctr=0;ctr<this.ySigSettings.Length;ctr++)
								{
									ySigSettings[ctr].signalCombo.Items.Remove(signals[sigCtr]);
								}
							}
						}
					}
					YScaleChanged();
					graphUpDateRequired=true;
					this.pictureBoxGraph.Invalidate();
					// LoadSignalFromProj searches descendants, so either the root kept here or the
					// Graph element kept by SaveToXML works.
					xProjElement=xRootElement;
					return true;
				}
				return false;
			}
			catch(Exception ex)
			{
				if (messDelegate !=null)
				{
					messDelegate(this, "LoadXML:-"+ex.ToString());
				}
				return false;				
			}
		}

		// =============================================================================
		private bool LoadSignalXML(SignalStruct theSignal, XmlNode theNode)
		{
			XmlNode tempNode = theNode;		
			XmlNode searchNode = tempNode.SelectSingleNode("Signal[ModSNum='"+theSignal.SourceMod+"']"+
				"[ModChannel='"+theSignal.SourceChan.ToString()+"']"+
				"[ModInput='"+theSignal.SourceInput.ToString()+"']");

			if (searchNode != null)
			{
				if (searchNode.GetType()==typeof(XmlElement))
				{
					XmlNode tempNode1;
					
					tempNode1 = searchNode.SelectSingleNode("SignalUserName");
					if (tempNode1!=null)
					{
						theSignal.SignalUserName=System.Convert.ToString(tempNode1.InnerText);
					}

					tempNode1 = searchNode.SelectSingleNode("Enabled");
					if (tempNode1!=null)
					{
						theSignal.Enabled=System.Convert.ToBoolean(tempNode1.InnerText);
					}
			
					tempNode1 = searchNode.SelectSingleNode("Volt_Offset");
					if (tempNode1!=null)
					{
						theSignal.ScaleOffsetVolt=System.Convert.ToSingle(tempNode1.InnerText);
					}
				
					tempNode1 = searchNode.SelectSingleNode("Volt_Div");
					if (tempNode1!=null)
					{
						theSignal.ScaleVoltsDiv=System.Convert.ToSingle(tempNode1.InnerText);
					}
				
					tempNode1 = searchNode.SelectSingleNode("Colour");
					if (tempNode1!=null)
					{
						theSignal.DispColour=Color.FromArgb(System.Convert.ToInt32(tempNode1.InnerText));
					}
					return(true);
				}				
			}
			return(false);
		}

		// =============================================================================
		private bool LoadSignalFromProj(SignalStruct theSignal)
		{
			if (xProjElement != null)
			{
				XmlNode tempNode = xProjElement.SelectSingleNode("//Graph//Signals");
				if (tempNode!=null)
				{
					return LoadSignalXML(theSignal,tempNode);
				}
			}
			return(false);
		}

		/// <summary>
		/// Exports enabled, online signals within the drawn window to CSV. The time grid runs from
		/// the earliest to the latest sample in steps of the smallest positive gap between
		/// consecutive samples. A sample is written only when its time equals a grid time exactly:
		/// from 1000 to 1300 in steps of 100 the rows are 1000, 1100, 1200 and 1300, and a sample
		/// at 1150 is omitted.
		/// </summary>
		private void toolStripButton1_Click(object sender, System.EventArgs e)
		{			
			// save the whole picture!
			Com.Ixtabex.CommonSettings tempSettings = Com.Ixtabex.CommonSettings.Instance;
			System.Windows.Forms.SaveFileDialog tempDiag = new System.Windows.Forms.SaveFileDialog();
			tempDiag.InitialDirectory = tempSettings.DataDir;
			tempDiag.Filter="Comma delimited file (*.csv)|*.csv";

			if (tempDiag.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				// find out if any signals are in sync
				int enabledCtr = 0;
				// enNdx2Real maps signal index to column (-1 when not exported) and realNdx2En
				// maps column to signal index: signals enabled, disabled, enabled give [0,-1,1]
				// and [0,2].
				int[] enNdx2Real = new int[signals.Count];
				
				for(int ctr1=0;ctr1<enNdx2Real.Length;ctr1++)
				{
					enNdx2Real[ctr1]=-1;
				}
				for(int ctr = 0; ctr < signals.Count;ctr++)
				{				
					if (signals[ctr].Enabled && signals[ctr].OnLine)
					{
						enNdx2Real[ctr]=enabledCtr;				
						enabledCtr++;
					}
				}
				int[] realNdx2En = new int[enabledCtr];
				for(int ctr1=0;ctr1<enNdx2Real.Length;ctr1++)
				{
					for(int ctr2=0;ctr2<realNdx2En.Length;ctr2++)
					{
						if (enNdx2Real[ctr1] == ctr2) 
						{
							realNdx2En[ctr2] = ctr1;
						}
					}
				}

				UInt64 earliestPt = UInt64.MaxValue;
				UInt64 latestPt = 0;
				UInt64 shortestTimeBase = UInt64.MaxValue;

				// find the earliest available signal data within the graph params
				int startIndex;
				int endIndex;
				// The scan stops one sample short of the end index, and a window holding one
				// sample or no gaps is reported as a decode error.
				for(int sigCtr=0;sigCtr<realNdx2En.Length;sigCtr++)
				{
					startIndex = signals[realNdx2En[sigCtr]].IndexFromTime(graphStartNs);
					endIndex = signals[realNdx2En[sigCtr]].IndexFromTime(graphEndNs);
					if (startIndex == endIndex) continue;

					DataPointStruct tempPt;
					tempPt = signals[realNdx2En[sigCtr]].GetDataPoint(startIndex);
					//earliest
					if (earliestPt > tempPt.nS) earliestPt = tempPt.nS;
					//latest
					if (latestPt < tempPt.nS) latestPt = tempPt.nS;

					startIndex = signals[realNdx2En[sigCtr]].IncIndex(startIndex,1);
					while (startIndex!= endIndex)
					{
						DataPointStruct tdPt;
						tdPt = signals[realNdx2En[sigCtr]].GetDataPoint(startIndex);
						//earliest
						if (earliestPt > tdPt.nS) earliestPt = tdPt.nS;
						//latest
						if (latestPt < tdPt.nS) latestPt = tdPt.nS;
						//shortest timebase
						if (shortestTimeBase > 
							tdPt.nS-tempPt.nS)
						{
							if ((tdPt.nS-tempPt.nS)>0)							
							shortestTimeBase = tdPt.nS-tempPt.nS;
						}
						tempPt = tdPt;
						startIndex = signals[realNdx2En[sigCtr]].IncIndex(startIndex,1);
					}
				}
				if ((earliestPt >= latestPt)||(shortestTimeBase <= 0))
				{
					System.Windows.Forms.MessageBox.Show("Could not decode data correctly","Error",System.Windows.Forms.MessageBoxButtons.OK,System.Windows.Forms.MessageBoxIcon.Hand);
					return;
				}

				// fill out a "graph" of data
				int picWidth = (int)Math.Round((double)(latestPt - earliestPt)/(double)shortestTimeBase) + 1;
				double[,] data = new double[enabledCtr,picWidth];
				bool[,] dataPoints = new bool[enabledCtr,picWidth];
				UInt64[] timeArray = new UInt64[picWidth];
				for(UInt32 ctr=0;ctr<picWidth;ctr++)
				{
					timeArray[ctr] = (UInt64)(System.Math.Round((double)earliestPt+shortestTimeBase*ctr));
				}
				for(int sigCtr=0;sigCtr<realNdx2En.Length;sigCtr++)
				{
					startIndex = signals[realNdx2En[sigCtr]].IndexFromTime(graphStartNs);
					endIndex = signals[realNdx2En[sigCtr]].IndexFromTime(graphEndNs);
					if (startIndex == endIndex) continue;

					do
					{
						DataPointStruct tempPt;
						tempPt = signals[realNdx2En[sigCtr]].GetDataPoint(startIndex);
						for(int ctr=0;ctr<picWidth;ctr++)
						{
							if (timeArray[ctr]==tempPt.nS)
							{
								data[sigCtr,ctr] = tempPt.volts;
								dataPoints[sigCtr,ctr] = true;
								break;
							}
						}
						startIndex = signals[sigCtr].IncIndex(startIndex,1);
					} while (startIndex!=endIndex);
				}
				// The output has a title and blank lines, four header rows (module user name,
				// serial, channel, input), a name row, then one row per grid time; empty cells are
				// left where no sample matched.
				System.IO.StreamWriter tempStream = new System.IO.StreamWriter(tempDiag.FileName);

				tempStream.WriteLine("Main graph data");
				tempStream.WriteLine("");
				tempStream.WriteLine("");
				tempStream.WriteLine("");

                string listSep = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
			
				for(int ctr=0; ctr < realNdx2En.Length; ctr++)
				{
					if (signals[realNdx2En[ctr]].SourceModUser != "")
					{
						tempStream.Write(listSep);
						tempStream.Write(signals[realNdx2En[ctr]].SourceModUser);
					}
					else
					{
						tempStream.Write(listSep);
					}
				}
				tempStream.WriteLine("");

				for(int ctr=0; ctr < realNdx2En.Length; ctr++)
				{
					tempStream.Write(listSep + signals[realNdx2En[ctr]].SourceMod);
				}
				tempStream.WriteLine("");

				for(int ctr=0; ctr < realNdx2En.Length; ctr++)
				{
					tempStream.Write(listSep + "Channel "+ signals[realNdx2En[ctr]].SourceChan);
				}
				tempStream.WriteLine("");

				for(int ctr=0; ctr < realNdx2En.Length; ctr++)
				{
					tempStream.Write(listSep + "Input "+ signals[realNdx2En[ctr]].SourceInput);
				}
				tempStream.WriteLine("");

				tempStream.Write("Time (nS)");
				for(int ctr=0; ctr < realNdx2En.Length; ctr++)
				{
					tempStream.Write(listSep + signals[realNdx2En[ctr]].ToString());
				}
				tempStream.WriteLine("");
				for(int nsCtr = 0;nsCtr < picWidth;nsCtr++)
				{
					tempStream.Write(timeArray[nsCtr].ToString());
					for(int sigCtr=0;sigCtr<realNdx2En.Length;sigCtr++)
					{
						if (dataPoints[sigCtr,nsCtr])
						{
							tempStream.Write(listSep + data[sigCtr,nsCtr]);						
						}
						else
						{
							tempStream.Write(listSep);
						}
					}
					tempStream.WriteLine("");
				}
				tempStream.Close();
			}
		}

		/// <summary>
		/// Saves the image currently shown; the button is enabled only once a single-shot capture
		/// is complete.
		/// </summary>
		private void toolStripButGraphSave_Click(object sender, System.EventArgs e)
		{
			// save the whole picture!
			Com.Ixtabex.CommonSettings tempSettings = Com.Ixtabex.CommonSettings.Instance;
			System.Windows.Forms.SaveFileDialog tempDiag = new System.Windows.Forms.SaveFileDialog();
			tempDiag.InitialDirectory = tempSettings.DataDir;
			tempDiag.Filter="Bitmap file (*.bmp)|*.bmp";
			if (tempDiag.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				this.pictureBoxGraph.Image.Save(tempDiag.FileName, System.Drawing.Imaging.ImageFormat.Bmp);
			}
		}

		private void toolStripButGraphClip_Click(object sender, System.EventArgs e)
		{
			// copy the whole picture to the clipboard!
			System.Windows.Forms.DataObject theData = new DataObject();
			theData.SetData(DataFormats.Bitmap,true,this.pictureBoxGraph.Image);
			// Passing true keeps the image on the clipboard after the program exits.
			System.Windows.Forms.Clipboard.SetDataObject(theData,true);
			System.Windows.Forms.MessageBox.Show("Graph image copied to clipboard","Image copy",
				System.Windows.Forms.MessageBoxButtons.OK,
				System.Windows.Forms.MessageBoxIcon.Information);
		}

		/// <summary>
		/// Steps one level toward the newest zoom at index 0. From -1 it only enters rectangle-drag
		/// mode with a cross cursor.
		/// </summary>
		private void toolStripButZoomIn_Click(object sender, System.EventArgs e)
		{
			// zoom in one level and reset pan functions
			zoomIndex--;
			if (zoomIndex < 0)
			{
			    zoomIndex = -1;
			}
			else
			{
				yDivMin = zoomSettings[zoomIndex].yDivMin;
				yDivMax = zoomSettings[zoomIndex].yDivMax;
				tDivMin = zoomSettings[zoomIndex].tDivMin;
				tDivMax = zoomSettings[zoomIndex].tDivMax;
				zoomEndNs = zoomSettings[zoomIndex].zoomEndNs;
				ReGenBackBit();
				graphUpDateRequired = true;
				this.pictureBoxGraph.Invalidate();
			}
			zoomState=ZoomMode.zoomEnabled;
			pictureBoxGraph.Cursor=System.Windows.Forms.Cursors.Cross;
			SetButtonStates();
		}

		/// <summary>
		/// Steps toward older zooms; passing the deepest stored entry resets to the full view.
		/// </summary>
		private void toolStripButZoomOut_Click(object sender, System.EventArgs e)
		{
			zoomIndex++;
			if (zoomIndex > this.zoomMaxIndex)
			{
				ZoomReset();
				pictureBoxGraph.Cursor=System.Windows.Forms.Cursors.Default;
			}
			else
			{
				yDivMin = zoomSettings[zoomIndex].yDivMin;
				yDivMax = zoomSettings[zoomIndex].yDivMax;
				tDivMin = zoomSettings[zoomIndex].tDivMin;
				tDivMax = zoomSettings[zoomIndex].tDivMax;
				zoomEndNs = zoomSettings[zoomIndex].zoomEndNs;
			}
			ReGenBackBit();
			graphUpDateRequired = true;
			this.pictureBoxGraph.Invalidate();
			SetButtonStates();
		}

		private void toolStripButResetMaxMin_Click(object sender, System.EventArgs e)
		{
			for(int ctr=0;ctr<signals.Count;ctr++)
			{
				signals[ctr].ResetMaxMin();
			}
		}

		/// <summary>
		/// Turning the cursor off draws the XOR cross again at its last position, which erases it.
		/// The toolstrip's own Click event also calls this handler.
		/// </summary>
		private void toolStripButCursor_Click(object sender, System.EventArgs e)
		{
			if (toolStripButCursor.Checked==true)
			{
				cursorState = CursorMode.cursorEnabled;
				cursorSignalNdx = -1;
				toolStripTextCursor.Text =  "";
			}
			else
			{
				cursorState = CursorMode.cursorDisabled;
				cursorSignalNdx = -1;
				toolStripTextCursor.Text =  "";
				System.Windows.Forms.ControlPaint.DrawReversibleLine(
					new Point(cursorPnt.X-5,cursorPnt.Y),
					new Point(cursorPnt.X+5,cursorPnt.Y),
					SystemColors.ControlDarkDark);
				System.Windows.Forms.ControlPaint.DrawReversibleLine(
					new Point(cursorPnt.X,cursorPnt.Y-5),
					new Point(cursorPnt.X,cursorPnt.Y+5),
					SystemColors.ControlDarkDark);
			}
		}

		/// <summary>
		/// The save, copy, zoom and cursor tools work only on a completed single-shot capture. At
		/// zoomIndex -1 the zoom-in button reads "Zoom Enable" and zoom-out is disabled; after one
		/// drag (index 0, max 0) zoom-in is disabled and zoom-out reads "Zoom Cancel".
		/// </summary>
		private void SetButtonStates()
		{
			if ((trigSettings.TrigState == TrigSettings.TrigStates.TrigComplete)
				&&(trigSettings.trigMode == TrigSettings.TrigMode.TrigOneShot) )
			{
				toolStripButDataSave.Enabled=true;
				toolStripButGraphSave.Enabled=true;
				toolStripButGraphClip.Enabled=true;
				toolStripButZoomIn.Enabled = !(zoomIndex == 0);
				if (zoomIndex < 0)
				{
					toolStripButZoomIn.Text = "Zoom Enable";
				}
				else if (zoomIndex > 0)
				{
					toolStripButZoomIn.Text = "Zoom Forward";
				}

				toolStripButZoomOut.Enabled = (zoomIndex <= zoomMaxIndex)&&(!(zoomIndex<0));
				if (zoomIndex == zoomMaxIndex)
				{
					toolStripButZoomOut.Text = "Zoom Cancel";				
				}
				else if (zoomIndex < zoomMaxIndex)
				{
					toolStripButZoomOut.Text = "Zoom Back";				
				}

				toolStripButCursor.Enabled=true;

			}
			else
			{				
				toolStripButDataSave.Enabled=false;
				toolStripButGraphSave.Enabled=false;
				toolStripButGraphClip.Enabled=false;
				toolStripButZoomIn.Enabled = false;
				toolStripButZoomOut.Enabled = false;
				toolStripButCursor.Enabled=false;
			}
			toolStripButResetPeakHold.Enabled = (signals.Count>0);
		}

		/// <summary>
		/// Restores the default divisions and clears the history; the caller must rebuild the
		/// background and redraw.
		/// </summary>
		private void ZoomReset()
		{
			zoomIndex = -1;
			zoomMaxIndex = -1;
			yDivMax = YDivMax;
			yDivMin = YDivMin;
			tDivMax = TDivMax;
			tDivMin = TDivMin;
			zoomState = ZoomMode.zoomDisabled;
		}

		/// <summary>
		/// Starts a zoom rectangle in screen coordinates. In cursor mode it converts the mouse x to
		/// time: x=385 with gLeft 40 and 3.45e-5 px/ns is 1e7 ns after the window start. It then
		/// picks the signal whose sample at or before that time is nearest in pixels. Only the
		/// first click draws a cross; after that the cursor is latched and MouseMove moves it.
		/// </summary>
		private void pictureBoxGraph_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				if ((zoomState == ZoomMode.zoomEnabled)||(zoomState == ZoomMode.zoomZoomed))
				{
					startSelPoint.X = e.X;
					startSelPoint.Y = e.Y;
					selectedRect.Location = pictureBoxGraph.PointToScreen(new Point(e.X,e.Y));
					selectedRect.Width = 0;
					selectedRect.Height = 0;
					zoomState = ZoomMode.zoomDragging;
				}
				if ((cursorState == CursorMode.cursorEnabled)||(cursorState == CursorMode.cursorLatched))
				{
					UInt64 xCoord = (UInt64)((e.X-gLeft)/xScale + graphStartNs);
					double closestPt = Double.MaxValue;
					int fakeStart = 0;
					for(int ctr=0;ctr<signals.Count;ctr++)
					{
						if (signals[ctr].Enabled && signals[ctr].OnLine)
						{
							int startNdx = signals[ctr].IndexFromTime(xCoord);
							DataPointStruct tempDataPt = signals[ctr].GetDataPoint(startNdx);
							double tempVoltage = (tempDataPt.volts+signals[ctr].ScaleOffsetVolt)/signals[ctr].ScaleVoltsDiv;
							Point tempPt = new Point();							
							tempPt.X = (int)((tempDataPt.nS - graphStartNs)*xScale + gLeft);
							tempPt.Y = (int)(gBot-(tempVoltage - yDivMin)*yScale);
							double tempDist = System.Math.Sqrt(
								System.Math.Pow((double)(tempPt.X-e.X),2.0)+
								System.Math.Pow((double)(tempPt.Y-e.Y),2.0));
							if (tempDist < closestPt)
							{
								closestPt = (double)tempDist;
								this.cursorSignalNdx = ctr;
								fakeStart = startNdx;
							}
						}
					}
					if ((cursorState == CursorMode.cursorEnabled)&&(cursorSignalNdx >= 0))
					{
						// paint a new cursor
						DataPointStruct tempDataPt = signals[cursorSignalNdx].GetDataPoint(fakeStart);					
						double tempVoltage = (tempDataPt.volts+signals[cursorSignalNdx].ScaleOffsetVolt)/signals[cursorSignalNdx].ScaleVoltsDiv;
						cursorPnt.X = (int)((tempDataPt.nS - graphStartNs)*xScale + gLeft);
						cursorPnt.Y = (int)(gBot-(tempVoltage - yDivMin)*yScale);
						cursorPnt = pictureBoxGraph.PointToScreen(cursorPnt);
						
						//draw inital cursor position...
						System.Windows.Forms.ControlPaint.DrawReversibleLine(
							new Point(cursorPnt.X-5,cursorPnt.Y),
							new Point(cursorPnt.X+5,cursorPnt.Y),
							SystemColors.ControlDarkDark);
						System.Windows.Forms.ControlPaint.DrawReversibleLine(
							new Point(cursorPnt.X,cursorPnt.Y-5),
							new Point(cursorPnt.X,cursorPnt.Y+5),
							SystemColors.ControlDarkDark);
					}					
					cursorState = CursorMode.cursorLatched;
				}
			}
		}

		/// <summary>
		/// While dragging, the old XOR frame is drawn again to erase it and the resized one drawn.
		/// While latched, the cross follows the picked signal's sample at or before the mouse time
		/// and is redrawn only when it moves. The text shows unscaled volts and the sample time in
		/// seconds.
		/// </summary>
		private void pictureBoxGraph_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if ((zoomState == ZoomMode.zoomDragging))
			{
				if ((e.Button == MouseButtons.Left))
				{
					System.Windows.Forms.ControlPaint.DrawReversibleFrame(selectedRect,
						Color.Transparent,
						System.Windows.Forms.FrameStyle.Dashed);
					selectedRect.Width =	e.X - startSelPoint.X;
					selectedRect.Height = e.Y - startSelPoint.Y;
					System.Windows.Forms.ControlPaint.DrawReversibleFrame(selectedRect,
						Color.Transparent,
						System.Windows.Forms.FrameStyle.Dashed);
				}
			}
			if (cursorState == CursorMode.cursorLatched)
			{				
				// if the cursor mode is latched; paint the cursor around that signal
				if ((cursorSignalNdx>=0)&&
					(signals[cursorSignalNdx].Enabled && signals[cursorSignalNdx].OnLine))
				{
					double xCoord = ((e.X-gLeft)/xScale + graphStartNs);
					int startNdx = signals[cursorSignalNdx].IndexFromTime(xCoord);
					DataPointStruct tempDataPt = signals[cursorSignalNdx].GetDataPoint(startNdx);
					double tempVoltage = (tempDataPt.volts+signals[cursorSignalNdx].ScaleOffsetVolt)/signals[cursorSignalNdx].ScaleVoltsDiv;
					Point tempPt = new Point();							
					tempPt.X = (int)((tempDataPt.nS - graphStartNs)*xScale + gLeft);
					tempPt.Y = (int)(gBot-(tempVoltage - yDivMin)*yScale);
					tempPt = pictureBoxGraph.PointToScreen(tempPt);
					toolStripTextCursor.Text =  tempDataPt.volts.ToString("N3")+" volts @ "+(tempDataPt.nS/1e9).ToString("N4")+" sec";

					// re-draw the cursor
					if ((tempPt.X!= cursorPnt.X)||
						(tempPt.Y!= cursorPnt.Y))
					{
						//draw over the old cursor and leave a new one where the mouse is...
						System.Windows.Forms.ControlPaint.DrawReversibleLine(
							new Point(cursorPnt.X-5,cursorPnt.Y),
							new Point(cursorPnt.X+5,cursorPnt.Y),
							SystemColors.ControlDarkDark);
						System.Windows.Forms.ControlPaint.DrawReversibleLine(
							new Point(cursorPnt.X,cursorPnt.Y-5),
							new Point(cursorPnt.X,cursorPnt.Y+5),
							SystemColors.ControlDarkDark);
						cursorPnt = tempPt;
						System.Windows.Forms.ControlPaint.DrawReversibleLine(
							new Point(cursorPnt.X-5,cursorPnt.Y),
							new Point(cursorPnt.X+5,cursorPnt.Y),
							SystemColors.ControlDarkDark);
						System.Windows.Forms.ControlPaint.DrawReversibleLine(
							new Point(cursorPnt.X,cursorPnt.Y-5),
							new Point(cursorPnt.X,cursorPnt.Y+5),
							SystemColors.ControlDarkDark);
					}
				}
			}
		}

		/// <summary>
		/// Erases the frame, orders the corners and maps them to divisions. With gTop 0, gBot 200
		/// and rows 50 to 150 over -10..10, the new range is -5..5. The new end is the old end
		/// minus the time right of the rectangle: x2 150 in a 200 px, 2e7 ns window removes 5e6 ns.
		/// The new zoom is pushed at index 0 and the history keeps at most ten entries.
		/// </summary>
		private void pictureBoxGraph_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if ((zoomState == ZoomMode.zoomDragging))
			{
				if ((e.Button == MouseButtons.Left))
				{
					// This is used to cleanup the rectangle so that it's not
					// left forever on the screen
					System.Windows.Forms.ControlPaint.DrawReversibleFrame(selectedRect,
						Color.Transparent,
						System.Windows.Forms.FrameStyle.Dashed);

					// calculate the new window
					Point tempPt1 = pictureBoxGraph.PointToClient(selectedRect.Location);
					Point tempPt2 = pictureBoxGraph.PointToClient(new Point(selectedRect.X+selectedRect.Width,
						selectedRect.Y+selectedRect.Height));
					// make sure the corners are in order
					if (tempPt1.X > tempPt2.X)
					{
						int temp = tempPt1.X;
						tempPt1.X = tempPt2.X;
						tempPt2.X = temp;
					}
					if (tempPt1.Y > tempPt2.Y)
					{
						int temp = tempPt1.Y;
						tempPt1.Y = tempPt2.Y;
						tempPt2.Y = temp;
					}				

					float yDivTempMin = yDivMin -((gBot - tempPt2.Y)*(yDivMin-yDivMax)/(gBot-gTop));
					float yDivTempMax = yDivMin -((gBot - tempPt1.Y)*(yDivMin-yDivMax)/(gBot-gTop));

					yDivMin = yDivTempMin;
					yDivMax = yDivTempMax;

					float tDivTempMin = tDivMin -((gLeft - tempPt1.X)*(tDivMin - tDivMax)/(gLeft - gRight));
					float tDivTempMax = tDivMin -((gLeft - tempPt2.X)*(tDivMin - tDivMax)/(gLeft - gRight));
					tDivMin = tDivTempMin;
					tDivMax = tDivTempMax;

					zoomEndNs = graphEndNs - (UInt64)((double)(UInt64)((gRight - tempPt2.X)*(long)(graphEndNs - graphStartNs))/(double)(gRight - gLeft));
					
					// insert the new settings into the array
					for(int ctr=zoomSettings.Length-1;ctr>0;ctr--)
					{
						zoomSettings[ctr]=zoomSettings[ctr-1];
					}
					zoomSettings[0].yDivMin = yDivMin;
					zoomSettings[0].yDivMax = yDivMax;
					zoomSettings[0].tDivMin = tDivMin;
					zoomSettings[0].tDivMax = tDivMax;
					zoomSettings[0].zoomEndNs = zoomEndNs;

					zoomMaxIndex++;
					if (zoomMaxIndex>=zoomSettings.Length)
					{
						zoomMaxIndex = zoomSettings.Length - 1;
					}
					zoomIndex = 0;
					ReGenBackBit();
					graphUpDateRequired = true;
					this.pictureBoxGraph.Invalidate();
					zoomState = ZoomMode.zoomZoomed;
					SetButtonStates();
				}
			}
		}

		/// <summary>
		/// Maps the bar position into the common data span: 2500 of 10000 over 0..8e9 gives 2e9,
		/// which becomes the window end until the next completed trigger.
		/// </summary>
		private void hScrollBar1_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
		{
			zoomEndNs = (UInt64)((double)(UInt64)((e.NewValue-hScrollBar1.Minimum)*(long)(latestGlobalNs-earliestGlobalNs))/
				(double)(hScrollBar1.Maximum-hScrollBar1.Minimum))+earliestGlobalNs;
			scrollState = ScrollMode.scrollEnabled;
			ReGenBackBit();
			graphUpDateRequired = true;
			this.pictureBoxGraph.Invalidate();
		}
	}
}
