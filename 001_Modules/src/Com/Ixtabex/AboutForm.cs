/*
 * Builds a fixed-size About dialog from code: a label with the product name and version, and two
 * links made from the CommonSettings e-mail and web address properties. NewLink creates each link
 * and stores its full target in Tag. Both links share one click handler, which passes that Tag to
 * MainForm.OpenDocument and turns any exception into a message through the delegate given to the
 * constructor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Com.Ixtabex
{
    /// <summary>
    /// Help > About: the program's name and version, and the maker's e-mail and web addresses from
    /// CommonSettings as links. A link that cannot be opened is reported through the message delegate.
    /// </summary>
    public class AboutForm : Form
    {
        /// <summary>
        /// Receives the failure text when a link's target cannot be opened; nothing else reports
        /// through it.
        /// </summary>
        private MessageForm.MessageDelegate messDelegate;
        private Label nameLabel;
        private LinkLabel emailLink;
        private LinkLabel webLink;
        private Button okBut;

        public AboutForm(MessageForm.MessageDelegate newMessDelegate)
        {
            messDelegate = newMessDelegate;
            CommonSettings settings = CommonSettings.Instance;

            Text = "About " + Application.ProductName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(320, 150);

            nameLabel = new Label();
            nameLabel.Name = "nameLabel";
            nameLabel.Text = Application.ProductName + "\nVersion " + Application.ProductVersion;
            nameLabel.SetBounds(12, 12, 296, 40);

            // The link shows the bare address, while the target adds the scheme prefix; tops 60
            // and 84 stack the links under the name label, which spans 12 to 52.
            emailLink = NewLink("emailLink", settings.IxtaBexEMailAddr, "mailto:" + settings.IxtaBexEMailAddr, 60);
            webLink = NewLink("webLink", settings.IxtaBexWebAddr, "http://" + settings.IxtaBexWebAddr, 84);

            okBut = new Button();
            okBut.Name = "okBut";
            okBut.Text = "OK";
            okBut.DialogResult = DialogResult.OK;
            okBut.SetBounds(233, 115, 75, 23);
            AcceptButton = okBut;
            // OK is both accept and cancel button, so Enter, Esc and a click all close the dialog
            // with DialogResult.OK.
            CancelButton = okBut;

            Controls.AddRange(new Control[] { nameLabel, emailLink, webLink, okBut });
        }

        /// <summary>A link showing the text that opens the target.</summary>
        private LinkLabel NewLink(string name, string text, string target, int top)
        {
            LinkLabel link = new LinkLabel();
            link.Name = name;
            link.Text = text;
            // Keeping the target in Tag lets one handler serve both links.
            link.Tag = target;
            link.SetBounds(12, top, 296, 20);
            link.LinkClicked += new LinkLabelLinkClickedEventHandler(link_LinkClicked);
            return link;
        }

        private void link_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The sender is the clicked LinkLabel, and its Tag holds the target string set by
            // NewLink.
            string target = (string)((Control)sender).Tag;
            try
            {
                MainForm.OpenDocument(target);
            }
            catch (Exception ex)
            {
                // The exception is caught and reported, so a failed link leaves the dialog open.
                messDelegate(this, "About:- Could not open '" + target + "': " + ex.Message);
            }
        }
    }
}
