using System;

namespace Modules.Board36
{
    /// <summary>
    /// The Board36 module. Nothing in the program says more of this board than that MainForm makes
    /// its panel, so it keeps module_base's behaviour: its panel is the header with its name.
    /// </summary>
    public class module_board36 : module_base
    {
        public module_board36()
        {
            shortTypeDescriptor = "Board36";
        }

        public override void TimerTick(bool updateAll)
        {
            string theText = shortTypeDescriptor + " " + ((userName == "") ? SerialString : userName + " (" + SerialString + ")");
            if (label.Text != theText) label.Text = theText;
        }
    }
}
