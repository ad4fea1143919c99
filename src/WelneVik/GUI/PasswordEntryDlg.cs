/*
 * Asks for the password of a secure message to recipients that have no messaging enabled, or for an
 * invitation to be sent to them instead.
 */
using System.Windows.Forms;

namespace WelneVik.GUI
{
    public class PasswordEntryDlg : Form
    {
        private Label labelInfo;
        private TextBox textBoxPassword;
        private CheckBox checkBoxInvite;
        private Button buttonOK;
        private Button buttonCancel;

        public PasswordEntryDlg()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Both values stay readable whichever button closed the dialog, so callers check
        /// DialogResult first.
        /// </summary>
        public string Password
        {
            get { return textBoxPassword.Text; }
        }

        public bool Invite
        {
            get { return checkBoxInvite.Checked; }
        }

        /// <summary>
        /// Resets both inputs so one instance can be shown again for another message without the
        /// last password or invite choice.
        /// </summary>
        public void Clear()
        {
            textBoxPassword.Text = string.Empty;
            checkBoxInvite.Checked = false;
        }

        /// <summary>
        /// Enter presses OK and Esc presses Cancel, each closing the dialog with its DialogResult.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelInfo = new System.Windows.Forms.Label();
            this.textBoxPassword = new System.Windows.Forms.TextBox();
            this.checkBoxInvite = new System.Windows.Forms.CheckBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.labelInfo.Location = new System.Drawing.Point(12, 9);
            this.labelInfo.Size = new System.Drawing.Size(300, 30);
            this.labelInfo.Text = "Enter the password the recipients will need to open this message.";
            this.textBoxPassword.Location = new System.Drawing.Point(12, 45);
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.Size = new System.Drawing.Size(300, 20);
            this.textBoxPassword.UseSystemPasswordChar = true;
            this.checkBoxInvite.Location = new System.Drawing.Point(12, 72);
            this.checkBoxInvite.Name = "checkBoxInvite";
            this.checkBoxInvite.Size = new System.Drawing.Size(300, 20);
            this.checkBoxInvite.Text = "Invite the recipients to Solterex";
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(156, 100);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.Text = "OK";
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(237, 100);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.Text = "Cancel";
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(324, 135);
            this.Controls.AddRange(new Control[] { labelInfo, textBoxPassword, checkBoxInvite, buttonOK, buttonCancel });
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PasswordEntryDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Message Password";
            this.ResumeLayout(false);
        }
    }
}
