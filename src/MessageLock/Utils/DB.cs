/*
 * Static helpers around the local settings database and the exclusion rules. They build the OLE DB
 * connection string for the data file and create that file from a template on first run. They also
 * answer whether a file extension, small file, email address or domain is excluded, by filtering
 * the in-memory preference tables in Const.preferences. Each lookup catches its own errors,
 * reports them through Helpers.ShowException and returns false, so a failure never excludes an
 * item.
 */
using System;
using System.IO;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using MessageLock.Classes.Utility;

namespace MessageLock.Utils
{
	/// <summary>
	/// Database Utility Class
	/// </summary>
	public class DB
	{
		#region Static Methods
        public static string Provider()
        {
            // Chooses the ACE 12 provider on 64-bit and Jet 4.0 otherwise. The string ends in
            // "Data Source=", so the caller must append the file path directly.
            return Helpers.Is64Bit() ? "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" : "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=";
            
        }
        public static string PrepareEmailAddress(string emailaddress)
        {
            string result = emailaddress;

            result = result.Trim().ToLower();
            result = result.TrimStart('\'');
            result = result.TrimEnd('\'');
            result = result.Replace("'", @"\25");
            
            return result;
        }

		public static void ResetConnString(ref OleDbConnection Conn)
		{
			// Conn is passed by ref so that a null connection is created here and handed back to
			// the caller; an existing connection only has its string replaced.
			if (Conn == null)
				Conn = new OleDbConnection();
			string dataFile = Paths.GetDataFile();
            Conn.ConnectionString = DB.Provider() + dataFile + ";Persist Security Info=True;Jet OLEDB:Database Password=<database-password>";

        }

		public static bool IsIgnoredExtension(string fileName)
		{
			try
			{
				// The extension keeps its dot and is lowercased, so "Report.PDF" is looked up as
				// ".pdf". Quotes are doubled to keep the filter literal valid.
				string fileExt = Path.GetExtension(fileName).ToLower();
				DataRow[] foundRows = Const.preferences.ExcludedFileExtensions.ExcludedFileExtensions.Select("FileExtension='" + fileExt.Replace("'", "''") + "'");
				if (foundRows.Length > 0)
					return true;
				return false;
			}
			catch(Exception ex)
			{
				Helpers.ShowException(ex, true);
				return false;
			}
		}

		public static bool IsSmallFileSize(string fileName)
		{
			try
			{
				if (!Const.preferences.UseSmallFileExclusions)
					return false;
				FileInfo fi = new FileInfo(fileName);
				if (fi.Exists)
				{
					// Integer division rounds down: a 2047-byte file counts as 1 KB, so with
					// SmallFileSizeKB = 2 it is excluded. A missing file is never treated as
					// small.
					long kbFileLength = fi.Length / 1024;
					if (kbFileLength < Const.preferences.SmallFileSizeKB)
						return true;
				}

				return false;
			}
			catch (Exception ex)
			{
				Helpers.ShowException(ex, true);
				return false;
			}
		}

		public static bool IsExcludedEmailAddress(string emailAddress)
		{
			try
			{
				emailAddress = PrepareEmailAddress(emailAddress);
				DataRow[] foundRows;
                foundRows = Const.preferences.ExcludedEmails.ExcludedEmails.Select("EmailAddress='" + emailAddress + "'");

				if (foundRows.Length > 0)
					return true;
				
				return false;
			}
			catch (Exception ex)
			{
				Helpers.ShowException(ex, true);
				return false;
			}
		}

		public static bool IsExcludedDomain(string emailAddress)
		{
			try
			{
				emailAddress = PrepareEmailAddress(emailAddress);
				int pos = emailAddress.IndexOf("@") + 1;
				if (pos < 1)
					return false;

				string domainName = emailAddress.Substring(pos);
				DataRow[] foundRows = Const.preferences.ExcludedDomains.ExcludedDomains.Select("DomainName='" + domainName + "'");
				if (foundRows.Length > 0)
					return true;

				return false;
			}
			catch (Exception ex)
			{
				Helpers.ShowException(ex, true);
				return false;
			}
		}

		public static bool HasDatabase
		{
			get
			{
                // Only tests that the file exists; it does not open or validate it.
                return File.Exists(Paths.GetDataFile());
			}
		}
		
		public static void CreateUserDatabase()
		{
            // The first-run dialog is shown before any file is written.
            Forms.frmFirstRun.ShowFirstRunDlg();
            var filename = Paths.GetDataFile();
            var created = false;
            try
            {
                var sourcefile = Paths.GetDataFileTemplate();
                if(File.Exists(sourcefile))
                {
                    // File.Copy throws when the target already exists. Any copy failure is
                    // swallowed and falls through to the embedded template.
                    File.Copy(sourcefile, filename);
                    created = true;
                }
            }
            catch
            { }
            
            if(!created)
            {
                byte[] mdbDataFile = Resources.dbTemplate;
                // File.Create truncates an existing file, so this path always leaves the embedded
                // template bytes in place.
                Stream StreamObj = File.Create(filename);
                BinaryWriter BWriter = new BinaryWriter(StreamObj);
                BWriter.Write(mdbDataFile, 0, mdbDataFile.Length);
                BWriter.Flush();
                BWriter.Close();
                StreamObj.Close();

            }
		}

		#endregion

		#region DB fields class
		/// <summary>
		/// Column names kept in one place so queries and readers share the same spelling.
		/// </summary>
		public class Fields
		{
			public const string InstallDate						= "InstallDate";
			public const string LastUsedDate					= "LastUsedDate";
			public const string PrefsPassword					= "PrefsPassword";
			public const string NeverStorePasswords				= "NeverStorePasswords";
			public const string MessageType						= "MessageType";
			public const string InvertExtension					= "InvertExtension";
			public const string OutboundPassword				= "OutboundPassword";
			public const string InboundPassword					= "InboundPassword";
			public const string EncryptionAlgorithm				= "EncryptionAlgorithm";
			public const string EmailAddress					= "EmailAddress";
			public const string CompressAttachments				= "CompressAttachments";
			public const string EncryptAttachments				= "EncryptAttachments";
			public const string ExtractAttachments				= "ExtractAttachments";
			public const string CompressionFileNamingMethod		= "CompressionFileNamingMethod";
			public const string DefaultEncryptionMethod			= "DefaultEncryptionMethod";
			public const string UseFileExtensionExclusions		= "UseFileExtensionExclusions";
			public const string UseDomainRestrictions			= "UseDomainRestrictions";
			public const string UseEmailRestrictions			= "UseEmailRestrictions";
			public const string UseSmallFileExclusions			= "UseSmallFileExclusions";
			public const string SmallFileSizeKB					= "SmallFileSizeKB";
			public const string StaticFileName					= "StaticFileName";
			public const string EncryptMessages					= "EncryptMessages";
			public const string DecryptMessages					= "DecryptMessages";
			public const string OwnerHash						= "OwnerHash";
			public const string MajorVersion					= "MajorVersion";
			public const string UserSignFileName				= "UserSignFileName";
			public const string SolterexUsername					= "SolterexUsername";
			public const string SolterexPassword					= "SolterexPassword";
		}
		#endregion

		
	}
}
