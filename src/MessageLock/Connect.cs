/*
 * Implements the Outlook add-in's COM entry object: Outlook calls OnConnection, which starts a
 * background licence check, sets up logging, records the Outlook version, and starts mail watching
 * and the add-in communication form. The constructor loads the service settings and dialogs, and a
 * pair of BackgroundWorkers sign in to the delivery service, reopening the setup dialog until
 * login succeeds or the user defers. A send is handed over through ProcessSend: the item is stored
 * in a field and a one-shot timer runs processSendEx. That method logs in, enforces free-account
 * limits, resolves recipient addresses, gets or reuses a per-recipient password, saves attachments
 * and uploads on a worker thread behind a modal progress form. The rest holds static helpers
 * shared by the add-in: Outlook version flags, inbound decrypt and unzip, folder switching,
 * current-user lookup and user properties.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.ComponentModel;
using System.Threading;
using System.Diagnostics;
using System.Collections;
using System.Text;
using Interop.Redemption;
using Extensibility;
using Microsoft.Office.Core;
using System.Resources;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;
using System.IO;
using MessageLock.Classes;
using MessageLock.Classes.GUI;
using MessageLock.Classes.Utility;
using WelneVik.GUI;
using DialogResult = System.Windows.Forms.DialogResult;
using WelneVik.Impl;
using WelneVik.Impl.Windows;
using Stopwatch = System.Diagnostics.Stopwatch;

namespace MessageLock
{
	/// <summary>
	///   The object for implementing an Add-in.
	/// </summary>
	[Guid("F3D6707F-ADD0-4ADA-BB1C-E320CB7F3C9F")]

	[ComVisible(true)]
	[ProgId("MessageLock.Connect")]
	public partial class Connect : RibbonInterface, IDTExtensibility2
	{
        /// <summary>
        /// Runs the licence check off the UI thread; its completion handler runs back on the thread
        /// that started it, so the licence dialog is shown there.
        /// </summary>
        private BackgroundWorker bWorkerLicens;
        /// <summary>
        /// Runs the service login off the UI thread; ShowSolterexStartupDialog starts it after the
        /// user enters credentials.
        /// </summary>
        private BackgroundWorker bWorkerSolterex;
        /// <summary>
        /// With no saved username it reports failure without an exception and without a network
        /// call, so the completion handler goes straight to the setup dialog.
        /// </summary>
        private void bWorkerSolterex_DoWork(object sender, DoWorkEventArgs e)
        {
            if (string.IsNullOrEmpty(_settings.SolterexUsername))
            {
                e.Result = new SolterexStartupResult(false, null, null);
            }
            else
            {
                e.Result = SolterexStartup();
            }
        }

        private void bWorkerSolterex_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // DoWork always sets Result, so logres is a SolterexStartupResult whenever DoWork
            // finished without throwing.
            SolterexStartupResult logres = e.Result as SolterexStartupResult;
            if (!logres.Success)
            {
                // A non-null Exception means the server could not be reached, as SolterexStartup
                // reports only a WebException this way; a plain failed login has no exception.
                if (logres.Exception != null)
                {
                    if (MessageBox.Show(SolterexUtility.GetOutlookMainWindowHandle(),
                      "Solterex add in was unable to connect to solterex server. Click OK to try again or Cancel to configure solterex later." + logres.Exception.Message,	 "Error",
      MessageBoxButtons.OKCancel, MessageBoxIcon.Hand) == DialogResult.OK)
                    {
                        // Choosing OK reopens the setup dialog, which on OK starts bWorkerSolterex
                        // again, so connect, fail, ask repeats until login succeeds or the user
                        // cancels.
                        ShowSolterexStartupDialog();
                    }
                    else
                    {
                        // Cancel sets ConfigureLater and saves it; processSendEx later checks this
                        // flag to tell the user to configure the account instead of reporting a
                        // network error.
                        _settings.ConfigureLater = true;
                        _settings.Save();
                    }
                }
                else
                {
                    // Login was refused without a network error, so the user is asked for
                    // credentials again.
                    ShowSolterexStartupDialog();
                }

            }
        }

        Outlook.Inspectors oInspectors = null;
		Outlook.Items oInbox = null;
		Outlook.NameSpace oSession = null;
		Outlook.MAPIFolder oMAPIFolder = null;
		object addInInstance = null;
		MessageLockMenu MLockMenu = null;
        NewMailWatcher _mailWatcher = null;
        AddinCommunicationForm _AddinCommunicationForm = null;

		/// <summary>
		/// Holds the first two characters of Outlook's version string, for example "15" from
		/// "15.0.4569"; initOLVersion and HasRibbon read it.
		/// </summary>
		public static string versionMajor = null;
		//バージョン文字列 初期化

        private static bool _evaluation = false;
        public static bool Evaluation
        {
            get
            {
                return Connect._evaluation;
            }

            set
            {
                Connect._evaluation = value;
            }
        }

		/// <summary>
		/// Shared across the add-in; CurUserFromSession builds the current user's address from it.
		/// </summary>
		public static SafeCurrentUser currentUser = new SafeCurrentUser();

        /// <summary>
        /// Set by the constructor so other code can reach the one loaded add-in object through
        /// CurrentInstance.
        /// </summary>
        private static Connect _currentInstance = null;
        public static Connect CurrentInstance
        {
            get
            {
                return Connect._currentInstance;
            }

            set
            {
                Connect._currentInstance = value;

            }
        }
		/// <summary>
		/// Outlook creates this object through COM before calling OnConnection, so only setup
		/// without Outlook objects happens here.
		/// </summary>
		public Connect()
		{
            try
            {
                CurrentInstance = this;
                // Makes resource lookups and UI text follow the user's regional culture rather
                // than the installed UI language.
                System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture;
                bWorkerLicens = new BackgroundWorker();
                bWorkerLicens.DoWork += new DoWorkEventHandler(bWorkerLicens_DoWork);
                bWorkerLicens.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bWorkerLicens_RunWorkerCompleted);
                bWorkerSolterex = new BackgroundWorker();
                bWorkerSolterex.DoWork += new DoWorkEventHandler(bWorkerSolterex_DoWork);
                bWorkerSolterex.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bWorkerSolterex_RunWorkerCompleted);
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            // Called outside the try, so settings and dialogs are created even if the worker setup
            // throws.
            InitSolterex();
		}

        private void bWorkerLicens_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a thread-pool thread, so no UI is touched here; the dialog is left to the
            // completion handler.
            MessageLock.Classes.LicenseValidator.Instance.ValidateLicenseOnStartup();
        }

        private void bWorkerLicens_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            MessageLock.Classes.LicenseValidator.Instance.ShowLicenseDialogIfNeeded();
        }

		/// <summary>
		/// Outlook calls this once when loading the add-in; app is assigned here, and IsStarted and
		/// the other lifecycle methods depend on it being set.
		/// </summary>
		public void OnConnection(object application, Extensibility.ext_ConnectMode connectMode, object addInInst, ref System.Array custom)
		{
            Stopwatch st = Stopwatch.StartNew();
			try
			{
                // The licence check starts before logging is configured, so it runs alongside the
                // rest of startup.
                bWorkerLicens.RunWorkerAsync();
				InitLog();
				Log.Debug("============================================================================");
				Log.Debug("Version: " + typeof(Connect).Assembly.GetName().Version);
				Log.Debug("============================================================================");
				Log.Debug(string.Format("{0} Mode: {1}, instance: {2}",System.Reflection.MethodInfo.GetCurrentMethod().Name,connectMode, addInInst));
				if (application == null)
					return;
                // When Outlook's command line contains -Embedding, the process was started by COM
                // automation rather than by the user, and the add-in stays inactive with app left
                // null.
                if (!(Environment.CommandLine.IndexOf("-Embedding") < 0))
                    return;
                
				addInInstance = addInInst;
				app = (Outlook.Application)application;

				// Takes only the major version, for example "12" from "12.0.6423"; a version such
				// as "9.0..." yields "9.", which initOLVersion tests by its first character.
				versionMajor = app.Version.Substring(0, 2);//バジョン文字列取得
                oVersionFull = app.Version;
				Log.Debug(string.Format(Resources.strOutlookVer, app.Version));
				// Must run before InitAddin and the OL2000 check below, since both depend on
				// olVersion.
				initOLVersion();

				InitAddin();
                _mailWatcher = new NewMailWatcher();
                if (OLVersion.OL2000 == olVersion)
                {
                    // Only Outlook 2000 starts the watcher here; other versions feed it from
                    // Items_ItemAdd.
                    _mailWatcher.Start(false);
                }
                Log.Debug(String.Format("Method onconnection before addincommunication form: {0}", st.ElapsedMilliseconds.ToString()));
                _AddinCommunicationForm = new AddinCommunicationForm();
                _AddinCommunicationForm.Show();
                // Messages from other add-in instances arrive through this form and are handled by
                // OnCommunicationMessageReceived.
                _AddinCommunicationForm.SubscribeToCommunication(OnCommunicationMessageReceived);
                Log.Debug(String.Format("Method onconnection before initing solterex: {0}", st.ElapsedMilliseconds.ToString()));
            }
			catch (System.Exception ex)
			{
				Helpers.ShowException(ex, true);
			}
            Log.Debug(String.Format("Method onconnection end: {0}", st.ElapsedMilliseconds.ToString()));

		}


		#region Solterex
    

		/// <summary>
		/// Runs on bWorkerSolterex's thread. A WebException becomes a failed result that carries the
		/// exception, so the completion handler offers a retry. Any other exception is not caught
		/// here.
		/// </summary>
		SolterexStartupResult SolterexStartup()
		{
			string passphrase = string.Empty;
			string solterexMsg = string.Empty;
			string licenseType = string.Empty;

			bool requirePassphrase = false;
			bool loginSuccess = false;
			try
			{
                int accountStatus = 0;
                // The passphrase, licence type and account status that Logon returns are discarded
                // here; only success and the message are used.
                loginSuccess = SolterexUtility.Logon(Settings.SolterexUsername, 
                    Settings.SolterexPassword, ref passphrase,
						ref solterexMsg, ref licenseType, ref requirePassphrase, ref accountStatus);
			}
			catch (System.Net.WebException ex)
			{
				return new SolterexStartupResult(false, ex, "Solterex add in was unable to connect to solterex server. ");
			}
			return new SolterexStartupResult(loginSuccess, null, solterexMsg);

		}

		/// <summary>
		/// OK saves the entered credentials and retries login in the background; Cancel marks the
		/// account as configure-later so startup stops asking.
		/// </summary>
		public void ShowSolterexStartupDialog()
		{
			if (_setupDialog.ShowDialog(SolterexUtility.GetOutlookMainWindowHandle()) == System.Windows.Forms.DialogResult.OK)
			{
				_settings.SolterexUsername = _setupDialog.Username;
				_settings.SolterexPassword = _setupDialog.Password;
				_settings.Save();

				// Do the login logic in background thread.
				bWorkerSolterex.RunWorkerAsync();
			}
			else
			{
				_settings.ConfigureLater = true;
				_settings.Save();
			}
		}

		/// <summary>
		/// Called from the constructor; every dialog and the timer are created once here and reused
		/// for the add-in's lifetime.
		/// </summary>
		private void InitSolterex()
		{
			// The service address can be pointed elsewhere (the stand-in server) by the environment.
			SendParams.HOST = Environment.GetEnvironmentVariable("MESSAGELOCK_SERVICE_URL") ?? SendParams.HOST;
			// SolterexUtility's cleanup timer ticks on the thread that first touches the class: this one.
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(SolterexUtility).TypeHandle);
			try
			{
                _settings = WelneVik.Settings.Load();
			}
			catch
			{
				// If saved settings cannot be loaded for any reason, fresh settings start with an
				// empty, non-null Entries list, so FindEntryForEmail and Entries.Add in
				// processSendEx do not meet null.
				_settings = new WelneVik.Settings();
				_settings.Entries = new List<WelneVik.PasswordEntry>();
			}
			_setupDialog = new SetupDialog();
			_passphraseDialog = new InboxPassphraseDialog();
			_inboxProgress = new SolterexInboxProgress();
			_sendRequestDialog = new SendRequestDialog();
			_sendRequestConfirmation = new SendRequestConfirmation();
			dlg = new PasswordEntryDlg();
            // A one-shot 200 ms timer: AutoReset false makes it fire once per Start, and with no
            // SynchronizingObject, Elapsed runs on a thread-pool thread.
            _timer = new System.Timers.Timer(200);
            _timer.AutoReset = false;
            _timer.Enabled = false;
            _timer.Elapsed += new System.Timers.ElapsedEventHandler(_timer_Elapsed);
		}

        void _timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            processSendEx();
        }

		#endregion

		#region IDTExtensibility2 Members


        System.Timers.Timer _timer;

        /// <summary>
        /// The item waiting to be sent, handed from ProcessSend to processSendEx through the timer;
        /// processSendEx takes it into a local of its own as it starts and clears the field in its
        /// finally block unless a later ProcessSend has replaced it.
        /// </summary>
        Outlook.MailItem _mitem;
        EncryptionSettings currESettings;
        WelneVik.GUI.SetupDialog _setupDialog;
        WelneVik.GUI.InboxPassphraseDialog _passphraseDialog;
        WelneVik.GUI.SolterexInboxProgress _inboxProgress;
        WelneVik.Settings _settings;
        WelneVik.GUI.SendRequestDialog _sendRequestDialog;
        WelneVik.GUI.SendRequestConfirmation _sendRequestConfirmation;

        public WelneVik.Settings Settings
        {
            get
            {
                return _settings;
            }
        }

        public WelneVik.GUI.SolterexInboxProgress InboxProgress
        {
            get
            {
                return _inboxProgress;
            }
        }

        WelneVik.GUI.PasswordEntryDlg dlg;

        /// <summary>
        /// Only stores the item and starts the timer, so the send runs about 200 ms later on a pool
        /// thread. A second call before it fires replaces the stored item and restarts the wait.
        /// </summary>
        public void ProcessSend(BaseMailItem item, EncryptionSettings eSettings)
        {
            _mitem = item.wrapMailItem;
            currESettings = eSettings;
            _timer.Start();
        }

        /// <summary>
        /// Keeps RDOItems collections referenced, so their COM objects are not released while their
        /// events are in use.
        /// </summary>
        List<RDOItems> itemsKeepAlive = new List<RDOItems>();

        /// <summary>
        /// Runs on the timer's pool thread. Order: log in, handle a zero account status, enforce
        /// free-account limits, collect SMTP addresses, get the password, save attachments, extract
        /// the body, then start the upload thread and block on the progress dialog. Any failure
        /// after the early returns is logged and shown with the offer of a support mail.
        /// </summary>
        private void processSendEx()
        {
            // This send's own item: a later ProcessSend replaces the field while this one still runs.
            Outlook.MailItem _mitem = this._mitem;
            InspectorWrapper iw = null;
            Outlook.Attachments attachments = null;
            Outlook.Attachment curAttach = null;
            Outlook.Recipients recs = null;
            Outlook.Recipient rec = null;
            Outlook.NameSpace ns = null;
            Outlook.Recipient sender = null;
            Outlook.AddressEntry addressEntry = null;

            try
            {
                iw = new InspectorWrapper(_mitem.GetInspector);

                Log.Debug("processSendEx executing ...");

                WelneVik.Settings settings = Settings;

                string passphrase = string.Empty;
                string solterexMsg = string.Empty;
                string licenseType = string.Empty;

                bool requirePassphrase = false;
                bool loginSuccess = false;
                int accountStatus = 0;
                try
                {
                    // Logs in again on each send, since the licence type and account status read
                    // below come only from this call.
                    loginSuccess = SolterexUtility.Logon(settings.SolterexUsername, settings.SolterexPassword, ref passphrase,
						ref solterexMsg, ref licenseType, ref requirePassphrase, ref accountStatus);
                }
                catch (System.Net.WebException webEx)
                {
                    Log.Error(webEx.Message, webEx);
                    MessageBox.Show(SolterexUtility.GetOutlookMainWindowHandle(), "Solterex add in was unable to connect to solterex server. ", "Error",
        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }


                // A refused login with ConfigureLater set means the user never entered
                // credentials, so they get setup instructions instead of a connection error.
                if (!loginSuccess && Settings.ConfigureLater)
                {
                    MessageBox.Show(SolterexUtility.GetOutlookMainWindowHandle(), 
                        "Please configure your Solterex account first. Click on Settings button in Solterex group on the toolbar. "+
                        "Navigate to Account Settings tab and enter your solterex credentials.");
                    return;
                }

                if (!loginSuccess)
                {
                    MessageBox.Show(SolterexUtility.GetOutlookWindowHandle(iw.MInspector), "Unable to connect to the Solterex Server. Please make sure that you are connected to the internet.",
                           "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }

                // When Logon reports an account status of 0, the user is offered to enter an inbox
                // passphrase and the result is shown; the send continues either way.
                if (accountStatus == 0)
                {
                    InboxPassphraseDialog passphraseDlg = new InboxPassphraseDialog();
                    if (passphraseDlg.ShowDialog(SolterexUtility.GetOutlookMainWindowHandle()) == DialogResult.OK)
                    {
                        string errorMsg = null;
                        loginSuccess = SolterexUtility.RemoveInboxPassphrase(settings.SolterexUsername, settings.SolterexPassword, passphraseDlg.InboxPassphrase, ref errorMsg);
                        MessageBox.Show(SolterexUtility.GetOutlookMainWindowHandle(),
                            loginSuccess ? "Your account is successfully upgraded." : errorMsg,
                            loginSuccess ? "Success" : "Error",
                            MessageBoxButtons.OK,
                            loginSuccess ? MessageBoxIcon.Information : MessageBoxIcon.Error);
                    }
                    passphraseDlg.Dispose();
                }

                //Validating number of attachments
                //Validating number of recipients
                StringBuilder sbFinalMessage = new StringBuilder();
                bool moreThan1Attachment = false;
                attachments = _mitem.Attachments;
                // Pro and ProOffice licences skip the limit; for others, attachments referenced
                // inline in the HTML do not count. Example: 3 attachments with 2 of them
                // referenced as "cid:name" leaves totalAttachments at 1, which passes.
                if (attachments.Count > 1 && (licenseType != SolterexUtility.ProOfficeUser && licenseType != SolterexUtility.ProUser))
                {
                    int totalAttachments = attachments.Count;
                    // The body is lowercased once, so every attachment is tested against the same
                    // copy, with its file name lowercased too.
                    string body = string.IsNullOrEmpty(_mitem.HTMLBody) ? string.Empty : _mitem.HTMLBody.ToLower();
                    for (int j = 1; j <= attachments.Count; j++)
                    {
                        curAttach = attachments[j];
                        if (body.IndexOf(string.Format("cid:{0}", curAttach.FileName.ToLower())) >= 0)
                        {
                            totalAttachments--;
                        }
                        curAttach = null;
                        // Dropping the reference and collecting lets the attachment's
                        // runtime-callable wrapper be reclaimed before the next iteration.
                        GC.Collect();
                    }
                    if (totalAttachments > 1)
                    {
                        sbFinalMessage.Append("Your Free Solterex account lets you securely send 1 file attachment up to 15 MB to 1 person. ");
                        moreThan1Attachment = true;
                    }
                }
                recs = _mitem.Recipients;
                // Free accounts may have only one recipient; both limits add to one message, so
                // the user sees all violations in a single dialog.
                if (recs.Count > 1 && (licenseType != SolterexUtility.ProOfficeUser && licenseType != SolterexUtility.ProUser))
                {
                    sbFinalMessage.Append("Your Free Solterex account lets you to send a message to 1 person. ");
                    // The flag is reused for the recipient limit, so it means any free-account
                    // limit was exceeded.
                    moreThan1Attachment = true;
                }
                if (moreThan1Attachment)
                {
                    sbFinalMessage.Append("If you want to send multiple file attachments up to 1 GB to one or more people, please register for a Premium Solterex Account at https://securesend.example/AccountEx/SelectAccountType.");
                    MessageBox.Show(
                        SolterexUtility.GetOutlookWindowHandle(iw.MInspector),
                        sbFinalMessage.ToString(),
                        "Error",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Hand);
                    return;
                }

                RecipientsList recipientList = new RecipientsList();
                // Outlook collections are 1-based, hence j + 1.
                for (int j = 0; j < recs.Count; j++)
                {
                    rec = recs[j + 1];
                    addressEntry = rec.AddressEntry;
                    string email = null;
                    // Exchange ("EX") entries carry an internal address rather than SMTP, so
                    // Redemption resolves the SMTP address from the entry ID; other types use
                    // Address directly.
                    if (rec != null && rec.AddressEntry != null && rec.AddressEntry.Type == "EX")
                    {
                        RDOAddressEntry rdoAddEntry = _rdoSession.GetAddressEntryFromID(addressEntry.ID);
                        email = rdoAddEntry.SMTPAddress;
                        // The Redemption entry is released right away, so no COM reference
                        // outlives the iteration.
                        ManagedOffice.COMWrapper.Release(rdoAddEntry);
                        rdoAddEntry = null;
                    }
                    else
                    {
                        email = rec.Address;
                    }
                    recipientList.Add(new WelneVik.Impl.AddressEntryEx(rec.Name, email));
                    addressEntry = null;
                    rec = null;
                    GC.Collect();
                }
                // This string is both the recipient list sent to the service and the key for saved
                // passwords, so a password is reused only for the same recipients in the same
                // form.
                string emailAddresses = recipientList.ToString();
                
                string messagePassphrase = string.Empty;
                bool sendInvite = false;
                bool messagingEnabled = false;
                // When the service reports messaging is enabled for these recipients, no password
                // is asked for and messagePassphrase stays empty.
                messagingEnabled = SolterexUtility.CheckMessagingEnabled(recipientList, settings.SolterexUsername, settings.SolterexPassword);
                if (!messagingEnabled)
                {
                    WelneVik.PasswordEntry entry = settings.FindEntryForEmail(emailAddresses);
                    if (entry == null)
                    {
                        dlg.TopMost = true;
                        dlg.Clear();
                        // Cancel in the password dialog aborts the whole send.
                        if (dlg.ShowDialog(SolterexUtility.GetOutlookWindowHandle(iw.MInspector)) == System.Windows.Forms.DialogResult.OK)
                        {
                            messagePassphrase = dlg.Password;
                            sendInvite = dlg.Invite;
                            // A password is remembered for these recipients only when no invite is
                            // sent; with an invite it is used for this message alone.
                            if (!sendInvite)
                            {
                                WelneVik.PasswordEntry newEntry = new WelneVik.PasswordEntry();
                                newEntry.EmailAddress = emailAddresses;
                                newEntry.Password = messagePassphrase;
                                Settings.Entries.Add(newEntry);
                                Settings.Save();
                            }
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        messagePassphrase = entry.Password;
                    }
                }

                SolterexProgress frmSendSolterex = new SolterexProgress();
                frmSendSolterex.SwitchToProgress();

                // Created unset and passed to the upload thread inside SendParams; nothing else
                // uses it here.
                ManualResetEvent manualResetEvent = new ManualResetEvent(false);

                string[] filesCreated = new string[] { };
                if (attachments != null && attachments.Count > 0)
                {
                    // Attachments are written to temporary files, and their paths go to the upload
                    // thread; with none, an empty array is passed.
                    filesCreated = SolterexUtility.SaveAttachmentsTemp(_mitem);
                }
                // Captures the markup between <body...> and </body> so only the body content is
                // sent; without a match the whole HTMLBody is used.
                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("(?'startTag'<body[^>]*>)(?'msg'.*)(?'endTag'</body>)", System.Text.RegularExpressions.RegexOptions.Singleline);
                System.Text.RegularExpressions.Match match = regex.Match(_mitem.HTMLBody);
                string message = string.Empty;
                if (match.Success && match.Groups.Count > 1)
                {
                    message = match.Groups["msg"].Value;
                }
                else
                {
                    message = _mitem.HTMLBody;
                }

                ns = iw.MInspector.Session;
                // The sender name sent to the service is the session's current user, not the
                // item's From field.
                sender = ns.CurrentUser;

                WelneVik.Impl.SendParams sendParam = new WelneVik.Impl.SendParams(sender.Name, emailAddresses, messagePassphrase, message,
                "CIPHER_ID_PLACEHOLDER|1", _mitem.Subject, filesCreated, settings.SolterexUsername, settings.SolterexPassword, frmSendSolterex, manualResetEvent,
                _mitem.ReadReceiptRequested, sendInvite);
                // Stored in a static field, so the upload code can reach the inspector of the
                // message being sent.
                SolterexUtility.Inspector = iw;
                ParameterizedThreadStart pst = new ParameterizedThreadStart(SolterexUtility.SendUsingSolterex);
                Thread tdSolterex = new Thread(pst);
                tdSolterex.Start(sendParam);
                Log.Debug("Before showing solterex progress dialog.");
                frmSendSolterex.TopMost = true;
                // ShowDialog blocks this pool thread until the progress form closes, so the
                // finally block runs only after that.
                frmSendSolterex.ShowDialog();
                Log.Debug("After showing solterex progress dialog.");
            }
            catch (System.Exception ex)
            {
                Log.Error(ex.Message, ex);
                ShowErrorMessage(ex.Message);
            }
            finally
            {
                if (_mitem != null)
                {
                    // Clearing the field, unless a later ProcessSend has replaced it, drops the
                    // reference to the sent item; the locals are cleared the same way.
                    Interlocked.CompareExchange(ref this._mitem, null, _mitem);
                    _mitem = null;
                }
                if (iw != null)
                {
                    iw = null;
                }
                if (attachments != null)
                {
                    attachments = null;
                }
                if (curAttach != null)
                {
                    curAttach = null;
                }
                if (recs != null)
                {
                    recs = null;
                }
                if (rec != null)
                {
                    rec = null;
                }
                if (ns != null)
                {
                    ns = null;
                }
                if (sender != null)
                {
                    sender = null;
                }
                if (addressEntry != null)
                {
                    addressEntry = null;
                }
            }
        }

        /// <summary>
        /// Only ClearCurrentMailItemEncryptProperties has an effect: it clears encryption options
        /// on the active inspector, if any, and refreshes the ribbon so buttons show the cleared
        /// state. Failures are only logged.
        /// </summary>
        private void OnCommunicationMessageReceived(object sender, CommunicationMessage msg)
        {
            try
            {
                Log.Debug(string.Format("Receive message type:{0} from {1} MailItemID:{2}", msg.MessageType, msg.SenderName, msg.MailItemID));
                if (msg.MessageType == CommunicationMessageType.SkipMessage)
                {
                    return;
                }
                else if (msg.MessageType == CommunicationMessageType.ClearCurrentMailItemEncryptProperties)
                {
                    InspectorWrapper iw = Context.GetActiveInspector();
                    if (iw != null)
                        iw.ClearEncryptOptions();
                    InvalidateRibbon();
                }
            }
            catch (System.Exception ex)
            {
                Log.Debug(string.Format("OnCommunicationMessageReceived failed: {0}", ex.Message));
            }
        }

		#endregion
		#region MailItem

        /// <summary>
        /// Items built from an object always use the CDOMailItem wrapper.
        /// </summary>
        public static BaseMailItem CreateMailItem(object item) 
        {
            return new CDOMailItem(item);
        }

        /// <summary>
        /// New items get an RDOMailItem except on Outlook 2000; every other reason, and Outlook
        /// 2000, use CDOMailItem.
        /// </summary>
        public static BaseMailItem CreateMailItem(string entryId, BaseMailItem.MailItemReason reason)
        {
            if (BaseMailItem.MailItemReason.New == reason
                && (OLVersion.OL2000 != olVersion)
                )
                return new RDOMailItem(entryId);
            else
                return new CDOMailItem(entryId);
        }
		#endregion
        #region EventHandler
		private void app_ItemSend(object item, ref bool CancelDefault)
		{
			Log.Debug("Item Send");
            Log.Debug(string.Format("Inspectors count: {0}", oInspectors.Count));
		}

		/// <summary>
		/// Wraps each new inspector window so its ribbon state can follow the item.
		/// FileNotFoundException and COMException are reported as a broken install, asking the user
		/// to reinstall.
		/// </summary>
		private void Inspectors_NewInspector(object inspector)
		{
            Log.Debug("Connect.Inspectors_NewInspector");
            if (inspector == null)
            {
                Log.Debug("Inspector is null");
                return;
            }
			try
			{
				InspectorWrapper iw = new InspectorWrapper(inspector);
                if (HasRibbon)
                    InvalidateRibbon();
			}
			catch (System.IO.FileNotFoundException)
			{
				MessageBox.Show(Resources.strReinstall, Resources.strMessageLock, MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			catch (System.Runtime.InteropServices.COMException)
			{
				MessageBox.Show(Resources.strReinstall, Resources.strMessageLock, MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			catch (System.Exception ex)
			{
				Helpers.ShowException(ex, true);
			}
		}

		/// <summary>
		/// Applies inbound processing to one received item. It does nothing when both preferences
		/// are off, for non-mail items, items without a sender address, or while the user is not
		/// authenticated.
		/// </summary>
		public static void DoProcessInboundMessage(BaseMailItem ogMailItem)
		{
			Log.Debug("Connect.DoProcessInboundMessage");

			bool done = false;

			try
			{
				if (!Const.preferences.DecryptMessages && !Const.preferences.ExtractAttachments)
				{
					return;
				}

				if (!ogMailItem.IsMailItem())
					return;

				if (string.IsNullOrEmpty(ogMailItem.SenderEmailAddress))
					return;

                if (!Users.IsAuthenticated)
                {
                    return;
                }


				if (Const.preferences.DecryptMessages)
				{
					// Decryption runs before unzipping, so attachments produced by decryption are
					// unzipped in the same pass; each step saves only when it changed the item.
					done = ogMailItem.ExtractInEmail(-1);
					if (done)
						ogMailItem.Save();

					Log.Debug("ML DecryptMessage:" + done);
				}

				if (Const.preferences.ExtractAttachments)
				{
					Log.Debug("Connect.ItemAddCallback: UnzipAttachment");
					done = ogMailItem.UnzipInboundAttachments(false, false);
					if (done)
						ogMailItem.Save();

					Log.Debug("ML UnzipAttahmentMessage:" + done);
				}
			}
			catch (BaseMailItem.CancelPassException)
			{
			}
			catch (System.IO.FileNotFoundException)
			{
				MessageBox.Show(Resources.strReinstall, Resources.strMessageLock, MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
            catch (System.Runtime.InteropServices.COMException ex)
            {
                Helpers.ShowException(ex, true);
            }
			catch (System.Exception ex)
			{
				Helpers.ShowException(ex, true);
			}
		}

		private void oItems_ItemAdd(object item)
		{
            Log.Debug("Connect.oItems_ItemAdd");
			Log.Debug("Item Add Event (oItems_ItemAdd) <<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<");
		}
		#endregion

		/// <summary>
		///     Implements the OnDisconnection method of the IDTExtensibility2 interface.
		///     Receives notification that the Add-in is being unloaded.
		/// </summary>
		/// <param term='disconnectMode'>Describes how the Add-in is being unloaded.</param>
		/// <param term='custom'>Array of parameters that are host application specific.</param>
		/// <seealso class='IDTExtensibility2' />
		public void OnDisconnection(Extensibility.ext_DisconnectMode disconnectMode, ref System.Array custom)
		{
            Log.Debug("Connect.OnDisconnection");
			if (!IsStarted)
				return;

			if (m_eventsSwitch.Enabled)
			{
				Log.DebugFormat("OnDisConnection Mode: {0}, instance: {1}", disconnectMode);
			}
		}

		/// <summary>
		///     Implements the OnAddInsUpdate method of the IDTExtensibility2 interface. 
		///     Receives notification that the collection of Add-ins has changed.
		/// </summary>
		/// <param term='custom'>Array of parameters that are host application specific.</param>
		/// <seealso class='IDTExtensibility2' />		
		public void OnAddInsUpdate(ref System.Array custom)
		{
			Log.Debug("Connect.OnAddInsUpdate");
			if (!IsStarted)
				return;

			if (m_eventsSwitch.Enabled)
			{
				Log.Debug("Addin update");
			}
		}

		/// <summary>
		///     Implements the OnStartupComplete method of the IDTExtensibility2 interface.
		///     Receives notification that the host application has completed loading.
		/// </summary>
		/// <param term='custom'>Array of parameters that are host application specific.</param>
		/// <seealso class='IDTExtensibility2' />
		public void OnStartupComplete(ref System.Array custom)
		{
			Log.Debug("Connect.OnStartupComplete");
			if (!IsStarted)
				return;

			try
			{
				if (m_eventsSwitch.Enabled)
				{
					Log.Debug("start up complete");
				}
                Log.Debug("Inspectors count: " + oInspectors.Count);
            }
			catch (System.Exception ex)
			{
				Helpers.ShowException(ex, true);
			}
		}

		#region Common methods

		/// <summary>
		/// Wraps any open inspector that Context does not yet track, passing it through the same
		/// path as a newly opened window.
		/// </summary>
		private void CheckUnwrappedInspectors(object o)
		{
			InspectorWrapper existingWrapper;

			foreach (Outlook.Inspector insp in oInspectors)
			{
				existingWrapper = Context.FindInspectorByComHandler(insp);
                if (existingWrapper == null)
                {
					Inspectors_NewInspector(insp);
                }
			}
		}

		#endregion
		#region Events Sequence

        /// <summary>
        /// Passes true as the second argument for versions older than Outlook 2007, relying on the
        /// enum's declaration order.
        /// </summary>
        private void Items_ItemAdd(RDOMail Item)
		{
            _mailWatcher.ProcessItem(Item.EntryID, (OLVersion.OL2007 > olVersion));
		}

		private void app_NewMail()
		{
			Log.Debug("Connect.app_NewMail");
			Log.Debug("Item Add Event (app_NewMail) <<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<");
		}

		


		#endregion
		#region Initialization and Finalization

		private void InitLog()
		{
			// log4net is configured from an XML file embedded in the assembly, so logging needs no
			// file on disk.
			using (Stream log4netStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("MessageLock.config.log4net"))
			{
				log4net.Config.XmlConfigurator.Configure(log4netStream);
			}
		}

		/// <summary>
		///     Determining Outlook's version.
		/// </summary>
		private void initOLVersion()
		{
			Log.Debug("Connect.initOLVersion");

			// Only the first character is tested for 9, since Outlook 2000's string starts "9.";
			// "15" gives OL2013, and unlisted majors such as "13" or "16" keep the previous value,
			// by default OL2002.
			if ('9' == versionMajor[0])
				olVersion = OLVersion.OL2000;
			else if ("10" == versionMajor.Substring(0, 2))
				olVersion = OLVersion.OL2002;
			else if ("11" == versionMajor.Substring(0, 2))
				olVersion = OLVersion.OL2003;
			else if ("12" == versionMajor.Substring(0, 2))
				olVersion = OLVersion.OL2007;
			else if ("14" == versionMajor.Substring(0, 2))
                olVersion = OLVersion.OL2010;
            else if ("15" == versionMajor.Substring(0, 2))
                olVersion = OLVersion.OL2013;

			Log.Debug("Connect.initOLVersion: olVersion == " + olVersion.ToString());
		}
		#endregion
		#region Public

		/// <summary>
		/// Declared oldest first; code compares versions with &lt; and &gt;, so the order must stay
		/// chronological.
		/// </summary>
		public enum OLVersion
		{
			OL2000, OL2002, OL2003, OL2007, OL2010, OL2013
			//Outlookのバージョンの列挙型
		};
		/// <summary>
		/// Default used until initOLVersion runs and kept for versions it does not recognise.
		/// </summary>
		public static OLVersion olVersion = OLVersion.OL2002;//Outlookのバージョン
		public static string oVersionFull = "Unknown";

		/// <summary>
		/// The null argument binds to the MAPIFolder overload, because null does not convert to an
		/// enum, so this toggles between Inbox and Outbox.
		/// </summary>
		public static Outlook.MAPIFolder FlickFolder()
		{
			return FlickFolder(null);
		}

		/// <summary>
		/// Toggles between Inbox and Outbox, and returns the previous folder, only when the
		/// explorer already shows the given default folder; otherwise it returns null and changes
		/// nothing.
		/// </summary>
		public static Outlook.MAPIFolder FlickFolder(Outlook.OlDefaultFolders ifIs)
		{
			Outlook.Explorer explorer = app.ActiveExplorer();
			Outlook.MAPIFolder nowFolder = explorer.CurrentFolder;
			Outlook.MAPIFolder inboxFolder = app.Session.GetDefaultFolder(ifIs);
			Outlook.MAPIFolder retval = null;
			if (nowFolder.EntryID == inboxFolder.EntryID)
				retval = FlickFolder(null);
			return retval;
		}

		/// <summary>
		/// With null, the explorer switches from Inbox to Outbox, or from any other folder to
		/// Inbox; otherwise it goes to the given folder. The folder shown before the switch is
		/// returned.
		/// </summary>
		public static Outlook.MAPIFolder FlickFolder(Outlook.MAPIFolder to)
		{
			Outlook.Explorer explorer = Connect.app.ActiveExplorer();
			Outlook.MAPIFolder nowFolder = explorer.CurrentFolder;
			if (null == to)
			{
				Outlook.MAPIFolder inboxFolder = app.Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox);
				//受信ボックス
				Outlook.MAPIFolder sentFolder = app.Session.GetDefaultFolder(OlDefaultFolders.olFolderOutbox);
				//送信ボックス

				if (nowFolder.EntryID == inboxFolder.EntryID)
					explorer.CurrentFolder = sentFolder;
				else
					explorer.CurrentFolder = inboxFolder;
			}
			else
				explorer.CurrentFolder = to;

			return nowFolder;
		}
		#endregion
		#region Utility
        /// <summary>
        /// Opens the item non-modally, then disposes the wrapper and forces a collection so its COM
        /// references are let go.
        /// </summary>
        public static void DisplayItem(string entryId)
        {
            CDOMailItem item = new CDOMailItem(entryId);
            item.Display(false);
            item.Dispose();
            item = null;
            GC.Collect();
        }
		#endregion
		private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(Connect));

		/// <summary>
		/// Addin初期化されたか?
		/// </summary>
        public static Outlook.Application app = null;

		/// <summary>
		/// True once OnConnection has stored the Application object; lifecycle methods return early
		/// while it is false.
		/// </summary>
		public static bool IsStarted
		{
			get { return null != app; }
		}

		public static bool HasRibbon
		{
			get
			{
				try
				{
					// Ribbon support means Outlook 12 (2007) or newer. Example: "14" parses to 14
					// and gives true, while "9." fails to parse and gives false through the catch.
					return 12 <= int.Parse(versionMajor);
				}
				catch
				{
					return false;
				}
			}
		}

		private static RDOSession _rdoSession = null;

		public static RDOSession rdoSession
		{
			get
			{
				return _rdoSession;
			}
		}

		/// <summary>
		/// Configured through the application's diagnostics switches; when enabled, lifecycle
		/// events are logged.
		/// </summary>
		private static System.Diagnostics.BooleanSwitch m_eventsSwitch = new System.Diagnostics.BooleanSwitch("Events", "Events Sequence");

        public static System.Collections.Hashtable itemButtons = new System.Collections.Hashtable(7); 

		/// <summary>
		/// Opens a separate Redemption session on the default profile without UI, reads the current
		/// user's SMTP address and name, and always logs off and releases it. Any failure,
		/// including an address MailAddress rejects, returns null.
		/// </summary>
		public static System.Net.Mail.MailAddress CurUserFromRDO()
		{
			RDOSession sess = null;
			System.Net.Mail.MailAddress mailAddr = null;
			try
			{
				sess = Redemption.RedemptionLoader.new_RDOSession();
				sess.Logon(Type.Missing, Type.Missing, false, false, Type.Missing, Type.Missing);
				mailAddr = new System.Net.Mail.MailAddress(sess.CurrentUser.SMTPAddress, sess.CurrentUser.Name);
			}
			catch (System.Exception ex)
			{
				Log.Debug(ex.ToString());
				mailAddr = null;
			}
			finally
			{
				if (null != sess)
				{
					try
					{
						sess.Logoff();
					}
					catch { };

					ManagedOffice.COMWrapper.Release(sess);
					sess = null;
				}
				GC.Collect();
			}
			return mailAddr;
		}

		/// <summary>
		/// Builds the address from the shared currentUser; if MailAddress rejects the address or
		/// name, the error is logged and null is returned.
		/// </summary>
		public static System.Net.Mail.MailAddress CurUserFromSession()
		{
			System.Net.Mail.MailAddress mailAddr = null;
			try
			{
				mailAddr = new System.Net.Mail.MailAddress(currentUser.SMTPAddress, currentUser.Name);
			}
			catch (System.Exception ex)
			{
				Log.Debug(ex.ToString());
				mailAddr = null;
			}
			return mailAddr;
		}

		/// <summary>
		/// Updates the named text property when it exists, otherwise adds it without adding a
		/// folder field; any exception is swallowed, so a failed write leaves the item unchanged
		/// with no error.
		/// </summary>
		public static void SetUserProperty(Outlook.MailItem mi, string propertyName, string value)
		{
			Outlook.UserProperties userProperties = null;
			Outlook.UserProperty userProperty = null;
			try
			{
				userProperties = mi.UserProperties;
				userProperty = userProperties[propertyName];
				if (userProperty != null)
				{
					userProperty.Value = value;
				}
				else
				{
					userProperty = userProperties.Add(propertyName, Microsoft.Office.Interop.Outlook.OlUserPropertyType.olText, false, Microsoft.Office.Interop.Outlook.OlUserPropertyType.olText);
					userProperty.Value = value;
				}
			}
			catch (System.Exception)
			{
			}
			finally
			{
				if (userProperty != null)
					userProperty = null;
				if (userProperties != null)
					userProperties = null;
			}
		}

		public static readonly string USE_SOLTEREX_PROP_NAME = "UseSolterex";

		public void ShowErrorMessage(string error)
		{
			WindowWrapper wrapper = SolterexUtility.GetOutlookMainWindowHandle();
			System.Windows.Forms.Control ctrl = wrapper == null ? null : System.Windows.Forms.Control.FromHandle(wrapper.Handle);
			// Control.FromHandle returns null for a window that no .NET control owns, and then the
			// box is shown on the current thread; otherwise the call is marshalled to the
			// control's thread.
			if (ctrl != null && ctrl.InvokeRequired)
			{
				ctrl.Invoke((System.Action)delegate()
				{
                    this.ShowErrorMessage(error);
				});
			}
			else
			{
				// Answering Yes opens a support mail item with the error text through
				// SupportMailer.
				if (MessageBox.Show(wrapper, "Unhandled error: " + error + " Send log file to securesend.example support?", "Error",
					MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
				{
					SupportMailer.CreateSendItem(Connect.app, error);
				}
			}
		}
	}
}
