/*
 * Reply of GetUnreadRecipientIds: the unread recipient IDs and the total size of their attachments.
 */
using System;
using System.Collections.Generic;

namespace Solterex.Net.Shared.Data
{
    [Serializable]
    public class MessagesList
    {
        public List<long> RecipientIds { get; set; }
        public long TotalSize { get; set; }

        public MessagesList()
        {
            RecipientIds = new List<long>();
        }
    }
}
