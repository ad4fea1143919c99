/*
 * Settings tab that changes the saved settings password. It checks the old password against the
 * saved one, requires the new entry to match its confirmation, then saves the preferences. The
 * old-password box is read-only while no password is saved, so a first password can be set without
 * one.
 */
using System;
using System.Windows.Forms;

namespace MessageLock.Forms.PreferencesTabs
{
    public partial class tabPassword : UserControl
    {
        public tabPassword()
        {
            InitializeComponent();
        }

        private void uxSetPassword_Click(object sender, EventArgs e)
        {
            string confPass = uxConfirmPass.Text;
            string newPass = uxNewPass.Text;
            string oldPass = uxOldPassword.Text;
            // All three boxes blank means nothing was asked for, so no message is shown.
            if (string.IsNullOrEmpty(oldPass) && string.IsNullOrEmpty(newPass) && string.IsNullOrEmpty(confPass))
                return;

            // When no password is saved, any old value passes.
            if (oldPass != Const.preferences.PrefsPassword && !string.IsNullOrEmpty(Const.preferences.PrefsPassword))
            {
                MessageBox.Show("Please, enter correct old password", "MessageLock",
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (newPass != confPass)
            {
                MessageBox.Show("Passwords do not match", "MessageLock",
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            Const.preferences.PrefsPassword = newPass;
            Const.preferences.SavePreferencesAndDataBases();
            MessageBox.Show("Password has been changed", "MessageLock",
                                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            // An empty new and confirm pair with the right old password saves an empty password,
            // which makes the old box read-only again.
            uxOldPassword.ReadOnly = string.IsNullOrEmpty(Const.preferences.PrefsPassword);
            uxOldPassword.Clear();
        }

        private void tabPassword_Load(object sender, EventArgs e)
        {
            if (Const.preferences == null)
                return;

            uxOldPassword.ReadOnly = string.IsNullOrEmpty(Const.preferences.PrefsPassword);
        }
    }
}
