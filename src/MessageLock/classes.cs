/*
 * Stores the add-in's settings in memory and moves them to and from five tables through one shared
 * OleDb connection: Preferences, EmailPasswords, ExcludedFileExtensions, ExcludedDomains and
 * ExcludedEmails. LoadPreferences opens the connection, adds columns older databases lack, reads
 * the password table and the single Preferences row, normalises the install date, last-used date
 * and stored version, and writes that row straight back. The three exclusion lists load lazily the
 * first time their properties are read. SavePreferencesAndDataBases writes the Preferences row and
 * then only the changed rows of each list. All load and save code works through the shared
 * Const.preferences instance, and Users supplies the current Windows user name without its domain
 * part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MessageLock.Utils;
using System.Windows.Forms;
using MessageLock.DataSets;
using MessageLock.Classes.Utility;
using System.Xml;
using MessageLock.Classes;
using System.Security.Principal;

namespace MessageLock
{
    #region Preferences

    /// <summary>
    /// Load and save methods read and write through Const.preferences, not through this, so calling
    /// them on any other instance still fills and saves that shared instance.
    /// </summary>
    internal class Preferences
    { 
        private string mUserSignFileName;
        private bool m_booCompressAttachments;
        private bool m_booExtractAttachments;
        private bool m_booEncryptAttachments;
        private bool m_booDecryptMessages;
        private bool m_booEncryptMessages;
        private CompressedFileNamingMethods m_comCompressedFileNamingMethod;
        private bool m_booUseDomainRestrictions;
        private bool m_booUseEmailAddressRestrictions;
        private bool m_booUseFileExtensionExclusions;
        private bool m_booExcludeSmallFiles;
        /// <summary>
        /// Kilobyte threshold stored in the SmallFileSizeKB column and read back with a direct int
        /// cast.
        /// </summary>
        private int m_intSmallFileSizeKB;
        private dsExcludedFileExtensions m_datExcludedFileExtensions;
        /// <summary>
        /// Read back with a direct string cast, so a DBNull StaticFileName column makes loading
        /// throw.
        /// </summary>
        private string m_strStaticFileName;

        public string SolterexUsername { get; set;}
        public string SolterexPassword { get; set;}

        public string UserSignFileName
        {
            get
            {
                return mUserSignFileName;
            }
            set
            {
                mUserSignFileName = value;
            }
        }
        private string mPrefPassword;
        /// <summary>
        /// Stays false until LoadUserPreferences reads the NeverStorePasswords column.
        /// </summary>
        private bool m_NeverStorePasswords = false;
        public string PrefsPassword
        {
            get
            {
                return mPrefPassword;
            }
            set
            {
                mPrefPassword = value;
            }
        }

        public bool NeverStorePasswords
        {
            get { return m_NeverStorePasswords; }
            set { m_NeverStorePasswords = value; }
        }
        
        /// <summary>
        /// Compression, attachment encryption and message encryption are kept mutually exclusive by
        /// these three setters: setting one to true clears the other two directly through their
        /// fields. Setting one to false leaves the others unchanged, so all three can be false
        /// together.
        /// </summary>
        internal bool CompressAttachments
        {
            get { return m_booCompressAttachments; }
            set 
            { 
                m_booCompressAttachments = value;
                if (value == true)
                {
                    m_booEncryptMessages = false;
                    m_booEncryptAttachments = false;
                }
            }
        }

        internal bool ExtractAttachments
        { 
            get { return m_booExtractAttachments; }
            set { m_booExtractAttachments = value; }
        }

        internal bool EncryptAttachments
        {
            get { return m_booEncryptAttachments; }
            set 
            { 
                m_booEncryptAttachments = value;
                if (value == true)
                {
                    m_booEncryptMessages = false;
                    m_booCompressAttachments = false;
                }
            }
        }

        internal bool DecryptMessages
        {
            get { return m_booDecryptMessages; }
            set { m_booDecryptMessages = value; }
        }
        
        /// <summary>
        /// LoadUserPreferences assigns CompressAttachments, then EncryptAttachments, then
        /// EncryptMessages, so a stored row with more than one of them true ends with only the last
        /// true one set. For example, a row with CompressAttachments and EncryptMessages both true
        /// loads as compression off and message encryption on.
        /// </summary>
        internal bool EncryptMessages
        {
            get { return m_booEncryptMessages; }
            set 
            { 
                m_booEncryptMessages = value;
                if (value == true)
                {
                    m_booCompressAttachments = false;
                    m_booEncryptAttachments = false;
                }
            }
        }

        internal CompressedFileNamingMethods CompressedFileNamingMethod
        {
            get { return m_comCompressedFileNamingMethod; }
            set { m_comCompressedFileNamingMethod = value; }
        }

        internal bool UseDomainRestrictions
        {
            get { return m_booUseDomainRestrictions; }
            set { m_booUseDomainRestrictions = value; }
        }

        internal bool UseEmailAddressRestrictions
        {
            get { return m_booUseEmailAddressRestrictions; }
            set { m_booUseEmailAddressRestrictions = value; }
        }

        internal bool UseFileExtensionExclusions
        {
            get { return m_booUseFileExtensionExclusions; }
            set { m_booUseFileExtensionExclusions = value; }
        }

        internal bool UseSmallFileExclusions
        {
            get { return m_booExcludeSmallFiles; }
            set { m_booExcludeSmallFiles = value; }
        }

        internal int SmallFileSizeKB
        {
            get { return m_intSmallFileSizeKB; }
            set { m_intSmallFileSizeKB = value; }
        }

        internal dsExcludedFileExtensions ExcludedFileExtensions
        {
            get 
            {
                // Lazy load on first read. The field is assigned before LoadExcludedFileExtensions
                // runs because that method reads Const.preferences.ExcludedFileExtensions; when
                // this instance is Const.preferences, that read returns the new empty set instead
                // of entering this branch again.
                if (m_datExcludedFileExtensions == null)
                {
                    m_datExcludedFileExtensions = new dsExcludedFileExtensions();
                    LoadExcludedFileExtensions();
                }
                return m_datExcludedFileExtensions; 
            }
            set { m_datExcludedFileExtensions = value; }
        }

        dsExcludedEmails m_datExcludedEmails = null;
        internal dsExcludedEmails ExcludedEmails
        {
            get
            {
                // Same lazy pattern as ExcludedFileExtensions: the set is created and stored
                // before LoadExcludedEmails fills it through Const.preferences.
                if (m_datExcludedEmails == null)
                {
                    m_datExcludedEmails = new dsExcludedEmails();
                    LoadExcludedEmails();
                }
                return m_datExcludedEmails;
            }
            set { m_datExcludedEmails = value; }
        }

        dsExcludedDomains m_datExcludedDomains = null;
        internal dsExcludedDomains ExcludedDomains
        {
            get
            {
                // Same lazy pattern: the set is stored first, then LoadExcludedDomains fills it
                // through Const.preferences.
                if (m_datExcludedDomains == null)
                {
                    m_datExcludedDomains = new dsExcludedDomains();
                    LoadExcludedDomains();
                }
                return m_datExcludedDomains;
            }
            set { m_datExcludedDomains = value; }
        }

        dsEmailPasswords m_datEmailPasswords;
        internal dsEmailPasswords EmailPasswords
        {
            get
            {
                // Unlike the exclusion lists, this getter only creates an empty set; rows arrive
                // when LoadPreferences calls LoadEmailPasswords.
                if (m_datEmailPasswords == null)
                {
                    m_datEmailPasswords = new dsEmailPasswords();
                }
                return m_datEmailPasswords;
            }
        }
        internal string StaticFileName
        {
            get { return m_strStaticFileName; }
            set { m_strStaticFileName = value; }
        }

        /// <summary>
        /// AES256 stays the default until LoadUserPreferences parses the DefaultEncryptionMethod
        /// column.
        /// </summary>
        EncryptionMethods m_EncryptionMethod = EncryptionMethods.AES256;
        internal EncryptionMethods DefaultEncryptionMethod
        {
            get { return m_EncryptionMethod;}
            set { m_EncryptionMethod = value; }
        }
        /// <summary>
        /// After loading, this always holds the running assembly's version string;
        /// LoadUserPreferences compares the stored value with it first.
        /// </summary>
        private string _MajorVersion;
        public string MajorVersion
        {
            get
            {
                return _MajorVersion;
            }
            set
            {
                _MajorVersion = value;
            }
        }
        /// <summary>
        /// Parsed from the InstallDate text column. LoadUserPreferences sets it to now when that
        /// column is empty, unparseable or before 1990, or when the assembly version has increased.
        /// </summary>
        private DateTime m_installDate;
        public DateTime installDate
        {
            get
            {
                return m_installDate;
            }
            set
            {
                m_installDate = value;
            }
        }
        /// <summary>
        /// Refreshed to now on each load unless the clock check sets isTimeCheated, and written
        /// back as XmlConvert text.
        /// </summary>
        private DateTime m_LastUsedDate;
        public DateTime LastUsedDate
        {
            get
            {
                return m_LastUsedDate;
            }
            set
            {
                m_LastUsedDate = value;
            }
        }
        /// <summary>
        /// Time since install, measured against the local clock. If isTimeCheated is set, it shows
        /// a message box on every read and returns a fixed 120 days. Otherwise, for an installDate
        /// ten days ago, it returns about ten days.
        /// </summary>
        public TimeSpan diffDays
        {
            get
            {
                if (isTimeCheated)
                {
                    MessageBox.Show("Trying to cheat?");
                    return new TimeSpan(120, 0, 0, 0, 0);
                }
                else
                    return System.DateTime.Now - m_installDate;
            }
        }
        /// <summary>
        /// Set by LoadUserPreferences when the stored LastUsedDate is later than the current clock;
        /// nothing in this class clears it.
        /// </summary>
        public bool isTimeCheated = false;
        private string m_hash;
        internal string HashCode
        {
            get { return m_hash; }
            set { m_hash = value; }
        }

        # region Update Preferences
        /// <summary>
        /// Writes the Preferences row first, then each list. Exceptions from UpdatePreferences land
        /// in this catch. Each list method catches its own exceptions, so a failure in one list
        /// does not stop the lists after it.
        /// </summary>
        internal void SavePreferencesAndDataBases()
        {
            try
            {
                UpdatePreferences();
                UpdateEmailPasswords();
                UpdateExcludedDomains();
                UpdateExcludedFileExtensions();
                UpdateExcludedEmails();
            }
            catch (Exception ex)
            {
                MessageLock.Classes.Utility.Helpers.ShowException(ex, true);
            }
        }
        /// <summary>
        /// Copies the settings of Const.preferences into the first Preferences row and writes it
        /// back. The command builder registered on prefAdapter supplies the UPDATE command that
        /// Update uses. The table needs at least one row, because an empty table makes Rows[0]
        /// throw.
        /// </summary>
        private void UpdatePreferences()
        {
            System.Data.OleDb.OleDbCommand preferencesCommand = null;
            System.Data.OleDb.OleDbDataAdapter prefAdapter = null;
            System.Data.DataSet prefSet = null;
            System.Data.DataTable prefTable = null;
            System.Data.DataRow prefRow = null;

            preferencesCommand = new System.Data.OleDb.OleDbCommand("SELECT * FROM Preferences", DBConn);
            prefAdapter = new System.Data.OleDb.OleDbDataAdapter(preferencesCommand);
            System.Data.OleDb.OleDbCommandBuilder prefBuilder = new System.Data.OleDb.OleDbCommandBuilder(prefAdapter);
            prefSet = new System.Data.DataSet();
            prefAdapter.Fill(prefSet);
            prefTable = prefSet.Tables[0];
            // Only the first row is read or written; any other rows in Preferences are ignored.
            prefRow = prefTable.Rows[0];

            prefRow["CompressAttachments"] = Const.preferences.CompressAttachments;
            prefRow["EncryptAttachments"] = Const.preferences.EncryptAttachments;
            prefRow["ExtractAttachments"] = Const.preferences.ExtractAttachments;
            // Stored as the enum's integer value, which Enum.Parse in LoadUserPreferences accepts
            // as numeric text.
            prefRow["CompressionFileNamingMethod"] = (int)Const.preferences.CompressedFileNamingMethod;
            prefRow["DefaultEncryptionMethod"] = Const.preferences.DefaultEncryptionMethod;
            prefRow["UseFileExtensionExclusions"] = Const.preferences.UseFileExtensionExclusions;
            prefRow["UseDomainRestrictions"] = Const.preferences.UseDomainRestrictions;
            prefRow["UseEmailRestrictions"] = Const.preferences.UseEmailAddressRestrictions;
            prefRow["UseSmallFileExclusions"] = Const.preferences.UseSmallFileExclusions;
            prefRow["SmallFileSizeKB"] = Const.preferences.SmallFileSizeKB;
            prefRow["StaticFileName"] = Const.preferences.StaticFileName;
            prefRow["DefaultEncryptionMethod"] = Const.preferences.DefaultEncryptionMethod;
            prefRow["EncryptMessages"] = Const.preferences.EncryptMessages;
            prefRow["DecryptMessages"] = Const.preferences.DecryptMessages;
            prefRow["NeverStorePasswords"] = Const.preferences.NeverStorePasswords;
            prefRow["PrefsPassword"] = Const.preferences.PrefsPassword;
            // Dates are stored as XmlConvert strings so LoadUserPreferences can read them back
            // with XmlConvert.ToDateTime.
            prefRow["InstallDate"] = XmlConvert.ToString(Const.preferences.installDate);
            prefRow["LastUsedDate"] = XmlConvert.ToString(Const.preferences.LastUsedDate);
            prefRow["MajorVersion"] = Const.preferences.MajorVersion;
            prefRow["UserSignFileName"] = Const.preferences.UserSignFileName;
            prefRow["SolterexUsername"] = Const.preferences.SolterexUsername;
            prefRow["SolterexPassword"] = Const.preferences.SolterexPassword;
            prefAdapter.Update(prefTable);
        }
        /// <summary>
        /// Pushes only added, changed or deleted password rows. GetChanges returns null when
        /// nothing changed and a copy otherwise, so the adapter marks rows accepted only on that
        /// copy. The AcceptChanges call on the whole set is what marks the originals unchanged so
        /// they are not sent again on the next save.
        /// </summary>
        internal void UpdateEmailPasswords()
        {
            try
            {
                System.Data.OleDb.OleDbCommand passwordsCommand = null;
                System.Data.OleDb.OleDbDataAdapter passwordsAdapter = null;
                System.Data.OleDb.OleDbCommandBuilder passwordsBuilder = null;
                System.Data.DataTable passwordsTable = Const.preferences.EmailPasswords.EmailPasswords.GetChanges();
                if (passwordsTable == null)
                    return;
                if (passwordsTable.Rows.Count < 1)
                    return;
                passwordsCommand = new System.Data.OleDb.OleDbCommand("SELECT * FROM EmailPasswords", DBConn);
                passwordsAdapter = new System.Data.OleDb.OleDbDataAdapter(passwordsCommand);
                passwordsBuilder = new System.Data.OleDb.OleDbCommandBuilder(passwordsAdapter);
                // With ContinueUpdateOnError, a row the database rejects is flagged with a row
                // error and skipped instead of throwing, and the remaining rows are still written.
                passwordsAdapter.ContinueUpdateOnError = true;
                passwordsAdapter.Update(passwordsTable);
                Const.preferences.EmailPasswords.AcceptChanges();
            }
            catch (Exception ex)
            {
                MessageLock.Classes.Utility.Helpers.ShowException(ex, true);
            }
        }
        /// <summary>
        /// Same change-only save as UpdateEmailPasswords, against the ExcludedFileExtensions table.
        /// </summary>
        internal void UpdateExcludedFileExtensions()
        {
            try
            {
                System.Data.OleDb.OleDbCommand extensionsCommand = null;
                System.Data.OleDb.OleDbDataAdapter extensionsAdapter = null;
                System.Data.OleDb.OleDbCommandBuilder extensionsBuilder = null;
                System.Data.DataTable extensionsTable = Const.preferences.ExcludedFileExtensions.ExcludedFileExtensions.GetChanges();
                if (extensionsTable == null)
                    return;
                if (extensionsTable.Rows.Count < 1)
                    return;
                extensionsCommand = new System.Data.OleDb.OleDbCommand("SELECT * FROM ExcludedFileExtensions", DBConn);
                extensionsAdapter = new System.Data.OleDb.OleDbDataAdapter(extensionsCommand);
                extensionsBuilder = new System.Data.OleDb.OleDbCommandBuilder(extensionsAdapter);
                extensionsAdapter.ContinueUpdateOnError = true;
                extensionsAdapter.Update(extensionsTable);
                Const.preferences.ExcludedFileExtensions.AcceptChanges();
            }
            catch (Exception ex)
            {
                MessageLock.Classes.Utility.Helpers.ShowException(ex, true);
            }
        }
        /// <summary>
        /// Same change-only save as UpdateEmailPasswords, against the ExcludedDomains table.
        /// </summary>
        internal void UpdateExcludedDomains()
        {
            try
            {
                System.Data.OleDb.OleDbCommand domainsCommand = null;
                System.Data.OleDb.OleDbDataAdapter domainsAdapter = null;
                System.Data.OleDb.OleDbCommandBuilder domainsBuilder = null;
                System.Data.DataTable domainsTable = Const.preferences.ExcludedDomains.ExcludedDomains.GetChanges();
                if (domainsTable == null)
                    return;
                if (domainsTable.Rows.Count < 1)
                    return;
                domainsCommand = new System.Data.OleDb.OleDbCommand("SELECT * FROM ExcludedDomains", DBConn);
                domainsAdapter = new System.Data.OleDb.OleDbDataAdapter(domainsCommand);
                domainsBuilder = new System.Data.OleDb.OleDbCommandBuilder(domainsAdapter);
                domainsAdapter.ContinueUpdateOnError = true;
                domainsAdapter.Update(domainsTable);
                Const.preferences.ExcludedDomains.AcceptChanges();
            }
            catch (Exception ex)
            {
                MessageLock.Classes.Utility.Helpers.ShowException(ex, true);
            }
        }
        /// <summary>
        /// Same change-only save as UpdateEmailPasswords, against the ExcludedEmails table.
        /// </summary>
        internal void UpdateExcludedEmails()
        {
            try
            {
                System.Data.OleDb.OleDbCommand emailsCommand = null;
                System.Data.OleDb.OleDbDataAdapter emailsAdapter = null;
                System.Data.OleDb.OleDbCommandBuilder emailsBuilder = null;
                System.Data.DataTable emailsTable = Const.preferences.ExcludedEmails.ExcludedEmails.GetChanges();
                if (emailsTable == null)
                    return;
                if (emailsTable.Rows.Count < 1)
                    return;
                emailsCommand = new System.Data.OleDb.OleDbCommand("SELECT * FROM ExcludedEmails", DBConn);
                emailsAdapter = new System.Data.OleDb.OleDbDataAdapter(emailsCommand);
                emailsBuilder = new System.Data.OleDb.OleDbCommandBuilder(emailsAdapter);
                emailsAdapter.ContinueUpdateOnError = true;
                emailsAdapter.Update(emailsTable);
                Const.preferences.ExcludedEmails.AcceptChanges();
            }
            catch (Exception ex)
            {
                MessageLock.Classes.Utility.Helpers.ShowException(ex, true);
            }
        }
        # endregion

        # region Load Preferences
        /// <summary>
        /// Trace switch named Preferences, passed to every ScopedStopWatch in LoadPreferences; as
        /// with any BooleanSwitch, its enabled state comes from the application configuration.
        /// </summary>
        private static System.Diagnostics.BooleanSwitch pref_load_trace = new System.Diagnostics.BooleanSwitch("Preferences", "Preferences Loading Trace");

        /// <summary>
        /// Loads all settings at start-up behind a progress window. The order matters: the
        /// connection opens first, LoadEmailPasswords adds any missing columns before the password
        /// table is read, and LoadUserPreferences then reads the Preferences row and writes back
        /// the normalised values. A UserNotAuthenticatedException shows the unauthorised message,
        /// and any other exception goes to Helpers.ShowException. In every case the progress window
        /// is closed and disposed.
        /// </summary>
        internal void LoadPreferences()
        {
            Forms.frmOperationProgressLight progressForm = null;
            try
            {
                System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();

                using (new Classes.Utility.ScopedStopWatch(sw, "progress form creation", pref_load_trace))
                {
                    progressForm = new Forms.frmOperationProgressLight();
                    progressForm.Show();
                }

                // Opened once here; every later load and save method shares it through DBConn.
                using (new Classes.Utility.ScopedStopWatch(sw, "connection load", pref_load_trace))
                {
                    DBConn.Open();
                }

                // The last argument is the progress value: 10 for object creation and passwords,
                // 20 for preferences, then 50, 60 and 70 for the three exclusion lists.
                progressForm.UpdateProgressForm(Resources.APP_LOAD_HEADER_TEXT, Resources.strCreateObjects, 10);
                progressForm.UpdateProgressForm(Resources.APP_LOAD_HEADER_TEXT, Resources.strLoadingPasswords, 10);

                using (new Classes.Utility.ScopedStopWatch(sw, "password loading", pref_load_trace))
                {
                    LoadEmailPasswords();
                }

                progressForm.UpdateProgressForm(Resources.APP_LOAD_HEADER_TEXT, Resources.strLoadingPrefs, 20);


                using (new Classes.Utility.ScopedStopWatch(sw, "preferences loading", pref_load_trace))
                {
                    LoadUserPreferences();
                }

                // The three exclusion stages only advance the progress window. The lists
                // themselves are filled on the first read of ExcludedDomains, ExcludedEmails and
                // ExcludedFileExtensions.
                progressForm.UpdateProgressForm(Resources.APP_LOAD_HEADER_TEXT, Resources.strLoadingExludedDomains, 50);
                using (new Classes.Utility.ScopedStopWatch(sw, "excluded domains loading", pref_load_trace))
                {
                }

                progressForm.UpdateProgressForm(Resources.APP_LOAD_HEADER_TEXT, Resources.strLoadingExludedEmails, 60);
                using (new Classes.Utility.ScopedStopWatch(sw, "excluded emails loading", pref_load_trace))
                {
                }

                progressForm.UpdateProgressForm(Resources.APP_LOAD_HEADER_TEXT, Resources.strLoadingExludedfileExtensions, 70);
                using (new Classes.Utility.ScopedStopWatch(sw, "excluded extensions loading", pref_load_trace))
                {
                }
            }
            catch (Users.UserNotAuthenticatedException)
            {
                MessageBox.Show(Resources.UNAUTHORIZED_TEXT,Resources.MSGBOX_TITLE);
            }
            catch (Exception ex)
            {
                MessageLock.Classes.Utility.Helpers.ShowException(ex, true);
            }
            finally
            {
                // progressForm is still null if its construction threw, so this check keeps the
                // finally block from dereferencing null.
                if (progressForm != null)
                {
                    progressForm.Close();
                    progressForm.Dispose();
                }
            }
        }

        /// <summary>
        /// Reads one Preferences row only to learn the table's columns. If either Solterex column is
        /// missing it adds both, relying on AddSolterexExtraColumns to ignore the statement for the
        /// column that already exists. An empty table makes Rows[0] throw.
        /// </summary>
        private void CheckForSolterexColumns()
        {
            System.Data.DataSet dsPrefs = new System.Data.DataSet();
            System.Data.OleDb.OleDbCommand oleCmdPrefs = new System.Data.OleDb.OleDbCommand("SELECT top 1 * FROM Preferences", DBConn);
            System.Data.OleDb.OleDbDataAdapter oleDaPrefs = new System.Data.OleDb.OleDbDataAdapter(oleCmdPrefs);
            oleDaPrefs.Fill(dsPrefs);
            System.Data.DataTable tblPrefs = dsPrefs.Tables[0];
            System.Data.DataRow pref = tblPrefs.Rows[0];
            if (!tblPrefs.Columns.Contains("SolterexUsername") || !tblPrefs.Columns.Contains("SolterexPassword"))                
            {
                AddSolterexExtraColumns();
            }

        }
        /// <summary>
        /// Reads the first Preferences row into Const.preferences, normalises the dates and
        /// version, and ends by calling UpdatePreferences so the normalised values are written
        /// back. CheckForSolterexColumns runs first so the Solterex columns exist when the row is
        /// read. A column added just now holds DBNull, which the as string casts turn into null.
        /// </summary>
        private void LoadUserPreferences()
        {
            CheckForSolterexColumns();
            bool isNewUser = false;
            System.Data.DataSet dsPrefs = new System.Data.DataSet();
            System.Data.OleDb.OleDbCommand oleCmdPrefs = new System.Data.OleDb.OleDbCommand("SELECT * FROM Preferences", DBConn);
            System.Data.OleDb.OleDbDataAdapter oleDaPrefs = new System.Data.OleDb.OleDbDataAdapter(oleCmdPrefs);
            oleDaPrefs.Fill(dsPrefs);
            System.Data.DataTable tblPrefs = dsPrefs.Tables[0];
            System.Data.DataRow pref = tblPrefs.Rows[0];

            // The (bool), (int) and (string) casts here throw on DBNull. PrefsPassword and the two
            // Solterex columns use as string instead, so DBNull becomes null there.
            Const.preferences.CompressAttachments = (bool)pref["CompressAttachments"];
            Const.preferences.EncryptAttachments = (bool)pref["EncryptAttachments"];
            Const.preferences.ExtractAttachments = (bool)pref["ExtractAttachments"];
            Const.preferences.UseDomainRestrictions = (bool)pref["UseDomainRestrictions"];
            Const.preferences.UseEmailAddressRestrictions = (bool)pref["UseEmailRestrictions"];
            Const.preferences.UseSmallFileExclusions = (bool)pref["UseSmallFileExclusions"];
            Const.preferences.UseFileExtensionExclusions = (bool)pref["UseFileExtensionExclusions"];
            Const.preferences.SmallFileSizeKB = (int)pref["SmallFileSizeKB"];
            Const.preferences.StaticFileName = (string)pref["StaticFileName"];
            Const.preferences.EncryptMessages = (bool)pref["EncryptMessages"];
            Const.preferences.DecryptMessages = (bool)pref["DecryptMessages"];
            Const.preferences.NeverStorePasswords = (bool)pref["NeverStorePasswords"];
            Const.preferences.PrefsPassword = pref["PrefsPassword"] as string;
            Const.preferences.SolterexUsername = pref["SolterexUsername"] as string;
            Const.preferences.SolterexPassword = pref["SolterexPassword"] as string;
            // ToString turns DBNull into an empty string, so a missing install date counts as a
            // new install and is set to now.
            string newInst = pref["InstallDate"].ToString();
            if (string.IsNullOrEmpty(newInst))
            {
                Const.preferences.installDate = DateTime.Now;
                isNewUser = true;
            }
            else
            {
                DateTime dt = DateTime.Now;
                try
                {
                    // A parsed date before 1990, or text XmlConvert cannot parse, falls back to
                    // now.
                    dt = XmlConvert.ToDateTime(newInst);
                    if (dt.Year < 1990)
                    {
                        dt = DateTime.Now;
                    }
                }
                catch (FormatException)
                {
                    dt = DateTime.Now;
                }
                Const.preferences.installDate = dt;
            }
            // Clock check: a stored last-used time later than now sets isTimeCheated, and in that
            // case LastUsedDate is not refreshed. An unparseable value becomes now, which is not
            // in the future, so it never sets the flag.
            string newLastUsed = pref["LastUsedDate"].ToString();
            if (!string.IsNullOrEmpty(newLastUsed))
            {
                DateTime dt = DateTime.Now;
                try
                {
                    dt = XmlConvert.ToDateTime(newLastUsed);
                }
                catch (FormatException)
                {
                    dt = DateTime.Now;
                }
                // For example, a stored 12:00 read at 11:30 gives a difference of minus 30
                // minutes; TotalMilliseconds is negative and the flag is set.
                if ((DateTime.Now-dt).TotalMilliseconds<0)
                {
                    isTimeCheated = true;
                }
                else
                {
                    Const.preferences.LastUsedDate = DateTime.Now;
                }
            }
            else
            {
                // An empty LastUsedDate column, as on a new install, simply starts at now.
                Const.preferences.LastUsedDate = DateTime.Now;
            }

            Const.preferences.MajorVersion = pref["MajorVersion"] as string;
            if (string.IsNullOrEmpty(Const.preferences.MajorVersion))
            {
                Const.preferences.MajorVersion =
                    typeof(Preferences).Assembly.GetName().Version.ToString();
            }
            else if (Const.preferences.MajorVersion !=
                typeof(Preferences).Assembly.GetName().Version.ToString())
            {
                try
                {
                    int oldv = int.Parse(Const.preferences.MajorVersion.Replace(".", ""));
                    int newv = int.Parse(typeof(Preferences).Assembly.GetName().Version.ToString().Replace(".", ""));
                    if (oldv < newv)
                    {
                        Const.preferences.installDate = DateTime.Now;
                        Const.preferences.LastUsedDate = DateTime.Now;
                    }
                }
                catch (Exception) 
                {                    
                }
                Const.preferences.MajorVersion = typeof(Preferences).Assembly.GetName().Version.ToString();
            }            
            Const.preferences.UserSignFileName = pref["UserSignFileName"].ToString();
            // Enum.Parse accepts either a member name or numeric text, and GetType on the current
            // property value supplies the enum type. An unknown value throws, which
            // LoadPreferences reports through Helpers.ShowException, and the write-back below is
            // then skipped.
            Const.preferences.CompressedFileNamingMethod = (CompressedFileNamingMethods)Enum.Parse(Const.preferences.CompressedFileNamingMethod.GetType(), pref["CompressionFileNamingMethod"].ToString());
            Const.preferences.DefaultEncryptionMethod = (EncryptionMethods)Enum.Parse(Const.preferences.DefaultEncryptionMethod.GetType(), pref["DefaultEncryptionMethod"].ToString());
            // Writes back the install date, last-used date and version settled above.
            UpdatePreferences();
        }

        /// <summary>
        /// Adds columns that older databases may lack, through a separate ADODB connection to the
        /// file from Paths.GetDataFile. It runs on every load. Each ALTER TABLE has its own empty
        /// catch, so a statement for a column that already exists fails on its own and the rest
        /// still run. A failure to open the connection is swallowed too.
        /// </summary>
        private void AddCExtraColumns()
        {
            ADODB.Connection dbConn = new ADODB.Connection();
            try
            {
                object sqlresult = new object();
                string dataPath = Paths.GetDataFile();
                string strConn = DB.Provider() + dataPath + ";Persist Security Info=True;Jet OLEDB:Database Password=DB_PASSWORD_PLACEHOLDER";
                 
                dbConn.Open(strConn, "", "", 0);
                List<string> sqlCmds = new List<string>();
                sqlCmds.Add(string.Format("ALTER TABLE EmailPasswords ADD COLUMN {0} YesNo No;", "InvertExtension"));
                sqlCmds.Add(string.Format("ALTER TABLE EmailPasswords ADD COLUMN {0} text MSG;", "MessageType"));
                sqlCmds.Add(string.Format("ALTER TABLE Preferences ADD COLUMN {0} YesNo No;", "NeverStorePasswords"));
                sqlCmds.Add(string.Format("ALTER TABLE Preferences ADD COLUMN {0} text;", "PrefsPassword"));
                sqlCmds.Add(string.Format("ALTER TABLE Preferences ADD COLUMN {0} text;", "InstallDate"));
                sqlCmds.Add(string.Format("ALTER TABLE Preferences ADD COLUMN {0} text;", "LastUsedDate"));
                sqlCmds.Add(string.Format("ALTER TABLE Preferences ADD COLUMN {0} text;", "MajorVersion"));
                sqlCmds.Add(string.Format("ALTER TABLE Preferences ADD COLUMN {0} text;", "UserSignFileName"));
                foreach (string sql in sqlCmds)
                {
                    try
                    {
                        dbConn.Execute(sql, out sqlresult, 0);
                    }
                    catch
                    {
                    }
                }
            }
            catch
            { }
            finally
            {
                // Close throws on a connection that never opened.
                try { dbConn.Close(); } catch { }
            }
        }
        /// <summary>
        /// Same pattern as AddCExtraColumns, limited to the two Solterex text columns; it is called
        /// only when CheckForSolterexColumns finds one of them missing.
        /// </summary>
        private void AddSolterexExtraColumns()
        {
            ADODB.Connection dbConn = new ADODB.Connection();
            try
            {
                object sqlresult = new object();
                string dataPath = Paths.GetDataFile();
                string strConn = DB.Provider() + dataPath + ";Persist Security Info=True;Jet OLEDB:Database Password=DB_PASSWORD_PLACEHOLDER";

                dbConn.Open(strConn, "", "", 0);
                List<string> sqlCmds = new List<string>();
                sqlCmds.Add(string.Format("ALTER TABLE Preferences ADD COLUMN {0} text;", "SolterexUsername"));
                sqlCmds.Add(string.Format("ALTER TABLE Preferences ADD COLUMN {0} text;", "SolterexPassword"));
                foreach (string sql in sqlCmds)
                {
                    try
                    {
                        dbConn.Execute(sql, out sqlresult, 0);
                    }
                    catch
                    {
                    }
                }
            }
            catch
            { }
            finally
            {
                // Close throws on a connection that never opened.
                try { dbConn.Close(); } catch { }
            }
        }
        /// <summary>
        /// Reads the target table through Const.preferences, so the ExcludedFileExtensions getter
        /// must store the set before calling this. Clear before Fill makes a second call replace
        /// the list rather than add the same rows again.
        /// </summary>
        private void LoadExcludedFileExtensions()
        {
            System.Data.OleDb.OleDbCommand oleCmdex = null;
            System.Data.OleDb.OleDbDataAdapter oleDaex = null;
            System.Data.DataTable extensionsTable = null;

            oleCmdex = new System.Data.OleDb.OleDbCommand("SELECT * FROM ExcludedFileExtensions", DBConn);
            oleDaex = new System.Data.OleDb.OleDbDataAdapter(oleCmdex);
            extensionsTable = Const.preferences.ExcludedFileExtensions.ExcludedFileExtensions;
            extensionsTable.Clear();
            oleDaex.Fill(extensionsTable);
        }
        /// <summary>
        /// Same Clear-then-Fill load as LoadExcludedFileExtensions, for the ExcludedDomains table.
        /// </summary>
        private void LoadExcludedDomains()
        {
            System.Data.OleDb.OleDbCommand oleCmdex = null;
            System.Data.OleDb.OleDbDataAdapter oleDaex = null;
            System.Data.DataTable domainsTable = null;

            oleCmdex = new System.Data.OleDb.OleDbCommand("SELECT * FROM ExcludedDomains", DBConn);
            oleDaex = new System.Data.OleDb.OleDbDataAdapter(oleCmdex);
            domainsTable = Const.preferences.ExcludedDomains.ExcludedDomains; 
            domainsTable.Clear();
            oleDaex.Fill(domainsTable);
        }
        /// <summary>
        /// Same Clear-then-Fill load as LoadExcludedFileExtensions, for the ExcludedEmails table.
        /// </summary>
        private void LoadExcludedEmails()
        {
            System.Data.OleDb.OleDbCommand oleCmdex = null;
            System.Data.OleDb.OleDbDataAdapter oleDaex = null;
            System.Data.DataTable emailsTable = null;

            oleCmdex = new System.Data.OleDb.OleDbCommand("SELECT * FROM ExcludedEmails", DBConn);
            oleDaex = new System.Data.OleDb.OleDbDataAdapter(oleCmdex);
            emailsTable = Const.preferences.ExcludedEmails.ExcludedEmails; 
            emailsTable.Clear();
            oleDaex.Fill(emailsTable);
        }
        /// <summary>
        /// Runs AddCExtraColumns first so that InvertExtension and MessageType exist before the
        /// password table is selected. There is no Clear here, so rows already in the table stay,
        /// and Fill adds to them, merging by primary key only if the typed table defines one.
        /// </summary>
        private void LoadEmailPasswords()
        {
            AddCExtraColumns();
            System.Data.OleDb.OleDbCommand oleCmdex = null;
            System.Data.OleDb.OleDbDataAdapter oleDaex = null;
            System.Data.DataTable tblPassTable = null;

            oleCmdex = new System.Data.OleDb.OleDbCommand("SELECT * FROM EmailPasswords", DBConn);
            oleDaex = new System.Data.OleDb.OleDbDataAdapter(oleCmdex);
            tblPassTable = Const.preferences.EmailPasswords.EmailPasswords;
            oleDaex.Fill(tblPassTable);
        }

        /// <summary>
        /// Created on first read and shared by every load and save method. DB.ResetConnString
        /// receives it by reference before it is returned. Within this class, only LoadPreferences
        /// opens it.
        /// </summary>
        public System.Data.OleDb.OleDbConnection DBConn
        {
            get
            {
                if (loadConn == null)
                {
                    loadConn = new System.Data.OleDb.OleDbConnection();
                    DB.ResetConnString(ref loadConn);
                }
                return loadConn;
            }
        }
        private System.Data.OleDb.OleDbConnection loadConn = null;
        # endregion
    }
    #endregion

    public static class Users
    {
        static WindowsPrincipal principal;
        public static string CurrentUserName
        {
            get
            {
                if (principal == null)
                    principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());

                return principal.Identity.Name.Substring(principal.Identity.Name.LastIndexOf(@"\") + 1);
            }
        }

        /// <summary>
        /// Caught by LoadPreferences, which then shows the unauthorised message instead of the
        /// generic exception dialog.
        /// </summary>
        public class UserNotAuthenticatedException : Exception { public UserNotAuthenticatedException() { } }
        internal static bool IsAuthenticated
        {
            get
            {
                return true;
            }
        }
        private static void SetOwnerHash()
        {
        }
    }
}
