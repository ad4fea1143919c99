/*
 * Decrypts encrypted attachment files with the password found for the sender. It also holds Xceed
 * Zip handlers that supply passwords, ask for a new one after a wrong password, and show a
 * progress form. Shared fields tie these together. SetZipEncryptionParameters sets decrypting,
 * which selects the progress header text. zip_InvalidPassword reads sender, m_direction and
 * m_multiple for its lookup and uses currentZip to abort. The zip's EncryptionPassword is given to
 * every encrypted entry.
 */
using System;
using System.Windows.Forms;
using System.IO;
using MessageLock.Utils;
using log4net;
using MessageLock.Forms;
using MessageLock.Classes.Utility;
using MessageLock.Conveyor;

namespace MessageLock
{
    public partial class DecompressionEngine
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(DecompressionEngine));

        private bool m_multiple;
        private string sender;
        private EmailDirection m_direction;
        private frmOperationProgressLight progForm = null;
        private bool decrypting = false;
        private bool progressVisible = true;
        private Interop.XceedZip.XceedZip currentZip = null;
        internal DecompressionEngine()
        {
            System.Diagnostics.Debug.WriteLine("DecompressionEngine.DecompressionEngine");
        }

        private void zip_FileStatus(string sFilename, int lSize, int lCompressedSize,
               int lBytesProcessed, short nBytesPercent, short nCompressionRatio, bool bFileCompleted)
        {

        }

        public string DecryptFile(string encryptedFileName, string senderAddress, 
                                bool sendingEncryptedMessage, EncryptionType type)
        {
            Log.Debug("DecompressionEngine.DecryptFile");

            try
            {
                // The lookup is inbound, for a single recipient, not a send operation, with the UI
                // direction unknown. Null settings or an empty password return string.Empty before
                // any file is touched, and so does a wrong password.
                EncryptionSettings settings = Password.GetEncryptionSettings(
                            senderAddress,  //senderAddress
                            EmailDirection.Inbound,  // dbDirection
                            false, // multipleRecipients
                            false, // Send Operation
                            EmailDirection.Unknown);
                if (settings == null) return string.Empty;
                if (string.IsNullOrEmpty(settings.Password)) return string.Empty;

                Encryptor encryption = Helpers.CreateEncryptionClass(type);
                
                if (null ==  encryption) return string.Empty;

                // Matching is case-insensitive. For example, "msg.eml.ML256" becomes
                // "msg.eml.zip", while "data.zip.aes" becomes "data.zip".
                string decryptedFileName = FileNamer.RemoveLastExtension(encryptedFileName);
                if (encryptedFileName.ToLower().EndsWith(".ml256"))
                {
                    decryptedFileName += ".zip";
                }
                if (!encryption.Decrypt(encryptedFileName, decryptedFileName, settings.Password)) return string.Empty;

                try
                {
                    // The encrypted input is removed after decryption. An IOException from that
                    // delete is ignored, so the decrypted path is still returned.
                    Files.Delete(encryptedFileName);
                }
                catch (IOException)
                { }

                return decryptedFileName;
            }
            catch (System.Runtime.InteropServices.COMException comExc)
            {
                // Only a COMException is shown in a message box and turned into string.Empty;
                // other exceptions reach the caller.
                MessageBox.Show(comExc.ToString());
                return string.Empty;
            }
        }

        private void SetZipEncryptionParameters(ref Interop.XceedZip.XceedZip zip, ref bool skipFile, string senderAddress, 
                                    bool multipleRecipients, EmailDirection dbDirection,
                                    EmailDirection uiDirection)
        {
            Log.Debug("DecompressionEngine.SetZipEncryptionParameters");
            const bool IS_SEND_OPERATION = false;
            string password = string.Empty;
            // Unencrypted archives are left untouched. If the lookup returns null, skipFile and
            // the zip are not changed. An empty password sets skipFile. A non-empty password is
            // set on the zip, and decrypting switches the header to decryption text.
            if (IsZipEncrypted(zip))
            {
                EncryptionSettings settings = Password.GetEncryptionSettings(senderAddress, dbDirection, multipleRecipients,
                                                                    IS_SEND_OPERATION, uiDirection);
                if (settings == null) return;

                password = settings.Password;
                if (string.IsNullOrEmpty(password))
                {
                    skipFile = true;
                }
                else
                {
                    zip.EncryptionPassword = password;
                    decrypting = true;
                }
            }
        }

        private void zip_Warning(string sFilename, Interop.XceedZip.xcdWarning xWarning)
        {
        }

        private void zip_GlobalStatus(int lFilesTotal, int lFilesProcessed, int lFilesSkipped,
                short nFilesPercent, int lBytesTotal, int lBytesProcessed,
                int lBytesSkipped, short nBytesPercent, int lBytesOutput, short nCompressionRatio)
        {
            Log.Debug("DecompressionEngine.zip_GlobalStatus");

        try
            {


            if (progressVisible)
            {
                if (progForm == null || progForm.IsDisposed)
                    progForm = new frmOperationProgressLight();

                // The processed count and the total are formatted into the status text; for
                // example, 3 and 10 fill strProcessingItem as "3" and "10".
                string statusTxt = string.Format(Resources.strProcessingItem, lFilesProcessed.ToString(), lFilesTotal.ToString());
                string headerText;
                if (decrypting)
                {
                    headerText = Resources.DECRYPTION_HEADER_TEXT;
                }
                else
                {
                    headerText = Resources.DECOMPRESSION_HEADER_TEXT;
                }
                progForm.UpdateProgressForm(headerText, statusTxt, nFilesPercent);
                progForm.Refresh();
            }
            
            }
            catch (Exception exc)
            {
                
                Helpers.ShowException(exc, true);
                
            }
            finally
            {
                // This runs even after an exception. Once nFilesPercent reaches 100 the form is
                // closed and disposed, so the next status event creates a new one.
                if (nFilesPercent == 100 && progForm != null)
                {
                    try
                    {
                        progForm.Close();
                        progForm.Dispose();
                        progForm = null;
                    }
                    catch
                    { }
                }
            }
        }

        private void zip_InvalidPassword(string sFilename, ref string sNewPassword, ref bool bRetry)
        {
            
            EncryptionSettings settings = null;

            try
            {
                // The lookup is made as a send operation with an inbound UI direction. Either
                // cancel exception turns off retrying and aborts currentZip. Any other exception
                // propagates.
                settings = Password.GetEncryptionSettings(sender, m_direction, m_multiple, true, EmailDirection.Inbound);
            }
            catch (BaseMailItem.CancelPassException)
            {
                bRetry = false;
                currentZip.Abort = true;

            }
            catch (BaseMailItem.CancelSendException)
            {
                bRetry = false;
                currentZip.Abort = true;
            }

            // Only a non-empty password triggers a retry with that password. Otherwise bRetry
            // keeps whatever value it already had.
            if (settings != null)
                if (!string.IsNullOrEmpty(settings.Password))
                {
                    sNewPassword = settings.Password;
                    bRetry = true;
                }
        }

        private void zip_UnzipPreprocessingFile(string sFilename, string sComment, ref string sDestFilename,
                int lSize, int lCompressedSize, ref Interop.XceedZip.xcdFileAttributes xAttributes, int lCRC,
                ref DateTime dtLastModified, ref DateTime dtLastAccessed, ref DateTime dtCreated,
                Interop.XceedZip.xcdCompressionMethod xMethod, bool bEncrypted, ref string sPassword,
                int lDiskNumber, ref bool bExcluded, Interop.XceedZip.xcdSkippingReason xReason,
                bool bExisting, ref Interop.XceedZip.xcdUnzipDestination xDestination)
        {
            // Encrypted entries always receive the archive's password, the one
            // SetZipEncryptionParameters set, and unencrypted entries are left as they are.
            if (bEncrypted)
                sPassword = currentZip.EncryptionPassword;

            return;
        }

    }
}
