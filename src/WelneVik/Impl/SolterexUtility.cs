/*
 * Uploads an Outlook message and its attachments to a web service, then finishes the send inside
 * Outlook. SendUsingSolterex takes a SendParams object and streams its fields, plus the files
 * written by SaveAttachmentsTemp, as one multipart POST. On success it only sets fireCleanup and
 * keeps the progress listener. The WinForms timer started in the static constructor then sees the
 * flag and runs the cleanup: it copies the draft into the Sent Items folder of a dedicated PST
 * through Redemption, deletes the temp files, and deletes and closes the draft. The static fields
 * _inspector, _sendParams, _statusString and _progressListener carry state between these steps.
 * The other public methods post small form requests and read line-based replies.
 */
using System;
using System.Windows.Forms;
using WelneVik.GUI;
using Microsoft.Office.Interop.Outlook;
using System.Runtime.InteropServices;
using System.Reflection;
using WelneVik.Impl.Windows;
using log4net;
using System.Text;
using System.Globalization;
using System.Net;
using System.IO;
using System.Net.NetworkInformation;
using System.Threading;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Diagnostics;
using Exception = System.Exception;
using MessageLock;


namespace WelneVik.Impl
{
    /// <summary>
    /// Every member is static and the send state sits in static fields, so a second send started
    /// before the first one's cleanup overwrites _sendParams and _statusString.
    /// </summary>
    public class SolterexUtility
    {
        /// <summary>
        /// Posted as the Version form value by CheckForUpdates; the server's reply alone decides
        /// whether a newer build is reported.
        /// </summary>
        public static readonly int Version = 354;

        /// <summary>
        /// Role names; Logon returns Anonymous as the role when the OK reply carries no role line.
        /// </summary>
        public static readonly string ProUser = "ProUser";
        public static readonly string ProOfficeUser = "ProOfficeUser";
        public static readonly string FreeUser = "FreeUser";
        public static readonly string Anonymous = "Anonymous";

        private static readonly ILog Log = LogManager.GetLogger(typeof(SolterexUtility));

        /// <summary>
        /// Set by SendUsingSolterex after a successful upload, then read and cleared by
        /// timer_Elapsed. It is volatile because the timer tick may run on a different thread from
        /// the one that set it.
        /// </summary>
        private static volatile bool fireCleanup = false;
        /// <summary>
        /// A WinForms timer, so its ticks arrive through the message loop of the thread that first
        /// touched the class, and the Outlook calls in the cleanup run there.
        /// </summary>
        private static System.Windows.Forms.Timer timer;

        /// <summary>
        /// Mail window whose item the cleanup copies, deletes and closes. It must be set before a
        /// send succeeds, and every cleanup pass sets it back to null.
        /// </summary>
        public static MessageLock.InspectorWrapper Inspector
        {
            get { return _inspector; }
            set { _inspector = value; }
        }

        private static MessageLock.InspectorWrapper _inspector;
        /// <summary>
        /// Taken from SendParams when a send succeeds, so the cleanup can still switch the progress
        /// UI to finished after _sendParams has been cleared.
        /// </summary>
        private static SolterexProgress _progressListener;

        /// <summary>
        /// Fixed subfolder under the user temp path; CreateTempFolder makes one random folder
        /// inside it per call.
        /// </summary>
        private const string _TempSubFolder = "MessageLock Temporary Data";

        /// <summary>
        /// Current send's parameters. saveMessageToSentFolder reads the progress listener and temp
        /// file list from here and sets it to null once the copy and file deletion succeed.
        /// </summary>
        private static SendParams _sendParams = null;
        /// <summary>
        /// Outcome text of the last send (success text or "Error: ..."). Cleanup status lines are
        /// built by appending to it.
        /// </summary>
        private static string _statusString = null;

        /// <summary>
        /// Starts the polling timer on the first use of the class. It keeps ticking for the life of
        /// the process, and each tick does nothing until fireCleanup is set.
        /// </summary>
        static SolterexUtility()
        {
            timer = new System.Windows.Forms.Timer();
            // A 300 ms interval means the cleanup begins at most about 300 ms after a successful
            // send sets the flag.
            timer.Interval = 300;
            timer.Enabled = true;
            timer.Tick += (timer_Elapsed);

        }

