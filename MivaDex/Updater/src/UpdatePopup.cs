using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace MivaDex.Updater
{
    /// <summary>
    /// The update notice: the update's HTML description, a link to its details page, and Yes (OK) and
    /// No (Cancel) buttons.
    /// </summary>
    public class UpdatePopup : Form
    {
        public WebBrowser updateDetailsBrowser = new WebBrowser();
        public string detailsUpdate;
        public Uri detailsURL;

        public UpdatePopup()
        {
            Width = 500;
            Height = 400;
            updateDetailsBrowser.Dock = DockStyle.Fill;

            LinkLabel detailsLink = new LinkLabel();
            detailsLink.Text = "Details of this update";
            detailsLink.Dock = DockStyle.Bottom;
            detailsLink.LinkClicked += delegate { Process.Start(detailsURL.AbsoluteUri); };

            Button yesButton = new Button();
            yesButton.Text = "Yes";
            yesButton.DialogResult = DialogResult.OK;
            yesButton.Dock = DockStyle.Left;

            Button noButton = new Button();
            noButton.Text = "No";
            noButton.DialogResult = DialogResult.Cancel;
            noButton.Dock = DockStyle.Right;

            Panel buttons = new Panel();
            buttons.Height = 30;
            buttons.Dock = DockStyle.Bottom;
            buttons.Controls.Add(yesButton);
            buttons.Controls.Add(noButton);

            // Docked controls added last are laid out first, so the browser fills what the others leave.
            Controls.Add(updateDetailsBrowser);
            Controls.Add(detailsLink);
            Controls.Add(buttons);
            AcceptButton = yesButton;
            CancelButton = noButton;
        }
    }
}
