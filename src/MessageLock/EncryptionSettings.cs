/*
 * Carries the password and encryption method for protecting a message and applies them to an Xceed
 * zip component. SetParametersToZip uses Method to choose AES strength or traditional zip
 * encryption and sets the archive file name. AES256_EXE also makes the archive a self-extracting
 * executable when the SFX module file exists; without that file, it falls back to a plain AES-256
 * zip.
 */
using System;

using Interop.XceedZip;
using MessageLock.Utils;
using System.IO;

namespace MessageLock
{
    public class EncryptionSettings
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(
                System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The starting method is read from Const.preferences.DefaultEncryptionMethod when the
        /// object is created. IsSFX is not derived from it, so IsSFX starts false even if that
        /// default is AES256_EXE.
        /// </summary>
        private EncryptionMethods m_encryption_method = Const.preferences.DefaultEncryptionMethod;
        private string m_password;
        private MessageType m_msg_type = MessageType.MSG;
        private bool m_store_in_db = true;
        private bool m_invert_extension = false;
        private bool m_is_sfx = false ;

        public string Password 
        {
            get{return m_password;}
            set{m_password = value;}
        }
        public EncryptionMethods Method
        {
            get {return m_encryption_method;}
            set 
            {
                m_encryption_method = value;
                // IsSFX follows only this setter; setting any other method clears it.
                IsSFX = value == EncryptionMethods.AES256_EXE;
            } 
        }

        public bool InvertExtension
        {
            get{return m_invert_extension;}
            set{m_invert_extension = value;}
        }

        public MessageType MessageType
        {
            get {return m_msg_type;}
            set { m_msg_type = value; }
        }

        public bool StoreInDatabase
        {
            get {return m_store_in_db;}
            set { m_store_in_db = value;}
        }


        /// <summary>
        /// Must run before the zip writes anything, since it sets the target file name as well as
        /// the encryption settings.
        /// </summary>
        public void SetParametersToZip(XceedZip zip, string zipFileName)
        {
            // AES128 and AES256 differ only in EncryptionStrength.
            if (m_encryption_method == EncryptionMethods.AES128)
            {
                zip.EncryptionMethod = Interop.XceedZip.xcdEncryptionMethod.xcdEncryptionAES;
                zip.EncryptionStrength = 128;
                zip.ZipFilename = zipFileName;
                zip.EncryptionPassword = m_password;
            }
            else if (m_encryption_method == EncryptionMethods.AES256)
            {
                zip.EncryptionMethod = Interop.XceedZip.xcdEncryptionMethod.xcdEncryptionAES;
                zip.EncryptionStrength = 256;
                zip.ZipFilename = zipFileName;
                zip.EncryptionPassword = m_password;
            }
            else if (m_encryption_method == EncryptionMethods.Zip2Compatible)
            {
                zip.EncryptionMethod = Interop.XceedZip.xcdEncryptionMethod.xcdEncryptionTraditional;
                zip.ZipFilename = zipFileName;
                zip.EncryptionPassword = m_password;
            }
            else if (m_encryption_method == EncryptionMethods.AES256_EXE)
            {
                zip.EncryptionMethod = xcdEncryptionMethod.xcdEncryptionAES;
                zip.EncryptionStrength = 256;
                // Compression is turned off for the self-extracting form.
                zip.CompressionMethod = xcdCompressionMethod.xcdCompressionNone;
                string SFXBinFile = Path.Combine(Paths.CommonSyvonixFolder, "xcdsfx32.bin");
                string IconFile = Path.Combine(Paths.ExecutableFolder, "Envelope32.ico");
                zip.EncryptionPassword = m_password;
                if (File.Exists(SFXBinFile))
                {
                    // Only the extension changes; C:\out\mail.zip becomes C:\out\mail.exe.
                    zip.ZipFilename = Path.ChangeExtension(zipFileName, ".exe");
                    zip.SfxBinaryModule = SFXBinFile;
                    zip.SfxIconFilename = IconFile;
                    zip.set_SfxStrings(xcdSfxStrings.xcdSfxCaption, "MessageLock Self-Extractor");
                    zip.set_SfxMessages(xcdSfxMessages.xcdSfxMessage1, "MessageLock File Extractor/Decryptor. This program will decompress and decrypt the files contained within, and will copy them to a location that you select. If the files were encrypted, you will be prompted for a password.");
                    zip.set_SfxMessages(xcdSfxMessages.xcdSfxMessage3, "Select the location where the files will be placed.");
                    zip.SfxExecuteAfter = "explorer.exe|%d";
                }
                else
                {
                    Log.Debug("Cannot find sfx bin file");
                    zip.ZipFilename = zipFileName;
                    // Falls back to a plain AES-256 zip, which is not self-extracting.
                    m_encryption_method = EncryptionMethods.AES256;
                    IsSFX = false;
                    zip.EncryptionMethod = xcdEncryptionMethod.xcdEncryptionAES;
                    zip.EncryptionStrength = 256;
                    zip.CompressionMethod = xcdCompressionMethod.xcdDeflated;
                }
            }
            else
            {
                // Any other method only sets the file name and leaves the zip's encryption
                // settings unchanged.
                zip.ZipFilename = zipFileName;
            }
        }

        public bool IsSFX
        {
            get { return m_is_sfx; }
            set { m_is_sfx = value; }
        }
    }
}
