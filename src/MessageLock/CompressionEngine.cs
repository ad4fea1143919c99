/*
 * CompressFiles zips a list of files through the Xceed zip component and these handlers, and
 * encrypts it as EncryptionSettings says. EncryptFile encrypts an already built zip file with the password and method from EncryptionSettings, and
 * writes a new file whose extension marks the method. It also holds handlers with the Xceed Zip
 * event signatures; these manage a lightweight progress form. progForm is shared state: the status
 * handlers create and show it when needed, and the completion handler closes and disposes it.
 */
using System;
using System.IO;
using MessageLock.Utils;
using MessageLock.Forms;
using MessageLock.Classes.Utility;
using MessageLock.Conveyor;

namespace MessageLock
{
    internal class CompressionEngine
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(CompressionEngine));

        private frmZipProgressLight progForm = null;
        /// <summary>
        /// When false, the status handlers return at once and no progress form is created.
        /// </summary>
        private bool showProgress = true;

        public CompressionEngine()
        {
            
        }

        /// <summary>
        /// Zips files (stored by name) into targetZip, with es's password and method when encrypt
        /// is set, and returns the path of the archive made: MessageLockAES, MessageLockTwoFish and
        /// AES256_ML then replace the zip with its EncryptFile layer. string.Empty on failure.
        /// </summary>
        public string CompressFiles(string[] files, bool encrypt, bool showProgress, EncryptionSettings es, string targetZip)
        {
            Log.Debug("CompressionEngine.CompressFiles");
            this.showProgress = showProgress;
            Interop.XceedZip.XceedZip zip = Helpers.CreateZipObject();
            zip.ZipFilename = targetZip;
            if (encrypt)
                es.SetParametersToZip(zip, targetZip);
            zip.FilesToProcess = string.Join("|", files);
            zip.ProcessCompleted += zip_ProcessCompleted;
            zip.FileStatus += zip_FileStatus;
            zip.Warning += zip_Warning;
            zip.GlobalStatus += zip_GlobalStatus;
            zip.ZipComment += zip_ZipComment;
            Interop.XceedZip.xcdError result = zip.Zip();
            if (result != Interop.XceedZip.xcdError.xcdSuccess)
            {
                Log.Debug("CompressionEngine.CompressFiles: " + targetZip + ": " + result);
                return string.Empty;
            }
            string archive = zip.ZipFilename;
            if (encrypt && (es.Method == EncryptionMethods.MessageLockAES || es.Method == EncryptionMethods.MessageLockTwoFish
                || es.Method == EncryptionMethods.AES256_ML))
            {
                string encrypted = EncryptFile(es, archive);
                Files.Delete(archive);
                archive = encrypted;
            }
            return archive;
        }


        public string EncryptFile(EncryptionSettings e_settings, string zipFileName)
        {
            
            // A missing input file, an empty password or an unknown method returns string.Empty,
            // and no output file is written.
            if (!File.Exists(zipFileName))
            {
                Log.Debug("EncryptFile: cannot open file " + zipFileName);
                return string.Empty;
            }
            if (string.IsNullOrEmpty(e_settings.Password))
            {
                Log.Debug("Attempting to encrypt using empty password!");
                return string.Empty;
            }
            Encryptor encryption = null;
            string ext = string.Empty;
            // The method selects both the cipher and the suffix. MessageLockAES uses AES with
            // ".aes", MessageLockTwoFish uses Twofish with ".twofish", and AES256_ML uses AES with
            // ".ml256". Any other method leaves encryption null.
            if (EncryptionMethods.MessageLockAES == e_settings.Method)
            {
                 encryption = Helpers.CreateEncryptionClass(EncryptionType.AES);
                 ext = ".aes";
            }
            else if (EncryptionMethods.MessageLockTwoFish == e_settings.Method)
            {
                encryption = Helpers.CreateEncryptionClass(EncryptionType.Twofish);
                ext = ".twofish";
            }
            else if (EncryptionMethods.AES256_ML == e_settings.Method) // encrypt with ".ml256"
            {
                encryption = Helpers.CreateEncryptionClass(EncryptionType.AES);
                ext = ".ml256";
            }
            if (null == encryption)
            {
                Log.Debug("EncryptFile: Internal error, cannot encrypt file " + zipFileName);
                return string.Empty;
            }

            // ".zip.ml256" -> ".ml256"; ".eml.zip.aes" -> ".eml.ml256"
            string outputFile = zipFileName;
            // Only AES256_ML drops the last extension first. With MessageLockTwoFish,
            // "mail.eml.zip" becomes "mail.eml.zip.twofish".
            if (EncryptionMethods.AES256_ML == e_settings.Method)
            {
                outputFile = FileNamer.RemoveLastExtension(outputFile);
                
            }
            outputFile += ext;

            // The source zip is not deleted here. The caller receives the new path.
            encryption.Encrypt(zipFileName, outputFile, e_settings.Password);
            return outputFile;
        }

        private void zip_ProcessCompleted(int lFilesTotal, int lFilesProcessed, int lFilesSkipped, int lBytesTotal,
                                int lBytesProcessed, int lBytesSkipped, int lBytesOutput, short nCompressionRatio, Interop.XceedZip.xcdError xResult)
        {
            // Nulling the field after Dispose means the next status event creates a fresh form.
            if (progForm != null)
            {
                progForm.Close();
                progForm.Dispose();
                progForm = null;
            }
        }

        private void zip_FileStatus(string sFilename, int lSize, int lCompressedSize,
                int lBytesProcessed, short nBytesPercent, short nCompressionRatio,bool bFileCompleted)
        {
            if (!showProgress) return;
            // The IsDisposed check also covers a form the user has closed, which is replaced with
            // a new one.
            if (progForm == null || progForm.IsDisposed)
            {
                progForm = new frmZipProgressLight();
                progForm.Show();
            }
            progForm.currentFile = sFilename;
            progForm.currentFileProgress = nBytesPercent;
        }

        private void zip_Warning(string sFilename, Interop.XceedZip.xcdWarning xWarning)
        {
        }

        private void zip_GlobalStatus(int lFilesTotal, int lFilesProcessed, int lFilesSkipped,
                short nFilesPercent, int lBytesTotal, int lBytesProcessed,
                int lBytesSkipped, short nBytesPercent, int lBytesOutput, short nCompressionRatio)
        {
            try
            {
                if (!showProgress) return;
                if (progForm == null || progForm.IsDisposed)
                {
                    progForm = new frmZipProgressLight();
                    progForm.Show();
                }
                // The overall bar follows nFilesPercent, not nBytesPercent.
                progForm.totalProgress = nFilesPercent;
            }
            catch (Exception exc)
            {
                Helpers.ShowException(exc, true);
            }

        }
        private void zip_ZipComment(ref string sComment)
        {
            // Every archive comment is replaced with Const.ZIP_COMMENT.
            sComment = Const.ZIP_COMMENT;
        }
    }
}
