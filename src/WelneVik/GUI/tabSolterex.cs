/*
 * The Solterex Settings page of the encryption preferences: the service account. Save tests the account
 * with the service (ValidateUserEx), stores it and clears "configure later"; a refused account keeps the
 * preferences window open.
 */
using System;
using System.Windows.Forms;
using MessageLock;
using WelneVik.Impl;

namespace WelneVik.GUI
{
    public class tabSolterex : UserControl, IPreferenceTab
    {
        private Label labelUsername;
        private Label labelPassword;
        private TextBox textBoxUsername;
        private TextBox textBoxPassword;
        /// <summary>
        /// Stays false until Load, so Save does nothing for a page that was never shown.
        /// </summary>
        private bool loaded = false;

        public tabSolterex()
        {
            InitializeComponent();
            this.Load += new EventHandler(tabSolterex_Load);
        }

        /// <summary>
        /// Load comes when the page is first shown; only then are the fields filled from the
        /// settings.
        /// </summary>
        void tabSolterex_Load(object sender, EventArgs e)
        {
            loaded = true;
            UpdateUI();
        }

        public void UpdateUI()
        {
            // With no current instance the fields stay as they are.
            if (!loaded || Connect.CurrentInstance == null)
                return;
            textBoxUsername.Text = Connect.CurrentInstance.Settings.SolterexUsername;
            textBoxPassword.Text = Connect.CurrentInstance.Settings.SolterexPassword;
        }

        /// <summary>
        /// Nothing to undo: settings change only in Save.
        /// </summary>
        public void Cancel()
        {
        }

        public void Save(ref bool cancelClosing)
        {
            // A blank username returns at once without a logon, so the stored account and
            // ConfigureLater stay as they were.
            if (!loaded || textBoxUsername.Text.Trim().Length == 0)
                return;
            Settings settings = Connect.CurrentInstance.Settings;
            string status = null, message = null, role = null;
            bool messagingEnabled = false;
            int profileVersion = 0;
            // On refusal the service message is shown and cancelClosing keeps the window open,
            // with no setting changed.
            if (!SolterexUtility.Logon(textBoxUsername.Text.Trim(), textBoxPassword.Text, ref status, ref message, ref role, ref messagingEnabled, ref profileVersion))
            {
                MessageBox.Show(this, message, "Solterex", MessageBoxButtons.OK, MessageBoxIcon.Error);
                cancelClosing = true;
                return;
            }
            // Stored only after a successful logon, together with the role the service returned;
            // the username is read from the box again and trimmed the same way.
            settings.SolterexUsername = textBoxUsername.Text.Trim();
            settings.SolterexPassword = textBoxPassword.Text;
            settings.Role = role;
            settings.ConfigureLater = false;
        }

        private void InitializeComponent()
        {
            this.labelUsername = new System.Windows.Forms.Label();
            this.labelPassword = new System.Windows.Forms.Label();
            this.textBoxUsername = new System.Windows.Forms.TextBox();
            this.textBoxPassword = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            this.labelUsername.Location = new System.Drawing.Point(11, 20);
            this.labelUsername.Size = new System.Drawing.Size(100, 20);
            this.labelUsername.Text = "Username:";
            this.textBoxUsername.Location = new System.Drawing.Point(120, 17);
            this.textBoxUsername.Name = "textBoxUsername";
            this.textBoxUsername.Size = new System.Drawing.Size(250, 20);
            this.labelPassword.Location = new System.Drawing.Point(11, 48);
            this.labelPassword.Size = new System.Drawing.Size(100, 20);
            this.labelPassword.Text = "Password:";
            this.textBoxPassword.Location = new System.Drawing.Point(120, 45);
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.Size = new System.Drawing.Size(250, 20);
            this.textBoxPassword.UseSystemPasswordChar = true;
            this.Controls.AddRange(new Control[] { labelUsername, textBoxUsername, labelPassword, textBoxPassword });
            this.Name = "tabSolterex";
            this.Size = new System.Drawing.Size(662, 256);
            this.ResumeLayout(false);
        }
    }
}
