/*
 * Wraps one mail item for the add-in: abstract members supply item-specific access to recipients,
 * attachments, bodies and saving, and the shared code here runs the outbound and inbound
 * protection workflows on top of them. On send, ProcessOutboundItem checks authentication, the
 * X-EncryptedBy header, group sending and exclusions. It then either packs the whole message into
 * one archive (EncryptMessage) or encrypts or just compresses the attachments
 * (CompressAndAddAttachments), and finally stamps the header. On receipt, ExtractInEmail and
 * UnzipInboundAttachments find protected archives, decompress them through temporary folders and
 * re-attach the contents, rebuilding the body when the archive holds a secure-message file.
 * Attachment and recipient indices are 1-based throughout, deletions run from the end so unvisited
 * indices stay valid, and each temp folder is removed in a finally block after its files have been
 * re-attached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using Redemption;
using Interop.Redemption;
using log4net;
using System.Windows.Forms;
using Ol = Microsoft.Office.Interop.Outlook;
using MessageLock.Classes.Utility;
using MessageLock.Forms;
using MessageLock.Utils;

namespace MessageLock
{
    public abstract partial class BaseMailItem : IDisposable
    {
        /// <summary>
        /// Reply-all event handler; it only records the reason and leaves both the response item
        /// and Cancel untouched, so the reply itself is never blocked here.
        /// </summary>
        private void DoItemReplyAll(object Response, ref bool Cancel)
        {
            Reason = MailItemReason.ReplyAll;
        }

        private void DoItemReply(object Response, ref bool Cancel)
        {
            Reason = MailItemReason.Reply;
        }

        private void DoItemRead()
        {
            Reason = MailItemReason.Read;
        }

        /// <summary>
        /// Close handler: the item is saved before it is released. A failing Save is only shown, so
        /// Dispose is still called when the inspector closes.
        /// </summary>
        private void DoItemClose(ref bool Cancel)
        {
            try
            {
                this.Save();
            }
            catch (Exception ex)
            {
                Helpers.ShowException(ex, false);
            }
            this.Dispose();
        }

        private void DoItemForward(object Forward, ref bool Cancel)
        {
            Reason = MailItemReason.Forward;

        }

        /// <summary>
        /// Open event handler; it resets the reason to Unknown and never cancels the open.
        /// </summary>
        private void DoItemOpen(ref bool Cancel)
        {
            Reason = MailItemReason.Unknown;
        }

        #region Private data
        /// <summary>
        /// Per-item protection choices (compress, encrypt attachments, encrypt message) read by
        /// ProcessOutboundItem; the properties ending in P below read and write straight through
        /// to this object.
        /// </summary>
        private EMailSettings _settings = new EMailSettings();
        /// <summary>
        /// Fresh identifier created per wrapper instance and exposed read-only as InspectorsHash.
        /// </summary>
        private Guid _hash = Guid.NewGuid();
        private MailItemReason _reason = MailItemReason.Unknown;
        private static readonly ILog Log = LogManager.GetLogger(typeof(BaseMailItem));

        private Ol.MailItem _moMailItem = null;
        private InspectorWrapper _inspector = null;
        /// <summary>
        /// Set only at the end of Dispose and checked at its start, so the release steps run at
        /// most once after a successful pass.
        /// </summary>
        private bool _isDisposed = false;
        /// <summary>
        /// COM item handed to Redemption's SafeMailItem by SetXHeader and GetXHeader; while it is
        /// null, those methods skip the header and return early.
        /// </summary>
        protected object m_BindedMailItem = null;
        #endregion

        #region Public properties
        public bool IsDisposed
        {
            get { return _isDisposed; }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Requered for finalized object
        /// </summary>
        public void Dispose()
        {
            // A second call returns at the guard. The flag is set only after DoDispose returns, so
            // if a release step throws, the wrapper still reports not disposed and a later call
            // runs the steps again.
            Log.Debug("BaseMailItem.Dispose");
            if (_isDisposed) return;
            _inspector = null;
            UnbindItem();
            DoDispose();
            GC.Collect();
            _isDisposed = true;
        }

        public abstract bool Sent { get; }

        public abstract EmailDirection Direction { get; }

        public abstract Ol.OlBodyFormat BodyFormat { get; set; }

        public abstract string SenderEmailAddress { get; }

        public abstract string Subject { get; set; }

        public abstract string Body { get; set; }

        public abstract string HTMLBody { get; set; }

        public abstract string RTFBody { get; set; }

        public abstract string EntryId { get; }

        public abstract bool UnRead { get; set; }

        public abstract string CC { get; set; }

        public abstract string BCC { get; set; }

        public abstract string To { get; set; }

        public abstract int RecipientCount { get; }

        #region Attachment methods

        public abstract int AttachmentCount { get; }

        /// <summary>
        /// Removes only the first recipient whose address string equals addr exactly, which makes
        /// the comparison case-sensitive. Returning right after the delete keeps the loop from
        /// reading an index that has just shifted.
        /// </summary>
        public void RecipientDel(string addr)
        {
            for (int i = 1; i <= RecipientCount; i++)
            {
                if (Recipient(i) == addr)
                {
                    RecipientDel(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Recipient indices are 1-based, as the loops in this class show; valid values run from 1
        /// to RecipientCount.
        /// </summary>
        public abstract string Recipient(int index);

        public abstract void RecipientDel(int index);

        public abstract void RecipientAdd(string address);

        /// <summary>
        /// Attachment indices are 1-based; after a delete the later attachments move down one
        /// place, which is why callers here delete from the end or always at index 1.
        /// </summary>
        public abstract void AttachmentDel(int index);

        public abstract string AttachmentName(int index);

        public abstract void AttachmentSaveAs(int index, string fileName);

        public abstract void AttachmentAdd(string attachmentFile);

        /// <summary>
        /// Sets the content ID of the attachment at index; SmartAttachmentAdd calls it with the
        /// last index right after adding a file.
        /// </summary>
        public abstract void SetCID(int index, string CID);

        public abstract string AttachmentCID(int index);

        #endregion

        public abstract bool IsMailItem();

        public abstract void Delete();

        public abstract void Save();

        public abstract void SaveAs(string fileName, Ol.OlSaveAsType type);

        public abstract BaseMailItem CreateDraft();

        /// <summary>
        /// Fallback import path: a new Outlook mail item is created, wrapped as CDOMailItem, and
        /// the file is passed to the abstract Import as an MSG file.
        /// </summary>
        private BaseMailItem Import(string file)
        {
            BaseMailItem mi = new CDOMailItem((dynamic)Connect.app.CreateItem(Ol.OlItemType.olMailItem));
            mi.Import(file, (int)Ol.OlSaveAsType.olMSG);
            return mi;
        }

        public BaseMailItem ImpMsg(string file)
        {

            #region this is new
            // Outlook 2000 always goes through Import. Other versions first try
            // CreateItemFromTemplate wrapped in an RDOMailItem; if that throws, the HTML body is
            // read from the file through the Redemption session, the file is imported instead, and
            // that body is written onto the imported item and saved. If the Redemption read throws
            // as well, the exception leaves this method.
            BaseMailItem mi = null;
            if (Connect.OLVersion.OL2000 == Connect.olVersion)
            {
                mi = Import(file);
            }
            else
            {
                string htmlBody = null;
                try
                {
                    mi = new RDOMailItem((dynamic)Connect.app.CreateItemFromTemplate(file));
                }
                catch (System.Exception _e)
                {
                    RDOMail pmi =
           Connect.rdoSession.GetMessageFromMsgFile(file, false);
                    htmlBody = pmi.HTMLBody;
                }                
                if (null == mi)
                {
                    mi = Import(file);
                    mi.HTMLBody = htmlBody;
                    mi.Save();
                }
            }
            #endregion

            return mi; 
        }

        /// <summary>
        /// Finds the sending account from a property of this item. The property tag depends on the
        /// Outlook version (2007, 2010 and 2013 versus 2002 and 2003); any other version reads
        /// nothing and returns null. Any exception, including an address that MailAddress rejects,
        /// is logged and yields null.
        /// </summary>
        public System.Net.Mail.MailAddress CurrentUserFromMail()
        {
            System.Net.Mail.MailAddress ret = null;
            try
            {
                string accountField = null;
                if (Connect.OLVersion.OL2007 == Connect.olVersion || Connect.OLVersion.OL2010 == Connect.olVersion || Connect.OLVersion.OL2013 == Connect.olVersion)
                {
                    accountField = this.GetField(0x801B001E) as string;
                }
                else if (Connect.OLVersion.OL2003 == Connect.olVersion || Connect.OLVersion.OL2002 == Connect.olVersion)
                {
                    accountField = this.GetField(0x8052001E) as string;
                }

                if (!String.IsNullOrEmpty(accountField))
                {
                    // The value must split on the character with code 1 into exactly two tokens;
                    // any other count, such as a value without that character, leaves ret null.
                    char[] delimiters = new char[] { (char)0x1 };
                    string[] tokens = accountField.Split(delimiters);
                    if (2 == tokens.Length)
                    {

                        // The second token is matched against account names; a match gives the
                        // resolved address and display name, otherwise the token itself is taken
                        // as a bare address.
                        RDOAddressEntry addr = this.GetRDOAddressEntry(tokens[1]);
                        if (null != addr)
                        {
                            ret = new System.Net.Mail.MailAddress(addr.Address, addr.Name);
                        }
                        else
                        {
                            ret = new System.Net.Mail.MailAddress(tokens[1]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Debug("err_curuserfrommail :" + ex);
            }

            return ret;
        }

        /// <summary>
        /// Current user seeking for
        /// </summary>
        public System.Net.Mail.MailAddress CurUser
        {
            // Fallback chain: this item's account, then the Redemption session's user, then the
            // Outlook session's user, and finally a fixed address. Callers such as
            // CompressAttachments and saveAsHtml therefore read Address and DisplayName without a
            // null check.
            get
            {
                System.Net.Mail.MailAddress ret = this.CurrentUserFromMail();
                if (null == ret)
                    ret = Connect.CurUserFromRDO();
                if (null == ret)
                    ret = Connect.CurUserFromSession();
                if (null == ret)
                    ret = new System.Net.Mail.MailAddress("unknown@unk.mail", "unknown");
                return ret;
            }
        }

        public abstract void Import(string mailFile, int type);

        public abstract void Send();

        public abstract void Move(Ol.OlDefaultFolders folder);

        public Ol.MailItem wrapMailItem { get { return _moMailItem; } }

        public InspectorWrapper Inspector
        {
            get
            {
                return this._inspector;
            }
            set
            {
                this._inspector = value;
            }
        }

        public EMailSettings Settings
        {
            get
            {
                return _settings;
            }
            set
            {
                _settings = value;
            }
        }

        public abstract void Display(bool modal);

        public bool MultipleRecipients
        {
            get
            {
                // True for two or more recipients; ProcessOutboundItem uses it to decide whether
                // to offer a per-recipient split, and the decompression calls pass it on to
                // DecompressFiles.
                return RecipientCount > 1;
            }
        }

        public Guid InspectorsHash
        {
            get
            {
                return _hash;
            }
        }

        public MailItemReason Reason
        {
            get
            {
                // Derived only from Sent: a sent item reports Read and any other item reports New.
                return Sent ? MailItemReason.Read : MailItemReason.New;
            }
            set
            {
                _reason = value;
            }
        }

        /// <summary>
        /// These three flags are pass-throughs to the Settings object, so replacing Settings
        /// changes what they read.
        /// </summary>
        public bool CompressAttachmentsP
        {
            get { return _settings.CompressAttachments; }
            set { this._settings.CompressAttachments = value; }
        }

        public bool EncryptAttachmentsP
        {
            get { return _settings.EncryptAttachments; }
            set { this._settings.EncryptAttachments = value; }
        }

        public bool EncryptMessageP
        {
            get { return _settings.EncryptMessage; }
            set { _settings.EncryptMessage = value; }
        }

        public abstract void DoDispose();

        /// <summary>
        /// Thrown to abort a send. ProcessOutboundItem turns it into Cancel = true, and SendCopyTo
        /// saves the original item before passing it on.
        /// </summary>
        public sealed class CancelSendException : Exception
        {
            public CancelSendException()
                : base()
            {
            }
        }

        /// <summary>
        /// Raised by CreateMessageFromFiles on any failure; ExtractInEmail rethrows it unchanged,
        /// and ProcessOutboundItem turns it into Cancel = true.
        /// </summary>
        public sealed class CancelPassException : Exception
        {
            public CancelPassException()
                : base()
            {
            }
        }

        public ArrayList AttachmentsList
        {
            get
            {
                // Names are listed in attachment order starting at index 1, and the count is
                // re-read on each iteration, so the list reflects the item at call time.
                ArrayList arr = new ArrayList(this.AttachmentCount);
                for (int i = 1; i < (AttachmentCount + 1); i++)
                    arr.Add(AttachmentName(i));
                return arr;
            }

        }

        public List<string> AttachmentsListStrings
        {
            get
            {
                List<string> arr = new List<string>(this.AttachmentCount);
                for (int i = 1; i < (AttachmentCount + 1); i++)
                    arr.Add(AttachmentName(i));
                return arr;
            }
        }

        public void AttachmentDelAll()
        {
            // Each delete shifts the remaining attachments down, so index 1 always names the next
            // one; the loop ends when the count reaches zero.
            while (0 != this.AttachmentCount)
            {
                this.AttachmentDel(1);
            }
        }

        public string FirstRecipient
        {
            get
            {
                // With several recipients, the first resolved recipient wins and the To line is
                // the fallback. With one recipient or none, the To line wins, and Recipient(1) is
                // tried only if a recipient exists. Example: no recipients and a null To give
                // null, which makes ProcessOutboundItem log and return without changes.
                string ret = null;

                if (this.RecipientCount > 1) {
                    if (null == (ret = Recipient(1)))
                        ret = To;
                } else {
                    if (null == (ret = this.To) && this.RecipientCount > 0)
                        ret = Recipient(1);
                }
                
                return ret;
            }
        }

        public virtual void Sync()
        {
            // The base version only saves; ProcessOutboundItem calls Sync before reading
            // recipients and settings.
            Save();
        }

        public void RecipientList(ref List<string> addrList)
        {
            // Appends to the caller's list in recipient order without clearing it first.
            for (int i = 1; i <= this.RecipientCount; i++)
                addrList.Add(this.Recipient(i));
        }

        public void GroupSend()
        {
            // Cancel aborts through CancelSendException, and one email for all keeps the item as
            // it is. Otherwise each recipient after the first gets its own processed copy, and
            // those recipients are then removed so the original goes only to the first. Example
            // with A, B, C: copies go to B and C, then RecipientDel(3) and RecipientDel(2) leave
            // only A.
            Log.Debug("BaseMailItem.GroupSend");

            frmGroupMailAsk.GroupEmailAskAnswers answer = MessageLock.Forms.frmGroupMailAsk.AskForGroup();
            if (answer == frmGroupMailAsk.GroupEmailAskAnswers.Cancel)
            {
                throw new MessageLock.BaseMailItem.CancelSendException();
            }
            if (answer == frmGroupMailAsk.GroupEmailAskAnswers.OneEmailForAll)
            {
                return;
            }
            List<string> list = new List<string>();
            this.RecipientList(ref list);
            // Starts at list index 1, skipping the first recipient, who stays on this item.
            for (int i = 1; i < list.Count; i++)
            {
                SendCopyTo(list[i]);
            }
            // Deletes from the highest index down so each removal leaves the lower indices valid;
            // index 1 is never deleted.
            for (int i = list.Count; i > 1; i--)
            {
                RecipientDel(i);
            }
            
        }

        private void SendCopyTo(string addressTo)
        {
            // The copy takes the recipient, subject, HTML body and settings, and every attachment
            // is exported to a temp folder and re-added. The copy then runs the full outbound
            // pipeline itself; with a single recipient, it never reaches GroupSend again. If that
            // pipeline cancels, CancelSendException aborts the whole group send and the finally
            // block deletes the copy.
            Log.Debug("BaseMailItem.SendCopyTo");
            bool autodelete = false;
            BaseMailItem send = null;
            string folder = null;

            try
            {
                send = CreateDraft();
                send.RecipientAdd(addressTo);
                send.Subject = Subject;
                send.HTMLBody = HTMLBody;
                send.Settings = Settings;
                folder = Files.CreateTempFolder();
                SaveAllAttachments(folder);
                string[] files = Directory.GetFiles(folder);
                foreach (string f in files)
                {
                    // SmartAttachmentAdd re-adds names with two or more underscores under their
                    // third part; other names are attached as exported.
                    send.SmartAttachmentAdd(f);
                }

                send.ProcessOutboundItem(ref autodelete);
                if (autodelete)
                    throw new MessageLock.BaseMailItem.CancelSendException();
                
                send.Send();
            }
            catch (MessageLock.BaseMailItem.CancelPassException)
            {
                // Cancels are first saved on the original and then rethrown, so GroupSend and,
                // above it, ProcessOutboundItem stop the whole send.
                Save();
                throw;
            }
            catch (MessageLock.BaseMailItem.CancelSendException)
            {
                Save();
                throw;
            }
            catch (Exception ex)
            {
                // Other failures discard this copy and are reported, but the exception is not
                // rethrown, so GroupSend carries on with the next recipient.
                if (null != send)
                {
                    try
                    {
                        send.Delete();
                        send.Dispose();
                    }
                    catch (Exception ex2)
                    {
                        Helpers.ShowException(ex2, false);
                    }
                }
                Helpers.ShowException(ex, true);
            }
            finally
            {
                // Runs on every exit: a copy whose own processing cancelled is deleted, and the
                // temp folder is removed only after the copy has taken its attachments.
                if (null != send)
                {
                    try
                    {
                        if (autodelete)
                            send.Delete();
                        send.Dispose();
                    }
                    catch (Exception ex)
                    {
                        Helpers.ShowException(ex, false);
                    }
                }
                Files.DeleteTempFolder(folder);
            }
        }

        public void RecipientDelAll()
        {
            // Deletes from the last index down so every index stays valid until it is reached.
            for (int i = this.RecipientCount; i > 0; i--)
                RecipientDel(i);
        }

        public string wrapIfNeeded(string filename, EncryptionSettings e_settings, string tempFolder)
        {
            Log.Debug("BaseMailItem.wrapIfNeeded");

            // Zips the file again without encryption when self-extracting output is requested or
            // the name ends in .exe, so a.exe targets a.exe.zip. The path that CompressFiles
            // returns replaces the input; any other file passes through unchanged.
            if (e_settings.IsSFX || filename.EndsWith(".exe"))
            {
                CompressionEngine compEngine = new CompressionEngine();
                filename = compEngine.CompressFiles(new string[] { filename }, false, false, null, filename + ".zip");
            }

            return filename;
        }

        public string unwrapIfNeeded(string path, string sender)
        {
            Log.Debug("BaseMailItem.unwrapIfNeeded");

            string filename = System.IO.Path.GetFileName(path);
            // Only names that pass ValidateZIPSFXName are unpacked, using the given counterpart
            // address; all other paths are returned as they came in.
            if (Strings.ValidateZIPSFXName(filename))
            {
                // do unzip
                string newpath = path;
                DecompressionEngine de = new DecompressionEngine();
                string output_folder = de.DecompressFiles(ref newpath, sender, MultipleRecipients, false, Direction);
                string[] outfiles = string.IsNullOrEmpty(output_folder) ? new string[0] : System.IO.Directory.GetFiles(output_folder);
                // When exactly one file comes out, the original is deleted (failures are ignored)
                // and that file's path is returned. Callers compare the result with their input to
                // tell whether unwrapping happened.
                if (outfiles.Length == 1) {   // only the msg/mht file extracted
                    try {
                        Files.Delete(path);
                    }
                    catch { // nothing to do
                    }
                    path = outfiles[0]; // return encrypted msg file
                }
                else Files.DeleteTempFolder(output_folder); // not unwrapped, so its output is not used
            }

            return path;
        }

        public bool IsEncryptedMessageAttach(int index)
        {
            Log.Debug("BaseMailItem.IsEncryptedMessage");
            bool isEncryptedMail = false;

            try
            {
                // Decides from the name first and opens the file only when needed: no attachments
                // or an index past the count gives false, and so does an empty name.
                if (this.AttachmentCount == 0 || this.AttachmentCount < index) // no attachments
                {
                    Log.Debug("BaseMailItem.IsEncryptedMessage: FALSE, AttachmentCount == " + this.AttachmentCount);
                    return isEncryptedMail;
                }

                string attName = AttachmentName(index);
                if (String.IsNullOrEmpty(attName)) // unnamed attachements
                    return isEncryptedMail;

                // An SFX-style name, or an extension of .aes, .twofish or .ml256, is accepted
                // without opening the file.
                if (Strings.ValidateZIPSFXName(AttachmentName(index)))
                    return true;

                // The name is lower-cased first, so the extension tests are case-insensitive and
                // REPORT.AES matches .aes.
                string attExt = Path.GetExtension(attName.ToLower());

                if (".aes" == attExt || ".twofish" == attExt || ".ml256" == attExt)
                {
                    Log.Debug("BaseMailItem.IsEncryptedMessage: TRUE, attExt == \".aes\" || attExt == \".twofish\"");
                    isEncryptedMail = true;
                    return isEncryptedMail;
                }

                // Any extension other than .zip or .piz is rejected here; only those two are
                // exported and inspected below.
                if (attExt != ".zip" && attExt != ".piz")
                {
                    Log.Debug("BaseMailItem.IsEncryptedMessage: FALSE, attExt != \".zip\" && attExt != \".piz\"");
                    return isEncryptedMail;
                }

                // inspect unknown zip
                string tempFolder = "";
                try
                {
                    tempFolder = Files.CreateTempFolder();
                    string filename = Path.Combine(tempFolder, Path.GetFileName(attName));
                    AttachmentSaveAs(index, filename);

                    if (!MessageLock.Classes.Utility.Helpers.isArchiveIsEncryptedAttachment(filename))
                    {
                        Log.Debug("attachment no encrypt file:" + filename);
                        return isEncryptedMail;
                    }

                    Log.Debug("attachment encrypt file:" + filename);
                    isEncryptedMail = true;
                    return isEncryptedMail;
                }
                finally
                {
                    // Runs for the early returns inside the try as well, so the exported copy
                    // never outlives the check.
                    Files.DeleteTempFolder(tempFolder);
                }
            }
            catch (Exception ex)
            {
                // Errors are shown to the user and reported as false.
                Helpers.ShowException(ex, true);
            }

            return isEncryptedMail;
        }

        public bool IsEncryptedMessage()
        {
            Log.Debug("BaseMailItem.IsEncryptedMessage");
            // Returns true as soon as any attachment passes IsEncryptedMessageAttach; later
            // attachments are not checked.
            for (int i = 1; i <= AttachmentCount; ++i)
            {
                if (IsEncryptedMessageAttach(i))
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsEncryptedAttachment(string filename, string SenderEmail)
        {
            // Tries DecompressFiles first with an empty address and no multi-recipient flag, then
            // with the given sender and MultipleRecipients. It returns true only when both
            // attempts return an empty result, and false as soon as either succeeds.
            bool isEncryptedMail = false;

            string tempFolder = null;
            try
            {
                tempFolder = Files.CreateTempFolder();

                DecompressionEngine de = new DecompressionEngine();
                string outfolder;

                if (!string.IsNullOrEmpty(outfolder = de.DecompressFiles(ref filename, "", false, false, Direction)))
                {
                    // decompress OK without detecting owner
                    Files.DeleteTempFolder(outfolder);
                }
                else if (!string.IsNullOrEmpty(outfolder = de.DecompressFiles(ref filename, SenderEmail, MultipleRecipients, false, Direction)))
                {
                    // decompress OK with sender as owner
                    Files.DeleteTempFolder(outfolder);
                } else  {
                    isEncryptedMail = true;
                }
            }
            finally
            {
                Files.DeleteTempFolder(tempFolder);
            }

            return isEncryptedMail;
        }

        public bool ExtractInEmail(int att_index)
        {
            // Decrypts one protected attachment in place. A zero, negative or too-large index
            // means a search for the first attachment that IsEncryptedMessageAttach accepts; a
            // valid index is only checked. The attachment is exported, unwrapped if it is an SFX
            // package, decompressed, its contents re-added through CreateMessageFromFiles, and the
            // archive attachment is then deleted. It returns false when nothing qualifies or
            // decompression yields nothing; every other completed or caught path returns true.
            Log.Debug("BaseMailItem.ExtractInEmail");
            string tempFolder = null;
            string folder = null;
            bool isEncryptedMail = false;

            try
            {
                int i;
                // Zone1: try to identify which attachment in message contain our attachment
                if (0 >= att_index || AttachmentCount < att_index)
                {
                    // Example: att_index 0 with attachments [photo.jpg, data.aes] checks 1
                    // (false), then 2 (true), so att_index becomes 2.
                    i = 1;
                    while (i <= AttachmentCount)
                    {
                        if (IsEncryptedMessageAttach(i))
                        {
                            att_index = i;
                            isEncryptedMail = true;
                            break;
                        }
                        ++i;
                    }
                }
                else isEncryptedMail = IsEncryptedMessageAttach(att_index);
                
                if (!isEncryptedMail) return false;

                // Zone2: start to extraction process
                string att_name = AttachmentName(att_index);
                tempFolder = Files.CreateTempFolder();
                string filename = Path.Combine(tempFolder, Path.GetFileName(att_name));
                AttachmentSaveAs(att_index, filename);

                // The address handed to DecompressFiles is the first recipient for outbound items
                // and the sender for all others.
                string senderEmailAddr = (Direction == EmailDirection.Outbound ? Recipient(1) : SenderEmailAddress);

                // A changed path means an SFX package was opened: the export folder is deleted at
                // once and the extracted file's folder takes its place, so the finally block
                // removes that one instead.
                string unwrappedFile = unwrapIfNeeded(filename, senderEmailAddr);
                if (unwrappedFile != filename)
                {
                    //cleanup temporary EXE folder
                    Files.DeleteTempFolder(tempFolder);
                    //correct filename to realy encrypted file
                    tempFolder = Path.GetDirectoryName(unwrappedFile);
                    filename = unwrappedFile;
                    isEncryptedMail = true;
                }

                DecompressionEngine de = new DecompressionEngine();
                // try to detect algorithm by sending TO recipient
                if(MultipleRecipients)
                {
                    // With several recipients, decompression is first tried without the
                    // multi-recipient flag, and the call below with MultipleRecipients runs only
                    // if that returns nothing. With one recipient, only the call below runs.
                    folder = de.DecompressFiles(ref filename, senderEmailAddr, false, false, Direction);
                }
                // if not detected detect owner by sender
                if(string.IsNullOrEmpty(folder))
                {
                    folder = de.DecompressFiles(ref filename, senderEmailAddr, MultipleRecipients, false, Direction);
                }
                if (string.IsNullOrEmpty(folder))
                {
                    Log.Debug("BaseMailItem.ExtractInEmail: DecompressFiles error!");
                    return false;
                }
                List<string> files = new List<string>(Directory.GetFiles(folder));
                
                // Marks the archive as a whole-message package when it holds a file with the
                // secure-message- prefix, either alone or next to one zip.
                bool isMLMessage = IsEMAlgInFolderFiles(folder);

                bool decryptSucc = CreateMessageFromFiles(isEncryptedMail, tempFolder, files, isMLMessage);

                // The archive attachment is removed only after its contents were added;
                // CreateMessageFromFiles throws on failure, so a failure leaves the attachment on
                // the item.
                if (decryptSucc)
                    AttachmentDel(att_index);
            }
            catch (BaseMailItem.CancelPassException)
            {
                Log.Debug("BaseMailItem.ExtractInEmail: cancel");
                throw;
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("Unexpected error ocurred. Operation can not be completed. If error persists contact support.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Log.Debug(ex.Message);
            }
            finally
            {
                // Both folders are removed on every exit, including after an SFX swap, because
                // tempFolder then points at the extracted file's folder.
                Files.DeleteTempFolder(folder);
                Files.DeleteTempFolder(tempFolder);
            }

            return true;
        }

        private bool IsEMAlgInFolderFiles(string folder)
        {
            // True for exactly one file matching the pattern, or for exactly two files where one
            // is a .zip and the other matches. Both orders are tested because Directory.GetFiles
            // does not promise an order. Example: {secure-message-ab12.msg, x.zip} gives true,
            // while a third file in the folder gives false.
            bool ret = false;
            List<string> files_list = new List<string>(System.IO.Directory.GetFiles(folder));
            // Matched against the full path, anchored at the end and case-insensitive; [\d\w]*
            // allows only letters, digits and underscores after the prefix, so a hyphen there
            // fails the match.
            Regex r = new Regex("secure-message-[\\d\\w]*\\.(pdf|mht|msg)$", RegexOptions.IgnoreCase);
            if (1 == files_list.Count && r.IsMatch(files_list[0])) {
                ret = true;
            } else if (2 == files_list.Count) {
                string ext_f1 = Path.GetExtension(files_list[0]).ToLower();
                if (".zip" == ext_f1 && r.IsMatch(files_list[1]))
                    ret = true;
                else
                {
                    string ext_f2 = Path.GetExtension(files_list[1]).ToLower();
                    if (".zip" == ext_f2 && r.IsMatch(files_list[0]))
                        ret = true;
                }
            }
            
            return ret;
        }
        

        private bool UnzipAndAddMLarchive(string filename)
        {
            // Opens a nested archive from a whole-message package using the sender address with
            // the multi-recipient flag off, then re-attaches its files. Files with excluded
            // extensions go into one unsafeattachment.zip and the rest are added directly. It
            // returns false when decompression yields nothing, and CreateMessageFromFiles then
            // attaches the zip as an ordinary file.
            bool ret = false;

            DecompressionEngine de = new DecompressionEngine();

            List<string> unsafeFiles = new List<string>();
            List<string> attachsForSend = new List<string>();
            String out_folder = de.DecompressFiles(ref filename, SenderEmailAddress, false, false, Direction);
            try
            {
                if (!string.IsNullOrEmpty(out_folder))
                {
                    List<string> files = new List<string>(Directory.GetFiles(out_folder));
                    foreach (string file in files)
                    {
                        if (Const.isExcludedExtension(Path.GetExtension(file)))
                        {
                            unsafeFiles.Add(file);
                        }
                        else
                        {
                            attachsForSend.Add(file);
                        }
                    }
                    // The unsafe bundle is created inside out_folder, so it must be attached
                    // before the finally block deletes that folder.
                    string unsafeArchive = this.CreateUnsafeAttachmentsArchive(unsafeFiles, out_folder);
                    if (!String.IsNullOrEmpty(unsafeArchive)) attachsForSend.Add(unsafeArchive);
                    foreach(string file in attachsForSend)
                    {
                        SmartAttachmentAdd(file);
                    }
                    ret = true;
                }
            }
            finally
            {
                Files.DeleteTempFolder(out_folder);
            }

            return ret;
        }

        private bool ImportMsgFile(string msgfile, out string body)
        {
            // Imports the decrypted .msg as a separate item, returns its HTML body through body,
            // and moves its attachments onto this item, bundling files with excluded extensions
            // into unsafeattachment.zip. The imported item is then marked read and deleted, and
            // the using block disposes its wrapper. Exceptions propagate to
            // CreateMessageFromFiles.
            body = String.Empty;
            bool ret = false;
            using (BaseMailItem mi = ImpMsg(msgfile))
            {
                string folder = Files.CreateTempFolder();
                try
                {
                    body = mi.HTMLBody;
                    List<string> unsafeFiles = new List<string>();
                    for (int i = 1; i <= mi.AttachmentCount; i++)
                    {
                        string file = Path.Combine(folder, Path.GetFileName(mi.AttachmentName(i)));
                        mi.AttachmentSaveAs(i, file);
                        if (Const.isExcludedExtension(Path.GetExtension(file)))
                        {
                            unsafeFiles.Add(file);
                        }
                        else
                        {
                            SmartAttachmentAdd(file);
                        }
                    }
                    string unsafeArchive = CreateUnsafeAttachmentsArchive(unsafeFiles, folder);
                    if (!String.IsNullOrEmpty(unsafeArchive)) SmartAttachmentAdd(unsafeArchive);
                    mi.UnRead = false;
                    mi.Delete();
                    ret = true;
                }
                finally
                {
                    Files.DeleteTempFolder(folder);
                }
            }
            return ret;
        }
        
        private bool CreateMessageFromFiles(bool isEncrypted, string tempFolder, List<string> extractedFiles, bool isMLMessage)
        {
            // Re-attaches decrypted files and, for whole-message packages, rebuilds the body. Only
            // the first secure-message .msg is imported as the message; a second one is attached
            // like any other file. Example: a package with secure-message-ab12.pdf and x.zip
            // attaches the PDF, unpacks the zip, and leaves the body as only the decryption note.
            Log.Debug("BaseMailItem.CreateMessageFromFiles");
           
            try
            {
                List<string> unsafeAttachments = new List<string>();
                bool firstMsgImported = false;
                string body = string.Empty;
                int i = 0;
                while (i < extractedFiles.Count)
                {
                    string ext = System.IO.Path.GetExtension(extractedFiles[i]).ToLower();

                    if (isMLMessage && Regex.IsMatch(extractedFiles[i], @"secure-message-[\d\w]*\.(msg)$", RegexOptions.IgnoreCase) && isEncrypted && !firstMsgImported)
                    {
                        Log.Debug("MSG file import");
                        firstMsgImported = true;
                        ImportMsgFile(extractedFiles[i],  out body);
                    }
                    else if (isMLMessage && (".zip" == ext) 
                        && UnzipAndAddMLarchive(extractedFiles[i]))
                    {
                        // everithing done allready
                    }
                    else
                    {
                        // Files with excluded extensions are collected for one unsafe bundle; all
                        // others are attached at once.
                        if (Const.isExcludedExtension(System.IO.Path.GetExtension(extractedFiles[i])))
                        {
                            unsafeAttachments.Add(extractedFiles[i]);
                        }
                        else
                        {
                            extractedFiles[i] = SmartAttachmentAdd(extractedFiles[i]);
                        }
                    }
                 
                    ++i;
                }
                string att = CreateUnsafeAttachmentsArchive(unsafeAttachments, tempFolder);
                if (!string.IsNullOrEmpty(att)) SmartAttachmentAdd(att);
                if (isMLMessage)
                {
                    // Overwrites the body with the imported body (empty when no .msg was
                    // imported), followed by the decryption note stamped with local time and date.
                    this.HTMLBody = body + "<br>" + Const.MESSAGELOCK_DECRYPTION_NOTE + " " + System.DateTime.Now.ToLongTimeString() + " " + System.DateTime.Now.ToShortDateString();
                }
            }
            catch (Exception ex)
            {
                // Any failure is shown and converted into CancelPassException, which
                // ExtractInEmail passes on to its caller.
                Helpers.ShowException(ex, false);
                throw new BaseMailItem.CancelPassException();
            }

            return true;
        }

        private string GetSignMail(EncryptionMethods enc)
        {
            // Chooses the HTML that replaces the body of an encrypted message. Non-evaluation
            // users with an existing sign file get its contents, read in the system default
            // encoding; a read error is logged and the built-in template is used instead. That
            // template is the ML256 one for AES256_ML and the standard one for every other method.
            Log.Debug("GetSignMail");
            string aMail = "";
            bool loaded = false;
            if (!MessageLock.Classes.LicenseValidator.Instance.Evaluation && System.IO.File.Exists(Const.preferences.UserSignFileName))
            {
                try
                {
                    using (System.IO.StreamReader sr = new StreamReader(Const.preferences.UserSignFileName, Encoding.Default))
                    {
                        aMail = sr.ReadToEnd();
                    }
                    loaded = true;
                }
                catch (Exception ex)
                {
                    Log.Debug("error with user sign file {" + ex + "}");
                }
            }
            if (!loaded)
            {
                if(enc == EncryptionMethods.AES256_ML)
                    aMail = Resources.secureTemplateML256;
                else
                    aMail = Resources.secureTemplate;
            }
            return aMail;
            
        }

        private void RemoveAttachmentsWithCID()
        {
            // Walks from the last attachment down so deletions never shift an index still to be
            // visited. Example: [a.doc, img1 with CID, img2 with CID] deletes 3, then 2, and keeps
            // 1.
            for (int i = AttachmentCount; i > 0; i--)
                if (!String.IsNullOrEmpty(AttachmentCID(i)))
                {
                    AttachmentDel(i);
                }
        }

        public void EncryptMessage(ref bool cancelSend, EMailSettings settings, EncryptionSettings e_settings)
        {
            // Packs the whole message into one protected archive. Attachments are compressed first
            // while embedded ones are kept, because exclude_embedded is true. The body is then
            // saved while the remaining attachments are still on the item, and only afterwards are
            // inline images removed and the body replaced by the sign template. Failures are shown
            // and become CancelSendException.
            Log.Debug("BaseMailItem.EncryptMessage");

            string tempFolder = MessageLock.Utils.Files.CreateTempFolder();
            string zipFolder = null;
            try
            {
                if (null != e_settings && null != settings)
                {
                    // An empty password, null settings or no recipients set cancelSend and
                    // return, so nothing is sent unencrypted.
                    if (String.IsNullOrEmpty(e_settings.Password))
                    {
                        cancelSend = true;
                        return;
                    }
                    else if (0 == RecipientCount)
                    {
                        cancelSend = true;
                        return;
                    }
                }
                else
                {
                    cancelSend = true;
                    return;
                }

                string encInformationFile = GetMessageInformationFile(e_settings.Method, tempFolder);

                // Both flags are forced on so CompressAttachments neither returns early nor keeps
                // ignored-extension or small files out of the archive.
                settings.CompressAttachments = true;
                settings.EncryptAttachments = true;

                // Settings for the inner attachment zip: only the method is set (AES128); every
                // other value, including IsSFX, keeps its EncryptionSettings default.
                EncryptionSettings attachmentZipSettings = new EncryptionSettings();
                attachmentZipSettings.Method = EncryptionMethods.AES128;

                // Returns the attachment zip path, or null when there were no attachments; the
                // zip's folder is deleted in the finally block.
                zipFolder = CompressAttachments(true, settings, attachmentZipSettings, true);

                string messageFile = SaveBody(e_settings.MessageType, tempFolder);
                // Runs after SaveBody so the saved copy still contains the inline images its body
                // refers to.
                RemoveAttachmentsWithCID();
                HTMLBody = GetSignMail(e_settings.Method);
              
                // The outer archive name is built from the subject, the first recipient, the SFX
                // flag and the sender address; CompressFiles may return a different path, which
                // then replaces it.
                string archivePath = System.IO.Path.Combine(tempFolder, FileNamer.CreateCompressedFileName(Subject, Recipient(1), ".zip", e_settings.IsSFX, CurUser.Address));
                
                List<string> filesToAdd = new List<string>();
                filesToAdd.Add(messageFile);
                // The archive holds the saved body, the info file and, when there were
                // attachments, the attachment zip.
                filesToAdd.Add(encInformationFile);
                if (null != zipFolder)
                    filesToAdd.Add(zipFolder);
                    

                CompressionEngine compEngine = new CompressionEngine();
                archivePath = compEngine.CompressFiles(filesToAdd.ToArray(), true, false, e_settings, archivePath);
                
                // The recipient's settings decide the optional extra zip layer and the extension
                // inversion before the archive is attached.
                archivePath = wrapIfNeeded(archivePath, e_settings, tempFolder);

                if (e_settings.InvertExtension)
                {
                    archivePath = Files.InvertExtension(archivePath);
                }
                Save();
                AttachmentAdd(archivePath);
            }
            catch (Exception ex)
            {
                Helpers.ShowException(ex, true);
                throw new CancelSendException();
            }
            finally
            {
                Files.DeleteTempFolder(tempFolder);
                if (null != zipFolder)
                    Files.DeleteTempFolder(System.IO.Path.GetDirectoryName(zipFolder));
            }
        }

        private string SaveBody(MessageType type, string tempFolder)
        {
            // Writes the current message to tempFolder under a secure-message- name in the
            // requested format; an MSG file is then rewritten by SetMsgFileSend. Any other
            // MessageType throws ArgumentException, which EncryptMessage turns into a cancelled
            // send.
            Log.Debug("BaseMailItem.SaveBody");
            string msgFilePath;
            if (MessageType.MSG == type)
            {
                msgFilePath = Path.Combine(tempFolder, String.Format( "secure-message-{0}", FileNamer.CreateFileNameWithRandomString(".msg")));
                SaveAs(msgFilePath, Ol.OlSaveAsType.olMSG);
                SetMsgFileSend(msgFilePath);
            }
            else if (MessageType.MHT == type)
            {
                msgFilePath = Path.Combine(tempFolder, String.Format("secure-message-{0}", FileNamer.CreateFileNameWithRandomString(".mht")));
                SaveAsMHT(msgFilePath);
            }
            else if (MessageType.PDF == type)
            {
                msgFilePath = Path.Combine(tempFolder, String.Format("secure-message-{0}", FileNamer.CreateFileNameWithRandomString(".pdf")));
                SaveAsPDF(msgFilePath);
            }
            else
            {
                throw new ArgumentException("BaseMailItem.SaveBody: Invalid e_settings msg type");
            }
            return msgFilePath;
        }

        private string GetMessageInformationFile(EncryptionMethods method, string tempFolder)
        {
            // Writes MessageLockInfo.txt with the encryption method and the local creation time;
            // CreateText overwrites any earlier file of that name in the folder.
            Log.Debug("BaseMailItem.GetMessageInformationFile");
            string infoFilePath = Path.Combine(tempFolder, "MessageLockInfo.txt");
            StreamWriter sw = System.IO.File.CreateText(infoFilePath);
            sw.WriteLine(Resources.strMsgEncryptionType  + method.ToString());
            sw.WriteLine(Resources.strMsgCreationTime  + System.DateTime.Now.ToShortDateString() + " " + System.DateTime.Now.ToLongTimeString());
            sw.Close();
            return infoFilePath;
        }
        public void SaveAllAttachments(string folder)
        {
            Log.Debug("BaseMailItem.SaveAllAttachments");
            for (int i = 1; i < this.AttachmentCount + 1; i++)
            {
                // Path.GetFileName keeps only the last segment of each attachment name, so every
                // file lands directly in folder.
                string filename = Path.Combine(folder, Path.GetFileName(this.AttachmentName(i)));
                this.AttachmentSaveAs(i, filename);
            }
        }

        public string CompressAttachments(bool showProgress, EMailSettings settings, EncryptionSettings e_settings, bool exclude_embedded)
        {
            // Replaces the item's attachments with one archive and returns its path for the caller
            // to attach. It returns null without touching anything when there are no attachments
            // or compression is off. The archive lives in its own temp folder, which the caller
            // deletes through the path's directory.
            Log.Debug("BaseMailItem.CompressAttachments");
            Log.Debug(String.Format("AttachCount = {0}", AttachmentCount));
            if (AttachmentCount < 1)
                return null;

            if (!settings.CompressAttachments)
                return null;

            // collect attachments
            string attTempFolder = Files.CreateTempFolder();
            try
            {
                List<string> listToCompress = new List<string>();
                List<string> notChanged = new List<string>();
                try
                {
                    // The item is saved to a throwaway .msg that is deleted at once; errors here
                    // are only shown and processing continues.
                    SaveAs(Path.Combine(attTempFolder, "message.msg"), Microsoft.Office.Interop.Outlook.OlSaveAsType.olMSG);
                    MessageLock.Utils.Files.Delete(Path.Combine(attTempFolder, "message.msg"));
                }
                catch (System.IO.IOException err)
                {
                    Helpers.ShowException(err, false);
                }
                catch (Exception err2)
                {
                    Helpers.ShowException(err2, false);
                }

                // exclude EMBEDDED attachments
                for (int i = 1; i <= AttachmentCount; ++i)
                {
                    Log.Debug(String.Format("Process attachment {0}", i));

                    String filename = Path.Combine(attTempFolder, Path.GetFileName(AttachmentName(i)));
                    Log.Debug(String.Format("Attachment export filename = {0}", filename));
                    try
                    {
                        AttachmentSaveAs(i, filename);
                    }
                    catch (Exception AttEx)
                    {
                        Helpers.ShowException(AttEx, false);
                        // A failed export ends the sort before any attachment is removed, and the
                        // catch below shows it and cancels the send.
                        throw;
                    }
                    // Example with encryption off: a preference-ignored .jpg and a small .txt stay
                    // unchanged while a large .docx goes into the archive. With encryption on,
                    // only embedded attachments can stay out, and only when exclude_embedded is
                    // set.
                    if (Const.preferences.UseFileExtensionExclusions &&
                        DB.IsIgnoredExtension(filename) && !settings.EncryptAttachments)
                    {
                        notChanged.Add(filename);
                    }
                    else if (!settings.EncryptAttachments && DB.IsSmallFileSize(filename))
                    {
                        notChanged.Add(filename);
                    }
                    // if exclude and embeded
                    else if (exclude_embedded && !String.IsNullOrEmpty(AttachmentCID(i)))
                    {
                        notChanged.Add(filename);
                    }
                    // so it's a real attachment
                    else listToCompress.Add(filename);
                }
                try
                {
                    // Every attachment is removed, including the kept ones, which are re-added
                    // below from their exported copies; a failure here is only shown.
                    this.AttachmentDelAll();
                }
                catch (Exception ex)
                {
                    Helpers.ShowException(ex, false);
                }

                String automatedAttachment = null;
                if (listToCompress.Count != 0)
                {
                    string automatedFilesFolder = Files.CreateTempFolder();
                    // The archive is built in a separate temp folder so it survives the finally
                    // block that removes attTempFolder.
                    string filenameZip = FileNamer.CreateCompressedFileName(this.Subject, this.Recipient(1), ".zip", e_settings.IsSFX, this.CurUser.Address);
                    string filepathzip = Path.Combine(automatedFilesFolder, filenameZip);
                    CompressionEngine compEngine = new CompressionEngine();
                    // Encryption applies when either attachment or whole-message encryption is on;
                    // otherwise the zip is plain.
                    automatedAttachment = compEngine.CompressFiles(listToCompress.ToArray(), settings.EncryptAttachments || settings.EncryptMessage, showProgress, e_settings, filepathzip);
                    automatedAttachment = wrapIfNeeded(automatedAttachment, e_settings, automatedFilesFolder);
                }

                // Kept files are re-added before the finally block deletes the folder they were
                // exported to.
                foreach (string att in notChanged)
                {
                    SmartAttachmentAdd(att);
                }

                return automatedAttachment;
            }
            catch (Exception ex)
            {
                // Any failure in the sort or compression is shown and becomes CancelSendException.
                Helpers.ShowException(ex, true);
                throw new CancelSendException();
            }
            finally
            {
                Files.DeleteTempFolder(attTempFolder);
            }
        }

        public bool CompressAndAddAttachments(bool showProgress, EMailSettings settings, EncryptionSettings e_settings)
        {
            Log.Debug("BaseMailItem.CompressAndAddAttachments");
            
            // Attaches the archive from CompressAttachments, first inverting its extension when
            // e_settings asks for it, then deletes the archive's temp folder. It returns false
            // when no archive was produced, leaving the attachments as CompressAttachments left
            // them.
            string archive = CompressAttachments(showProgress, settings, e_settings, true);

            if (!String.IsNullOrEmpty(archive))
            {
                if (e_settings != null)
                    if (e_settings.InvertExtension)
                        archive = Files.InvertExtension(archive);
                AttachmentAdd(archive);
                Files.DeleteTempFolder(Path.GetDirectoryName(archive));
                return true;
            }
            else
            {
                return false;
            }
        }            
                    
        public string SmartAttachmentAdd(string fileName)
        {
            // Adds a file, decoding names made of at least three underscore-separated parts: the
            // text after the second underscore becomes the attachment name, and the middle part
            // its content ID unless it is n. The file is copied under its short name into a temp
            // folder for the add. Example: x_img01_logo.png attaches logo.png with CID img01,
            // x_n_report.doc attaches report.doc without one, and plain.doc is attached unchanged.
            string folder = Path.GetDirectoryName(fileName);
            string curname = Path.GetFileName(fileName);
            
            string newname = Path.Combine(folder, curname);
            char[] delim = { '_' };
            string[] tokens = curname.Split(delim, 3);
            if (3 == tokens.Length)
            {
                string tmpfolder = Files.CreateTempFolder();
                string newpath = Path.Combine(tmpfolder, tokens[2]);

                File.Copy(fileName, newpath);
                AttachmentAdd(newpath);
                Files.DeleteTempFolder(tmpfolder);

                if (tokens[1] != "n") 
                    SetCID(AttachmentCount, tokens[1]);
            }
            else
            {
                newname = fileName;
                AttachmentAdd(newname);
            }
            // In both branches the value returned is the input path, not the short name that was
            // attached.
            return newname;
        }

        public bool UnzipInboundAttachments(bool showProgress, bool isMLAttachment)
        {
            // Decrypts or decompresses every archive attachment on an incoming item using the
            // sender address, and returns false only when there are no attachments. Attachments
            // are visited from the last down so AttachmentDel leaves unvisited indices valid. Each
            // archive replaced by its contents is deleted at once; the contents are added after
            // the loop.
            Log.Debug("BaseMailItem.UnzipInboundAttachments");
            if (AttachmentCount < 1)
                return false;

            string tempFolder = Files.CreateTempFolder();
            List<string> extractedFolders = new List<string>();
            try
            {
                for (int i = AttachmentCount; i > 0; --i)
                {
                    string attPath = Path.Combine(tempFolder, Path.GetFileName(AttachmentName(i)));
                    string attExt = System.IO.Path.GetExtension(attPath).ToLower();
                    try
                    {
                        AttachmentSaveAs(i, attPath);
                    }
                    catch (Exception err) // file corrupted
                    {
                        Helpers.ShowException(err, false);
                        // A failed export shows the error and leaves that attachment on the item.
                        continue;
                    }

                    NestedChecker checker = new NestedChecker();
                    // skip encrypted archive
                    if (attExt == ".zip" && !isMLAttachment && checker.Check(attPath)) // encrypted attachment inside
                    {
                        // dummy
                    }
                    else if (attExt == ".piz" || attExt == ".zip" || attExt == ".aes" || attExt == ".ml256" || attExt == ".twofish")
                    {
                        // A .zip that NestedChecker finds holding an encrypted attachment is left
                        // in place unless isMLAttachment is set. Files ending in .piz, .zip, .aes,
                        // .ml256 or .twofish are decompressed and, on success, replaced.
                        DecompressionEngine de = new DecompressionEngine();
                        string folder = de.DecompressFiles(ref attPath, SenderEmailAddress, MultipleRecipients, showProgress, Direction);
                        if (!string.IsNullOrEmpty(folder))
                        {
                            extractedFolders.Add(folder);
                            AttachmentDel(i);
                        }
                    }
                }

                List<string> unsafeAttachments = new List<string>();

                // Contents are added only after the loop, so new attachments are never revisited
                // as archives.
                foreach (string fol in extractedFolders)
                {
                    string[] files = Directory.GetFiles(fol);
                    foreach (string f in files)
                    {
                        if (Const.isExcludedExtension(System.IO.Path.GetExtension(f)))
                        {
                            unsafeAttachments.Add(f);
                        }
                        else
                            SmartAttachmentAdd(f);
                    }
                }
                String att = CreateUnsafeAttachmentsArchive(unsafeAttachments, tempFolder);
                if (!String.IsNullOrEmpty(att))
                    SmartAttachmentAdd(att);
            
            }
            finally
            {
                // tempFolder joins the list so one loop removes it together with every extracted
                // folder, on success or failure.
                extractedFolders.Add(tempFolder);
                foreach (string fold in extractedFolders)
                {
                    Files.DeleteTempFolder(fold);
                }
            }

            return true;
        }        

        private string CreateUnsafeAttachmentsArchive(List<string> unsafeattachs, string tempFolder)
        {
            // Bundles excluded-extension files into an unencrypted unsafeattachment.zip in
            // tempFolder. An empty list returns an empty string, which callers treat as nothing to
            // attach.
            String archive = "";
            if (unsafeattachs.Count > 0)
            {
                CompressionEngine compEngine = new CompressionEngine();
                archive = compEngine.CompressFiles(unsafeattachs.ToArray(), false, false, null, Path.Combine(tempFolder, @"unsafeattachment.zip"));
            }
            return archive;
        }


        public void SaveAsPDF(string filename)
        {
            // The page is rendered to Message.html next to the target file and then converted; the
            // HTML file stays in that folder.
            string htmlFile = System.IO.Path.GetDirectoryName(filename)+"\\Message.html";
            saveAsHtml(htmlFile);
            ConvertHtmlToPdf(filename, htmlFile);
        }

        private void ConvertHtmlToPdf(string pdfFileName, string htmlFileName)
        {
            // Converts the local HTML page to a Letter-size PDF with embedded fonts, scripts off
            // and live links on.
            EvoPdf.PdfConverter pdfConverter = new EvoPdf.PdfConverter();
            pdfConverter.LicenseKey = "YOUR_EVOPDF_LICENSE_KEY";
            //html-to-pdf conversion settings
            pdfConverter.PdfDocumentOptions.EmbedFonts = true;
            pdfConverter.PdfDocumentOptions.FitWidth = true;
            pdfConverter.PdfDocumentOptions.LiveUrlsEnabled = true;
            pdfConverter.JavaScriptEnabled = false;
            int timeOut = 4;
            pdfConverter.NavigationTimeout = timeOut;
            pdfConverter.PdfDocumentOptions.AvoidImageBreak = true;

            // With pixMargin 14 the left margin is 4 × 14 = 56, and the right, top and bottom
            // margins are 14 each.
            int pixMargin = 14;
            pdfConverter.PdfDocumentOptions.LeftMargin = 4 * pixMargin;
            pdfConverter.PdfDocumentOptions.RightMargin = pixMargin;
            pdfConverter.PdfDocumentOptions.TopMargin = pixMargin;
            pdfConverter.PdfDocumentOptions.BottomMargin = pixMargin;
            pdfConverter.PdfDocumentOptions.PdfStandardSubset = EvoPdf.PdfStandardSubset.None;
            pdfConverter.PdfDocumentOptions.PdfPageSize = EvoPdf.PdfPageSize.Letter;

             // performs the conversion and get the pdf document object
            EvoPdf.Document pdfDocument = pdfConverter.GetPdfDocumentObjectFromUrl(htmlFileName);

            // When the converter returns no document, no file is written.
            if (pdfDocument != null)
                pdfDocument.Save(pdfFileName);
        }
        
        public void SaveAsMHT(string filename)
        {
            // Uses the same HTML rendering as SaveAsPDF, but the page path is turned into a URL
            // and captured as MHT by MIMEConverter.
            string htmlFile = "";

            htmlFile = System.IO.Path.GetDirectoryName(filename) + "/Message.html";
            saveAsHtml(htmlFile);

            string url = Paths.getValidURLforFile(htmlFile);
            MIMEConverter.SaveWebPageToMHTFile(url, filename);

        }

        private void saveAsHtml(string htmlFile)
        {

            // Builds a standalone page: inline images are exported next to the file and their cid:
            // references rewritten, a bold header block is inserted after the body tag, and the
            // text is written as UTF-8.
            String attMail = HTMLBody;
            //save attachment files in folder and replace img src
            ReplaceImgSrc(htmlFile, ref attMail);

            System.Net.Mail.MailAddress self = CurUser;

            SetFieldSender(ref attMail, Subject, self.Address, self.DisplayName, To);

            
            StringToUTF8File(htmlFile, attMail);
        }

        private static void SetFieldSender(ref string body, string subject, string addressfrom, string sendername, string tofield)
        {
            // Inserts the header block right after the first <body> opening tag, attributes
            // included; a body without one is left unchanged.
            Regex bodyregex = new Regex(@"<\s*body.*?>", RegexOptions.IgnoreCase | RegexOptions.Multiline);
            if (bodyregex.IsMatch(body))
            {
                Match body_m = bodyregex.Match(body);
                StringBuilder bld = new StringBuilder();
                bld.Append("<B>");
                if(!string.IsNullOrEmpty(subject)) bld.Append("<BR>Subject: " + subject);
                if (addressfrom == sendername)
                {
                    if (!String.IsNullOrEmpty(sendername)) bld.Append("<BR>From: " + sendername);
                }
                else
                {
                    bld.Append("<BR>From: ");
                    if(!string.IsNullOrEmpty(sendername) && !string.IsNullOrEmpty(addressfrom))
                        bld.Append(sendername + " &lt;" + addressfrom + "&gt;");
                    else
                        bld.Append(sendername + addressfrom);
                }
                // DateTime.UtcNow is turned into text with the current culture's format.
                bld.Append("<BR>Sent time (UTC): " + System.DateTime.UtcNow);
                if (!String.IsNullOrEmpty(tofield)) bld.Append("<BR>To: " + tofield);
                bld.Append("</B>");
                body = body.Insert(body_m.Index + body_m.Length, bld.ToString());
            }
        }

        private static void StringToUTF8File(string filename, string data)
        {
            // FileMode.Create truncates any existing file, and the UTF-8 preamble is written
            // before the bytes so readers of the page detect the encoding.
            BinaryWriter binWriter = new BinaryWriter(new FileStream(filename, FileMode.Create, FileAccess.ReadWrite), Encoding.UTF8);
            binWriter.Seek(0, SeekOrigin.Begin);

            byte[] preamble = System.Text.UTF8Encoding.UTF8.GetPreamble();

            byte[] bytes = System.Text.UTF8Encoding.UTF8.GetBytes(data.ToCharArray());

            binWriter.Write(preamble);
            binWriter.Write(bytes);
            binWriter.Close();
        }

        private void ReplaceImgSrc(string htmlFile, ref string htmlbody)
        {
            // Exports each attachment that has a content ID as imageN plus its original extension,
            // with N counting only inline images, and rewrites matching cid: references in the
            // body to that bare file name. Example: the second inline image, logo.png with CID
            // img01, is saved as image2.png and cid:img01 becomes image2.png.
            string folder = Path.GetDirectoryName(htmlFile);
            List<string> imgPaths = new List<string>();
            for (int i = 1; i <= AttachmentCount; i++)
            {
                string CIDnum = AttachmentCID(i);
                if (!String.IsNullOrEmpty(CIDnum))
                {
                    string path = Path.Combine(folder, "image" + (imgPaths.Count + 1) + Path.GetExtension(AttachmentName(i)));
                    imgPaths.Add(path);
                    Regex r = new Regex("cid:" + CIDnum);
                    AttachmentSaveAs(i, path);
                    htmlbody = r.Replace(htmlbody, Path.GetFileName(path));
                }
            }
        }

        public void ProcessOutboundItem(ref bool Cancel)
        {
            // Send pipeline for this item; setting Cancel to true stops the send. When the user is
            // not authenticated, or the item already carries X-EncryptedBy, it returns before any
            // change. Otherwise the item is saved, optionally split per recipient, checked against
            // exclusions, and then fully encrypted, attachment-encrypted or attachment-compressed,
            // in that order of priority. The header is stamped only after a pass that reached the
            // end.
            Log.Debug("BaseMailItem.ProcessOutboundItem");
            Log.Debug("Item Send Event >>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>");
            
            if (!Users.IsAuthenticated) 
                return;
            
            // Both an empty string (no bound item) and null (no header value) count as not yet
            // processed.
            string encryptedBy = GetXHeader("X-EncryptedBy");
            if (!string.IsNullOrEmpty(encryptedBy))
            {
                Log.Debug(String.Format("Can not process item during send because item are already encrypted. X-Header \"X-EncryptedBy\" have value \"{0}\"", encryptedBy));
                return;
            }
            
            try
            {
                this.Sync();

                string recEmail = this.FirstRecipient;

                // After a per-recipient split only the first recipient remains, so
                // MultipleRecipients is false for the calls below; with one email for all it stays
                // true.
                if ((Settings.EncryptAttachments || Settings.EncryptMessage) && MultipleRecipients)
                {
                    GroupSend();
                }
                if (string.IsNullOrEmpty(recEmail))
                {
                    Log.Debug("BaseMailItem.DoItemSend: Cannot get recipient");
                    return;
                }

                // The address and domain exclusions are checked only against the first recipient.
                if (Const.preferences.UseEmailAddressRestrictions
                    && DB.IsExcludedEmailAddress(recEmail))
                {
                    return;
                }
                else if (Const.preferences.UseDomainRestrictions
                    && DB.IsExcludedDomain(recEmail))
                {
                    return;
                }
                else if (!Settings.EncryptAttachments && !Settings.EncryptMessage && !Settings.CompressAttachments)
                { // nothing to do
                    return;
                }

                // change format if clear text
                if (Settings.AnyOperations)
                {
                    // Any format other than HTML or plain text, such as RTF, is switched to HTML
                    // before processing.
                    if (Ol.OlBodyFormat.olFormatHTML != this.BodyFormat && Ol.OlBodyFormat.olFormatPlain != this.BodyFormat)
                        this.BodyFormat = Ol.OlBodyFormat.olFormatHTML;
                }

                if (Settings.EncryptMessage)
                {
                    EncryptionSettings e_settings = Password.GetEncryptionSettings(recEmail, EmailDirection.Outbound, MultipleRecipients, false, EmailDirection.Unknown);

                    // Solterex hands the item to Connect's ProcessSend and cancels this send
                    // instead of encrypting here.
                    if (e_settings.Method == EncryptionMethods.Solterex)
                    {
                        // skip all actions for solterex. just prepare email and open browser
                        Connect.CurrentInstance.ProcessSend(this, e_settings);
                        Cancel = true;
                        return;
                    }

                    EncryptMessage(ref Cancel, Settings, e_settings);
                    // A cancelled pass leaves the item unstamped, so the next send processes it.
                    if (Cancel) return;
                }
                else if (Settings.EncryptAttachments)
                {

                    EncryptionSettings e_settings = Password.GetEncryptionSettings(recEmail, EmailDirection.Outbound, MultipleRecipients, false, EmailDirection.Unknown);

                    if (e_settings.Method == EncryptionMethods.Solterex)
                    {
                        // Solterex cannot encrypt attachments alone, so the user is told and the
                        // send is cancelled.
                        MessageBox.Show("Encrypt Attachments is not supported with Solterex. Please select 'Encrypt Message,' or use a different encryption method for the recipient.");
                        Cancel = true;
                        return;
                    }

                    // skip all operations if there are no attachments
                    if (AttachmentCount < 1)
                        return;

                    // Compression is forced on so CompressAttachments does not return null for an
                    // encrypt-only choice.
                    Settings.CompressAttachments = true;

                    CompressAndAddAttachments(true, Settings, e_settings);
                }
                else if (Settings.CompressAttachments)
                {
                    // skip all operations if there are no attachments
                    if (AttachmentCount < 1)
                        return;

                    // Compression only: a Zip2Compatible archive whose extension inversion follows
                    // the recipient's preference.
                    EncryptionSettings e_settings = new EncryptionSettings();
                    e_settings.Method = EncryptionMethods.Zip2Compatible;
                    e_settings.InvertExtension = Password.GetExtensionInversionFlag(recEmail);
                    CompressAndAddAttachments(true, Settings, e_settings);
                }
                // Records the assembly version in the header and saves, so a later pass over this
                // item returns at the header check.
                SetXHeader("X-EncryptedBy", String.Format("MessageLock.v.{0}", typeof(BaseMailItem).Assembly.GetName().Version.ToString()));
                Save();
            }
            catch (MessageLock.BaseMailItem.CancelSendException)
            {
                // Both cancel exceptions stop the send by setting Cancel.
                Cancel = true;
                return;
            }
            catch (MessageLock.BaseMailItem.CancelPassException)
            {
                Cancel = true;
                return;
            }
            catch (FileNotFoundException zipFileEx)
            {
                // Missing files and COM errors ask the user to reinstall; these and any other
                // exception cancel the send, so the mail never goes out without the processing
                // chosen for it.
                MessageBox.Show(Resources.strReinstall, Resources.strMessageLock, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Helpers.ShowException(zipFileEx, false);
                Cancel = true;
            }
            catch (COMException cEx)
            {
                MessageBox.Show(Resources.strReinstall, Resources.strMessageLock, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Helpers.ShowException(cEx, false);
                Cancel = true;
            }
            catch (Exception ex)
            {
                Helpers.ShowException(ex, true);
                Cancel = true;
            }
            finally
            {
                // Runs on every exit and rolls back uncommitted changes to the stored e-mail
                // passwords.
                Const.preferences.EmailPasswords.RejectChanges();
            }
        }        
        
        public string AttachmentSaveAt(int index, string folder)
        {
            // The target path is returned even when the save failed, because it is built before
            // AttachmentSaveAs; it stays null only if reading the name failed.
            string path = null;
            try
            {
                path = System.IO.Path.GetFileName(AttachmentName(index));
                path = System.IO.Path.Combine(folder, path);
                AttachmentSaveAs(index, path);
            }
            catch (Exception ex)
            {
                Helpers.ShowException(ex, false);
            }
            return path;
        }

        public void DoItemSend(ref bool Cancel)
        {
            Log.Debug("BaseMailItem.DoItemSend");
            // Item send event handler; all the work happens in ProcessOutboundItem.
            ProcessOutboundItem(ref Cancel);
        }

        #region MS Outlook X-Header MAPI Functionality
        /// <summary>
        /// Property-set GUID passed with a header name to GetIDsFromNames to get the tag of the
        /// named property that holds that X-header.
        /// </summary>
        protected const string XHeaderGuidHardCode = "{00020386-0000-0000-C000-000000000046}";
        #endregion

        public abstract object GetField(uint field);
        public abstract int GetInternetCP();


        public virtual void SetXHeader(string headerName, string headerValue)
        {
            // Writes a named string property on the bound COM item through a new Redemption
            // SafeMailItem; with no bound item the call does nothing.
            if (null == m_BindedMailItem) return;

            SafeMailItem SMI = Redemption.RedemptionLoader.new_SafeMailItem();
            SMI.Item = m_BindedMailItem;
            int PropTag = SMI.GetIDsFromNames(XHeaderGuidHardCode, headerName);
            SMI.set_Fields(PropTag, headerValue);
        }

        public virtual string GetXHeader(string headerName)
        {
            // Returns an empty string when no item is bound and null when the property has no
            // value; callers test both with IsNullOrEmpty.
            if (m_BindedMailItem == null) return string.Empty;

            SafeMailItem SMI = Redemption.RedemptionLoader.new_SafeMailItem();
            SMI.Item = m_BindedMailItem;
            int PropTag = SMI.GetIDsFromNames(XHeaderGuidHardCode, headerName);
            object PropValue = SMI.get_Fields(PropTag);
            if (null == PropValue) return null;
            else return PropValue.ToString();
        }

        #region ComWrap

        public static object GetComItemByEntryId(string entryId)
        {
            // Looks the item up through the Outlook session; the entry ID must come from an item
            // that has been saved.
            return Connect.app.Session.GetItemFromID(entryId);
        }

        public static string GetEntryIdByComItem(object item)
        {
            // The cast throws for anything other than an Outlook MailItem. An unsaved item has no
            // EntryID yet, so it is saved first to get one.
            Ol.MailItem mail = (Ol.MailItem)item;
            if (string.IsNullOrEmpty(mail.EntryID))
                mail.Save();
            string entryId = mail.EntryID;
            mail = null;
            GC.Collect();
            return entryId;
        }

        public static void SaveComItem(object item)
        {
            Ol.MailItem mail = (Ol.MailItem)item;
            mail.Save();
            mail = null;
            GC.Collect();
        }

        #endregion


        public RDOAddressEntry GetRDOAddressEntry(string accountName)
        {
            // Finds the Redemption account whose Name equals accountName exactly and resolves
            // that name in the address book. Outlook 2000, no match or any error gives null, and
            // errors are logged.
            RDOAddressEntry ret = null;
            try
            {
                if (Connect.OLVersion.OL2000 != Connect.olVersion)
                {
                    RDOAccounts accs = Connect.rdoSession.Accounts;
                    for (int i = 1; i <= accs.Count; i++)
                    {
                        if (accountName == accs[i].Name)
                        {
                            ret = Connect.rdoSession.AddressBook.ResolveName(accs[i].Name);
                            break;
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Log.Debug("error GetRDOAddresEntry:" + ex);
            }

            return ret;
        }


        /// <summary>
        /// Fix message msg headers for futher sending
        /// </summary>
        /// <param name="fname">Filename</param>
        public void SetMsgFileSend(string fname)
        {
            // Rewrites a saved .msg so it reads as a sent message. A separate Redemption session
            // opens the file, and the sender and sent-on-behalf-of fields are set to this item's
            // account when it resolves, otherwise to the session's current user. Sent, SentOn
            // (UTC) and UnRead are set before saving over the same file. The finally block
            // releases the COM objects in reverse order of creation and logs off, ignoring logoff
            // errors.
            Log.Debug("SetMsgFileSend");
            RDOSession rdo = null;
            RDOMail rm = null;
            RDOAddressEntry rec = null;
            try
            {
                rdo = RedemptionLoader.new_RDOSession();
                rm = rdo.GetMessageFromMsgFile(fname, false);
                rdo.Logon(Type.Missing, Type.Missing, false, false);

                System.Net.Mail.MailAddress addr = CurrentUserFromMail();
                if (null != addr)
                {
                    rec = GetRDOAddressEntry(addr.Address);
                }
                if (null == rec)
                {
                    rec = rdo.CurrentUser;
                }
                rm.Sender =  rec;
                rm.SentOnBehalfOf = rec;
                rm.Sent = true;
                rm.SentOn = System.DateTime.UtcNow;
                rm.UnRead = true;
                rm.SaveAs(fname, Microsoft.Office.Interop.Outlook.OlSaveAsType.olMSG);

                Log.Debug("fine path to sended file msg");
            }
            finally
            {
                if (rec != null)
                {
                    ManagedOffice.COMWrapper.Release(rec);
                    rec = null;
                }
                if (null != rm)
                {
                    ManagedOffice.COMWrapper.Release(rm);
                    rm = null;
                }
                GC.WaitForPendingFinalizers();
                GC.Collect();

                if (null != rdo)
                {
                    try
                    {
                        rdo.Logoff();
                    }
                    catch { /* just nothing, because optional*/ };
                    ManagedOffice.COMWrapper.Release(rdo);
                    rdo = null;
                }

                GC.Collect();
            }
        }


        #endregion

        /// <summary>
        /// Explicit values keep the numbering fixed; the Reason getter only ever yields Read or
        /// New.
        /// </summary>
        public enum MailItemReason : int
        {
            Unknown = 0,
            Reply = 1,
            ReplyAll = 2,
            Read = 3,
            New = 4,
            Forward = 5,
        }
    }
}
