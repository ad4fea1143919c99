/*
 * The preferences window, its password gate, the CSV import and export of the password table and
 * the licence decision, driven as a user would: a UI timer finds each dialog as it opens and fills
 * in or clicks its controls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MessageLock.Classes;
using MessageLock.Classes.Utility;
using MessageLock.Forms;
using MessageLock.Forms.PreferencesTabs;
using MessageLock.Utils;
using Xunit;

namespace MessageLock.Tests
{
    /// <summary>
    /// Shares an xUnit collection with PreferencesTests, so the two classes run one after the
    /// other; both change XDG_CONFIG_HOME, Paths and Const.preferences, which are process-wide.
    /// </summary>
    [Collection("Preferences")]
    public class PreferencesWindowTests
    {
        /// <summary>
        /// Runs show and answers each form it opens, once, as it comes on top; returns the names of
        /// the forms in the order they came. Forms of other threads (tests running beside) are left
        /// alone.
        /// </summary>
        private static List<string> Answer(Action show, Action<Form> answer)
        {
            // shown records type names in the order the forms first came on top; handled stops a
            // form that stays open across several ticks from being answered again.
            var shown = new List<string>();
            var handled = new HashSet<Form>();
            // Started before show, so its ticks run inside the modal loop that show opens; it is
            // disposed once show returns.
            using (var timer = new Timer { Interval = 150 })
            {
                timer.Tick += (s, e) =>
                {
                    // The last visible form of this thread in OpenForms is taken as the top one,
                    // and only one form is answered per tick, so a dialog opened from another
                    // dialog is answered on a later tick.
                    Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && !f.InvokeRequired);
                    // HashSet.Add returns false for a form already handled, which ends the tick
                    // without answering it again.
                    if (top == null || !handled.Add(top))
                        return;
                    shown.Add(top.GetType().Name);
                    answer(top);
                };
                timer.Start();
                // show has to block in a modal loop; if it returns before the first tick, nothing
                // is answered and the list comes back empty.
                show();
            }
            return shown;
        }

        private static T Find<T>(Control parent, string name) where T : Control
        {
            // Searches every descendant, and Single throws unless exactly one control has the
            // name, so a renamed or duplicated control fails the test here.
            return (T)parent.Controls.Find(name, true).Single();
        }

        private static void Click(Control parent, string name)
        {
            Find<Button>(parent, name).PerformClick();
        }

        private static void LoadPreferences()
        {
            Const.preferences = new Preferences();
            Const.preferences.LoadPreferences();
        }

        /// <summary>
        /// A new user folder (Mono takes ApplicationData from XDG_CONFIG_HOME) with the database
        /// the first run creates, loaded.
        /// </summary>
        private static void FreshUser()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "ml-prefs-" + Guid.NewGuid().ToString("N")));
            typeof(Paths).GetField("sDataFile", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // Its first-run dialog is accepted with the dialog's default button.
            Answer(DB.CreateUserDatabase, f => f.AcceptButton.PerformClick());
            // Loads the new database into the shared Const.preferences that the window works on.
            LoadPreferences();
        }

        [Fact]
        public void PreferencesPasswordGatesEveryOpening()
        {
            FreshUser();
            // The lambda reads typed each time a password form opens, so changing it between calls
            // changes what is entered.
            string typed = null;
            Action<Form> user = f =>
            {
                if (f is frmPrefsPassword)
                {
                    Find<TextBox>(f, "uxPassword").Text = typed;
                    Click(f, "uxOk");
                }
                else
                    f.DialogResult = DialogResult.Cancel; // the window itself, or the "Invalid password" box
            };

            // With no password stored, the window opens at once, with no password form first.
            Assert.Equal(new[] { "frmPreferencesOutlook" }, Answer(frmPreferencesOutlook.ShowPrefs, user));

            Const.preferences.PrefsPassword = "s3cret";
            typed = "s3cret";
            // With a password set, the password form comes first, and the right answer leads on to
            // the window.
            Assert.Equal(new[] { "frmPrefsPassword", "frmPreferencesOutlook" }, Answer(frmPreferencesOutlook.ShowPrefs, user));

            // The access ended with the window: the next opening asks again and refuses a wrong one.
            typed = "guess";
            // A wrong answer brings a message box instead, and the window never opens.
            Assert.Equal(new[] { "frmPrefsPassword", "MessageBoxForm" }, Answer(frmPreferencesOutlook.ShowPrefs, user));
        }

        [Fact]
        public void OkWritesTheDatabaseWithTheRowStillInEditAndCancelLeavesItAsItWas()
        {
            FreshUser();
            typeof(Connect).GetField("_settings", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(new Connect(), new WelneVik.Settings());
            // A saved row gives the Excluded Domains grid a first row to edit; after the reload it
            // is an unchanged row from the database.
            Const.preferences.ExcludedDomains.ExcludedDomains.Rows.Add("example.net", "before");
            Const.preferences.SavePreferencesAndDataBases();
            LoadPreferences();
            // Remembered so the checks below work from whichever default the new database holds.
            bool compress = Const.preferences.CompressAttachments;
            string csv = Path.Combine(Path.GetTempPath(), "passwords-" + Guid.NewGuid() + ".csv");
            DataTable imported = new MessageLock.DataSets.dsEmailPasswords().EmailPasswords;
            imported.Rows.Add("amy@example.org", "amy-in-pass", null, "AES256", false, "MSG");
            imported.Rows.Add("bob@example.org", "bob-in-pass", null, "AES256", false, "MSG");
            // Two addresses saved with the same CSV writer that the import reads, for the first
            // run to load into the empty passwords table.
            CSVConvertor.SaveCsv(imported, csv, false);
            // Picks the run: the first clicks OK with the cell still in edit, the second has OK
            // refused and then clicks Cancel.
            string button = "uxOk";
            Action<Form> user = f =>
            {
                if (f is frmImportExpordPwdDlg)
                {
                    Find<TextBox>(f, "uxPath").Text = csv;
                    Click(f, "uxOk");
                    return;
                }
                if (!(f is frmPreferencesOutlook))
                {
                    f.DialogResult = DialogResult.OK; // "imported successfully", the refused account
                    return;
                }
                Find<TabControl>(f, "uxTabs").SelectedIndex = 1; // Encryption: the empty passwords grid
                // Queued with BeginInvoke, so the edits run as a later message, after the tab
                // change above has been handled.
                f.BeginInvoke((Action)(() =>
                {
                    if (button == "uxOk") // two addresses imported into the empty table
                    {
                        Find<TabControl>(f, "tabControlEncryption").SelectedIndex = 1;
                        // Opens the import dialog, which Answer fills in on a later tick.
                        Click(f, "importPwdBtn");
                    }
                    else // a service account the service refuses (here no service answers at the test address)
                    {
                        Find<TabControl>(f, "tabControlEncryption").SelectedIndex = 2;
                        Find<TextBox>(f, "textBoxUsername").Text = "bob@example.org";
                        Find<TextBox>(f, "textBoxPassword").Text = "wrong";
                    }
                    Find<TabControl>(f, "uxTabs").SelectedIndex = 0;
                    var compressAll = Find<CheckBox>(f, "checkBoxCompressAll");
                    // Toggled rather than set, so the saved value differs from the default
                    // whatever that default is.
                    compressAll.Checked = !compressAll.Checked;
                    Find<TabControl>(f, "tabControl1").SelectedIndex = 3; // Excluded Domains
                    var grid = Find<DataGridView>(f, "dataGridViewExcludedDomains");
                    grid.CurrentCell = grid.Rows[0].Cells[1];
                    grid.BeginEdit(true);
                    // The cell text is the button's name, so the stored Description shows which
                    // run, if any, reached the database.
                    grid.EditingControl.Text = button;
                    // Marks the cell dirty, so the grid holds the typed text as a pending edit of
                    // the row.
                    grid.NotifyCurrentCellDirty(true);
                    if (button == "uxCancel") // this time the row is done and in the table, and OK is refused, when Cancel is clicked
                    {
                        // Ending the edit on both the grid and its BindingSource pushes the text
                        // into the DataRow before OK is tried.
                        grid.EndEdit();
                        ((BindingSource)grid.DataSource).EndEdit();
                        Click(f, "uxOk");
                    }
                    Click(f, button);
                }));
            };

            // In the first run the import's single message box is the only one; no other box
            // appears before the window closes.
            Assert.Equal(new[] { "frmPreferencesOutlook", "frmImportExpordPwdDlg", "MessageBoxForm" }, Answer(frmPreferencesOutlook.ShowPrefs, user));
            File.Delete(csv);
            LoadPreferences();
            // After a reload: the toggle, the description typed into the open cell and both
            // imported rows were all written.
            Assert.Equal(!compress, Const.preferences.CompressAttachments);
            Assert.Equal("uxOk", Const.preferences.ExcludedDomains.ExcludedDomains.Rows[0]["Description"]);
            Assert.Equal(2, Const.preferences.EmailPasswords.EmailPasswords.Rows.Count);

            button = "uxCancel";
            // The second run shows one message box, for the refused OK, before Cancel closes the
            // window.
            Assert.Equal(new[] { "frmPreferencesOutlook", "MessageBoxForm" }, Answer(frmPreferencesOutlook.ShowPrefs, user));
            // Before any reload the shared preferences still hold the first run's values, so
            // Cancel undid the toggle and the edit in memory.
            Assert.Equal(!compress, Const.preferences.CompressAttachments);
            Assert.Equal("uxOk", Const.preferences.ExcludedDomains.ExcludedDomains.Rows[0]["Description"]);
            LoadPreferences();
            // And after a reload nothing of the second run is in the database.
            Assert.Equal(!compress, Const.preferences.CompressAttachments);
            Assert.Equal("uxOk", Const.preferences.ExcludedDomains.ExcludedDomains.Rows[0]["Description"]);
        }

        [Fact]
        public void PasswordTableExportedToCsvComesBackOnImportKeepingKnownAddresses()
        {
            // Never loaded from a database: the table exists only in memory and is expected to be
            // the one the page exports and imports.
            Const.preferences = new Preferences();
            DataTable table = Const.preferences.EmailPasswords.EmailPasswords;
            table.Rows.Add("bob@example.org", "bob-in-pass", "bob-out-pass", "AES256", true, "MSG");
            table.Rows.Add("amy@example.org", "amy-in-pass", null, "Zip2Compatible", false, "PDF");
            // Accepted, so both rows count as existing rows rather than added ones.
            table.AcceptChanges();
            string path = Path.Combine(Path.GetTempPath(), "passwords-" + Guid.NewGuid() + ".csv");
            Action<Form> user = f =>
            {
                if (f is frmImportExpordPwdDlg)
                {
                    Find<TextBox>(f, "uxPath").Text = path;
                    // Checked for both the export and the import; on import the assertions at the
                    // end show that an address already in the table keeps its current values.
                    Find<CheckBox>(f, "uniqueChkBox").Checked = true;
                    Click(f, "uxOk");
                }
                else
                    f.DialogResult = DialogResult.OK; // "exported" / "imported successfully"
            };
            var page = new tabEncryptionSettings();
            // A shown host form gives the page and its buttons window handles, so clicks on them
            // go through.
            using (var host = new Form())
            {
                host.Controls.Add(page);
                host.Show();
                // Clicking button1 exports the table to path.
                Assert.Equal(new[] { "frmImportExpordPwdDlg", "MessageBoxForm" }, Answer(() => Click(page, "button1"), user));

                table.Rows.Find("bob@example.org")["InboundPassword"] = "bob-changed";
                table.Rows.Find("amy@example.org").Delete();
                // AcceptChanges removes the deleted row for good, so before the import the table
                // holds only the changed address.
                table.AcceptChanges();
                Assert.Equal(new[] { "frmImportExpordPwdDlg", "MessageBoxForm" }, Answer(() => Click(page, "importPwdBtn"), user));
            }
            File.Delete(path);

            // The removed address is back with every exported value, DBNull for its empty outbound
            // password included, while the changed address keeps the value it was given after the
            // export.
            Assert.Equal(2, table.Rows.Count);
            Assert.Equal("bob-changed", table.Rows.Find("bob@example.org")["InboundPassword"]);
            DataRow amy = table.Rows.Find("amy@example.org");
            Assert.Equal("amy-in-pass", amy["InboundPassword"]);
            Assert.Equal(DBNull.Value, amy["OutboundPassword"]);
            Assert.Equal(false, amy["InvertExtension"]);
            Assert.Equal("PDF", amy["MessageType"]);
        }

        /// <summary>
        /// The table-to-CSV writer keeps a name or value holding a comma, a quote or a line break in
        /// one field.
        /// </summary>
        [Fact]
        public void TableWrittenToCsvKeepsCommasQuotesAndLineBreaksInTheirFields()
        {
            DataTable table = new DataTable();
            table.Columns.Add("Address");
            table.Columns.Add("Name, Note");
            table.Rows.Add("amy@example.org", "Smith, Amy");
            table.Rows.Add("bob@example.org", "says \"hi\"\nat home");
            // Convert takes the table, a folder and a file name, and returns the path of the file
            // it wrote.
            string path = new ExportDemo.Libraries.CSVConvertor().Convert(table, Path.GetTempPath(), "table-" + Guid.NewGuid() + ".csv");
            string text = File.ReadAllText(path);
            File.Delete(path);

            string nl = Environment.NewLine;
            // The header and the first value are quoted for their commas; the second value has
            // each quote doubled and keeps its bare \n inside the quotes, and every record ends
            // with Environment.NewLine.
            Assert.Equal("Address,\"Name, Note\"" + nl + "amy@example.org,\"Smith, Amy\"" + nl + "bob@example.org,\"says \"\"hi\"\"\nat home\"" + nl, text);
        }

        [Fact]
        public void CsvImportReportsAHeaderOfAnotherLengthAndLoadsALineWithFieldsMissing()
        {
            DataTable table = new Preferences().EmailPasswords.EmailPasswords;
            // Tab-separated header built from the table's own columns in order, so its length
            // always matches the table.
            string header = string.Join("\t", table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            string path = Path.Combine(Path.GetTempPath(), "passwords-" + Guid.NewGuid() + ".csv");
            try
            {
                // A two-field header against the longer table, written as UTF-16
                // (Encoding.Unicode) with tabs between fields.
                File.WriteAllLines(path, new[] { "EmailAddress\tInboundPassword", "bob@example.org\tbob-in-pass" }, System.Text.Encoding.Unicode);
                var mismatch = Assert.Throws<CSVConvertor.CSVConvertorException>(() => CSVConvertor.LoadCsv(ref table, path, false, true, null));
                // The error names a column that the header lacks, and no row is loaded.
                Assert.Contains("OutboundPassword", mismatch.Message);
                Assert.Equal(0, table.Rows.Count);

                File.WriteAllLines(path, new[] { header, "bob@example.org\tbob-in-pass" }, System.Text.Encoding.Unicode);
                // With the full header, a line holding only two fields still loads; the fields it
                // lacks come back as DBNull.
                CSVConvertor.LoadCsv(ref table, path, false, true, null);
                Assert.Equal("bob-in-pass", table.Rows.Find("bob@example.org")["InboundPassword"]);
                Assert.Equal(DBNull.Value, table.Rows.Find("bob@example.org")["OutboundPassword"]);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void WithoutALicenceTheTrialCountsDownThenExpiresAndASetBackClockEndsIt()
        {
            // A keys file with an arbitrary key and this machine's name; validation is expected to
            // find no licence and fall back to evaluation.
            File.WriteAllLines(QlmLicenseLib.QlmLicense.KeysFile, new[] { "ANY-KEY-AT-ALL", Environment.MachineName });
            try
            {
                LicenseValidator.Instance.ValidateLicenseOnStartup();
            }
            finally
            {
                // Deleted in finally, so no later test finds the file even if validation throws.
                File.Delete(QlmLicenseLib.QlmLicense.KeysFile);
            }
            Assert.True(LicenseValidator.Instance.Evaluation);
            Assert.True(Connect.Evaluation);

            Action<Form> user = f =>
            {
                if (f is frmTrialExpired)
                    Click(f, "uxCancel");
                else if (!(f is frmTrialTimer)) // the countdown closes itself
                    f.DialogResult = DialogResult.OK;
            };
            // The decision is made from the shared Const.preferences, which each step below sets
            // before calling it.
            Action decide = LicenseValidator.Instance.ShowLicenseDialogIfNeeded;

            // Installed today: the trial has just begun.
            Const.preferences = new Preferences { installDate = DateTime.Now };
            Assert.Equal(new[] { "frmTrialTimer" }, Answer(decide, user));
            // On the install day the whole trial remains, TrialLengthDays days.
            Assert.Equal(LicenseValidator.TrialLengthDays, LicenseValidator.Instance.TrialDaysLeft);

            Const.preferences.installDate = DateTime.Now.AddDays(-LicenseValidator.TrialLengthDays);
            // An install exactly TrialLengthDays ago leaves 0 days, which already counts as
            // expired.
            Assert.Equal(new[] { "frmTrialExpired" }, Answer(decide, user));
            Assert.Equal(0, LicenseValidator.Instance.TrialDaysLeft);

            // A clock set back (a last use later than now) ends the trial whatever the install date.
            Const.preferences.installDate = DateTime.Now;
            Const.preferences.isTimeCheated = true;
            // A message box comes first, then the expired form.
            Assert.Equal(new[] { "MessageBoxForm", "frmTrialExpired" }, Answer(decide, user));
            // At most 0 days remain here although the install date is today.
            Assert.True(LicenseValidator.Instance.TrialDaysLeft <= 0);
        }
    }
}
