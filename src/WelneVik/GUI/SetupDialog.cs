/*
 * Asks for the Solterex account at start. OK saves the account and logs in; Cancel means "configure later".
 */
using System.Windows.Forms;

namespace WelneVik.GUI
{
    public class SetupDialog : Form
    {
        private Label labelInfo;
        private Label labelUsername;
        private Label labelPassword;
        private TextBox textBoxUsername;
        private TextBox textBoxPassword;
        private Button buttonOK;
        private Button buttonLater;

        public SetupDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The username is trimmed but the password is not, so spaces typed around the password are
        /// kept.
        /// </summary>
        public string Username
        {
            get { return textBoxUsername.Text.Trim(); }
        }

        public string Password
        {
            get { return textBoxPassword.Text; }
        }

        /// <summary>
        /// Configure later, Esc and the close box all give DialogResult.Cancel, so callers can
        /// treat every way out but OK as configure later.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelInfo = new System.Windows.Forms.Label();
            this.labelUsername = new System.Windows.Forms.Label();
            this.labelPassword = new System.Windows.Forms.Label();
            this.textBoxUsername = new System.Windows.Forms.TextBox();
            this.textBoxPassword = new System.Windows.Forms.TextBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonLater = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.labelInfo.Location = new System.Drawing.Point(12, 9);
            this.labelInfo.Size = new System.Drawing.Size(300, 30);
            this.labelInfo.Text = "Enter your Solterex account to send and receive secure messages.";
            this.labelUsername.Location = new System.Drawing.Point(12, 48);
            this.labelUsername.Size = new System.Drawing.Size(80, 20);
            this.labelUsername.Text = "Username:";
            this.textBoxUsername.Location = new System.Drawing.Point(100, 45);
            this.textBoxUsername.Name = "textBoxUsername";
            this.textBoxUsername.Size = new System.Drawing.Size(212, 20);
            this.labelPassword.Location = new System.Drawing.Point(12, 76);
            this.labelPassword.Size = new System.Drawing.Size(80, 20);
            this.labelPassword.Text = "Password:";
            this.textBoxPassword.Location = new System.Drawing.Point(100, 73);
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.Size = new System.Drawing.Size(212, 20);
            this.textBoxPassword.UseSystemPasswordChar = true;
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(132, 108);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.Text = "OK";
            this.buttonLater.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonLater.Location = new System.Drawing.Point(213, 108);
            this.buttonLater.Name = "buttonLater";
            this.buttonLater.Size = new System.Drawing.Size(99, 23);
            this.buttonLater.Text = "Configure later";
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonLater;
            this.ClientSize = new System.Drawing.Size(324, 143);
            this.Controls.AddRange(new Control[] { labelInfo, labelUsername, textBoxUsername, labelPassword, textBoxPassword, buttonOK, buttonLater });
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SetupDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Solterex Setup";
            this.ResumeLayout(false);
        }
    }
}
