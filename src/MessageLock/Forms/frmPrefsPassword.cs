/*
 * Shows a modal prompt for the settings password and returns what was typed. OK and the Return key
 * run the same check. A blank entry leaves the dialog open, and an accepted one also records
 * whether to keep the password for the session.
 */
using System;
using System.Windows.Forms;
using MessageLock.Utils;

namespace MessageLock.Forms
{
    public partial class frmPrefsPassword : Form
    {
        private string pass = null;

        /// <summary>
        /// Returns null when the dialog is cancelled or closed before a non-blank password is
        /// accepted.
        /// </summary>
        public static string AskPassword()
        {
            using (frmPrefsPassword frmPP = new frmPrefsPassword())
            {
                frmPP.ShowDialog();
                return frmPP.pass;
            }

        }

        public frmPrefsPassword()
        {
            InitializeComponent();
        }

        private void frmPrefsPassword_Load(object sender, EventArgs e)
        {
        }

        private void uxCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void uxOk_Click(object sender, EventArgs e)
        {
            EnterPass();
        }

        private void EnterPass()
        {
            string tempPass = uxPassword.Text.Trim();
            // Whitespace-only input trims to empty, so nothing is stored and the form stays open.
            if (string.IsNullOrEmpty(tempPass))
            {
                return;
            }
            pass = tempPass;
            Password.StorePassword = uxStore.Checked;
            Close();
        }

        private void uxPassword_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Return)
                EnterPass();
        }
    }
}
