using System;
using System.Drawing;
using System.Windows.Forms;

namespace Com.Ixtabex
{
    /// <summary>
    /// The messages window: lists the messages the program and the modules report. MainForm keeps
    /// one instance and shows it again, so closing it only hides it. While the list holds messages,
    /// MainForm flashes its Messages button; Clear empties the list.
    /// </summary>
    public class MessageForm : Form
    {
        /// <summary>How modules and forms pass a message to the host.</summary>
        public delegate void MessageDelegate(object sender, string message);

        public ListBox ListMessages;
        private Button clearBut;
        private Button closeBut;
        private Panel buttonPanel;

        public MessageForm()
        {
            InitializeComponent();
        }

        /// <summary>Number of messages in the list.</summary>
        public int MessageCount
        {
            get { return ListMessages.Items.Count; }
        }

        /// <summary>Adds a message at the end of the list and shows it.</summary>
        public void AddMessage(string message)
        {
            ListMessages.Items.Add(message);
            ListMessages.TopIndex = ListMessages.Items.Count - 1;
        }

        private void clearBut_Click(object sender, EventArgs e)
        {
            ListMessages.Items.Clear();
        }

        private void closeBut_Click(object sender, EventArgs e)
        {
            Hide();
        }

        private void MessageForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }

        private void InitializeComponent()
        {
            this.ListMessages = new ListBox();
            this.buttonPanel = new Panel();
            this.clearBut = new Button();
            this.closeBut = new Button();
            this.buttonPanel.SuspendLayout();
            this.SuspendLayout();
            //
            // ListMessages
            //
            this.ListMessages.Dock = DockStyle.Fill;
            this.ListMessages.HorizontalScrollbar = true;
            this.ListMessages.IntegralHeight = false;
            this.ListMessages.Name = "ListMessages";
            this.ListMessages.TabIndex = 0;
            //
            // clearBut
            //
            this.clearBut.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.clearBut.Location = new Point(332, 6);
            this.clearBut.Name = "clearBut";
            this.clearBut.Size = new Size(75, 23);
            this.clearBut.TabIndex = 1;
            this.clearBut.Text = "Clear";
            this.clearBut.Click += new EventHandler(this.clearBut_Click);
            //
            // closeBut
            //
            this.closeBut.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.closeBut.Location = new Point(413, 6);
            this.closeBut.Name = "closeBut";
            this.closeBut.Size = new Size(75, 23);
            this.closeBut.TabIndex = 2;
            this.closeBut.Text = "Close";
            this.closeBut.Click += new EventHandler(this.closeBut_Click);
            //
            // buttonPanel
            //
            this.buttonPanel.Controls.Add(this.clearBut);
            this.buttonPanel.Controls.Add(this.closeBut);
            this.buttonPanel.Dock = DockStyle.Bottom;
            this.buttonPanel.Name = "buttonPanel";
            this.buttonPanel.Size = new Size(496, 36);
            //
            // MessageForm
            //
            this.ClientSize = new Size(496, 260);
            this.Controls.Add(this.ListMessages);
            this.Controls.Add(this.buttonPanel);
            this.Name = "MessageForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "Messages";
            this.FormClosing += new FormClosingEventHandler(this.MessageForm_FormClosing);
            this.buttonPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
