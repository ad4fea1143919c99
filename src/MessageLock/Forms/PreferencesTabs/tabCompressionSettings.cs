/*
 * Shows and edits the attachment compression preferences held in Const.preferences. Two check
 * boxes control compressing outbound attachments and unzipping received archives, and four radio
 * buttons choose how archive files are named, one of them paired with a fixed-name text box. On
 * Load the page marks itself loaded and copies the preferences into the controls through UpdateUI.
 * Save copies them back, but only after that first load. The fixed-name box is enabled only while
 * its radio button is checked, and it rejects keystrokes that cannot appear in a file name.
 */
namespace MessageLock.Forms.PreferencesTabs
{
    using System;
    using System.Windows.Forms;

    public class tabCompressionSettings : UserControl, IPreferenceTab
    {
        private CodeIntellects.Office2003Controls.Office2003HeaderSub office2003HeaderSub1;
        private CodeIntellects.Office2003Controls.Office2003HeaderSub office2003HeaderSub2;
        private GroupBox groupBox1;
        private CheckBox checkBoxUnzipAll;
        private CheckBox checkBoxCompressAll;
        private GroupBox groupBox2;
        private RadioButton radioButtonThisName;
        private RadioButton radioButtonRandom;
        private RadioButton radioButtonDateStamp;
        private TextBox textBoxUseThis;
        private RadioButton radioButtonRecipient;
        private ErrorProvider errorProvider;

        /// <summary>
        /// Set on first Load; Save does nothing until then, so a page that was never shown cannot
        /// overwrite the stored preferences with the designer's unchecked defaults.
        /// </summary>
        private bool loaded = false;
        private System.ComponentModel.IContainer components = null;

        public tabCompressionSettings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Wired to all four radio buttons, so the text box follows the naming choice whichever
        /// button changes.
        /// </summary>
        private void radioButtonThisName_CheckedChanged(object sender, EventArgs e)
        {
            textBoxUseThis.Enabled = radioButtonThisName.Checked;
        }

        private void tabCompressionSettings_Load(object sender, EventArgs e)
        {
            // loaded is set before UpdateUI, so Save stays active even if filling the controls
            // throws.
            try
            {
                loaded = true;
                UpdateUI();
            }
            catch (Exception)
            {
            }
        }

        public void UpdateUI()
        {
            if (Const.preferences == null) return;
            checkBoxUnzipAll.Checked = Const.preferences.ExtractAttachments;
            checkBoxCompressAll.Checked = Const.preferences.CompressAttachments;
            // Any naming method other than the three tested here falls through to the fixed-name
            // radio button.
            if (Const.preferences.CompressedFileNamingMethod == CompressedFileNamingMethods.RecipientAndSubject)
            {
                radioButtonRecipient.Checked = true;
            }
            else if (Const.preferences.CompressedFileNamingMethod == CompressedFileNamingMethods.DateTimeStamp)
            {
                radioButtonDateStamp.Checked = true;
            }
            else if (Const.preferences.CompressedFileNamingMethod == CompressedFileNamingMethods.RandomString)
            {
                radioButtonRandom.Checked = true;
            }
            else
            {
                radioButtonThisName.Checked = true;
            }
            // Set directly because checking a radio button that is already checked raises no
            // CheckedChanged event.
            textBoxUseThis.Enabled = radioButtonThisName.Checked;
            textBoxUseThis.Text = Const.preferences.StaticFileName;
        }

        public void Save()
        {
            if (!loaded) return;
            Const.preferences.ExtractAttachments = checkBoxUnzipAll.Checked;
            Const.preferences.CompressAttachments = checkBoxCompressAll.Checked;
            if (radioButtonRecipient.Checked)
            {
                Const.preferences.CompressedFileNamingMethod = CompressedFileNamingMethods.RecipientAndSubject;
            }
            else if (radioButtonDateStamp.Checked)
            {
                Const.preferences.CompressedFileNamingMethod = CompressedFileNamingMethods.DateTimeStamp;
            }
            else if (radioButtonRandom.Checked)
            {
                Const.preferences.CompressedFileNamingMethod = CompressedFileNamingMethods.RandomString;
            }
            else // radioButtonThisName
            {
                Const.preferences.CompressedFileNamingMethod = CompressedFileNamingMethods.StaticString;
                // StaticFileName is written only when the fixed-name option is chosen; the other
                // choices keep the last stored name.
                if (null != textBoxUseThis.Text)
                    Const.preferences.StaticFileName = textBoxUseThis.Text;
            }
        }

