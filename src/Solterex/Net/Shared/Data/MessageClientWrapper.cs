/*
 * One message as GetClientMessage returns it; MessageID and AttachmentIDs address GetAttachmentEx.
 */
using System;
using System.Collections.Generic;

namespace Solterex.Net.Shared.Data
{
    [Serializable]
    public class MessageClientWrapper
    {
        public long MessageID { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public List<uint> AttachmentIDs { get; set; }
        public DateTime DateSent { get; set; }
        public string FromName { get; set; }
        public string FromEmail { get; set; }
        public string To { get; set; }

        public MessageClientWrapper()
        {
            // Starts as an empty list, not null, so a message with no attachments can be
            // enumerated at once; the public setter can still replace it, with null too.
            AttachmentIDs = new List<uint>();
        }
    }
}
