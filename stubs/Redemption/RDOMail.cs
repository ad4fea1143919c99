/*
 * Stands in for Redemption's RDOMail and SafeMailItem (and their Fields indexed property) over the
 * Outlook stand-in's MailItem. MAPI fields are kept in the item's Properties (so in item.txt):
 * a named property (GetIDsFromNames, e.g. an X-header) under its name, any other tag as
 * "0x<tag>". Import and GetMessageFromMsgFile read what SaveAs wrote as .msg.
 */
namespace Interop.Redemption
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text.RegularExpressions;
    using Microsoft.Office.Interop.Outlook;

    /// <summary>
    /// X.Fields[tag]: the MAPI property tag's value (int for PT_LONG, bool for PT_BOOLEAN, else
    /// string), null when it is not set; setting null removes it.
    /// </summary>
    public class Fields
    {
        private static readonly Dictionary<int, string> named = new Dictionary<int, string>();
        private readonly Dictionary<string, string> props;

        internal Fields(Dictionary<string, string> props)
        {
            this.props = props;
        }

        public object this[int PropTag]
        {
            get
            {
                string v;
                if (!props.TryGetValue(Key(PropTag), out v))
                    return null;
                switch (PropTag & 0xFFFF)
                {
                    case 0x0003: return int.Parse(v, CultureInfo.InvariantCulture);
                    case 0x000B: return bool.Parse(v);
                    default: return v;
                }
            }
            set
            {
                if (value == null)
                    props.Remove(Key(PropTag));
                else
                    props[Key(PropTag)] = Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// A string tag (0x8000 and up) for a named property, the same for the same name.
        /// </summary>
        internal static int GetIDFromName(string name)
        {
            lock (named)
            {
                foreach (KeyValuePair<int, string> p in named)
                    if (p.Value == name)
                        return p.Key;
                int tag = ((0x8000 + named.Count) << 16) | 0x001E;
                named[tag] = name;
                return tag;
            }
        }

        private static string Key(int tag)
        {
            string name;
            lock (named)
                return named.TryGetValue(tag, out name) ? name : "0x" + tag.ToString("X8");
        }
    }

    /// <summary>
    /// What RDOMail and SafeMailItem both read and write on the item.
    /// </summary>
    public abstract class MessageItem
    {
        internal abstract MailItem Mail { get; }

        public string ReceivedByName
        {
            get { return Mail.ReceivedByName; }
        }

        public string SenderEmailAddress
        {
            get { return Mail.SenderEmailAddress; }
        }

        public string Body
        {
            get { return Mail.Body; }
            set { Mail.Body = value; }
        }

        /// <summary>
        /// The plain body as RTF; setting RTF keeps its text.
        /// </summary>
        public string RTFBody
        {
            get { return "{\\rtf1\\ansi " + Regex.Replace(Mail.Body, @"[\\{}]", @"\$0").Replace("\n", "\\par\n") + "}"; }
            set { Mail.Body = Regex.Replace(Regex.Replace(value, @"\\par\b ?", "\n"), @"\\[a-z]+-?\d* ?|[{}]", "").Replace(@"\\", @"\"); }
        }

        public string To
        {
            get { return Mail.To; }
            set { Mail.To = value; }
        }

        public string CC
        {
            get { return Mail.CC; }
            set { Mail.CC = value; }
        }

        public string BCC
        {
            get { return Mail.BCC; }
            set { Mail.BCC = value; }
        }

        public Fields Fields
        {
            get { return new Fields(Mail.Properties); }
        }

        public void SaveAs(string Path, object Type = null)
        {
            Mail.SaveAs(Path, Type);
        }

        public void Import(string Path, int Type)
        {
            Mail.ReadMsg(System.IO.File.ReadAllLines(Path));
        }

        public void Send()
        {
            Mail.Send();
        }
    }

    public class RDOMail : MessageItem
    {
        private readonly MailItem mail;

        internal RDOMail(MailItem mail)
        {
            this.mail = mail;
        }

        internal override MailItem Mail
        {
            get { return mail; }
        }

        public string EntryID
        {
            get { return mail.EntryID; }
        }

        public string Subject
        {
            get { return mail.Subject; }
            set { mail.Subject = value; }
        }

        public string HTMLBody
        {
            get { return mail.HTMLBody; }
            set { mail.HTMLBody = value; }
        }

        /// <summary>
        /// 0 unspecified, 1 plain, 2 HTML, 3 RTF (OlBodyFormat's values).
        /// </summary>
        public int BodyFormat
        {
            get { return (int)mail.BodyFormat; }
            set { mail.BodyFormat = (OlBodyFormat)value; }
        }

        public bool Sent
        {
            get { return mail.Sent; }
            set { mail.Sent = value; }
        }

        public bool UnRead
        {
            get { return mail.UnRead; }
            set { mail.UnRead = value; }
        }

        public DateTime SentOn
        {
            get { return mail.SentOn; }
            set { mail.SentOn = value; }
        }

        public DateTime ReceivedTime
        {
            get { return mail.ReceivedTime; }
            set { mail.ReceivedTime = value; }
        }

        /// <summary>
        /// Null when the item has no sender address (not sent yet).
        /// </summary>
        public RDOAddressEntry Sender
        {
            get { return string.IsNullOrEmpty(mail.SenderEmailAddress) ? null : new RDOAddressEntry(mail.SenderName, mail.SenderEmailAddress); }
            set
            {
                mail.SenderName = value.Name;
                mail.SenderEmailAddress = value.SMTPAddress;
            }
        }

        public RDOAddressEntry SentOnBehalfOf
        {
            get { return Sender; }
            set
            {
                mail.Properties["SentRepresentingName"] = value.Name;
                mail.Properties["SentRepresentingEmailAddress"] = value.SMTPAddress;
            }
        }

        /// <summary>
        /// PR_INTERNET_CPID when set; the stand-in writes its bodies as UTF-8 (65001).
        /// </summary>
        public int InternetCodepage
        {
            get { return (int?)Fields[0x3FDE0003] ?? 65001; }
        }

        public RDOFolder SaveSentMessageFolder { get; set; }

        public RDORecipients Recipients
        {
            get { return new RDORecipients(mail.Recipients); }
        }

        public RDOAttachments Attachments
        {
            get { return new RDOAttachments(mail.Attachments); }
        }

        public void Save()
        {
            mail.Save();
        }

        /// <summary>
        /// dfMoveToDeletedItems moves the item to Deleted Items; the other flags remove it.
        /// </summary>
        public void Delete(object DeleteFlags = null)
        {
            mail.Delete();
            if (Convert.ToInt32(DeleteFlags) != (int)redDeleteFlags.dfMoveToDeletedItems && mail.EntryID != null)
                mail.Delete();
        }

        public RDOMail Move(RDOFolder DestFolder)
        {
            return new RDOMail((MailItem)mail.Move(DestFolder.Folder));
        }

        public void CopyTo(object DestObj)
        {
            mail.CopyTo(((RDOMail)DestObj).mail);
        }

        public void MarkRead(bool SuppressReceipt)
        {
            mail.UnRead = false;
        }

        public void Display(object Modal = null)
        {
            mail.Display(Modal);
        }
    }

    public class SafeMailItem : MessageItem
    {
        /// <summary>
        /// The Outlook item the Safe* object reads and writes.
        /// </summary>
        public object Item { get; set; }

        internal override MailItem Mail
        {
            get { return (MailItem)Item; }
        }

        public SafeRecipients Recipients
        {
            get { return new SafeRecipients(Mail.Recipients); }
        }

        public Attachments Attachments
        {
            get { return new Attachments(Mail.Attachments); }
        }

        /// <summary>
        /// The tag of the named property Name in the property set GUID (e.g. PS_INTERNET_HEADERS
        /// for an X-header).
        /// </summary>
        public int GetIDsFromNames(string GUID, string Name)
        {
            return Fields.GetIDFromName(Name);
        }

        public object get_Fields(int PropTag)
        {
            return Fields[PropTag];
        }

        public void set_Fields(int PropTag, object Value)
        {
            Fields[PropTag] = Value;
        }
    }
}
