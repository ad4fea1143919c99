/*
 * Pulls a user's secure messages from the web service into a local mail folder, and can also
 * enable messaging for the account. SynchronizeInbox drives the work under a lock. It fetches the
 * server's ID index and subtracts the IDs kept in the stored settings. It then asks the service
 * which of the remaining IDs are unread and how large they are, downloads each message with its
 * attachments, and writes it through a Redemption session. Every service call is a form-encoded
 * POST to a path under SendParams.HOST that carries the account credentials, and most replies are
 * XML read by SerializationHelper. When the loop ends, the stored index is trimmed to the server's
 * IDs and saved.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

using System.IO;
using System.Windows.Forms;
using System.Net;
using System.Text;






using log4net;
using MessageLock;
using WelneVik.GUI;

using Solterex.Net.Shared.Data;
using Solterex.Net.Shared.Logic;
using System.Reflection;
using Microsoft.Office.Interop.Outlook;
using Interop.Redemption;



#endregion

namespace WelneVik.Impl
{	
    /// <summary>
    /// Used as one shared instance through Instance; the private constructor stops other code from
    /// creating more.
    /// </summary>
    public class InboxLogic
    {		
		/// <summary>
		/// Volatile so that the unlocked first check in Instance sees a fully built object
		/// published by another thread.
		/// </summary>
		private static volatile InboxLogic instance;
        /// <summary>
        /// Guards only the creation of the shared instance; synchronization runs use _lock instead.
        /// </summary>
        private static object syncRoot = new Object();        
        private static readonly ILog Log = LogManager.GetLogger(typeof(InboxLogic));        
        /// <summary>
        /// Set at the start of SynchronizeInbox and exposed through SynchInProgress so other code
        /// can tell whether a run is underway.
        /// </summary>
        private bool _synchInProgress = false;
        /// <summary>
        /// Held for the whole of SynchronizeInbox, so a second call on another thread waits until
        /// the first run ends instead of running alongside it.
        /// </summary>
        private readonly Object _lock = new Object();
        
		private InboxLogic()  
		{           
		}  
  
		  /// <summary>
		  /// Double-checked locking: the outer null test skips the lock once the instance exists,
		  /// and the inner test stops two threads that both saw null from each building one.
		  /// </summary>
		  public static InboxLogic Instance  
		  {  
            get 
            {  
               if (instance == null) 
               {  
                  lock (syncRoot) 
                  {  
                     if (instance == null) 
                        instance = new InboxLogic();  
                  }  
               }  
        
            return instance; 
            }  
		  }

        /// <summary>
        /// Reads the flag without taking _lock, so callers can poll it while a run holds that lock.
        /// </summary>
        public bool SynchInProgress
        {
            get
            {
                return this._synchInProgress;
            }
        }

        /// <summary>
        /// Percent-encodes a form value so that characters such as &amp; and = cannot split fields;
        /// for example "a&amp;b" becomes "a%26b". A null value is sent as an empty string.
        /// </summary>
        internal static string UrlEncode(string value)
        {
            return Uri.EscapeDataString(value ?? String.Empty);
        }
        
        /// <summary>
        /// Downloads index of user's messages
        /// </summary>
        private ClientRequestResult<InboxIndex> GetInboxIndex(string acctUsername, string acctPassword)
        {
            // Any network or parsing failure is logged and turned into an unsuccessful result that
            // carries the exception text, so callers see null only when the deserializer itself
            // yields null.
            try
            {
                WebRequest request = WebRequest.Create(SendParams.HOST + "ServiceEx/GetInboxIndex");
                request.Method = "POST";
                string postData = String.Format("acctUsername={0}&acctPassword={1}", 
                    UrlEncode(acctUsername), UrlEncode(acctPassword));
                byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(postData);
                request.ContentType = "application/x-www-form-urlencoded";                
                request.ContentLength = byteArray.Length;                                
                // The request stream is closed before GetResponse so the whole body has been sent
                // when the reply is requested.
                Stream dataStream = request.GetRequestStream();
                dataStream.Write(byteArray, 0, byteArray.Length);
                dataStream.Close();                
				ClientRequestResult<InboxIndex> indexResult = null;
                using (WebResponse response = request.GetResponse())
                {
                    string status = ((HttpWebResponse)response).StatusDescription;
                    
                    using (dataStream = response.GetResponseStream())
                    {
                        // The XML is deserialized straight from the response stream into a
                        // ClientRequestResult of InboxIndex.
                        indexResult = SerializationHelper.XmlStreamToObject<ClientRequestResult<InboxIndex>>(dataStream);
                        dataStream.Flush();
                        dataStream.Close();
                    }
                }				
                return indexResult;

            }
            catch (System.Exception ex)
            {
                Log.Error(ex.Message, ex);
				return new ClientRequestResult<InboxIndex>(null, false, ex.Message);
            }          
        }

        /// <summary>
        /// Gets unread recipient ids and their total size
        /// </summary>
        /// <param name="recptIdsCSV">comma separated recipient ids</param>
        private ClientRequestResult<MessagesList> GetUnreadRecipientIds(string recptIdsCSV, string acctUsername, string acctPassword)
        {
            // Returns null on any exception, unlike the other fetch methods, and SynchronizeInbox
            // treats that null as there being no new messages.
            try
            {
                WebRequest request = WebRequest.Create(SendParams.HOST + "Service/GetUnreadRecipientIds");
                request.Method = "POST";
                // The ID list goes in as ToCsv built it, digits and commas only, for example
                // idsCSV=7,12.
                string postData = String.Format("idsCSV={0}&acctUsername={1}&acctPassword={2}",
                    recptIdsCSV, UrlEncode(acctUsername), UrlEncode(acctPassword));
                byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(postData);
                request.ContentType = "application/x-www-form-urlencoded";                
                request.ContentLength = byteArray.Length;                                
                Stream dataStream = request.GetRequestStream();
                dataStream.Write(byteArray, 0, byteArray.Length);
                dataStream.Close();
                MemoryStream memStr = null;
                using (WebResponse response = request.GetResponse())
                {
                    string status = ((HttpWebResponse)response).StatusDescription;

                    using (dataStream = response.GetResponseStream())
                    {
                        // The reply is buffered in memory because it is read twice: once as text
                        // to see which result type the server sent, and once by the deserializer.
                        memStr = new MemoryStream();
                        dataStream.CopyTo(memStr);                        
                        dataStream.Close();
                    }
                }
                memStr.Position = 0;
                StreamReader sr = new StreamReader(memStr);
                string responseStr = sr.ReadToEnd();
                // Rewinds after the text read; without this the deserializer would start at the
                // end of the stream and find nothing.
                memStr.Position = 0;
                ClientRequestResult<MessagesList> unreadIdsResponse = null;
                
                // When the reply is an object-typed result rather than a message-list result, only
                // its Success flag and Message are kept, wrapped in a MessagesList result with no
                // data, so callers handle a single type.
                if (responseStr.Contains("ClientRequestResultOfObject"))
                {
                    ClientRequestResult<object> objectResponse = SerializationHelper.XmlStreamToObject<ClientRequestResult<Object>>(memStr);
                    unreadIdsResponse = new ClientRequestResult<MessagesList>(null, objectResponse.Success, objectResponse.Message);
                }
                else
                {
                    unreadIdsResponse = SerializationHelper.XmlStreamToObject<ClientRequestResult<MessagesList>>(memStr);
                }
                return unreadIdsResponse;
            }
            catch (System.Exception ex)
            {
                Log.Error(ex.Message, ex);
                return null;
            }
        }


        /// <summary>
        /// Gets client message from server
        /// </summary>
        public ClientRequestResult<MessageClientWrapper> GetClientMessage(
			long recipientID, string acctUsername, string acctPassword)
        {
            // Declared outside the try so the buffered copy of the reply outlives the response and
            // can be deserialized after the response is closed.
            MemoryStream responseStream = null;
            try
            {
                WebRequest request = WebRequest.Create(SendParams.HOST +"Service/GetClientMessage");
                request.Method = "POST";
                string postData = String.Format("recipientID={0}&acctUsername={1}&acctPassword={2}",
                    recipientID, UrlEncode(acctUsername), UrlEncode(acctPassword));
                byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(postData);
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = byteArray.Length;
                Stream dataStream = request.GetRequestStream();
                dataStream.Write(byteArray, 0, byteArray.Length);
                dataStream.Close();
                
                using (WebResponse response = request.GetResponse())
                {
                    string status = ((HttpWebResponse)response).StatusDescription;
                    using (dataStream = response.GetResponseStream())
                    {                        
                        responseStream = new MemoryStream();
                        dataStream.CopyTo(responseStream);
                        dataStream.Flush();
                        dataStream.Close();
                    }                    
                }
                // CopyTo leaves the copy positioned at its end, so it is rewound before parsing.
                responseStream.Position = 0;
                return SerializationHelper.XmlStreamToObject<ClientRequestResult<MessageClientWrapper>>(responseStream);

            }
            catch (System.Exception ex)
            {
                Log.Error(ex.Message, ex);
                // Every failure, network or XML, reports the same fixed text, so the caller always
                // gets a result object from this method rather than an exception.
                return new ClientRequestResult<MessageClientWrapper>(null, false, "Error parsing message data.");
            }          
        }

        /// <summary>
        /// Downloads single attachment 
        /// </summary>
        public string GetAttachment(long messageID, uint attachmentID, 
			string acctUsername, string acctPassword,
            SolterexInboxProgress progressListener, ref long transferredCount, ref long bytesTotal)
        {
            
            // Streams one attachment into a temp folder and returns the saved path. Any exception,
            // including the ApplicationExceptions thrown below, is logged and ends in a null
            // return. transferredCount is shared with the caller by ref and keeps growing across
            // attachments and messages, so the progress bar advances over the whole run.
            try
            {
                WebRequest request = WebRequest.Create(SendParams.HOST + "ServiceEx/GetAttachmentEx");
                request.Method = "POST";
                string postData = String.Format("messageID={0}&attachmentID={1}&acctUsername={2}&acctPassword={3}",
                    messageID, attachmentID, UrlEncode(acctUsername), UrlEncode(acctPassword));
                byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(postData);
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = byteArray.Length;
                Stream dataStream = request.GetRequestStream();
				// The inner try/finally disposes the request stream even if the write fails.
				try
				{
					dataStream.Write(byteArray, 0, byteArray.Length);
					dataStream.Close();
				}
				finally
				{
					if (dataStream != null)
					{
						dataStream.Dispose();
					}
				}
                String fileName = null;
                using (WebResponse response = request.GetResponse())
                {
                    string status = ((HttpWebResponse)response).StatusDescription;
                    using (Stream respStr = response.GetResponseStream())                    
                    {
                        StreamReader sr;
                        String resp;
                        // GetResponse throws a WebException for error statuses, which ends in the
                        // outer catch, so this branch sees only other non-200 codes. It reads the
                        // body as text so that the server's words go into the exception.
                        if (((HttpWebResponse)response).StatusCode != HttpStatusCode.OK)
                        {
                            sr = new StreamReader(respStr);
                            resp = sr.ReadToEnd();
                            sr.Close();
                            throw new System.ApplicationException("Error downloading attachment. Message from server is: " + resp);
                        }                                                

                        // The file name is whatever follows the literal "attachment; filename="
                        // prefix in the header; a header in any other form is kept whole. With no
                        // header, fileName stays null, building the path from it throws, and the
                        // method returns null.
                        if (response.Headers["Content-Disposition"] != null)
                        {
                            fileName = response.Headers["Content-Disposition"].Replace("attachment; filename=", "");
                        }
                        string tempFolderDir = SolterexUtility.CreateTempFolder();
                        // GetFileName keeps only the last segment, so a name such as "dir/x.pdf"
                        // is saved as "x.pdf" in the temp folder.
                        string destPath = System.IO.Path.Combine(tempFolderDir, System.IO.Path.GetFileName(fileName));
                        char[] separators = new char[] { System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar };
                        string destDir = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(destPath));
                        // Resolves the full path and requires its parent directory to equal the
                        // temp folder, compared without trailing separators and ignoring case, so
                        // a name that resolves outside the folder is refused before anything is
                        // written.
                        if (destDir == null || !string.Equals(destDir.TrimEnd(separators),
                            System.IO.Path.GetFullPath(tempFolderDir).TrimEnd(separators), StringComparison.OrdinalIgnoreCase))
                        {
                            throw new System.ApplicationException("Invalid attachment file name: " + fileName);
                        }
                        
                        // FileMode.Create overwrites any file of the same name already in the temp
                        // folder, and FileShare.None keeps other openers out while writing.
                        using (FileStream writeStream = new FileStream(destPath, FileMode.Create, FileAccess.Write, FileShare.None))
                        {
                            byte[] buff = new byte[10240];
                            int readBytes = 0;
                            // Reads in 10 KB blocks. The count grows by each block's real length,
                            // and the listener is told before the block is written. For example, a
                            // 25,000-byte file gives reads of 10240, 10240 and 4520, taking
                            // transferredCount from 0 to 25000.
                            while ((readBytes = respStr.Read(buff, 0, buff.Length)) > 0)
                            {
                                transferredCount += readBytes;
                                if (progressListener != null)
                                {
                                    progressListener.UpdateProgress(transferredCount, bytesTotal);
                                }
                                writeStream.Write(buff, 0, readBytes);
                            }                                                        
                            writeStream.Close();
                        }
                        return destPath;
                    }                    
                }                
            }
            catch (System.Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
            return null;
        }

        /// <summary>
        /// Enables messaging for the account on the server
        /// </summary>
        public bool EnableMessaging(
			string acctUsername, string acctPassword, 
			string inboxPassphrase, ref string message)
        {
            // Sends the credentials and the inbox passphrase. The reply is plain text rather than
            // XML and is expected as a status line and a message line separated by CRLF.
            string postData = String.Format("acctUsername={0}&acctPassword={1}&inboxPassphrase={2}",
				UrlEncode(acctUsername), UrlEncode(acctPassword), UrlEncode(inboxPassphrase));
            try
            {
                WebRequest request = WebRequest.Create(
                    SendParams.HOST + "Service/EnableMessaging");

                request.Method = "POST";
                byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(postData);
                request.ContentType = "application/x-www-form-urlencoded";                
                request.ContentLength = byteArray.Length;                                
                Stream dataStream = request.GetRequestStream();
                dataStream.Write(byteArray, 0, byteArray.Length);
                dataStream.Close();

                WebResponse response = request.GetResponse();
                string status = ((HttpWebResponse)response).StatusDescription;
                dataStream = response.GetResponseStream();                
                
                StreamReader sr = new StreamReader(dataStream);
                string responseStr = sr.ReadToEnd();
                sr.Close();
                
                dataStream.Close();
                response.Close();
                // In both branches, message gets the second non-empty line, and only the OK prefix
                // decides the return value; for "OK\r\nEnabled", message becomes "Enabled" and
                // true is returned. A one-line reply makes the indexing throw, and the catch then
                // puts the exception text in message and returns false.
                if (responseStr.StartsWith("OK"))
                {
                    string[] splitted = responseStr.Split(new string[]{"\r\n"}, StringSplitOptions.RemoveEmptyEntries);
                    message = splitted[1];
                    return true;
                } 
                else
                {
                    string[] splitted = responseStr.Split(new string[]{"\r\n"}, StringSplitOptions.RemoveEmptyEntries);
                    message = splitted[1];
                    return false;
                }               
            }
            catch(System.Exception ex)
            {
                Log.Error(ex.Message, ex);
                message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Returns difference between local inbox index and index downloaded from server
        /// </summary>
        private List<long>GetMessageIdsToDownload(InboxIndex clientIndex, InboxIndex serverIndex)
        {
            // The server IDs are copied first, so a missing or empty client index means every
            // server ID is new. Example: server IDs 5, 7 and 9 with client IDs 5 and 9 give a
            // result of 7.
            List<long> index = new List<long>(serverIndex.IDs);
            if (clientIndex == null || clientIndex.IDs == null || clientIndex.IDs.Count <= 0) return index;
            List<long> clientIndexList = new List<long>(clientIndex.IDs);          
            
            List<long> result = new List<long>();
            foreach (long serverIndexId in index)
            {
                long clientIndexRes = -1;
                try
                {
                    // SingleOrDefault returns 0 when the ID is absent, and that 0 is what marks
                    // the ID for download below.
                    clientIndexRes = clientIndexList.SingleOrDefault(x => x == serverIndexId); 
                }
                catch (InvalidOperationException)
                {
                    //acc to microsoft specification of singleOrDefault, 
                    //SingleOrDefault throws exception if there is more than one element in sequence
                    clientIndex.IDs = new List<long>(clientIndex.IDs.Distinct());                    
                    // The duplicate-free list written just above also replaces the IDs in the
                    // stored settings object, so the repeat is gone there too. For client IDs 5, 5
                    // and 9, looking up 5 throws once and then finds a single 5.
                    clientIndexList = new List<long>(clientIndex.IDs);
                    clientIndexRes = clientIndexList.SingleOrDefault(x => x == serverIndexId);
                }                
                if (clientIndexRes == 0) result.Add(serverIndexId);
            }
            return result;
        }

        /// <summary>
        /// Joins the items with commas using each item's ToString, with no spaces or quoting; [7,
        /// 12] gives "7,12", and an empty list gives an empty string.
        /// </summary>
        private string ToCsv(IEnumerable enumer)
        {
            StringBuilder sb = new StringBuilder();
            bool first = true;
            foreach (object obj in enumer)
            {
                if (!first) sb.Append(",");
                sb.Append(obj);
                first = false;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Synchronizes inbox index with messages from server and downloads new messages.
        /// </summary>
        /// <param name="progressListenerObj"></param>
        public void SynchronizeInbox(object progressListenerObj)
        {
            // The whole run, including its early returns, happens inside the lock. The object
            // parameter matches the ParameterizedThreadStart signature; any argument that is not a
            // SolterexInboxProgress leaves progressListener null, and the run continues without
            // progress display.
            lock (_lock)
            {
                SolterexInboxProgress progressListener = progressListenerObj as SolterexInboxProgress;

                Settings globalSettings = Connect.CurrentInstance.Settings;
				// An account marked to configure later gets a status message and returns before
				// any request is made or any COM object is created.
				if (globalSettings.ConfigureLater)
				{
					if (progressListener != null)
					{
						progressListener.SetStatusString("Your solterex account is not configured please configure your solterex account by clicking on Options button, Encryption item and Solterex Settings tab.");
						progressListener.SwitchToFinish();
					}
					return;
				}

                _synchInProgress = true;
                RDOSession mapiSession = null;
                RDOFolder destFolder = null;
                RDOMail mapiMessage = null;

                try
                {                   
					if (progressListener != null)
					{
						progressListener.SetStatusString("Retrieving list of messages from server.");
						Console.WriteLine("Retrieving list of messages from server.");
					}
                    
                    ClientRequestResult<InboxIndex> indexResult = GetInboxIndex(globalSettings.SolterexUsername, globalSettings.SolterexPassword);
                    // A null result, or a successful one with no IDs, ends the run as "No new
                    // messages", and a failed result shows the server's message.
                    if ((indexResult != null && indexResult.Success && 
                        (indexResult.Data == null || indexResult.Data.IDs == null || indexResult.Data.IDs.Count() <= 0)) ||
                        indexResult == null)
                    {
                        if (progressListener != null)
                        {
                            progressListener.SetStatusString("No new messages.");
                            progressListener.SwitchToFinish();
                        }
                        return;
                    }
                    else if (indexResult != null && !indexResult.Success)
                    {                    
                        if (progressListener != null)
                        {
                            progressListener.SetStatusString(indexResult.Message);
                            progressListener.SwitchToFinish();
                        }
                        return;
                    }                    

                    // The stored index lists recipient IDs already handled. It is updated in
                    // memory during the loop and saved only through resyncIndex.
                    InboxIndex clientInboxIndex = globalSettings.InboxIndex ?? new InboxIndex();
                    List<long> idsToDownload = GetMessageIdsToDownload(clientInboxIndex, indexResult.Data);
                    
                    string idsToDownloadCSV = ToCsv(idsToDownload);
                    // Sends every ID missing locally; the reply lists those still unread and their
                    // combined size.
                    ClientRequestResult<MessagesList> unreadIdsResponse = GetUnreadRecipientIds( 
                        idsToDownloadCSV,
                        globalSettings.SolterexUsername, globalSettings.SolterexPassword);
                    
                    
                    if (unreadIdsResponse == null)
                    {
                        if (progressListener != null)
                        {
                            progressListener.SetStatusString("No new messages.");
                            progressListener.SwitchToFinish();
                        }
                        return;
                    }
                    else if (!unreadIdsResponse.Success)
                    {
                        if (progressListener != null)
                        {
                            progressListener.SetStatusString(unreadIdsResponse.Message);
                            progressListener.SwitchToFinish();
                        }
                        return;
                    }
                    // Each message body is budgeted at 2 KB on top of the reported size. With
                    // TotalSize 50,000 and 3 IDs, bytesTotal is 50,000 + 6,144 = 56,144.
                    long bytesTotal = unreadIdsResponse.Data.TotalSize + (unreadIdsResponse.Data.RecipientIds.Count * (2 * 1024));

                    if (unreadIdsResponse != null && unreadIdsResponse.Success)
                    {
                        if (progressListener != null)
                            progressListener.SetStatusString(string.Format(
                                "There are {0} messages in your inbox.", 
                                unreadIdsResponse.Data.RecipientIds.Count));

                        int messageNumber = 1;
                        long transferredCount = 0;

                        // A Redemption session is opened only when there is something to download.
                        // It is bound to Outlook's current MAPI session through its MAPIOBJECT
                        // property, so it works on the same profile and stores.
                        if (unreadIdsResponse.Data.RecipientIds.Count > 0)
                        {
                            mapiSession = Redemption.RedemptionLoader.new_RDOSession();
                            mapiSession.MAPIOBJECT = SolterexUtility.OLLateBoundPropertyGetHelper(Connect.app.Session, "MAPIOBJECT");
                        }
                        foreach (long recptID in unreadIdsResponse.Data.RecipientIds)
                        {
                            // Cancel is checked only between messages, so the message in progress
                            // is finished first. After a break, the run still reaches resyncIndex
                            // and saves the IDs handled so far.
                            if (progressListener != null && progressListener.Canceled)
                            {
                                break;
                            }

                            if (progressListener != null)
                            {
                                progressListener.SetStatusString(string.Format("Downloading message {0}/{1}.",
                                    messageNumber, unreadIdsResponse.Data.RecipientIds.Count));
                                progressListener.UpdateProgress(transferredCount, bytesTotal);
                            }

                            ClientRequestResult<MessageClientWrapper> cliMsgResponse = GetClientMessage(recptID, 
                                globalSettings.SolterexUsername, globalSettings.SolterexPassword);

                            // A failed fetch still adds the recipient ID to the index, so that
                            // message is not requested on later runs. messageNumber still advances,
                            // so the "n/total" display stays aligned.
                            if (cliMsgResponse != null && !cliMsgResponse.Success)
                            {
                                clientInboxIndex.IDs.Add(recptID);
                                messageNumber++;
                                continue;
                            }

                            // A null reply shows an error naming the recipient ID and is likewise
                            // recorded as handled.
                            if (cliMsgResponse == null)
                            {
                                Connect.CurrentInstance.ShowErrorMessage(
                                    string.Format("Message with recipient id {0} could not be retrieved. Please try to view your message using web application. ",
                                        recptID));
                                clientInboxIndex.IDs.Add(recptID);
                                messageNumber++;
                                continue;
                            }
                            // Counts the 2 KB budgeted for this body in bytesTotal, now that the
                            // body has arrived.
                            transferredCount += 2 * 1024;

                            if (progressListener != null)
                            {
                                progressListener.UpdateProgress(transferredCount, bytesTotal);
                            }
                            
                            // The destination folder ID is looked up again for every message and
                            // opened through the session; the folder object is released at the end
                            // of each pass.
                            string destFolderID = SolterexUtility.CreateSolterexFolder(mapiSession, "Inbox");
                            destFolder = mapiSession.GetFolderFromID(destFolderID, Missing.Value, Missing.Value);
                            
                            
                            // Sent is set straight after creation, before any save, so the item is
                            // kept as a received message rather than an unsent draft.
                            mapiMessage = destFolder.Items.Add(OlItemType.olMailItem);
                            mapiMessage.Sent = true;

                            
                            mapiMessage.Subject = cliMsgResponse.Data.Subject;
                            mapiMessage.HTMLBody = cliMsgResponse.Data.Body;
                            List<string> attachmentsToDelete = new List<string>();
                            
                            // Each attachment is fetched in turn and shares the running byte
                            // count. A null or empty path skips that attachment, and the message
                            // is saved without it.
                            foreach (uint attId in cliMsgResponse.Data.AttachmentIDs)
                            {
                                string filename = null;   
                                try
                                {
                                    filename = GetAttachment(
                                        cliMsgResponse.Data.MessageID, attId,
                                            globalSettings.SolterexUsername, globalSettings.SolterexPassword, progressListener, ref transferredCount,
                                        ref bytesTotal);
                                }
                                catch (System.ApplicationException ex)
                                {
                                    // On an ApplicationException, the text is written to a
                                    // fixed-name file in a temp folder. That file is not attached,
                                    // and filename stays null, so the attachment is skipped below.
                                    Log.Error(ex.Message, ex);
                                    //ulozim subor so zlyhanim
                                    string tempFolderDir = SolterexUtility.CreateTempFolder();
                                    string destPath = System.IO.Path.Combine(tempFolderDir, "error_downloading_attachment.txt");
                                    using (FileStream writeStream = new FileStream(destPath,
                                        FileMode.Create, FileAccess.Write, FileShare.Read))
                                    {
                                        byte[] errorBytes = System.Text.Encoding.ASCII.GetBytes(ex.Message);
                                        writeStream.Write(errorBytes, 0, errorBytes.Length);
                                        writeStream.Flush();
                                        writeStream.Close();
                                    }
                                    
                                }
                                
                                if (string.IsNullOrEmpty(filename))
                                {
                                    continue;                                    
                                }

                                // Places the attachment one character past the end of the plain
                                // body, or else the HTML body, or else at position 1; a
                                // 120-character body gives position 121.
                                int charPos = mapiMessage.Body != null ? mapiMessage.Body.Length + 1 :
                                    mapiMessage.HTMLBody != null ? mapiMessage.HTMLBody.Length + 1 : 1;                                
                                mapiMessage.Attachments.Add(
                                    filename, 1, charPos,
                                    System.IO.Path.GetFileName(filename));
                                
                                attachmentsToDelete.Add(filename);
                            }

                            // The temp copies are deleted only after all attachments are added,
                            // because the message holds its own copy of each attached file.
                            foreach (string currFilename in attachmentsToDelete)
                            {
                                System.IO.FileInfo fiTmp = new System.IO.FileInfo(currFilename);
                                if (fiTmp.Exists)
                                    fiTmp.Delete();
                            }

                            
                            mapiMessage.SentOn = cliMsgResponse.Data.DateSent;

                            // Builds a one-off SMTP address entry from the sender's name and
                            // address, using "Empty" as the display name when no name is given.
                            // That entry becomes both Sender and SentOnBehalfOf.
                            string oneoffEntryID = mapiSession.AddressBook.CreateOneOffEntryID(string.IsNullOrEmpty(cliMsgResponse.Data.FromName) ? "Empty" : cliMsgResponse.Data.FromName, "SMTP",
                                cliMsgResponse.Data.FromEmail, false, true);
                            RDOAddressEntry oneOffEnt = mapiSession.AddressBook.GetAddressEntryFromID(oneoffEntryID);
                           
                            mapiMessage.To = cliMsgResponse.Data.To;
                            // ReceivedTime is the local download time, while SentOn keeps the
                            // server's send date.
                            mapiMessage.ReceivedTime = DateTime.Now;
                            mapiMessage.UnRead = true;
                            mapiMessage.Sender = oneOffEnt;                            
                            mapiMessage.SentOnBehalfOf = oneOffEnt;

                            // Saved through Redemption first so that the item has an EntryID. The
                            // Outlook object model then reopens the item by that ID to set the
                            // user property, which needs its own Save.
                            mapiMessage.Save();
                            

                            NameSpace mapiNamespace = Connect.app.GetNamespace("MAPI");
                            MailItem olMail = (MailItem)mapiNamespace.GetItemFromID(mapiMessage.EntryID, null);
                            Connect.SetUserProperty(olMail, Connect.USE_SOLTEREX_PROP_NAME, "Yes");
                            olMail.Save();
                                                


                            // The message and folder are released on every pass so COM references
                            // do not pile up over many messages. The variables are set to null so
                            // the finally block does not release them a second time.
                            if (mapiMessage != null)
                            {
                                ManagedOffice.COMWrapper.Release(mapiMessage);
                                
                                mapiMessage = null;
                            }

                            if (destFolder != null)
                            {
                                ManagedOffice.COMWrapper.Release(destFolder);
                                destFolder = null;
                            }

                                                                                  
                            // The recipient ID is added only after the item is saved. The null
                            // checks create an index when the settings held none.
                            if (clientInboxIndex == null)
                            {
                                clientInboxIndex = new InboxIndex(new List<long>());                                
                            }
                            if (clientInboxIndex.IDs == null)
                            {
                                clientInboxIndex.IDs = new List<long>();
                            }
                            
                            clientInboxIndex.IDs.Add(recptID);
                            messageNumber++;
                        }


                        // Runs after a cancel as well; it trims the index to what the server still
                        // lists and then saves it.
                        resyncIndex(clientInboxIndex, indexResult.Data);                        
                        
                    }
                }
                catch (System.Exception ex)
                {
                    // An exception anywhere in the run is logged and shown, and resyncIndex is
                    // skipped, so this run does not save the index.
                    Log.Error(ex.Message, ex);
                    Connect.CurrentInstance.ShowErrorMessage(ex.Message);
                }
                finally
                {
                    // Releases any COM objects still held, including those left mid-message by an
                    // exception, switches the progress window to finished, and clears the
                    // in-progress flag.
                    if (mapiSession != null)
                    {
                        ManagedOffice.COMWrapper.Release(mapiSession);                        
                        mapiSession = null;
                    }

                    if (mapiMessage != null)
                    {
                        ManagedOffice.COMWrapper.Release(mapiMessage);
                        
                        mapiMessage = null;
                    }

                    if (destFolder != null)
                    {
                        ManagedOffice.COMWrapper.Release(destFolder);
                        destFolder = null;
                    }

                    if (progressListener != null)
                        progressListener.SwitchToFinish();

                    this._synchInProgress = false;
                }

            }
        }

        /// <summary>
        /// Removes from the client index every ID the server no longer lists, then stores the index
        /// in the settings and saves them. IDs are collected first and removed after the loop,
        /// because a List cannot change while foreach walks it. Each ID is compared with every
        /// server ID, so the cost grows with the product of the two counts. Example: client IDs 5,
        /// 7 and 12 with server IDs 5, 7 and 9 remove 12. Each Remove drops only the first equal
        /// entry.
        /// </summary>
        private void resyncIndex(InboxIndex clientIndex, InboxIndex serverIndex)
        {
            List<long> idsToDelete = new List<long>();
            bool found;
            //resynchronize index
            //update index - remove indexes that are not on server
            foreach (long clientIndexId in clientIndex.IDs)
            {
                found = false;
                foreach (long serverIndexId in serverIndex.IDs)
                {
                    if (clientIndexId == serverIndexId)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    idsToDelete.Add(clientIndexId);
                }
            }

            foreach (long idToDelete in idsToDelete)
            {
                clientIndex.IDs.Remove(idToDelete);
            }
            
            Connect.CurrentInstance.Settings.InboxIndex = clientIndex;
            Connect.CurrentInstance.Settings.Save();
            
        }        
                
    }
}
