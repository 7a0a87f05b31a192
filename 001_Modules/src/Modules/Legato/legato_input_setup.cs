/*
 * Lets the user pick, for each input channel, a function to compute from its transitions, then
 * computes and shows it while an acquisition runs. Setup sizes the per-channel choice arrays and
 * builds one row per input channel. TimerTick rebuilds the rows when the set of inputs or their
 * names change, and chosenFunctions keeps each channel's choice across rebuilds. PrepareToRun
 * copies the choices of the current inputs into runFunctions. ProcessAcqData reads runFunctions on
 * the acquisition thread and appends one result per chosen input to each data block, and DispData
 * writes those results into the rows.
 */
namespace Modules.Legato
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using static Modules.Legato.module_legato;

    /// <summary>
    /// The "Input Definition" tab: one row per channel set as input, with the function to compute
    /// from its transitions (frequency, period or edge count) and the latest value. The functions
    /// chosen when the acquisition starts are the ones computed while it runs.
    /// </summary>
    public class legato_input_setup : UserControl
    {
        /// <summary>
        /// The order must match functionNames, because the code casts between this enum and combo
        /// indices and array positions in both directions.
        /// </summary>
        private enum InputFunction { None, Frequency, Period, EdgeCount }
        /// <summary>
        /// Index n is the text of InputFunction value n; it fills each combo and gives each result
        /// its typeDesc.
        /// </summary>
        private static readonly string[] functionNames = { "None", "Frequency", "Period", "Edge count" };

        /// <summary>The controls of one input's row.</summary>
        private class InputRow
        {
            public int ioNdx;
            public Label nameLabel;
            public ComboBox functionCombo;
            public TextBox valueText;
        }

        private IO_interface[] ioModules;
        /// <summary>
        /// Indexed by channel number, not by row, so a choice survives when rows are rebuilt or a
        /// channel leaves and rejoins the inputs.
        /// </summary>
        private InputFunction[] chosenFunctions = new InputFunction[0];    // per channel, as chosen in the rows
        /// <summary>
        /// Replaced as a whole array, never edited in place, so a reader on the acquisition thread
        /// holds one consistent set of choices.
        /// </summary>
        private InputFunction[] runFunctions = new InputFunction[0];       // per channel, as computed since the start
        private List<InputRow> rows = new List<InputRow>();

        private GroupBox groupBox1;
        private Label inputHeadLabel;
        private Label functionHeadLabel;
        private Label valueHeadLabel;

        public legato_input_setup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Must run before PrepareToRun, which indexes chosenFunctions by channel.
        /// </summary>
        public void Setup(legato_engine theEng, IO_interface[] theIoModules)
        {
            ioModules = theIoModules;
            // Every choice starts as None (the enum's zero value), so nothing is computed until
            // the user picks a function.
            chosenFunctions = new InputFunction[theIoModules.Length];
            runFunctions = new InputFunction[theIoModules.Length];
            BuildRows();
        }

        /// <summary>Takes the chosen functions of the channels that are inputs now, and clears the values.</summary>
        public void PrepareToRun(IO_interface[] theIoModules)
        {
            ioModules = theIoModules;
            // Rebuilds first so the rows match the channels that are inputs at the start.
            BuildRows();
            InputFunction[] functions = new InputFunction[ioModules.Length];
            for (int i = 0; i < ioModules.Length; i++)
            {
                // An output channel gets None even if it was given a function while it was an
                // input.
                if (!ioModules[i].IsOutput())
                    functions[i] = chosenFunctions[i];
            }
            // One reference assignment publishes the new set of choices to ProcessAcqData.
            runFunctions = functions;
            foreach (InputRow row in rows)
                row.valueText.Text = "";
        }

        /// <summary>Rebuilds the rows when the inputs or their names have changed.</summary>
        public void TimerTick()
        {
            if (ioModules == null)
                return;
            List<int> inputs = InputChannels();
            // Rows are in channel order, so a pairwise check against the input list finds an
            // added, removed, reordered or renamed channel.
            bool same = inputs.Count == rows.Count;
            for (int i = 0; same && i < inputs.Count; i++)
                same = rows[i].ioNdx == inputs[i] && rows[i].nameLabel.Text == ioModules[inputs[i]].IoName();
            // Changing only the choices never triggers a rebuild, so open drop-downs are not torn
            // down each tick.
            if (!same)
                BuildRows();
        }

        /// <summary>
        /// Adds to db.functions the value of each function computed on the block's transitions.
        /// Called on the acquisition thread, so it reads no control.
        /// </summary>
        public void ProcessAcqData(LegatoDataBlock_1_1 db)
        {
            // The field is read once, so a PrepareToRun that swaps the array during a block cannot
            // mix old and new choices.
            InputFunction[] functions = runFunctions;
            for (int i = 0; i < db.inputs.Length; i++)
            {
                int ioNum = db.inputs[i].ioNum;
                // Channel numbers outside the array are skipped. This includes every channel
                // before the first PrepareToRun, because runFunctions starts empty.
                if (ioNum >= 0 && ioNum < functions.Length && functions[ioNum] != InputFunction.None)
                    db.functions.Add(Compute(db.inputs[i], functions[ioNum]));
            }
        }

        /// <summary>Shows the latest values of a data block in the rows.</summary>
        public void DispData(object theData)
        {
            LegatoDataBlock_1_1 db = theData as LegatoDataBlock_1_1;
            // A block that is not LegatoDataBlock_1_1 or has no functions list leaves the shown
            // values as they are.
            if (db == null || db.functions == null)
                return;
            foreach (InputRow row in rows)
            {
                foreach (LegatoDataBlock_1_1.InputFuncStruct_1_1 func in db.functions)
                {
                    // Each row takes the last result whose ndx matches its channel, and its text
                    // is written only when it differs.
                    if (func.ndx == row.ioNdx && row.valueText.Text != func.dispString + " " + func.dispUnits)
                        row.valueText.Text = func.dispString + " " + func.dispUnits;
                }
            }
        }

        /// <summary>
        /// Frequency (Hz) and period (ns) come from the first and last rising edges, so they need
        /// two of them; the edge count counts both edges.
        /// </summary>
        private static LegatoDataBlock_1_1.InputFuncStruct_1_1 Compute(LegatoDataBlock_1_1.InputList input, InputFunction function)
        {
            // A struct local only counts as assigned once each field is set, so a field added to
            // the struct must also be set here.
            LegatoDataBlock_1_1.InputFuncStruct_1_1 func;
            func.ndx = input.ioNum;
            func.userName = input.userName;
            func.typeDesc = functionNames[(int)function];
            func.caption = func.typeDesc;
            func.timebaseNs = input.timebaseNs;

            // Only rising edges (state true) count here. The first one sets firstNs and the latest
            // sets lastNs.
            int rising = 0;
            ulong firstNs = 0, lastNs = 0;
            // Missing transition data counts as none: frequency and period show "-", and the edge
            // count is 0.
            LegatoDataBlock_1_1.InputDataStruct_1_1[] data = input.inputData ?? new LegatoDataBlock_1_1.InputDataStruct_1_1[0];
            foreach (LegatoDataBlock_1_1.InputDataStruct_1_1 edge in data)
            {
                if (!edge.state)
                    continue;
                if (rising == 0)
                    firstNs = edge.nsTime;
                lastNs = edge.nsTime;
                rising++;
            }

            switch (function)
            {
                case InputFunction.Frequency:
                    func.quality = rising >= 2;
                    // Rising edges at 0, 1000 and 2000 ns give rising 3, so 2 cycles over 2000 ns
                    // is 1e6 Hz, shown as "1000000.000 Hz".
                    func.rawValue = func.quality ? (rising - 1) * 1e9 / (lastNs - firstNs) : 0;
                    func.dispUnits = "Hz";
                    func.dispString = func.rawValue.ToString("#0.000");
                    break;
                case InputFunction.Period:
                    func.quality = rising >= 2;
                    // The same edges give 2000 / 2 = 1000 ns a period. It is kept in ns in
                    // rawValue and shown in us as "1.000".
                    func.rawValue = func.quality ? (double)(lastNs - firstNs) / (rising - 1) : 0;
                    func.dispUnits = "us";
                    func.dispString = (func.rawValue / 1e3).ToString("#0.000");
                    break;
                // Only EdgeCount reaches this case, because ProcessAcqData never calls Compute
                // with None.
                default:
                    func.quality = true;
                    // Counts every transition in the block, falling as well as rising.
                    func.rawValue = data.Length;
                    func.dispUnits = "edges";
                    func.dispString = func.rawValue.ToString("#0");
                    break;
            }
            // Fewer than two rising edges give no frequency or period, so "-" replaces the 0.
            if (!func.quality)
                func.dispString = "-";
            return func;
        }

        private List<int> InputChannels()
        {
            List<int> inputs = new List<int>();
            for (int i = 0; i < ioModules.Length; i++)
            {
                if (!ioModules[i].IsOutput())
                    inputs.Add(i);
            }
            return inputs;
        }

        private void BuildRows()
        {
            // Takes the old rows off the group box before the list is cleared.
            foreach (InputRow row in rows)
            {
                groupBox1.Controls.Remove(row.nameLabel);
                groupBox1.Controls.Remove(row.functionCombo);
                groupBox1.Controls.Remove(row.valueText);
                row.functionCombo.Dispose();
            }
            rows.Clear();

            // Rows start below the header labels at y 20 and step 28 pixels. Two inputs end at top
            // 96, which makes the group box 104 high.
            int top = 40;
            foreach (int i in InputChannels())
            {
                InputRow row = new InputRow();
                row.ioNdx = i;
                row.nameLabel = new Label();
                row.nameLabel.AutoSize = false;
                row.nameLabel.Location = new Point(12, top + 3);
                row.nameLabel.Size = new Size(150, 17);
                row.nameLabel.Text = ioModules[i].IoName();
                row.functionCombo = new ComboBox();
                row.functionCombo.DropDownStyle = ComboBoxStyle.DropDownList;
                row.functionCombo.Items.AddRange(functionNames);
                row.functionCombo.Location = new Point(170, top);
                row.functionCombo.Size = new Size(150, 21);
                // Restores the channel's earlier choice. This is set before the handler is
                // attached, so restoring does not raise it.
                row.functionCombo.SelectedIndex = (int)chosenFunctions[i];
                // The channel number rides on the combo, so one handler serves every row.
                row.functionCombo.Tag = i;
                row.functionCombo.SelectedIndexChanged += new EventHandler(functionCombo_SelectedIndexChanged);
                row.valueText = new TextBox();
                row.valueText.Location = new Point(330, top);
                row.valueText.ReadOnly = true;
                row.valueText.Size = new Size(150, 20);
                groupBox1.Controls.Add(row.nameLabel);
                groupBox1.Controls.Add(row.functionCombo);
                groupBox1.Controls.Add(row.valueText);
                rows.Add(row);
                top += 28;
            }
            groupBox1.Height = top + 8;
        }

        private void functionCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox combo = (ComboBox)sender;
            // The combo index maps straight to the enum, which relies on functionNames matching
            // InputFunction's order.
            chosenFunctions[(int)combo.Tag] = (InputFunction)combo.SelectedIndex;
        }

        private void InitializeComponent()
        {
            this.groupBox1 = new GroupBox();
            this.inputHeadLabel = new Label();
            this.functionHeadLabel = new Label();
            this.valueHeadLabel = new Label();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            //
            // inputHeadLabel
            //
            this.inputHeadLabel.AutoSize = true;
            this.inputHeadLabel.Location = new Point(12, 20);
            this.inputHeadLabel.Name = "inputHeadLabel";
            this.inputHeadLabel.Text = "Input";
            //
            // functionHeadLabel
            //
            this.functionHeadLabel.AutoSize = true;
            this.functionHeadLabel.Location = new Point(170, 20);
            this.functionHeadLabel.Name = "functionHeadLabel";
            this.functionHeadLabel.Text = "Function";
            //
            // valueHeadLabel
            //
            this.valueHeadLabel.AutoSize = true;
            this.valueHeadLabel.Location = new Point(330, 20);
            this.valueHeadLabel.Name = "valueHeadLabel";
            this.valueHeadLabel.Text = "Value";
            //
            // groupBox1
            //
            this.groupBox1.Controls.Add(this.inputHeadLabel);
            this.groupBox1.Controls.Add(this.functionHeadLabel);
            this.groupBox1.Controls.Add(this.valueHeadLabel);
            this.groupBox1.Location = new Point(6, 6);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(495, 48);
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Input functions";
            //
            // legato_input_setup
            //
            this.Controls.Add(this.groupBox1);
            this.Name = "legato_input_setup";
            this.Size = new Size(762, 415);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
