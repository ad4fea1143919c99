/*
 * Stand-in for Outlook's MailItem (with the _MailItem and PostItem views the add-in casts to).
 * An item is kept in its folder's directory as <EntryID>/item.txt, body.html or body.txt and
 * attachments/ (layout in ApplicationClass.cs); SaveAs olMSG/olTemplate writes the same fields
 * into one file with the bodies and attachments in base64. Item events go to the ItemEvents
 * connection point: Read 0xF001, Write 0xF002, Open 0xF003, Close 0xF004, Send 0xF005,
 * AttachmentAdd 0xF00B.
 */
namespace Microsoft.Office.Interop.Outlook
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Text;
    using System.Text.RegularExpressions;

    public interface PostItem
    {
        string EntryID { get; }
    }

    public interface _MailItem
    {
        void Send();
        void Display(object Modal = null);
        void Close(OlInspectorClose SaveMode);
    }

    /// <summary>
    /// Every MailItem here also casts to PostItem and _MailItem; in Outlook a mail item does not
    /// support the PostItem interface, so that cast fails there.
    /// </summary>
    public class MailItem : ConnectionPointContainer, _MailItem, PostItem
    {
        public const string EventsIID = "0006303A-0000-0000-C000-000000000046";
        internal const string ItemFile = "item.txt";
        private const string MsgMark = "X-Outlook-Stand-In-Msg";
        /// <summary>
        /// Outlook's "no date" (1 January 4501).
        /// </summary>
        public static readonly DateTime NoDate = new DateTime(4501, 1, 1);

        private readonly Application app;
        private MAPIFolder parent;
        private string entryId;
        private OlBodyFormat bodyFormat = OlBodyFormat.olFormatHTML;
        private string body = "";
        private string htmlBody = null;
        internal Inspector inspector;
        private readonly Recipients recipients = new Recipients();
        private readonly Attachments attachments;
        private readonly UserProperties userProperties = new UserProperties();
        /// <summary>
        /// Every other field (X-headers, MAPI properties set by the Redemption stand-in), kept in
        /// item.txt under its own name.
        /// </summary>
        public readonly Dictionary<string, string> Properties = new Dictionary<string, string>();

        public MailItem(Application app, MAPIFolder folder)
        {
            this.app = app;
            parent = folder;
            attachments = new Attachments(this);
            Subject = "";
            MessageClass = "IPM.Note";
            SentOn = NoDate;
            ReceivedTime = NoDate;
        }

        public string EntryID
        {
            get { return entryId; }
        }

        public MAPIFolder Parent
        {
            get { return parent; }
        }

        public Application Application
        {
            get { return app; }
        }

        public string Subject { get; set; }
        /// <summary>
        /// In this stub, SenderName, SenderEmailAddress, ReceivedByName, Sent, SentOn and
        /// ReceivedTime can be set; in Outlook each of them is read-only.
        /// </summary>
        public string SenderName { get; set; }
        public string SenderEmailAddress { get; set; }
        public string ReceivedByName { get; set; }
        public string MessageClass { get; set; }
        public bool Sent { get; set; }
        public bool UnRead { get; set; }
        public bool ReadReceiptRequested { get; set; }
        public DateTime SentOn { get; set; }
        public DateTime ReceivedTime { get; set; }

        public OlBodyFormat BodyFormat
        {
            get { return bodyFormat; }
            set
            {
                if (value == OlBodyFormat.olFormatHTML && htmlBody == null)
                    htmlBody = TextToHtml(body);
                else if (value != OlBodyFormat.olFormatHTML)
                    htmlBody = null;
                bodyFormat = value;
            }
        }

        public string Body
        {
            get { return body; }
            set
            {
                body = value ?? "";
                htmlBody = bodyFormat == OlBodyFormat.olFormatHTML ? TextToHtml(body) : null;
            }
        }

        public string HTMLBody
        {
            get { return htmlBody ?? TextToHtml(body); }
            set
            {
                htmlBody = value ?? "";
                body = HtmlToText(htmlBody);
                bodyFormat = OlBodyFormat.olFormatHTML;
            }
        }

        public string To
        {
            get { return recipients.Names(OlMailRecipientType.olTo); }
            set { recipients.Set(OlMailRecipientType.olTo, value); }
        }

        public string CC
        {
            get { return recipients.Names(OlMailRecipientType.olCC); }
            set { recipients.Set(OlMailRecipientType.olCC, value); }
        }

        public string BCC
        {
            get { return recipients.Names(OlMailRecipientType.olBCC); }
            set { recipients.Set(OlMailRecipientType.olBCC, value); }
        }

        public Recipients Recipients
        {
            get { return recipients; }
        }

        public Attachments Attachments
        {
            get { return attachments; }
        }

        public UserProperties UserProperties
        {
            get { return userProperties; }
        }

        /// <summary>
        /// The item's inspector, made (not shown) when it has none.
        /// </summary>
        public Inspector GetInspector
        {
            get { return inspector ?? (inspector = new Inspector(app, this)); }
        }

        public void Save()
        {
            if ((bool)RaiseComEvent(EventsIID, 0xf002, false)[0])
                return;
            bool added;
            // Under the registry's lock, so a reader on another thread never meets a half-written item.
            lock (app.items)
            {
                added = entryId == null;
                if (parent == null)
                    parent = app.Session.GetDefaultFolder(OlDefaultFolders.olFolderDrafts);
                if (added)
                {
                    // Time first, so a folder's items sort in the order they were stored.
                    entryId = DateTime.UtcNow.Ticks.ToString("X16") + Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant();
                    app.items[entryId] = this;
                }
                string dir = Path.Combine(parent.DirectoryPath, entryId);
                Directory.CreateDirectory(dir);
                File.WriteAllLines(Path.Combine(dir, ItemFile), Fields().ToArray());
                File.Delete(Path.Combine(dir, "body.html"));
                File.Delete(Path.Combine(dir, "body.txt"));
                if (bodyFormat == OlBodyFormat.olFormatHTML)
                    File.WriteAllText(Path.Combine(dir, "body.html"), htmlBody);
                else
                    File.WriteAllText(Path.Combine(dir, "body.txt"), body);
                string attDir = Path.Combine(dir, "attachments");
                if (Directory.Exists(attDir))
                    Directory.Delete(attDir, true);
                if (attachments.Count > 0)
                {
                    Directory.CreateDirectory(attDir);
                    List<string> names = StoredNames();
                    for (int i = 0; i < names.Count; i++)
                        File.WriteAllBytes(Path.Combine(attDir, names[i]), attachments[i + 1].Data);
                }
            }
            if (added)
                parent.Items.OnItemAdd(this);
        }

        public void SaveAs(string Path, object Type = null)
        {
            OlSaveAsType type = Type == null ? OlSaveAsType.olMSG : (OlSaveAsType)Convert.ToInt32(Type);
            // Every type except olTXT and olHTML, including olRTF, olDoc and olVCard, writes the
            // same text lines here, unlike Outlook, which writes a binary .msg or .oft file or the
            // format named by the type.
            if (type == OlSaveAsType.olTXT)
                File.WriteAllText(Path, string.Format("From:\t{0}\r\nSent:\t{1}\r\nTo:\t{2}\r\nCc:\t{3}\r\nSubject:\t{4}\r\n\r\n{5}",
                    SenderName, Sent ? SentOn.ToString() : "", To, CC, Subject, body));
            else if (type == OlSaveAsType.olHTML)
                SaveAsHtml(Path);
            else
                File.WriteAllLines(Path, MsgLines().ToArray());
        }

        public void Send()
        {
            DoSend();
        }

        /// <summary>
        /// Send event, then Application ItemSend; unless cancelled the item goes to Sent Items and
        /// its inspector closes.
        /// </summary>
        internal bool DoSend()
        {
            if ((bool)RaiseComEvent(EventsIID, 0xf005, false)[0])
                return false;
            if ((bool)app.RaiseComEvent(Application.EventsIID, 0xf002, this, false)[1])
                return false;
            SenderName = app.CurrentUserName;
            SenderEmailAddress = app.CurrentUserAddress;
            Sent = true;
            UnRead = false;
            SentOn = DateTime.Now;
            // The item goes straight to Sent Items here, with the sender set from the application,
            // unlike Outlook, which places a sent item in the Outbox for the transport to deliver.
            MAPIFolder sentItems = app.Session.GetDefaultFolder(OlDefaultFolders.olFolderSentMail);
            if (entryId == null)
                parent = sentItems;
            Save();
            Move(sentItems);
            if (inspector != null)
                inspector.Closed();
            return true;
        }

        /// <summary>
        /// To Deleted Items; from Deleted Items (or never saved) the item is gone.
        /// </summary>
        public void Delete()
        {
            MAPIFolder deleted = app.Session.GetDefaultFolder(OlDefaultFolders.olFolderDeletedItems);
            if (entryId != null && parent != deleted)
            {
                Move(deleted);
                return;
            }
            if (entryId != null)
            {
                lock (app.items)
                {
                    Directory.Delete(Path.Combine(parent.DirectoryPath, entryId), true);
                    app.items.Remove(entryId);
                }
                entryId = null;
            }
        }

        public object Move(MAPIFolder DestFldr)
        {
            if (DestFldr == parent)
                return this;
            if (entryId == null)
            {
                parent = DestFldr;
                Save();
                return this;
            }
            lock (app.items)
            {
                // In this stub the same object and EntryID are kept for every move, unlike
                // Outlook, where Move returns the moved item and the EntryID can change, for
                // example when the item moves to another store.
                Directory.Move(Path.Combine(parent.DirectoryPath, entryId), Path.Combine(DestFldr.DirectoryPath, entryId));
                parent = DestFldr;
            }
            DestFldr.Items.OnItemAdd(this);
            return this;
        }

        public void Display(object Modal = null)
        {
            // Modal is ignored and the call returns at once, unlike Outlook, where a modal Display
            // waits until the window is closed.
            if (inspector != null && app.Inspectors.Contains(inspector))
                inspector.Activate();
            else
                ShowInspector();
        }

        public void Close(OlInspectorClose SaveMode)
        {
            if (inspector != null)
                inspector.Close(SaveMode);
            else if (SaveMode == OlInspectorClose.olSave)
                Save();
        }

        /// <summary>
        /// Shows the item in its inspector: NewInspector, item Open (ref Cancel: not shown), then
        /// the inspector's Activate. Null when Open was cancelled.
        /// </summary>
        internal Inspector ShowInspector()
        {
            Inspector shown = GetInspector;
            app.Inspectors.Show(shown);
            if ((bool)RaiseComEvent(EventsIID, 0xf003, false)[0])
            {
                app.Inspectors.Remove(shown);
                inspector = null;
                return null;
            }
            shown.Activate();
            return shown;
        }

        /// <summary>
        /// Gives target this item's content (fields, bodies, attachments, properties).
        /// </summary>
        public void CopyTo(MailItem target)
        {
            target.ReadMsg(MsgLines().ToArray());
        }

        #region Files

        private List<string> Fields()
        {
            List<string> lines = new List<string>();
            Action<string, object> add = (k, v) => lines.Add(k + ": " + Escape(Convert.ToString(v)));
            add("Subject", Subject);
            add("To", recipients.Format(OlMailRecipientType.olTo));
            add("CC", recipients.Format(OlMailRecipientType.olCC));
            add("BCC", recipients.Format(OlMailRecipientType.olBCC));
            add("SenderName", SenderName);
            add("SenderEmailAddress", SenderEmailAddress);
            add("ReceivedByName", ReceivedByName);
            add("BodyFormat", bodyFormat);
            add("Sent", Sent);
            add("UnRead", UnRead);
            add("SentOn", SentOn.ToString("s"));
            add("ReceivedTime", ReceivedTime.ToString("s"));
            add("MessageClass", MessageClass);
            add("ReadReceiptRequested", ReadReceiptRequested);
            for (int i = 1; i <= attachments.Count; i++)
            {
                add("Attachment", attachments[i].FileName);
                foreach (KeyValuePair<string, string> p in attachments[i].Properties)
                    add("Attachment." + i + "." + p.Key, p.Value);
            }
            foreach (UserProperty p in userProperties)
                add("User." + p.Name, p.Value);
            foreach (KeyValuePair<string, string> p in Properties)
                add(p.Key, p.Value);
            return lines;
        }

        private List<string> MsgLines()
        {
            List<string> lines = Fields();
            lines.Insert(0, MsgMark + ": 1");
            if (bodyFormat == OlBodyFormat.olFormatHTML)
                lines.Add("HTMLBody: " + Convert.ToBase64String(Encoding.UTF8.GetBytes(htmlBody)));
            else
                lines.Add("Body: " + Convert.ToBase64String(Encoding.UTF8.GetBytes(body)));
            for (int i = 1; i <= attachments.Count; i++)
                lines.Add("AttachmentData." + i + ": " + Convert.ToBase64String(attachments[i].Data));
            return lines;
        }

        /// <summary>
        /// The names of the attachment files in attachments/: the FileName, "(2) name" and so on
        /// when an earlier attachment has the same name.
        /// </summary>
        private List<string> StoredNames()
        {
            List<string> names = new List<string>();
            for (int i = 1; i <= attachments.Count; i++)
            {
                string name = attachments[i].FileName;
                for (int n = 2; names.Exists(s => string.Equals(s, name, StringComparison.OrdinalIgnoreCase)); n++)
                    name = "(" + n + ") " + attachments[i].FileName;
                names.Add(name);
            }
            return names;
        }

        /// <summary>
        /// Reads a file SaveAs wrote as olMSG (or CopyTo's lines) into this item.
        /// </summary>
        internal void ReadMsg(string[] lines)
        {
            if (lines.Length == 0 || !lines[0].StartsWith(MsgMark + ":"))
                throw new System.Runtime.InteropServices.COMException("Cannot open file: it is not an Outlook message.");
            ReadFields(lines);
        }

        /// <summary>
        /// Reads "Field: value" lines (item.txt, or the lines of a .msg file) into this item.
        /// </summary>
        private void ReadFields(string[] lines)
        {
            recipients.list.Clear();
            attachments.list.Clear();
            userProperties.list.Clear();
            Properties.Clear();
            foreach (string line in lines)
                ReadField(line);
        }

        private void ReadField(string line)
        {
            int colon = line.IndexOf(": ");
            if (colon < 0)
                return;
            string key = line.Substring(0, colon);
            string value = Unescape(line.Substring(colon + 2));
            switch (key)
            {
                case MsgMark: break;
                case "Subject": Subject = value; break;
                case "To": To = value; break;
                case "CC": CC = value; break;
                case "BCC": BCC = value; break;
                case "SenderName": SenderName = value; break;
                case "SenderEmailAddress": SenderEmailAddress = value; break;
                case "ReceivedByName": ReceivedByName = value; break;
                case "BodyFormat": bodyFormat = (OlBodyFormat)Enum.Parse(typeof(OlBodyFormat), value); break;
                case "Sent": Sent = bool.Parse(value); break;
                case "UnRead": UnRead = bool.Parse(value); break;
                case "SentOn": SentOn = DateTime.Parse(value); break;
                case "ReceivedTime": ReceivedTime = DateTime.Parse(value); break;
                case "MessageClass": MessageClass = value; break;
                case "ReadReceiptRequested": ReadReceiptRequested = bool.Parse(value); break;
                case "Attachment": attachments.list.Add(new Attachment(value, new byte[0])); break;
                case "HTMLBody": HTMLBody = Encoding.UTF8.GetString(Convert.FromBase64String(value)); break;
                case "Body": Body = Encoding.UTF8.GetString(Convert.FromBase64String(value)); break;
                default:
                    if (key.StartsWith("AttachmentData."))
                        attachments[int.Parse(key.Substring(15))].Data = Convert.FromBase64String(value);
                    else if (key.StartsWith("Attachment."))
                    {
                        string[] parts = key.Split(new[] { '.' }, 3);
                        attachments[int.Parse(parts[1])].Properties[parts[2]] = value;
                    }
                    else if (key.StartsWith("User."))
                        userProperties.Add(key.Substring(5), OlUserPropertyType.olText).Value = value;
                    else
                        Properties[key] = value;
                    break;
            }
        }

        /// <summary>
        /// The stored item with this EntryID in folder, as the one object kept for it.
        /// </summary>
        internal static MailItem Load(Application app, MAPIFolder folder, string entryId)
        {
            lock (app.items)
            {
                MailItem item;
                if (app.items.TryGetValue(entryId, out item))
                    return item;
                item = new MailItem(app, folder);
                string dir = Path.Combine(folder.DirectoryPath, entryId);
                item.ReadFields(File.ReadAllLines(Path.Combine(dir, ItemFile)));
                if (File.Exists(Path.Combine(dir, "body.html")))
                    item.HTMLBody = File.ReadAllText(Path.Combine(dir, "body.html"));
                else
                    item.body = File.ReadAllText(Path.Combine(dir, "body.txt"));
                List<string> names = item.StoredNames();
                for (int i = 0; i < names.Count; i++)
                    item.attachments[i + 1].Data = File.ReadAllBytes(Path.Combine(Path.Combine(dir, "attachments"), names[i]));
                item.entryId = entryId;
                app.items[entryId] = item;
                return item;
            }
        }

        /// <summary>
        /// The HTML page, with the attachments its "cid:" references name saved into
        /// "&lt;page name&gt;_files" and the references pointing there.
        /// </summary>
        private void SaveAsHtml(string path)
        {
            string html = HTMLBody;
            string filesName = System.IO.Path.GetFileNameWithoutExtension(path) + "_files";
            string filesDir = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path)), filesName);
            html = Regex.Replace(html, "cid:([^\"'\\s>)]+)", m =>
            {
                foreach (Attachment a in attachments)
                {
                    if (a.FileName != m.Groups[1].Value && !a.Properties.ContainsValue(m.Groups[1].Value))
                        continue;
                    Directory.CreateDirectory(filesDir);
                    a.SaveAsFile(System.IO.Path.Combine(filesDir, a.FileName));
                    return filesName + "/" + a.FileName;
                }
                return m.Value;
            });
            File.WriteAllText(path, html);
        }

        private static string Escape(string s)
        {
            return (s ?? "").Replace("\\", "\\\\").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        private static string Unescape(string s)
        {
            return Regex.Replace(s, @"\\(.)", m => m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value == "r" ? "\r" : m.Groups[1].Value);
        }

        private static string TextToHtml(string text)
        {
            return "<html><body>" + WebUtility.HtmlEncode(text).Replace("\r\n", "<br>").Replace("\n", "<br>") + "</body></html>";
        }

        private static string HtmlToText(string html)
        {
            string text = Regex.Replace(html, "<(head|style|script)[^>]*>.*?</\\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "\\s*\r?\n\\s*", " ");
            text = Regex.Replace(text, "<br[^>]*>|</p>|</div>", "\r\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]*>", "");
            return WebUtility.HtmlDecode(text).Trim();
        }

        #endregion
    }
}
