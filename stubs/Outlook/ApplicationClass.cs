/*
 * Stand-in for Outlook itself, as the host of the add-in (there is no Outlook here).
 *
 * Host-facing API (used by the example host, the tests and the Redemption stand-in):
 *   var app = new ApplicationClass(storeFolder, "15.0");   // "11.0": Outlook 2003, toolbar path
 *   app.CurrentUserName / app.CurrentUserAddress           // default "Test User" / "user@example.org"
 *   app.Version                                            // settable
 *   Inspector ComposeMail(string[] to, string subject, string body, string[] attachmentPaths)
 *       new MailItem (HTML body made from the text body) in a new inspector: raises Inspectors
 *       NewInspector, then the inspector's Activate.
 *   bool SendItem(Inspector) / MailItem.Send()
 *       item Send event, then Application ItemSend (both with ref Cancel); unless cancelled the
 *       item (in its final form) is saved into "Sent Items" with Sent=true and its inspector
 *       closes (Inspector Close event). SendItem returns false when cancelled.
 *   MailItem Deliver(MailItem sentItem)
 *       a received copy in this store's Inbox (Sent=true, UnRead=true, ReceivedByName = current
 *       user): raises the Inbox Items' ItemAdd (plain event and connection point), then
 *       Application NewMail.
 *   Inspector OpenItem(MailItem)  Read, NewInspector, item Open (ref Cancel), Activate.
 *   Inspector.Close(OlInspectorClose)  item Close (ref Cancel), then the inspector's Close.
 *   void Quit()                   closes the inspectors (discard), the explorer, raises Quit.
 *   MailItem LoadMsgFile(string path)   reads back what MailItem.SaveAs(path, olMSG) wrote.
 *   MailItem FindItem(string entryId)   = Session.GetItemFromID.
 *   Explorer: ActiveExplorer() (CommandBars with "Menu Bar" and "Standard", CurrentFolder).
 *   CommandBarButton (Microsoft.Office.Core): Execute() raises its Click as a user's click does.
 *
 * Store on disk (plain files, every result can be read):
 *   storeFolder/<Folder name>/<EntryID>/item.txt      one "Field: value" per line (Subject, To,
 *       CC, BCC, SenderName, SenderEmailAddress, ReceivedByName, BodyFormat, Sent, UnRead,
 *       SentOn, ReceivedTime, MessageClass, ReadReceiptRequested, "Attachment: <FileName>" in
 *       order, "User.<name>" user properties, any other property (X-headers, MAPI fields) under
 *       its own name; newlines in values are written as \n)
 *   storeFolder/<Folder name>/<EntryID>/body.html (HTML format) or body.txt (plain)
 *   storeFolder/<Folder name>/<EntryID>/attachments/<FileName>  ("(2) name" for a repeated name)
 *   Default folders: Inbox, Outbox, Sent Items, Drafts, Deleted Items; subfolders are
 *   subdirectories without item.txt. NameSpace.AddStoreEx(path) adds a store at that directory.
 * For the Redemption stand-in: Session.Stores / Store.GetRootFolder() / MAPIFolder.Folders and
 * .Items (enumerable, Add, plain ItemAdd event), NameSpace.GetItemFromID / GetFolderFromID,
 * MailItem.Properties and Attachment.Properties (string fields kept in item.txt),
 * MailItem.CopyTo(MailItem), NameSpace.MAPIOBJECT (the NameSpace itself).
 */
namespace Microsoft.Office.Interop.Outlook
{
    using System;
    using System.IO;

    public class ApplicationClass : Application
    {
        public ApplicationClass(string storeFolder, string version = "15.0") : base(storeFolder, version)
        {
        }

        public Inspector ComposeMail(string[] to, string subject, string body, string[] attachmentPaths)
        {
            MailItem item = (MailItem)CreateItem(OlItemType.olMailItem);
            item.To = string.Join("; ", to ?? new string[0]);
            item.Subject = subject;
            item.Body = body;
            foreach (string path in attachmentPaths ?? new string[0])
                item.Attachments.Add(path);
            return item.ShowInspector();
        }

        public bool SendItem(Inspector inspector)
        {
            return ((MailItem)inspector.CurrentItem).DoSend();
        }

        public MailItem Deliver(MailItem sentItem)
        {
            MailItem item = new MailItem(this, Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox));
            sentItem.CopyTo(item);
            // What stays with the sender: the blind copies and the user properties.
            item.BCC = "";
            item.UserProperties.list.Clear();
            item.Sent = true;
            item.UnRead = true;
            item.ReceivedByName = CurrentUserName;
            item.ReceivedTime = DateTime.Now;
            if (item.SentOn == MailItem.NoDate)
                item.SentOn = item.ReceivedTime;
            item.Save();
            RaiseComEvent(EventsIID, 0xf003);
            return item;
        }

        public Inspector OpenItem(MailItem item)
        {
            item.RaiseComEvent(MailItem.EventsIID, 0xf001);
            item.UnRead = false;
            return item.ShowInspector();
        }

        public void Quit()
        {
            foreach (Inspector inspector in Inspectors.ToArray())
                inspector.Close(OlInspectorClose.olDiscard);
            explorer.RaiseComEvent(Explorer.EventsIID, 0xf008);
            RaiseComEvent(EventsIID, 0xf007);
        }

        public MailItem LoadMsgFile(string path)
        {
            MailItem item = new MailItem(this, null);
            item.ReadMsg(File.ReadAllLines(path));
            return item;
        }

        public MailItem FindItem(string entryId)
        {
            return (MailItem)Session.GetItemFromID(entryId);
        }
    }
}
