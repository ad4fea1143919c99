/*
 * Stand-in for Outlook's Application object (_Application and the Application coclass): version,
 * session, inspectors, the explorer, item creation, and the ApplicationEvents connection point
 * (ItemSend 0xF002, NewMail 0xF003, Quit 0xF007). The host drives it through ApplicationClass.
 */
namespace Microsoft.Office.Interop.Outlook
{
    using System.Collections.Generic;
    using System.IO;

    public interface _Application
    {
        string Version { get; }
        object CreateItem(OlItemType ItemType);
    }

    public class Application : ConnectionPointContainer, _Application
    {
        public const string EventsIID = "0006304E-0000-0000-C000-000000000046";

        /// <summary>
        /// Every item object handed out, by EntryID, so one stored item is one object (its event
        /// subscriptions stay with it).
        /// </summary>
        internal readonly Dictionary<string, MailItem> items = new Dictionary<string, MailItem>();
        internal readonly Explorer explorer;
        private readonly NameSpace session;
        private readonly Inspectors inspectors;

        public string CurrentUserName = "Test User";
        public string CurrentUserAddress = "user@example.org";

        public Application(string storeFolder, string version)
        {
            Version = version;
            session = new NameSpace(this);
            session.AddStoreEx(Path.GetFullPath(storeFolder), OlStoreType.olStoreDefault);
            foreach (OlDefaultFolders f in new[] { OlDefaultFolders.olFolderInbox, OlDefaultFolders.olFolderOutbox,
                OlDefaultFolders.olFolderSentMail, OlDefaultFolders.olFolderDrafts, OlDefaultFolders.olFolderDeletedItems })
                session.GetDefaultFolder(f);
            inspectors = new Inspectors();
            explorer = new Explorer(session.GetDefaultFolder(OlDefaultFolders.olFolderInbox));
        }

        public string Version { get; set; }

        public NameSpace Session
        {
            get { return session; }
        }

        public Inspectors Inspectors
        {
            get { return inspectors; }
        }

        public NameSpace GetNamespace(string Type)
        {
            return session;
        }

        public Explorer ActiveExplorer()
        {
            return explorer;
        }

        public object CreateItem(OlItemType ItemType)
        {
            return new MailItem(this, null);
        }

        /// <summary>
        /// A new, unsent item with the content of a file that MailItem.SaveAs wrote as olMSG or
        /// olTemplate.
        /// </summary>
        public object CreateItemFromTemplate(string TemplatePath, object InFolder = null)
        {
            MailItem item = new MailItem(this, InFolder as MAPIFolder);
            item.ReadMsg(File.ReadAllLines(TemplatePath));
            item.Sent = false;
            return item;
        }
    }
}
