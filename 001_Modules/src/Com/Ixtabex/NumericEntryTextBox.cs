using System;
using System.Windows.Forms;
using System.Globalization;

namespace Com.Ixtabex
{
	/// <summary>
	/// TRYING TO PROVIDE A NUMERIC ONLY TEXT BOX.
	/// </summary>
	public class NumericEntryTextBox : TextBox
	{
		private bool floatVal;
		private bool allowNeg;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// SETS UP TEXTBOX
		/// </summary>
		public NumericEntryTextBox() : base()
		{
			InitializeComponent();
		}
		/// <summary>
		/// OVERRIDES KEY PRESS EVENT, FILTERS OUT INPUT NOT NUMERIC OR FLOAT
		/// </summary>
		/// <param name="e">PARAMETERS FOR KEYPRESSEVENT.</param>
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			// GRAB THE DECIMAL SEPARATOR CHARACTER THAT CURRENT USER'S CULTURE USES, DEPENDING ON INTERNATIONAL SETTINGS
			string s = NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator;
			// ONLY THE FIRST CHARACTER OF THE CULTURE'S CURRENCY DECIMAL SEPARATOR IS MATCHED
			// AGAINST KEYSTROKES.
			char c = s[0];
			// IF THE KEY IS THE BACKSPACE OR ENTER KEY, THEN PROCESS THE KEYPRESS,
			// THIS LETS USERS MOVE AROUND ON THE TEXTBOX TO EDIT, THE BACKSPACE DELETES
			// IF ALLOWNEG IS TRUE, THEN WE ALLOW THE NEGATIVE SIGN
			if(e.KeyChar == '\r' || e.KeyChar == 8)
			{
				// RETURNING HERE KEEPS ENTER AND BACKSPACE (CHAR 8) AWAY FROM THE DIGIT CHECK,
				// WHICH WOULD DROP THEM.
				base.OnKeyPress(e);
				return;
			}

			// THE MINUS SIGN IS ACCEPTED ONLY WHEN THE CARET IS AT THE START OF THE TEXT.
			if((this.allowNeg) && (this.SelectionStart == 0) && (e.KeyChar == '-'))
			{
				base.OnKeyPress(e);
				return;
			}
			// IF TEXTBOX ALREADY HAS A DESIMAL SYMBOL, AND THE USER TYPES ANOTHER ONE
			// OR IF THE USER IS ALREADY TYPING A DECIMAL, THEN IGNORE THE KEYPRESS
			bool hasDecimal = (this.Text.Contains(c.ToString())) || !(this.floatVal);
			if(e.KeyChar == c)
			{
				if(hasDecimal)
				{
					// RETURNING WITHOUT CALLING BASE.ONKEYPRESS MEANS KEYPRESS HANDLERS ON THIS
					// CONTROL NEVER SEE A REJECTED KEY.
					e.KeyChar = '\0';
					return;
				}
			}
			// IF THE CHARACTER ISN'T ALREADY A DECIMAL OR IS NOT A REGULAR NUMERAL, THEN IGNORE THE KEYPRESS
			if((e.KeyChar < '0' || e.KeyChar > '9') && (e.KeyChar != c))
			{
				e.KeyChar = '\0';
				return;
			}
			// ALLOW ANYTHING ELSE THROUGH
			base.OnKeyPress(e);
		}
		/// <summary>
		/// TRUE/FALSE IF TEXTBOX ALLOWS FLOATING POINT NUMBERS
		/// </summary>
		public bool FloatingPoint
		{
			get{return floatVal;}
			set{floatVal = value;}
		}
		/// <summary>
		/// TRUE/FALSE IF TEXTBOX ALLOWS NEGATIVE NUMBERS.
		/// </summary>
		public bool AllowNegative
		{
			get{return allowNeg;}
			set{allowNeg = value;}
		}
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
			this.SuspendLayout();
			// 
			// NumericEntryTextBox
			// 
			this.Name = "NumericEntryTextBox";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
