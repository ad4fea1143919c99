/*
 * Shows the protected archives attached to a mail item in a modal window and lets the user unpack
 * them either onto disk or back into the message. Show builds the form, fills attachmentList from
 * the mail item and opens the dialog over the Outlook inspector window. The Load handler then adds
 * the columns and fills the list. The two toolbar buttons run ExternalExtract or ExtractInEmail,
 * and each of these closes the form when it is done. Each form creates its own temporary folder
 * when it is built and removes it in Dispose, which the using block in Show triggers once the
 * dialog has closed.
 */
using System;
using System.Runtime.InteropServices;
using System.Resources;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;
using System.IO;

using MessageLock.Classes;
using MessageLock.Forms.PreferencesTabs;
using Interop.XceedZip;

namespace MessageLock.Forms
{
	internal partial class frmZipViewer : System.Windows.Forms.Form
	{
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton btnExtern;
        private System.Windows.Forms.ToolStripButton toolStripButtonEmail;
        private System.Windows.Forms.ToolStripContainer toolStripContainer1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Guards ExternalExtract against re-entry: it is set while the folder dialog and
        /// extraction run and cleared in the finally block, so a second click in the meantime
        /// returns at once.
        /// </summary>
        private bool is_dialog_showed;
        
        /// <summary>
        /// Filled from the mail item by InitAttachmentList; when it is empty, Show tells the user
        /// and opens no window.
        /// </summary>
        private System.Collections.ArrayList attachmentList = null;

        private BaseMailItem oMailItem = null;
        /// <summary>
        /// Created with every form instance, before the constructor body runs, and deleted
        /// recursively in Dispose; ExternalExtract uses a local variable of the same name instead.
        /// </summary>
        private string tempFolder = MessageLock.Utils.Files.CreateTempFolder();
        /// <summary>
        /// One-based position into attachmentList, set to 1 by InitAttachmentList; code that
        /// indexes the list subtracts 1.
        /// </summary>
        private int attachmentIndex = 0;
        /// <summary>
        /// Starts empty and is passed by ref to DecompressionEngine.DecompressFiles in
        /// ExternalExtract, so the engine can replace it; it is also the file that is deleted when
        /// that extraction yields no folder.
        /// </summary>
        private string compressedFilePath = "";

		internal frmZipViewer()
		{
            this.Visible = false;
            is_dialog_showed = false;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            this.BringToFront();
		} // frmZipViewer() constructor

        internal static void Show(BaseMailItem mailItem)
        {
            try
            {
                // The using block disposes the form on every exit, including the early return when
                // there are no attachments, so the temporary folder is always removed.
                using (frmZipViewer form = new frmZipViewer())
                {
                    form.oMailItem = mailItem;
                    form.InitAttachmentList();
                
                    // InitAttachmentList must run before this check, because attachmentList is
                    // null until then.
                    if (form.attachmentList.Count == 0)
                    {
                        MessageBox.Show("This email does not contain any MessageLock attachments.");
                        return;
                    } 
           
                    WelneVik.Impl.Windows.WindowWrapper ownerWindow = WelneVik.Impl.SolterexUtility.GetOutlookWindowHandle(mailItem.Inspector.MInspector);
                    
                    form.ShowDialog(ownerWindow);

                    // The inspector is closed only after the modal dialog returns; an exception
                    // anywhere above skips this step and is shown by the catch below.
                    mailItem.Inspector.Close(true);
                    
                } // using
            }
            catch (Exception ex)
            {
                MessageLock.Classes.Utility.Helpers.ShowException(ex, true);
            }
        } // Show()

