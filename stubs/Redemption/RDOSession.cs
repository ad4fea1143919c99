/*
 * Stands in for Redemption's RDOSession, address book, address entries, accounts and stores, the
 * Safe* current user and inspector, and the rdo* enums, over the Outlook stand-in: a session works
 * on the stand-in NameSpace given as its MAPIOBJECT. Logon without one takes the session Outlook
 * itself uses (the last MAPIOBJECT given to any session), as Redemption logs on to Outlook's
 * profile.
 */
namespace Interop.Redemption
{
    using System;
    using System.Runtime.InteropServices;
    using Microsoft.Office.Interop.Outlook;

    public enum rdoDefaultFolders
    {
        olFolderDeletedItems = 3,
        olFolderOutbox = 4,
        olFolderSentMail = 5,
        olFolderInbox = 6,
        olFolderDrafts = 16
    }

    public enum redDeleteFlags
    {
        dfSoftDelete = 0,
        dfMoveToDeletedItems = 1,
        dfHardDelete = 2
    }

    public class RDOSession
    {
        /// <summary>
        /// The profile Outlook is logged on to: the session last given as a MAPIOBJECT.
        /// </summary>
        internal static NameSpace Profile;
        private NameSpace ns;

        internal NameSpace Ns
        {
            get
            {
                if (ns == null && Profile == null)
                    throw new COMException("MAPI_E_LOGON_FAILED: no session", unchecked((int)0x80040111));
                return ns ?? Profile;
            }
        }

        public object MAPIOBJECT
        {
            get { return ns; }
            set { ns = Profile = (NameSpace)value; }
        }

        public bool LoggedOn
        {
            get { return ns != null; }
        }

        public void Logon(object ProfileName = null, object Password = null, object ShowDialog = null, object NewSession = null, object ParentWindowHandle = null, object NoMailbox = null)
        {
            ns = Ns;
        }

        public void Logoff()
        {
            ns = null;
        }

        public RDOAddressEntry CurrentUser
        {
            get { return new RDOAddressEntry(Ns.CurrentUser.Name, Ns.CurrentUser.Address); }
        }

        public RDOAccounts Accounts
        {
            get { return new RDOAccounts(Ns.CurrentUser.Address); }
        }

        public RDOAddressBook AddressBook
        {
            get { return new RDOAddressBook(this); }
        }

        public RDOFolder GetDefaultFolder(rdoDefaultFolders FolderType)
        {
            return new RDOFolder2(Ns.GetDefaultFolder((OlDefaultFolders)(int)FolderType));
        }

        public RDOFolder GetFolderFromID(string EntryIDFolder, object EntryIDStore = null, object Flags = null)
        {
            return new RDOFolder2(Ns.GetFolderFromID(EntryIDFolder));
        }

        public RDOStore GetStoreFromID(string StoreID, object Flags = null)
        {
            foreach (Store s in Ns.Stores)
                if (s.StoreID == StoreID)
                    return new RDOStore(s);
            throw new COMException("MAPI_E_NOT_FOUND: store " + StoreID, unchecked((int)0x8004010F));
        }

        public RDOMail GetMessageFromID(string EntryIDMessage, object EntryIDStore = null, object Flags = null)
        {
            return new RDOMail((MailItem)Ns.GetItemFromID(EntryIDMessage));
        }

        /// <summary>
        /// Reads a file written by SaveAs as .msg (the Outlook stand-in's own format).
        /// </summary>
        public RDOMail GetMessageFromMsgFile(string FileName, bool CreateNew = false)
        {
            return new RDOMail(((ApplicationClass)Ns.Application).LoadMsgFile(FileName));
        }

        public RDOAddressEntry GetAddressEntryFromID(string EntryID)
        {
            return RDOAddressEntry.FromID(EntryID);
        }
    }

    public class RDOAddressBook
    {
        private readonly RDOSession session;

        internal RDOAddressBook(RDOSession session)
        {
            this.session = session;
        }

        /// <summary>
        /// The user's account name or own name resolves to the user; any other name stands for an
        /// SMTP address.
        /// </summary>
        public RDOAddressEntry ResolveName(string Name)
        {
            Recipient user = session.Ns.CurrentUser;
            if (Name == user.Address || Name == user.Name)
                return new RDOAddressEntry(user.Name, user.Address);
            return new RDOAddressEntry(Name, Name);
        }

        public string CreateOneOffEntryID(string Name, string AddressType, string Address, bool SendRichInfo = false, bool Unicode = true)
        {
            return new RDOAddressEntry(Name, Address).ID;
        }

        public RDOAddressEntry GetAddressEntryFromID(string EntryID)
        {
            return RDOAddressEntry.FromID(EntryID);
        }
    }

    public class RDOAddressEntry
    {
        public RDOAddressEntry(string name, string address)
        {
            Name = name;
            Address = address;
        }

        public string Name { get; private set; }
        public string Address { get; private set; }

        public string SMTPAddress
        {
            get { return Address; }
        }

        /// <summary>
        /// "SMTP:address", as the Outlook stand-in's AddressEntry.ID, with "|name" when the name
        /// differs.
        /// </summary>
        public string ID
        {
            get { return "SMTP:" + Address + (Name == Address ? "" : "|" + Name); }
        }

        internal static RDOAddressEntry FromID(string id)
        {
            string[] parts = id.Substring(id.IndexOf(':') + 1).Split(new[] { '|' }, 2);
            return new RDOAddressEntry(parts.Length > 1 ? parts[1] : parts[0], parts[0]);
        }
    }

    /// <summary>
    /// The stand-in profile has one account, named by the user's address.
    /// </summary>
    public class RDOAccounts
    {
        private readonly string name;

        internal RDOAccounts(string name)
        {
            this.name = name;
        }

        public int Count
        {
            get { return 1; }
        }

        public RDOAccount this[int Index]
        {
            get { return new RDOAccount(name); }
        }
    }

    public class RDOAccount
    {
        internal RDOAccount(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class RDOStore
    {
        private readonly Store store;
        private string name;

        internal RDOStore(Store store)
        {
            this.store = store;
            name = store.DisplayName;
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string StoreID
        {
            get { return store.StoreID; }
        }

        public RDOFolder IPMRootFolder
        {
            get { return new RDOFolder2(store.GetRootFolder()); }
        }

        public void Save()
        {
        }
    }

    /// <summary>
    /// The user of the profile Outlook is logged on to.
    /// </summary>
    public class SafeCurrentUser
    {
        public string Name
        {
            get { return new RDOSession().CurrentUser.Name; }
        }

        public string SMTPAddress
        {
            get { return new RDOSession().CurrentUser.SMTPAddress; }
        }
    }

    public class SafeInspector
    {
        public object Item { get; set; }

        /// <summary>
        /// The Word editor of a Word-mail inspector; there is no Word here, so none.
        /// </summary>
        public object WordEditor
        {
            get { return null; }
        }
    }
}