        /// <summary>
        /// Runs the post-send cleanup once per successful send. The flag is cleared before any work
        /// because Application.DoEvents below pumps messages and can deliver another tick; that
        /// tick then returns at once instead of starting a second cleanup.
        /// </summary>
        private static void timer_Elapsed(object sender, EventArgs e)
        {
            if (!fireCleanup)
                return;
            else
                fireCleanup = false;
            bool succeeded = false;
            // One pass: if it throws, the failure is logged and the loop ends, as a retry would
            // find _inspector already cleared by the finally block.
            while (!succeeded)
            {
                Microsoft.Office.Interop.Outlook._Application app = null;
                Microsoft.Office.Interop.Outlook.MailItem mail = null;

                try
                {
                    try
                    {
                        app = MessageLock.Connect.app;
                        mail = _inspector.mailItem.wrapMailItem;
                        // The sent copy is made first, while the draft still exists. If it throws,
                        // the delete and close below are skipped for this pass.
                        saveMessageToSentFolder(mail);

                        #region Close Mail Item on Outlook 2013

                        // Only when the Outlook version string starts with 15 is the item shown,
                        // messages pumped, saved and closed with discard before the delete.
                        // Failures in this block are logged and the pass continues.
                        if (app.Version.StartsWith("15"))
                        {
                            try
                            {
                                try
                                {
                                    ((Microsoft.Office.Interop.Outlook._MailItem)mail).Display(false);
                                }
                                catch (Exception x)
                                {
                                    Log.Error(@" (inspector.CurrentItem as MailItem).Display(false); failed", x);
                                }

                                // Pumps pending window messages, which can include timer ticks;
                                // those return at once because fireCleanup is already false.
                                System.Windows.Forms.Application.DoEvents();

                                mail.Save();

                                ((Microsoft.Office.Interop.Outlook._MailItem)mail).Close(OlInspectorClose.olDiscard);
                            }
                            catch (Exception x)
                            {
                                Log.Error(@" (inspector.CurrentItem as MailItem).Close(OlInspectorClose.olDiscard); failed", x);
                            }
                        }

                        #endregion

                        // Deleting the draft is best effort: a failure is logged and the inspector
                        // is still closed and the pass counted as done.
                        try
                        {
                            if (mail != null)
                            {
                                mail.Delete();
                            }
                        }
                        catch (Exception x)
                        {
                            Log.Error("(inspector.CurrentItem as MailItem).Delete(); failed", x);
                        }

                        // The item's Close above may already have closed the window and disposed
                        // the wrapper.
                        if (_inspector.MInspector != null)
                            _inspector.Close(false);

                        succeeded = true;
                    }
                    catch (Exception x)
                    {
                        succeeded = true;

                        Log.Error("Cleanup failed", x);
                    }
                }
                finally
                {
                    // Runs after every pass, whether it worked or not. It drops the inspector and
                    // mail references, forces a collection so released COM wrappers can be
                    // reclaimed, and switches the progress listener to finished.
                    _inspector = null;
                    mail = null;
                    GC.Collect();
                    _progressListener.SwitchToFinish();
                }
            }
            
        }

