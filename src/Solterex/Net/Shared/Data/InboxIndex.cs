/*
 * Recipient IDs of a user's messages: the server's list (GetInboxIndex) and the client's list of IDs
 * already handled, kept in the serialized Settings.
 */
using System;
using System.Collections.Generic;

namespace Solterex.Net.Shared.Data
{
    [Serializable]
    public class InboxIndex
    {
        public List<long> IDs { get; set; }

        public InboxIndex()
        {
            IDs = new List<long>();
        }

        public InboxIndex(List<long> ids)
        {
            IDs = ids;
        }
    }
}
