/*
 * Wraps an Outlook mail item for reading and editing. The item is given both to BindItem and to a
 * Redemption SafeMailItem. Protected data such as body text, the sender address, recipients,
 * attachments and raw fields is read through the SafeMailItem, while most simple setters, and
 * Save, Delete, Move and Display, go through wrapMailItem. Recipient and attachment indexes are
 * passed straight to Redemption collections, so they are 1-based. Move and DoDispose replace or
 * release the SafeMailItem, so the two views must stay in step.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Outlook;
using MessageLock.Classes.Utility;
using OlBodyFormat = Microsoft.Office.Interop.Outlook.OlBodyFormat;
using OlItemType = Microsoft.Office.Interop.Outlook.OlItemType;
using OlRecipientType = Microsoft.Office.Interop.Outlook.OlMailRecipientType;
using OlBusyStatus = Microsoft.Office.Interop.Outlook.OlBusyStatus;
using System.Diagnostics;
using Interop.Redemption;
using Redemption;

namespace MessageLock
{
    public class CDOMailItem : BaseMailItem
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(CDOMailItem));
        private SafeMailItem _safeMail = null;
        private int PR_INTERNET_CPID = 0x3FDE0003;
        public CDOMailItem(object item)
        {
            BindItem(item);
            // The SafeMailItem points at the same COM object that BindItem received, so both views
            // act on one item.
            _safeMail = RedemptionLoader.new_SafeMailItem();
            _safeMail.Item = item;
        }
        public CDOMailItem(string entryId)
        {
            // The entry ID is resolved in the current Outlook session before anything is bound.
            object item = Connect.app.Session.GetItemFromID(entryId, Type.Missing);
            BindItem(item);
            _safeMail = RedemptionLoader.new_SafeMailItem();
            _safeMail.Item = item;
            item = null;
            GC.Collect();
        }
        public override bool Sent
        {
            get
            {
                return wrapMailItem.Sent;
            }
        }
        public override void SetCID(int index, string CID)
        {
            // Writes the attachment field that AttachmentCID reads back.
            _safeMail.Attachments[index].Fields[FieldsId.AttachmentContentId] = CID;
        }
        public override EmailDirection Direction
        {
            get
            {
                // An unsent item always counts as Outbound. A sent item counts as Inbound only
                // when ReceivedByName is non-empty; for example, a sent item with no receiver name
                // stays Outbound.
                if (!Sent) return EmailDirection.Outbound;
                return string.IsNullOrEmpty(_safeMail.ReceivedByName) ? EmailDirection.Outbound : EmailDirection.Inbound;
            }
        }
        public override OlBodyFormat BodyFormat
        {
            get
            {
                // Under OL2000 the format is always reported as HTML and the setter does nothing,
                // so the format cannot be changed there.
                if (Connect.OLVersion.OL2000 == Connect.olVersion)
                    return OlBodyFormat.olFormatHTML;
                return wrapMailItem.BodyFormat;
            }
            set
            {
                if (Connect.OLVersion.OL2000 != Connect.olVersion)
                    wrapMailItem.BodyFormat = value;
            }
        }

        public override string SenderEmailAddress
        {
            get
            {
                string retval;
                try
                {
                    retval = _safeMail.SenderEmailAddress;
                }
                catch
                {
                    // Any failure while reading the sender address is reported as an empty string.
                    retval = "";
                }
                return retval;
            }
        }

        public override string Subject
        {
            get { return wrapMailItem.Subject; }
            set { wrapMailItem.Subject = value; }
        }

        public override string Body
        {
            get { return _safeMail.Body; }
            set { _safeMail.Body = value; }
        }

        public override string HTMLBody
        {
            get { return wrapMailItem.HTMLBody; }
            set { wrapMailItem.HTMLBody = value; }
        }
        public override string RTFBody
        {
            get { return _safeMail.RTFBody; }
            set { _safeMail.RTFBody = value; }
        }

        public override bool UnRead
        {
            get { return wrapMailItem.UnRead; }
            set { wrapMailItem.UnRead = value; }
        }

        public override string CC
        {
            // CC and BCC are read through the SafeMailItem but written through wrapMailItem.
            get { return _safeMail.CC; }
            set { wrapMailItem.CC = value; }
        }

        public override string BCC
        {
            get { return _safeMail.BCC; }
            set { wrapMailItem.BCC = value; }
        }

        public override string To
        {
            get
            {
                // Only the first recipient is used. It is resolved first if it has no address
                // entry. Its SMTP address is preferred, then its raw Address, and the whole To
                // text is used only when neither is available. So when To lists three people, a
                // resolved first recipient gives just one address.
                string toAddress = null;
                SafeRecipient recipient = _safeMail.Recipients[1];
                if (null != recipient)
                {
                    if (null == recipient.AddressEntry) recipient.Resolve(true);
                    if (null != recipient.AddressEntry)
                    {
                        try { toAddress = recipient.AddressEntry.SMTPAddress; }
                        catch { }
                        // Both a thrown SMTP lookup and a null result fall back to the recipient's
                        // Address.
                        if (null == toAddress) toAddress = recipient.Address;
                    }
                }
                if (null == toAddress) toAddress = _safeMail.To;
                return toAddress;
            }
            set
            {
                wrapMailItem.To = value;
            }
        }
        public override string EntryId
        {
            get { return wrapMailItem.EntryID; }
        }
        public override int RecipientCount
        {
            get { return _safeMail.Recipients.Count; }
        }

        public override string Recipient(int index)
        {
            string to = "";
            // Only index 1 falls back to the To property when the SMTP address is null (or the
            // recipient is not resolved yet and has no address entry), and leading semicolons are
            // trimmed from that value; for example, ";;Name" becomes "Name".
            SafeRecipient recipient = _safeMail.Recipients[index];
            to = null == recipient.AddressEntry ? null : recipient.AddressEntry.SMTPAddress;

            if (to == null && 1 == index)
            {
                to = this.To.TrimStart(';');
            }
            return to;
        }

        public override void RecipientDel(int index)
        {
            _safeMail.Recipients.Remove(index);
        }

        public override void RecipientAdd(string address)
        {
            _safeMail.Recipients.Add(address);
        }

        public override int AttachmentCount
        {
            get { return _safeMail.Attachments.Count; }
        }

        public override void AttachmentDel(int index)
        {
            _safeMail.Attachments.Remove(index);
        }

        public override string AttachmentCID(int index)
        {
            string cid = "";
            try
            {
                // Uses the same field tag as SetCID. The as-cast turns a non-string value into
                // null, and the line below turns null into an empty string.
                cid = _safeMail.Attachments[index].Fields[FieldsId.AttachmentContentId] as string;
            }
            catch (System.Exception exc)
            {
                Helpers.ShowException(exc, false);
                cid = "";
            }
            if (null == cid) cid = "";
            return cid;
        }
        public override string AttachmentName(int index)
        {
            string fileName = null;
            string cid = null;
            try
            {
                Interop.Redemption.Attachment att = _safeMail.Attachments[index];
                fileName = att.FileName;
                cid = AttachmentCID(index);
            }
            catch (System.Exception exc)
            {
                Helpers.ShowException(exc, false);
            }
            if (null == fileName) fileName = "";
            // cid is null only if reading the attachment threw before AttachmentCID ran. For
            // example, index 2 with CID abc and file pic.png gives "2_abc_pic.png". An attachment
            // without a CID gives "2__pic.png", and a failed read gives "2_n_".
            if (null != cid)
                fileName = index + "_" + cid + "_" + fileName;
            else
                fileName = index + "_n_" + fileName;
            Log.Debug("cdo attach name:" + fileName);
            return fileName;
        }
        public override void AttachmentSaveAs(int index, string fileName)
        {
            _safeMail.Attachments[index].SaveAsFile(fileName);
        }

        public override void AttachmentAdd(string attachmentFile)
        {
            _safeMail.Attachments.Add(attachmentFile);
        }

        public override bool IsMailItem()
        {
            return Helpers.IsMailItem(_safeMail.Item);
        }

        public override void Delete()
        {
            wrapMailItem.Delete();
        }

        public override void Save()
        {
            try
            {
                wrapMailItem.Save();
            }
            catch (System.Exception exc)
            {
                Helpers.ShowException(exc, false);
            }
        }

        public override void SaveAs(string fileName, OlSaveAsType type)
        {
            // Each listed OlSaveAsType maps to its own integer value. Any other type, such as
            // olDoc, is saved as olMSG.
            int plFmt = (int)OlSaveAsType.olMSG;
            switch (type)
            {
                case OlSaveAsType.olMSG:
                    plFmt = (int)OlSaveAsType.olMSG;
                    break;
                case OlSaveAsType.olTemplate:
                    plFmt = (int)OlSaveAsType.olTemplate;
                    break;
                case OlSaveAsType.olTXT:
                    plFmt = (int)OlSaveAsType.olTXT;
                    break;
                case OlSaveAsType.olVCard:
                    plFmt = (int)OlSaveAsType.olVCard;
                    break;
                case OlSaveAsType.olHTML:
                    plFmt = (int)OlSaveAsType.olHTML;
                    break;
            }
            _safeMail.SaveAs(fileName, plFmt);
        }

        public override BaseMailItem CreateDraft()
        {
            CDOMailItem draft = new CDOMailItem(Connect.app.CreateItem(OlItemType.olMailItem));
            // On OL2000 this assignment does nothing because the BodyFormat setter ignores it
            // there.
            draft.BodyFormat = OlBodyFormat.olFormatHTML;
            return draft;
        }
        public override void Import(string mailFile, int type)
        {
            _safeMail.Import(mailFile, type);
        }
        public override void Send()
        {
            _safeMail.Send();
        }

        public override void Move(OlDefaultFolders folder)
        {
            MAPIFolder destFolder = Connect.app.Session.GetDefaultFolder(folder);
            // Move returns the moved item as a different object. The wrapper unbinds the old item,
            // releases the SafeMailItem, then binds both views to the moved item, so later calls
            // act on the moved copy.
            object itemMoved = wrapMailItem.Move(destFolder);
            UnbindItem();
            DoDispose();
            BindItem(itemMoved);
            _safeMail = RedemptionLoader.new_SafeMailItem();
            _safeMail.Item = itemMoved;
        }
        public override void Display(bool modal)
        {
            wrapMailItem.Display(modal);
        }

        public override void DoDispose()
        {
            // The early return makes repeated calls harmless. The wrapped item's COM reference is
            // released first, then the SafeMailItem's own. Members that use _safeMail must not be
            // called afterwards until Move binds a new one.
            if (null == _safeMail) return;
            ManagedOffice.COMWrapper.Release(_safeMail.Item);
            _safeMail.Item = null;
            ManagedOffice.COMWrapper.Release(_safeMail);
            _safeMail = null;
        }

        public override object GetField(uint field)
        {
            return _safeMail.Fields[(int)field];
        }

        public override int GetInternetCP()
        {
            int cp = 0;
            try
            {
                // A missing property, a failed read or a value that cannot be cast to int all give
                // 0.
                cp = (int)_safeMail.Fields[PR_INTERNET_CPID];
            }
            catch
            { }
            return cp;
        }
    }
}