        /// <summary>
        /// Puts a sent-looking copy of the item into the dedicated store's Sent Items, then reports
        /// progress and deletes the temp files listed in _sendParams, which must still be set. It
        /// opens its own RDOSession and releases the RDO objects in finally. Any failure comes out
        /// as ApplicationException, which makes the caller's cleanup pass fail.
        /// </summary>
        static void saveMessageToSentFolder(Microsoft.Office.Interop.Outlook.MailItem item)
        {


            Interop.Redemption.RDOFolder sentMessagesFolder = null;
            Interop.Redemption.RDOAttachments attachments = null;

            Interop.Redemption.RDOSession rdoSession = null;


            Interop.Redemption.RDOMail orgItem = null;
            Interop.Redemption.RDOMail sendItem = null;

            try
            {
                
                rdoSession = Redemption.RedemptionLoader.new_RDOSession();
                // After Logon, MAPIOBJECT is replaced with the one read from Outlook's Namespace,
                // so this RDO session works on Outlook's own MAPI session and can open items by
                // their Outlook entry IDs.
                rdoSession.Logon(Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
                rdoSession.MAPIOBJECT = OLLateBoundPropertyGetHelper(MessageLock.Connect.app.Session, "MAPIOBJECT");

                // Finds or creates the top-level "Sent Items" folder in the dedicated PST and
                // returns its entry ID, which is then opened in this session.
                string folderId = CreateSolterexFolder(rdoSession, "Sent Items");
                sentMessagesFolder = rdoSession.GetFolderFromID(folderId , Missing.Value, Missing.Value);

               
                // Outlook assigns an EntryID only to saved items, so the draft is saved first.
                item.Save();
                string originalId = item.EntryID;
                orgItem = rdoSession.GetMessageFromID(originalId, null, null);

              
                

                // A new item is created inside the target folder and CopyTo fills it, so the copy
                // ends up in Sent Items and not beside the draft.
                sendItem = sentMessagesFolder.Items.Add(OlItemType.olMailItem);
                
                orgItem.CopyTo(sendItem);
                attachments = sendItem.Attachments;

                Log.DebugFormat("Attachments count in sent messages copy item: {0}", attachments.Count);
               
                // Marks the copy as sent at the current local time and as read, so the folder
                // shows it as a sent message rather than a draft.
                sendItem.SentOn =  DateTime.Now;
                sendItem.Sent = true;
                sendItem.MarkRead(true);
                sendItem.SaveSentMessageFolder = sentMessagesFolder;
                sendItem.Save();

                // Set to null after a successful copy, so the finally block skips releasing the
                // original in that case.
                orgItem = null;

                _sendParams.ProgressListener.SetStatusString(_statusString + "\r\nCopy saved in sent folder.");
                _sendParams.ProgressListener.SetStatusString(_statusString + "\r\nDeleting temp files.");
                // Temp files are removed only after the copy has been saved; if anything above
                // throws, they stay on disk.
                DeleteTempAttachments(_sendParams.files);
                _sendParams.ProgressListener.SetStatusString(_statusString + "\r\nTemp files deleted successfully.");

                // Cleared only on success, so after a failed pass a retry still finds the send's
                // file list and status text.
                _sendParams = null;
                _statusString = null;
            }
            catch (Exception err)
            {
                throw new ApplicationException("Error saving sent item to sent messages folder.", err);
            }
            finally
            {
                // Releases the RDO wrappers, children before the session. ReleaseComObject returns
                // the remaining reference count, and that count is logged after each release.
                int count = 0;

                if (attachments != null)
                {
                    count = ManagedOffice.COMWrapper.Release(attachments);
                    attachments = null;
                    Log.Debug(count);
                }

                if (orgItem != null)
                {
                    count = ManagedOffice.COMWrapper.Release(orgItem);
                    orgItem = null;
                    Log.Debug(count);
                }
                if (sendItem != null)
                {
                    count = ManagedOffice.COMWrapper.Release(sendItem);
                    sendItem = null;
                    Log.Debug(count);
                }

                if (sentMessagesFolder != null)
                {
                    sentMessagesFolder = null;
                }

                if (rdoSession != null)
                {
                    count = ManagedOffice.COMWrapper.Release(rdoSession);
                    rdoSession = null;
                    Log.Debug(count);
                }

                GC.Collect();
            }
        }

        /// <summary>
        /// Posts the build Version to the upgrade endpoint. It reports an update only when the
        /// reply starts with TRUE and splits on CRLF into exactly three non-empty lines. For
        /// example, TRUE, 360 and a URL line set lastVersion to 360 and downloadURL to the third
        /// line. Any other shape returns false, and so does any network or int.Parse error, with
        /// lastVersion left unchanged.
        /// </summary>
        public static bool CheckForUpdates(ref int lastVersion,ref string downloadURL)
        {
            try
            {
                // HOST is joined directly to the path, so it must end with a slash for the
                // endpoint address to form.
                WebRequest wr = WebRequest.Create(SendParams.HOST + "Service/SolterexOLAddInUpgrade");
                wr.Method = "POST";
                string postData = string.Format("Version={0}", Version);
                byte[] byteArray = Encoding.UTF8.GetBytes(postData);
                wr.ContentType = "application/x-www-form-urlencoded";
                wr.ContentLength = byteArray.Length;
                Stream dataStream = wr.GetRequestStream();
                dataStream.Write(byteArray, 0, byteArray.Length);
                dataStream.Close();
                WebResponse response = wr.GetResponse();
                dataStream = response.GetResponseStream();
                StreamReader reader = new StreamReader(dataStream);
                string responseFromServer = reader.ReadToEnd();
                reader.Close();
                dataStream.Close();
                response.Close();

                if (responseFromServer.StartsWith("TRUE"))
                {
                    // RemoveEmptyEntries drops blank lines, so a trailing CRLF does not add a
                    // fourth element and break the length check.
                    string[] responseParams = responseFromServer.Split(new string[] {"\r\n"}, StringSplitOptions.RemoveEmptyEntries);
                    if (responseParams.Length == 3)
                    {
                        lastVersion = int.Parse(responseParams[1]);
                        downloadURL = responseParams[2];
                        return true;
                    }
                    else
                        return false;
                }
                else
                    return false;
            }
            catch (Exception err)
            {
                SolterexUtility.Log.Error("Error, returning false.", err);
                return false;
            }
        }

        /// <summary>
        /// Checks the account with ValidateUserEx. After an OK first line, the later CRLF lines are
        /// read by position: role, then messagingEnabled, then profileVersion. For example, OK /
        /// ProUser / True / 2 gives ProUser, true and 2. A missing role line gives Anonymous and a
        /// missing flag line gives false. Any other reply becomes message. Exceptions, including a
        /// bool.Parse failure, return false with the exception text as message.
        /// </summary>
        public static bool Logon(string username, string password, ref string status, ref string message, ref string role, ref bool messagingEnabled, ref int profileVersion)
        {
            try
            {
                WebRequest wr = WebRequest.Create(SendParams.HOST + "Service/ValidateUserEx");
                wr.Method = "POST";
                string postData = string.Format("Username={0}&Password={1}", InboxLogic.UrlEncode(username), InboxLogic.UrlEncode(password));
                byte[] byteArray = Encoding.UTF8.GetBytes(postData);
                wr.ContentType = "application/x-www-form-urlencoded";
                wr.ContentLength = byteArray.Length;
                Stream dataStream = wr.GetRequestStream();
                dataStream.Write(byteArray, 0, byteArray.Length);
                dataStream.Close();
                WebResponse response = wr.GetResponse();
                // status comes from the HTTP status line and is filled in even when the body then
                // rejects the login.
                status = ((HttpWebResponse)response).StatusDescription;
                dataStream = response.GetResponseStream();
                StreamReader reader = new StreamReader(dataStream);
                string responseFromServer = reader.ReadToEnd();
                reader.Close();
                dataStream.Close();
                response.Close();

                if (responseFromServer.StartsWith("OK"))
                {
                    message = "Account test succeeded.";
                    string[] responseParams = responseFromServer.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                    role = (responseParams.Length > 1) ? responseParams[1] : Anonymous;
                    messagingEnabled = (responseParams.Length > 2) ? bool.Parse(responseParams[2]) : false;
                    if (responseParams.Length > 3)
                    {
                        // TryParse writes its out value even on failure, so a non-numeric fourth
                        // line sets profileVersion to 0. Without a fourth line, the caller's value
                        // is kept.
                        Int32.TryParse(responseParams[3], out profileVersion);
                    }
                    return true;
                }
                else
                {
                    message = responseFromServer;
                    return false;
                }
            }
            catch (Exception err)
            {
                SolterexUtility.Log.Error(err.Message, err);
                message = err.Message;
                return false;
            }
        }

        /// <summary>
        /// Same request and reply pattern as Logon, against ValidateInboxPassphrase. Success
        /// depends only on the body starting with OK; any other body is returned as message, and
        /// exceptions give false with their text.
        /// </summary>
        public static bool ValidateInboxPassphrase(string username, string password, string inboxPassphrase, ref string status, ref string message)
        {
            try
            {
                WebRequest wr = WebRequest.Create(SendParams.HOST + "Service/ValidateInboxPassphrase");
                wr.Method = "POST";
                string postData = string.Format("Username={0}&Password={1}&InboxPassphrase={2}", InboxLogic.UrlEncode(username), InboxLogic.UrlEncode(password), InboxLogic.UrlEncode(inboxPassphrase));
                byte[] byteArray = Encoding.UTF8.GetBytes(postData);
                wr.ContentType = "application/x-www-form-urlencoded";
                wr.ContentLength = byteArray.Length;
                Stream dataStream = wr.GetRequestStream();
                dataStream.Write(byteArray, 0, byteArray.Length);
                dataStream.Close();
                WebResponse response = wr.GetResponse();
                status = ((HttpWebResponse)response).StatusDescription;
                dataStream = response.GetResponseStream();
                StreamReader reader = new StreamReader(dataStream);
                string responseFromServer = reader.ReadToEnd();
                reader.Close();
                dataStream.Close();
                response.Close();

                if (responseFromServer.StartsWith("OK"))
                {
                    message = "Inbox credentials test success.";
                    string[] responseParams = responseFromServer.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                    return true;
                }
                else
                {
                    message = responseFromServer;
                    return false;
                }
            }
            catch (Exception err)
            {
                SolterexUtility.Log.Error(err.Message, err);
                message = err.Message;
                return false;
            }
        }

        /// <summary>
        /// Sends one recipientEmail field per recipient, followed by the account fields. Two
        /// recipients a and b give "recipientEmail=a&amp;recipientEmail=b&amp;acctUsername=...".
        /// The whole reply must be a Boolean literal. There is no catch here, so network errors and
        /// a reply bool.Parse rejects reach the caller as exceptions.
        /// </summary>
        public static bool CheckMessagingEnabled(List<AddressEntryEx> recps, string acctUsername, string acctPassword)
        {
            WebRequest wr = WebRequest.Create(SendParams.HOST + "Service/CheckMessagingEnabled");
            wr.Method = "POST";
            StringBuilder postParams = new StringBuilder();
            for (int i = 0; i < recps.Count; i++)
            {
                postParams.Append(string.Format("recipientEmail={0}&", InboxLogic.UrlEncode(recps[i].Address))); 
            }

            string postData = string.Format(postParams.ToString() + "acctUsername={0}&acctPassword={1}", InboxLogic.UrlEncode(acctUsername), InboxLogic.UrlEncode(acctPassword));
            byte[] byteArray = Encoding.UTF8.GetBytes(postData);
            wr.ContentType = "application/x-www-form-urlencoded";
            wr.ContentLength = byteArray.Length;
            Stream dataStream = wr.GetRequestStream();
            dataStream.Write(byteArray, 0, byteArray.Length);
            dataStream.Close();
            WebResponse response = wr.GetResponse();
            string status = ((HttpWebResponse)response).StatusDescription;
            dataStream = response.GetResponseStream();
            StreamReader reader = new StreamReader(dataStream);
            string responseFromServer = reader.ReadToEnd();
            reader.Close();
            dataStream.Close();
            response.Close();

            return bool.Parse(responseFromServer);
        }

        /// <summary>
        /// Uploads one message as multipart/form-data to the Service endpoint, with progress
        /// updates, and records the outcome in _statusString. param is expected to be a SendParams.
        /// Canceled is checked between files and between 1 KB chunks. In finally, success hands off
        /// to the timer cleanup, an error shows the text and finishes the progress UI, and Signal
        /// is set so a waiting thread can continue.
        /// </summary>
        public static void SendUsingSolterex(object param)
        {
            SolterexUtility.Log.Debug("Send using solterex executing.");
          
            // Also kept in the static field, because saveMessageToSentFolder later reads the files
            // and progress listener from _sendParams.
            SendParams sendParams = _sendParams = param as SendParams;
            bool error = false;
            try
            {
                sendParams.ProgressListener.SetStatusString("Establishing secure connection ...");
                int progress = 0;
                NameValueCollection postParams = new NameValueCollection();
                
                postParams.Add("SenderName", sendParams.SenderName);
                postParams.Add("RecipientEmailAddress", sendParams.RecipientEmailAddress);
                postParams.Add("Passphrase", sendParams.Passphrase);
                postParams.Add("Message", sendParams.Message);
                postParams.Add("Key", sendParams.Key);
                postParams.Add("Subject", sendParams.Subject);
                postParams.Add("Username", sendParams.AccountUsername);
                postParams.Add("Password", sendParams.AccountPassword);
                postParams.Add("returnRecpt", sendParams.ReturnRecpt.ToString());
                postParams.Add("Invite", sendParams.Invite.ToString());


                // The boundary is built from the current tick count in hex, so each request gets a
                // different delimiter.
                string boundary = "----------------------------" + DateTime.Now.Ticks.ToString("x");

                string url = SendParams.HOST + "Service";

                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
                request.ContentType = "multipart/form-data; boundary=" + boundary;
                request.Method = "POST";
                request.KeepAlive = false;
                // With write buffering off, ContentLength has to be known before GetRequestStream,
                // and the bytes written must match it. CalculateLength builds the same pieces the
                // loops below write.
                request.AllowWriteStreamBuffering = false;
                request.Credentials = CredentialCache.DefaultCredentials;

                // The delimiter is CRLF, two dashes, the boundary and CRLF. The same bytes follow
                // the last field and every file.
                byte[] boundarybytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");
                // The filename value is the full temp path from files, and each file part is named
                // file0, file1 and so on by index.
                string headerTemplate = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\n Content-Type: application/octet-stream\r\n\r\n";
                // Every field starts with its own delimiter, so the field loop needs no separate
                // delimiter write.
                string formdataTemplate = "\r\n--" + boundary + "\r\nContent-Disposition: form-data; name=\"{0}\";\r\n\r\n{1}";

                request.ContentLength = CalculateLength(formdataTemplate, sendParams.files, postParams, boundarybytes.Length, headerTemplate);
                // The timeout grows with size at one second per KiB, with a floor of 30 s. A
                // 5,242,880-byte body is 5,120 KiB, giving 5,120,000 ms; a 10,240-byte body gives
                // 10,000 ms, which is raised to 30,000.
                request.ReadWriteTimeout = (int)(request.ContentLength / 1024f) * 1000;
                if (request.ReadWriteTimeout < 30000)
                    request.ReadWriteTimeout = 30000;

                // The same figure is used for the overall request timeout and for the request
                // stream's read and write timeouts.
                request.Timeout = request.ReadWriteTimeout;

                Stream requestStream = request.GetRequestStream();
                requestStream.ReadTimeout = request.ReadWriteTimeout;
                requestStream.WriteTimeout = request.ReadWriteTimeout;
                sendParams.ProgressListener.SetStatusString("Secure connection established. Uploading message ...");
                // progress is a running count of bytes written, so UpdateProgress always receives
                // bytes so far against the precalculated total.
                foreach (string key in postParams.Keys)
                {
                    string formItem = string.Format(formdataTemplate, key, postParams[key]);
                    byte[] formItemBytes = System.Text.Encoding.UTF8.GetBytes(formItem);
                    requestStream.Write(formItemBytes, 0, formItemBytes.Length);
                    progress += formItemBytes.Length;
                    sendParams.ProgressListener.UpdateProgress(progress, request.ContentLength);
                }
                requestStream.Write(boundarybytes, 0, boundarybytes.Length);
                progress += boundarybytes.Length;
                sendParams.ProgressListener.UpdateProgress(progress, request.ContentLength);

                for (int i = 0; i < sendParams.files.Length; i++)
                {
                    // A cancel between files stops before the next header. A cancel during a file
                    // ends the read loop, but that file's trailing delimiter is still written and
                    // the stream closed.
                    if (sendParams.Canceled) break;
                    //header
                    string header = string.Format(headerTemplate, "file" + i, sendParams.files[i]);
                    byte[] headerbytes = System.Text.Encoding.UTF8.GetBytes(header);
                    requestStream.Write(headerbytes, 0, headerbytes.Length);
                    progress += headerbytes.Length;
                    sendParams.ProgressListener.UpdateProgress(progress, request.ContentLength);

                    // Reads the temp file in 1 KB chunks and reports progress after each chunk
                    // written.
                    FileStream fileStream = new FileStream(sendParams.files[i], FileMode.Open, FileAccess.Read);
                    byte[] buffer = new byte[1024];
                    int bytesRead = 0;
                    while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0 && !sendParams.Canceled)
                    {
                        requestStream.Write(buffer, 0, bytesRead);
                        progress += bytesRead;
                        sendParams.ProgressListener.UpdateProgress(progress, request.ContentLength);
                    }
                    requestStream.Write(boundarybytes, 0, boundarybytes.Length);
                    progress += boundarybytes.Length;
                    fileStream.Close();
                }
                requestStream.Close();

                // After a cancel the response is never requested; the stream has already been
                // closed above.
                if (!sendParams.Canceled)
                {
                    WebResponse response = request.GetResponse();
                    Stream responseStream = response.GetResponseStream();
                    StreamReader reader = new StreamReader(responseStream);
                    string responseData = reader.ReadToEnd();
                    response.Close();
             
                    // A reply starting with ERROR marks failure and takes its second non-empty
                    // line as the text: ERROR / Bad key gives "Error: Bad key". A single-line
                    // ERROR reply makes the indexing throw, and the catch below then records the
                    // exception text instead.
                    if (responseData.StartsWith("ERROR"))
                    {
                        error = true;
                        _statusString = "Error: " + responseData.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries)[1];
                    }
                    request = null;
                    response = null;
                }
            }
            catch (Exception err)
            {
                SolterexUtility.Log.Error(err.Message, err);
                error = true;
                _statusString = "Error: " + err.Message;
            }
            finally
            {
                try
                {
                    // Success replaces the status text. A cancel appends the cancel text to the
                    // current status; a null status counts as empty when concatenated.
                    if (!error && !sendParams.Canceled)
                        _statusString = "Your message has been sent successfully through Solterex.";
                    else if (sendParams.Canceled)
                    {
                        _statusString += "Sending of this message through solterex is canceled.";
                    }

                    // Success only sets fireCleanup and stores the listener; the timer does the
                    // Outlook work. A cancel takes neither branch, so the progress UI is not
                    // switched to finished here.
                    if (!error && !sendParams.Canceled)
                    {
                        Log.Debug("Message sent success. Starting cleanup task.");
                        // The listener is stored first: the timer may tick on the UI thread as
                        // soon as the flag is set.
                        _progressListener = sendParams.ProgressListener;
                        fireCleanup = true;

                    }
                    else if (error)
                    {
                        sendParams.ProgressListener.SwitchToFinish();
                        sendParams.ProgressListener.SetStatusString(_statusString);
                    }
                    // Set on every outcome, after the flags and status above, so a thread waiting
                    // on Signal sees them. If param was not a SendParams, this block throws on the
                    // null reference before reaching here, the error is logged and Signal is never
                    // set.
                    sendParams.Signal.Set();
                }
                catch (Exception err)
                {
                    Log.Error("Error in finally block:", err);
                }
                finally
                {
                }
            }
        }

