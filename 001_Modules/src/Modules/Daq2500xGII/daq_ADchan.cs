/*
 * Builds the settings panel for one analog channel of a data acquisition device and keeps that
 * channel's time-slot list in step with the controls. SetUp must run first: it binds the panel to
 * one channel of the device, builds one row of controls per hardware input, and selects the first
 * mode, which labels the gain ranges and sets the slot mode. After that, checkbox, range and
 * filter events write the channel's time slots directly. EnforceDisplayRules then reapplies the
 * mode-dependent enabling and refreshes the effective-rate label. Callers read inputs through
 * InputI, push readings with SetLatestData, check settings with ConfirmAcqStart and save or
 * restore through the XML pair.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using ixtabex_com.sync;

namespace Modules.Daq2500xGII
{
    public partial class daq_ADchan : UserControl
    {
        /// <summary>
        /// Channel number passed to SetUp. It is shown 0-based in default input names and 1-based
        /// in ConfirmAcqStart messages.
        /// </summary>
        int index;
        /// <summary>
        /// Full-scale voltage of the channel. Each range label is this value divided by a gain from
        /// the channel's gain list.
        /// </summary>
        double voltageMaxMin;
        int anInCount;
        /// <summary>
        /// One entry per hardware input. The array position is the input number written into time
        /// slots and stored in each range combo's Tag.
        /// </summary>
        InputStruct[] inputs;
        IDaqAnalogChannel chan;
        /// <summary>
        /// Stays zero until NewSettings supplies a period. RefreshData and ConfirmAcqStart both
        /// read it.
        /// </summary>
        double samplePeriod;
        /// <summary>
        /// While true, inputText_TextChanged does not copy text into Tag, so names set in code are
        /// not taken for user-entered names.
        /// </summary>
        bool defaultsLoading;
        /// <summary>
        /// Re-entry guard. EnforceDisplayRules and inputCheck_CheckedChanged call each other, and
        /// changing Checked raises events that reach them again.
        /// </summary>
        bool inEnforceDisplayRules;

        /// <summary>
        /// Read-only view of one input, returned by Input().
        /// </summary>
        public interface InputI
        {
            bool IsActive();
            double LastValue();
            string DisplayName();
        }

        #region Input control structs

        /// <summary>
        /// This is a value type, so Input() returns a boxed copy. The control references in a copy
        /// stay live, so IsActive and DisplayName follow the UI. lastValue is frozen at the moment
        /// Input() was called.
        /// </summary>
        private struct InputStruct
            : InputI
        {
            public CheckBox useCheck;
            public TextBox textBox;
            public ComboBox rangeCombo;
            public Label descLabel;
            
            /// <summary>
            /// Written only through SetLatestData, which updates the array element in place.
            /// </summary>
            double lastValue;

            public void SetLastValue(double theVal)
            {
                lastValue = theVal;
            }

            #region InputI Members

            bool InputI.IsActive()
            {
                return useCheck.Checked;
            }

            double InputI.LastValue()
            {
                return(lastValue);
            }

            string InputI.DisplayName()
            {
                return (textBox.Text);
            }

            #endregion
        }

        #endregion

        /// <summary>
        /// The numeric values match the item order of chanModeCombo, so SelectedIndex can be
        /// compared with them directly.
        /// </summary>
        public enum ChanMode
        {
            chanSingleEnded = 0,
            chanDifferential = 1,
        }

        /// <summary>
        /// Only builds the designer controls. Most members dereference inputs or chan, so SetUp
        /// must be called before the panel is used.
        /// </summary>
        public daq_ADchan()
        {
            InitializeComponent();
        }

        public void SetUp(int theNdx, IDaq theDaq)
        {
            index = theNdx;
            chan = theDaq.AnalogChannelList[(int)theNdx];
            voltageMaxMin = theDaq.AnalogChannelList[(int)theNdx].Info.VoltageMax;

            chanUseFilterCheck.Checked = false;

            // Clean up controls for unsupported input counts
            // We assume that the count can be more than we know about, but not less
            // We also assume that the count can't change later on
            singleEndedGroupBox.Controls.Remove(input1Check);
            // The input 1–3 designer controls are only taken off the group box. The objects stay
            // alive, so their Top values still give the row spacing used below.
            singleEndedGroupBox.Controls.Remove(input1Text);
            singleEndedGroupBox.Controls.Remove(input1Range);
            singleEndedGroupBox.Controls.Remove(input1Label);
            singleEndedGroupBox.Controls.Remove(input2Check);
            singleEndedGroupBox.Controls.Remove(input2Text);
            singleEndedGroupBox.Controls.Remove(input2Range);
            singleEndedGroupBox.Controls.Remove(input2Label);
            singleEndedGroupBox.Controls.Remove(input3Check);
            singleEndedGroupBox.Controls.Remove(input3Text);
            singleEndedGroupBox.Controls.Remove(input3Range);
            singleEndedGroupBox.Controls.Remove(input3Label);

            // A count of zero leaves an empty array, and the loop below then does nothing.
            inputs = new InputStruct[theDaq.AnalogChannelList[(int)theNdx].Info.InputListCount];
            if (theDaq.AnalogChannelList[(int)theNdx].Info.InputListCount <= 0)
            {
                singleEndedGroupBox.Controls.Remove(input0Check);
                singleEndedGroupBox.Controls.Remove(input0Text);
                singleEndedGroupBox.Controls.Remove(input0Range);
                singleEndedGroupBox.Controls.Remove(input0Label);
            }
            else
            {
                // Input 0 reuses the designer row. Every other input gets controls created in the
                // loop.
                inputs[0].useCheck = input0Check;
                inputs[0].textBox = input0Text;
                inputs[0].rangeCombo = input0Range;
                inputs[0].descLabel = input0Label;
            }
            // One range entry is made per gain the channel supports.
            Int32 arraySize = theDaq.AnalogChannelList[theNdx].Info.GainList.Length;

            // Stays set through the loop, so the default names written to each text box are not
            // taken as user names.
            defaultsLoading = true;
            for (int i = 0; i < theDaq.AnalogChannelList[(int)theNdx].Info.InputListCount; i++)
            {
                if (inputs[i].useCheck == null)
                {
                    inputs[i].useCheck = new CheckBox();
                    inputs[i].useCheck.CheckAlign = input0Check.CheckAlign;
                    inputs[i].useCheck.Width = input0Check.Width;
                    inputs[i].useCheck.Height = input0Check.Height;
                    inputs[i].useCheck.Left = input0Check.Left;
                    // Each row is offset by the designer spacing times the input number. Designer
                    // checkbox tops are 45 and 93, a step of 48, so input 2 sits at 141.
                    inputs[i].useCheck.Top = input0Check.Top + ((input1Check.Top - input0Check.Top) * (int)i);
                    inputs[i].textBox = new TextBox();
                    inputs[i].textBox.Width = input0Text.Width;
                    inputs[i].textBox.Height = input0Text.Height;
                    inputs[i].textBox.Left = input0Text.Left;
                    inputs[i].textBox.Top = input0Text.Top + ((input1Text.Top - input0Text.Top) * (int)i);
                    inputs[i].rangeCombo = new ComboBox();
                    inputs[i].rangeCombo.Width = input0Range.Width;
                    inputs[i].rangeCombo.Height = input0Range.Height;
                    inputs[i].rangeCombo.Left = input0Range.Left;
                    inputs[i].rangeCombo.Top = input0Range.Top + ((input1Range.Top - input0Range.Top) * (int)i);
                    inputs[i].descLabel = new Label();
                    inputs[i].descLabel.Width = input0Label.Width;
                    inputs[i].descLabel.Height = input0Label.Height;
                    inputs[i].descLabel.Left = input0Label.Left;
                    inputs[i].descLabel.Top = input0Label.Top + ((input1Label.Top - input0Label.Top) * (int)i);
                    inputs[i].descLabel.Font = input0Label.Font;
                    inputs[i].descLabel.Top = input0Label.Top + ((input1Label.Top - input0Label.Top) * (int)i);
                    inputs[i].descLabel.TextAlign = input0Label.TextAlign;
                    singleEndedGroupBox.Controls.Add(inputs[i].useCheck);
                    singleEndedGroupBox.Controls.Add(inputs[i].textBox);
                    singleEndedGroupBox.Controls.Add(inputs[i].rangeCombo);
                    singleEndedGroupBox.Controls.Add(inputs[i].descLabel);
                }
                inputs[i].useCheck.Text = "";
                // Default name, for example "Ch. 1 / Inp.  3". PadLeft(2) pads single-digit input
                // numbers to two characters.
                inputs[i].textBox.Text = "Ch. " + theNdx.ToString() + " / Inp. " + i.ToString().PadLeft(2);
                inputs[i].useCheck.CheckedChanged += new EventHandler(inputCheck_CheckedChanged);
                inputs[i].textBox.TextChanged += new EventHandler(inputText_TextChanged);
                inputs[i].textBox.Leave += new EventHandler(inputText_Leave);
                inputs[i].textBox.KeyPress += new KeyPressEventHandler(inputText_KeyPress);

                // These "xx" placeholders are replaced with voltage labels when
                // chanModeCombo_SelectedIndexChanged runs.
                inputs[i].rangeCombo.Items.Clear();
                for (int j = 0; j < arraySize; j++)
                    inputs[i].rangeCombo.Items.Add("xx");
                // chanRangeCombo_SelectedIndexChanged reads this Tag to find which time slots
                // belong to this input.
                inputs[i].rangeCombo.Tag = i;
                inputs[i].rangeCombo.SelectedIndex = 0;
                inputs[i].rangeCombo.SelectedIndexChanged += new EventHandler(chanRangeCombo_SelectedIndexChanged);
                inputs[i].descLabel.Text = i.ToString();
            }

            // Changing from no selection to index 0 raises chanModeCombo_SelectedIndexChanged.
            // That replaces the placeholders, sets every slot to single-ended mode and applies the
            // display rules.
            chanModeCombo.SelectedIndex = 0;
            defaultsLoading = false;
            // Runs again now that defaultsLoading is cleared.
            EnforceDisplayRules();
        }

        /// <summary>
        /// Any selection other than Differential, including none (-1), reports single-ended.
        /// </summary>
        public ChanMode AcqMode
        {
            get
            {
                if (chanModeCombo.SelectedIndex == (int)ChanMode.chanSingleEnded)
                    return ChanMode.chanSingleEnded;
                else if(chanModeCombo.SelectedIndex == (int)ChanMode.chanDifferential)
                    return ChanMode.chanDifferential;
                else
                    return ChanMode.chanSingleEnded;
            }
        }

        /// <summary>
        /// Returns an empty string when the settings are acceptable. Otherwise it returns one
        /// newline-terminated message per problem. Checks apply only when more than one input is
        /// checked.
        /// </summary>
        public string ConfirmAcqStart(uint filterLimit, uint gainLimit)
        {
            string retVal = "";
            int inputsCount = 0;
            for (int i = 0; i < inputs.Length; i++)
            {
                if (inputs[i].useCheck.Checked)
                    inputsCount++;
            }
            if (inputsCount > 1)
            {
                // Filtering is refused when the sample period is at or below filterLimit.
                if (chanUseFilterCheck.Checked && samplePeriod <= filterLimit)
                    retVal += " Channel " + (index + 1).ToString() + " cannot use filtering at requested frequency\n";
                // -1 means no checked input has been seen yet. It then holds the first checked
                // input's gain index.
                int distinctGains = -1;
                int i1;
                for (i1 = 0; i1 < inputs.Length; i1++)
                {
                    if (inputs[i1].useCheck.Checked)
                    {
                        if (distinctGains < 0)
                            distinctGains = inputs[i1].rangeCombo.SelectedIndex;
                        else if (distinctGains != inputs[i1].rangeCombo.SelectedIndex)
                        {
                            // A mismatch stores Items.Count, which no valid index can reach, as a
                            // "gains differ" marker. For example, gains 0 and 2 with four ranges
                            // give 4, so the check below reports when samplePeriod is at or below
                            // gainLimit.
                            distinctGains = inputs[0].rangeCombo.Items.Count;
                            break;
                        }
                    }
                }
                if (distinctGains >= inputs[0].rangeCombo.Items.Count && samplePeriod <= gainLimit)
                    retVal += " Channel " + (index + 1).ToString() + " cannot use different gains at requested frequency\n";
            }
            return(retVal);
        }

        public int InputCount
        {
            get
            {
                return (inputs.Length);
            }
        }

        /// <summary>
        /// Returns null for an out-of-range index. Otherwise it returns a boxed snapshot of the
        /// input, as described on InputStruct.
        /// </summary>
        public InputI Input(int theIndex)
        {
            if (theIndex < 0 || theIndex >= inputs.Length)
                return (null);
            return (inputs[theIndex]);
        }

        /// <summary>
        /// Out-of-range indexes are ignored silently.
        /// </summary>
        public void SetLatestData(int theIndex, double theVoltage)
        {
            if (theIndex < 0 || theIndex >= inputs.Length)
                return;
            inputs[theIndex].SetLastValue(theVoltage);
        }

        /// <summary>
        /// Stores the new period before refreshing, because RefreshData derives the rate from it.
        /// </summary>
        public void NewSettings(double theSamplePeriod)
        {
            samplePeriod = theSamplePeriod;
            RefreshData();
        }

        /// <summary>
        /// Updates the effective-rate label only; it does not change any time slot.
        /// </summary>
        public void RefreshData()
        {
            // Works out to 1e9 / samplePeriod. A period of 2000 gives 500,000 S/s, and a period of
            // zero gives an infinite double.
            double rawSampRate = 1 / (this.samplePeriod / 1000) * 1000000;
            Int32 actYmp = 0;
            // Counts the distinct inputs that occupy at least one time slot.
            for (uint j = 0; j < chan.Info.InputListCount; j++)
            {
                // Is the pin/stream selected?
                for (int k = 0; k < chan.TimeSlotList.Length; k++)
                {
                    if (chan.TimeSlotList[k].Input == j)
                    {
                        actYmp++;
                        break;
                    }
                }
            }
            // The divisor follows the count: 1 input gives the raw rate, 2 give half, and 3 or 4
            // give a quarter. So 3 inputs at 500,000 show 125,000 S/s. More than four inputs show
            // "???".
            switch (actYmp)
            {
                case 0:
                    this.chanEffRateLabel.Text = "Not sampled";
                    break;
                case 1:
                    this.chanEffRateLabel.Text = "Effective rate: " + rawSampRate.ToString("N0") + " S/s";
                    break;
                case 2:
                    this.chanEffRateLabel.Text = "Effective rate: " + (rawSampRate / 2).ToString("N0") + " S/s";
                    break;
                case 3:
                    this.chanEffRateLabel.Text = "Effective rate: " + (rawSampRate / 4).ToString("N0") + " S/s";
                    break;
                case 4:
                    this.chanEffRateLabel.Text = "Effective rate: " + (rawSampRate / 4).ToString("N0") + " S/s";
                    break;
                default:
                    this.chanEffRateLabel.Text = "Effective rate: ??? S/s";
                    break;
            }
        }

        /// <summary>
        /// Reapplies what the current mode allows, rebuilds slot assignments and refreshes the rate
        /// label. The guard makes nested calls from the event handlers return at once.
        /// </summary>
        private void EnforceDisplayRules()
        {
            if (inEnforceDisplayRules)
                return;
            inEnforceDisplayRules = true;
            if (chanModeCombo.SelectedIndex == (int)ChanMode.chanSingleEnded)
            {
                EnableAll(groupBox1, true);
                // Passing a null sender makes the handler fall back to input 0 if nothing is
                // checked.
                inputCheck_CheckedChanged(null, null);
                if (inputs != null)
                {
                    for(int i = 0;i< inputs.Length;i++) 
                        inputs[i].descLabel.Text = i.ToString();
                }
            }
            else if (chanModeCombo.SelectedIndex == (int)ChanMode.chanDifferential)
            {
                EnableAll(groupBox1, true);
                if (inputs != null)
                {
                    // Differential mode pairs inputs 0/2 and 1/3, labelling the first two rows
                    // that way. It indexes inputs 0 and 1 directly, so this branch expects at
                    // least two inputs.
                    for(int i = 0;i<2;i++) 
                    {
                        inputs[i].descLabel.Text = i.ToString()+"/"+(i+2).ToString();
                    }
                    for (int i = 2; i < inputs.Length; i++)
                    {
                        inputs[i].useCheck.Enabled = false;
                        // Unchecking raises CheckedChanged. Re-entry is blocked by the guard, so
                        // the explicit call below rebuilds the slots once.
                        inputs[i].useCheck.Checked = false;
                        inputs[i].textBox.Enabled = false;
                        inputs[i].rangeCombo.Enabled = false;
                        inputs[i].descLabel.Enabled = false;
                        inputs[i].descLabel.Text = "-";
                    }
                }
                inputCheck_CheckedChanged(null, null);
            }
            RefreshData();
            inEnforceDisplayRules = false;
        }

        /// <summary>
        /// Recursive. It sets every descendant of parentControl but not parentControl itself.
        /// </summary>
        private void EnableAll(Control parentControl, bool theEnable)
        {
            for (int i = 0; i < parentControl.Controls.Count; i++)
            {
                parentControl.Controls[i].Enabled = theEnable;
                EnableAll(parentControl.Controls[i], theEnable);
            }
        }

        /// <summary>
        /// Relabels every range entry for the new mode and sets the mode on every time slot: TS1
        /// for differential, TS2 for single-ended.
        /// </summary>
        private void chanModeCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            uint gain;
            if (chanModeCombo.SelectedIndex == (int)ChanMode.chanDifferential)
            {
                for (int i = 0; i < this.inputs[0].rangeCombo.Items.Count; i++)
                {
                    gain = chan.Info.GainList[i].Value;
                    for (int j = 0; j < inputs.Length; j++)
                    {
                        // With VoltageMax 10 and gain 4 the label is "±2.5 V"; gain 3 gives
                        // "±3.33". Changing item text keeps each combo's selected index.
                        inputs[j].rangeCombo.Items[i] = "±" + (this.voltageMaxMin / gain).ToString("0.##") + " V";
                    }
                }
                for (int j = 0; j < chan.TimeSlotList.Length; j++)
                    chan.TimeSlotList[j].Mode = DaqAnalogChannelTimeSlotMode.TS1;
            }
            else if (chanModeCombo.SelectedIndex == (int)ChanMode.chanSingleEnded)
            {
                for (int i = 0; i < this.inputs[0].rangeCombo.Items.Count; i++)
                {
                    gain = chan.Info.GainList[i].Value;
                    for (int j = 0; j < inputs.Length; j++)
                    {
                        inputs[j].rangeCombo.Items[i] = (this.voltageMaxMin / gain).ToString("0.##") + " V";
                    }
                }
                for (int j = 0; j < chan.TimeSlotList.Length; j++)
                    chan.TimeSlotList[j].Mode = DaqAnalogChannelTimeSlotMode.TS2;
            }
            EnforceDisplayRules();
        }

        /// <summary>
        /// Copies the new gain index to every slot currently assigned to the input named by the
        /// combo's Tag. Slots of other inputs are untouched.
        /// </summary>
        private void chanRangeCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (sender is ComboBox)
            {
                for (int j = 0; j < chan.TimeSlotList.Length; j++)
                {
                    if (chan.TimeSlotList[j].Input == (int)((ComboBox)sender).Tag)
                        chan.TimeSlotList[j].Gain = (byte)((ComboBox)sender).SelectedIndex;
                }
            }
        }

        private void chanUseFilter_CheckedChanged(object sender, EventArgs e)
        {
            // Applies the filter setting to every slot of the channel, whichever input the slot
            // holds.
            for (int j = 0; j < chan.TimeSlotList.Length; j++)
            {
                if (chanUseFilterCheck.Checked)
                    chan.TimeSlotList[j].Filter = DaqAnalogChannelFilterMode.FilterActive;
                else
                    chan.TimeSlotList[j].Filter = DaqAnalogChannelFilterMode.FilterNone;
            }
            // We always update all channels, even if they are not selected.
        }

        /// <summary>
        /// Keeps at least one input checked and spreads the checked inputs over all time slots,
        /// each slot taking that input's gain.
        /// </summary>
        private void inputCheck_CheckedChanged(object sender, EventArgs e)
        {
            if (inputs == null || inputs.Length == 0)
                return;
            anInCount = 0;
            int i;
            for (i = 0; i < inputs.Length; i++)
            {
                if (inputs[i].useCheck.Checked)
                    anInCount++;
            }
            if (anInCount <= 0)
            {
                // If the last checked box was just cleared and is still enabled, it is re-checked.
                // Otherwise input 0 is forced on. Either way a nested CheckedChanged event runs
                // this handler again.
                if (sender is CheckBox && ((CheckBox)sender).Enabled)
                {
                    ((CheckBox)sender).Checked = true;
                }
                else
                {
                    inputs[0].useCheck.Checked = true;
                }
            }
            byte[] selected = new byte[inputs.Length];
            int inputsCount = 0;
            // A byte counter limits the inputs considered to indexes up to 255.
            for (byte k = 0; k < inputs.Length; k++)
            {
                if (inputs[k].useCheck.Checked)
                {
                    selected[inputsCount] = k;
                    inputsCount++;
                }
            }
            if (inputsCount == 0)
                throw new Exception("inputsCount == 0");
            for (int j2 = 0; j2 < chan.TimeSlotList.Length; j2++)
            {
                // Round-robin: with four slots and inputs 0 and 2 checked, the slots get 0, 2, 0,
                // 2.
                byte k = selected[j2 % inputsCount];
                chan.TimeSlotList[j2].Input = (byte)k;
                chan.TimeSlotList[j2].Gain = (byte)inputs[k].rangeCombo.SelectedIndex;
            }
            // Note: This included the setting of gain (range)
            EnforceDisplayRules();
        }

        #region XML/Form data maintenance

        /// <summary>
        /// Saves the mode and range as their display texts, so a reload matches only while the mode
        /// labels and gain list yield the same strings. UserName is written only when Tag holds a
        /// user-entered name. Always returns true.
        /// </summary>
        public bool SaveToXML(System.Xml.XmlDocument xDoc, System.Xml.XmlElement xRootElement)
        {
            XmlElement newElem;
            newElem = (XmlElement)xRootElement.AppendChild(xDoc.CreateElement("Mode"));
            newElem.InnerText = chanModeCombo.Text;
            newElem = (XmlElement)xRootElement.AppendChild(xDoc.CreateElement("Filter"));
            newElem.InnerText = chanUseFilterCheck.Checked.ToString();
            XmlElement inputsElem = (XmlElement)xRootElement.AppendChild(xDoc.CreateElement("Inputs"));
            XmlElement newInElem;
            for (int i = 0; i < inputs.Length; i++)
            {
                newInElem = (XmlElement)inputsElem.AppendChild(xDoc.CreateElement("Input"));
                newElem = (XmlElement)newInElem.AppendChild(xDoc.CreateElement("InputNum"));
                newElem.InnerText = i.ToString();
                newElem = (XmlElement)newInElem.AppendChild(xDoc.CreateElement("Selected"));
                newElem.InnerText = inputs[i].useCheck.Checked.ToString();
                newElem = (XmlElement)newInElem.AppendChild(xDoc.CreateElement("Range"));
                newElem.InnerText = inputs[i].rangeCombo.Text;
                if (inputs[i].textBox.Tag != null && (string)inputs[i].textBox.Tag != "")
                {
                    newElem = (XmlElement)newInElem.AppendChild(xDoc.CreateElement("UserName"));
                    newElem.InnerText = inputs[i].textBox.Text;
                }
            }
            return (true);
        }

        /// <summary>
        /// Returns false only when the root is null. An "Inputs" element is expected, because its
        /// node is used without a null check.
        /// </summary>
        public bool LoadFromXML(System.Xml.XmlDocument xDoc, System.Xml.XmlElement xRootElement)
        {
            if (xRootElement != null)
            {
                XmlNode selectNode;
                selectNode = xRootElement.SelectSingleNode("Mode");
                if (selectNode != null)
                {
                    // Mode is applied first. The mode change relabels the range items, so the
                    // saved Range texts, with or without "±", can then match.
                    chanModeCombo.SelectedItem = selectNode.InnerText;
                }
                selectNode = xRootElement.SelectSingleNode("Filter");
                if (selectNode != null)
                {
                    chanUseFilterCheck.Checked = Convert.ToBoolean(selectNode.InnerText);
                }
                XmlNode inputsElemNode = xRootElement.SelectSingleNode("Inputs");
                defaultsLoading = true;
                XmlNode inElemNode;
                // Two passes, because a checkbox change can force another input on. With input 0
                // saved false and input 1 true, pass one re-checks input 0 when it is cleared
                // first. Pass two clears it again once input 1 is on.
                for (int k = 0; k < 2; k++)
                {
                    for (int i = 0; i < inputs.Length; i++)
                    {
                        // Matches the Input element whose InputNum text equals i, so saved
                        // elements may be in any order.
                        inElemNode = inputsElemNode.SelectSingleNode("Input[InputNum='" + i.ToString() + "']");
                        if (inElemNode != null && inElemNode.GetType() == typeof(XmlElement))
                        {
                            selectNode = inElemNode.SelectSingleNode("Selected");
                            if (selectNode != null)
                            {
                                inputs[i].useCheck.Checked = Convert.ToBoolean(selectNode.InnerText);
                            }
                            selectNode = inElemNode.SelectSingleNode("Range");
                            if (selectNode != null)
                            {
                                inputs[i].rangeCombo.SelectedItem = selectNode.InnerText;
                            }
                            selectNode = inElemNode.SelectSingleNode("UserName");
                            if (selectNode != null && selectNode.InnerText != "")
                            {
                                inputs[i].textBox.Text = selectNode.InnerText;
                                inputs[i].textBox.Tag = selectNode.InnerText;
                            }
                            else
                            {
                                inputs[i].textBox.Text = "Ch. " + index.ToString() + " / Inp. " + i.ToString().PadLeft(2);
                                // A null Tag marks the name as a default, so SaveToXML will leave
                                // it out.
                                inputs[i].textBox.Tag = null;
                            }
                        }
                    }
                }
                defaultsLoading = false;
                return (true);
            }
            return (false);
        }

        /// <summary>
        /// Outside loading, any edit marks the name as user-entered by copying it into Tag, even
        /// when it equals the default text.
        /// </summary>
        private void inputText_TextChanged(object sender, EventArgs e)
        {
            if (sender is System.Windows.Forms.TextBox && !defaultsLoading)
                ((TextBox)sender).Tag = ((TextBox)sender).Text;
        }

        private void inputText_Leave(object sender, EventArgs e)
        {
        }

        private void inputText_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter (character 13) calls the same handler as leaving the box.
            if (e.KeyChar == (char)13)
                inputText_Leave(sender, null);
        }

        #endregion
    }
}
