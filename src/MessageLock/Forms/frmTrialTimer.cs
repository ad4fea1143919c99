/*
 * Modal trial reminder that cannot be dismissed until a short countdown runs out. ShowDlg turns
 * the days value into a length in seconds, and the constructor turns that into timer ticks. Each
 * tick lowers the count until the form closes itself, and the closing handler refuses any other
 * close while counting. Enter Key pauses the count and opens the preferences, then closes the
 * reminder if the product is no longer in evaluation.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using MessageLock.Classes;

namespace MessageLock.Forms
{
    public partial class frmTrialTimer : Form
    {
        private const int TicksPerSecond = 10;
        private enum States { Count, Wait }

        public static void ShowDlg()
        {
            int timeVal = Const.preferences.diffDays.Days;

            timeVal *= 1; // timer delay is 1 day for 1 second

            // Clamps the length to 3 through TicksPerSecond seconds: 1 day gives 3 seconds, 7 days
            // give 7, and 20 days give 10.
            if (timeVal <= 3)   // min time shows is 3 sec
                timeVal = 3;
            if (TicksPerSecond < timeVal)  // max time shows is TicksPerSecond sec
                timeVal = TicksPerSecond;

            using (frmTrialTimer frmTrTimer = new frmTrialTimer(timeVal))
                frmTrTimer.ShowDialog();
        }

        private int countDown = 0;
        private States state = States.Count;

        public frmTrialTimer(int timeValue)
        {
            // The timer keeps its default 100 ms interval, so ten ticks make a second, and 7
            // seconds become 70 ticks.
            countDown = timeValue * TicksPerSecond;

            InitializeComponent();

            uxProgress.Maximum = countDown;
            uxProgress.Value = countDown;
        }

        private void frmTrialTimer_Load(object sender, EventArgs e)
        {
            int daysLeft = LicenseValidator.Instance.TrialDaysLeft;
            uxLabel.Text = string.Format(Resources.strTrialDaysLeft, Environment.NewLine);
        }

        private void linkLabel1_Click(object sender, EventArgs e)
        {
            Process.Start("http://www.vendor.example");
        }

        private void timer1_Tick(object sender, EventArgs e)
        {

            countDown--;
            // Closing here goes through because the closing handler only cancels while the count
            // is above 1.
            if (countDown <= 1)
            {
                timer1.Stop();
                Close();
            }
            else
            {
                uxProgress.Value = countDown;
                // Integer division rounds down, so 55 ticks show as "5 sec.".
                uxTimeLeftIndicator.Text = string.Format("{0} sec.", countDown / TicksPerSecond);
            }
        }

        private void uxBuy_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start("http://www.vendor.example");
        }

        private void uxExlamanation_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.DrawIcon(SystemIcons.Exclamation, 0, 0);
        }

        private void frmTrialTimer_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (countDown > 1 && state == States.Count)
            {
                e.Cancel = true;
            }
        }

        private void uxEnterKey_Click(object sender, EventArgs e)
        {
            timer1.Enabled = false;
            // The Wait state lets the license check below close the form even though the count has
            // not run out.
            state = States.Wait;
            Hide();

            if (frmPreferencesOutlook.prefForm != null)
            {
                frmPreferencesOutlook.prefForm.ShowDialog();
            }
            else
            {

                using (frmPreferencesOutlook prefs = new frmPreferencesOutlook())
                    prefs.ShowDialog();
            }
            Show();
            if (!LicenseValidator.Instance.Evaluation)
            {
                Close();
            }
            state = States.Count;
            timer1.Enabled = true;
        }
    }
}
