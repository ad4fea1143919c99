/*
 * Hosts five child settings tabs in one tab control and implements IPreferenceTab. Save has the
 * compression and advanced tabs store their own values, then commits the three exclusion lists
 * held in the shared Const.preferences, which the exclusion tabs edit directly; Cancel rolls those
 * lists back.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MessageLock.Forms.PreferencesTabs
{
    public class tabsCompression : UserControl, IPreferenceTab
    {
        private TabControl tabControl1;
        private TabPage tabCompression;
        private TabPage tabPage2;
        private tabCompressionSettings tabCompressionSettings1;
        private tabAdvancedSettings tabAdvancedSettings1;
        private TabPage tabPage3;
        private tabExcludedExtensions tabExcludedExtensions1;
        private TabPage tabPage4;
        private tabExcludedDomains tabExcludedDomains1;
        private TabPage tabPage5;
        private tabExludedAddresses tabExludedAddresses1;
        /// <summary>
        /// Set in the constructor, so the guards in Save and UpdateUI always pass in the shown
        /// code.
        /// </summary>
        private bool loaded = false;
        private System.ComponentModel.IContainer components = null;

        public tabsCompression()
        {
            loaded = true;
            InitializeComponent();
        }

        public void Save()
        {  
            if (!loaded)
                return;
            
            tabCompressionSettings1.Save();
            tabAdvancedSettings1.Save();
            
            // The exclusion tabs are not asked to save; their edits sit in the shared
            // Const.preferences lists and are committed by these three calls.
            Const.preferences.UpdateExcludedDomains();
            Const.preferences.UpdateExcludedFileExtensions();
            Const.preferences.UpdateExcludedEmails();
        }

        /// <summary>
        /// Only the three exclusion lists are rolled back; the compression and advanced tabs are
        /// not touched here.
        /// </summary>
        public void Cancel()
        {
            Const.preferences.ExcludedDomains.RejectChanges();
            Const.preferences.ExcludedFileExtensions.RejectChanges();
            Const.preferences.ExcludedEmails.RejectChanges();
        }

        public void UpdateUI()
        {
            if (!loaded)
                return;

            tabCompressionSettings1.UpdateUI();
            tabAdvancedSettings1.UpdateUI();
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
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabCompression = new System.Windows.Forms.TabPage();
            this.tabCompressionSettings1 = new tabCompressionSettings();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.tabAdvancedSettings1 = new tabAdvancedSettings();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.tabExcludedExtensions1 = new tabExcludedExtensions();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.tabExcludedDomains1 = new tabExcludedDomains();
            this.tabPage5 = new System.Windows.Forms.TabPage();
            this.tabExludedAddresses1 = new tabExludedAddresses();
            this.tabControl1.SuspendLayout();
            this.tabCompression.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.tabPage4.SuspendLayout();
            this.tabPage5.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabCompression);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Controls.Add(this.tabPage4);
            this.tabControl1.Controls.Add(this.tabPage5);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(676, 373);
            this.tabControl1.TabIndex = 0;
            // 
            // tabCompression
            // 
            this.tabCompression.Controls.Add(this.tabCompressionSettings1);
            this.tabCompression.Location = new System.Drawing.Point(4, 22);
            this.tabCompression.Name = "tabCompression";
            this.tabCompression.Padding = new System.Windows.Forms.Padding(3);
            this.tabCompression.Size = new System.Drawing.Size(668, 347);
            this.tabCompression.TabIndex = 0;
            this.tabCompression.Text = "Compression";
            this.tabCompression.UseVisualStyleBackColor = true;
            // 
            // tabCompressionSettings1
            // 
            this.tabCompressionSettings1.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.tabCompressionSettings1.Location = new System.Drawing.Point(170, 41);
            this.tabCompressionSettings1.MaximumSize = new System.Drawing.Size(345, 261);
            this.tabCompressionSettings1.MinimumSize = new System.Drawing.Size(345, 261);
            this.tabCompressionSettings1.Name = "tabCompressionSettings1";
            this.tabCompressionSettings1.Size = new System.Drawing.Size(345, 261);
            this.tabCompressionSettings1.TabIndex = 0;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.tabAdvancedSettings1);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(668, 347);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Advanced Settings";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // tabAdvancedSettings1
            // 
            this.tabAdvancedSettings1.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.tabAdvancedSettings1.Location = new System.Drawing.Point(191, 46);
            this.tabAdvancedSettings1.Name = "tabAdvancedSettings1";
            this.tabAdvancedSettings1.Size = new System.Drawing.Size(322, 242);
            this.tabAdvancedSettings1.TabIndex = 0;
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.tabExcludedExtensions1);
            this.tabPage3.Location = new System.Drawing.Point(4, 22);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage3.Size = new System.Drawing.Size(668, 347);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "Excluded File Extensions";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // tabExcludedExtensions1
            // 
            this.tabExcludedExtensions1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabExcludedExtensions1.Location = new System.Drawing.Point(3, 3);
            this.tabExcludedExtensions1.Name = "tabExcludedExtensions1";
            this.tabExcludedExtensions1.Size = new System.Drawing.Size(662, 341);
            this.tabExcludedExtensions1.TabIndex = 0;
            // 
            // tabPage4
            // 
            this.tabPage4.Controls.Add(this.tabExcludedDomains1);
            this.tabPage4.Location = new System.Drawing.Point(4, 22);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage4.Size = new System.Drawing.Size(668, 347);
            this.tabPage4.TabIndex = 3;
            this.tabPage4.Text = "Excluded Domains";
            this.tabPage4.UseVisualStyleBackColor = true;
            // 
            // tabExcludedDomains1
            // 
            this.tabExcludedDomains1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabExcludedDomains1.Location = new System.Drawing.Point(3, 3);
            this.tabExcludedDomains1.Name = "tabExcludedDomains1";
            this.tabExcludedDomains1.Size = new System.Drawing.Size(662, 341);
            this.tabExcludedDomains1.TabIndex = 0;
            // 
            // tabPage5
            // 
            this.tabPage5.Controls.Add(this.tabExludedAddresses1);
            this.tabPage5.Location = new System.Drawing.Point(4, 22);
            this.tabPage5.Name = "tabPage5";
            this.tabPage5.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage5.Size = new System.Drawing.Size(668, 347);
            this.tabPage5.TabIndex = 4;
            this.tabPage5.Text = "Excluded Addresses";
            this.tabPage5.UseVisualStyleBackColor = true;
            // 
            // tabExludedAddresses1
            // 
            this.tabExludedAddresses1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabExludedAddresses1.Location = new System.Drawing.Point(3, 3);
            this.tabExludedAddresses1.Name = "tabExludedAddresses1";
            this.tabExludedAddresses1.Size = new System.Drawing.Size(662, 341);
            this.tabExludedAddresses1.TabIndex = 0;
            // 
            // tabsCompression
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl1);
            this.Name = "tabsCompression";
            this.Size = new System.Drawing.Size(676, 373);
            this.tabControl1.ResumeLayout(false);
            this.tabCompression.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            this.tabPage4.ResumeLayout(false);
            this.tabPage5.ResumeLayout(false);
            this.ResumeLayout(false);
        }

    }
}
