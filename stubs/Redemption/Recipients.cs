/*
 * Stands in for Redemption's RDORecipients/RDORecipient, SafeRecipients/SafeRecipient and the
 * RDOAttachments/Attachments collections over the Outlook stand-in's Recipients and Attachments
 * (1-based; an index past the end gives null, as the wrappers test).
 */
namespace Interop.Redemption
{
    using System.Collections;
    using Microsoft.Office.Interop.Outlook;

    public class RDORecipient
    {
        private readonly Microsoft.Office.Interop.Outlook.Recipient recipient;

        internal RDORecipient(Microsoft.Office.Interop.Outlook.Recipient recipient)
        {
            this.recipient = recipient;
        }

        public string Name
        {
            get { return recipient.Name; }
        }

        public string Address
        {
            get { return recipient.Address; }
        }

        public RDOAddressEntry AddressEntry
        {
            get { return new RDOAddressEntry(recipient.Name, recipient.Address); }
        }

        public bool Resolve(bool ShowDialog = false, object ParentWndHandle = null)
        {
            return recipient.Resolve();
        }
    }

    public class SafeRecipient : RDORecipient
    {
        internal SafeRecipient(Microsoft.Office.Interop.Outlook.Recipient recipient) : base(recipient)
        {
        }
    }

    public abstract class RecipientsBase<T> : IEnumerable where T : RDORecipient
    {
        private readonly Recipients recipients;

        internal RecipientsBase(Recipients recipients)
        {
            this.recipients = recipients;
        }

        internal abstract T Wrap(Microsoft.Office.Interop.Outlook.Recipient r);

        public int Count
        {
            get { return recipients.Count; }
        }

        public T this[int Index]
        {
            get { return Index >= 1 && Index <= recipients.Count ? Wrap(recipients[Index]) : null; }
        }

        public T Add(string Name)
        {
            return Wrap(recipients.Add(Name));
        }

        public void Remove(int Index)
        {
            recipients.Remove(Index);
        }

        public IEnumerator GetEnumerator()
        {
            foreach (Microsoft.Office.Interop.Outlook.Recipient r in recipients)
                yield return Wrap(r);
        }
    }

    public class RDORecipients : RecipientsBase<RDORecipient>
    {
        internal RDORecipients(Recipients recipients) : base(recipients)
        {
        }

        internal override RDORecipient Wrap(Microsoft.Office.Interop.Outlook.Recipient r)
        {
            return new RDORecipient(r);
        }
    }

    public class SafeRecipients : RecipientsBase<SafeRecipient>
    {
        internal SafeRecipients(Recipients recipients) : base(recipients)
        {
        }

        internal override SafeRecipient Wrap(Microsoft.Office.Interop.Outlook.Recipient r)
        {
            return new SafeRecipient(r);
        }
    }

    public class Attachment
    {
        private readonly Microsoft.Office.Interop.Outlook.Attachment attachment;

        internal Attachment(Microsoft.Office.Interop.Outlook.Attachment attachment)
        {
            this.attachment = attachment;
        }

        public string FileName
        {
            get { return attachment.FileName; }
        }

        public Fields Fields
        {
            get { return new Fields(attachment.Properties); }
        }

        public void SaveAsFile(string FileName)
        {
            attachment.SaveAsFile(FileName);
        }
    }

    public class Attachments : IEnumerable
    {
        private readonly Microsoft.Office.Interop.Outlook.Attachments attachments;

        internal Attachments(Microsoft.Office.Interop.Outlook.Attachments attachments)
        {
            this.attachments = attachments;
        }

        public int Count
        {
            get { return attachments.Count; }
        }

        public Attachment this[int Index]
        {
            get { return Index >= 1 && Index <= attachments.Count ? new Attachment(attachments[Index]) : null; }
        }

        /// <summary>
        /// Source is a file path; Position (1-based) places it, DisplayName names it.
        /// </summary>
        public Attachment Add(object Source, object Type = null, object Position = null, object DisplayName = null)
        {
            return new Attachment(attachments.Add(Source, Type, Position, DisplayName));
        }

        public void Remove(int Index)
        {
            attachments.Remove(Index);
        }

        public IEnumerator GetEnumerator()
        {
            foreach (Microsoft.Office.Interop.Outlook.Attachment a in attachments)
                yield return new Attachment(a);
        }
    }

    public class RDOAttachments : Attachments
    {
        internal RDOAttachments(Microsoft.Office.Interop.Outlook.Attachments attachments) : base(attachments)
        {
        }
    }
}
