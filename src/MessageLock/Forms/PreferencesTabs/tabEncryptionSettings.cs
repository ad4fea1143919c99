/*
 * Shows and edits the encryption preferences in Const.preferences and imports or exports the
 * stored e-mail password table as CSV. Load marks the page loaded and runs UpdateUI, which copies
 * four flags into check boxes and binds the method combo box to the EncryptionMethods list. Save
 * writes them back only after that load. The import and export buttons each configure a file
 * dialog, hand it to frmImportExpordPwdDlg, and pass the chosen path and option check boxes to
 * CSVConvertor, reporting I/O errors separately from other failures. The export button is enabled
 * only while the password table holds rows.
 */
namespace MessageLock.Forms.PreferencesTabs
{
    using MessageLock.Classes.Utility;
    using MessageLock.Utils;
    using System;
    using System.Windows.Forms;
    using System.IO; 

    public class tabEncryptionSettings : UserControl, IPreferenceTab
    {
        private Button button1;
        private CodeIntellects.Office2003Controls.Office2003HeaderSub office2003HeaderSub1;
        private CodeIntellects.Office2003Controls.Office2003HeaderSub office2003HeaderSub2;
        private GroupBox groupBox1;
        private Button importPwdBtn;
        private GroupBox groupBox2;
        private CheckBox uxEncryptByDefault;
        private CheckBox uxNeverStorePasswords;
        private CheckBox uxEncryptAll;
        private CheckBox uxDecryptInbound;
        private ComboBox selectionDefaultEnctyptionMethod;


        /// <summary>
        /// Set on first Load; until then Save returns early, so controls still at designer defaults
        /// never overwrite the stored preferences.
        /// </summary>
        private bool loaded = false;
        private System.ComponentModel.IContainer components = null;

        public tabEncryptionSettings()
        {

            InitializeComponent();
        }

        private void tabEncryptionSettings_Load(object sender, EventArgs e)
        {
            loaded = true;
            UpdateUI();
        }



        public void UpdateUI()
        {
            if (Const.preferences == null) return;
            uxDecryptInbound.Checked = Const.preferences.DecryptMessages;
            uxEncryptByDefault.Checked = Const.preferences.EncryptMessages;
            uxEncryptAll.Checked = Const.preferences.EncryptAttachments;
            uxNeverStorePasswords.Checked = Const.preferences.NeverStorePasswords;

            selectionDefaultEnctyptionMethod.Items.Clear();
            // Items are matched by Key and shown by Value; since Save unboxes SelectedValue as
            // EncryptionMethods, Key holds the enum value itself, so selecting by
            // DefaultEncryptionMethod below finds the matching entry.
            selectionDefaultEnctyptionMethod.DataSource = EnumHelper.ToList(typeof(EncryptionMethods));
            selectionDefaultEnctyptionMethod.DisplayMember = "Value";
            selectionDefaultEnctyptionMethod.ValueMember = "Key";
            selectionDefaultEnctyptionMethod.SelectedValue = Const.preferences.DefaultEncryptionMethod;
        }



        public void Save()
        {
            if (!loaded) return;
            Const.preferences.DecryptMessages = uxDecryptInbound.Checked;
            Const.preferences.EncryptMessages = uxEncryptByDefault.Checked;
            Const.preferences.EncryptAttachments = uxEncryptAll.Checked;
            Const.preferences.NeverStorePasswords = uxNeverStorePasswords.Checked;
            // Requires an entry to be selected, because the cast unboxes SelectedValue, which is
            // null when nothing is selected.
            Const.preferences.DefaultEncryptionMethod = (EncryptionMethods)selectionDefaultEnctyptionMethod.SelectedValue;
        }

        public void Cancel()
        {
        }

        /// <summary>
        /// Used only to record a missing import file at Debug level.
        /// </summary>
        private static readonly log4net.ILog Log =
            log4net.LogManager.GetLogger(typeof(tabEncryptionSettings));

