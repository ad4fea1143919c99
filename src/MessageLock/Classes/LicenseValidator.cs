/*
 * Decides at every start whether this copy is licensed. ValidateLicenseOnStartup runs on the
 * licence worker (no UI): it reads the stored keys and asks the licensing library to validate
 * them; without a valid licence the add-in is in evaluation, which Connect.Evaluation mirrors for
 * the ribbon and the preference pages. ShowLicenseDialogIfNeeded runs on the UI thread once the
 * worker is done: in evaluation it measures the trial with the preferences' trial clock
 * (diffDays, which already answers a clock set back with an expired trial and restarts after an
 * upgrade) and shows the trial countdown while days are left, the expiry notice after.
 */
using System;
using System.Windows.Forms;
using MessageLock.Forms;

namespace MessageLock.Classes
{
    public class LicenseValidator
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(LicenseValidator));

        /// <summary>
        /// Length of the trial in days; the code states none elsewhere.
        /// </summary>
        public const int TrialLengthDays = 30;

        private static readonly LicenseValidator instance = new LicenseValidator();
        public static LicenseValidator Instance
        {
            get { return instance; }
        }

        private bool evaluation = true;
        /// <summary>
        /// True until a valid licence is found.
        /// </summary>
        public bool Evaluation
        {
            get { return evaluation; }
        }

        private int trialDaysLeft = 0;
        /// <summary>
        /// Days left in the trial, as measured by the last ShowLicenseDialogIfNeeded; 0 or less
        /// once it has run out.
        /// </summary>
        public int TrialDaysLeft
        {
            get { return trialDaysLeft; }
        }

        public void ValidateLicenseOnStartup()
        {
            QLM.LicenseValidator qlm = new QLM.LicenseValidator();
            string licenseKey = null;
            string computerID = null;
            bool needsActivation = false;
            string message = string.Empty;
            try
            {
                qlm.QlmLicense.ReadKeys(ref licenseKey, ref computerID);
                evaluation = !qlm.ValidateLicense(licenseKey, null, computerID, ref needsActivation, ref message);
                Log.Debug(string.Format("License: evaluation={0} ({1})", evaluation, message));
            }
            finally
            {
                // A check that throws leaves evaluation on, and the ribbon is told either way.
                Connect.Evaluation = evaluation;
            }
        }

        public void ShowLicenseDialogIfNeeded()
        {
            if (!evaluation)
                return;
            if (Const.preferences == null)
            {
                // The worker can finish while the add-in is still loading (the first-run dialog
                // pumps messages): the trial is measured once the preferences are there.
                EventHandler later = null;
                later = delegate { Application.Idle -= later; ShowLicenseDialogIfNeeded(); };
                Application.Idle += later;
                return;
            }

            trialDaysLeft = TrialLengthDays - Const.preferences.diffDays.Days;
            Log.Debug(string.Format("License: {0} trial days left", trialDaysLeft));
            if (trialDaysLeft > 0)
                frmTrialTimer.ShowDlg();
            else
                frmTrialExpired.ShowExpiredDialog();
        }
    }
}