        /// <summary>
        /// Reads a public instance property by name through reflection-based late binding.
        /// saveMessageToSentFolder uses it to fetch the Namespace's MAPIOBJECT. Any failure reaches
        /// the caller as an exception.
        /// </summary>
        public static object OLLateBoundPropertyGetHelper(object targetObject, string propertyName)
        {
            return targetObject.GetType().InvokeMember(
                propertyName,
                BindingFlags.Instance | BindingFlags.Public |
                BindingFlags.GetProperty, null, targetObject,
                null, CultureInfo.CurrentCulture);
        }
        /// <summary>
        /// Adds up exactly what SendUsingSolterex writes: each formatted field in UTF-8, one
        /// delimiter, then for each file its formatted header, its size on disk and a delimiter.
        /// One 1,000-byte file with a 120-byte header, 120 bytes of fields and a 44-byte delimiter
        /// total 1,328. Any change to the templates or write order must be repeated here, or the
        /// byte count will not match.
        /// </summary>
        static long CalculateLength(string formdataTemplate, string[] files, NameValueCollection postParams, int boundaryLength, string headerTemplate)
        {
            long length = 0;
            foreach (string key in postParams.Keys)
            {
                string formItem = string.Format(formdataTemplate, key, postParams[key]);
                // Counts bytes after UTF-8 encoding, not characters, so a non-ASCII subject adds
                // its multi-byte length, for example 2 bytes for é.
                byte[] formItemBytes = Encoding.UTF8.GetBytes(formItem);
                length += formItemBytes.Length;
            }
            length += boundaryLength;
            for (int i = 0; i < files.Length; i++)
            {
                FileInfo fi = new FileInfo(files[i]);
                length += fi.Length;
                string header = string.Format(headerTemplate, "file" + i, files[i]);
                byte[] headerbytes = System.Text.Encoding.UTF8.GetBytes(header);
                length += headerbytes.Length;
                length += boundaryLength;
            }
            return length;
        }
        /// <summary>
        /// Saves each attachment of item into a new random temp folder (a repeated file name into
        /// a subfolder of its own) and returns the paths written. Outlook collections are 1-based,
        /// so the index runs from 1 to Count. A path is added before saving and removed again if
        /// SaveAsFile throws, so a failed attachment is logged and left out.
        /// </summary>
        public static string[] SaveAttachmentsTemp(MailItem item)
        {
            Attachments attachments = null  ;
            Attachment attachment = null;
            try
            {
                string folderName = CreateTempFolder();
                List<string> tempAttachments = new List<string>();
                attachments = item.Attachments;
                for (int i = 1; i <= attachments.Count; i++)
                {
                    attachment = attachments[i];
                    // Only the file-name part of the attachment's FileName is kept, combined with
                    // the new folder.
                    string attachFileName = Path.Combine(folderName, Path.GetFileName(attachment.FileName));
                    // A name already saved, such as a second embedded image001.png, goes into a
                    // subfolder named by its index, so it keeps its name and overwrites nothing.
                    if (File.Exists(attachFileName))
                        attachFileName = Path.Combine(Directory.CreateDirectory(Path.Combine(folderName, i.ToString())).FullName, Path.GetFileName(attachment.FileName));
                    tempAttachments.Add(attachFileName);
                    try
                    {
                        attachment.SaveAsFile(attachFileName);
                    }
                    catch (Exception err)
                    {
                        tempAttachments.Remove(attachFileName);
                        SolterexUtility.Log.Error("Error: ", err);
                    } 
                    finally
                    {
                        if (attachment != null)
                        {
                            attachment = null;
                            GC.Collect();
                        }
                    }
                    
                }
          
                return tempAttachments.ToArray();
            }
            catch (Exception err)
            {
                // Failures outside a single save, such as creating the folder or reading the
                // collection, come out as ApplicationException with the cause inside.
                throw new ApplicationException("Error while saving attachments to teporary location", err);
            }
            finally
            {
                if (attachment != null)
                {
                    attachment = null;
                }

                if (attachments != null)
                {
                    attachments = null;
                }
                GC.Collect();
            }
        }

