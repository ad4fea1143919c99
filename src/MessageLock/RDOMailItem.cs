/*
 * Implements BaseMailItem on top of a Redemption RDOMail. It translates between Outlook interop
 * enums and Redemption's integer codes and passes most properties straight through to the wrapped
 * message. The wrapper owns one COM reference in _rdoMail: Sync and Move swap in a new object, and
 * DoDispose releases it, after which any member that uses _rdoMail fails. Messages are opened
 * through Connect.rdoSession by entry ID, whether the ID is given directly or read from an Outlook
 * item. Recipient and attachment indexes go unchanged to Redemption collections, which start at 1.
 */
using System;
using System.Collections.Generic;
using Microsoft.CSharp;

using Outlook = Microsoft.Office.Interop.Outlook;
using Interop.Redemption;
using System.Windows.Forms;

namespace MessageLock
{
    public class RDOMailItem : BaseMailItem
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(RDOMailItem));

        /// <summary>
        /// Integer body-format codes held in RDOMail.BodyFormat; BodyFormat maps them to and from
        /// Outlook.OlBodyFormat.
        /// </summary>
        private const int rdoFormatUnspecified = 0;
        private const int rdoFormatPlain = 1;
        private const int rdoFormatHTML = 2;
        private const int rdoFormatRichText = 3;

        /// <summary>
        /// Integer format codes that SaveAs passes to RDOMail.SaveAs.
        /// </summary>
        private const int rdoSaveAsTXT = 0;
        private const int rdoSaveAsTemplate = 2;
        private const int rdoSaveAsMSG = 3;
        private const int rdoSaveAsHTML = 5;
        private const int rdoSaveAsVCard = 6;

        private RDOMail _rdoMail = null;

        public RDOMailItem(object item)
            : base()
        {
            // Reads the entry ID from the Outlook object and opens the message again through the
            // Redemption session, so this wrapper holds its own RDOMail and not the item passed
            // in.
            _rdoMail = Connect.rdoSession.GetMessageFromID(GetEntryIdByComItem(item));
        }

        public RDOMailItem(RDOMail item)
            : base()
        {
            // Takes ownership of the given RDOMail, which DoDispose will later release.
            _rdoMail = item;
        }

        public RDOMailItem(string entryId)
            : base()
        {
            _rdoMail = Connect.rdoSession.GetMessageFromID(entryId);
        }

        public override bool Sent
        {
            get
            {
                return _rdoMail.Sent;
            }
        }

        public override EmailDirection Direction
        {
            get
            {
                // An unsent message is always Outbound; a sent one counts as Inbound only when
                // ReceivedByName is non-empty.
                if (Sent == false)
                {
                    return EmailDirection.Outbound;
                }

                if (string.IsNullOrEmpty(_rdoMail.ReceivedByName) == true)
                {
                    return EmailDirection.Outbound;
                }
                else
                {
                    return EmailDirection.Inbound;
                }
            }
        }

        public override Outlook.OlBodyFormat BodyFormat
        {
            get
            {
                Outlook.OlBodyFormat res = Outlook.OlBodyFormat.olFormatUnspecified;
                // Any code other than the four known ones leaves the result at
                // olFormatUnspecified.
                switch (_rdoMail.BodyFormat)
                {
                    case rdoFormatUnspecified:
                        res = Outlook.OlBodyFormat.olFormatUnspecified;
                        break;
                    case rdoFormatPlain:
                        res = Outlook.OlBodyFormat.olFormatPlain;
                        break;
                    case rdoFormatHTML:
                        res = Outlook.OlBodyFormat.olFormatHTML;
                        break;
                    case rdoFormatRichText:
                        res = Outlook.OlBodyFormat.olFormatRichText;
                        break;
                }
                return res;
            }
            set
            {
                // HTML is the default for any Outlook value not listed below.
                int body_format = rdoFormatHTML;
                switch (value)
                {
                    case Outlook.OlBodyFormat.olFormatUnspecified:
                        body_format = rdoFormatUnspecified;
                        break;
                    case Outlook.OlBodyFormat.olFormatPlain:
                        body_format = rdoFormatPlain;
                        break;
                    case Outlook.OlBodyFormat.olFormatHTML:
                        body_format = rdoFormatHTML;
                        break;
                    case Outlook.OlBodyFormat.olFormatRichText:
                        body_format = rdoFormatRichText;
                        break;
                }
                _rdoMail.BodyFormat = body_format;
            }
        }

        public override string SenderEmailAddress
        {
            get
            {
                string res;
                try
                {
                    // Uses the SMTP address of the sender object when there is one, otherwise
                    // SenderEmailAddress; any COM error gives an empty string instead of an
                    // exception.
                    if (_rdoMail.Sender != null)
                    {
                        res = _rdoMail.Sender.SMTPAddress;
                    }
                    else
                    {
                        res = _rdoMail.SenderEmailAddress;
                    }
                }
                catch
                {
                    res = "";
                }
                return res;
            }
        }

        public override string Subject
        {
            get
            {
                return _rdoMail.Subject;
            }
            set
            {
                _rdoMail.Subject = value;
            }
        }
        public override string Body
        {
            get
            {
                return _rdoMail.Body;
            }
            set
            {
                _rdoMail.Body = value;
            }
        }
        public override string HTMLBody
        {
            get
            {
                return _rdoMail.HTMLBody;
            }
            set
            {
                _rdoMail.HTMLBody = value;
            }
        }
        public override string RTFBody
        {
            get
            {
                return _rdoMail.RTFBody;
            }
            set
            {
                _rdoMail.RTFBody = value;
            }
        }

        public override bool UnRead
        {
            get
            {
                return _rdoMail.UnRead;
            }
            set
            {
                _rdoMail.UnRead = value;
            }
        }

        public override string CC
        {
            get
            {
                return _rdoMail.CC;
            }
            set
            {
                _rdoMail.CC = value;
            }
        }
        public override string BCC
        {
            get
            {
                return _rdoMail.BCC;
            }
            set
            {
                _rdoMail.BCC = value;
            }
        }
        public override string To
        {
            // Returns the first recipient's SMTP address, resolving the recipient once if it has
            // no address entry. If there is no recipient, or that yields no SMTP address, the raw
            // To string is returned.
            get
            {
                string res = null;
                RDORecipient item = 0 < _rdoMail.Recipients.Count ? _rdoMail.Recipients[1] : null;
                if (null != item)
                {
                    if (null == item.AddressEntry)
                        item.Resolve(false, null);
                    if (null != item.AddressEntry)
                        res = item.AddressEntry.SMTPAddress;
                }
                if (null == res)
                    res = _rdoMail.To;
                return res;
            }
            set
            {
                _rdoMail.To = value;
            }
        }

        public override string EntryId
        {
            get
            {
                return _rdoMail.EntryID;
            }
        }

        public override int RecipientCount
        {
            get
            {
                return _rdoMail.Recipients.Count;
            }
        }
        public override string Recipient(int index)
        {
            string res = _rdoMail.Recipients[index].Address;
            if ((null == res) && (1 == index))
            {
                res = To.TrimStart(new char[] { ';' });//for Hotmail
            }
            return res;
        }

        public override void RecipientDel(int index)
        {
            _rdoMail.Recipients.Remove(index);
        }

        public override void RecipientAdd(string address)
        {
            _rdoMail.Recipients.Add(address);
        }

        public override int AttachmentCount
        {
            get
            {
                return _rdoMail.Attachments.Count;
            }
        }
        public override void AttachmentDel(int index)
        {
            _rdoMail.Attachments.Remove(index);
        }
        /// <summary>
        /// Reads the attachment's content ID field. Errors are reported without stopping the
        /// caller, and both errors and a missing value give an empty string.
        /// </summary>
        public override string AttachmentCID(int index)
        {
            string cid = "";
            try
            {
                cid = _rdoMail.Attachments[index].Fields[FieldsId.AttachmentContentId] as string;
            }
            catch (Exception e)
            {
                MessageLock.Classes.Utility.Helpers.ShowException(e, false);
                cid = "";
            }
            if (null == cid)
                cid = "";
            return cid;
        }

        /// <summary>
        /// Builds index_cid_filename. Attachment 2 with content ID img1 and file a.png gives
        /// "2_img1_a.png", and without a content ID gives "2__a.png". If reading FileName throws,
        /// cid stays null and the result is "2_n_".
        /// </summary>
        public override string AttachmentName(int index)
        {
            string res = null;
            string cid = null;
            try
            {
                res = _rdoMail.Attachments[index].FileName;
                cid = AttachmentCID(index);
            }
            catch (Exception e)
            {
                Log.Debug(e.ToString());
            }
            if (null == res)
                res = "";
            //z it is very important to preserve this name!!!
            if(cid!=null)
                res = index + "_" + cid + "_" + res;
            else
                res = index + "_n_" + res;
            Log.Debug("rdo attach name:" + res);

            return res;
        }

        public override void AttachmentSaveAs(int index, string fileName)
        {
            _rdoMail.Attachments[index].SaveAsFile(fileName);
        }

        public override void SetCID(int index, string CID)
        {
            // Writes the same content-ID field that AttachmentCID reads.
            _rdoMail.Attachments[index].Fields[FieldsId.AttachmentContentId] = CID;
        }

        public override void AttachmentAdd(string attachmentFile)
        {
            // Does nothing once DoDispose has cleared the wrapped message.
            if (_rdoMail != null)
            {
                _rdoMail.Attachments.Add(attachmentFile);
            }
        }
        public override bool IsMailItem()
        {
            // Always true for this wrapper, whatever the underlying message is.
            return true;
        }

        public override void Delete()
        {
            _rdoMail.Delete(redDeleteFlags.dfSoftDelete);
        }
        public override void Save()
        {
            // Save errors are reported but not rethrown, so the caller continues as though the
            // save succeeded.
            try
            {
                _rdoMail.Save();
            }
            catch (Exception e)
            {
                MessageLock.Classes.Utility.Helpers.ShowException(e, false);
            }
        }

        public override void SaveAs(string fileName, Outlook.OlSaveAsType type)
        {
            // Any Outlook save type not listed below is saved as MSG.
            int format = rdoSaveAsMSG;
            switch (type)
            {
                case Outlook.OlSaveAsType.olMSG:
                    format = rdoSaveAsMSG;
                    break;
                case Outlook.OlSaveAsType.olTemplate:
                    format = rdoSaveAsTemplate;
                    break;
                case Outlook.OlSaveAsType.olTXT:
                    format = rdoSaveAsTXT;
                    break;
                case Outlook.OlSaveAsType.olVCard:
                    format = rdoSaveAsVCard;
                    break;
                case Outlook.OlSaveAsType.olHTML:
                    format = rdoSaveAsHTML;
                    break;
            }
            _rdoMail.SaveAs(fileName, format);
        }

        public override BaseMailItem CreateDraft()
        {
            // Creates a new Outlook mail item and wraps it through the constructor that reads its
            // entry ID and opens it through Redemption.
            dynamic obj = Connect.app.CreateItem(Outlook.OlItemType.olMailItem);
            return new RDOMailItem(obj);
        }

        public override void Import(string mailFile, int type)
        {
            _rdoMail.Import(mailFile, type);
        }

        public override void Send()
        {
            _rdoMail.Send();
        }

        public override void Sync()
        {
            // Saves the message, releases the current COM object and opens the message again by
            // entry ID, so later reads see what was stored. The ID is captured first because
            // DoDispose clears _rdoMail.
            string entryId = _rdoMail.EntryID;
            _rdoMail.Save();
            DoDispose();
            _rdoMail = Connect.rdoSession.GetMessageFromID(entryId);
        }

        public override void Move(Outlook.OlDefaultFolders folder)
        {
            // Only inbox, outbox and sent mail are mapped; every other Outlook folder sends the
            // message to Drafts. RDOMail.Move returns the moved message, which replaces the
            // released original.
            rdoDefaultFolders folderId = rdoDefaultFolders.olFolderDrafts;
            switch (folder)
            {
                case Outlook.OlDefaultFolders.olFolderInbox:
                    folderId = rdoDefaultFolders.olFolderInbox;
                    break;
                case Outlook.OlDefaultFolders.olFolderOutbox:
                    folderId = rdoDefaultFolders.olFolderOutbox;
                    break;
                case Outlook.OlDefaultFolders.olFolderSentMail:
                    folderId = rdoDefaultFolders.olFolderSentMail;
                    break;
            }
            RDOFolder dest = Connect.rdoSession.GetDefaultFolder(folderId);
            RDOMail item = _rdoMail.Move(dest);
            DoDispose();
            _rdoMail = item;
        }

        public override void Display(bool modal)
        {
            _rdoMail.Display(modal);
        }

        /// <summary>
        /// Releases the COM reference and clears the field, so a second call does nothing, then
        /// forces a garbage collection.
        /// </summary>
        public override void DoDispose()
        {
            if (null != _rdoMail)
            {
                ManagedOffice.COMWrapper.Release(_rdoMail);
                _rdoMail = null;
                GC.Collect();
            }
        }

        public override object GetField(uint field)
        {
            // The unsigned property tag is cast to int for the Fields indexer; in the default
            // unchecked context, tags with the top bit set become negative but keep the same bit
            // pattern.
            return _rdoMail.Fields[(int)field];
        }

        public override int GetInternetCP()
        {
            return _rdoMail.InternetCodepage;
        }
    }
}
