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
    public class frmInboundPasswordLight : Form, IPasswordProvider
    {
        private Label uxText = new Label { Location = new Point(12, 12), Size = new Size(360, 42) };
        private Label uxSender = new Label { Location = new Point(12, 58), Size = new Size(360, 16), AutoEllipsis = true };
        private Label uxPasswordLabel = new Label { Location = new Point(12, 86), Size = new Size(72, 16), Text = "Password:" };
        private TextBox uxPassword = new TextBox { Name = "uxPassword", Location = new Point(90, 83), Size = new Size(282, 20), UseSystemPasswordChar = true };
        private Button uxOk = new Button { Name = "uxOk", Location = new Point(216, 116), Size = new Size(75, 23), Text = "OK" };
        private Button uxCancel = new Button { Name = "uxCancel", Location = new Point(297, 116), Size = new Size(75, 23), Text = "Cancel", DialogResult = DialogResult.Cancel };

        public frmInboundPasswordLight(string title, string text, string senderLine)
        {
            Controls.AddRange(new Control[] { uxText, uxSender, uxPasswordLabel, uxPassword, uxOk, uxCancel });
            uxOk.Click += uxOk_Click;
            AcceptButton = uxOk;
            CancelButton = uxCancel;
            ClientSize = new Size(384, 151);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            TopMost = true;
            Text = title;
            uxText.Text = text;
            uxSender.Text = senderLine;
        }

        public EncryptionSettings GetPassword()
        {
            if (ShowDialog() != DialogResult.OK) throw new BaseMailItem.CancelPassException();
            EncryptionSettings es = new EncryptionSettings();
            es.Password = uxPassword.Text;
            return es;
        }

        private void uxOk_Click(object sender, EventArgs e)
        {
            if (uxPassword.Text.Length != 0) DialogResult = DialogResult.OK;
        }
    }
}