        /// <summary>
        /// Deletes each listed file that still exists. Errors are caught per file and logged, so
        /// one locked file does not stop the rest.
        /// </summary>
        public static void DeleteTempAttachments(string[] fileNames)
        {
            foreach (string fileName in fileNames)
            {
                try
                {

                    FileInfo file = new FileInfo(fileName);
                    if (file.Exists)
                        file.Delete();
                }
                catch (Exception err)
                {
                    SolterexUtility.Log.Error("Error", err);
                }
            }
        }
        /// <summary>
        /// Gets the message window's handle with processname OUTLOOK and title equals inspector.Caption
        /// </summary>
        /// <param name="inspector">MessageWindow instance</param>
        /// <returns>WindowWrapper instance</returns>
        public static WindowWrapper GetOutlookWindowHandle(Inspector inspector)
        {
            Process[] mProcessList = Process.GetProcessesByName("OUTLOOK");
            IntPtr hWnd = IntPtr.Zero;
            foreach (Process process in mProcessList)
            {
                if (process.MainWindowTitle == inspector.Caption)
                {
                    hWnd = process.MainWindowHandle;
                    break;
                }
            }
            return hWnd == IntPtr.Zero ? null : new WindowWrapper(hWnd);
        }
        /// <summary>
        /// Gets the message window's handle with processname OUTLOOK and title equals caption
        /// </summary>
        /// <param name="caption">MessageWindow caption</param>
        /// <returns>WindowWrapper instance</returns>
        public static WindowWrapper GetOutlookWindowHandle(string caption)
        {
            Process[] mProcessList = Process.GetProcessesByName("OUTLOOK");
            IntPtr hWnd = IntPtr.Zero;
            foreach (Process process in mProcessList)
            {
                if (process.MainWindowTitle == caption)
                {
                    hWnd = process.MainWindowHandle;
                    break;
                }
            }
            return hWnd == IntPtr.Zero ? null : new WindowWrapper(hWnd);
        }
        /// <summary>
        /// Gets the main window's handle of the current process
        /// </summary>
        /// <returns></returns>
        public static WindowWrapper GetOutlookMainWindowHandle()
        {
            Process process = Process.GetCurrentProcess();

            // MainWindowHandle is IntPtr.Zero when the current process has no main window (always on
            // Mono), and then there is no owner window: null.
            IntPtr hWnd = process.MainWindowHandle;

            return hWnd == IntPtr.Zero ? null : new WindowWrapper(hWnd);
        }

