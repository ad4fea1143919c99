/*
 * Stand-in for Outlook's Recipients, Recipient and AddressEntry: plain SMTP recipients parsed
 * from "Name <address>" or "address", separated by ';'.
 */
namespace Microsoft.Office.Interop.Outlook
{
    using System.Collections;
    using System.Collections.Generic;

    public class Recipients : IEnumerable
    {
        internal readonly List<Recipient> list = new List<Recipient>();

        public int Count
        {
            get { return list.Count; }
        }

        public Recipient this[object Index]
        {
            get { return list[(int)Index - 1]; }
        }

        public Recipient Add(string Name)
        {
            Recipient r = Recipient.Parse(Name, OlMailRecipientType.olTo);
            list.Add(r);
            return r;
        }

        public void Remove(int Index)
        {
            list.RemoveAt(Index - 1);
        }

        public IEnumerator GetEnumerator()
        {
            return list.ToArray().GetEnumerator();
        }

        internal void Set(OlMailRecipientType type, string value)
        {
            list.RemoveAll(r => r.Type == (int)type);
            foreach (string s in (value ?? "").Split(';'))
                if (s.Trim().Length > 0)
                    list.Add(Recipient.Parse(s.Trim(), type));
        }

        internal string Names(OlMailRecipientType type)
        {
            return string.Join("; ", list.FindAll(r => r.Type == (int)type).ConvertAll(r => r.Name).ToArray());
        }

        internal string Format(OlMailRecipientType type)
        {
            return string.Join("; ", list.FindAll(r => r.Type == (int)type).ConvertAll(
                r => r.Name == r.Address ? r.Address : r.Name + " <" + r.Address + ">").ToArray());
        }
    }

    public class Recipient
    {
        private readonly AddressEntry entry;

        public Recipient(string name, string address, OlMailRecipientType type)
        {
            entry = new AddressEntry(name, address);
            Type = (int)type;
        }

        internal static Recipient Parse(string s, OlMailRecipientType type)
        {
            int lt = s.LastIndexOf('<');
            if (lt > 0 && s.EndsWith(">"))
                return new Recipient(s.Substring(0, lt).Trim().Trim('"'), s.Substring(lt + 1, s.Length - lt - 2).Trim(), type);
            return new Recipient(s, s, type);
        }

        public string Name
        {
            get { return entry.Name; }
        }

        public string Address
        {
            get { return entry.Address; }
        }

        public AddressEntry AddressEntry
        {
            get { return entry; }
        }

        /// <summary>
        /// An OlMailRecipientType value.
        /// </summary>
        public int Type { get; set; }

        public bool Resolve()
        {
            // Always succeeds with no address book lookup, unlike Outlook, which returns false for
            // a name it cannot resolve.
            return true;
        }
    }

    public class AddressEntry
    {
        public AddressEntry(string name, string address)
        {
            Name = name;
            Address = address;
        }

        public string Name { get; private set; }
        public string Address { get; private set; }

        public string Type
        {
            // Fixed to SMTP, where Outlook reports the entry's own address type, such as EX for an
            // Exchange user.
            get { return "SMTP"; }
        }

        public string ID
        {
            // Built from the address, where Outlook gives the entry's address book ID.
            get { return "SMTP:" + Address; }
        }
    }
}
