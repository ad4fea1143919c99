/*
 * Modal prompt for the password and sending settings of a recipient that has none stored: password,
 * encryption method (the preferences' default first), message type, .zip to .piz inversion and
 * whether to store the entry (unticked when the preferences say never to store passwords). OK with
 * a blank password keeps the prompt open; Cancel or closing it throws
 * BaseMailItem.CancelSendException, which cancels the send.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MessageLock.Utils;

namespace MessageLock.Forms
{
    public class frmOutboundPasswordLight : Form, IPasswordProvider
    {
        protected Label uxText = new Label { Location = new Point(12, 12), Size = new Size(360, 42) };
        protected Label uxRecipient = new Label { Location = new Point(12, 58), Size = new Size(360, 16), AutoEllipsis = true };
        private Label uxPasswordLabel = new Label { Location = new Point(12, 86), Size = new Size(72, 16), Text = "Password:" };
        private TextBox uxPassword = new TextBox { Name = "uxPassword", Location = new Point(90, 83), Size = new Size(282, 20), UseSystemPasswordChar = true };
        private Label uxMethodLabel = new Label { Location = new Point(12, 114), Size = new Size(72, 16), Text = "Method:" };
        private ComboBox uxMethod = new ComboBox { Name = "uxMethod", Location = new Point(90, 111), Size = new Size(282, 21), DropDownStyle = ComboBoxStyle.DropDownList, FormattingEnabled = true };
        private Label uxMessageTypeLabel = new Label { Location = new Point(12, 142), Size = new Size(72, 16), Text = "Message as:" };
        private ComboBox uxMessageType = new ComboBox { Name = "uxMessageType", Location = new Point(90, 139), Size = new Size(282, 21), DropDownStyle = ComboBoxStyle.DropDownList };
        private CheckBox uxInvert = new CheckBox { Name = "uxInvert", Location = new Point(12, 168), Size = new Size(360, 20), Text = "Send .zip archives as .piz" };
        protected CheckBox uxStore = new CheckBox { Name = "uxStore", Location = new Point(12, 190), Size = new Size(360, 20), Text = "Remember these settings for this recipient" };
        private Button uxOk = new Button { Name = "uxOk", Location = new Point(216, 220), Size = new Size(75, 23), Text = "OK" };
        private Button uxCancel = new Button { Name = "uxCancel", Location = new Point(297, 220), Size = new Size(75, 23), Text = "Cancel", DialogResult = DialogResult.Cancel };

        public frmOutboundPasswordLight(string email)
        {
            Controls.AddRange(new Control[] { uxText, uxRecipient, uxPasswordLabel, uxPassword, uxMethodLabel, uxMethod,
                uxMessageTypeLabel, uxMessageType, uxInvert, uxStore, uxOk, uxCancel });
            foreach (EncryptionMethods method in Enum.GetValues(typeof(EncryptionMethods))) uxMethod.Items.Add(method);
            uxMethod.Format += (s, e) => e.Value = EnumHelper.GetDescription((Enum)e.ListItem);
            uxMethod.SelectedItem = Const.preferences.DefaultEncryptionMethod;
            foreach (MessageType type in Enum.GetValues(typeof(MessageType))) uxMessageType.Items.Add(type);
            uxMessageType.SelectedItem = MessageType.MSG;
            uxStore.Checked = !Const.preferences.NeverStorePasswords;
            uxOk.Click += uxOk_Click;
            AcceptButton = uxOk;
            CancelButton = uxCancel;
            ClientSize = new Size(384, 255);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            TopMost = true;
            Text = Resources.strOutboundPasswordRequired;
            uxText.Text = Resources.ENCRYPTION_WARNING_TEXT;
            uxRecipient.Text = email;
        }

        public EncryptionSettings GetPassword()
        {
            if (ShowDialog() != DialogResult.OK) throw new BaseMailItem.CancelSendException();
            EncryptionSettings es = new EncryptionSettings();
            es.Password = uxPassword.Text;
            es.Method = (EncryptionMethods)uxMethod.SelectedItem;
            es.MessageType = (MessageType)uxMessageType.SelectedItem;
            es.InvertExtension = uxInvert.Checked;
            es.StoreInDatabase = uxStore.Checked;
            return es;
        }

        private void uxOk_Click(object sender, EventArgs e)
        {
            if (uxPassword.Text.Length != 0) DialogResult = DialogResult.OK;
        }
    }
}
