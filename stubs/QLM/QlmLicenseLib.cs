/*
 * Stands in for QlmLicenseLib, the licensing library of Quick License Manager (QLM): licence
 * status, key store options, the parsed server answer and the QlmLicense calls the add-in makes.
 * No licence server exists here, so this stand-in never grants a licence, whatever key, computer
 * or date it is given, and says so in the status and message it returns.
 */
using System;
using System.IO;
using System.Xml.Linq;

namespace QlmLicenseLib
{
    [Flags]
    public enum ELicenseStatus
    {
        EKeyInvalid = 1,
        EKeyDemo = 2,
        EKeyPermanent = 4,
        EKeyExpired = 8,
        EKeyNeedsActivation = 16
    }

    public enum EStoreKeysTo { Registry, File }

    public enum EStoreKeysOptions { KeyStoreUserPath = 1, KeyStoreAssemblyPath = 2, KeyStoreCommonPath = 3 }

    public interface ILicenseInfo
    {
        string ErrorMessage { get; set; }
        string InfoMessage { get; set; }
    }

    public class LicenseInfo : ILicenseInfo
    {
        public string ErrorMessage { get; set; }
        public string InfoMessage { get; set; }
    }

    public class QlmLicense
    {
        public const string Refusal = "No licence was granted: this build has no licence server, so every key is refused.";

        /// <summary>
        /// Keys live in a file beside the library (KeyStoreAssemblyPath): the key on the first
        /// line, the computer ID on the second. Only an activation would write it, and none
        /// succeeds here.
        /// </summary>
        public static string KeysFile
        {
            get { return Path.Combine(Path.GetDirectoryName(typeof(QlmLicense).Assembly.Location), "QlmKeys.txt"); }
        }

        public bool ReadKeys(ref string licenseKey, ref string computerID)
        {
            if (!File.Exists(KeysFile))
                return false;
            string[] lines = File.ReadAllLines(KeysFile);
            licenseKey = lines.Length > 0 ? lines[0] : null;
            computerID = lines.Length > 1 ? lines[1] : null;
            return !string.IsNullOrEmpty(licenseKey);
        }

        public void DeleteKeys()
        {
            File.Delete(KeysFile);
        }

        /// <summary>
        /// Checks a key for this computer: always EKeyInvalid, with the reason in message.
        /// </summary>
        public ELicenseStatus ValidateLicense(string licenseKey, string computerID, out string message)
        {
            message = string.IsNullOrEmpty(licenseKey)
                ? "No license key is stored. " + Refusal
                : string.Format("License key {0} is not valid. {1}", licenseKey, Refusal);
            return ELicenseStatus.EKeyInvalid;
        }

        /// <summary>
        /// Nothing was ever activated, so there is nothing to release; the answer says so in the
        /// server's result format that ParseResults reads.
        /// </summary>
        public void ReleaseLicense(string webServiceUrl, string licenseKey, string computerName, out string result)
        {
            result = new XElement("result",
                new XElement("error", string.Format("License key {0} holds no activation on {1} at {2}.", licenseKey, computerName, webServiceUrl)),
                new XElement("info", Refusal)).ToString();
        }

        public bool ParseResults(string result, ref ILicenseInfo licenseInfo, ref string parsed)
        {
            XElement root = XElement.Parse(result);
            licenseInfo.ErrorMessage = (string)root.Element("error");
            licenseInfo.InfoMessage = (string)root.Element("info");
            parsed = root.Value;
            return string.IsNullOrEmpty(licenseInfo.ErrorMessage);
        }
    }
}
