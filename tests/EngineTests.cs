/*
 * Runs the add-in's CompressionEngine, DecompressionEngine and NestedChecker on files in a
 * temporary folder made for each test. Preferences are loaded afresh after XDG_CONFIG_HOME is
 * pointed into that folder, Paths' private sDataFile is reset and DB.CreateUserDatabase is called.
 * A WinForms timer, started in the constructor, handles every modal form it finds: it accepts the
 * first-run form, collects the text of error boxes in errors, and answers any other prompt from
 * the answers queue, recording its title in prompts. Because the timer takes answers in queue
 * order, a test enqueues them before the call that prompts. Dispose fails the test if any error
 * box was seen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MessageLock.Classes.Utility;
using MessageLock.Utils;
using Xunit;

namespace MessageLock.Tests
{
    /// <summary>
    /// The zip and encryption engines on a fresh user database. Password prompts are answered as a
    /// user would, from a timer that runs inside their modal loop: each modal prompt takes the next
    /// queued answer and its title is kept.
    /// </summary>
    [Collection("Preferences")]
    public class EngineTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID gives each test its own folder for inputs, archives and config.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "ml-engines-" + Guid.NewGuid().ToString("N"));
        readonly Queue<Action<Form>> answers = new Queue<Action<Form>>();
        readonly List<string> prompts = new List<string>();
        readonly Timer timer = new Timer { Interval = 100 };
        /// <summary>
        /// Text of every error box, appended by the timer; Dispose asserts that it is still empty.
        /// </summary>
        string errors = "";

        public EngineTests()
        {
            // A form is handled only on the first tick that sees it (Add returns false after
            // that), so a prompt still open 100 ms later, while its answer is being processed,
            // does not take a second queued answer.
            var seen = new HashSet<Form>();
            timer.Tick += (s, e) =>
            {
                // The list is copied first because answering or closing a form changes OpenForms
                // during the loop.
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    // Forms of tests running on other threads are theirs to answer.
                    if (!f.Modal || f.InvokeRequired || !seen.Add(f)) continue;
                    if (f is Forms.frmFirstRun) f.AcceptButton.PerformClick();
                    else if (f is Forms.frmErrorLight) { errors += f.Controls.OfType<TextBox>().First().Text; f.Close(); }
                    else
                    {
                        prompts.Add(f.Text);
                        // When the queue is empty the prompt is closed so the engine call can
                        // return, and its title is still recorded so the prompt counts expose it.
                        if (answers.Count > 0) answers.Dequeue()(f); else f.Close();
                    }
                }
            };
            timer.Start();
            Directory.CreateDirectory(dir);
            // Environment variables are process-wide and Const.preferences is static, so the class
            // is in the "Preferences" collection, whose tests xUnit runs one at a time.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(dir, "config"));
            // sDataFile is static, so without this reset it would keep the value an earlier test
            // left in it.
            typeof(Paths).GetField("sDataFile", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            DB.CreateUserDatabase();
            Const.preferences = new Preferences();
            Const.preferences.LoadPreferences();
        }

        public void Dispose()
        {
            timer.Dispose();
            // Asserting here fails a test whose body passed if an error box appeared at any point,
            // even one that no assert waited for; the timer is disposed first so that nothing is
            // appended after the check.
            Assert.Equal("", errors);
        }

        /// <summary>
        /// Fills uxPassword, picks the method in uxMethod only when one is given (null leaves the
        /// dialog's own choice), then clicks uxOk.
        /// </summary>
        static Action<Form> Type(string password, EncryptionMethods? method = null) => f =>
        {
            ((TextBox)f.Controls["uxPassword"]).Text = password;
            if (method != null) ((ComboBox)f.Controls["uxMethod"]).SelectedItem = method.Value;
            ((Button)f.Controls["uxOk"]).PerformClick();
        };

        static readonly Action<Form> Cancel = f => ((Button)f.Controls["uxCancel"]).PerformClick();

        string Write(string name, string text)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        [Theory]
        [InlineData(null, ".zip")]
        [InlineData(EncryptionMethods.Zip2Compatible, ".zip")]
        [InlineData(EncryptionMethods.AES256, ".zip")]
        [InlineData(EncryptionMethods.MessageLockAES, ".aes")]
        [InlineData(EncryptionMethods.MessageLockTwoFish, ".twofish")]
        public void ArchiveOpensOnTheReceivingSideWithTheSamePassword(EncryptionMethods? method, string extension)
        {
            string[] files = { Write("report.txt", "quarterly figures"), Write("photo.jpg", "jpeg"), Write("MessageLockInfo.txt", "info") };
            EncryptionSettings es = null;
            if (method != null)
            {
                // The sender is asked for the recipient's password and method.
                answers.Enqueue(Type("s3cret", method));
                es = Password.GetEncryptionSettings("bob@example.org", EmailDirection.Outbound, false, false, EmailDirection.Unknown);
                Assert.Equal(method, es.Method);
            }
            // The returned path need not be the out.zip that was asked for: as the InlineData
            // expects, the two MessageLock methods give a file ending in .aes or .twofish.
            string archive = new CompressionEngine().CompressFiles(files, method != null, true, es, Path.Combine(dir, "out.zip"));
            Assert.Equal(extension, Path.GetExtension(archive));
            // Only a .zip result is checked: it must be encrypted exactly when a method was
            // chosen.
            if (extension == ".zip")
                Assert.Equal(method != null, Helpers.isArchiveIsEncryptedAttachment(archive));

            // The receiver is asked once for the sender's password; the info file is left out.
            answers.Enqueue(Type("s3cret"));
            string folder = new DecompressionEngine().DecompressFiles(ref archive, "alice@example.org", false, true, EmailDirection.Inbound);

            Assert.Equal(new[] { "photo.jpg", "report.txt" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n));
            Assert.Equal("quarterly figures", File.ReadAllText(Path.Combine(folder, "report.txt")));
            // Plain archives prompt nowhere; encrypted ones prompt twice, once for the sender's
            // answer and once for the receiver's.
            Assert.Equal(method == null ? 0 : 2, prompts.Count);
            Files.DeleteTempFolder(folder);
        }

        [Fact]
        public void AnotherPasswordOpensNothing()
        {
            var es = new EncryptionSettings { Password = "right", Method = EncryptionMethods.AES128 };
            string zip = new CompressionEngine().CompressFiles(new[] { Write("a.txt", "a") }, true, false, es, Path.Combine(dir, "a.zip"));

            // A wrong password is asked again with the invalid-password text; cancelling cancels.
            answers.Enqueue(Type("wrong"));
            answers.Enqueue(Cancel);
            Assert.Throws<BaseMailItem.CancelPassException>(() => new DecompressionEngine().DecompressFiles(ref zip, "carol@example.org", false, false, EmailDirection.Inbound));
            // The first prompt has the inbound-required title, the retry has the invalid-password
            // title, and nothing else was shown.
            Assert.Equal(new[] { Resources.strInboundPassRequired, Resources.strInvalidPassword }, prompts);

            // An outer layer tried with the wrong password now stored for carol: nothing, and the
            // encrypted file is kept.
            es.Method = EncryptionMethods.MessageLockTwoFish;
            // The same settings object is reused with only its method changed, so this archive is
            // also encrypted with "right".
            string layered = new CompressionEngine().CompressFiles(new[] { Write("b.txt", "b") }, true, false, es, Path.Combine(dir, "b.zip"));
            Assert.Null(new DecompressionEngine().DecompressFiles(ref layered, "carol@example.org", false, false, EmailDirection.Inbound));
            Assert.True(File.Exists(layered));
            Assert.Equal(2, prompts.Count);
        }

        [Fact]
        public void NestedCheckerFlagsAZipHoldingAnUnsafeExtension()
        {
            var engine = new CompressionEngine();
            string safe = engine.CompressFiles(new[] { Write("notes.txt", "n") }, false, false, null, Path.Combine(dir, "safe.zip"));
            string withExe = engine.CompressFiles(new[] { Write("notes2.txt", "n"), Write("setup.exe", "MZ") }, false, false, null, Path.Combine(dir, "exe.zip"));
            Assert.False(new NestedChecker().Check(safe));
            Assert.True(new NestedChecker().Check(withExe));
        }
    }
}
