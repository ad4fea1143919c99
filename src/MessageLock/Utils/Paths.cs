/*
 * Resolves the folders and files the add-in uses: the install folder from the registry, the
 * per-user and all-users data folders under the application data paths, the data file inside the
 * per-user folder, and a file URL built from a Windows short path. Several getters create their
 * folder when it is missing; MessageLockFolder, GetDataFile and GetCommonDataFolder keep their
 * first result in static fields for the life of the process.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

using Microsoft.Win32;

namespace MessageLock.Utils
{
    public static class Paths
    {
        /// <summary>
        /// Gets the company folder under the common program files folder.
        /// </summary>
        public static string CommonSyvonixFolder
        {
            get
            {
                // A fixed vendor folder name under the machine-wide common program files folder;
                // it is not created here.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), "Zaltenor, LLC");
            }
        }

        /// <summary>
        /// Holds the resolved install folder; an empty value counts as not yet resolved.
        /// </summary>
        static string cachedMessageLockFolder = null;
        /// <summary>
        /// Gets the folder where MessageLock was installed.
        /// </summary>
        public static string MessageLockFolder
        {
            get
            {
                if (!String.IsNullOrEmpty( cachedMessageLockFolder )) { return cachedMessageLockFolder; }
                RegistryKey regkey = null;
                // The Path value under this machine-wide key is used first; if the key exists
                // without Path, GetValue returns null and ToString throws.
                regkey = Registry.LocalMachine.OpenSubKey("Software\\Zaltenor, LLC\\MessageLock");
                if (regkey != null)
                {
                    string installPath = regkey.GetValue("Path").ToString();
                    regkey.Close();
                    cachedMessageLockFolder = installPath;
                    return installPath;

                }

                if (regkey == null) regkey = Registry.ClassesRoot.OpenSubKey("CLSID\\{F3D6707F-ADD0-4ADA-BB1C-E320CB7F3C9F}\\InprocServer32");
                string serverPath = regkey.GetValue("").ToString();
                regkey.Close();
                string folderUrl = serverPath.Replace("MessageLock.dll", "").Replace("MLoderX64SU.dll", "").Replace("MLoderX64.dll", "").Replace("MLloader2.dll", "").Replace("MLloader2su.dll", "");
                string folder = folderUrl.Replace("file:///", "");
                cachedMessageLockFolder = folder;
                return folder;
            }
        }

        public static string ExecutableFolder {
            get {
                // Ensures the install folder exists and also stores it in cachedExecutableFolder.
                string folder = MessageLock.Utils.Paths.MessageLockFolder;
                if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);
                cachedExecutableFolder = folder;
                return cachedExecutableFolder;
			}
        }
        public static string cachedExecutableFolder = null;
        
        
        /// <summary>
        /// Gets the folder where MessageLock stores its user data (database, temp files, etc.)
        /// </summary>
        public static string DataFolder {
            get {
                // Per-user folder under the roaming application data path, created on access when
                // missing and never cached.
                string folder = Path.Combine( Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MessageLock");
                if(!Directory.Exists(folder)) Directory.CreateDirectory(folder);
                return folder;
            }
        }
        /// <summary>
        /// Gets the "Common Application Data" common directory + MessageLock.
        /// This folder is meant as a template to create "DataFolder" per user
        /// </summary>
        public static string DataFolderAllUsers {
            get {
                // Same path as GetCommonDataFolder, but this getter neither creates nor caches the
                // folder.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "MessageLock");
            }
        }

        public static string GetDataFile() {
            // The path is built once and cached, so DataFolder is consulted, and created, only on
            // the first call.
            if (string.IsNullOrEmpty(sDataFile)) {
                sDataFile = Path.Combine(DataFolder, "messagelock.mdb");
            }
            return sDataFile;
        }

        private static string sDataFile;

        public static string GetDataFileTemplate() {
            // All-users copy of the data file, meant as the template for a new per-user data file;
            // its existence is not checked.
            return Path.Combine(DataFolderAllUsers, "messagelock.mdb");
        }


        #region MESSAGELOCK_COMMON_DATA
        private static string mCommonMLDataFolder = null;
        public static string GetCommonDataFolder() {
            if (null == mCommonMLDataFolder) {
                string appData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                mCommonMLDataFolder = Path.Combine(appData, "MessageLock");
                if (!Directory.Exists(mCommonMLDataFolder)) {
                    Directory.CreateDirectory(mCommonMLDataFolder);
                }
            }
            return mCommonMLDataFolder;
        }
        #endregion MESSAGELOCK_COMMON_DATA

        #region STATICS_FOR_HTML_PATH
        /// <summary>
        /// Win32 call that writes the short (8.3) form of an existing path into shortPath.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetShortPathName", CharSet = CharSet.Auto)]
        public static extern int GetShortPathName(
            [MarshalAs(UnmanagedType.LPTStr)]
            String path,
            [MarshalAs(UnmanagedType.LPTStr)]StringBuilder shortPath, int shortPathLength);

        public static string getValidURLforFile(string htmlFile) {
            // Short (8.3) names and kernel32 are Windows's; elsewhere the path is its own short form.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                return @"file://localhost" + htmlFile;
            // A capacity of twice the input length gives the short form room.
            StringBuilder sb = new StringBuilder(htmlFile.Length * 2);//may be little exaggerating. must work anyway
            // A file that does not exist yet has no short form; its own path is used then.
            if (0 == GetShortPathName(htmlFile, sb, sb.Capacity))
                return @"file://localhost/" + htmlFile;
            return @"file://localhost/" + sb.ToString();
        }
        #endregion STATICS_FOR_HTML_PATH
    }
}
