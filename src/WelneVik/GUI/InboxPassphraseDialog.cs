/*
 * Asks for the inbox passphrase of an account whose profile still has one, to upgrade the account.
 */
using System.Windows.Forms;

namespace WelneVik.GUI
{
    public class InboxPassphraseDialog : Form
    {
        private Label labelInfo;
        private TextBox textBoxPassphrase;
        private Button buttonOK;
        private Button buttonCancel;

        public InboxPassphraseDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Read after ShowDialog returns OK; the text comes back untrimmed.
        /// </summary>
        public string InboxPassphrase
        {
            get { return textBoxPassphrase.Text; }
        }

        /// <summary>
        /// OK and Cancel close the dialog through their DialogResult values, and Enter and Esc
        /// press them.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelInfo = new System.Windows.Forms.Label();
            this.textBoxPassphrase = new System.Windows.Forms.TextBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.labelInfo.Location = new System.Drawing.Point(12, 9);
            this.labelInfo.Size = new System.Drawing.Size(300, 30);
            this.labelInfo.Text = "Your account can be upgraded. Enter your inbox passphrase to remove it from your profile.";
            this.textBoxPassphrase.Location = new System.Drawing.Point(12, 45);
            this.textBoxPassphrase.Name = "textBoxPassphrase";
            this.textBoxPassphrase.Size = new System.Drawing.Size(300, 20);
            this.textBoxPassphrase.UseSystemPasswordChar = true;
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(156, 76);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.Text = "OK";
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(237, 76);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.Text = "Cancel";
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(324, 111);
            this.Controls.AddRange(new Control[] { labelInfo, textBoxPassphrase, buttonOK, buttonCancel });
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InboxPassphraseDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Inbox Passphrase";
            this.ResumeLayout(false);
        }
    }
}
