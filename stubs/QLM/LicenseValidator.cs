/*
 * Stands in for QLM.LicenseValidator, the wrapper class QLM generates into a protected product:
 * it reads the stored keys and validates them through QlmLicenseLib. Like the library stand-in,
 * it never finds a valid licence.
 */
using QlmLicenseLib;

namespace QLM
{
    public class LicenseValidator
    {
        private readonly QlmLicense license = new QlmLicense();

        public QlmLicense QlmLicense
        {
            get { return license; }
        }

        /// <summary>
        /// Returns true only for a valid licence; errorMsg gets the library's answer.
        /// </summary>
        public bool ValidateLicense(string licenseKey, string computerKey, string computerID, ref bool needsActivation, ref string errorMsg)
        {
            ELicenseStatus status = license.ValidateLicense(string.IsNullOrEmpty(computerKey) ? licenseKey : computerKey, computerID, out errorMsg);
            needsActivation = (status & ELicenseStatus.EKeyNeedsActivation) != 0;
            return (status & (ELicenseStatus.EKeyPermanent | ELicenseStatus.EKeyDemo)) != 0;
        }

        public void DeleteKeys()
        {
            license.DeleteKeys();
        }
    }
}
