/*
 * Collects recipient addresses into a caller-owned list, either by splitting a semicolon-separated
 * string or by reading Redemption recipient collections, one overload of which also empties the
 * collection as it reads.
 */
using System;
using System.Collections.Generic;
using Interop.Redemption;

namespace MessageLock.Classes.Utility
{
    public static class RecipientsMover
    {
        const char separator = ';';

        public static void CopyRecipients(string CC, List<string> recipients)
        {
            int i = 0;
            if (string.IsNullOrEmpty(CC)) return;
            if (CC.Length < 5) return;

            while (true)
            {
                var j = CC.IndexOf(separator, i);
                if (j == -1)
                {
                    recipients.Add(CC.Substring(i, CC.Length - i).Trim());
                    break;
                }
                recipients.Add(CC.Substring(i, j - i).Trim());
                i = j + 1;

                // A trailing semicolon ends the loop without adding an empty entry, but ";;" in
                // the middle adds one.
                if (i >= CC.Length) break;
            }
        }

        public static void MoveRecipientsFromCollection(RDORecipients recipients, List<string> addresses)
        {            
            // Counting down from Count to 1 lets Remove(i) run without shifting the indices still
            // to be visited; addresses are therefore added last recipient first.
            for (int i = recipients.Count; i >= 1; i--)
            {
                RDORecipient r = recipients[i];	
                addresses.Add(r.Address);
                recipients.Remove(i);
            }
        }

        public static void CopyRecipientsFromCollection(RDORecipients recipients, List<string> addresses)
        {
            foreach (RDORecipient r in recipients)
            {
                addresses.Add(r.Address);
            }
        }

        public static void CopyRecipientsFromCollection(SafeRecipients recipients, List<string> addresses)
        {
            foreach (SafeRecipient r in recipients)
            {
                // This overload adds the SMTP address of each entry, while the RDO overloads add
                // Address.
                addresses.Add(r.AddressEntry.SMTPAddress);
            }
        }
    }
}
