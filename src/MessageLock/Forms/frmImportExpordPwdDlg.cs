/*
 * Asks where to import the password table from or export it to, and how. The caller hands in the
 * open or save dialog that Browse runs (curDialog), titles the form and its group box, and hides
 * the import-only options before ShowDialog. FilePath is what the path box holds on OK. The check
 * boxes are read by the caller: header = the file has no header line to write or check, unique =
 * skip rows whose address is already listed, clear = empty the table before the import.
 */
using System;
using System.Windows.Forms;

namespace MessageLock.Forms
{
    public class frmImportExpordPwdDlg : Form
    {
        /// <summary>
        /// Must be assigned before Browse is clicked, because uxBrowse_Click uses it directly.
        /// </summary>
        public FileDialog curDialog;
        public GroupBox dlgGroupBox;
        public CheckBox headerChkBox;
        public CheckBox uniqueChkBox;
        public CheckBox clearChkBox;
        private Label uxPathLabel;
        private TextBox uxPath;
        private Button uxBrowse;
        private Button uxOk;
        private Button uxCancel;

        public string FilePath
        {
            // Trimmed on every read, so spaces typed or pasted around a path are dropped. An empty
            // box gives an empty string, and nothing here checks that the file exists.
            get { return uxPath.Text.Trim(); }
        }

        public frmImportExpordPwdDlg()
        {
            InitializeComponent();
        }

        private void uxBrowse_Click(object sender, EventArgs e)
        {
            // Seeds the file dialog with the typed path; if the user cancels the file dialog, the
            // box keeps its old text.
            curDialog.FileName = uxPath.Text;
            if (curDialog.ShowDialog(this) == DialogResult.OK)
                uxPath.Text = curDialog.FileName;
        }

        private void InitializeComponent()
        {
            this.uxPathLabel = new System.Windows.Forms.Label();
            this.uxPath = new System.Windows.Forms.TextBox();
            this.uxBrowse = new System.Windows.Forms.Button();
            this.dlgGroupBox = new System.Windows.Forms.GroupBox();
            this.headerChkBox = new System.Windows.Forms.CheckBox();
            this.uniqueChkBox = new System.Windows.Forms.CheckBox();
            this.clearChkBox = new System.Windows.Forms.CheckBox();
            this.uxOk = new System.Windows.Forms.Button();
            this.uxCancel = new System.Windows.Forms.Button();
            this.dlgGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxPathLabel
            // 
            this.uxPathLabel.AutoSize = true;
            this.uxPathLabel.Location = new System.Drawing.Point(12, 15);
            this.uxPathLabel.Name = "uxPathLabel";
            this.uxPathLabel.Text = "File:";
            // 
            // uxPath
            // 
            this.uxPath.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.uxPath.Location = new System.Drawing.Point(45, 12);
            this.uxPath.Name = "uxPath";
            this.uxPath.Size = new System.Drawing.Size(250, 20);
            this.uxPath.TabIndex = 0;
            // 
            // uxBrowse
            // 
            this.uxBrowse.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.uxBrowse.Location = new System.Drawing.Point(301, 10);
            this.uxBrowse.Name = "uxBrowse";
            this.uxBrowse.Size = new System.Drawing.Size(75, 23);
            this.uxBrowse.TabIndex = 1;
            this.uxBrowse.Text = "Browse...";
            this.uxBrowse.Click += new System.EventHandler(this.uxBrowse_Click);
            // 
            // dlgGroupBox
            // 
            this.dlgGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.dlgGroupBox.Controls.Add(this.headerChkBox);
            this.dlgGroupBox.Controls.Add(this.uniqueChkBox);
            this.dlgGroupBox.Controls.Add(this.clearChkBox);
            this.dlgGroupBox.Location = new System.Drawing.Point(12, 42);
            this.dlgGroupBox.Name = "dlgGroupBox";
            this.dlgGroupBox.Size = new System.Drawing.Size(364, 85);
            this.dlgGroupBox.TabIndex = 2;
            this.dlgGroupBox.TabStop = false;
            // 
            // headerChkBox
            // 
            this.headerChkBox.Location = new System.Drawing.Point(10, 19);
            this.headerChkBox.Name = "headerChkBox";
            this.headerChkBox.Size = new System.Drawing.Size(340, 17);
            this.headerChkBox.TabIndex = 0;
            this.headerChkBox.Text = "Ignore header (no line of column names)";
            // 
            // uniqueChkBox
            // 
            this.uniqueChkBox.Location = new System.Drawing.Point(10, 40);
            this.uniqueChkBox.Name = "uniqueChkBox";
            this.uniqueChkBox.Size = new System.Drawing.Size(340, 17);
            this.uniqueChkBox.TabIndex = 1;
            this.uniqueChkBox.Text = "Skip addresses already in the list";
            // 
            // clearChkBox
            // 
            this.clearChkBox.Location = new System.Drawing.Point(10, 61);
            this.clearChkBox.Name = "clearChkBox";
            this.clearChkBox.Size = new System.Drawing.Size(340, 17);
            this.clearChkBox.TabIndex = 2;
            this.clearChkBox.Text = "Clear the list before importing";
            // 
            // uxOk
            // 
            this.uxOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.uxOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.uxOk.Location = new System.Drawing.Point(220, 137);
            this.uxOk.Name = "uxOk";
            this.uxOk.Size = new System.Drawing.Size(75, 23);
            this.uxOk.TabIndex = 3;
            this.uxOk.Text = "OK";
            // 
            // uxCancel
            // 
            this.uxCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.uxCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.uxCancel.Location = new System.Drawing.Point(301, 137);
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.Size = new System.Drawing.Size(75, 23);
            this.uxCancel.TabIndex = 4;
            this.uxCancel.Text = "Cancel";
            // 
            // frmImportExpordPwdDlg
            // 
            this.AcceptButton = this.uxOk;
            this.CancelButton = this.uxCancel;
            this.ClientSize = new System.Drawing.Size(388, 172);
            this.Controls.Add(this.uxPathLabel);
            this.Controls.Add(this.uxPath);
            this.Controls.Add(this.uxBrowse);
            this.Controls.Add(this.dlgGroupBox);
            this.Controls.Add(this.uxOk);
            this.Controls.Add(this.uxCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmImportExpordPwdDlg";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.dlgGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
