/*
 * A Windows Forms dialog that turns one or more binary module log files into a single text file
 * with list-separated columns. The user picks source files and a destination, and the Convert
 * button runs three steps. First it opens every source to check its module type and read its start
 * time, and refuses to go on unless all the start offsets match. Then it writes each source to an
 * intermediate file named after the destination with "_" and the source's index. Finally it either
 * renames the single intermediate file or merges all of them row by row on their first (time)
 * column through SourceDataStruct, then deletes the intermediates.
 */
namespace Com.Ixtabex {
	using System;
	using System.Drawing;
	using System.IO;
	using System.Windows.Forms;
	using System.Runtime.Serialization.Formatters.Binary;

	using Com.Ixtabex;
	using Com.Ixtabex.Properties;

	public class ConvertForm : System.Windows.Forms.Form
		{

		private System.Windows.Forms.Button buttonClose;
		private System.Windows.Forms.Button buttonConvert;
		private System.Windows.Forms.Button buttonBrowseBin;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textBoxSource;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox textBoxDest;
		public System.Windows.Forms.PropertyGrid pg;
		private System.Windows.Forms.StatusBar statusBar;
		private System.Windows.Forms.Button buttonBrowseCsv;

		/// <summary>
		/// Given by the creator; buttonConvert_Click sends the full exception text through it, with
		/// the form name, when a conversion throws. It may be null.
		/// </summary>
		private MessageForm.MessageDelegate messDelegate;

		/// <summary>
		/// Set up by the constructor for multi-select of binary files, so several synchronised logs
		/// can be merged into one output.
		/// </summary>
		private OpenFileDialog openFileDialog;
		private SaveFileDialog saveFileDialog;

		#region windows

