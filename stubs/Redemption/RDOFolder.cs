/*
 * Stands in for Redemption's RDOFolder(2), RDOFolders and RDOItems over the Outlook stand-in's
 * MAPIFolder, Folders and Items. RDOItems.ItemAdd is raised whenever the Outlook stand-in's folder
 * gets an item (its Items' plain ItemAdd event).
 */
namespace Interop.Redemption
{
    using Microsoft.Office.Interop.Outlook;

    public delegate void IRDOItemsEvents_ItemAddEventHandler(RDOMail Item);

    public class RDOFolder
    {
        internal readonly MAPIFolder Folder;

        internal RDOFolder(MAPIFolder folder)
        {
            Folder = folder;
        }

        public string Name
        {
            get { return Folder.Name; }
        }

        public string EntryID
        {
            get { return Folder.EntryID; }
        }

        public RDOItems Items
        {
            get { return new RDOItems(Folder.Items); }
        }

        public RDOFolders Folders
        {
            get { return new RDOFolders(Folder.Folders); }
        }
    }

    public class RDOFolder2 : RDOFolder
    {
        /// <summary>
        /// Adds no members to RDOFolder here, unlike Redemption's RDOFolder2, which extends it with
        /// further calls.
        /// </summary>
        internal RDOFolder2(MAPIFolder folder) : base(folder)
        {
        }
    }

    public class RDOFolders
    {
        private readonly Folders folders;

        internal RDOFolders(Folders folders)
        {
            this.folders = folders;
        }

        public int Count
        {
            get { return folders.Count; }
        }

        public RDOFolder this[object Index]
        {
            get { return new RDOFolder2(folders[Index]); }
        }

        public RDOFolder Add(string Name, object Type = null)
        {
            return new RDOFolder2(folders.Add(Name, Type));
        }
    }

    public class RDOItems
    {
        private readonly Items items;
        private IRDOItemsEvents_ItemAddEventHandler itemAdd;

        internal RDOItems(Items items)
        {
            this.items = items;
        }

        public int Count
        {
            get { return items.Count; }
        }

        /// <summary>
        /// A new message that is saved into this folder.
        /// </summary>
        public RDOMail Add(object Type = null)
        {
            return new RDOMail((MailItem)items.Add(Type));
        }

        public event IRDOItemsEvents_ItemAddEventHandler ItemAdd
        {
            add
            {
                if (itemAdd == null)
                    items.ItemAdd += OnItemAdd;
                itemAdd += value;
            }
            remove
            {
                itemAdd -= value;
                if (itemAdd == null)
                    items.ItemAdd -= OnItemAdd;
            }
        }

        private void OnItemAdd(object Item)
        {
            itemAdd(new RDOMail((MailItem)Item));
        }
    }
}
