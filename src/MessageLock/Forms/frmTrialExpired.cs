/*
 * Modal notice that the trial has ended, with an error icon, a Register button that opens the
 * preferences and a Cancel button. The form has no control box, so those two buttons are the only
 * ways to close it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MessageLock.Forms
{
    public partial class frmTrialExpired : Form
    {
        public static void ShowExpiredDialog()
        {
            using (frmTrialExpired frmTrExp = new frmTrialExpired())
            {
                frmTrExp.ShowDialog();
            }
        }

        public frmTrialExpired()
        {
            InitializeComponent();
            // Replaces the designer text so the label reads as two lines: thanks first, then the
            // expiry notice.
            uxTrialExpired.Text = string.Format("Thank you for evaluating MessageLock.{0}Your MessageLock Trial is complete.", Environment.NewLine);
        }

        private void frmTrialExpired_Load(object sender, EventArgs e)
        {

        }

        private void pictureBox1_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.DrawIcon(SystemIcons.Error, 0, 0);
        }

        private void uxCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
        }

        private void uxRegister_Click(object sender, EventArgs e)
        {
            frmPreferencesOutlook.PrefsShowThread();
            Close();
        }
    }
}