        /// <summary>
        /// Creates a new directory with a random name under the application's temp folder.
        /// </summary>
        /// <returns>Path to temp folder</returns>
        public static string CreateTempFolder()
        {
            string tempDir = "";
            PWGenerator.IncludeLowerCase = true;
            PWGenerator.IncludeUpperCase = false;
            PWGenerator.IncludeSpecialChars = false;
            PWGenerator.IncludeNumbers = false;
            string baseDir = GetAppTempFolder();
            do
            {
                tempDir = Path.Combine(baseDir, PWGenerator.Generate(12));
            } while (Directory.Exists(tempDir));

            Directory.CreateDirectory(tempDir);

            return tempDir;
        }

        public static string GetAppTempFolder()
        {
            string baseDir = Path.GetTempPath();
           
            if (!Directory.Exists(baseDir))
                Directory.CreateDirectory(baseDir);

             baseDir = Path.Combine(baseDir, _TempSubFolder);

             if (!Directory.Exists(baseDir))
                 Directory.CreateDirectory(baseDir);

            return baseDir;
        }

        /// <summary>
        /// Posts the credentials and passphrase to RemoveInboxPassphrase. A body starting with OK
        /// returns true with a fixed message; any other body is returned as message. Exceptions are
        /// logged and return false with their text.
        /// </summary>
        public static bool RemoveInboxPassphrase(string username, string password, string inboxPassphrase, ref string message)
        {
            try
            {
                WebRequest wr = WebRequest.Create(SendParams.HOST + "Service/RemoveInboxPassphrase");
                wr.Method = "POST";
                string postData = string.Format("Username={0}&Password={1}&InboxPassphrase={2}", InboxLogic.UrlEncode(username), InboxLogic.UrlEncode(password), InboxLogic.UrlEncode(inboxPassphrase));
                byte[] byteArray = Encoding.UTF8.GetBytes(postData);
                wr.ContentType = "application/x-www-form-urlencoded";
                wr.ContentLength = byteArray.Length;
                Stream dataStream = wr.GetRequestStream();
                dataStream.Write(byteArray, 0, byteArray.Length);
                dataStream.Close();
                WebResponse response = wr.GetResponse();
                string status = ((HttpWebResponse)response).StatusDescription;
                dataStream = response.GetResponseStream();
                StreamReader reader = new StreamReader(dataStream);
                string responseFromServer = reader.ReadToEnd();
                reader.Close();
                dataStream.Close();
                response.Close();

                if (responseFromServer.StartsWith("OK"))
                {
                    message = "Messaging passphrase removed from profile.";
                    return true;
                }
                else
                {
                    message = responseFromServer;
                    return false;
                }
            }
            catch (Exception err)
            {
                SolterexUtility.Log.Error(err.Message, err);
                message = err.Message;
                return false;
            }
        }

