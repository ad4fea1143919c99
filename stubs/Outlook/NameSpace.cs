/*
 * Stand-in for Outlook's NameSpace ("MAPI" session), Stores and Store: each store is a directory
 * on disk whose subdirectories are the folders (see ApplicationClass.cs for the layout).
 */
namespace Microsoft.Office.Interop.Outlook
{
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;

    public class NameSpace
    {
        private readonly Application app;
        private readonly Stores stores = new Stores();

        internal NameSpace(Application app)
        {
            this.app = app;
        }

        public Application Application
        {
            get { return app; }
        }

        /// <summary>
        /// The session object a Redemption session is given as its MAPIOBJECT.
        /// </summary>
        public object MAPIOBJECT
        {
            get { return this; }
        }

        public Recipient CurrentUser
        {
            get { return new Recipient(app.CurrentUserName, app.CurrentUserAddress, OlMailRecipientType.olOriginator); }
        }

        public Stores Stores
        {
            get { return stores; }
        }

        public Store DefaultStore
        {
            // The first store added serves as the default; with none added, the index throws,
            // whereas Outlook returns the profile's default store.
            get { return stores[1]; }
        }

        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType)
        {
            return DefaultStore.GetDefaultFolder(FolderType);
        }

        /// <summary>
        /// Adds the store kept in the directory Store (created when missing); FilePath keeps the
        /// path as given.
        /// </summary>
        public void AddStoreEx(object Store, OlStoreType Type)
        {
            string path = (string)Store;
            foreach (Store s in stores)
                if (s.FilePath == path)
                    return;
            Directory.CreateDirectory(path);
            stores.list.Add(new Store(app, path));
        }

        public object GetItemFromID(string EntryIDItem, object EntryIDStore = null)
        {
            // EntryIDStore is ignored: the known items are tried first, then the folders of every
            // store are searched.
            MailItem item;
            lock (app.items)
                if (app.items.TryGetValue(EntryIDItem, out item))
                    return item;
            foreach (Store s in stores)
            {
                item = s.GetRootFolder().FindItem(EntryIDItem);
                if (item != null)
                    return item;
            }
            throw new System.Runtime.InteropServices.COMException("The item could not be found: " + EntryIDItem, unchecked((int)0x8004010F));
        }

        public MAPIFolder GetFolderFromID(string EntryIDFolder, object EntryIDStore = null)
        {
            foreach (Store s in stores)
                if (EntryIDFolder.StartsWith(s.GetRootFolder().EntryID))
                    return s.Folder(EntryIDFolder);
            throw new System.Runtime.InteropServices.COMException("The folder could not be found: " + EntryIDFolder, unchecked((int)0x8004010F));
        }
    }

    public class Stores : IEnumerable
    {
        internal readonly List<Store> list = new List<Store>();

        public int Count
        {
            get { return list.Count; }
        }

        public Store this[object Index]
        {
            get { return list[(int)Index - 1]; }
        }

        public IEnumerator GetEnumerator()
        {
            return list.ToArray().GetEnumerator();
        }
    }

    public class Store
    {
        private static readonly Dictionary<OlDefaultFolders, string> defaultNames = new Dictionary<OlDefaultFolders, string>
        {
            { OlDefaultFolders.olFolderInbox, "Inbox" },
            { OlDefaultFolders.olFolderOutbox, "Outbox" },
            { OlDefaultFolders.olFolderSentMail, "Sent Items" },
            { OlDefaultFolders.olFolderDrafts, "Drafts" },
            { OlDefaultFolders.olFolderDeletedItems, "Deleted Items" },
        };

        internal readonly Application app;
        private readonly string filePath;
        /// <summary>
        /// One object per folder directory, so the events subscribed on a folder's Items stay.
        /// </summary>
        private readonly Dictionary<string, MAPIFolder> folders = new Dictionary<string, MAPIFolder>();

        internal Store(Application app, string filePath)
        {
            this.app = app;
            this.filePath = filePath;
        }

        public string FilePath
        {
            get { return filePath; }
        }

        public string StoreID
        {
            get { return GetRootFolder().EntryID; }
        }

        public string DisplayName
        {
            get { return Path.GetFileNameWithoutExtension(filePath); }
        }

        public MAPIFolder GetRootFolder()
        {
            return Folder(Path.GetFullPath(filePath));
        }

        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType)
        {
            // Only the five types listed above are known; any other, such as the calendar, throws
            // KeyNotFoundException here, where Outlook returns that folder.
            string name = defaultNames[FolderType];
            MAPIFolder root = GetRootFolder();
            return root.Folders.Find(name) ?? root.Folders.Add(name);
        }

        internal MAPIFolder Folder(string directory)
        {
            lock (folders)
            {
                MAPIFolder folder;
                if (!folders.TryGetValue(directory, out folder))
                    folders[directory] = folder = new MAPIFolder(this, directory);
                return folder;
            }
        }
    }
}
