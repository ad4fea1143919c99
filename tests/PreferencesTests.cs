/*
 * Checks that preferences and list tables written to the user database come back the same after a
 * reload, that the DB exclusion checks apply the rules held in the loaded preferences, and that a
 * generated archive name passes the receiver's name checks. Each database test resets the data
 * file path, creates the database while an Answerer timer accepts the first-run dialog, and then
 * saves and reloads through Load. Load replaces the shared Const.preferences, so each reload
 * starts from stored values. An error box seen at any point fails the test when the Answerer is
 * disposed.
 */
using System;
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
    /// Each test starts on a fresh user folder: Paths.DataFolder lies under ApplicationData, which
    /// Mono takes from XDG_CONFIG_HOME. The user's database is made by DB.CreateUserDatabase (its
    /// first-run dialog answered with OK) and read and written through the add-in's Preferences.
    /// </summary>
    [Collection("Preferences")]
    public class PreferencesTests
    {
        /// <summary>
        /// Answers the first-run dialog with OK and closes any error box, keeping its text.
        /// </summary>
        class Answerer : IDisposable
        {
            /// <summary>
            /// A Windows Forms timer ticks on the UI thread only while a message loop runs, such as
            /// the modal loop of the first-run dialog, so a 100 ms poll catches each dialog soon
            /// after it opens.
            /// </summary>
            readonly Timer timer = new Timer { Interval = 100 };
            /// <summary>
            /// Holds the text of every error box closed so far; Dispose asserts that it is still
            /// empty.
            /// </summary>
            public string Errors = "";

            public Answerer()
            {
                timer.Tick += (s, e) =>
                {
                    // Copied with ToList because closing a form changes Application.OpenForms
                    // while it is being walked.
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                    {
                        if (f is Forms.frmFirstRun)
                            f.AcceptButton.PerformClick();
                        else if (f.Name == "frmErrorLight")
                        {
                            // All text boxes on the error box are joined with spaces, so the
                            // failed assertion shows the whole message.
                            Errors += string.Join(" ", f.Controls.OfType<TextBox>().Select(t => t.Text));
                            f.Close();
                        }
                    }
                };
                timer.Start();
            }

            public void Dispose()
            {
                timer.Dispose();
                // Runs at the end of the using block even when the body threw, and an assertion
                // failing here then replaces the body's exception.
                Assert.Equal("", Errors);
            }
        }

        static void FreshUser()
        {
            // A GUID-named folder per call means no test can find a database left by another one.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "ml-prefs-" + Guid.NewGuid().ToString("N")));
            // Sets the private static sDataFile of Paths back to null by reflection; the assertion
            // that follows expects no database to exist in the new folder.
            typeof(Paths).GetField("sDataFile", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Assert.False(DB.HasDatabase);
            DB.CreateUserDatabase();
            Assert.True(DB.HasDatabase);
        }

        static Preferences Load()
        {
            // A new instance each time, so nothing set on the previous object can leak into what a
            // reload reports.
            Const.preferences = new Preferences();
            Const.preferences.LoadPreferences();
            return Const.preferences;
        }

        [Fact]
        public void PreferencesAndListsSurviveSaveAndReload()
        {
            using (new Answerer())
            {
                FreshUser();
                var p = Load();
                Assert.True(p.CompressAttachments);
                Assert.Equal(EncryptionMethods.AES256, p.DefaultEncryptionMethod);

                p.EncryptMessages = true;
                p.CompressedFileNamingMethod = CompressedFileNamingMethods.RandomString;
                p.DefaultEncryptionMethod = EncryptionMethods.MessageLockTwoFish;
                p.UseEmailAddressRestrictions = true;
                p.SmallFileSizeKB = 42;
                p.StaticFileName = "files";
                p.PrefsPassword = "secret";
                // Six values in column order; the reload compares ItemArray with the same array,
                // so column order, the bool and the strings must all survive the save.
                p.EmailPasswords.EmailPasswords.Rows.Add("bob@example.org", "in", "out", "AES128", true, "PDF");
                p.ExcludedFileExtensions.ExcludedFileExtensions.Rows.Add(".pdf", "documents");
                p.ExcludedDomains.ExcludedDomains.Rows.Add("example.com", null);
                p.ExcludedEmails.ExcludedEmails.Rows.Add("amy@example.org", "Amy");
                p.SavePreferencesAndDataBases();

                p = Load();
                Assert.True(p.EncryptMessages);
                // Expected to read false after the reload, although only other settings were
                // assigned above.
                Assert.False(p.CompressAttachments);
                Assert.Equal(CompressedFileNamingMethods.RandomString, p.CompressedFileNamingMethod);
                Assert.Equal(EncryptionMethods.MessageLockTwoFish, p.DefaultEncryptionMethod);
                Assert.True(p.UseEmailAddressRestrictions);
                Assert.Equal(42, p.SmallFileSizeKB);
                Assert.Equal("files", p.StaticFileName);
                Assert.Equal("secret", p.PrefsPassword);
                // Single also proves that the save did not duplicate the row.
                var row = p.EmailPasswords.EmailPasswords.Rows.Cast<System.Data.DataRow>().Single();
                Assert.Equal(new object[] { "bob@example.org", "in", "out", "AES128", true, "PDF" }, row.ItemArray);
                Assert.Equal("documents", p.ExcludedFileExtensions.ExcludedFileExtensions.Rows[0]["Description"]);
                Assert.Equal("example.com", p.ExcludedDomains.ExcludedDomains.Rows[0]["DomainName"]);
                Assert.Equal("Amy", p.ExcludedEmails.ExcludedEmails.Rows[0]["Description"]);

                // Changed and deleted rows go back through the command builders' UPDATE and DELETE.
                row["OutboundPassword"] = "out2";
                // After a reload the row is Unchanged, so Delete only marks it Deleted and the
                // save has to remove it from the database.
                p.ExcludedDomains.ExcludedDomains.Rows[0].Delete();
                p.SavePreferencesAndDataBases();

                p = Load();
                Assert.Equal("out2", p.EmailPasswords.EmailPasswords.Rows[0]["OutboundPassword"]);
                Assert.Equal(0, p.ExcludedDomains.ExcludedDomains.Rows.Count);
                Assert.Equal(1, p.ExcludedEmails.ExcludedEmails.Rows.Count);
            }
        }

        [Fact]
        public void TrialClockKeepsTheInstallDateAndFlagsAClockSetBack()
        {
            using (new Answerer())
            {
                FreshUser();
                var p = Load();
                Assert.Equal(typeof(Preferences).Assembly.GetName().Version.ToString(), p.MajorVersion);
                Assert.InRange(p.installDate, DateTime.Now.AddMinutes(-5), DateTime.Now);
                Assert.False(p.isTimeCheated);

                // Twenty days before now is in the past, so no set-back clock is flagged, and the
                // exact DateTime is expected back from the store.
                DateTime installed = DateTime.Now.AddDays(-20);
                p.installDate = installed;
                p.SavePreferencesAndDataBases();
                p = Load();
                Assert.Equal(installed, p.installDate);
                Assert.False(p.isTimeCheated);

                // A last use stored later than now means the clock was set back.
                p.LastUsedDate = DateTime.Now.AddDays(1);
                p.SavePreferencesAndDataBases();
                p = Load();
                Assert.True(p.isTimeCheated);
                Assert.Equal(installed, p.installDate);
            }
        }

        [Fact]
        public void ExclusionRules()
        {
            using (new Answerer())
            {
                FreshUser();
                var p = Load();
                // Rows are added without saving; the DB checks below are expected to see them on
                // the loaded preferences.
                p.ExcludedFileExtensions.ExcludedFileExtensions.Rows.Add(".pdf", null);
                p.ExcludedEmails.ExcludedEmails.Rows.Add("amy@example.org", null);
                p.ExcludedDomains.ExcludedDomains.Rows.Add("example.com", null);

                // Matched through a full Windows path and regardless of the extension's letter
                // case.
                Assert.True(DB.IsIgnoredExtension(@"C:\mail\Report.PDF"));
                Assert.False(DB.IsIgnoredExtension("notes.txt"));

                string small = Path.GetTempFileName();
                // 2047 bytes is just under 2 KB (2 × 1024 = 2048) and the other file is exactly
                // 2048, so only the first counts as small, and only while UseSmallFileExclusions
                // is on; a file that doesn't exist is never small.
                File.WriteAllBytes(small, new byte[2047]);
                string big = Path.GetTempFileName();
                File.WriteAllBytes(big, new byte[2048]);
                p.SmallFileSizeKB = 2;
                p.UseSmallFileExclusions = false;
                Assert.False(DB.IsSmallFileSize(small));
                p.UseSmallFileExclusions = true;
                Assert.True(DB.IsSmallFileSize(small));
                Assert.False(DB.IsSmallFileSize(big));
                Assert.False(DB.IsSmallFileSize(small + ".missing"));

                // Surrounding spaces, quotes and letter case are ignored when the address is
                // compared.
                Assert.True(DB.IsExcludedEmailAddress(" 'Amy@Example.org' "));
                Assert.False(DB.IsExcludedEmailAddress("bob@example.org"));

                Assert.True(DB.IsExcludedDomain("bob@EXAMPLE.com"));
                Assert.False(DB.IsExcludedDomain("bob@example.org"));
                // A domain is matched on the part of an address after the at sign, in any letter
                // case; the bare domain on its own is not excluded.
                Assert.False(DB.IsExcludedDomain("example.com"));
            }
        }

        [Fact]
        public void SelfExtractingArchiveNameFitsTheReceiversChecks()
        {
            string zip = FileNamer.CreateCompressedFileName("Subject", "to@example.org", ".zip", true, "amy@example.org");
            // EncryptionSettings.SetParametersToZip turns .zip into .exe; wrapIfNeeded adds .zip.
            string exe = zip.Replace(".zip", ".exe");
            Assert.True(Strings.ValidateSFXName(exe));
            Assert.True(Strings.ValidateZIPSFXName(exe + ".zip"));
        }
    }
}