        /// <summary>
        /// Posts the credentials to EnableMessagingProfile1 and reads the reply the same way as
        /// RemoveInboxPassphrase.
        /// </summary>
        public static bool EnableMessagingProfile1(string username, string password, ref string message)
        {
            try
            {
                WebRequest wr = WebRequest.Create(SendParams.HOST + "Service/EnableMessagingProfile1");
                wr.Method = "POST";
                string postData = string.Format("Username={0}&Password={1}", InboxLogic.UrlEncode(username), InboxLogic.UrlEncode(password));
                byte[] byteArray = Encoding.UTF8.GetBytes(postData);
                wr.ContentType = "application/x-www-form-urlencoded";
                wr.ContentLength = byteArray.Length;
                Stream dataStream = wr.GetRequestStream();
                dataStream.Write(byteArray, 0, byteArray.Length);
                dataStream.Close();
                WebResponse response = wr.GetResponse();
                string status = ((HttpWebResponse)response).StatusDescription;
                dataStream = response.GetResponseStream();
                StreamReader reader = new StreamReader(dataStream);
                string responseFromServer = reader.ReadToEnd();
                reader.Close();
                dataStream.Close();
                response.Close();

                if (responseFromServer.StartsWith("OK"))
                {
                    message = "Messaging enabled (Profile version 1).";
                    return true;
                }
                else
                {
                    message = responseFromServer;
                    return false;
                }
            }
            catch (Exception err)
            {
                SolterexUtility.Log.Error(err.Message, err);
                message = err.Message;
                return false;
            }
        }

