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
    /// <summary>
    /// IPasswordProvider for sending. uxText, uxRecipient and uxStore are protected so that a
    /// derived form can change the explanation, the recipient line or the store default.
    /// </summary>
    public class frmOutboundPasswordLight : Form, IPasswordProvider
    {
        protected Label uxText;
        protected Label uxRecipient;
        private Label uxPasswordLabel;
        private TextBox uxPassword;
        private Label uxMethodLabel;
        private ComboBox uxMethod;
        private Label uxMessageTypeLabel;
        private ComboBox uxMessageType;
        private CheckBox uxInvert;
        protected CheckBox uxStore;
        private Button uxOk;
        private Button uxCancel;

        /// <summary>
        /// email is shown as is in the recipient line. The default method and the store default are
        /// read from Const.preferences here, so the preferences must be loaded before the form is
        /// built.
        /// </summary>
        public frmOutboundPasswordLight(string email)
        {
            this.uxText = new Label();
            this.uxRecipient = new Label();
            this.uxPasswordLabel = new Label();
            this.uxPassword = new TextBox();
            this.uxMethodLabel = new Label();
            this.uxMethod = new ComboBox();
            this.uxMessageTypeLabel = new Label();
            this.uxMessageType = new ComboBox();
            this.uxInvert = new CheckBox();
            this.uxStore = new CheckBox();
            this.uxOk = new Button();
            this.uxCancel = new Button();
            this.SuspendLayout();
            this.uxText.Location = new Point(12, 12);
            this.uxText.Size = new Size(360, 42);
            this.uxText.Text = Resources.ENCRYPTION_WARNING_TEXT;
            this.uxRecipient.Location = new Point(12, 58);
            this.uxRecipient.Size = new Size(360, 16);
            this.uxRecipient.AutoEllipsis = true;
            this.uxRecipient.Text = email;
            this.uxPasswordLabel.Location = new Point(12, 86);
            this.uxPasswordLabel.Size = new Size(72, 16);
            this.uxPasswordLabel.Text = "Password:";
            this.uxPassword.Name = "uxPassword";
            this.uxPassword.Location = new Point(90, 83);
            this.uxPassword.Size = new Size(282, 20);
            this.uxPassword.UseSystemPasswordChar = true;
            this.uxMethodLabel.Location = new Point(12, 114);
            this.uxMethodLabel.Size = new Size(72, 16);
            this.uxMethodLabel.Text = "Method:";
            this.uxMethod.Name = "uxMethod";
            this.uxMethod.Location = new Point(90, 111);
            this.uxMethod.Size = new Size(282, 21);
            this.uxMethod.DropDownStyle = ComboBoxStyle.DropDownList;
            this.uxMethod.FormattingEnabled = true;
            // Each EncryptionMethods value is added as the boxed enum itself, which is what lets
            // GetPassword cast SelectedItem straight back.
            foreach (EncryptionMethods method in Enum.GetValues(typeof(EncryptionMethods))) this.uxMethod.Items.Add(method);
            // With FormattingEnabled, the list displays EnumHelper's description for each value
            // while the item itself stays the enum value.
            this.uxMethod.Format += (s, e) => e.Value = EnumHelper.GetDescription((Enum)e.ListItem);
            // Selects the list entry that equals the preferences' default method.
            this.uxMethod.SelectedItem = Const.preferences.DefaultEncryptionMethod;
            this.uxMessageTypeLabel.Location = new Point(12, 142);
            this.uxMessageTypeLabel.Size = new Size(72, 16);
            this.uxMessageTypeLabel.Text = "Message as:";
            this.uxMessageType.Name = "uxMessageType";
            this.uxMessageType.Location = new Point(90, 139);
            this.uxMessageType.Size = new Size(282, 21);
            this.uxMessageType.DropDownStyle = ComboBoxStyle.DropDownList;
            // No Format handler on this list, so the message types show their enum names.
            foreach (MessageType type in Enum.GetValues(typeof(MessageType))) this.uxMessageType.Items.Add(type);
            this.uxMessageType.SelectedItem = MessageType.MSG;
            this.uxInvert.Name = "uxInvert";
            this.uxInvert.Location = new Point(12, 168);
            this.uxInvert.Size = new Size(360, 20);
            this.uxInvert.Text = "Send .zip archives as .piz";
            this.uxStore.Name = "uxStore";
            this.uxStore.Location = new Point(12, 190);
            this.uxStore.Size = new Size(360, 20);
            this.uxStore.Text = "Remember these settings for this recipient";
            // The box is ticked unless NeverStorePasswords is set, for example unticked when
            // NeverStorePasswords is true. The user can still change it before pressing OK.
            this.uxStore.Checked = !Const.preferences.NeverStorePasswords;
            this.uxOk.Name = "uxOk";
            this.uxOk.Location = new Point(216, 220);
            this.uxOk.Size = new Size(75, 23);
            this.uxOk.Text = "OK";
            // As in the inbound prompt, OK closes the form only through uxOk_Click, so a blank
            // password keeps it open.
            this.uxOk.Click += new EventHandler(this.uxOk_Click);
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.Location = new Point(297, 220);
            this.uxCancel.Size = new Size(75, 23);
            this.uxCancel.Text = "Cancel";
            this.uxCancel.DialogResult = DialogResult.Cancel;
            this.AcceptButton = this.uxOk;
            this.CancelButton = this.uxCancel;
            this.ClientSize = new Size(384, 255);
            this.Controls.AddRange(new Control[] { this.uxText, this.uxRecipient, this.uxPasswordLabel, this.uxPassword, this.uxMethodLabel, this.uxMethod,
                this.uxMessageTypeLabel, this.uxMessageType, this.uxInvert, this.uxStore, this.uxOk, this.uxCancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.Text = Resources.strOutboundPasswordRequired;
            this.ResumeLayout(false);
        }

        public EncryptionSettings GetPassword()
        {
            // Any result other than OK, whether from Cancel, Escape or the close box, throws
            // instead of returning settings.
            if (ShowDialog() != DialogResult.OK) throw new BaseMailItem.CancelSendException();
            EncryptionSettings es = new EncryptionSettings();
            es.Password = uxPassword.Text;
            // Both casts rely on DropDownList allowing no free text, so SelectedItem is always one
            // of the enum values added above.
            es.Method = (EncryptionMethods)uxMethod.SelectedItem;
            es.MessageType = (MessageType)uxMessageType.SelectedItem;
            es.InvertExtension = uxInvert.Checked;
            // The form only records the user's choice in StoreInDatabase; acting on it is up to
            // whoever receives the settings.
            es.StoreInDatabase = uxStore.Checked;
            return es;
        }

        private void uxOk_Click(object sender, EventArgs e)
        {
            if (uxPassword.Text.Length != 0) DialogResult = DialogResult.OK;
        }
    }
}