        private void importPwdBtn_Click(object sender, EventArgs e)
        {
            string path;
            using (frmImportExpordPwdDlg dlg = new frmImportExpordPwdDlg())
            {
                // The file dialog is owned here and disposed on both the cancel path and the
                // continue path; the helper dialog only receives it through curDialog.
                OpenFileDialog openFileDlg = new OpenFileDialog();
                openFileDlg.Title = Resources.strSelectImportFileLocation;
                openFileDlg.Filter = @"Excel Workbook(*.csv)|*.csv";
                openFileDlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                openFileDlg.AddExtension = true;
                dlg.curDialog = openFileDlg;
                // Import shows the unique and clear options that export hides.
                dlg.uniqueChkBox.Visible = true;
                dlg.clearChkBox.Visible = true;
                dlg.Text = Resources.strImportPasswords;
                dlg.dlgGroupBox.Text = Resources.strImportSettings;
                if (dlg.ShowDialog() == DialogResult.Cancel)
                {
                    openFileDlg.Dispose();
                    return;
                } // Canceled
                path = dlg.FilePath;
                openFileDlg.Dispose();
                // A null or empty path ends the import with no message.
                if (String.IsNullOrEmpty(path))
                {
                    return;
                }

                bool fileExists = false;
                // Any exception from the existence check is treated as a missing file, so bad
                // paths end in the same Cannot open file message.
                try
                {
                    fileExists = File.Exists(path);
                }
                catch (Exception)
                {
                }
                if (!fileExists)
                {
                    MessageBox.Show(
                        @"Cannot open file",
                        Resources.strMessageLock,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Hand);
                    Log.Debug(string.Format(@"Import CSV: cannot open file {0}", path));
                    return;
                }

                System.Data.DataTable dt = Const.preferences.EmailPasswords.EmailPasswords;
                System.Data.DataColumn[] primaryKeyCols = null;
                // With unique checked, the table's first column is passed as the key column set;
                // otherwise null is passed and no key columns are given.
                if (dlg.uniqueChkBox.Checked)
                {
                    primaryKeyCols = new System.Data.DataColumn[1];
                    primaryKeyCols[0] = dt.Columns[0];
                }
                try
                {

                    // The header and clear check boxes are passed straight through; the table is
                    // passed by ref, so the call may replace the local reference.
                    Classes.Utility.CSVConvertor.LoadCsv(
                                                ref dt, path, 
                                                dlg.headerChkBox.Checked,
                                                dlg.clearChkBox.Checked,
                                                primaryKeyCols);
                }
                catch (IOException ioEx)
                {
                    // I/O failures show the exception text followed by the hint to close
                    // applications using the file; any other exception goes to
                    // Helpers.ShowException instead.
                    MessageBox.Show(
                        string.Format("{0}{1}{2}", ioEx.Message, Environment.NewLine, Resources.strTryToCloseAppsUsingThisFile),
                        Resources.strIOException,
                        MessageBoxButtons.OK,
                           MessageBoxIcon.Hand);
                    return;
                }
                catch (Exception ex)
                {
                    Helpers.ShowException(ex, true);
                    return;
                }
                MessageBox.Show(
                    Resources.strPasswordsImportedSuccesfully,
                    Resources.MSGBOX_TITLE);
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            using (frmImportExpordPwdDlg dlg = new frmImportExpordPwdDlg())
            {
                string path;
                SaveFileDialog saveFileDlg = new SaveFileDialog();
                saveFileDlg.Title = Resources.strSelectExportFileLocation;
                saveFileDlg.Filter = @"Excel Workbook(*.csv)|*.csv";
                saveFileDlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                saveFileDlg.AddExtension = true;
                dlg.curDialog = saveFileDlg;
                dlg.uniqueChkBox.Visible = false;
                dlg.clearChkBox.Visible = false;
                // Two option check boxes are hidden, so the dialog shrinks by twice one check
                // box's height: a 17-pixel check box takes 34 pixels off.
                var curSize = dlg.Size;
                curSize.Height -= dlg.clearChkBox.Height * 2;
                dlg.Size = curSize;
                dlg.Text = Resources.strExportPasswords;
                dlg.dlgGroupBox.Text = Resources.strExportSettings;
                if (dlg.ShowDialog() == DialogResult.Cancel)
                {
                    saveFileDlg.Dispose();
                    return;
                } // Canceled
                path = dlg.FilePath;
                saveFileDlg.Dispose();
                if (String.IsNullOrEmpty(path))
                {
                    return;
                }
                try
                {
                    // Resolves a relative path against the current directory; a malformed path is
                    // reported through Helpers.ShowException and nothing is written.
                    path = Path.GetFullPath(path);
                }
                catch (Exception ex)
                {
                    Helpers.ShowException(ex, false);
                    return;
                }
   

                System.Data.DataTable dt = Const.preferences.EmailPasswords.EmailPasswords;
                try
                {
                    // Writes the whole stored password table, with the header option passed
                    // through unchanged.
                    Classes.Utility.CSVConvertor.SaveCsv(dt, path, dlg.headerChkBox.Checked);
                }
                catch (IOException ioEx)
                {
                    MessageBox.Show(
                        string.Format("{0}{1}{2}", ioEx.Message, Environment.NewLine, Resources.strTryToCloseAppsUsingThisFile),
                        Resources.strIOException,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Hand);
                    return;
                }
                catch (Exception ex)
                {
                    Helpers.ShowException(ex, true);
                    return;
                }
                MessageBox.Show(Resources.strPasswordsExportedSuccesfully, Resources.MSGBOX_TITLE);
            }
        }

        /// <summary>
        /// Recomputed on every show and hide: export is enabled only when preferences exist and the
        /// password table has at least one row.
        /// </summary>
        private void tabEncryptionSettings_VisibleChanged(object sender, EventArgs e)
        {
            if (null == Const.preferences)
            {
                button1.Enabled = false;
            }
            else
            {
                System.Data.DataTable dt = Const.preferences.EmailPasswords.EmailPasswords;
                button1.Enabled = 0 != dt.Rows.Count;
            }
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

   
        /// <summary>
        /// The buttons anchor to the bottom right, so the import and export buttons stay in the
        /// corner when the page grows beyond its minimum size.
        /// </summary>
        private void InitializeComponent()
        {
            this.button1 = new System.Windows.Forms.Button();
            this.importPwdBtn = new System.Windows.Forms.Button();
            this.office2003HeaderSub2 = new CodeIntellects.Office2003Controls.Office2003HeaderSub();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.selectionDefaultEnctyptionMethod = new ComboBox();
            this.office2003HeaderSub1 = new CodeIntellects.Office2003Controls.Office2003HeaderSub();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.uxEncryptByDefault = new System.Windows.Forms.CheckBox();
            this.uxNeverStorePasswords = new System.Windows.Forms.CheckBox();
            this.uxEncryptAll = new System.Windows.Forms.CheckBox();
            this.uxDecryptInbound = new System.Windows.Forms.CheckBox();
            this.office2003HeaderSub2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.office2003HeaderSub1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.button1.AutoSize = true;
            this.button1.Location = new System.Drawing.Point(210, 264);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(110, 23);
            this.button1.TabIndex = 2;
            this.button1.Text = "Export Passwords";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // importPwdBtn
            // 
            this.importPwdBtn.AccessibleName = "Import Passwords";
            this.importPwdBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.importPwdBtn.AutoSize = true;
            this.importPwdBtn.Location = new System.Drawing.Point(92, 264);
            this.importPwdBtn.Name = "importPwdBtn";
            this.importPwdBtn.Size = new System.Drawing.Size(110, 23);
            this.importPwdBtn.TabIndex = 5;
            this.importPwdBtn.Text = "Import Passwords";
            this.importPwdBtn.UseVisualStyleBackColor = true;
            this.importPwdBtn.Click += new System.EventHandler(this.importPwdBtn_Click);
            // 
            // office2003HeaderSub2
            // 
            this.office2003HeaderSub2.BackColor = System.Drawing.SystemColors.Control;
            this.office2003HeaderSub2.Controls.Add(this.groupBox1);
            this.office2003HeaderSub2.Location = new System.Drawing.Point(3, 133);
            this.office2003HeaderSub2.Name = "office2003HeaderSub2";
            this.office2003HeaderSub2.Size = new System.Drawing.Size(317, 66);
            this.office2003HeaderSub2.TabIndex = 4;
            this.office2003HeaderSub2.TitleFont = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.office2003HeaderSub2.TitleText = "Default Encryption Method";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.selectionDefaultEnctyptionMethod);
            this.groupBox1.Dock = DockStyle.Fill;
            this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(317, 66);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;

            selectionDefaultEnctyptionMethod.DropDownStyle = ComboBoxStyle.DropDownList;
            selectionDefaultEnctyptionMethod.FormattingEnabled = true;
            selectionDefaultEnctyptionMethod.Location = new System.Drawing.Point(17, 32);
            selectionDefaultEnctyptionMethod.Name = "selectionDefaultEnctyptionMethod";
            selectionDefaultEnctyptionMethod.Size = new System.Drawing.Size(281, 21);
            selectionDefaultEnctyptionMethod.TabIndex = 8;
            // 
            // office2003HeaderSub1
            // 
            this.office2003HeaderSub1.BackColor = System.Drawing.SystemColors.Control;
            this.office2003HeaderSub1.Controls.Add(this.groupBox2);
            this.office2003HeaderSub1.Location = new System.Drawing.Point(3, 3);
            this.office2003HeaderSub1.Name = "office2003HeaderSub1";
            this.office2003HeaderSub1.Size = new System.Drawing.Size(317, 124);
            this.office2003HeaderSub1.TabIndex = 3;
            this.office2003HeaderSub1.TitleFont = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.office2003HeaderSub1.TitleText = "Email Encryption Options";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.uxEncryptByDefault);
            this.groupBox2.Controls.Add(this.uxNeverStorePasswords);
            this.groupBox2.Controls.Add(this.uxEncryptAll);
            this.groupBox2.Controls.Add(this.uxDecryptInbound);
            this.groupBox2.Dock = DockStyle.Fill;
            this.groupBox2.Location = new System.Drawing.Point(0, 0);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(317, 124);
            this.groupBox2.TabIndex = 7;
            this.groupBox2.TabStop = false;
            // 
            // uxEncryptByDefault
            // 
            this.uxEncryptByDefault.AutoSize = true;
            this.uxEncryptByDefault.Location = new System.Drawing.Point(17, 29);
            this.uxEncryptByDefault.Name = "uxEncryptByDefault";
            this.uxEncryptByDefault.Size = new System.Drawing.Size(201, 17);
            this.uxEncryptByDefault.TabIndex = 7;
            this.uxEncryptByDefault.Text = "Set message encryption default to on";
            this.uxEncryptByDefault.UseVisualStyleBackColor = true;
            // 
            // uxNeverStorePasswords
            // 
            this.uxNeverStorePasswords.AutoSize = true;
            this.uxNeverStorePasswords.Location = new System.Drawing.Point(17, 98);
            this.uxNeverStorePasswords.Name = "uxNeverStorePasswords";
            this.uxNeverStorePasswords.Size = new System.Drawing.Size(129, 17);
            this.uxNeverStorePasswords.TabIndex = 10;
            this.uxNeverStorePasswords.Text = "Never store password";
            this.uxNeverStorePasswords.UseVisualStyleBackColor = true;
            // 
            // uxEncryptAll
            // 
            this.uxEncryptAll.AutoSize = true;
            this.uxEncryptAll.Location = new System.Drawing.Point(17, 75);
            this.uxEncryptAll.Name = "uxEncryptAll";
            this.uxEncryptAll.Size = new System.Drawing.Size(184, 17);
            this.uxEncryptAll.TabIndex = 9;
            this.uxEncryptAll.Text = "Encrypt all outbound attachments";
            this.uxEncryptAll.UseVisualStyleBackColor = true;
            // 
            // uxDecryptInbound
            // 
            this.uxDecryptInbound.AutoSize = true;
            this.uxDecryptInbound.Location = new System.Drawing.Point(17, 52);
            this.uxDecryptInbound.Name = "uxDecryptInbound";
            this.uxDecryptInbound.Size = new System.Drawing.Size(267, 17);
            this.uxDecryptInbound.TabIndex = 8;
            this.uxDecryptInbound.Text = "Attempt to decrypt inbound messages automatically";
            this.uxDecryptInbound.UseVisualStyleBackColor = true;
            // 
            // tabEncryptionSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.importPwdBtn);
            this.Controls.Add(this.office2003HeaderSub2);
            this.Controls.Add(this.office2003HeaderSub1);
            this.Controls.Add(this.button1);
            this.MinimumSize = new System.Drawing.Size(304, 286);
            this.Name = "tabEncryptionSettings";
            this.Size = new System.Drawing.Size(330, 290);
            this.Load += new System.EventHandler(this.tabEncryptionSettings_Load);
            this.VisibleChanged += new System.EventHandler(this.tabEncryptionSettings_VisibleChanged);
            this.office2003HeaderSub2.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.office2003HeaderSub1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
   }
}