        /// <summary>
        /// Returns the entry ID of a top-level folder named folderName in the dedicated PST under
        /// the user's local Outlook data folder, creating the store and folder when missing. The
        /// store is looked up by file path and, if absent, added with AddStoreEx and looked up
        /// again. It is renamed to Solterex when its name differs. If several folders share the
        /// name, the last one's ID is returned.
        /// </summary>
        public static string CreateSolterexFolder(Interop.Redemption.RDOSession RdoSession, string folderName)
        {

            string dstPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Microsoft\\Outlook\\solterexStore.pst";

            Microsoft.Office.Interop.Outlook.NameSpace outlookNamespace = null;
            string folderId = null;

            Interop.Redemption.RDOFolder parent = null;
            Interop.Redemption.RDOFolders folders = null;
            Interop.Redemption.RDOFolder2 folder = null;
            Interop.Redemption.RDOFolder folderToReturn = null;
            Interop.Redemption.RDOStore store = null;
            try
            {
                outlookNamespace = MessageLock.Connect.app.Session;

                string solterexStoreId = getSolterexPstStoreId(outlookNamespace);
                if (solterexStoreId == null)
                {
                    outlookNamespace.AddStoreEx(dstPath, OlStoreType.olStoreDefault);
                    solterexStoreId = getSolterexPstStoreId(outlookNamespace);
                }

                store = RdoSession.GetStoreFromID(solterexStoreId, Missing.Value);

                if (store.Name != "Solterex")
                {
                    store.Name = "Solterex";
                    store.Save();
                }

                parent = store.IPMRootFolder;
                folders = parent.Folders;
                // An empty folder list and a name with no match both end in the same Add call.
                if (folders.Count > 0)
                {
                    bool found = false;
                    for (int index = 1; index <= folders.Count; index++)
                    {

                        // Each folder wrapper is released inside the loop, so only one is held at
                        // a time. The finally block releases one left over if a property read
                        // throws.
                        folder = (Interop.Redemption.RDOFolder2)folders[index];
                        if (folder.Name == folderName)
                        {
                            Log.Debug("Folder found");
                            found = true;
                            folderId = folder.EntryID;
                        }

                        ManagedOffice.COMWrapper.Release(folder);
                        folder = null;
                    }
                    if (!found)
                    {
                        Log.Debug("Folder not found creating folder");
                        //Create the folder
                        folderToReturn = folders.Add(folderName, (folderName == "Inbox") ? Interop.Redemption.rdoDefaultFolders.olFolderInbox : Interop.Redemption.rdoDefaultFolders.olFolderSentMail);
                        folderId = folderToReturn.EntryID;
                    }
                }
                else
                {
                    //Create the folder
                    folderToReturn = folders.Add(folderName, (folderName == "Inbox") ? Interop.Redemption.rdoDefaultFolders.olFolderInbox : Interop.Redemption.rdoDefaultFolders.olFolderSentMail);
                    folderId = folderToReturn.EntryID;
                }
                return folderId;
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                if (outlookNamespace != null)
                {
                    ManagedOffice.COMWrapper.Release(outlookNamespace);
                    outlookNamespace = null;
                }

                if (parent != null)
                {
                    ManagedOffice.COMWrapper.Release(parent);
                    parent = null;
                }
                if (folders != null)
                {
                    ManagedOffice.COMWrapper.Release(folders);
                    folders = null;
                }
                if (folder != null)
                {
                    ManagedOffice.COMWrapper.Release(folder);
                    folder = null;
                }
                if (folderToReturn != null)
                {
                    ManagedOffice.COMWrapper.Release(folderToReturn);
                    folderToReturn = null;
                }

                if (store != null)
                {
                    ManagedOffice.COMWrapper.Release(store);
                    store = null;
                }
            }

        }

        /// <summary>
        /// Walks Outlook's stores by 1-based index and returns the StoreID of the one whose
        /// FilePath equals the fixed PST path, or null if none does. The comparison is an exact,
        /// case-sensitive string match.
        /// </summary>
        static string getSolterexPstStoreId(Microsoft.Office.Interop.Outlook.NameSpace session)
        {
            Microsoft.Office.Interop.Outlook.Stores dstStores = null;
            Microsoft.Office.Interop.Outlook.Store currStore = null;
            string solterexStoreId = null;
            // This must stay identical to the path CreateSolterexFolder passes to AddStoreEx, or a
            // store just added is never found.
            string dstPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Microsoft\\Outlook\\solterexStore.pst";

            try
            {
                dstStores = session.Stores;
                for (int i = 1; i <= dstStores.Count; i++)
                {
                    currStore = dstStores[i];
                    if (currStore.FilePath == dstPath)
                    {
                        solterexStoreId = currStore.StoreID;
                    }
                    // Each store wrapper is released as soon as it is checked. A later match
                    // overwrites an earlier one, so the last matching store wins.
                    ManagedOffice.COMWrapper.Release(currStore);
                    currStore = null;
                }
                return solterexStoreId;

            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                if (dstStores != null)
                {
                    ManagedOffice.COMWrapper.Release(dstStores);
                    dstStores = null;
                }

                if (currStore != null)
                {
                    ManagedOffice.COMWrapper.Release(currStore);
                    currStore = null;
                }
            }
        }

    }

    /// <summary>
    /// Name and address pair for a recipient. CheckMessagingEnabled sends only Address, and
    /// RecipientsList.ToString joins the Address values.
    /// </summary>
    public class AddressEntryEx
    {
        /// <summary>
        /// Overload constructor
        /// </summary>
        /// <param name="name">Name of the Entry</param>
        /// <param name="address">Email address of the Entry</param>
        public AddressEntryEx(string name, string address)
        {
            this.Name = name;
            this.Address = address;
        }

        public string Name
        {
            get { return m_strName; }
            set { m_strName = value; }
        }
        private string m_strName;

        public string Address
        {
            get { return m_strAddress; }
            set { m_strAddress = value; }
        }
        private string m_strAddress;

    }
    /// <summary>
    /// Provides the list of AddressEntryEx objects
    /// </summary>
    public class RecipientsList : List<AddressEntryEx>
    {
        /// <summary>
        /// Joins the addresses with commas and no spaces: entries a and b give "a,b". An empty list
        /// gives an empty string.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            bool first = true;
            foreach (AddressEntryEx address in this)
            {
                if (!first)
                {
                    sb.Append(",");
                }
                sb.Append(address.Address);
                first = false;
            }

            return sb.ToString();
        }

    }
}
