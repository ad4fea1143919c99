/*
 * Shared helpers for the add-in. They log an exception together with the build and host versions
 * and can show it in an error form. They pick an AES or Twofish encryptor built for the process's
 * bitness and create a licensed zip object. They also open the help file, make a window topmost,
 * check an item's type and return the assembly's folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Reflection;
using Microsoft.Win32;
using System.Security.Principal;

using MessageLock.Forms;
using MessageLock.Conveyor;

using log4net;
using MessageLock.Utils;
using System.Text;


namespace MessageLock.Classes.Utility
{
    public class Helpers
    {
        internal const int SWP_NOSIZE = 1;
        internal const int SWP_NOMOVE = 2;
        internal const int SWP_NOACTIVATE = 0x10;
        internal const int SWP_SHOWWINDOW = 0x40;
        internal const int HWND_TOPMOST = -1;
        internal const int HWND_NOTOPMOST = -2;

        [DllImport("user32.dll", EntryPoint = "SetWindowPos")]
        internal static extern long SetWindowPos(int hwnd, int hWndInsertAfter, int X, int Y, int cX, int cY, int flags);

        [DllImport("kernel32.dll", EntryPoint = "GetModuleFileName", CharSet = CharSet.Auto)]
        public static extern int GetModuleFileName([In] int hModule, [Out] StringBuilder strFullPath, [In] int nSize);

        // Declare the GetModuleHandle function
        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "GetModuleHandle", CharSet = CharSet.Auto)]
        public static extern int GetModuleHandle(string ModuleName);

        private static readonly ILog Log = LogManager.GetLogger(typeof(Helpers));

        /// <summary>
        /// The message holds the assembly version, the host version and e.ToString(), which
        /// includes the stack trace. It is always logged at Debug level. The form is shown only
        /// when visible is true, and it is disposed once its ShowException returns.
        /// </summary>
        public static void ShowException(Exception e, bool visible)
        {
            var msg = String.Format(
                "MessageLock build: {0}{2}Outlook version: {3}{2}{1}",
                    typeof(Helpers).Assembly.GetName().Version, e, Environment.NewLine,
                    Connect.oVersionFull);

            Log.Debug("Exception:");
            Log.Debug(msg);

            if (visible)
            {
                using (frmErrorLight frm = new frmErrorLight())
                {
                    frm.ShowException(msg);
                }
            }

        }

        public static bool Is64Bit()
        {
            // Tells whether the process is 64-bit (pointer size 8), not the operating system.
            return IntPtr.Size == 8;
        }

        /// <summary>
        /// Returns null for any type other than AES or Twofish.
        /// </summary>
        public static Encryptor CreateEncryptionClass(EncryptionType type)
        {
            Encryptor encryptor = null;

            if (EncryptionType.AES == type)
            {
                if (Helpers.Is64Bit())
                    encryptor = new AesEncryptorX64();
                else
                    encryptor = new AesEncryptorX86();
            }
            else if (EncryptionType.Twofish == type)
            {
                if (Helpers.Is64Bit())
                    encryptor = new TwofishEncryptorX64();
                else
                    encryptor = new TwofishEncryptorX86();
            }

            return encryptor;
        }

        public static Interop.XceedZip.XceedZip CreateZipObject()
        {
            Interop.XceedZip.XceedZip xceedZip = new Interop.XceedZip.XceedZipClass();
            // The license code is chosen by bitness and applied before the object is returned, so
            // callers always get a licensed instance.
            String licenseCode = Helpers.Is64Bit() ? "ZIP-LICENSE-KEY-X64" : "ZIP-LICENSE-KEY-X86";
            ((Interop.XceedZip.IXceedZip)xceedZip).License(licenseCode);
            return xceedZip;
        }

        /// <summary>
        /// True when the archive holds encrypted entries.
        /// </summary>
        public static bool isArchiveIsEncryptedAttachment(string zipPath)
        {
            Interop.XceedZip.XceedZip zip = CreateZipObject();
            zip.ZipFilename = zipPath;
            return DecompressionEngine.IsZipEncrypted(zip);
        }

        public static void ShowHelpFile()
        {
            String fileName = Path.Combine(Paths.ExecutableFolder, "messagelock_help.chm");
            // If the help file is missing, an error box is shown instead of starting a process.
            if (File.Exists(fileName))
            {
                Process.Start(fileName);
            }
            else
            {
                MessageBox.Show(Resources.strCannotFindHelpFile, Resources.strMessageLock, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public static void BringToForeground(Form frm)
        {
            // NOMOVE and NOSIZE make the zero position and size arguments ignored. HWND_TOPMOST
            // keeps the window above all non-topmost windows.
            int SWP_FLAGS = SWP_NOMOVE | SWP_NOSIZE | SWP_SHOWWINDOW;
            SetWindowPos(frm.Handle.ToInt32(), HWND_TOPMOST, 0, 0, 0, 0, SWP_FLAGS); //Top most
        }

        public static bool IsMailItem(object item)
        {
            // Compares the late-bound type name, so the check works on COM objects without a cast.
            return (Microsoft.VisualBasic.Information.TypeName(item) == "MailItem");
        }

        public static String GetSelfPath()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }
    }
}
