/*
 * The mail pipeline through Connect and BaseMailItem on the Outlook stand-in: mails are
 * composed, optioned from the ribbon (or the Outlook 2003 toolbar), sent and delivered as Outlook
 * does, the add-in's dialogs are answered from the test thread as a user would, and the results
 * are read from the stand-in store's files.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Ionic.Zip;
using MessageLock;
using MessageLock.Classes.Utility;
using MessageLock.Forms;
using MessageLock.Utils;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Xunit;
using Application = System.Windows.Forms.Application;

/// <summary>
/// xUnit runs the tests of one collection one at a time; this class needs that because ui and
/// Const.preferences are static and the XDG variables it sets are process-wide.
/// </summary>
[Collection("Addin")]
public class MailPipelineTests : IDisposable
{
    static readonly UiThread ui = new UiThread();
    readonly string dir = Path.Combine(Path.GetTempPath(), "pipeline-" + Guid.NewGuid().ToString("N"));
    readonly string[] files;
    ApplicationClass app;
    Connect connect;

    public MailPipelineTests()
    {
        Directory.CreateDirectory(Path.Combine(dir, "files"));
        files = new[] { Path.Combine(dir, "files", "report.txt"), Path.Combine(dir, "files", "data.bin") };
        // 23 characters a line times 2000 gives a 46,000-byte, highly repetitive text.
        File.WriteAllText(files[0], string.Concat(Enumerable.Repeat("Revenue 42, costs 17.\r\n", 2000)));
        // 50,000 bytes of i * 7919 % 251, each from 0 to 250 (i = 1 gives 138); the largest
        // product, 49,999 * 7919 = 395,942,081, stays far below int.MaxValue. The file is compared
        // byte for byte after a round trip.
        File.WriteAllBytes(files[1], Enumerable.Range(0, 50000).Select(i => (byte)(i * 7919 % 251)).ToArray());
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(dir, "config"));
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(dir, "local"));
        // The field is static and keeps the value an earlier test left unless it is reset; the
        // reset comes after the XDG variables are pointed at this test's folder.
        typeof(Paths).GetField("sDataFile", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    public void Dispose()
    {
        // The host quits, then the add-in gets OnBeginShutdown and OnDisconnection with
        // ext_dm_HostShutdown. Meanwhile this thread closes any modal form every 200 ms, posting
        // Close with BeginInvoke because forms must be closed on the thread that made them.
        Task<int> closing = ui.Begin(() =>
        {
            // app is still null when Start never got as far as creating it, and then there is
            // nothing to shut down.
            if (app == null)
                return 0;
            Array custom = new object[0];
            app.Quit();
            connect.OnBeginShutdown(ref custom);
            connect.OnDisconnection(Extensibility.ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
            return 0;
        });
        // Whatever is still open (an error box on the way out included) is closed.
        while (!closing.Wait(200))
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.Modal).ToList())
                form.BeginInvoke((Action)form.Close);
        // Cleared so that later test classes in the same process don't inherit this test's
        // folders.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
    }

    [Fact]
    public void SendCompressed_PacksTheAttachmentsIntoOnePlainZip()
    {
        Start();
        Inspector inspector = Compose("bob@example.org");
        Task<bool> sending = Send(inspector);
        // With no option toggled, the send stops at frmAskInvert; answering uxNo leads to the
        // plain zip asserted below.
        Answer<frmAskInvert>(f => Press(f, "uxNo"));
        Assert.True(Done(sending));

        string item = Single("Sent Items");
        Assert.Contains("X-EncryptedBy: MessageLock.v.", File.ReadAllText(Path.Combine(item, "item.txt")));
        using (ZipFile zip = ZipFile.Read(Single(Attachments(item), ".zip")))
        {
            // Stored names carry a prefix: "1__report.txt".Split('_') gives "1", "" and
            // "report.txt", and Last keeps the file name.
            Assert.Equal(new[] { "data.bin", "report.txt" }, zip.Entries.Select(e => e.FileName.Split('_').Last()).OrderBy(n => n));
            Assert.All(zip.Entries, e => Assert.False(e.UsesEncryption));
        }
    }

    [Fact]
    public void EncryptAttachmentsForTwoRecipients_SendsOneMailEachWithItsOwnStoredPassword()
    {
        Start();
        Inspector inspector = Compose("bob@example.org; carol@example.org");
        Toggle(inspector, "EncryptAttachment");
        Task<bool> sending = Send(inspector);
        // btnPerRecipient leads to one prompt for each recipient. Answer takes the first visible
        // prompt, so carol's must come before bob's or the Texts asserts fail.
        Answer<frmGroupMailAsk>(f => Press(f, "btnPerRecipient"));
        Answer<frmOutboundPasswordLight>(f => { Assert.Contains("carol@example.org", Texts(f)); f.Controls["uxPassword"].Text = "pw-carol"; Press(f, "uxOk"); });
        Answer<frmOutboundPasswordLight>(f => { Assert.Contains("bob@example.org", Texts(f)); f.Controls["uxPassword"].Text = "pw-bob"; Press(f, "uxOk"); });
        Assert.True(Done(sending));

        List<string> sent = Items("Sent Items");
        // The second line of each item.txt is its To header, so each sent mail has exactly one
        // recipient.
        Assert.Equal(new[] { "To: bob@example.org", "To: carol@example.org" }, sent.Select(i => File.ReadAllLines(Path.Combine(i, "item.txt"))[1]).OrderBy(s => s));
        // No method was picked in either prompt, and both archives come out as WinZip AES-256.
        foreach (string item in sent)
            using (ZipFile zip = ZipFile.Read(Single(Attachments(item), ".zip")))
                Assert.All(zip.Entries, e => Assert.Equal(EncryptionAlgorithm.WinZipAes256, e.Encryption));
        // The typed passwords are stored per address in the OutboundPassword column.
        Assert.Equal("pw-bob", ui.Run(() => (string)Const.preferences.EmailPasswords.EmailPasswords.Rows.Find("bob@example.org")["OutboundPassword"]));
        Assert.Equal("pw-carol", ui.Run(() => (string)Const.preferences.EmailPasswords.EmailPasswords.Rows.Find("carol@example.org")["OutboundPassword"]));
    }

    [Theory]
    [InlineData("MSG", ".msg")]
    [InlineData("PDF", ".pdf")]
    [InlineData("MHT", ".mht")]
    public void EncryptMessage_ReplacesTheBodyAndSendsBodyInfoAndAttachmentsInOneEncryptedArchive(string type, string extension)
    {
        Start();
        string item = SendEncryptedMessage(type);

        Assert.DoesNotContain("Secret words", File.ReadAllText(Path.Combine(item, "body.html")));
        using (ZipFile zip = ZipFile.Read(Single(Attachments(item), ".zip")))
        {
            // Three entries: the message as secure-message-* in the chosen format,
            // MessageLockInfo.txt, and an inner .zip.
            Assert.Equal(3, zip.Count);
            Assert.Single(zip.Entries, e => e.FileName.StartsWith("secure-message-") && e.FileName.EndsWith(extension));
            Assert.Single(zip.Entries, e => e.FileName == "MessageLockInfo.txt");
            Assert.Single(zip.Entries, e => e.FileName.EndsWith(".zip"));
            Assert.All(zip.Entries, e => Assert.True(e.UsesEncryption));
        }
    }

    [Fact]
    public void ExcludedRecipient_IsSentUnchanged()
    {
        Start();
        ui.Run(() =>
        {
            // Restrictions are switched on and bob is added to ExcludedEmails with "partner" as
            // the row's second value; returning the row gives Run a result.
            Const.preferences.UseEmailAddressRestrictions = true;
            return Const.preferences.ExcludedEmails.ExcludedEmails.Rows.Add("bob@example.org", "partner");
        });
        Inspector inspector = Compose("bob@example.org");
        Toggle(inspector, "EncryptAttachment");
        // No Answer call here: any dialog would hold the send until Done's 60-second limit fails
        // the test.
        Assert.True(Done(Send(inspector)));

        string item = Single("Sent Items");
        Assert.Equal(new[] { "data.bin", "report.txt" }, Attachments(item).Select(Path.GetFileName).OrderBy(n => n));
        Assert.DoesNotContain("X-EncryptedBy", File.ReadAllText(Path.Combine(item, "item.txt")));
    }

    [Fact]
    public void ReceivedEncryptedMessage_IsDecryptedWithTheSendersPassword()
    {
        Start();
        string sent = SendEncryptedMessage("MSG");
        Task<MailItem> delivering = ui.Begin(() => app.Deliver(app.FindItem(Path.GetFileName(sent))));
        Answer<frmInboundPasswordLight>(f => { Assert.Contains("alice@example.org", Texts(f)); f.Controls["uxPassword"].Text = "pw-bob"; Press(f, "uxOk"); });
        Assert.True(Done(delivering));

        string item = Single("Inbox");
        Assert.Contains("Secret words", File.ReadAllText(Path.Combine(item, "body.html")));
        Assert.Equal(new[] { "data.bin", "report.txt" }, Attachments(item).Select(Path.GetFileName).OrderBy(n => n));
        // data.bin comes back byte for byte.
        Assert.Equal(File.ReadAllBytes(files[1]), File.ReadAllBytes(Path.Combine(item, "attachments", "data.bin")));
    }

    [Fact]
    public void CancelAtInvalidPassword_LeavesTheReceivedMailAsItWasWithNoSecondPrompt()
    {
        Start();
        string sent = SendEncryptedMessage("MSG");
        Task<MailItem> delivering = ui.Begin(() => app.Deliver(app.FindItem(Path.GetFileName(sent))));
        Answer<frmInboundPasswordLight>(f => { f.Controls["uxPassword"].Text = "wrong"; Press(f, "uxOk"); });
        // The match picks the retry prompt by its invalid-password title, so the first prompt,
        // which has the same type, is not answered twice.
        Answer<frmInboundPasswordLight>(f => Press(f, "uxCancel"), f => f.Text == MessageLock.Resources.strInvalidPassword);
        Assert.True(Done(delivering));

        string item = Single("Inbox");
        // Body and archive match the sent item's byte for byte.
        Assert.Equal(File.ReadAllText(Path.Combine(sent, "body.html")), File.ReadAllText(Path.Combine(item, "body.html")));
        Assert.Equal(File.ReadAllBytes(Single(Attachments(sent), ".zip")), File.ReadAllBytes(Single(Attachments(item), ".zip")));
    }

    [Theory]
    [InlineData(EncryptionMethods.AES256)]
    [InlineData(EncryptionMethods.MessageLockAES)]
    public void ZipViewer_ListsTheArchiveAndExtractsItInTheMail(EncryptionMethods method)
    {
        Start();
        // With decryption and extraction on delivery both off, the received mails keep their
        // archive for the viewer.
        ui.Run(() => Const.preferences.DecryptMessages = Const.preferences.ExtractAttachments = false);
        Inspector inspector = Compose("bob@example.org");
        Toggle(inspector, "EncryptAttachment");
        Task<bool> sending = Send(inspector);
        Answer<frmOutboundPasswordLight>(f => { f.Controls["uxPassword"].Text = "pw-bob"; ((ComboBox)f.Controls["uxMethod"]).SelectedItem = method; Press(f, "uxOk"); });
        Assert.True(Done(sending));
        string sent = Single("Sent Items");
        ui.Run(() => app.Deliver(app.FindItem(Path.GetFileName(sent))));
        // Delivered twice: Items orders the copies by folder name, and the first is listed, the
        // second extracted.
        ui.Run(() => app.Deliver(app.FindItem(Path.GetFileName(sent))));
        List<string> inbox = Items("Inbox");

        // A MessageLock layer (.aes) is decrypted to be listed, so its password is asked for there.
        bool layered = method == EncryptionMethods.MessageLockAES;
        Task viewing = OpenViewer(inbox[0]);
        // In the plain AES-256 case zip entry names are not encrypted, so the archive lists
        // without a prompt.
        if (layered)
            Answer<frmInboundPasswordLight>(f => { f.Controls["uxPassword"].Text = "pw-bob"; Press(f, "uxOk"); });
        Answer<Form>(f =>
        {
            // The viewer shows each name with a numbered prefix.
            Assert.Equal(new[] { "1__report.txt", "2__data.bin" }, f.Controls.Find("listView1", true).Cast<ListView>().Single().Items.Cast<ListViewItem>().Select(i => i.Text).OrderBy(n => n));
            f.Close();
        }, f => f.Name == "frmZipViewer" && f.Text.StartsWith("MessageLock Viewer"));
        Assert.True(Done(viewing));

        // Extract In Email: the archive attachment is replaced by its files.
        viewing = OpenViewer(inbox[1]);
        Answer<Form>(f => Click(f, "toolStripButtonEmail"), f => f.Name == "frmZipViewer");
        // The layered case was asked while the first copy was listed and is not asked again; the
        // plain AES-256 case is asked now, when the files are taken out.
        if (!layered)
            Answer<frmInboundPasswordLight>(f => { f.Controls["uxPassword"].Text = "pw-bob"; Press(f, "uxOk"); });
        Assert.True(Done(viewing));
        Assert.Equal(new[] { "data.bin", "report.txt" }, Attachments(inbox[1]).Select(Path.GetFileName).OrderBy(n => n));

        // A stored password that doesn't open the layer leaves nothing to list, and no error box.
        if (!layered)
            return;
        // Every stored inbound password is overwritten with "wrong".
        ui.Run(() => { foreach (System.Data.DataRow row in Const.preferences.EmailPasswords.EmailPasswords.Rows) row["InboundPassword"] = "wrong"; return 0; });
        viewing = OpenViewer(inbox[0]);
        // Answer would fail the test on a frmErrorLight shown instead of the viewer.
        Answer<Form>(f => { Assert.Empty(f.Controls.Find("listView1", true).Cast<ListView>().Single().Items); f.Close(); },
            f => f.Name == "frmZipViewer" && f.Text.StartsWith("MessageLock Viewer"));
        Assert.True(Done(viewing));
    }

    [Fact]
    public void ZipViewer_SaveToDiskKeepsAnInnerArchiveThatDoesNotOpenAndSavesTheRest()
    {
        Start();
        ui.Run(() => Const.preferences.DecryptMessages = Const.preferences.ExtractAttachments = false);
        string layer = Path.Combine(dir, "files", "old.zip.aes");
        // A text file named like a MessageLock layer, which no password opens.
        File.WriteAllText(layer, "made with another password");
        Inspector inspector = Compose("bob@example.org", new[] { files[0], layer });
        Toggle(inspector, "EncryptAttachment");
        Task<bool> sending = Send(inspector);
        Answer<frmOutboundPasswordLight>(f => { f.Controls["uxPassword"].Text = "pw-bob"; Press(f, "uxOk"); });
        Assert.True(Done(sending));
        ui.Run(() => app.Deliver(app.FindItem(Path.GetFileName(Single("Sent Items")))));

        string target = Directory.CreateDirectory(Path.Combine(dir, "saved")).FullName;
        Task viewing = OpenViewer(Single("Inbox"));
        Answer<Form>(f => Click(f, "btnExtern"), f => f.Name == "frmZipViewer" && f.Text.StartsWith("MessageLock Viewer"));
        // The folder dialog is the form that holds a TreeView; the target is selected in it and
        // its accept button pressed.
        Answer<Form>(f => { Program.SelectFolder(f.Controls.OfType<TreeView>().Single().Nodes, target); f.AcceptButton.PerformClick(); }, f => f.Controls.OfType<TreeView>().Any());
        // The password for the received archive is asked after the folder is chosen.
        Answer<frmInboundPasswordLight>(f => { f.Controls["uxPassword"].Text = "pw-bob"; Press(f, "uxOk"); });
        Assert.True(Done(viewing));
        // report.txt is saved, and old.zip.aes is saved as a file rather than opened, both with
        // their numbered prefix.
        Assert.Equal(new[] { "1__report.txt", "2__old.zip.aes" }, Directory.GetFiles(target).Select(Path.GetFileName).OrderBy(n => n));
    }

    [Fact]
    public void AlreadyProcessedItem_CarryingXEncryptedBy_IsSentUnchanged()
    {
        Start();
        Inspector inspector = Compose("bob@example.org");
        // With the marker already set, no dialog comes and the attachments go out as they are.
        ui.Run(() => ((MailItem)inspector.CurrentItem).Properties["X-EncryptedBy"] = "MessageLock.v.1.0.0.0");
        Assert.True(Done(Send(inspector)));

        Assert.Equal(new[] { "data.bin", "report.txt" }, Attachments(Single("Sent Items")).Select(Path.GetFileName).OrderBy(n => n));
    }

    [Fact]
    public void CancelledPasswordPrompt_CancelsTheSendAndLeavesTheMailAsItWas()
    {
        Start();
        Inspector inspector = Compose("bob@example.org");
        Toggle(inspector, "EncryptAttachment");
        Task<bool> sending = Send(inspector);
        Answer<frmOutboundPasswordLight>(f => Press(f, "uxCancel"));
        // Done hands back SendItem's false: the send was cancelled.
        Assert.False(Done(sending));

        Assert.Empty(Items("Sent Items"));
        // The attachment names are read from the still-open item.
        Assert.Equal(new[] { "data.bin", "report.txt" }, ui.Run(() => ((MailItem)inspector.CurrentItem).Attachments.Cast<Attachment>().Select(a => a.FileName).OrderBy(n => n).ToArray()));
    }

    /// <summary>
    /// A handler that sets Cancel on an item's Open or ReplyAll event cancels it in Outlook: the
    /// item's window is not shown, and the reply to all goes no further.
    /// </summary>
    [Fact]
    public void ItemEvents_CancelSetByAHandlerOnOpenOrReplyAll_ReachesOutlook()
    {
        Start();
        Inspector inspector = Compose("bob@example.org");
        MailItem item = ui.Run(() => (MailItem)inspector.CurrentItem);
        ui.Run(() =>
        {
            inspector.Close(OlInspectorClose.olSave);
            var events = (ManagedOffice.ItemEvents)ManagedOffice.COMWrapper.Wrap(item, typeof(ManagedOffice.ItemEvents));
            events.ItemOpen += (ref bool cancel) => cancel = true;
            events.ItemReplyAll += (object response, ref bool cancel) => cancel = true;
            return 0;
        });

        // A null from OpenItem means the open was cancelled.
        Assert.Null(ui.Run(() => app.OpenItem(item)));
        // Element 1 of the arguments handed back is the cancel flag, passed in as false, read
        // after the handlers ran.
        Assert.True(ui.Run(() => (bool)item.RaiseComEvent(MailItem.EventsIID, 0xf467, app.CreateItem(OlItemType.olMailItem), false)[1]));
    }

    /// <summary>
    /// Outlook 2003: the compose window's MessageLock toolbar. Building it shows no error box (an
    /// error box, modal, keeps the action from finishing), and a second click switches the option
    /// off again.
    /// </summary>
    [Fact]
    public void Toolbar_EncryptMessageClickOnOutlook2003_SetsTheItemsOption()
    {
        Start("11.0");
        // ComposeMail is called directly instead of Compose, since there is no ribbon whose
        // toggles could be read.
        Task<Inspector> composing = ui.Begin(() => app.ComposeMail(new[] { "bob@example.org" }, "Quarterly figures", "Secret words", files));
        Done(composing);
        Inspector inspector = composing.Result;

        // Single also fails if the MessageLock bars hold the button more than once.
        CommandBarButton button = ui.Run(() => inspector.CommandBars.Cast<CommandBar>().Where(b => b.Name.StartsWith("MessageLock"))
            .SelectMany(b => b.Controls.Cast<CommandBarControl>()).OfType<CommandBarButton>().Single(b => b.Caption == "Encrypt Message"));
        // Begin and Done instead of Run: if the click shows a modal error box, Done fails after 60
        // seconds and lists the open forms.
        Done(ui.Begin(() => { button.Execute(); return 0; }));

        BaseMailItem item = ui.Run(() => Context.FindInspectorByComHandler(inspector).mailItem);
        Assert.True(item.EncryptMessageP);
        Assert.False(item.CompressAttachmentsP);

        // A second click switches EncryptMessageP back off.
        Done(ui.Begin(() => { button.Execute(); return 0; }));
        Assert.False(item.EncryptMessageP);
    }

    /// <summary>
    /// Outlook 2003 toolbar: CancelDefault set by one click handler comes back to Office, which
    /// hands it on to the next handler, as the button's default action is cancelled.
    /// </summary>
    [Fact]
    public void Toolbar_CancelDefaultSetByAClickHandler_ReachesOffice()
    {
        Start("11.0");
        Task<Inspector> composing = ui.Begin(() => app.ComposeMail(new[] { "bob@example.org" }, "Quarterly figures", "Secret words", files));
        Done(composing);
        CommandBarButton button = ui.Run(() => composing.Result.CommandBars.Cast<CommandBar>().Where(b => b.Name.StartsWith("MessageLock"))
            .SelectMany(b => b.Controls.Cast<CommandBarControl>()).OfType<CommandBarButton>().Single(b => b.Caption == "Encrypt Message"));
        bool seen = false;
        // Two wrappers of the same button each add a handler: the first sets cancel, and the
        // second records the value it receives, so seen is true only if the first value was
        // carried on.
        ui.Run(() =>
        {
            ((ManagedOffice.ICommandBarButtonEvents)ManagedOffice.COMWrapper.Wrap(button, typeof(ManagedOffice.ICommandBarButtonEvents))).Click += (object ctrl, ref bool cancel) => cancel = true;
            ((ManagedOffice.ICommandBarButtonEvents)ManagedOffice.COMWrapper.Wrap(button, typeof(ManagedOffice.ICommandBarButtonEvents))).Click += (object ctrl, ref bool cancel) => seen = cancel;
            return 0;
        });
        Done(ui.Begin(() => { button.Execute(); return 0; }));

        Assert.True(seen);
    }

    void Start(string version = "15.0")
    {
        // The user's database first (its first-run question answered), then Outlook loads the
        // add-in; the trial reminder it shows closes after its countdown.
        Task<int> creating = ui.Begin(() => { DB.CreateUserDatabase(); return 0; });
        // Answered here while the Task from Begin is still pending, since the first-run form is
        // modal.
        Answer<frmFirstRun>(f => f.AcceptButton.PerformClick());
        Done(creating);
        Done(ui.Begin(() =>
        {
            app = new ApplicationClass(Path.Combine(dir, "store"), version);
            app.CurrentUserName = "Alice";
            app.CurrentUserAddress = "alice@example.org";
            connect = new Connect();
            connect.Settings.ConfigureLater = true;
            Array custom = new object[0];
            // OnConnection, then OnStartupComplete, the order a host uses at startup.
            connect.OnConnection(app, Extensibility.ext_ConnectMode.ext_cm_Startup, null, ref custom);
            connect.OnStartupComplete(ref custom);
            return 0;
        }));
        // Not required and limited to 8 seconds: nothing is done to the reminder if it appears,
        // and the loop below waits up to 30 seconds for it to close itself.
        Answer<frmTrialTimer>(f => { }, null, 8000, false);
        Stopwatch watch = Stopwatch.StartNew();
        while (Application.OpenForms.OfType<frmTrialTimer>().Any(f => f.Visible) && watch.ElapsedMilliseconds < 30000)
            Thread.Sleep(200);
    }

    /// <summary>
    /// A new mail in its window; the window's ribbon reads its toggles, as Office does.
    /// </summary>
    Inspector Compose(string to, string[] attachments = null)
    {
        return ui.Run(() =>
        {
            Inspector inspector = app.ComposeMail(to.Split(';'), "Quarterly figures", "Secret words", attachments ?? files);
            foreach (string id in new[] { "CompressAttachment", "EncryptAttachment", "EncryptMessage" })
                connect.GetRibbonTogglePressed(new RibbonControl(id, inspector));
            return inspector;
        });
    }

    void Toggle(Inspector inspector, string id)
    {
        // The action returns 0 only so that it has a result to hand back, as other actions here
        // do.
        ui.Run(() => { connect.OnRibbonToggleAction(new RibbonControl(id, inspector), true); return 0; });
    }

    Task<bool> Send(Inspector inspector)
    {
        // The task's bool is SendItem's result, which the tests read as false when the send was
        // cancelled.
        return ui.Begin(() => app.SendItem(inspector));
    }

    string SendEncryptedMessage(string type)
    {
        Inspector inspector = Compose("bob@example.org");
        Toggle(inspector, "EncryptMessage");
        Task<bool> sending = Send(inspector);
        Answer<frmOutboundPasswordLight>(f =>
        {
            // type ("MSG", "PDF" or "MHT") is then parsed to MessageType and chosen in
            // uxMessageType.
            f.Controls["uxPassword"].Text = "pw-bob";
            ((ComboBox)f.Controls["uxMessageType"]).SelectedItem = Enum.Parse(typeof(MessageType), type);
            Press(f, "uxOk");
        });
        Assert.True(Done(sending));
        return Single("Sent Items");
    }

    /// <summary>
    /// Opens the received mail and clicks the ribbon's Zip Viewer button; done when the viewer
    /// has closed.
    /// </summary>
    Task OpenViewer(string item)
    {
        return ui.Begin(() =>
        {
            Inspector inspector = app.OpenItem(app.FindItem(Path.GetFileName(item)));
            connect.OnRibbonAction(new RibbonControl("ZipViewerButton", inspector));
            return 0;
        });
    }

    List<string> Items(string folder)
    {
        // Each item is a folder inside the store folder; ordering by path gives callers a fixed
        // order to index.
        return Directory.GetDirectories(Path.Combine(dir, "store", folder)).OrderBy(d => d).ToList();
    }

    string Single(string folder)
    {
        return Items(folder).Single();
    }

    static string[] Attachments(string item)
    {
        string attachments = Path.Combine(item, "attachments");
        // An item without an attachments folder gives an empty array.
        return Directory.Exists(attachments) ? Directory.GetFiles(attachments) : new string[0];
    }

    static string Single(string[] paths, string extension)
    {
        // Single fails the test when no path, or more than one, ends with the extension.
        return paths.Single(p => p.EndsWith(extension));
    }

    static string Texts(Control c)
    {
        // Recursive: the control's text followed by that of every nested control, so the addresses
        // in a dialog's labels and an error box's message are included.
        return c.Text + " " + string.Join(" ", c.Controls.Cast<Control>().Select(Texts));
    }

    /// <summary>
    /// Find with true also searches nested containers, and Single fails on a missing or repeated
    /// name.
    /// </summary>
    static void Press(Form f, string button)
    {
        ((Button)f.Controls.Find(button, true).Single()).PerformClick();
    }

    /// <summary>
    /// Clicks a toolbar button of the form; posted, since the click opens a dialog of its own.
    /// </summary>
    static void Click(Form f, string button)
    {
        ToolStripItem item = ((ToolStrip)f.Controls.Find("toolStrip1", true).Single()).Items[button];
        f.BeginInvoke((Action)item.PerformClick);
    }

    static bool Done<T>(Task<T> task)
    {
        Done((Task)task);
        // T is unconstrained, so the result is boxed before the cast: a bool result comes back as
        // it is, and any other result gives true.
        return task.Result is bool ? (bool)(object)task.Result : true;
    }

    static bool Done(Task task)
    {
        // After sixty seconds, each visible form's type and texts are read on its own thread
        // through Invoke and put in the failure message.
        if (!task.Wait(60000))
            Assert.Fail("the host action did not finish; open: " + string.Join(" | ", Application.OpenForms.Cast<Form>().Where(f => f.Visible)
                .Select(f => (string)f.Invoke((Func<string>)(() => f.GetType().Name + ": " + Texts(f))))));
        // Returns true so that callers can wrap the call in Assert.True.
        return true;
    }

    /// <summary>
    /// Waits for the dialog and acts on it on its own thread; an error box shown instead fails
    /// the test with its text.
    /// </summary>
    static void Answer<T>(Action<T> act, Func<T, bool> match = null, int timeout = 30000, bool required = true) where T : Form
    {
        T found = null;
        Form error = null;
        Stopwatch watch = Stopwatch.StartNew();
        while (found == null && error == null && watch.ElapsedMilliseconds < timeout)
        {
            try
            {
                // OpenForms is read from the test thread while other threads change it; the
                // resulting InvalidOperationException is ignored and the scan runs again 100 ms
                // later. When T is frmTrialTimer itself, the reminder is found instead of waited
                // out.
                List<Form> open = Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList();
                // The trial reminder, modal over whatever is open when it comes, is waited out.
                found = open.Any(f => f is frmTrialTimer && !(f is T)) ? null : open.OfType<T>().FirstOrDefault(f => match == null || match(f));
                // An error box counts only when the dialog sought was not found.
                error = found == null ? open.FirstOrDefault(f => f.Name == "frmErrorLight") : null;
            }
            catch (InvalidOperationException) { }
            Thread.Sleep(100);
        }
        if (error != null)
            Assert.Fail((string)error.Invoke((Func<string>)(() => Texts(error))));
        // With required false, a dialog that never came is not a failure.
        Assert.True(found != null || !required, "no " + typeof(T).Name + " dialog");
        // Invoke runs the action on the form's thread and returns when it is done.
        if (found != null)
            found.Invoke((Action)(() => act(found)));
    }
}