        protected override void Dispose(bool disposing)
        {
            // Only IOException is ignored, so a folder that is still locked is left behind instead
            // of stopping disposal.
            try { System.IO.Directory.Delete(tempFolder, true); }
            catch(System.IO.IOException){}

            oMailItem = null;
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmZipViewer));
            this.listView1 = new System.Windows.Forms.ListView();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.btnExtern = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonEmail = new System.Windows.Forms.ToolStripButton();
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.toolStrip1.SuspendLayout();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // listView1
            // 
            this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView1.FullRowSelect = true;
            this.listView1.GridLines = true;
            this.listView1.Location = new System.Drawing.Point(0, 0);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(547, 244);
            this.listView1.TabIndex = 4;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnExtern,
            this.toolStripButtonEmail});
            this.toolStrip1.Location = new System.Drawing.Point(3, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(263, 39);
            this.toolStrip1.TabIndex = 0;
            // 
            // btnExtern
            // 
            this.btnExtern.Image = ((System.Drawing.Image)(resources.GetObject("btnExtern.Image")));
            this.btnExtern.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnExtern.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnExtern.Name = "btnExtern";
            this.btnExtern.Size = new System.Drawing.Size(102, 36);
            this.btnExtern.Text = "Save to Disk";
            this.btnExtern.ToolTipText = "External Extraction";
            this.btnExtern.Click += new System.EventHandler(this.btnExtern_Click);
            // 
            // toolStripButtonEmail
            // 
            this.toolStripButtonEmail.Image = global::MessageLock.Resources.btnExtractInMail_Glyph;
            this.toolStripButtonEmail.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripButtonEmail.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonEmail.Name = "toolStripButtonEmail";
            this.toolStripButtonEmail.Size = new System.Drawing.Size(118, 36);
            this.toolStripButtonEmail.Text = "Extract In Email";
            this.toolStripButtonEmail.ToolTipText = "Extract In Email";
            this.toolStripButtonEmail.Click += new System.EventHandler(this.toolStripButtonEmail_Click);
            // 
            // toolStripContainer1
            // 
            this.toolStripContainer1.ContentPanel.Controls.Add(this.listView1);
            this.toolStripContainer1.ContentPanel.Size = new System.Drawing.Size(547, 244);
            this.toolStripContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripContainer1.Location = new System.Drawing.Point(0, 0);
            this.toolStripContainer1.Name = "toolStripContainer1";
            this.toolStripContainer1.Size = new System.Drawing.Size(547, 283);
            this.toolStripContainer1.TabIndex = 5;
            this.toolStripContainer1.Text = "toolStripContainer1";
            // 
            // toolStripContainer1.TopToolStripPanel
            // 
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip1);
            // 
            // frmZipViewer
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(547, 283);
            this.Controls.Add(this.toolStripContainer1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmZipViewer";
            this.ShowInTaskbar = false;
            this.Text = "Text Set By Code";
            this.Load += new System.EventHandler(this.frmZipViewer_Load);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.ResumeLayout(false);

		} // InitializeComponent()
		#endregion

        private void frmZipViewer_Load(object sender, System.EventArgs e)
        {
            try
            {
                // TopMost stays on only while the list is being built and is switched off once
                // loading succeeds.
                TopMost = true;

                // Initialize Columns
                listView1.Columns.Add(@"File Name", (int)(30f * listView1.Font.SizeInPoints), HorizontalAlignment.Left);
                // Column widths scale with the list font: with an 8.25-point font, File Name gets
                // (int)(30 × 8.25) = 247 pixels, and Size and Ratio get (int)(10 × 8.25) = 82.
                listView1.Columns.Add(@"Compressed Size", (int)(20f * listView1.Font.SizeInPoints), HorizontalAlignment.Left);
                listView1.Columns.Add(@"Size", (int)(10f * listView1.Font.SizeInPoints), HorizontalAlignment.Left);
                listView1.Columns.Add(@"Ratio", (int)(10f * listView1.Font.SizeInPoints), HorizontalAlignment.Left);

                // When LoadFileList reports failure, the form closes at once and the title is
                // never set.
                if (!LoadFileList())
                {
                    this.Close();
                    return;
                }


                // attachmentIndex is one-based, so with the initial index of 1 the title shows
                // attachmentList[0].
                this.Text = @"MessageLock Viewer -" + this.attachmentList[this.attachmentIndex - 1] + @"-";
                this.TopMost = false;
            }
            catch (BaseMailItem.CancelPassException)
            {
                this.Close();
            }
            catch (Exception ex)
            {
                MessageLock.Classes.Utility.Helpers.ShowException(ex, true);
                this.Close();
            }
            // Runs after every path, including the ones that called Close, so the window becomes
            // visible only at the end of loading.
            this.Visible = true;
        } // frmZipViewer_Load()



        private void InitAttachmentList()
        {
            this.attachmentList = this.oMailItem.AttachmentsList;
            this.attachmentIndex = 1;
        } // InitAttachmentList()

        /// <summary>
        /// Adds one row per archive entry to the list; the fixed entry MessageLockInfo.txt is never
        /// listed.
        /// </summary>
        private void  zip_ListingFile(string sFilename, string sComment, int lSize, int lCompressedSize, short nCompressionRatio,
                                       xcdFileAttributes xAttributes, int lCRC, DateTime dtLastModified, DateTime dtLastAccessed, DateTime dtCreated, xcdCompressionMethod xMethod,
                                       bool bEncrypted, int lDiskNumber, bool bExcluded, xcdSkippingReason xReason)
        {
            try {
                if (sFilename == @"MessageLockInfo.txt") return;
                // An entry of size zero disables both extraction buttons for the rest of the
                // form's life; nothing here enables them again.
                if (lSize == 0)
                {
                    toolStripButtonEmail.Enabled = false;
                    btnExtern.Enabled = false;
                }

                System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem(sFilename, 0);

                item.SubItems.Add(MessageLock.Utils.Strings.FileBytesToString(lCompressedSize));
                item.SubItems.Add(MessageLock.Utils.Strings.FileBytesToString(lSize));
                // The ratio is shown as given: 42 becomes "42 % ".
                item.SubItems.Add(nCompressionRatio + @" % ");
                
                this.listView1.Items.Add(item);
                this.Refresh();
            }catch(Exception ex) {
                MessageLock.Classes.Utility.Helpers.ShowException(ex, true);
            }

        }

        /// <summary>
        /// Unpacks the attachment into the message itself and then closes the form in every case;
        /// nothing is extracted when the sender address is empty.
        /// </summary>
        private void ExtractInEmail()
        {
            Microsoft.Office.Interop.Outlook.MAPIFolder previousFolder = null;
            try {
                if(!string.IsNullOrEmpty(this.oMailItem.SenderEmailAddress))
                {
                    // The folder obtained here is handed back through the
                    // FlickFolder(previousFolder) overload in the finally block, even when
                    // extraction throws.
                    previousFolder = Connect.FlickFolder();

                    // Starts true so that inner attachments are still unzipped when ExtractInEmail
                    // returns false; after a successful extraction, the ExtractAttachments
                    // preference decides instead.
                    bool UnzipInboundAttachments = true;
                    if (oMailItem.ExtractInEmail(this.attachmentIndex))
                    {
                        this.oMailItem.Sync();
                        //Synchronized the current attachment list with the one in the options - need unzip now?
                        UnzipInboundAttachments = Utility.Const.preferences.ExtractAttachments;
                    } // if we can extract message safely in email
                    //
                    // for the case when sync was successful but full explosion for this message was not selected
                    if (UnzipInboundAttachments && oMailItem.UnzipInboundAttachments(false, false)) // if we can safely unzip some inner mime files...
                    {
                        this.oMailItem.Sync();
                    }
                } // if we can verify the sender
            }
            
            catch (BaseMailItem.CancelPassException)
            {
            }
            catch (Exception ex)
            {
                MessageLock.Classes.Utility.Helpers.ShowException(ex, true);
            }
            finally
            {
                if (!(null == previousFolder)) Connect.FlickFolder(previousFolder);
                this.Close();
            }
        } // ExtractInEmail()

        private void ExternalExtract()
        {
            if (is_dialog_showed) return;
            is_dialog_showed = true;

            // Shadows the tempFolder field; this local holds the folder produced by decompression
            // and is deleted in the finally block.
            string tempFolder = null;

            try
            {
                String sender = this.oMailItem.SenderEmailAddress; 
                if (string.IsNullOrEmpty(sender)) return;

                DirectoryDialog dd = new DirectoryDialog();
                dd.Title = "Select the target folder for extraction....";
                dd.BrowseFor = DirectoryDialog.BrowseForTypes.Directories;
                // An empty selection, such as a cancelled dialog, returns before anything is
                // decompressed.
                dd.ShowDialog(this);
                string targetFolder = dd.Selected;

                if (string.IsNullOrEmpty(targetFolder)) return;

                // extract external attachment from original archive to temp folder
                DecompressionEngine eng = new DecompressionEngine();
                // The first pass unpacks the attachment's outer archive; a null or empty result is
                // treated as a cancelled extraction, and the compressed file is deleted.
                tempFolder = eng.DecompressFiles(ref this.compressedFilePath, sender, this.oMailItem.MultipleRecipients, true, this.oMailItem.Direction);

                if(string.IsNullOrEmpty(tempFolder))
                {
                    try { MessageLock.Utils.Files.Delete(this.compressedFilePath); }
                    catch(System.IO.IOException){}
                    return;
                } // if full extraction was cancelled

                string[] filesResult = Directory.GetFiles(tempFolder);
                // When the outer archive holds exactly one file whose name passes ValidateSFXName,
                // that file is decompressed again with false as the fourth argument, and the new
                // folder replaces the first one as tempFolder.
                if (filesResult.Length == 1)
                {
                    string path = filesResult[0];
                    string fileName = Path.GetFileName(path);
                    if (Utils.Strings.ValidateSFXName(fileName))
                    {
                        string extractFolder = eng.DecompressFiles(ref path, sender, this.oMailItem.MultipleRecipients, false, this.oMailItem.Direction);
                        if (string.IsNullOrEmpty(extractFolder)) return; // cancelled; finally deletes tempFolder
                        filesResult = Directory.GetFiles(extractFolder);
                        Directory.Delete(tempFolder, true);
                        tempFolder = extractFolder;
                    }
                } // if resulting folder containes only self extractor archive

                // iterate over each file and extract archives
                for (int i = 0; i < filesResult.Length; i++)
                {
                    // The extension is lowercased, so "Report.ZIP" also counts as an inner
                    // archive; each inner archive is unpacked into its own folder, whose contents
                    // are moved to the target.
                    String ext = Path.GetExtension(filesResult[i]).ToLower();
                    if(ext == ".zip" || ext == ".aes" || ext == ".twofish")
                    {
                        eng = new DecompressionEngine();
                        String tempFolderResult = eng.DecompressFiles(ref filesResult[i], sender, this.oMailItem.MultipleRecipients, true, this.oMailItem.Direction);
                        // An inner archive that opens to nothing stays in tempFolder as it is.
                        if (string.IsNullOrEmpty(tempFolderResult)) continue;
                        Utils.Files.MoveFoldersContent(tempFolderResult, targetFolder);
                        try
                        {
                            Directory.Delete(tempFolderResult, true);
                            Utils.Files.Delete(filesResult[i]);
                        }
                        catch (IOException) { }
                    }
                    else
                    {
                        try
                        {
                            // File.Move throws IOException when the target already holds a file of
                            // that name; such a file is skipped here and left in tempFolder.
                            File.Move(filesResult[i], Path.Combine(targetFolder, Path.GetFileName(filesResult[i])));
                        }
                        catch(System.IO.IOException){}                    
                    }
                }
                // Moves whatever is left in tempFolder to the target before the form closes.
                Utils.Files.MoveFoldersContent(tempFolder, targetFolder);
                this.Close();
            }
            catch (BaseMailItem.CancelPassException)
            {
            }
            catch (Exception ex)
            {
                MessageLock.Classes.Utility.Helpers.ShowException(ex, true);
            }
            finally
            {
                is_dialog_showed = false;
                if (!string.IsNullOrEmpty(tempFolder))
                {
                    try
                    {
                        System.IO.Directory.Delete(tempFolder, true);
                    }
                    catch(System.IO.IOException){}
                }
            }
        } // ExternalExtract()

        /// <summary>
        /// Runs ExternalExtract, silently drops a CancelPassException and shows any other
        /// exception.
        /// </summary>
        private void lvwZipEntries_Click(object sender, System.EventArgs e)
        {
            try
            {
                ExternalExtract();
            }
            catch (BaseMailItem.CancelPassException)
            {
            }
            catch (Exception ex)
            {
                MessageLock.Classes.Utility.Helpers.ShowException(ex, true);
            }
        }

        private void toolStripButtonEmail_Click(object sender, EventArgs e)
        {
            try
            {
                ExtractInEmail();
            }
            catch (BaseMailItem.CancelPassException)
            {
            }
            catch (Exception ex)
            {
                MessageLock.Classes.Utility.Helpers.ShowException(ex, true);
            }
        }

        /// <summary>
        /// Needs no catch of its own because ExternalExtract handles its exceptions itself.
        /// </summary>
        private void btnExtern_Click(object sender, EventArgs e)
        {
            ExternalExtract();
        }
    } // class frmZipViewer
} // namespace
