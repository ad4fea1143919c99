/*
 * The entry point of DecompressionEngine: DecompressFiles opens an attachment archive into a new
 * temporary folder through the Xceed zip component and the handlers of the other part, after
 * taking off a .piz inversion and an .aes, .ml256 or .twofish layer. IsZipEncrypted lists a zip.
 */
using System.IO;
using Interop.XceedZip;
using MessageLock.Utils;
using MessageLock.Classes.Utility;

namespace MessageLock
{
    public partial class DecompressionEngine
    {
        /// <summary>
        /// Returns the folder holding the archive's files (MessageLockInfo.txt left out), or null
        /// when nothing could be opened. file is renamed from .piz to .zip and, once an outer layer
        /// is decrypted, names the decrypted zip. Passwords come from counterpartAddr's entry or a
        /// prompt; a cancelled first prompt passes BaseMailItem.CancelPassException on, and so does
        /// a cancelled retry after a wrong password, once the unzip is aborted.
        /// </summary>
        public string DecompressFiles(ref string file, string counterpartAddr, bool multipleRecipients, bool showProgress, EmailDirection dir)
        {
            Log.Debug("DecompressionEngine.DecompressFiles");
            sender = counterpartAddr;
            m_multiple = multipleRecipients;
            m_direction = dir;
            progressVisible = showProgress;

            file = Files.NormalizeExtension(file);
            string ext = Path.GetExtension(file).ToLower();
            if (ext == ".aes" || ext == ".ml256" || ext == ".twofish")
            {
                string decrypted = DecryptFile(file, counterpartAddr, false, ext == ".twofish" ? EncryptionType.Twofish : EncryptionType.AES);
                if (string.IsNullOrEmpty(decrypted)) return null;
                file = decrypted;
            }

            currentZip = Helpers.CreateZipObject();
            currentZip.ZipFilename = file;
            bool skipFile = false;
            // The prompt is a decryption prompt whatever the table direction is.
            SetZipEncryptionParameters(ref currentZip, ref skipFile, counterpartAddr, multipleRecipients, dir, EmailDirection.Inbound);
            if (skipFile) return null;

            string folder = Files.CreateTempFolder();
            currentZip.UnzipToFolder = folder;
            currentZip.FileStatus += zip_FileStatus;
            currentZip.Warning += zip_Warning;
            currentZip.GlobalStatus += zip_GlobalStatus;
            currentZip.InvalidPassword += zip_InvalidPassword;
            currentZip.UnzipPreprocessingFile += zip_UnzipPreprocessingFile;
            xcdError result = currentZip.Unzip();
            if (progForm != null)
            {
                progForm.Close();
                progForm.Dispose();
                progForm = null;
            }
            if (result != xcdError.xcdSuccess)
            {
                Log.Debug("DecompressionEngine.DecompressFiles: " + file + ": " + result);
                Files.DeleteTempFolder(folder);
                if (result == xcdError.xcdErrorUserAbort) throw new BaseMailItem.CancelPassException();
                return null;
            }
            // The information file of a whole-message archive is not part of the message.
            string infoFile = Path.Combine(folder, "MessageLockInfo.txt");
            if (File.Exists(infoFile)) Files.Delete(infoFile);
            return folder;
        }

        /// <summary>
        /// True when any entry of the zip is encrypted.
        /// </summary>
        internal static bool IsZipEncrypted(XceedZip zip)
        {
            bool encrypted = false;
            zip.ListingFile += (name, comment, size, csize, ratio, attributes, crc, modified, accessed, created, method, bEncrypted,
                                disk, excluded, reason) => encrypted |= bEncrypted;
            zip.ListZipContents();
            return encrypted;
        }
    }
}
