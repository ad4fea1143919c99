/*
 * Builds the file name of an outgoing archive. CreateCompressedFileName picks a builder from the
 * naming method set in the preferences, unless a self-extracting name is asked for. Each builder
 * catches its own exceptions, logs them and shows them through Helpers.ShowException, and then
 * returns an empty string, so callers get "" rather than an exception when naming fails.
 */
using System;
using System.Text;

using MessageLock.Classes.Utility;
using MessageLock.Utils;

namespace MessageLock
{
    internal static class FileNamer
    {
        internal static string CreateCompressedFileName(string subject, string address, string extension, bool isSFX, string senderaddr)
        {
            try
            {
                // The self-extracting case overrides the preference: the template is filled with
                // the sender address, and the extension argument is not used.
                if (isSFX)
                {
                    return String.Format(Const.sfxNamingTemplate, senderaddr);
                }

                if (Const.preferences.CompressedFileNamingMethod == CompressedFileNamingMethods.DateTimeStamp)
                {
                    return CreateFileNameWithTimeStamp(extension);
                }
                else if (Const.preferences.CompressedFileNamingMethod == CompressedFileNamingMethods.RecipientAndSubject)
                {
                    return CreateFileNameWithMail(subject, address, extension);
                }
                else if (Const.preferences.CompressedFileNamingMethod == CompressedFileNamingMethods.RandomString)
                {
                    return CreateFileNameWithRandomString(extension);
                }
                else
                {
                    // Any method value other than the three above falls back to the fixed name.
                    return CreateFileNameWithStaticString();
                }
            }
            catch (Exception exception)
            {
                Helpers.ShowException(exception, true);
                return String.Empty;
            }
        }

        internal static string CreateFileNameWithTimeStamp(string extension)
        {
            try
            {
                DateTime dateTimeStamp = DateTime.Now;
                StringBuilder fileName = new StringBuilder();

                // DateTime.Now is already local, so ToLocalTime leaves it as it is. The text
                // follows the current culture's format, and only dots, colons and slashes (turned
                // into hyphens) and spaces (turned into underscores) are replaced; any other
                // separator a culture uses stays in the name.
                fileName.Append(dateTimeStamp.ToLocalTime().ToString());
                fileName.Replace(".", "-");
                fileName.Replace(" ", "_");
                fileName.Replace(":", "-");
                fileName.Replace("/", "-");
                fileName.Append(extension);
                return fileName.ToString();
            }
            catch (Exception exception)
            {
                Helpers.ShowException(exception, true);
                return String.Empty;
            }
        }

        internal static string CreateFileNameWithMail(string subject, string address, string extension)
        {
            try
            {
                DateTime dateTimeStamp = DateTime.Now;
                StringBuilder fileName = new StringBuilder();
                fileName.Append(address);
                fileName.Append("-");
                if (String.IsNullOrEmpty(subject))
                {
                    fileName.Append("nosubject");
                }
                else
                {
                    fileName.Append(subject);
                }
                fileName.Append(extension);

                // Invalid characters are replaced across the whole name, including the address
                // part and the extension.
                return(Files.replaceInvalidCharsInFile( fileName.ToString()));
            }
            catch (Exception exception)
            {
                Helpers.ShowException(exception, true);
                return String.Empty;
            }
        }

        internal static string CreateFileNameWithRandomString(string extension)
        {

            try
            {
                // PWGenerator settings are static and shared, so they are set again on every call
                // before 24 characters of letters and digits are generated.
                StringBuilder rfileName = new StringBuilder();
                // Create the password generator and configure its settings
                PWGenerator.IncludeLowerCase = true;      // Use lowercase characters
                PWGenerator.IncludeNumbers = true;        // Use numbers
                PWGenerator.IncludeUpperCase = true;      // Use uppercase characters
                PWGenerator.IncludeSpecialChars = false;  // Not special characters
                rfileName.Append(PWGenerator.Generate(24));
                rfileName.Append(extension);
                return rfileName.ToString();
            }
            catch (Exception exception)
            {
                Helpers.ShowException(exception, true);
                return String.Empty;
            }
        }

        internal static string CreateFileNameWithStaticString()
        {
            try
            {
                StringBuilder fileName = new StringBuilder();
                fileName.Append(Const.preferences.StaticFileName);
                // This name always ends in ".zip", unlike the other builders, which use the
                // caller's extension.
                fileName.Append(".zip");
                return fileName.ToString();
            }
            catch (Exception exception)
            {
                Helpers.ShowException(exception, true);
                return String.Empty;
            }
        }

        /// <summary>
        /// Cuts at the last dot, so "a.b.zip" gives "a.b". The path must contain a dot, or
        /// LastIndexOf returns −1 and Substring throws.
        /// </summary>
        internal static string RemoveLastExtension(string filepath)
        {
            return filepath.Substring(0, filepath.LastIndexOf("."));
        }
    }

}
