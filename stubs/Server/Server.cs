/*
 * Stand-in for the secure-send web service the add-in calls at SendParams.HOST.
 * An HttpListener on 127.0.0.1:PORT. Accounts come from a text file (one per line: username password role
 * messaging inbox-passphrase, "-" for none; the file is written back when a call changes an account).
 * Messages are kept under DATADIR: messages/<id>/ (message.txt, body.html, <attachment id>/<file name>) and
 * inbox/<recipient>/<recipient id> (message id and read flag). Free accounts may send one file of up to
 * 15 MB (besides images shown inline) to one person.
 * Usage: mono Server.exe PORT ACCOUNTS DATADIR
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace Server
{
    /// <summary>
    /// Each request runs on a thread-pool thread, but inside one shared lock, so the accounts, the
    /// next.txt counter and the data files are touched by one request at a time. A multipart post
    /// to Service goes to Upload, and every other post is read as a form and goes to Dispatch.
    /// </summary>
    public class SecureSendServer
    {
        /// <summary>
        /// A client reporting a lower Version to the upgrade check is told to upgrade to this one.
        /// </summary>
        public const int LatestVersion = 354;
        /// <summary>
        /// 15 × 1024 × 1024 = 15,728,640 bytes; Upload refuses a free account any single file
        /// larger than this.
        /// </summary>
        const long FreeMaxFileSize = 15 * 1024 * 1024;

        /// <summary>
        /// One line of the accounts file. Passphrase is "" where the file has "-", and Messaging
        /// holds the parsed true/false column.
        /// </summary>
        class Account { public string User, Password, Role, Passphrase; public bool Messaging; }

        readonly HttpListener listener = new HttpListener();
        readonly string accountsFile, dataDir;
        readonly object sync = new object();
        /// <summary>
        /// Keyed case-insensitively, so "Bob" and "bob" are one account; a later line for the same
        /// name replaces an earlier one.
        /// </summary>
        Dictionary<string, Account> accounts;

        /// <summary>
        /// The accept thread is a background thread and would end with the process, so the main
        /// thread sleeps forever after the constructor starts listening.
        /// </summary>
        public static void Main(string[] args)
        {
            if (args.Length < 3) { Console.WriteLine("usage: Server.exe PORT ACCOUNTS DATADIR"); return; }
            new SecureSendServer(int.Parse(args[0]), args[1], args[2]);
            Console.WriteLine("Listening on http://127.0.0.1:{0}/", args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Accounts are loaded before the listener starts, so the first request already finds them;
        /// only the loopback address is bound.
        /// </summary>
        public SecureSendServer(int port, string accountsFile, string dataDir)
        {
            this.accountsFile = accountsFile;
            this.dataDir = dataDir;
            LoadAccounts();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            listener.Start();
            // Each context is handed to the thread pool so a slow request does not hold up
            // accepting. Exceptions from GetContext, including the one raised once Stop closes the
            // listener, are swallowed, and the loop ends when IsListening turns false.
            new Thread(() => { while (listener.IsListening) { try { HttpListenerContext c = listener.GetContext(); ThreadPool.QueueUserWorkItem(_ => Handle(c)); } catch (Exception) { } } }) { IsBackground = true }.Start();
        }

        public void Stop() { listener.Close(); }

        /// <summary>
        /// Fields split on runs of spaces or tabs. Lines with fewer than five fields, blank lines
        /// included, and lines starting with # are skipped, so the header SaveAccounts writes is
        /// ignored on reload. "alice pw FreeUser false -" gives Messaging false and an empty
        /// passphrase. bool.Parse throws on anything but true or false.
        /// </summary>
        void LoadAccounts()
        {
            accounts = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
            foreach (string line in File.ReadAllLines(accountsFile))
            {
                string[] fields = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (fields.Length < 5 || fields[0].StartsWith("#")) continue;
                accounts[fields[0]] = new Account { User = fields[0], Password = fields[1], Role = fields[2], Messaging = bool.Parse(fields[3]), Passphrase = fields[4] == "-" ? "" : fields[4] };
            }
        }

        /// <summary>
        /// Rewrites the whole file in dictionary order after a header line. Messaging is written as
        /// True or False, which bool.Parse reads back, and an empty passphrase as "-" so every line
        /// keeps five fields.
        /// </summary>
        void SaveAccounts()
        {
            File.WriteAllLines(accountsFile, new[] { "# username password role messaging inbox-passphrase" }.Concat(accounts.Values.Select(a =>
                string.Join(" ", a.User, a.Password, a.Role, a.Messaging, a.Passphrase == "" ? "-" : a.Passphrase))));
        }

        /// <summary>
        /// The whole body is read before the lock is taken, so a slow upload does not hold other
        /// requests. "/Service/ValidateUserEx" becomes "Service/ValidateUserEx".
        /// </summary>
        void Handle(HttpListenerContext ctx)
        {
            try
            {
                byte[] body;
                using (MemoryStream ms = new MemoryStream()) { ctx.Request.InputStream.CopyTo(ms); body = ms.ToArray(); }
                string path = ctx.Request.Url.AbsolutePath.Trim('/');
                lock (sync)
                {
                    // A bare "Service" is the multipart upload; every other path carries a
                    // URL-encoded form.
                    if (path == "Service")
                        Text(ctx, Upload(body, ctx.Request.ContentType));
                    else
                        Dispatch(ctx, path, ParseForm(Encoding.UTF8.GetString(body)));
                }
            }
            catch (Exception ex)
            {
                // The failure is logged and answered with 500. The inner try covers a response
                // that the handler already closed.
                Console.WriteLine(ex);
                try { ctx.Response.StatusCode = 500; ctx.Response.Close(); } catch (Exception) { }
            }
        }

        /// <summary>
        /// Splits on &amp; and then on the first =. A pair without = gets an empty value, and keys
        /// may repeat, which CheckMessagingEnabled relies on. Uri.UnescapeDataString does not turn
        /// + into a space.
        /// </summary>
        static List<KeyValuePair<string, string>> ParseForm(string body)
        {
            return body.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries).Select(p =>
            {
                int i = p.IndexOf('=');
                return new KeyValuePair<string, string>(Uri.UnescapeDataString(i < 0 ? p : p.Substring(0, i)), i < 0 ? "" : Uri.UnescapeDataString(p.Substring(i + 1)));
            }).ToList();
        }

        /// <summary>
        /// Takes the first value for an exact, case-sensitive key, or "" when the key is absent, so
        /// handlers never see null.
        /// </summary>
        static string Get(List<KeyValuePair<string, string>> form, string key)
        {
            return form.Where(kv => kv.Key == key).Select(kv => kv.Value).FirstOrDefault() ?? "";
        }

        /// <summary>
        /// A null user is looked up as "". The result is null for an unknown user or a password
        /// that differs in any character.
        /// </summary>
        Account Auth(string user, string password)
        {
            Account account;
            return accounts.TryGetValue(user ?? "", out account) && account.Password == password ? account : null;
        }

        /// <summary>
        /// Replies are CRLF-separated text lines, an XML result document or raw bytes. On a failed
        /// login, the routes whose callers read a status first line get the invalid message
        /// prefixed with ERROR.
        /// </summary>
        void Dispatch(HttpListenerContext ctx, string path, List<KeyValuePair<string, string>> form)
        {
            Account account;
            const string invalid = "Invalid username or password.";
            switch (path)
            {
                case "Service/ValidateUserEx":
                    account = Auth(Get(form, "Username"), Get(form, "Password"));
                    // The last line is 1 when the account has no inbox passphrase and 0 when it
                    // has one, e.g. "OK\r\nFreeUser\r\nFalse\r\n1\r\n".
                    Text(ctx, account == null ? invalid : string.Format("OK\r\n{0}\r\n{1}\r\n{2}\r\n", account.Role, account.Messaging, account.Passphrase == "" ? 1 : 0));
                    break;
                case "Service/ValidateInboxPassphrase":
                case "Service/RemoveInboxPassphrase":
                    account = Auth(Get(form, "Username"), Get(form, "Password"));
                    if (account == null) { Text(ctx, invalid); break; }
                    // An account without a passphrase fails here as well. RemoveInboxPassphrase
                    // clears the passphrase only after this check passes.
                    if (account.Passphrase == "" || account.Passphrase != Get(form, "InboxPassphrase")) { Text(ctx, "Invalid inbox passphrase."); break; }
                    if (path.EndsWith("RemoveInboxPassphrase")) { account.Passphrase = ""; SaveAccounts(); }
                    Text(ctx, "OK\r\n");
                    break;
                case "Service/EnableMessagingProfile1":
                case "Service/EnableMessaging":
                    // Profile1 authenticates with Username/Password and leaves the passphrase
                    // alone. The other route uses acctUsername/acctPassword and sets the
                    // passphrase from inboxPassphrase, which may be empty.
                    bool profile1 = path.EndsWith("Profile1");
                    account = profile1 ? Auth(Get(form, "Username"), Get(form, "Password")) : Auth(Get(form, "acctUsername"), Get(form, "acctPassword"));
                    if (account == null) { Text(ctx, profile1 ? invalid : "ERROR\r\n" + invalid); break; }
                    account.Messaging = true;
                    if (!profile1) account.Passphrase = Get(form, "inboxPassphrase");
                    SaveAccounts();
                    Text(ctx, "OK\r\nMessaging enabled.\r\n");
                    break;
                case "Service/CheckMessagingEnabled":
                    // all starts as the login result and is ANDed, for each recipientEmail, with
                    // that address being a known account with Messaging on. With no recipients it
                    // is just the login result, printed as True or False.
                    bool all = Auth(Get(form, "acctUsername"), Get(form, "acctPassword")) != null;
                    foreach (var kv in form.Where(kv => kv.Key == "recipientEmail"))
                        all &= accounts.TryGetValue(kv.Value, out account) && account.Messaging;
                    Text(ctx, all.ToString());
                    break;
                case "Service/SolterexOLAddInUpgrade":
                    int version;
                    // A Version that does not parse, or is not below LatestVersion, gives FALSE.
                    // Version=353 gives TRUE, the latest version and an update link.
                    Text(ctx, int.TryParse(Get(form, "Version"), out version) && version < LatestVersion
                        ? string.Format("TRUE\r\n{0}\r\nhttp://127.0.0.1/update\r\n", LatestVersion) : "FALSE\r\n");
                    break;
                case "Service/SendInfoRequest":
                    account = Auth(Get(form, "username"), Get(form, "password"));
                    if (account == null) { Text(ctx, "ERROR\r\n" + invalid); break; }
                    // Appends one tab-separated line per request. CRLFs in Info become spaces so
                    // each request stays on one line.
                    File.AppendAllText(Path.Combine(Dir(), "requests.txt"), string.Join("\t", account.User, Get(form, "RecipientEmail"), Get(form, "SendEmail"), Get(form, "Info").Replace("\r\n", " ")) + "\r\n");
                    Text(ctx, "OK\r\nRequest sent to " + Get(form, "RecipientEmail") + ".\r\n");
                    break;
                case "ServiceEx/GetInboxIndex":
                    account = Auth(Get(form, "acctUsername"), Get(form, "acctPassword"));
                    // On a failed login, Data is left out and Success is false. Otherwise Data
                    // lists the caller's recipient ids in ascending order.
                    Xml(ctx, "ClientRequestResultOfInboxIndex", account == null ? null : new XElement("Data", Longs("IDs", RecipientIds(account.User))), account != null, account == null ? invalid : "");
                    break;
                case "Service/GetUnreadRecipientIds":
                    account = Auth(Get(form, "acctUsername"), Get(form, "acctPassword"));
                    if (account == null) { Xml(ctx, "ClientRequestResultOfObject", null, false, invalid); break; }
                    List<long> mine = RecipientIds(account.User);
                    // Keeps the ids from idsCSV that are the caller's own and whose inbox entry is
                    // not marked read, without duplicates. A non-numeric id makes long.Parse
                    // throw, and the request ends with 500.
                    List<long> unread = Get(form, "idsCSV").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(long.Parse)
                        .Where(id => mine.Contains(id) && !Entry(account.User, id)[1].Equals("1")).Distinct().ToList();
                    // TotalSize is the summed byte length of every attachment file of the messages
                    // behind those ids.
                    long size = unread.Sum(id => Attachments(long.Parse(Entry(account.User, id)[0])).Sum(file => new FileInfo(file).Length));
                    Xml(ctx, "ClientRequestResultOfMessagesList", new XElement("Data", Longs("RecipientIds", unread), new XElement("TotalSize", size)), true, "");
                    break;
                case "Service/GetClientMessage":
                    account = Auth(Get(form, "acctUsername"), Get(form, "acctPassword"));
                    long rid;
                    // The recipientID must be one of the caller's own inbox entries; otherwise the
                    // reply has Success false.
                    if (account == null || !long.TryParse(Get(form, "recipientID"), out rid) || !RecipientIds(account.User).Contains(rid))
                    {
                        Xml(ctx, "ClientRequestResultOfMessageClientWrapper", null, false, account == null ? invalid : "Message not found.");
                        break;
                    }
                    long mid = long.Parse(Entry(account.User, rid)[0]);
                    // Fetching a message marks its entry read by rewriting the second line to 1,
                    // so later GetUnreadRecipientIds calls leave it out.
                    File.WriteAllText(InboxFile(account.User, rid), mid + "\r\n1");
                    Dictionary<string, string> m = MessageFields(mid);
                    // AttachmentIDs are the numbered folder names, which is what GetAttachmentEx
                    // matches attachmentID against. DateSent is the stored XML UTC date text.
                    Xml(ctx, "ClientRequestResultOfMessageClientWrapper", new XElement("Data",
                        new XElement("MessageID", mid), new XElement("Subject", m["Subject"]),
                        new XElement("Body", File.ReadAllText(Path.Combine(MessageDir(mid), "body.html"))),
                        new XElement("AttachmentIDs", Attachments(mid).Select(file => new XElement("unsignedInt", Path.GetFileName(Path.GetDirectoryName(file))))),
                        new XElement("DateSent", m["Date"]), new XElement("FromName", m["FromName"]),
                        new XElement("FromEmail", m["From"]), new XElement("To", m["To"])), true, "");
                    break;
                case "ServiceEx/GetAttachmentEx":
                    account = Auth(Get(form, "acctUsername"), Get(form, "acctPassword"));
                    long msg;
                    // A file is returned only when one of the caller's inbox entries points at
                    // messageID and a folder named attachmentID exists under it. Anything else
                    // gets a 404 with no body.
                    string file = account != null && long.TryParse(Get(form, "messageID"), out msg)
                        && RecipientIds(account.User).Any(id => Entry(account.User, id)[0] == msg.ToString())
                        ? Attachments(msg).FirstOrDefault(p => Path.GetFileName(Path.GetDirectoryName(p)) == Get(form, "attachmentID")) : null;
                    if (file == null) { ctx.Response.StatusCode = 404; ctx.Response.Close(); break; }
                    ctx.Response.AddHeader("Content-Disposition", "attachment; filename=" + Path.GetFileName(file));
                    ctx.Response.ContentType = "application/octet-stream";
                    ctx.Response.Close(File.ReadAllBytes(file), false);
                    break;
                // Unknown paths get 404.
                default:
                    ctx.Response.StatusCode = 404;
                    ctx.Response.Close();
                    break;
            }
        }

        /// <summary>
        /// The multipart upload of a secure send. Fields and files are split at "\r\n--boundary"; the body
        /// has no closing delimiter and file names are full client paths, of which the base name is kept.
        /// </summary>
        string Upload(byte[] body, string contentType)
        {
            // The boundary is everything after "boundary=" in the Content-Type, so
            // "multipart/form-data; boundary=XYZ" gives the delimiter "\r\n--XYZ".
            byte[] delimiter = Encoding.ASCII.GetBytes("\r\n--" + contentType.Substring(contentType.IndexOf("boundary=") + 9));
            Dictionary<string, string> fields = new Dictionary<string, string>();
            List<KeyValuePair<string, byte[]>> files = new List<KeyValuePair<string, byte[]>>();
            // For later parts, pos lands on the CRLF after a delimiter, and start skips it. For
            // the first part, start skips the leading "--", so the boundary text remains in that
            // part's headers, which HeaderValue's search does not match.
            int pos = 0;
            while (pos < body.Length)
            {
                int next = IndexOf(body, delimiter, pos);
                // The body has no closing delimiter, so the last part runs to the end of the body.
                if (next < 0) next = body.Length;
                int start = pos + 2, headerEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
                // A part without a blank line before the next delimiter is skipped.
                if (next > start && headerEnd >= 0 && headerEnd < next)
                {
                    string headers = Encoding.UTF8.GetString(body, start, headerEnd - start);
                    // Content lies between the 4-byte blank line and the next delimiter; headerEnd
                    // 100 and next 150 give 46 bytes copied from offset 104.
                    byte[] content = new byte[next - headerEnd - 4];
                    Array.Copy(body, headerEnd + 4, content, 0, content.Length);
                    string fileName = HeaderValue(headers, "filename");
                    // A part with a filename is a file, kept under its base name: "C:\docs\a.pdf"
                    // becomes "a.pdf". For a bare name LastIndexOfAny gives -1, so +1 keeps the
                    // whole name.
                    if (fileName != null)
                        files.Add(new KeyValuePair<string, byte[]>(fileName.Substring(fileName.LastIndexOfAny(new[] { '\\', '/' }) + 1), content));
                    else
                        fields[HeaderValue(headers, "name")] = Encoding.UTF8.GetString(content);
                }
                // Moves past the delimiter to the CRLF that starts the next part's headers.
                pos = next + delimiter.Length;
            }
            string field;
            // A missing Username or Password field is passed to Auth as an empty string.
            Account account = Auth(fields.TryGetValue("Username", out field) ? field : "", fields.TryGetValue("Password", out field) ? field : "");
            if (account == null) return "ERROR\r\nInvalid username or password.\r\n";
            // Recipients are comma-separated, trimmed, and empty entries dropped. The indexer
            // throws when the field is absent, which ends the request in 500.
            string[] recipients = fields["RecipientEmailAddress"].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(r => r.Trim()).ToArray();
            if (recipients.Length == 0) return "ERROR\r\nNo recipients.\r\n";
            // Files the message shows inline (cid:<name>) are not counted, as the add-in counts them.
            int attached = files.Count(x => fields["Message"].IndexOf("cid:" + x.Key, StringComparison.OrdinalIgnoreCase) < 0);
            // Only the FreeUser role is limited. More than one recipient, more than one counted
            // file, or any file over the limit, inline files included, is refused before anything
            // is written.
            if (account.Role == "FreeUser" && (recipients.Length > 1 || attached > 1 || files.Any(x => x.Value.Length > FreeMaxFileSize)))
                return "ERROR\r\nYour Free Solterex account lets you securely send 1 file attachment up to 15 MB to 1 person.\r\n";
            // The message id and every recipient id come from the one next.txt counter, so a
            // message to two people takes ids n, n+1 and n+2.
            long mid = NextId();
            string dir = MessageDir(mid);
            Directory.CreateDirectory(dir);
            // Each line is "Key: value" for MessageFields to read back. Every field named here
            // must have been posted, or its indexer throws.
            File.WriteAllLines(Path.Combine(dir, "message.txt"), new[] {
                "From: " + account.User, "FromName: " + fields["SenderName"], "To: " + string.Join(",", recipients), "Subject: " + fields["Subject"],
                "Date: " + XmlConvert.ToString(DateTime.UtcNow, XmlDateTimeSerializationMode.Utc), "Passphrase: " + fields["Passphrase"],
                "Key: " + fields["Key"], "ReturnReceipt: " + fields["returnRecpt"], "Invite: " + fields["Invite"] });
            File.WriteAllText(Path.Combine(dir, "body.html"), fields["Message"]);
            // Each file gets its own folder numbered from 1 in upload order, so two files with the
            // same name do not overwrite each other. The folder number is the attachment id.
            for (int i = 0; i < files.Count; i++)
            {
                Directory.CreateDirectory(Path.Combine(dir, (i + 1).ToString()));
                File.WriteAllBytes(Path.Combine(dir, (i + 1).ToString(), files[i].Key), files[i].Value);
            }
            // Each recipient gets an inbox file holding the message id and 0 for unread, under the
            // lower-cased folder that InboxFile builds.
            foreach (string r in recipients)
            {
                long rid = NextId();
                Directory.CreateDirectory(Path.GetDirectoryName(InboxFile(r, rid)));
                File.WriteAllText(InboxFile(r, rid), mid + "\r\n0");
            }
            // The second line of the reply is the new message id.
            return "OK\r\n" + mid + "\r\n";
        }

        /// <summary>
        /// The search includes a leading space, so looking for name does not match inside
        /// filename=. It returns the text up to the next quote, or null when absent; 'form-data;
        /// name="Subject"' gives Subject.
        /// </summary>
        static string HeaderValue(string headers, string name)
        {
            int i = headers.IndexOf(" " + name + "=\"");
            if (i < 0) return null;
            i += name.Length + 3;
            return headers.Substring(i, headers.IndexOf('"', i) - i);
        }

        /// <summary>
        /// Simple byte-by-byte search that returns the first match at or after start. It returns -1
        /// when there is no match, including when start is too close to the end for the pattern to
        /// fit.
        /// </summary>
        static int IndexOf(byte[] data, byte[] pattern, int start)
        {
            for (int i = start; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j]) j++;
                if (j == pattern.Length) return i;
            }
            return -1;
        }

        /// <summary>
        /// Creates the data directory on demand, so the path helpers below also work on a fresh
        /// DATADIR.
        /// </summary>
        string Dir() { Directory.CreateDirectory(dataDir); return dataDir; }
        string MessageDir(long mid) { return Path.Combine(Dir(), "messages", mid.ToString()); }
        /// <summary>
        /// User names are lower-cased for the folder, in line with the case-insensitive account
        /// lookup.
        /// </summary>
        string InboxFile(string user, long rid) { return Path.Combine(Dir(), "inbox", user.ToLowerInvariant(), rid.ToString()); }
        /// <summary>
        /// An inbox entry has two lines: [0] is the message id, and [1] is "1" when read or "0"
        /// when not.
        /// </summary>
        string[] Entry(string user, long rid) { return File.ReadAllText(InboxFile(user, rid)).Split(new[] { "\r\n" }, StringSplitOptions.None); }

        /// <summary>
        /// Reads next.txt, adds one and writes it back; the first id is 1. Callers run under the
        /// lock in Handle, so two requests never get the same value.
        /// </summary>
        long NextId()
        {
            string file = Path.Combine(Dir(), "next.txt");
            long id = File.Exists(file) ? long.Parse(File.ReadAllText(file)) + 1 : 1;
            File.WriteAllText(file, id.ToString());
            return id;
        }

        List<long> RecipientIds(string user)
        {
            // InboxFile with id 0 is used only for its folder. A user who has never received
            // anything has no folder and gets an empty list.
            string dir = Path.GetDirectoryName(InboxFile(user, 0));
            return Directory.Exists(dir) ? Directory.GetFiles(dir).Select(p => long.Parse(Path.GetFileName(p))).OrderBy(id => id).ToList() : new List<long>();
        }

        string[] Attachments(long mid)
        {
            // Attachment folders are ordered numerically, so 10 follows 9 rather than 1. Each
            // folder's files come back as full paths, and a message without attachments gives an
            // empty array.
            return Directory.GetDirectories(MessageDir(mid)).OrderBy(d => int.Parse(Path.GetFileName(d))).SelectMany(Directory.GetFiles).ToArray();
        }

        Dictionary<string, string> MessageFields(long mid)
        {
            // Each line is split at its first ": ", so a subject containing ": " keeps it. Lines
            // without ": " are skipped.
            return File.ReadAllLines(Path.Combine(MessageDir(mid), "message.txt")).Where(l => l.Contains(": "))
                .ToDictionary(l => l.Substring(0, l.IndexOf(": ")), l => l.Substring(l.IndexOf(": ") + 2));
        }

        static XElement Longs(string name, IEnumerable<long> ids)
        {
            // Longs("IDs", {3, 7}) gives <IDs><long>3</long><long>7</long></IDs>.
            return new XElement(name, ids.Select(id => new XElement("long", id)));
        }

        static void Text(HttpListenerContext ctx, string text)
        {
            ctx.Response.ContentType = "text/plain; charset=utf-8";
            ctx.Response.Close(Encoding.UTF8.GetBytes(text), false);
        }

        /// <summary>
        /// Builds the root element with an xsi namespace declaration, followed by Data, then
        /// Success as true or false, then Message. Data is left out when null. The document is
        /// written as UTF-8 without a byte-order mark.
        /// </summary>
        static void Xml(HttpListenerContext ctx, string root, XElement data, bool success, string message)
        {
            XNamespace xsi = "http://www.w3.org/2001/XMLSchema-instance";
            XDocument doc = new XDocument(new XDeclaration("1.0", "utf-8", null), new XElement(root,
                new XAttribute(XNamespace.Xmlns + "xsi", xsi), data, new XElement("Success", success ? "true" : "false"), new XElement("Message", message)));
            using (MemoryStream ms = new MemoryStream())
            {
                using (XmlWriter w = XmlWriter.Create(ms, new XmlWriterSettings { Encoding = new UTF8Encoding(false) })) doc.Save(w);
                ctx.Response.ContentType = "text/xml; charset=utf-8";
                ctx.Response.Close(ms.ToArray(), false);
            }
        }
    }
}
