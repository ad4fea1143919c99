/*
 * Start and shutdown of the add-in in the Outlook stand-in, the compose toggles of the ribbon and
 * the ribbon XML served per ribbon id. The add-in runs on a thread with a message loop, as in
 * Outlook; the first-run notice is answered as a user would, and an error box fails the test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using MessageLock;
using MessageLock.Classes.GUI;
using MessageLock.Classes.Utility;
using MessageLock.Forms;
using MessageLock.Utils;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Xunit;
using Application = System.Windows.Forms.Application;

// The add-in keeps its state in statics (Const.preferences, Connect.app, the data file path), which
// the "Addin" and "Preferences" collections both set: they must not run at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

[Collection("Addin")]
public class StartTests : IDisposable
{
    static readonly UiThread ui = new UiThread();
    readonly string dir = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
    readonly List<string> errors = new List<string>();
    readonly Thread answerer;
    volatile bool done;
    ApplicationClass app;
    Connect connect;

    public StartTests()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(dir, "config"));
        answerer = new Thread(Answer) { IsBackground = true };
        answerer.Start();
    }

    public void Dispose()
    {
        done = true;
        answerer.Join();
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
    }

    [Theory]
    [InlineData("15.0")]
    [InlineData("12.0")]
    [InlineData("11.0")]
    public void Start_HooksOutlookAndShutdownUnhooksIt(string version)
    {
        Start(version);
        Assert.True(File.Exists(Paths.GetDataFile()));
        Assert.NotNull(Const.preferences);
        // Before Outlook 2010 there is no explorer ribbon: the add-in's menu goes onto the explorer's bars.
        Assert.Equal(version != "15.0", Run(() => MenuButtons() > 0));

        Inspector composed = Run(() => app.ComposeMail(new[] { "bob@example.net" }, "Report", "Text", null));
        InspectorWrapper wrapper = Context.FindInspectorByComHandler(composed);
        Assert.NotNull(wrapper);
        Assert.Same(wrapper, Context.GetActiveInspector());
        Run(() => composed.Close(OlInspectorClose.olDiscard));
        Assert.Null(Context.FindInspectorByComHandler(composed));

        Run(() => { Array custom = new object[0]; connect.OnBeginShutdown(ref custom); connect.OnDisconnection(Extensibility.ext_DisconnectMode.ext_dm_HostShutdown, ref custom); });
        Assert.Equal(0, Run(() => MenuButtons()));
        Inspector inspector = Run(() => app.ComposeMail(new[] { "bob@example.net" }, "After", "Text", null));
        Assert.Null(Context.FindInspectorByComHandler(inspector));
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    [Fact]
    public void RibbonToggles_AreExclusiveSeededOnceFromPreferencesAndKeptPerItem()
    {
        Start("15.0");
        Const.preferences.CompressAttachments = true;
        Const.preferences.EncryptAttachments = false;
        Const.preferences.EncryptMessages = false;
        Inspector first = Run(() => app.ComposeMail(new[] { "bob@example.net" }, "First", "Text", null));
        Assert.Equal("CompressAttachment", Pressed(first));

        Toggle(first, "EncryptMessage", true);
        Assert.Equal("EncryptMessage", Pressed(first));
        Toggle(first, "EncryptAttachment", true);
        Assert.Equal("EncryptAttachment", Pressed(first));

        // Seeded once: a later change of the preferences leaves the open item as the user set it.
        Const.preferences.EncryptMessages = true;
        Assert.Equal("EncryptAttachment", Pressed(first));
        Inspector second = Run(() => app.ComposeMail(new[] { "bob@example.net" }, "Second", "Text", null));
        Assert.Equal("EncryptMessage", Pressed(second));

        Toggle(second, "EncryptMessage", false);
        Assert.Equal("", Pressed(second));
        Assert.Equal("EncryptAttachment", Pressed(first));
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    [Fact]
    public void GetCustomUI_ServesEachRibbonWithCallbacksTheAddinHas()
    {
        Start("15.0");
        Assert.True(WaitFor(() => Connect.Evaluation), "the licence check never ended in evaluation");
        Func<string, XElement> ribbon = id => XElement.Parse(connect.GetCustomUI(id));
        Func<XElement, string> ids = x => string.Join(" ", x.Descendants().Where(e => e.Attribute("onAction") != null).Select(e => (string)e.Attribute("id")).OrderBy(s => s));

        Assert.Equal("CompressAttachment EncryptAttachment EncryptMessage HelpButton OptionsButton", ids(ribbon("Microsoft.Outlook.Mail.Compose")));
        Assert.Contains("ZipViewerButton", ids(ribbon("Microsoft.Outlook.Mail.Read")));
        Assert.Contains("MLBuyButton", ids(ribbon("Microsoft.Outlook.Explorer")));
        Connect.Evaluation = false;
        Assert.DoesNotContain("MLBuyButton", ids(ribbon("Microsoft.Outlook.Explorer")));
        Assert.Contains("SolterexReceiveAll", ids(ribbon("Microsoft.Outlook.Explorer")));
        Assert.Equal("", connect.GetCustomUI("Microsoft.Outlook.Contact"));

        // Every callback the XML names is a public method of the add-in (Office calls them by name).
        foreach (string id in new[] { "Microsoft.Outlook.Mail.Compose", "Microsoft.Outlook.Mail.Read", "Microsoft.Outlook.Explorer" })
            foreach (XAttribute a in ribbon(id).DescendantsAndSelf().Attributes().Where(a => a.Name.LocalName.StartsWith("on") || a.Name.LocalName.StartsWith("get") || a.Name.LocalName == "loadImage"))
                Assert.True(typeof(Connect).GetMethod(a.Value) != null, id + ": " + a.Name + "=" + a.Value);
    }

    void Start(string version)
    {
        Run(() =>
        {
            app = new ApplicationClass(Path.Combine(dir, "store"), version);
            connect = new Connect();
            connect.Settings.ConfigureLater = true;
            Array custom = new object[0];
            // The licence worker's completion (the trial countdown, tested with the licence) is
            // dropped: it would stack one self-closing modal countdown per start.
            SynchronizationContext context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new Dropped());
            connect.OnConnection(app, Extensibility.ext_ConnectMode.ext_cm_Startup, null, ref custom);
            SynchronizationContext.SetSynchronizationContext(context);
            connect.OnStartupComplete(ref custom);
        });
        Assert.True(Connect.IsStarted);
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    /// <summary>
    /// The pressed toggles of the compose ribbon for this window, as Office asks for them.
    /// </summary>
    string Pressed(Inspector inspector)
    {
        return Run(() => string.Join(" ", new[] { "EncryptMessage", "EncryptAttachment", "CompressAttachment" }
            .Where(id => connect.GetRibbonTogglePressed(new RibbonControl(id, inspector)))));
    }

    void Toggle(Inspector inspector, string id, bool pressed)
    {
        Run(() => connect.OnRibbonToggleAction(new RibbonControl(id, inspector), pressed));
    }

    /// <summary>
    /// Buttons on the explorer's menu bar and the bars the add-in added there.
    /// </summary>
    int MenuButtons()
    {
        return app.ActiveExplorer().CommandBars.Cast<CommandBar>().SelectMany(b => Controls(b.Controls)).OfType<CommandBarButton>().Count();
    }

    static IEnumerable<CommandBarControl> Controls(CommandBarControls controls)
    {
        return controls.Cast<CommandBarControl>().SelectMany(c => c is CommandBarPopup ? Controls(((CommandBarPopup)c).Controls) : new[] { c });
    }

    /// <summary>
    /// Answers the first-run notice with OK; an error box is recorded and closed.
    /// </summary>
    void Answer()
    {
        while (!done)
        {
            Thread.Sleep(100);
            // The test host drops an exception that ends this thread, and the notice, unanswered, then
            // holds the test until the run times out: a form that closes or a list that changes while
            // it is looked at is looked at again.
            try
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && (f is frmFirstRun || f is frmErrorLight));
                if (form is frmErrorLight)
                    errors.Add(form.Controls.Cast<Control>().First(c => c is TextBox).Text);
                if (form != null)
                    form.Invoke((Action)form.Close);
            }
            catch (Exception) { }
        }
    }

    static bool WaitFor(Func<bool> condition)
    {
        for (int i = 0; i < 100 && !condition(); i++)
            Thread.Sleep(100);
        return condition();
    }

    static T Run<T>(Func<T> f)
    {
        return ui.Run(f);
    }

    static void Run(Action a)
    {
        ui.Run(() => { a(); return 0; });
    }

    class Dropped : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state)
        {
        }
    }
}
