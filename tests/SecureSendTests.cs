/*
 * Secure send and receive through the service, and the login to it, against the stand-in server, started
 * in-process on a free port. The add-in runs on one thread with a message loop, as in Outlook; dialogs are
 * answered from the test thread as a user would.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MessageLock;
using Microsoft.Office.Interop.Outlook;
using WelneVik.GUI;
using WelneVik.Impl;
using Xunit;
using Application = System.Windows.Forms.Application;

/// <summary>
/// Each test gets its own instance, so the constructor and Dispose run around every test, while the
/// static UI thread is shared by all of them. The "Addin" collection is also used by StartTests,
/// and tests in one collection never run at the same time.
/// </summary>
[Collection("Addin")]
public class SecureSendTests : IDisposable
{
    /// <summary>
    /// This is the one thread with a message loop on which every add-in in these tests is created
    /// and runs. Its forms must be touched through Invoke, Post or Run.
    /// </summary>
    static readonly UiThread ui = new UiThread();
    /// <summary>
    /// A fresh folder per test, so the files, stores and server data of one test are never seen by
    /// another.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "securesend-" + Guid.NewGuid().ToString("N"));
    readonly Server.SecureSendServer server;
    /// <summary>
    /// These are the applications started in this test. Send always composes through the last one,
    /// so after a second StartAddin it is the newer user who sends.
    /// </summary>
    readonly List<ApplicationClass> apps = new List<ApplicationClass>();

    public SecureSendTests()
    {
        Directory.CreateDirectory(dir);
        // Carol's password holds +, & and %, which the logon test uses to check that a password
        // with such characters still reaches the server and is accepted. Alice's line carries the
        // phrase that she later types into the inbox passphrase dialog.
        File.WriteAllLines(Path.Combine(dir, "accounts.txt"), new[] {
            "alice@example.org alice-pw ProUser True alice-phrase",
            "bob@example.org bob-pw ProUser True -",
            "free@example.org free-pw FreeUser False -",
            "carol@example.org p+ss&w%rd ProUser True -" });
        // Binding to port 0 lets the system pick a free port. The port is read and released at
        // once so the server can bind it.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        // The server keeps uploads under dir/data. The tests look in data/messages to see what was
        // stored or to check that nothing was.
        server = new Server.SecureSendServer(port, Path.Combine(dir, "accounts.txt"), Path.Combine(dir, "data"));
        // The add-in's settings, database and Solterex store go under the test folder.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(dir, "config"));
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(dir, "local"));
        // The add-in is pointed at the in-process server instead of the real service.
        Environment.SetEnvironmentVariable("MESSAGELOCK_SERVICE_URL", "http://127.0.0.1:" + port + "/");
    }

    public void Dispose()
    {
        // The list of visible forms is taken on the UI thread. Each form is then closed with
        // Invoke on its own thread, so a dialog left open by a failed test does not block the next
        // one.
        foreach (Form form in ui.Run(() => Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList()))
            form.Invoke((Action)form.Close);
        // The logon test has already stopped the server, so a second Stop that throws
        // ObjectDisposedException is ignored.
        try { server.Stop(); } catch (ObjectDisposedException) { }
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
    }

    [Fact]
    public void Logon_AcceptsTheRightPasswordRefusesAWrongOneAndReportsAServerThatIsDown()
    {
        // Only a Connect is constructed on the UI thread. The Logon calls below run directly on
        // the test thread.
        ui.Run(() => new Connect());
        string status = null, message = null, role = null;
        bool messaging = false;
        // Starting from -1 means the later check for 1 proves that Logon wrote the value.
        int profileVersion = -1;
        Assert.True(SolterexUtility.Logon("bob@example.org", "bob-pw", ref status, ref message, ref role, ref messaging, ref profileVersion));
        Assert.Equal(new object[] { "ProUser", true, 1 }, new object[] { role, messaging, profileVersion });
        // The server's message is passed as the failure text, so a refusal of the special
        // characters shows why.
        Assert.True(SolterexUtility.Logon("carol@example.org", "p+ss&w%rd", ref status, ref message, ref role, ref messaging, ref profileVersion), message);
        Assert.False(SolterexUtility.Logon("bob@example.org", "wrong", ref status, ref message, ref role, ref messaging, ref profileVersion));
        Assert.Equal("Invalid username or password.", message);
        server.Stop();
        // The message is cleared so that a non-empty message afterwards must come from the failed
        // connection and not from the earlier refusal.
        message = null;
        Assert.False(SolterexUtility.Logon("bob@example.org", "bob-pw", ref status, ref message, ref role, ref messaging, ref profileVersion));
        Assert.False(string.IsNullOrEmpty(message));
    }

    [Fact]
    public void StartupLogin_AsksAgainAfterAWrongPasswordAndConfigureLaterStopsAsking()
    {
        // With an empty username and password the startup asks for them through the setup dialog.
        Connect connect = StartAddin("", "", "alice");
        // The wrong password is refused, and the same dialog must then appear again for the second
        // answer.
        AnswerSetup("alice@example.org", "wrong", true);
        AnswerSetup("alice@example.org", "alice-pw", true);
        // The pause gives a third dialog time to appear if one would. FindForm with a timeout of 0
        // then looks only once or twice, without waiting.
        Thread.Sleep(2000);
        Assert.Null(FindForm<SetupDialog>(0));
        Assert.Equal("alice@example.org", connect.Settings.SolterexUsername);
        Assert.False(connect.Settings.ConfigureLater);

        // Post is used rather than Run because the dialog is modal. Run would block the test
        // thread, which has to answer it.
        ui.Post(connect.ShowSolterexStartupDialog);
        // Pressing Later with empty fields must set ConfigureLater and leave no dialog open.
        AnswerSetup("", "", false);
        Thread.Sleep(1000);
        Assert.True(connect.Settings.ConfigureLater);
        Assert.Null(FindForm<SetupDialog>(0));
    }

    [Fact]
    public void Settings_KeepThePasswordsOutOfTheFileAndReadAFileWrittenWithoutProtection()
    {
        WelneVik.Settings settings = new WelneVik.Settings { SolterexUsername = "bob@example.org", SolterexPassword = "bob-pw", ProxyPassword = "proxy-pw",
            Entries = new List<WelneVik.PasswordEntry> { new WelneVik.PasswordEntry { EmailAddress = "alice@example.org", Password = "entry-pw" } } };
        // Save writes under XDG_CONFIG_HOME, which the constructor set to dir/config, and that is
        // where the file is searched for.
        settings.Save();
        // Single fails the test if no settings file, or more than one, was written.
        string file = Directory.GetFiles(Path.Combine(dir, "config"), "*settings_ml.dat", SearchOption.AllDirectories).Single();
        // The bytes are decoded only to search them for the three plain passwords.
        string text = System.Text.Encoding.UTF8.GetString(File.ReadAllBytes(file));
        Assert.DoesNotContain("bob-pw", text);
        Assert.DoesNotContain("proxy-pw", text);
        Assert.DoesNotContain("entry-pw", text);
        WelneVik.Settings loaded = WelneVik.Settings.Load();
        Assert.Equal(new[] { "bob-pw", "proxy-pw", "entry-pw" }, new[] { loaded.SolterexPassword, loaded.ProxyPassword, loaded.Entries[0].Password });
        // A file of the earlier form, the formatter's output as it is, is still read.
        using (FileStream fs = new FileStream(file, FileMode.Create))
            new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(fs, settings);
        // The file now holds the object exactly as BinaryFormatter wrote it. Load must still
        // return the plain password from it.
        Assert.Equal("bob-pw", WelneVik.Settings.Load().SolterexPassword);
    }

    [Fact]
    public void SecureSend_UploadsWithProgressKeepsASentCopyAndReceiveAllBringsItToTheRecipient()
    {
        Connect alice = StartAddin("alice@example.org", "alice-pw", "alice");
        string[] files = WriteAttachments();
        Send(alice, new[] { "bob@example.org" }, "Quarterly figures", files);
        // Alice's profile still has an inbox passphrase: she is offered the upgrade (RemoveInboxPassphrase).
        Form passphrase = FindForm<InboxPassphraseDialog>();
        Assert.NotNull(passphrase);
        // The dialog's controls are reached by name and filled on the dialog's own thread.
        ui.Invoke(passphrase, () => { passphrase.Controls["textBoxPassphrase"].Text = "alice-phrase"; ((Button)passphrase.Controls["buttonOK"]).PerformClick(); });
        Assert.Contains("successfully upgraded", CloseMessageBox());
        SolterexProgress progress = FindForm<SolterexProgress>();
        Assert.NotNull(progress);
        // The window is finished only when its button reads Close and the last status line reports
        // the deleted temp files. The status text is shown if the wait times out.
        Assert.True(WaitFor(() => progress.Controls["buttonCancel"].Text == "Close"
            && progress.Controls["labelStatus"].Text.EndsWith("Temp files deleted successfully.")), progress.Controls["labelStatus"].Text);
        ui.Invoke(progress, () => ((Button)progress.Controls["buttonCancel"]).PerformClick());
        // The sent copy is read from the files of the Solterex store, not through Outlook.
        Assert.Single(SolterexItems("Sent Items"));

        // Bob's add-in gets its own store folder, dir/bob, next to Alice's.
        Connect bob = StartAddin("bob@example.org", "bob-pw", "bob");
        // Clearing the index first means the later non-null check can only pass if this run saved
        // it.
        bob.Settings.InboxIndex = null;
        // Post lets the receive run open its progress window and go on while the test thread polls
        // the store.
        ui.Post(() => bob.OnRibbonAction(new RibbonControl("SolterexReceiveAll")));
        Assert.True(WaitFor(() => SolterexItems("Inbox").Count == 1), "the message did not arrive");
        // The run saves the index after the last message and then closes its own progress window.
        Assert.True(WaitFor(() => bob.Settings.InboxIndex != null), "the inbox index was not saved");
        string item = SolterexItems("Inbox")[0];
        Assert.Contains("Subject: Quarterly figures", item);
        Assert.Contains("Attachment: report.txt", item);
        Assert.Contains("Attachment: data.bin", item);
        Assert.Equal(new List<long> { 2 }, bob.Settings.InboxIndex.IDs);
    }

    [Fact]
    public void SecureSend_UploadsEachOfTwoAttachmentsOfTheSameName()
    {
        Connect bob = StartAddin("bob@example.org", "bob-pw", "bob");
        // Two files with the same name in different folders, each with its own content.
        string[] files = { Path.Combine(dir, "a", "image001.png"), Path.Combine(dir, "b", "image001.png") };
        for (int i = 0; i < files.Length; i++)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(files[i]));
            File.WriteAllText(files[i], "image " + i);
        }
        Send(bob, new[] { "alice@example.org" }, "Two images", files);
        SolterexProgress progress = FindForm<SolterexProgress>();
        Assert.NotNull(progress);
        Assert.True(WaitFor(() => progress.Controls["buttonCancel"].Text == "Close"), progress.Controls["labelStatus"].Text);
        ui.Invoke(progress, () => ((Button)progress.Controls["buttonCancel"]).PerformClick());
        // Both contents are found under the server's data folder, so neither upload replaced the
        // other.
        Assert.Equal(new[] { "image 0", "image 1" }, Directory.GetFiles(Path.Combine(dir, "data", "messages"), "image001.png", SearchOption.AllDirectories)
            .OrderBy(f => f).Select(File.ReadAllText));
    }

    [Fact]
    public void SavedPassword_IsFoundForTheSameRecipientsWrittenWithSpacesOrInOtherCase()
    {
        WelneVik.Settings settings = new WelneVik.Settings { Entries = new List<WelneVik.PasswordEntry> {
            new WelneVik.PasswordEntry { EmailAddress = "alice@example.org,bob@example.org", Password = "shared-pw" } } };
        // The match ignores spaces after the comma and the case of the letters. The next line
        // shows that the order of the recipients does not matter either.
        Assert.Equal("shared-pw", settings.FindEntryForEmail("alice@example.org, Bob@example.org")?.Password);
        Assert.Equal("shared-pw", settings.FindEntryForEmail("bob@example.org,alice@example.org")?.Password);
        // A single recipient does not match an entry saved for two.
        Assert.Null(settings.FindEntryForEmail("alice@example.org"));
    }

    [Fact]
    public void ReceiveAll_WindowEndsWithItsOutcomeWhenNothingIsNew()
    {
        Connect bob = StartAddin("bob@example.org", "bob-pw", "bob");
        ui.Post(() => bob.OnRibbonAction(new RibbonControl("SolterexReceiveAll")));
        SolterexInboxProgress progress = FindForm<SolterexInboxProgress>();
        Assert.NotNull(progress);
        // Bob has nothing waiting on the server, so the run must end with this status and a Close
        // button.
        Assert.True(WaitFor(() => progress.Controls["buttonCancel"].Text == "Close" && progress.Controls["labelStatus"].Text == "No new messages."),
            progress.Controls["labelStatus"].Text);
        ui.Invoke(progress, () => ((Button)progress.Controls["buttonCancel"]).PerformClick());
    }

    [Fact]
    public void FreeAccount_RefusesMoreThanOneAttachmentOrRecipient()
    {
        Connect free = StartAddin("free@example.org", "free-pw", "free");
        // Two recipients and two attachments exceed the free account's limits. The box lists both
        // limits, and nothing is uploaded: data/messages is never created.
        Send(free, new[] { "bob@example.org", "alice@example.org" }, "Too much", WriteAttachments());
        string text = CloseMessageBox();
        Assert.Contains("securely send 1 file attachment up to 15 MB to 1 person", text);
        Assert.Contains("send a message to 1 person", text);
        Assert.False(Directory.Exists(Path.Combine(dir, "data", "messages")));

        // An image shown inline in the body (cid:) is not counted, whatever the case of its name.
        string logo = Path.Combine(dir, "files", "Logo.PNG");
        // The folder already exists from the WriteAttachments call in the first send.
        File.WriteAllBytes(logo, new byte[] { 137, 80, 78, 71 });
        // The body refers to the logo as cid:Logo.PNG. Of the two files only report.txt should
        // then count, which keeps the free account within its limit.
        Send(free, new[] { "bob@example.org" }, "One file", new[] { WriteAttachments()[0], logo }, "<img src=\"cid:Logo.PNG\"> Figures attached.");
        SolterexProgress progress = FindForm<SolterexProgress>();
        Assert.NotNull(progress);
        Assert.True(WaitFor(() => progress.Controls["buttonCancel"].Text == "Close"
            && progress.Controls["labelStatus"].Text.StartsWith("Your message has been sent successfully")), progress.Controls["labelStatus"].Text);
        ui.Invoke(progress, () => ((Button)progress.Controls["buttonCancel"]).PerformClick());
    }

    [Fact]
    public void SupportMail_AfterAServiceErrorIsSentWithTheLogFileAttached()
    {
        Connect connect = StartAddin("bob@example.org", "bob-pw", "bob");
        // Posted because the error box is modal and is answered from the test thread.
        ui.Post(() => connect.ShowErrorMessage("Error parsing message data."));
        // Answering Yes sends the support mail. The box text must offer the log file.
        Assert.Contains("Send log file", CloseMessageBox(DialogResult.Yes));
        // The mail lands in the Sent Items of Bob's application folder, dir/bob, and not in the
        // Solterex store.
        string sent = Path.Combine(dir, "bob", "Sent Items");
        Assert.True(WaitFor(() => Directory.Exists(sent) && Directory.GetFiles(sent, "item.txt", SearchOption.AllDirectories).Length == 1));
        string item = File.ReadAllText(Directory.GetFiles(sent, "item.txt", SearchOption.AllDirectories)[0]);
        Assert.Contains("Subject: Solterex.com add in crash report", item);
        Assert.Contains("Attachment: messagelock.log", item);
        string log = Directory.GetFiles(sent, "messagelock.log", SearchOption.AllDirectories).Single();
        // The attached log holds what the add-in wrote while starting.
        Assert.Contains("Connect.InitAddin", File.ReadAllText(log));
    }

    /// <summary>
    /// Loads the add-in as Outlook does, answering the first-run notice of a new user.
    /// </summary>
    Connect StartAddin(string user, string password, string name)
    {
        Connect connect = null;
        // The event is set once OnConnection has returned, so connect is assigned when the loop
        // below ends.
        ManualResetEvent started = new ManualResetEvent(false);
        // Post rather than Run, so this thread stays free to close the first-run notice while
        // OnConnection waits for it.
        ui.Post(() =>
        {
            ApplicationClass app = new ApplicationClass(Path.Combine(dir, name));
            app.CurrentUserAddress = user;
            apps.Add(app);
            connect = new Connect();
            connect.Settings.SolterexUsername = user;
            connect.Settings.SolterexPassword = password;
            // These settings are made before OnConnection reads them. No setup dialog is shown,
            // and no automatic check for new messages starts, so receiving happens only when a
            // test asks for it.
            connect.Settings.ConfigureLater = false;
            connect.Settings.CheckForNewMsgsOnStart = false;
            connect.Settings.CheckForNewMsgsEvery = false;
            Array custom = new object[0];
            connect.OnConnection(app, Extensibility.ext_ConnectMode.ext_cm_Startup, null, ref custom);
            started.Set();
        });
        // The loop checks every 100 ms. Each time it closes a visible first-run notice, looked for
        // without waiting, until the start has finished.
        while (!started.WaitOne(100))
        {
            Form first = FindForm<MessageLock.Forms.frmFirstRun>(0);
            if (first != null)
                first.Invoke((Action)first.Close);
        }
        return connect;
    }

    void Send(Connect connect, string[] to, string subject, string[] files, string body = "Please find the figures attached.")
    {
        // Run blocks until ProcessSend returns. The 0 is returned only because Run takes a
        // function with a result.
        ui.Run(() =>
        {
            Inspector inspector = apps.Last().ComposeMail(to, subject, body, files);
            connect.ProcessSend(new CDOMailItem(inspector.CurrentItem), new EncryptionSettings());
            return 0;
        });
    }

    string[] WriteAttachments()
    {
        // Each call writes the same two files at the same paths, overwriting the earlier ones.
        string folder = Path.Combine(dir, "files");
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "report.txt"), "Revenue 42\r\n");
        // 5000 bytes whose values count 0 to 255 and repeat.
        File.WriteAllBytes(Path.Combine(folder, "data.bin"), Enumerable.Range(0, 5000).Select(i => (byte)i).ToArray());
        return new[] { Path.Combine(folder, "report.txt"), Path.Combine(folder, "data.bin") };
    }

    /// <summary>
    /// The items (item.txt) of a folder of the Solterex store, read from the store's files.
    /// </summary>
    List<string> SolterexItems(string folder)
    {
        // The whole test folder is searched, and the first store found is used. Then the first
        // folder of the given name anywhere inside it is used.
        string store = Directory.GetDirectories(dir, "*solterexStore*", SearchOption.AllDirectories).FirstOrDefault();
        string path = store == null ? null : Directory.GetDirectories(store, folder, SearchOption.AllDirectories).FirstOrDefault();
        // A missing store or folder gives an empty list rather than an error, so WaitFor can poll
        // before the first item is written.
        return path == null ? new List<string>() : Directory.GetFiles(path, "item.txt", SearchOption.AllDirectories).Select(File.ReadAllText).ToList();
    }

    void AnswerSetup(string user, string password, bool ok)
    {
        SetupDialog setup = FindForm<SetupDialog>();
        Assert.NotNull(setup);
        ui.Invoke(setup, () =>
        {
            setup.Controls["textBoxUsername"].Text = user;
            setup.Controls["textBoxPassword"].Text = password;
            ((Button)setup.Controls[ok ? "buttonOK" : "buttonLater"]).PerformClick();
        });
        // The wait's result is ignored. A dialog that stays shown is caught by the next FindForm
        // or assertion.
        WaitFor(() => !setup.Visible);
    }

    /// <summary>
    /// Answers the message box the add-in shows and returns its text.
    /// </summary>
    string CloseMessageBox(DialogResult answer = DialogResult.OK)
    {
        // The message box is found by the name of its form type.
        Form box = FindForm<Form>(15000, f => f.GetType().Name == "MessageBoxForm");
        Assert.NotNull(box);
        // The text is read through reflection from the private field msgbox_text.
        string text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
        // Setting DialogResult on a form shown modally closes it with that result.
        ui.Invoke(box, () => box.DialogResult = answer);
        WaitFor(() => !box.Visible);
        return text;
    }

    static T FindForm<T>(int timeout = 15000, Func<Form, bool> match = null) where T : Form
    {
        T found = null;
        WaitFor(() =>
        {
            // A form opened or closed on another thread while OpenForms is enumerated throws
            // InvalidOperationException. That look is dropped and retried on the next poll.
            try { found = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && (match == null || match(f))); }
            catch (InvalidOperationException) { }
            return found != null;
        }, timeout);
        // This is null if no matching visible form appeared within the timeout.
        return found;
    }

    static bool WaitFor(Func<bool> condition, int timeout = 15000)
    {
        Stopwatch watch = Stopwatch.StartNew();
        // The condition is checked before any wait, so a true condition returns at once even with
        // a timeout of 0. Otherwise it is checked every 100 ms. False is returned only after a
        // failed check once more than the timeout has passed.
        while (!condition())
        {
            if (watch.ElapsedMilliseconds > timeout)
                return false;
            Thread.Sleep(100);
        }
        return true;
    }
}
