/*
 * The example host: plays Outlook for the MessageLock add-in. It creates the Outlook stand-in over a
 * store folder, loads the add-in as Outlook does (Connect, OnConnection, OnStartupComplete), serves
 * its ribbon (GetCustomUI per ribbon id, then the callbacks the XML names, with the window as the
 * control's Context) and runs the WinForms message loop. Host actions are read from standard input,
 * one per line, and run on the UI thread; while an action waits in a modal dialog the next lines are
 * read, so "press" and "set" can answer the dialog.
 *
 *   mono Example.exe <store folder> [Outlook version, default 15.0]
 *   compose to=a@x.org;b@y.org subject=Hi body=Some text attach=/p/a.txt;/p/b.txt
 *   click <control id or toolbar caption>      toggle <control id> on|off
 *   send                                       deliver <sent item folder or .msg file>
 *   open <Inbox index or EntryID>              list <folder name>
 *   press <button text>                        set <control name>=<value> (on/off for boxes, a tab's index)
 *   wait <ms>                                  quit
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using MessageLock;
using MessageLock.Classes.GUI;
using Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;

public static class Program
{
    static Outlook.ApplicationClass app;
    static Connect addin;
    static Form window;
    static Outlook.Inspector current;
    static readonly Dictionary<string, XElement> ribbons = new Dictionary<string, XElement>();
    static readonly object reportLock = new object();
    static Form reported;
    static string reportedTitle;
    static int refreshPending;

    [STAThread]
    static void Main(string[] args)
    {
        app = new Outlook.ApplicationClass(args.Length > 0 ? args[0] : "store", args.Length > 1 ? args[1] : "15.0");
        window = new Form { Text = "Inbox - Microsoft Outlook (example host)", Width = 640, Height = 400 };
        window.Shown += delegate
        {
            new Thread(ReadInput) { IsBackground = true }.Start();
            new Thread(() => { while (true) { Thread.Sleep(200); Report(Dialog()); } }) { IsBackground = true }.Start();
        };
        Application.Run(window);
        Environment.Exit(0);
    }

    static void ReadInput()
    {
        Do(Start);
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            Match m = Regex.Match(line.Trim(), @"^(\S+)\s*(.*)$");
            if (!m.Success || line.Trim().StartsWith("#"))
                continue;
            Console.WriteLine("> " + line.Trim());
            string verb = m.Groups[1].Value, arg = m.Groups[2].Value;
            if (verb == "wait")
                Thread.Sleep(int.Parse(arg));
            else if (verb == "press" || verb == "set")
                Answer(verb == "press", arg);
            else
                Do(() => Act(verb, arg));
        }
        Do(Quit);
    }

    /// <summary>
    /// Runs the action on the UI thread and waits until it is done or waits in a modal dialog.
    /// </summary>
    static void Do(Action action)
    {
        IAsyncResult ar = window.BeginInvoke((MethodInvoker)delegate
        {
            try { action(); }
            catch (Exception e)
            {
                Exception x = e is TargetInvocationException ? e.InnerException : e;
                Console.WriteLine("error: " + x.GetType().Name + ": " + x.Message);
            }
        });
        while (!ar.AsyncWaitHandle.WaitOne(100))
            if (Report(Dialog()))
                return;
    }

    static void Act(string verb, string arg)
    {
        switch (verb)
        {
            case "compose":
                Dictionary<string, string> fields = Regex.Matches(arg, @"(\w+)=(.*?)(?=\s+\w+=|$)").Cast<Match>()
                    .ToDictionary(x => x.Groups[1].Value, x => x.Groups[2].Value);
                Func<string, string[]> list = k => fields.ContainsKey(k) ? fields[k].Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries) : new string[0];
                current = app.ComposeMail(list("to"), fields.ContainsKey("subject") ? fields["subject"] : "", fields.ContainsKey("body") ? fields["body"] : "", list("attach"));
                Console.WriteLine("inspector: " + current.Caption);
                ShowRibbon();
                break;
            case "click":
            case "toggle":
                string[] words = arg.Split(' ');
                // The current window's ribbon first, then the explorer's.
                object context = current;
                XElement element = Find(RibbonOf(current), words[0]);
                if (element == null && current != null && (element = Find("Microsoft.Outlook.Explorer", words[0])) != null)
                    context = app.ActiveExplorer();
                if (element == null && verb == "click" && ClickToolbar(arg))
                    break;
                if (element == null)
                    throw new ArgumentException("no control " + words[0]);
                if (verb == "toggle")
                    Call((string)element.Attribute("onAction"), new RibbonControl(words[0], context), words.Length < 2 || words[1] == "on");
                else
                    Call((string)element.Attribute("onAction"), new RibbonControl(words[0], context));
                break;
            case "send":
                bool sent = app.SendItem(current);
                Console.WriteLine(sent ? "sent" : "send cancelled");
                if (sent)
                    current = null;
                break;
            case "deliver":
                // A sent item folder is read through its own store (the sender's Outlook); a folder
                // of items gives its newest.
                string path = Path.GetFullPath(arg);
                if (!File.Exists(path) && !File.Exists(Path.Combine(path, "item.txt")))
                    path = Directory.GetDirectories(path).OrderBy(Directory.GetLastWriteTime).Last();
                Outlook.MailItem item = File.Exists(path) ? app.LoadMsgFile(path)
                    : new Outlook.ApplicationClass(Path.GetDirectoryName(Path.GetDirectoryName(path))).FindItem(Path.GetFileName(path));
                Outlook.MailItem got = app.Deliver(item);
                Console.WriteLine("delivered to Inbox: " + got.EntryID + " " + got.Subject);
                break;
            case "open":
                int index;
                Outlook.Items inbox = app.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderInbox).Items;
                current = app.OpenItem((Outlook.MailItem)(int.TryParse(arg, out index) ? inbox[index] : app.FindItem(arg)));
                Console.WriteLine("inspector: " + current.Caption);
                ShowRibbon();
                break;
            case "list":
                int i = 1;
                foreach (Outlook.MailItem mi in app.Session.DefaultStore.GetRootFolder().Folders.Find(arg).Items)
                    Console.WriteLine("{0}. {1} from {2} to {3}: {4} [{5}]{6}", i++, mi.EntryID, mi.SenderEmailAddress, mi.To, mi.Subject,
                        string.Join(", ", mi.Attachments.Cast<Outlook.Attachment>().Select(x => x.FileName)), mi.UnRead ? " unread" : "");
                break;
            default:
                Console.WriteLine("unknown action: " + verb);
                break;
        }
    }

    static void Start()
    {
        // What the installer does: it records the add-in's folder (where Help looks for its file).
        Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Software\Zaltenor, LLC\MessageLock").SetValue("Path", AppDomain.CurrentDomain.BaseDirectory);
        Array custom = new object[0];
        addin = new Connect();
        addin.OnConnection(app, Extensibility.ext_ConnectMode.ext_cm_Startup, null, ref custom);
        addin.OnStartupComplete(ref custom);
        Console.WriteLine("Outlook " + app.Version + " started, add-in loaded");
        // Inspectors have a ribbon from Outlook 2007 (12), the explorer from Outlook 2010 (14).
        int major = int.Parse(app.Version.Split('.')[0]);
        foreach (string id in new[] { "Microsoft.Outlook.Explorer", "Microsoft.Outlook.Mail.Compose", "Microsoft.Outlook.Mail.Read" })
        {
            string xml = major < (id.EndsWith("Explorer") ? 14 : 12) ? "" : addin.GetCustomUI(id);
            if (xml == "")
                continue;
            XElement ui = XElement.Parse(xml);
            ribbons[id] = ui;
            Call((string)ui.Attribute("onLoad"), new RibbonUI());
            foreach (string image in ui.Descendants().Select(e => (string)e.Attribute("image")).Where(s => s != null).Distinct())
                Call((string)ui.Attribute("loadImage"), image);
        }
        ShowRibbon();
    }

    static void Quit()
    {
        Array custom = new object[0];
        app.Quit();
        addin.OnBeginShutdown(ref custom);
        addin.OnDisconnection(Extensibility.ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
        Console.WriteLine("add-in unloaded, Outlook closed");
        // Application.Exit alone may be used up by a nested modal loop.
        Environment.Exit(0);
    }

    static string RibbonOf(Outlook.Inspector inspector)
    {
        return inspector == null ? "Microsoft.Outlook.Explorer"
            : ((Outlook.MailItem)inspector.CurrentItem).Sent ? "Microsoft.Outlook.Mail.Read" : "Microsoft.Outlook.Mail.Compose";
    }

    static XElement Find(string ribbonId, string id)
    {
        return ribbons.ContainsKey(ribbonId) ? ribbons[ribbonId].Descendants().FirstOrDefault(e => (string)e.Attribute("id") == id) : null;
    }

    static IRibbonControl Control(string id)
    {
        return new RibbonControl(id, current != null ? (object)current : app.ActiveExplorer());
    }

    /// <summary>
    /// Asks the callbacks for the state of every control of the current window's ribbon.
    /// </summary>
    static void ShowRibbon()
    {
        string ribbonId = RibbonOf(current);
        if (!ribbons.ContainsKey(ribbonId))
            return;
        List<string> states = new List<string>();
        foreach (XElement e in ribbons[ribbonId].Descendants().Where(x => x.Attribute("id") != null && (x.Attribute("onAction") != null)))
        {
            string id = (string)e.Attribute("id");
            bool visible = e.Attribute("getVisible") == null || (bool)Call((string)e.Attribute("getVisible"), Control(id));
            string state = e.Attribute("getPressed") == null ? "" : (bool)Call((string)e.Attribute("getPressed"), Control(id)) ? "=on" : "=off";
            states.Add(visible ? id + state : "(" + id + " hidden)");
        }
        Console.WriteLine("ribbon " + ribbonId + ": " + string.Join(" ", states));
    }

    static object Call(string callback, params object[] args)
    {
        return typeof(Connect).GetMethod(callback).Invoke(addin, args);
    }

    /// <summary>
    /// Outlook 2003 and the explorer menu: the current window's command bar button with that
    /// caption or tag.
    /// </summary>
    static bool ClickToolbar(string caption)
    {
        CommandBars bars = current != null ? current.CommandBars : app.ActiveExplorer().CommandBars;
        CommandBarButton button = bars.Cast<CommandBar>().SelectMany(b => Controls(b.Controls))
            .OfType<CommandBarButton>().FirstOrDefault(b => b.Caption == caption || b.Tag == caption);
        if (button != null)
            button.Execute();
        return button != null;
    }

    static IEnumerable<CommandBarControl> Controls(CommandBarControls controls)
    {
        return controls.Cast<CommandBarControl>().SelectMany(c => c is CommandBarPopup ? Controls(((CommandBarPopup)c).Controls) : new[] { c });
    }

    /// <summary>
    /// The open modal dialog, on whichever thread shows it.
    /// </summary>
    static Form Dialog()
    {
        try { return Application.OpenForms.Cast<Form>().LastOrDefault(f => f != window && f.Visible && f.Modal); }
        catch (InvalidOperationException) { return null; }
    }

    /// <summary>
    /// Prints a dialog once, and again when its title has changed: its title, texts, fields
    /// (name=value) and buttons.
    /// </summary>
    static bool Report(Form dialog)
    {
        lock (reportLock)
        {
            if (dialog != null)
                dialog.Invoke((MethodInvoker)delegate
                {
                    if (dialog == reported && dialog.Text == reportedTitle)
                        return;
                    List<Control> all = All(dialog).Where(c => c.Visible).ToList();
                    // Mono's message box draws its text itself.
                    FieldInfo box = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    Console.WriteLine("dialog \"{0}\": {1} | fields: {2} | buttons: {3}", dialog.Text,
                        box != null ? box.GetValue(dialog) : string.Join(" ", all.OfType<Label>().Select(c => c.Text)),
                        string.Join(" ", all.Where(c => c is TextBoxBase || c is ComboBox || c is CheckBox || c is RadioButton || c is ListView || c is TreeView)
                            .Select(c => (c.Name != "" ? c.Name : c.GetType().Name) + "=" + Value(c))),
                        string.Join(" ", all.OfType<Button>().Select(c => "[" + c.Text.Replace("&", "") + "]")
                            .Concat(ToolItems(dialog).Select(t => "[" + t.Text + "]"))));
                    // The same form shown again is reported again.
                    if (dialog != reported)
                        dialog.VisibleChanged += delegate { if (!dialog.Visible) Interlocked.CompareExchange(ref reported, null, dialog); };
                    reportedTitle = dialog.Text;
                });
            reported = dialog;
            return dialog != null;
        }
    }

    /// <summary>
    /// press: clicks the button with that text (later, so a box it opens doesn't hold up the input)
    /// and returns once the dialog has closed or another has opened over it; set: fills the field
    /// with that name. The dialog is printed first if it hasn't been.
    /// </summary>
    static void Answer(bool press, string arg)
    {
        Form dialog = null;
        for (int i = 0; i < 100 && (dialog = Dialog()) == null; i++)
            Thread.Sleep(100);
        if (dialog == null)
        {
            Console.WriteLine("no dialog open");
            return;
        }
        Report(dialog);
        string[] kv = arg.Split(new[] { '=' }, 2);
        dialog.Invoke((MethodInvoker)delegate
        {
            Control c = All(dialog).FirstOrDefault(x => press ? x is Button && x.Text.Replace("&", "") == arg : x.Name == kv[0] || x.GetType().Name == kv[0]);
            ToolStripItem tool = ToolItems(dialog).FirstOrDefault(x => x.Text == arg);
            if (c == null && press && tool != null)
                dialog.BeginInvoke((MethodInvoker)tool.PerformClick);
            else if (c == null)
                Console.WriteLine("no such control: " + arg);
            else if (press)
                dialog.BeginInvoke((MethodInvoker)((Button)c).PerformClick);
            else if (c is CheckBox)
                ((CheckBox)c).Checked = kv[1] == "on";
            else if (c is RadioButton)
                ((RadioButton)c).Checked = kv[1] == "on";
            else if (c is TreeView)
                SelectFolder(((TreeView)c).Nodes, kv[1]);
            else if (c is TabControl)
                ((TabControl)c).SelectedIndex = int.Parse(kv[1]);
            else
                c.Text = kv[1];
        });
        for (int i = 0; press && i < 100 && Dialog() == dialog; i++)
            Thread.Sleep(100);
    }

    /// <summary>
    /// A field's value as the dialog report shows it: on/off for boxes, the list's items, the
    /// selected folder of a folder tree, else the text.
    /// </summary>
    static object Value(Control c)
    {
        if (c is CheckBox)
            return ((CheckBox)c).Checked ? "on" : "off";
        if (c is RadioButton)
            return ((RadioButton)c).Checked ? "on" : "off";
        if (c is ListView)
            return string.Join(";", ((ListView)c).Items.Cast<ListViewItem>().Select(i => i.Text));
        if (c is TreeView)
            return (((TreeView)c).SelectedNode ?? new TreeNode()).Tag;
        return c.Text;
    }

    static IEnumerable<ToolStripItem> ToolItems(Control dialog)
    {
        return All(dialog).OfType<ToolStrip>().SelectMany(t => t.Items.Cast<ToolStripItem>());
    }

    /// <summary>
    /// The folder browser's tree: Mono tags its nodes with their paths (the roots Desktop:// and
    /// MyComputer://); expands the nodes on the way and selects the folder.
    /// </summary>
    public static bool SelectFolder(TreeNodeCollection nodes, string path)
    {
        foreach (TreeNode n in nodes)
        {
            string tag = n.Tag as string ?? "";
            if (tag == path)
                n.TreeView.SelectedNode = n;
            else if (tag == "Desktop://" || tag == "MyComputer://" || tag != "" && path.StartsWith(tag.TrimEnd('/') + "/"))
                n.Expand();
            else
                continue;
            if (tag == path || SelectFolder(n.Nodes, path))
                return true;
        }
        return false;
    }

    static IEnumerable<Control> All(Control parent)
    {
        return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
    }

    /// <summary>
    /// The ribbon handle given to onLoad: Invalidate makes the host ask the callbacks again, later,
    /// as Office does.
    /// </summary>
    class RibbonUI : IRibbonUI
    {
        public void Invalidate()
        {
            if (Interlocked.Exchange(ref refreshPending, 1) == 0)
                window.BeginInvoke((MethodInvoker)delegate { refreshPending = 0; ShowRibbon(); });
        }

        public void InvalidateControl(string ControlID)
        {
            Invalidate();
        }
    }

    class RibbonControl : IRibbonControl
    {
        public RibbonControl(string id, object context)
        {
            Id = id;
            Context = context;
        }

        public string Id { get; private set; }
        public object Context { get; private set; }
        public string Tag { get { return ""; } }
    }
}
