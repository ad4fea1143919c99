/*
 * Modal prompt for the password that opens a received (or, with the outbound texts, an own sent)
 * archive: a title, an explanation, the sender line and the password box. OK with a blank password
 * keeps the prompt open; Cancel or closing it throws BaseMailItem.CancelPassException.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MessageLock.Forms
{
    /// <summary>
    /// Implements IPasswordProvider with every control built in the constructor. A caller
    /// constructs it with the texts to show and then calls GetPassword, which shows it modally and
    /// returns what was typed.
    /// </summary>
    public class frmInboundPasswordLight : Form, IPasswordProvider
    {
        private Label uxText;
        private Label uxSender;
        private Label uxPasswordLabel;
        private TextBox uxPassword;
        private Button uxOk;
        private Button uxCancel;

        /// <summary>
        /// title becomes the window caption and text goes in the explanation label. senderLine goes
        /// in a one-line label that ends in an ellipsis when it is too long.
        /// </summary>
        public frmInboundPasswordLight(string title, string text, string senderLine)
        {
            this.uxText = new Label();
            this.uxSender = new Label();
            this.uxPasswordLabel = new Label();
            this.uxPassword = new TextBox();
            this.uxOk = new Button();
            this.uxCancel = new Button();
            // Paired with ResumeLayout(false) at the end, so the controls are positioned once
            // rather than after every property set.
            this.SuspendLayout();
            this.uxText.Location = new Point(12, 12);
            this.uxText.Size = new Size(360, 42);
            this.uxText.Text = text;
            this.uxSender.Location = new Point(12, 58);
            this.uxSender.Size = new Size(360, 16);
            this.uxSender.AutoEllipsis = true;
            this.uxSender.Text = senderLine;
            this.uxPasswordLabel.Location = new Point(12, 86);
            this.uxPasswordLabel.Size = new Size(72, 16);
            this.uxPasswordLabel.Text = "Password:";
            this.uxPassword.Name = "uxPassword";
            this.uxPassword.Location = new Point(90, 83);
            this.uxPassword.Size = new Size(282, 20);
            this.uxPassword.UseSystemPasswordChar = true;
            this.uxOk.Name = "uxOk";
            this.uxOk.Location = new Point(216, 116);
            this.uxOk.Size = new Size(75, 23);
            this.uxOk.Text = "OK";
            // OK has no DialogResult of its own, so pressing it never closes the form by itself;
            // uxOk_Click decides.
            this.uxOk.Click += new EventHandler(this.uxOk_Click);
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.Location = new Point(297, 116);
            this.uxCancel.Size = new Size(75, 23);
            this.uxCancel.Text = "Cancel";
            // The form closes with Cancel when this button is pressed, and CancelButton below
            // makes Escape do the same.
            this.uxCancel.DialogResult = DialogResult.Cancel;
            // Enter runs uxOk's Click, so the blank-password check applies to Enter as well.
            this.AcceptButton = this.uxOk;
            this.CancelButton = this.uxCancel;
            this.ClientSize = new Size(384, 151);
            this.Controls.AddRange(new Control[] { this.uxText, this.uxSender, this.uxPasswordLabel, this.uxPassword, this.uxOk, this.uxCancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.Text = title;
            this.ResumeLayout(false);
        }

        public EncryptionSettings GetPassword()
        {
            // Cancel, Escape and the close box all give a result other than OK and end in the
            // exception. The caller therefore gets either settings with a non-empty Password or
            // CancelPassException. Only Password is filled in here.
            if (ShowDialog() != DialogResult.OK) throw new BaseMailItem.CancelPassException();
            EncryptionSettings es = new EncryptionSettings();
            es.Password = uxPassword.Text;
            return es;
        }

        private void uxOk_Click(object sender, EventArgs e)
        {
            // On a modal form, setting DialogResult closes it. An empty box leaves it open, while
            // a password of only spaces has a non-zero length and is accepted.
            if (uxPassword.Text.Length != 0) DialogResult = DialogResult.OK;
        }
    }
}
