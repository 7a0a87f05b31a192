/*
 * The static ShowDialog creates a box, fills in the prompt, title, default text and validator,
 * shows it modally and returns the DialogResult with the final text, disposing the box on return.
 * Only OK runs okBut_Click, which applies the validator before closing. Cancel and Esc close
 * directly through cancelBut's DialogResult.Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Com.Ixtabex
{
    /// <summary>
    /// A modal prompt for one line of text. ShowDialog returns how it was closed and the text; OK
    /// closes it only when the validator, if one is given, accepts the text.
    /// </summary>
    public class InputBox : Form
    {
        /// <summary>Checks the text when OK is pressed; may change it. False keeps the box open.</summary>
        public delegate bool ValidatorDelegate(object sender, ref string text);

        public struct InputBoxResult
        {
            public DialogResult Result;
            public string Text;
        }

        private Label promptLabel;
        private TextBox inputText;
        private Button okBut;
        private Button cancelBut;
        private ValidatorDelegate validator;

        public InputBox()
        {
            InitializeComponent();
        }

        /// <summary>Shows the prompt at x, y (-1: centred on the screen), width pixels wide (-1: the default).</summary>
        public static InputBoxResult ShowDialog(string prompt, string title, string defaultText, ValidatorDelegate validator, int x, int y, int width)
        {
            using (InputBox box = new InputBox())
            {
                box.promptLabel.Text = prompt;
                box.Text = title;
                box.inputText.Text = defaultText;
                box.validator = validator;
                // A width of 0 or less keeps the designer width; the anchored text box and buttons
                // follow a new width.
                if (width > 0)
                    box.Width = width;
                // Both coordinates must be non-negative for manual placement; otherwise the
                // CenterScreen start set in InitializeComponent applies.
                if (x >= 0 && y >= 0)
                {
                    box.StartPosition = FormStartPosition.Manual;
                    box.Location = new Point(x, y);
                }
                InputBoxResult result;
                result.Result = box.ShowDialog();
                // The text is read even after Cancel, so callers must check Result before using
                // it.
                result.Text = box.inputText.Text;
                return result;
            }
        }

        private void okBut_Click(object sender, EventArgs e)
        {
            string text = inputText.Text;
            // The validator works on a copy passed by ref. False leaves the box open with its text
            // unchanged, and true writes back any edit.
            if (validator != null && !validator(this, ref text))
                return;
            inputText.Text = text;
            // okBut has no DialogResult of its own, so only this assignment closes the modal box,
            // after validation.
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.promptLabel = new Label();
            this.inputText = new TextBox();
            this.okBut = new Button();
            this.cancelBut = new Button();
            this.SuspendLayout();
            //
            // promptLabel
            //
            this.promptLabel.AutoSize = true;
            this.promptLabel.Location = new Point(9, 9);
            this.promptLabel.Name = "promptLabel";
            //
            // inputText
            //
            this.inputText.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.inputText.Location = new Point(12, 28);
            this.inputText.Name = "inputText";
            this.inputText.Size = new Size(260, 20);
            this.inputText.TabIndex = 0;
            //
            // okBut
            //
            this.okBut.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.okBut.Location = new Point(116, 56);
            this.okBut.Name = "okBut";
            this.okBut.Size = new Size(75, 23);
            this.okBut.TabIndex = 1;
            this.okBut.Text = "OK";
            this.okBut.Click += new EventHandler(this.okBut_Click);
            //
            // cancelBut
            //
            this.cancelBut.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.cancelBut.DialogResult = DialogResult.Cancel;
            this.cancelBut.Location = new Point(197, 56);
            this.cancelBut.Name = "cancelBut";
            this.cancelBut.Size = new Size(75, 23);
            this.cancelBut.TabIndex = 2;
            this.cancelBut.Text = "Cancel";
            //
            // InputBox
            //
            this.AcceptButton = this.okBut;
            this.CancelButton = this.cancelBut;
            this.ClientSize = new Size(284, 88);
            this.Controls.Add(this.promptLabel);
            this.Controls.Add(this.inputText);
            this.Controls.Add(this.okBut);
            this.Controls.Add(this.cancelBut);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InputBox";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
