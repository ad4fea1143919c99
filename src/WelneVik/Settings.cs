/*
 * Holds the add-in's user settings (display, update, polling, proxy, account and per-address
 * password entries). It persists them as a BinaryFormatter graph in a per-user AppData file
 * protected with DPAPI. Save and Load both reapply the proxy settings to
 * WebRequest.DefaultWebProxy. Load also moves a file from the older location in the AppData root,
 * whose content is not protected, by saving it to the new place and deleting the old one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

using log4net;
using Solterex.Net.Shared.Data;
using System.Net;
using WelneVik.Impl;

namespace WelneVik
{
	[Serializable]
	public class Settings
	{
		private static readonly ILog Log = LogManager.GetLogger(typeof(SolterexUtility));
		
		/// <summary>
		/// Serialized with the settings. Load puts a new object in place if the deserialized one is
		/// null, so Save can always lock on it.
		/// </summary>
		private object _lock = new object();

		// The first bytes the formatter writes; a settings file written before the passwords
		// were protected starts with them.
		private static readonly byte[] FormatterHeader = { 0, 1, 0, 0, 0, 0xFF, 0xFF, 0xFF, 0xFF };

		private bool _displayInMainInspector = true;
		public bool DisplayInMainInspector { 
			get { return _displayInMainInspector; } 
			set { _displayInMainInspector = value; } 
		}

        private bool _autoUpdate = true;
        public bool AutoUpdate {
            get { return _autoUpdate; }
            set { _autoUpdate = value; }
        }

		/// <summary>
		/// Overwrites the file each time (FileMode.Create), creating the folder first if needed. It
		/// holds the lock so two saves on this instance cannot interleave.
		/// </summary>
		public void Save()
		{
			lock (_lock) 
			{
				string appDataFolder = System.Environment.GetFolderPath( System.Environment.SpecialFolder.ApplicationData );
				string fullPathToDirectory = Path.Combine(appDataFolder, "Zaltenor, LLC", "SolterexAddIn");

				DirectoryInfo d = new DirectoryInfo(fullPathToDirectory);
				if (!d.Exists)
					d.Create();
				
				string file = fullPathToDirectory + "\\settings_ml.dat";

				using (System.IO.FileStream fs = new FileStream(file, 
					FileMode.Create, FileAccess.Write, FileShare.None))
				{
                    BinaryFormatter bf = new BinaryFormatter();
                    // The passwords are kept out of the file: it holds the formatter's output
                    // protected for the current user (DPAPI).
                    MemoryStream ms = new MemoryStream();
                    bf.Serialize(ms, this);
                    byte[] data = ProtectedData.Protect(ms.ToArray(), null, DataProtectionScope.CurrentUser);
                    fs.Write(data, 0, data.Length);
					fs.Flush();
					fs.Close();
				}
                try
                {
                    // Proxy problems are only logged, so a written file is never reported as a
                    // failed save.
                    AdjustProxy();
                }
                catch (Exception ex) { Log.Error(ex.Message, ex); }
			}
		}

        public void AdjustProxy()
        {
            try
            {
                if (!UseProxy)
                    return;
                if (ProxyType == ProxyType.IE)
                {
                    WebRequest.DefaultWebProxy = WebRequest.GetSystemWebProxy();
                }
                else
                {
                    if (ProxyRequiresAuthentication)
                    {
                        NetworkCredential nc = new NetworkCredential(ProxyUsername, ProxyPassword);
                        WebProxy proxy
                            = new WebProxy(string.Format("http://{0}:{1}/", ProxyHost, ProxyPort), true, null, nc);
                        WebRequest.DefaultWebProxy = proxy;

                    }
                    else
                    {
                        WebProxy proxy
                            = new WebProxy(string.Format("http://{0}:{1}/", ProxyHost, ProxyPort), true);
                        WebRequest.DefaultWebProxy = proxy;
                    }
                }
            }
            catch (UriFormatException ex)
            {
                Log.Error(ex.Message, ex);
            }
        }

		/// <summary>
		/// Reads the protected file from the AppData folder, falling back to the older file in the
		/// AppData root when it is absent. Any other exception while reading the new file, such as
		/// a failed unprotect or a bad graph, leaves this method.
		/// </summary>
		public static Settings Load()
		{
			Settings value = null;
			try 
			{
				string appDataFolder = System.Environment.GetFolderPath( System.Environment.SpecialFolder.ApplicationData );
				string fullPathToDirectory = Path.Combine(appDataFolder, "Zaltenor, LLC", "SolterexAddIn");

				DirectoryInfo d = new DirectoryInfo(fullPathToDirectory);
				if (!d.Exists)
					d.Create();

				string file = fullPathToDirectory + "\\settings_ml.dat";

                using (System.IO.FileStream fs = new FileStream(file, 
					FileMode.Open, FileAccess.Read, FileShare.Read))
				{
                    BinaryFormatter bf = new BinaryFormatter();
                    MemoryStream ms = new MemoryStream();
                    fs.CopyTo(ms);
                    byte[] data = ms.ToArray();
                    // A file written before the protection is the formatter's output as it is.
                    if (!data.Take(FormatterHeader.Length).SequenceEqual(FormatterHeader))
                        data = ProtectedData.Unprotect(data, null, DataProtectionScope.CurrentUser);
                    value = (Settings)bf.Deserialize(new MemoryStream(data));
					fs.Flush();
					fs.Close();

					if (value._lock == null) value._lock = new object(); 
				}
			}
			catch (FileNotFoundException)
			{
				try
				{
					string appDataFolder = System.Environment.GetFolderPath( System.Environment.SpecialFolder.ApplicationData );
					string file = appDataFolder + "\\settings_ml.dat";
                    using (System.IO.FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.None))
                    {
                        BinaryFormatter bf = new BinaryFormatter();
                        value = (Settings)bf.Deserialize(fs);
                        fs.Flush();
                        fs.Close();

                        if (value._lock == null) value._lock = new object();

                    }

                    // Saving rewrites the settings, protected, into the new folder before the old
                    // file is deleted. A missing old file ends in ApplicationException, so with no
                    // settings file anywhere Load throws.
                    value.Save();

					FileInfo fi = new FileInfo(file);
					fi.Delete();
				}
				catch( Exception e )
				{
					Log.Error("Could not load user settings.", e);
					throw new ApplicationException("Could not load user settings.");
				}
			}

            try
            {
                value.AdjustProxy();
            }
            catch (Exception ex)
            {
                Log.Error("Error", ex);
            }

            return value;
		}

        public PasswordEntry FindEntryForEmail(string emailAddress)
        {
            // Each address is trimmed and lowered before the sort, so both lists sort alike.
            string[] emailsFromMessage = emailAddress.Split(new string[] { "," },
            StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim().ToLower()).ToArray();
            Array.Sort(emailsFromMessage);

            foreach (PasswordEntry pe in Entries)
            {
                string[] emails = pe.EmailAddress.Split(new string[] { "," },
                    StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim().ToLower()).ToArray();
                Array.Sort(emails);
                // Lists of different length can never be equal, so the pairwise check is skipped.
                if (emailsFromMessage.Length != emails.Length)
                    continue;
                bool equal = true;
                for (int i = 0; i < emails.Length; i++ )
                {
                    if (emailsFromMessage[i].Trim().ToLower() != emails[i].Trim().ToLower())
                    {
                        equal = false;
                        break;
                    }
                }
                if (equal)
                    return pe;

            }
            return null;
        }


		public string Role { get; set; }
        public bool UseAlwaysAsk { get; set; }

        public InboxIndex InboxIndex { get; set; }

        public bool UseProxy { get; set; }
        public ProxyType ProxyType { get; set; }
        public string ProxyHost { get; set; }
        public int ProxyPort { get; set; }
        public bool ProxyRequiresAuthentication { get; set; }
        public string ProxyUsername { get; set; }
        public string ProxyPassword { get; set; }
        public List<PasswordEntry> Entries { get; set; }

        public string SolterexUsername { get; set; }
        public string SolterexPassword { get; set; }

        private bool _checkForNewMsgsOnStart = true;
        public bool CheckForNewMsgsOnStart { get { return _checkForNewMsgsOnStart; } set { _checkForNewMsgsOnStart = value; } }
        private bool _checkForNewMsgsEvery = true;
        public bool CheckForNewMsgsEvery { get { return _checkForNewMsgsEvery; } set { _checkForNewMsgsEvery = value; } }
        public int _checkForNewMsgsEveryMinutes = 5;
        public int CheckForNewMsgsEveryMinutes { get { return _checkForNewMsgsEveryMinutes; } set { _checkForNewMsgsEveryMinutes = value; } }
        public bool ConfigureLater { get; set; }

        /// <summary>
        /// Keeps, in their order, the client IDs that also appear in serverIndex, dropping repeats,
        /// then saves. For example, client [3,5,3,9] with server [3,9] becomes [3,9]. An ID of 0 is
        /// never kept, since SingleOrDefault returns 0 for no match. An ID listed twice in
        /// serverIndex makes SingleOrDefault throw.
        /// </summary>
        public void ResyncIndex(List<long> serverIndex)
        {
            List<long> newClientIndex = new List<long>();
            
            foreach(long clientIndexId in InboxIndex.IDs)
            {
                long id = serverIndex.SingleOrDefault((x)=>x == clientIndexId);
                if (id != 0 && !newClientIndex.Contains(id))
                    newClientIndex.Add(clientIndexId);
            }

            this.InboxIndex.IDs = newClientIndex;
            Save();
        }
	}
}
