/*
 * Stand-in for Outlook's MAPIFolder, Folders and Items: a folder is a directory, its items are
 * the subdirectories holding an item.txt (named by EntryID), its subfolders the others. Items
 * raises ItemAdd, as a plain event and on the ItemsEvents connection point (DispId 0xF001),
 * whenever an item is saved into the folder for the first time or moved into it.
 */
namespace Microsoft.Office.Interop.Outlook
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;

    public delegate void ItemsEvents_ItemAddEventHandler(object Item);

    public class MAPIFolder
    {
        private readonly Store store;
        private readonly string directory;
        private readonly Items items;
        private readonly Folders folders;

        internal MAPIFolder(Store store, string directory)
        {
            this.store = store;
            this.directory = directory;
            items = new Items(this);
            folders = new Folders(this);
        }

        public string Name
        {
            get { return Path.GetFileName(directory); }
        }

        /// <summary>
        /// The folder's directory; also its EntryID.
        /// </summary>
        public string DirectoryPath
        {
            get { return directory; }
        }

        public string EntryID
        {
            get { return directory; }
        }

        public string StoreID
        {
            get { return store.StoreID; }
        }

        public Store Store
        {
            get { return store; }
        }

        public object Parent
        {
            get
            {
                if (directory == store.GetRootFolder().DirectoryPath)
                    return store.app.Session;
                return store.Folder(Path.GetDirectoryName(directory));
            }
        }

        public Items Items
        {
            get { return items; }
        }

        public Folders Folders
        {
            get { return folders; }
        }

        /// <summary>
        /// The item with this EntryID in this folder or below it, or null.
        /// </summary>
        public MailItem FindItem(string entryId)
        {
            if (File.Exists(Path.Combine(Path.Combine(directory, entryId), MailItem.ItemFile)))
                return MailItem.Load(store.app, this, entryId);
            foreach (MAPIFolder f in folders)
            {
                MailItem item = f.FindItem(entryId);
                if (item != null)
                    return item;
            }
            return null;
        }
    }

    public class Folders : IEnumerable
    {
        private readonly MAPIFolder parent;

        internal Folders(MAPIFolder parent)
        {
            this.parent = parent;
        }

        private List<MAPIFolder> List()
        {
            List<MAPIFolder> list = new List<MAPIFolder>();
            foreach (string d in Directory.GetDirectories(parent.DirectoryPath))
                if (!File.Exists(Path.Combine(d, MailItem.ItemFile)))
                    list.Add(parent.Store.Folder(d));
            list.Sort((a, b) => string.CompareOrdinal(a.Name, b.Name));
            return list;
        }

        public int Count
        {
            get { return List().Count; }
        }

        /// <summary>
        /// By 1-based position or by name.
        /// </summary>
        public MAPIFolder this[object Index]
        {
            get { return Index is string ? Find((string)Index) : List()[(int)Index - 1]; }
        }

        public MAPIFolder Find(string name)
        {
            return List().Find(f => f.Name == name);
        }

        public MAPIFolder Add(string Name, object Type = null)
        {
            string d = Path.Combine(parent.DirectoryPath, Name);
            Directory.CreateDirectory(d);
            return parent.Store.Folder(d);
        }

        public IEnumerator GetEnumerator()
        {
            return List().GetEnumerator();
        }
    }

    public class Items : ConnectionPointContainer, IEnumerable
    {
        public const string EventsIID = "00063077-0000-0000-C000-000000000046";

        private readonly MAPIFolder folder;

        internal Items(MAPIFolder folder)
        {
            this.folder = folder;
        }

        public event ItemsEvents_ItemAddEventHandler ItemAdd;

        public MAPIFolder Parent
        {
            get { return folder; }
        }

        /// <summary>
        /// The items in the order they were first saved (EntryIDs start with the time).
        /// </summary>
        private List<MailItem> List()
        {
            List<string> ids = new List<string>();
            foreach (string d in Directory.GetDirectories(folder.DirectoryPath))
                if (File.Exists(Path.Combine(d, MailItem.ItemFile)))
                    ids.Add(Path.GetFileName(d));
            ids.Sort(string.CompareOrdinal);
            return ids.ConvertAll(id => MailItem.Load(folder.Store.app, folder, id));
        }

        public int Count
        {
            get { return List().Count; }
        }

        public object this[object Index]
        {
            get { return List()[(int)Index - 1]; }
        }

        /// <summary>
        /// A new, unsaved item that is saved into this folder.
        /// </summary>
        public object Add(object Type = null)
        {
            return new MailItem(folder.Store.app, folder);
        }

        public IEnumerator GetEnumerator()
        {
            return List().GetEnumerator();
        }

        internal void OnItemAdd(MailItem item)
        {
            ItemsEvents_ItemAddEventHandler handler = ItemAdd;
            if (handler != null)
                handler(item);
            RaiseComEvent(EventsIID, 0xf001, item);
        }
    }
}