        public void Cancel()
        {
        }

        private void checkBoxCompressAll_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void textBoxUseThis_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Example: typing '?' matches an entry of Path.GetInvalidFileNameChars, so Handled
            // becomes true and the character is dropped; control characters such as Backspace
            // always pass.
            bool isValidChar = true;

            if (Char.IsControl(e.KeyChar))
            {
                isValidChar = true;

            }
            else
            {
                foreach (char item in System.IO.Path.GetInvalidFileNameChars())
                {
                    if (item == e.KeyChar)
                    {
                        isValidChar = false;
                        break;
                    }
                }
            }
            e.Handled = !isValidChar;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.errorProvider = new ErrorProvider(components);
            this.office2003HeaderSub2 = new CodeIntellects.Office2003Controls.Office2003HeaderSub();
            this.groupBox2 = new GroupBox();
            this.radioButtonThisName = new RadioButton();
            this.radioButtonRandom = new RadioButton();
            this.radioButtonDateStamp = new RadioButton();
            this.textBoxUseThis = new TextBox();
            this.radioButtonRecipient = new RadioButton();
            this.office2003HeaderSub1 = new CodeIntellects.Office2003Controls.Office2003HeaderSub();
            this.groupBox1 = new GroupBox();
            this.checkBoxUnzipAll = new CheckBox();
            this.checkBoxCompressAll = new CheckBox();

            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.office2003HeaderSub2.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.office2003HeaderSub1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // office2003HeaderSub2
            // 
            this.office2003HeaderSub2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.office2003HeaderSub2.BackColor = System.Drawing.SystemColors.Control;
            this.office2003HeaderSub2.Controls.Add(this.groupBox2);
            this.office2003HeaderSub2.Location = new System.Drawing.Point(3, 108);
            this.office2003HeaderSub2.MinimumSize = new System.Drawing.Size(338, 0);
            this.office2003HeaderSub2.Name = "office2003HeaderSub2";
            this.office2003HeaderSub2.Size = new System.Drawing.Size(338, 148);
            this.office2003HeaderSub2.TabIndex = 3;
            this.office2003HeaderSub2.TitleFont = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.office2003HeaderSub2.TitleText = "Attachment File Naming";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.radioButtonThisName);
            this.groupBox2.Controls.Add(this.radioButtonRandom);
            this.groupBox2.Controls.Add(this.radioButtonDateStamp);
            this.groupBox2.Controls.Add(this.textBoxUseThis);
            this.groupBox2.Controls.Add(this.radioButtonRecipient);
            this.groupBox2.Dock = DockStyle.Fill;
            this.groupBox2.Location = new System.Drawing.Point(0, 0);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(338, 148);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "groupBox2";
            // 
            // radioButtonThisName
            // 
            this.radioButtonThisName.AutoSize = true;
            this.radioButtonThisName.Location = new System.Drawing.Point(13, 96);
            this.radioButtonThisName.Name = "radioButtonThisName";
            this.radioButtonThisName.Size = new System.Drawing.Size(205, 17);
            this.radioButtonThisName.TabIndex = 13;
            this.radioButtonThisName.TabStop = true;
            this.radioButtonThisName.Text = "Always use this name for attachments:";
            this.radioButtonThisName.UseVisualStyleBackColor = true;
            this.radioButtonThisName.CheckedChanged += new System.EventHandler(this.radioButtonThisName_CheckedChanged);
            // 
            // radioButtonRandom
            // 
            this.radioButtonRandom.AutoSize = true;
            this.radioButtonRandom.Location = new System.Drawing.Point(13, 73);
            this.radioButtonRandom.Name = "radioButtonRandom";
            this.radioButtonRandom.Size = new System.Drawing.Size(122, 17);
            this.radioButtonRandom.TabIndex = 12;
            this.radioButtonRandom.TabStop = true;
            this.radioButtonRandom.Text = "Use a random string.";
            this.radioButtonRandom.UseVisualStyleBackColor = true;
            this.radioButtonRandom.CheckedChanged += new System.EventHandler(this.radioButtonThisName_CheckedChanged);
            // 
            // radioButtonDateStamp
            // 
            this.radioButtonDateStamp.AutoSize = true;
            this.radioButtonDateStamp.Location = new System.Drawing.Point(13, 50);
            this.radioButtonDateStamp.Name = "radioButtonDateStamp";
            this.radioButtonDateStamp.Size = new System.Drawing.Size(154, 17);
            this.radioButtonDateStamp.TabIndex = 11;
            this.radioButtonDateStamp.TabStop = true;
            this.radioButtonDateStamp.Text = "Use a date and time stamp.";
            this.radioButtonDateStamp.UseVisualStyleBackColor = true;
            this.radioButtonDateStamp.CheckedChanged += new System.EventHandler(this.radioButtonThisName_CheckedChanged);
            // 
            // textBoxUseThis
            // 
            this.textBoxUseThis.Location = new System.Drawing.Point(33, 119);
            this.textBoxUseThis.MaxLength = 50;
            this.textBoxUseThis.Name = "textBoxUseThis";
            this.textBoxUseThis.Size = new System.Drawing.Size(227, 20);
            this.textBoxUseThis.TabIndex = 9;
            this.textBoxUseThis.KeyPress += textBoxUseThis_KeyPress;
            // 
            // radioButtonRecipient
            // 
            this.radioButtonRecipient.AutoSize = true;
            this.radioButtonRecipient.Location = new System.Drawing.Point(13, 27);
            this.radioButtonRecipient.Name = "radioButtonRecipient";
            this.radioButtonRecipient.Size = new System.Drawing.Size(247, 17);
            this.radioButtonRecipient.TabIndex = 10;
            this.radioButtonRecipient.TabStop = true;
            this.radioButtonRecipient.Text = "Use a combination of the recipient and subject.";
            this.radioButtonRecipient.UseVisualStyleBackColor = true;
            this.radioButtonRecipient.CheckedChanged += new System.EventHandler(this.radioButtonThisName_CheckedChanged);
            // 
            // office2003HeaderSub1
            // 
            this.office2003HeaderSub1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.office2003HeaderSub1.BackColor = System.Drawing.SystemColors.Control;
            this.office2003HeaderSub1.Controls.Add(this.groupBox1);
            this.office2003HeaderSub1.Location = new System.Drawing.Point(3, 3);
            this.office2003HeaderSub1.MinimumSize = new System.Drawing.Size(338, 0);
            this.office2003HeaderSub1.Name = "office2003HeaderSub1";
            this.office2003HeaderSub1.Size = new System.Drawing.Size(338, 99);
            this.office2003HeaderSub1.TabIndex = 2;
            this.office2003HeaderSub1.TitleFont = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.office2003HeaderSub1.TitleText = "Attachment Compression";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.checkBoxUnzipAll);
            this.groupBox1.Controls.Add(this.checkBoxCompressAll);
            this.groupBox1.Dock = DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(338, 99);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "groupBox1";
            // 
            // checkBoxUnzipAll
            // 
            this.checkBoxUnzipAll.AutoSize = true;
            this.checkBoxUnzipAll.Location = new System.Drawing.Point(13, 70);
            this.checkBoxUnzipAll.Name = "checkBoxUnzipAll";
            this.checkBoxUnzipAll.Size = new System.Drawing.Size(213, 17);
            this.checkBoxUnzipAll.TabIndex = 5;
            this.checkBoxUnzipAll.Text = "Automatically unzip all received zip files.";
            this.checkBoxUnzipAll.UseVisualStyleBackColor = true;
            // 
            // checkBoxCompressAll
            // 
            this.checkBoxCompressAll.AutoSize = true;
            this.checkBoxCompressAll.Location = new System.Drawing.Point(13, 39);
            this.checkBoxCompressAll.Name = "checkBoxCompressAll";
            this.checkBoxCompressAll.Size = new System.Drawing.Size(197, 17);
            this.checkBoxCompressAll.TabIndex = 3;
            this.checkBoxCompressAll.Text = "Compress all outbound attachments.";
            this.checkBoxCompressAll.UseVisualStyleBackColor = true;
            this.checkBoxCompressAll.CheckedChanged += new System.EventHandler(this.checkBoxCompressAll_CheckedChanged);

            // 
            // tabCompressionSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.office2003HeaderSub2);
            this.Controls.Add(this.office2003HeaderSub1);
            this.MaximumSize = new System.Drawing.Size(345, 261);
            this.MinimumSize = new System.Drawing.Size(345, 261);
            this.Name = "tabCompressionSettings";
            this.Size = new System.Drawing.Size(345, 261);
            this.Load += new System.EventHandler(this.tabCompressionSettings_Load);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.office2003HeaderSub2.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.office2003HeaderSub1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