		/// <summary>
		/// Lays out the form. The source box is anchored on all four sides, so it grows with the
		/// window, while the destination row, Convert and Close stay pinned to the bottom edge.
		/// </summary>
		private void InitializeComponent()
			{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConvertForm));
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.buttonClose = new System.Windows.Forms.Button();
			this.buttonConvert = new System.Windows.Forms.Button();
			this.buttonBrowseBin = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.textBoxSource = new System.Windows.Forms.TextBox();
			this.buttonBrowseCsv = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.textBoxDest = new System.Windows.Forms.TextBox();
			this.statusBar = new System.Windows.Forms.StatusBar();
			this.SuspendLayout();
			// 
			// buttonClose
			// 
			this.buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.buttonClose.Location = new System.Drawing.Point(368, 188);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(60, 28);
			this.buttonClose.TabIndex = 0;
			this.buttonClose.Text = "Close";
			this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
			// 
			// buttonConvert
			// 
			this.buttonConvert.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right);
			this.buttonConvert.Location = new System.Drawing.Point(4, 188);
			this.buttonConvert.Name = "buttonConvert";
			this.buttonConvert.Size = new System.Drawing.Size(360, 28);
			this.buttonConvert.TabIndex = 1;
			this.buttonConvert.Text = "Convert";
			this.buttonConvert.Click += new System.EventHandler(this.buttonConvert_Click);
			// 
			// buttonBrowseBin
			// 
			this.buttonBrowseBin.Location = new System.Drawing.Point(100, 4);
			this.buttonBrowseBin.Name = "buttonBrowseBin";
			this.buttonBrowseBin.Size = new System.Drawing.Size(72, 20);
			this.buttonBrowseBin.TabIndex = 4;
			this.buttonBrowseBin.Text = "Browse";
			this.buttonBrowseBin.Click += new System.EventHandler(this.buttonBrowseBin_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(84, 16);
			this.label1.TabIndex = 3;
			this.label1.Text = "Convert From :-";
			// 
			// textBoxSource
			// 
			this.textBoxSource.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right;
			this.textBoxSource.Location = new System.Drawing.Point(4, 32);
			this.textBoxSource.Multiline = true;
			this.textBoxSource.Name = "textBoxSource";
			this.textBoxSource.Size = new System.Drawing.Size(420, 96);
			this.textBoxSource.TabIndex = 2;
			// 
			// buttonBrowseCsv
			// 
			this.buttonBrowseCsv.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
			this.buttonBrowseCsv.Location = new System.Drawing.Point(100, 136);
			this.buttonBrowseCsv.Name = "buttonBrowseCsv";
			this.buttonBrowseCsv.Size = new System.Drawing.Size(72, 20);
			this.buttonBrowseCsv.TabIndex = 7;
			this.buttonBrowseCsv.Text = "Browse";
			this.buttonBrowseCsv.Click += new System.EventHandler(this.buttonBrowseCsv_Click);
			// 
			// label2
			// 
			this.label2.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
			this.label2.Location = new System.Drawing.Point(8, 140);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(84, 16);
			this.label2.TabIndex = 6;
			this.label2.Text = "Convert To :-";
			// 
			// textBoxDest
			// 
			this.textBoxDest.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right);
			this.textBoxDest.Location = new System.Drawing.Point(4, 164);
			this.textBoxDest.Name = "textBoxDest";
			this.textBoxDest.Size = new System.Drawing.Size(420, 20);
			this.textBoxDest.TabIndex = 5;
			// 
			// statusBar
			// 
			this.statusBar.Location = new System.Drawing.Point(0, 221);
			this.statusBar.Name = "statusBar";
			this.statusBar.Size = new System.Drawing.Size(428, 20);
			this.statusBar.TabIndex = 8;
			// 
			// ConvertForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(428, 241);
			this.Controls.Add(this.statusBar);
			this.Controls.Add(this.buttonBrowseCsv);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.textBoxDest);
			this.Controls.Add(this.textBoxSource);
			this.Controls.Add(this.buttonBrowseBin);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.buttonConvert);
			this.Controls.Add(this.buttonClose);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(352, 192);
			this.Name = "ConvertForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Convert From Binary To Text";
			this.ResumeLayout(false);
			this.PerformLayout();
			}
		#endregion

		/// <summary>
		/// Builds the controls before touching the dialogs, because openFileDialog and
		/// saveFileDialog are created inside InitializeComponent.
		/// </summary>
		public ConvertForm(MessageForm.MessageDelegate newMessDelegate)
			{
			InitializeComponent();

			this.messDelegate = newMessDelegate;

			CommonSettings common = CommonSettings.Instance;

			// The open dialog lists binary logs and the save dialog lists CSV files, both using
			// filters held by CommonSettings.
			openFileDialog.Filter = common.BinaryFileFilter;
			openFileDialog.Multiselect = true;

			saveFileDialog.Filter = common.CsvFileFilter;
			}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
			{
			base.Dispose(disposing);
			}

		private void buttonClose_Click(object sender, System.EventArgs ev)
			{
			this.Close();
			}

		/// <summary>
		/// Passing false shows the wait cursor and disables every top-level control, Close
		/// included, so nothing can be clicked during a conversion. Passing true undoes both.
		/// </summary>
		private void EnableStuff(bool theEnable)
			{
			if (theEnable==false)
				{
				Cursor.Current = Cursors.WaitCursor;
				}
			else
				{
				Cursor.Current = Cursors.Default;
				}

			for (int i=0; i < this.Controls.Count; i++)
				{
				Controls[i].Enabled = theEnable;
				}
			}

		#region Convert Binary to Csv

		/// <summary>
		/// Fills the source box with the chosen files, one per line, and suggests a destination
		/// built from the first file.
		/// </summary>
		private void buttonBrowseBin_Click(object sender, System.EventArgs e)
			{
			CommonSettings common = CommonSettings.Instance;

			openFileDialog.InitialDirectory = common.DataDir;

			if (openFileDialog.ShowDialog() == DialogResult.OK)
				{
				this.textBoxSource.Text = "";
				int i = 0;
				for (; i < openFileDialog.FileNames.Length; i++)
					{
					// Each path is followed by "\r\n", so the text ends with a line break that
					// buttonConvert_Click later trims off before reading Lines.
					this.textBoxSource.Text = this.textBoxSource.Text + openFileDialog.FileNames[i] + "\r\n";
					}

				// Cuts the first path at its last '.', so "run1.bin" becomes "run1.csv". If there
				// is no dot, the destination box is left as it was.
				i = openFileDialog.FileNames[0].LastIndexOf(".");

				if (i >= 0)
					{
					String appendix = openFileDialog.FileNames[0].Substring(0,i);

					this.textBoxDest.Text = appendix + ".csv";

					saveFileDialog.FileName = textBoxDest.Text;
					}

				// FileName is the first selected path; it is handed to CommonSettings so the next
				// browse starts from the same place.
				common.SetDataDir(openFileDialog.FileName);
				}
			}

		private void buttonBrowseCsv_Click(object sender, System.EventArgs e)
			{
			CommonSettings common = CommonSettings.Instance;

			saveFileDialog.InitialDirectory = common.DataDir;

			if (saveFileDialog.ShowDialog() == DialogResult.OK)
				{
				this.textBoxDest.Text = saveFileDialog.FileName;

				common.SetDataDir(saveFileDialog.FileName);
				}
			}

		/// <summary>
		/// Reads one intermediate text file: a skipped first line, three free-text header lines,
		/// five rows of per-signal details, then data rows whose first field is the time. Always
		/// holds the most recently read data row, so the merge can compare times across files.
		/// </summary>
		struct SourceDataStruct
			{
			StreamReader stream;

			public bool Eof;

			/// <summary>
			/// Time of the row currently held. It is Double.MaxValue once the file is used up, so
			/// an exhausted source never wins the minimum-time search.
			/// </summary>
			public double CurrentSlotTime;

			string[]	header;
			/// <summary>
			/// headerSigDetails holds the five detail rows with the first column dropped, indexed
			/// [row, signal]. numElements is the signal count.
			/// </summary>
			string[,]	headerSigDetails;
			int			numElements;

			/// <summary>
			/// Slot 0 is the time, and slots 1 to numElements are the signal values of the current
			/// row.
			/// </summary>
			string[]	dataArray;

			/// <summary>
			/// Opens baseFileName + "_" + index. The order matters: the header lines must be read
			/// before ReadLine loads the first data row.
			/// </summary>
			public SourceDataStruct(string baseFileName, int index, string listSep)
				{
				Eof = false;
				CurrentSlotTime = Double.MaxValue;

				stream = new StreamReader(baseFileName + "_" + index.ToString());

				header = new string[3];
				stream.ReadLine();
				header[0] = stream.ReadLine();
				header[1] = stream.ReadLine();			
				header[2] = stream.ReadLine();			
				// The five signal-detail rows; the fifth is also used to count the columns.
				string[] magHeader2 = new string[5] {stream.ReadLine(),
													stream.ReadLine(),
													stream.ReadLine(),
													stream.ReadLine(),
													stream.ReadLine()
														};

				int firstIndex = 0;
				numElements = 0;
				// Counts separators found from position 1 onward, so a leading one is not counted.
				// "Time,A,B" has separators at 4 and 6, giving numElements = 2, the number of
				// columns after the time column.
				do
					{
					firstIndex = magHeader2[4].IndexOf(listSep, firstIndex + 1);
					if (firstIndex >= 0) numElements++;
					}
				while (firstIndex >= 0);

				headerSigDetails = new string[5,numElements];
				// One slot more than numElements so the time can sit in slot 0.
				dataArray = new string[numElements+1];
				// Loads the first data row so CurrentSlotTime is valid as soon as construction
				// ends.
				ReadLine(listSep);

				for (int j=0; j<magHeader2.Length; j++)
					{
					// i starts at -1, so the field before the first separator (the time column's
					// label) is thrown away. Tracing "Time,A,B": "Time" is skipped, "A" goes to
					// [j,0], and the tail "B" goes to [j,1] after the loop.
					int i = -1;
					do
						{
						firstIndex = magHeader2[j].IndexOf(listSep);
						if (firstIndex >= 0)
							{
							if (i >= 0) headerSigDetails[j, i] = magHeader2[j].Substring(0,firstIndex);
							i++;
							}
						// When no separator is left, firstIndex is -1 and Substring(0) keeps the
						// whole tail for the store after the loop. The +1 assumes a one-character
						// separator.
						magHeader2[j] = magHeader2[j].Substring(firstIndex+1);
						}
					while (firstIndex >= 0);
					headerSigDetails[j, i] = magHeader2[j];
					}
				}

			public void WriteLineIncrement(StreamWriter outFile, string listSep)
				{
				// Writes signal columns 1 onward, each followed by a separator, then moves on to
				// the next row.
				for (int i=1; i<dataArray.Length; i++)
					{
					outFile.Write(dataArray[i] + listSep);
					}

				ReadLine(listSep);
				}

			/// <summary>
			/// Writes one separator per signal column, so a source with no value at this time still
			/// takes up its columns and later sources keep their alignment.
			/// </summary>
			public void WriteBlank(StreamWriter outFile, string listSep)
				{
				for (int i=1; i<dataArray.Length; i++)
					{
					outFile.Write(listSep);
					}
				}

			public void WriteHeader(StreamWriter outFile, string listSep)
				{
				for (int i=0; i < header.Length; i++)
					{
					outFile.WriteLine(header[i]);
					}
				}

			public void WriteModUserName(StreamWriter outFile, string listSep)
				{
				for (int i=0; i < numElements; i++)
					{
					outFile.Write(headerSigDetails[0, i] + listSep);
					}
				}

			public void WriteSNum(StreamWriter outFile, string listSep)
				{
				for (int i=0; i < numElements; i++)
					{
					outFile.Write(headerSigDetails[1, i] + listSep);
					}
				}

			public void WriteChanNums(StreamWriter outFile, string listSep)
				{
				for (int i=0; i < numElements; i++)
					{
					outFile.Write(headerSigDetails[2, i] + listSep);
					}
				}

			public void WriteInputNums(StreamWriter outFile, string listSep)
				{
				for (int i=0; i < numElements; i++)
					{
					outFile.Write(headerSigDetails[3, i] + listSep);
					}
				}

			public void WriteInputNames(StreamWriter outFile, string listSep)
				{
				for (int i=0; i < numElements; i++)
					{
					outFile.Write(headerSigDetails[4, i] + listSep);
					}
				}

			/// <summary>
			/// Splits the next line into dataArray. Only fields followed by a separator are stored,
			/// so a field after the last separator is dropped.
			/// </summary>
			private void ReadLine(string listSep)
				{
				// Peek returns -1 at the end of the stream, which sends control to the end-of-file
				// branch.
				if (stream.Peek() > 0)
					{
					string strLine = stream.ReadLine();
					int columnIndex = 0;

					int newIndex = 0;
					do
						{
						newIndex = strLine.IndexOf(listSep);
						if (newIndex >= 0)
							{
							dataArray[columnIndex] = strLine.Substring(0,newIndex);
							strLine = strLine.Substring(newIndex + 1);
							columnIndex++;
							}
						}
					while (newIndex >= 0);

					// The time is parsed with the current culture, matching the culture's list
					// separator used when the file was written.
					this.CurrentSlotTime = Convert.ToDouble(dataArray[0]);
					}
				else
					{
					// MaxValue makes this source lose every later minimum test, so it only writes
					// blanks from now on.
					this.Eof = true;
					this.CurrentSlotTime = Double.MaxValue;
					}
				}

			public void Close()
				{
				stream.Close();
				}
			}

		/// <summary>
		/// Merges numFiles intermediate files, fileName + "_0" and so on, into fileName. It writes
		/// the header rows first, then one row per distinct time in ascending order. It always
		/// returns true; failures surface as exceptions to the caller.
		/// </summary>
		private bool MergeSyncFiles(string fileName, int numFiles, string listSep)
			{
			this.statusBar.Text = "Merging";

			// Building each element opens its file and reads its header and first row.
			SourceDataStruct[] source = new SourceDataStruct[numFiles];

			for (int i=0; i < source.Length; i++)
				{
				source[i] = new SourceDataStruct(fileName, i, listSep);
				}

			StreamWriter outFile = new StreamWriter(fileName);

			outFile.WriteLine("Merged module file data");

			// Only the first source's three header lines are written. The five detail rows that
			// follow join every source's columns side by side, each starting with a blank time
			// cell.
			source[0].WriteHeader(outFile, listSep);
			outFile.Write(listSep);

			for (int i=0; i < source.Length; i++)
				{
				source[i].WriteModUserName(outFile, listSep);
				}

			outFile.WriteLine();
			outFile.Write(listSep);

			for (int i=0; i < source.Length; i++)
				{
				source[i].WriteSNum(outFile, listSep);
				}

			outFile.WriteLine();
			outFile.Write(listSep);

			for (int i=0; i < source.Length; i++)
				{
				source[i].WriteChanNums(outFile, listSep);
				}

			outFile.WriteLine();
			outFile.Write(listSep);

			for (int i=0; i < source.Length; i++)
				{
				source[i].WriteInputNums(outFile, listSep);
				}

			outFile.WriteLine();
			// The last detail row labels the time column.
			outFile.Write("Time (ns)" + listSep);

			for (int i=0; i < source.Length; i++)
				{
				source[i].WriteInputNames(outFile, listSep);
				}

			outFile.WriteLine();

			bool eof = false;
			double thisTime;
			int countThing = 0;

			// Each pass writes one row: the smallest current time, then each source's values or
			// blanks. With A at times 0,10 and B at 0,5,10, the rows are 0 (A and B), 5 (blank A,
			// B) and 10 (A and B). The end test follows the body, so one row is written even if
			// every source starts out empty.
			do
				{
				// for each source, get the next logged data
				thisTime = Double.MaxValue;

				for (int i=0; i < source.Length; i++)
					{
					if (thisTime > source[i].CurrentSlotTime)
						{
						thisTime = source[i].CurrentSlotTime;
						}
					}

				// write the time
				outFile.Write(thisTime.ToString() + listSep);

				// write the data
				for (int i=0; i < source.Length; i++)
					{
					// Exact equality is used. Every source that has this time writes its row and
					// advances, which keeps equal times from different files on one row.
					if (thisTime == source[i].CurrentSlotTime)
						{
						source[i].WriteLineIncrement(outFile, listSep);
						}
					else
						{
						source[i].WriteBlank(outFile, listSep);
						}
					}
				
				// next line!
				outFile.WriteLine();

				countThing++;
				if ((countThing % 100) == 0)
					{
					this.statusBar.Text = "Combining..." + countThing.ToString();
					}

				// test for end of file
				eof = true;
				// The loop stops only when every source has run out.
				for (int i=0; i < source.Length; i++)
					{
					if (source[i].Eof != true) eof = false;
					}
				}
			while (eof == false);

			this.statusBar.Text = "Complete";

			outFile.Close();

			for (int i=0; i < source.Length; i++)
				{
				source[i].Close();
				}

			return true;
			}

		/// <summary>
		/// Checks each listed file, requires matching start offsets, converts each one to an
		/// intermediate file, then renames or merges the results.
		/// </summary>
		private void buttonConvert_Click(object sender, System.EventArgs e)
			{

			if (this.textBoxSource.Text == "")
				{
				MessageBox.Show("Please enter a file name / names to convert from.\nUse the 'Browse' button to select files");
				return;
				}

			try
				{
				EnableStuff(false);

				// check to remove any carriage returns at the end of the text box
				while ((this.textBoxSource.Text.EndsWith("\n") == true) || (this.textBoxSource.Text.EndsWith("\r") == true))
					{
					// Removes two characters at a time, the "\r\n" pair added by browsing, so
					// "a.bin\r\nb.bin\r\n" becomes "a.bin\r\nb.bin" and Lines has no empty last
					// entry.
					this.textBoxSource.Text = this.textBoxSource.Text.Substring(0,this.textBoxSource.Text.Length-2);
					}

				// check all sources to ensure they have a common start time
				DateTime[] startDateTimes	= new DateTime[this.textBoxSource.Lines.Length];
				ulong[] startTimeOffsets		= new ulong[this.textBoxSource.Lines.Length];
				for (int i=0; i < this.textBoxSource.Lines.Length; i++)
					{
					if (File.Exists(this.textBoxSource.Lines[i]) == false)
						{
						EnableStuff(true);
						MessageBox.Show("The file '" + this.textBoxSource.Lines[i] + "' does not exist.\nPlease enter a valid file name to convert from.");
						return;
						}

					FileStream magStream = File.OpenRead(this.textBoxSource.Lines[i]);
					BinaryFormatter formatter = new BinaryFormatter();
					// The header is read with LogFileBinder as the formatter's binder. modType
					// then selects the module class that reads the rest of the stream.
					formatter.Binder = new LogFileBinder();

					GlobalFileHeader modHeader = (GlobalFileHeader)formatter.Deserialize(magStream);
					if (modHeader.modType == "Legato")
						{
						Modules.Legato.module_legato tmpModule = new Modules.Legato.module_legato();
						string modError = tmpModule.LogFileCheckModHeader(magStream, formatter, modHeader.modVer);
						if (modError == "")
							{
							// A stream that ends right after the module header holds no readings
							// and is rejected.
							if (magStream.Position < magStream.Length)
								{
								DateTime startDt;
								ulong startTimeOffset;
								if (tmpModule.LogFileHeaderGetStartDate(magStream, formatter, out startDt, out startTimeOffset) == true)
									{
									startDateTimes[i] = startDt;
									startTimeOffsets[i] = startTimeOffset;
									}
								else
									{
									EnableStuff(true);
									MessageBox.Show("Error loading file '" + this.textBoxSource.Lines[i] + "'.");
									magStream.Close();
									return;
									}
								}
							else
								{
								EnableStuff(true);
								MessageBox.Show("File '" + this.textBoxSource.Lines[i] + "' does not contain any readings.\n\nPossible cause:- total acquisition time too short.");
								magStream.Close();
								return;
								}
							}
						else
							{
							EnableStuff(true);
							MessageBox.Show("Error loading file '" + this.textBoxSource.Lines[i] + "', '" + modError + "'");
							magStream.Close();
							return;
							}
						}
					else if (modHeader.modType == "DAQ-2500X_GII")
						{
						Modules.Daq2500xGII.module_daq2500xGII tmpModule = new Modules.Daq2500xGII.module_daq2500xGII();
						string modError = tmpModule.LogFileCheckModHeader(magStream, formatter, modHeader.modVer);
						if (modError == "")
							{
							if (magStream.Position < magStream.Length)
								{
								// This module type reports failure as a non-empty string, while
								// the Legato path above returns false.
								string retVal = tmpModule.LogFileHeaderGetStartDate(magStream, formatter, out startDateTimes[i], out startTimeOffsets[i]);
								if (retVal != "")
									{
									EnableStuff(true);
									MessageBox.Show("Error '" + retVal + "' loading file '" + this.textBoxSource.Lines[i] + "'.");
									magStream.Close();
									return;
									}
								}
							else
								{
								EnableStuff(true);
								MessageBox.Show("File '" + this.textBoxSource.Lines[i] + "' does not contain any readings.\n\nPossible cause:- total acquisition time too short.");
								magStream.Close();
								return;
								}
							}
						else
							{
							EnableStuff(true);
							MessageBox.Show("Error loading file '" + this.textBoxSource.Lines[i] + "', '" + modError + "'");
							magStream.Close();
							return;
							}
						}
					else
						{
						EnableStuff(true);
						MessageBox.Show("File '" + this.textBoxSource.Lines[i] + "' is of unknown type (" + modHeader.modType + ").");
						magStream.Close();
						return;
						}
					magStream.Close();
					}

				// ensure all start dates are equal
				bool syncMatch = true;
				// Only the time offsets decide the match; the dates are used just in the message
				// listing each file.
				for (int i=1; i < startDateTimes.Length; i++)
					{
					if (startTimeOffsets[i] != startTimeOffsets[0]) syncMatch = false;
					}

				if (syncMatch == false)
					{
					EnableStuff(true);
					String msg =  "The selected files do not have a common start date/time, and are probably not in sync." +
								"\nThey cannot be combined into a single file. Try converting each file individually." +
								"\n\nFile start date/time:-" +
								"\n";
					for (int i=0; i < this.textBoxSource.Lines.Length; i++)
						{
						msg = msg + Path.GetFileName(this.textBoxSource.Lines[i]) + ", Date/Time ->" + startDateTimes[i].ToString() + "\n";
						}

					MessageBox.Show(msg);
					return;
					}

				// The separator comes from the current culture, so output and later parsing agree
				// on the same machine.
				string listSep = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;

				// add the files
				// for each, convert to an intermediate file type 
				for (int fileIndex = 0; fileIndex < this.textBoxSource.Lines.Length; fileIndex++)
					{
					FileStream magStream = File.OpenRead(this.textBoxSource.Lines[fileIndex]);
					// Each source gets its own intermediate file, named after the destination with
					// "_" and its index, which MergeSyncFiles later opens by the same name.
					StreamWriter outFile = new StreamWriter(this.textBoxDest.Text + "_" + fileIndex.ToString());
					BinaryFormatter formatter = new BinaryFormatter();
					formatter.Binder = new LogFileBinder();

					GlobalFileHeader modHeader = (GlobalFileHeader)formatter.Deserialize(magStream);
					if (modHeader.modType == "Legato")
						{
						Modules.Legato.module_legato tmpModule = new Modules.Legato.module_legato();
						string modError = tmpModule.LogFileCheckModHeader(magStream, formatter, modHeader.modVer);
						if (modError == "")
							{
							// Saves the position before the header is written, and the stream is
							// put back there once the header succeeds, so the data loop reads from
							// that same point.
							long streamPos = magStream.Position;
							if (tmpModule.LogFileHeaderToCSV(magStream, outFile, formatter, listSep) == true)
								{
								magStream.Position = streamPos;
								while (magStream.Position < magStream.Length)
									{
									tmpModule.LogFileDataToCSV(magStream, outFile, formatter, listSep);
									// Shows progress as a whole percentage: position 512 of 2048
									// gives "25%".
									this.statusBar.Text = ((100 * magStream.Position)/magStream.Length).ToString() + "%";
									}
								}
							}
						}

					else if (modHeader.modType == "DAQ-2500X_GII")
						{
						Modules.Daq2500xGII.module_daq2500xGII tmpModule = new Modules.Daq2500xGII.module_daq2500xGII();
						string modError = tmpModule.LogFileCheckModHeader(magStream, formatter, modHeader.modVer);
						if (modError == "")
							{
							long streamPos = magStream.Position;
							if (tmpModule.LogFileHeaderToCSV(magStream, outFile, formatter, listSep) == true)
								{
								magStream.Position = streamPos;
								while (magStream.Position < magStream.Length)
									{
									tmpModule.LogFileDataToCSV(magStream, outFile, formatter, listSep);
									this.statusBar.Text = ((100 * magStream.Position)/magStream.Length).ToString() + "%";
									}
								}
							}
						}
					this.statusBar.Text = "Completed";
					outFile.Close();
					magStream.Close();
					}

				// With one source the intermediate file is copied over the destination,
				// overwriting any existing file, and then deleted; no merge is done.
				if (this.textBoxSource.Lines.Length <= 1)
					{
					File.Copy(this.textBoxDest.Text + "_0", this.textBoxDest.Text, true);
					File.Delete(this.textBoxDest.Text + "_0");
					}
				else
					{
					// The merge writes straight into the destination, and the per-file
					// intermediates are deleted afterwards.
					MergeSyncFiles(this.textBoxDest.Text, this.textBoxSource.Lines.Length, listSep);
					for (int fileIndex = 0; fileIndex < this.textBoxSource.Lines.Length; fileIndex++)
						{
						File.Delete(this.textBoxDest.Text + "_" + fileIndex.ToString());
						}
					}

				EnableStuff(true);
				}
			catch (Exception ex)
				{
				EnableStuff(true);
				// The full exception text goes to the delegate, if one was given, while the user
				// sees only the message.
				if (messDelegate != null)
					{
					messDelegate(this.Name,"FileConvert:-" + ex.ToString());
					}
				MessageBox.Show("Error converting file. Error :-\n" + ex.Message);
				}
			}
			#endregion
		}
	}
