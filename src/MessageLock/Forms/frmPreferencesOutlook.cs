/*
 * The preferences window (Options): the compression, encryption, password and registration pages
 * in one tab control, with OK and Cancel. Every opener goes through ShowDialog, which first passes
 * the preferences password gate and gives up the granted access when the window closes. OK
 * commits the grid cell or row still being edited, has the pages save and writes the preferences
 * and lists to the database; any other close has the pages roll their lists back.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using MessageLock.Forms.PreferencesTabs;
using MessageLock.Utils;

namespace MessageLock.Forms
{
    /// <summary>
    /// GetPassword and the pages' Save and Cancel are tied together here. Each page object handles
    /// its own controls, and this form decides when they apply or roll back.
    /// </summary>
    public class frmPreferencesOutlook : Form
    {
        /// <summary>
        /// The window ShowPrefs has open, null while none is.
        /// </summary>
        public static frmPreferencesOutlook prefForm = null;

        private TabControl uxTabs;
        private TabPage tabPageCompression;
        private TabPage tabPageEncryption;
        private TabPage tabPagePassword;
        private TabPage tabPageRegistration;
        private tabsCompression tabsCompression1;
        private tabsEncryption tabsEncryption1;
        private tabPassword tabPassword1;
        private tabRegistration tabRegistration1;
        private Button uxOk;
        private Button uxCancel;

        /// <summary>
        /// Publishes the window in prefForm for as long as it is shown. The finally resets prefForm
        /// even when ShowDialog throws, and using disposes the form afterwards.
        /// </summary>
        public static void ShowPrefs()
        {
            using (frmPreferencesOutlook prefs = new frmPreferencesOutlook())
            {
                prefForm = prefs;
                try
                {
                    prefs.ShowDialog();
                }
                finally
                {
                    prefForm = null;
                }
            }
        }

        /// <summary>
        /// Opens the window on its own STA thread and returns at once, so the caller can close.
        /// </summary>
        public static void PrefsShowThread()
        {
            Thread prefsThread = new Thread(ShowPrefs);
            prefsThread.SetApartmentState(ApartmentState.STA);
            prefsThread.Start();
        }

        public frmPreferencesOutlook()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This hides Form.ShowDialog with new, so the password gate and the rollback only run when
        /// the call is made through a reference typed as frmPreferencesOutlook. It returns None
        /// when the window is already visible, Cancel when the gate refuses, and otherwise the
        /// dialog's own result.
        /// </summary>
        public new DialogResult ShowDialog()
        {
            // Already open (an opener reached the window ShowPrefs shows): nothing more to show.
            if (Visible)
                return DialogResult.None;
            // When access is refused, the try block is never entered, so CloseWindow is not called
            // for a gate that granted nothing.
            if (!Password.TryAccessToPreferences())
                return DialogResult.Cancel;
            try
            {
                DialogResult result = base.ShowDialog();
                if (result != DialogResult.OK)
                {
                    // Runs for every non-OK close, including Escape and the close box, so the
                    // lists edited on both pages go back to their saved state.
                    tabsCompression1.Cancel();
                    tabsEncryption1.Cancel();
                }
                return result;
            }
            finally
            {
                // Gives up the granted access after every shown dialog, even when a page's Cancel
                // throws.
                Password.CloseWindow();
            }
        }

        private void uxOk_Click(object sender, EventArgs e)
        {
            // The cell and row still in edit are committed first; a cell that fails its check
            // keeps the window open.
            if (!Validate() || !EndGridEdits(this))
                return;

            // The service account is checked before any page is applied, so after a refused
            // one Cancel leaves the preferences as they were.
            bool cancelClosing = false;
            // The encryption page can veto closing through the ref flag. Because the compression
            // page is saved only afterwards, a veto leaves it unapplied.
            tabsEncryption1.Save(ref cancelClosing);
            if (cancelClosing)
                return;
            tabsCompression1.Save();

            Const.preferences.SavePreferencesAndDataBases();
            // Setting DialogResult closes the modal window, and ShowDialog then skips the
            // rollback.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Walks the control tree depth first and commits every data-bound grid. It stops with
        /// false at the first grid whose EndEdit refuses, and returns true when none refuses.
        /// </summary>
        private static bool EndGridEdits(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                DataGridView grid = control as DataGridView;
                if (grid != null && grid.DataSource != null)
                {
                    if (!grid.EndEdit())
                        return false;
                    // The grid's new row only once typed in (Mono's grid never reports a dirty row).
                    if (grid.IsCurrentRowDirty || grid.CurrentRow != null && !grid.CurrentRow.IsNewRow)
                        grid.BindingContext[grid.DataSource, grid.DataMember].EndCurrentEdit();
                }
                else if (!EndGridEdits(control))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// OK carries no DialogResult and the form has no AcceptButton, so Enter does not save; the
        /// window closes with OK only through uxOk_Click.
        /// </summary>
        private void InitializeComponent()
        {
            this.uxTabs = new System.Windows.Forms.TabControl();
            this.tabPageCompression = new System.Windows.Forms.TabPage();
            this.tabsCompression1 = new MessageLock.Forms.PreferencesTabs.tabsCompression();
            this.tabPageEncryption = new System.Windows.Forms.TabPage();
            this.tabsEncryption1 = new MessageLock.Forms.PreferencesTabs.tabsEncryption();
            this.tabPagePassword = new System.Windows.Forms.TabPage();
            this.tabPassword1 = new MessageLock.Forms.PreferencesTabs.tabPassword();
            this.tabPageRegistration = new System.Windows.Forms.TabPage();
            this.tabRegistration1 = new MessageLock.Forms.PreferencesTabs.tabRegistration();
            this.uxOk = new System.Windows.Forms.Button();
            this.uxCancel = new System.Windows.Forms.Button();
            this.uxTabs.SuspendLayout();
            this.tabPageCompression.SuspendLayout();
            this.tabPageEncryption.SuspendLayout();
            this.tabPagePassword.SuspendLayout();
            this.tabPageRegistration.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxTabs
            // 
            this.uxTabs.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.uxTabs.Controls.Add(this.tabPageCompression);
            this.uxTabs.Controls.Add(this.tabPageEncryption);
            this.uxTabs.Controls.Add(this.tabPagePassword);
            this.uxTabs.Controls.Add(this.tabPageRegistration);
            this.uxTabs.Location = new System.Drawing.Point(6, 6);
            this.uxTabs.Name = "uxTabs";
            this.uxTabs.SelectedIndex = 0;
            this.uxTabs.Size = new System.Drawing.Size(688, 534);
            this.uxTabs.TabIndex = 0;
            // 
            // tabPageCompression
            // 
            this.tabPageCompression.Controls.Add(this.tabsCompression1);
            this.tabPageCompression.Name = "tabPageCompression";
            this.tabPageCompression.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageCompression.Text = "Compression";
            this.tabPageCompression.UseVisualStyleBackColor = true;
            // 
            // tabsCompression1
            // 
            this.tabsCompression1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabsCompression1.Name = "tabsCompression1";
            // 
            // tabPageEncryption
            // 
            this.tabPageEncryption.Controls.Add(this.tabsEncryption1);
            this.tabPageEncryption.Name = "tabPageEncryption";
            this.tabPageEncryption.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageEncryption.Text = "Encryption";
            this.tabPageEncryption.UseVisualStyleBackColor = true;
            // 
            // tabsEncryption1
            // 
            this.tabsEncryption1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabsEncryption1.Name = "tabsEncryption1";
            // 
            // tabPagePassword
            // 
            this.tabPagePassword.Controls.Add(this.tabPassword1);
            this.tabPagePassword.Name = "tabPagePassword";
            this.tabPagePassword.Padding = new System.Windows.Forms.Padding(3);
            this.tabPagePassword.Text = "Password";
            this.tabPagePassword.UseVisualStyleBackColor = true;
            // 
            // tabPassword1
            // 
            this.tabPassword1.Location = new System.Drawing.Point(150, 20);
            this.tabPassword1.Name = "tabPassword1";
            // 
            // tabPageRegistration
            // 
            this.tabPageRegistration.AutoScroll = true;
            this.tabPageRegistration.Controls.Add(this.tabRegistration1);
            this.tabPageRegistration.Name = "tabPageRegistration";
            this.tabPageRegistration.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageRegistration.Text = "Registration";
            this.tabPageRegistration.UseVisualStyleBackColor = true;
            // 
            // tabRegistration1
            // 
            this.tabRegistration1.Location = new System.Drawing.Point(90, 3);
            this.tabRegistration1.Name = "tabRegistration1";
            // 
            // uxOk
            // 
            this.uxOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.uxOk.Location = new System.Drawing.Point(538, 546);
            this.uxOk.Name = "uxOk";
            this.uxOk.Size = new System.Drawing.Size(75, 23);
            this.uxOk.TabIndex = 1;
            this.uxOk.Text = "OK";
            this.uxOk.UseVisualStyleBackColor = true;
            this.uxOk.Click += new System.EventHandler(this.uxOk_Click);
            // 
            // uxCancel
            // 
            this.uxCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.uxCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.uxCancel.Location = new System.Drawing.Point(619, 546);
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.Size = new System.Drawing.Size(75, 23);
            this.uxCancel.TabIndex = 2;
            this.uxCancel.Text = "Cancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            // 
            // frmPreferencesOutlook
            // 
            this.CancelButton = this.uxCancel;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(700, 575);
            this.Controls.Add(this.uxTabs);
            this.Controls.Add(this.uxOk);
            this.Controls.Add(this.uxCancel);
            this.MinimizeBox = false;
            this.Name = "frmPreferencesOutlook";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "MessageLock Options";
            this.uxTabs.ResumeLayout(false);
            this.tabPageCompression.ResumeLayout(false);
            this.tabPageEncryption.ResumeLayout(false);
            this.tabPagePassword.ResumeLayout(false);
            this.tabPageRegistration.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
