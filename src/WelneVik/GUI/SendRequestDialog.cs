/*
 * Asks someone to send a secure message: the recipient's address, an info text and whether the service
 * sends the request by email (SendRequestLogic.SendRequest); the reply is shown in a SendRequestConfirmation.
 */
using System;
using System.Windows.Forms;
using WelneVik.Impl;

namespace WelneVik.GUI
{
    public class SendRequestDialog : Form
    {
        private Label labelEmail;
        private TextBox textBoxEmail;
        private TextBox textBoxInfo;
        private CheckBox checkBoxSendEmail;
        private Button buttonSend;
        private Button buttonCancel;

        public SendRequestDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sends with the account saved in the settings, not one typed here; on success it shows
        /// the reply and closes, and on failure it shows data as the error and keeps the dialog
        /// open for another try.
        /// </summary>
        private void buttonSend_Click(object sender, EventArgs e)
        {
            Settings settings = MessageLock.Connect.CurrentInstance.Settings;
            string data = null;
            // Only the address is trimmed; the info text goes as typed.
            if (SendRequestLogic.SendRequest(textBoxEmail.Text.Trim(), textBoxInfo.Text, checkBoxSendEmail.Checked,
                settings.SolterexUsername, settings.SolterexPassword, ref data))
            {
                using (SendRequestConfirmation confirmation = new SendRequestConfirmation())
                {
                    confirmation.Data = data;
                    confirmation.ShowDialog(this);
                }
                // Setting DialogResult on a modal form closes it, which the Send button does not
                // do by itself.
                DialogResult = DialogResult.OK;
            }
            else
                MessageBox.Show(this, data, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Send has no DialogResult and the form no AcceptButton, so Enter does not send.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelEmail = new System.Windows.Forms.Label();
            this.textBoxEmail = new System.Windows.Forms.TextBox();
            this.textBoxInfo = new System.Windows.Forms.TextBox();
            this.checkBoxSendEmail = new System.Windows.Forms.CheckBox();
            this.buttonSend = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.labelEmail.Location = new System.Drawing.Point(12, 12);
            this.labelEmail.Size = new System.Drawing.Size(80, 20);
            this.labelEmail.Text = "Email:";
            this.textBoxEmail.Location = new System.Drawing.Point(100, 9);
            this.textBoxEmail.Name = "textBoxEmail";
            this.textBoxEmail.Size = new System.Drawing.Size(212, 20);
            this.textBoxInfo.Location = new System.Drawing.Point(12, 38);
            this.textBoxInfo.Multiline = true;
            this.textBoxInfo.Name = "textBoxInfo";
            this.textBoxInfo.Size = new System.Drawing.Size(300, 80);
            this.checkBoxSendEmail.Checked = true;
            this.checkBoxSendEmail.Location = new System.Drawing.Point(12, 124);
            this.checkBoxSendEmail.Name = "checkBoxSendEmail";
            this.checkBoxSendEmail.Size = new System.Drawing.Size(300, 20);
            this.checkBoxSendEmail.Text = "Send the request by email";
            this.buttonSend.Location = new System.Drawing.Point(156, 150);
            this.buttonSend.Name = "buttonSend";
            this.buttonSend.Size = new System.Drawing.Size(75, 23);
            this.buttonSend.Text = "Send";
            this.buttonSend.Click += new System.EventHandler(this.buttonSend_Click);
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(237, 150);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.Text = "Cancel";
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(324, 185);
            this.Controls.AddRange(new Control[] { labelEmail, textBoxEmail, textBoxInfo, checkBoxSendEmail, buttonSend, buttonCancel });
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SendRequestDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Request a Secure Message";
            this.ResumeLayout(false);
        }
    }
}
