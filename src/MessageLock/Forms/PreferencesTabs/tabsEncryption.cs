/*
 * Hosts the password, encryption and Solterex tabs plus a schedule group for checking new messages.
 * Nothing is read or written until the control's Load event sets loaded and UpdateUI copies the
 * schedule values from Connect.CurrentInstance.Settings into the controls. Save has the child tabs
 * store their values and persists the settings. It refreshes the email passwords and the ribbon,
 * then writes the schedule values and rebuilds the Scheduler when periodic checking was switched
 * on or its interval changed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WelneVik.Impl;

namespace MessageLock.Forms.PreferencesTabs
{
    public class tabsEncryption : UserControl, IPreferenceTab
    {
        private TabControl tabControlEncryption;
        private TabPage tabPageManagePasswords;
        private TabPage tabPage2;
        private tabManagePasswords tabManagePasswords1;
        private tabEncryptionSettings tabEncryptionSettings;
        private TabPage tabPage1;
        private WelneVik.GUI.tabSolterex tabSolterex1;
        private GroupBox groupBox3;
        private Label label1;
        private NumericUpDown numericUpDownCheckForNewMsgsMinutes;
        private CheckBox checkBoxCheckForNewMsgsEvery;
        private CheckBox checkBoxCheckForNewMsgsAtStart;
        /// <summary>
        /// Stays false until Load, so Save and UpdateUI do nothing for a tab that was never shown;
        /// otherwise the designer defaults in its controls would be written over the stored
        /// settings.
        /// </summary>
        private bool loaded=false;
        private System.ComponentModel.IContainer components = null;

        public tabsEncryption()
        {
            InitializeComponent();
            this.Load+=new EventHandler(tabsEncryption_Load);
        }

        void tabsEncryption_Load(object sender, EventArgs e)
        {
            loaded = true;
            UpdateUI();
        }

        /// <summary>
        /// cancelClosing is passed by reference to the Solterex tab so it can ask the host to keep
        /// the window open; then nothing here is applied.
        /// </summary>
        public void Save(ref bool cancelClosing)
        {
            if (!loaded)
                return;

            this.tabSolterex1.Save(ref cancelClosing);
            if (cancelClosing)
                return;
            this.tabEncryptionSettings.Save();

            //save the settings back to disk
            Connect.CurrentInstance.Settings.Save();

            //update the list of password info in the email client
            Const.preferences.UpdateEmailPasswords();

            Connect.CurrentInstance.InvalidateRibbon();

            if (Connect.CurrentInstance != null && Connect.CurrentInstance.Settings != null)
            {
                //do we need to restart the scheduler?
                bool restartScheduler = (checkBoxCheckForNewMsgsEvery.Checked && !Connect.CurrentInstance.Settings.CheckForNewMsgsEvery) ||
                    (checkBoxCheckForNewMsgsEvery.Checked && Connect.CurrentInstance.Settings.CheckForNewMsgsEveryMinutes != (int)numericUpDownCheckForNewMsgsMinutes.Value);

                // restartScheduler was computed from the old stored values, so it must be
                // evaluated before these assignments. Example: stored on with 10 minutes, user
                // keeps it checked and sets 15, so a restart follows; unchecking it gives false.
                Connect.CurrentInstance.Settings.CheckForNewMsgsEvery = checkBoxCheckForNewMsgsEvery.Checked;
                Connect.CurrentInstance.Settings.CheckForNewMsgsEveryMinutes = (int)numericUpDownCheckForNewMsgsMinutes.Value;
                Connect.CurrentInstance.Settings.CheckForNewMsgsOnStart = checkBoxCheckForNewMsgsAtStart.Checked;

                // Second save, which persists the schedule values just assigned.
                Connect.CurrentInstance.Settings.Save();

                if (restartScheduler)
                {
                    // Runs after the settings are saved, so the new values are already stored when
                    // the scheduler is rebuilt.
                    Scheduler.Instance.Uninitialize();
                    Scheduler.Instance.InitializeScheduler();
                }
            }//if
        }//Save

        public void Cancel()
        {
            // Only the password list is rolled back; the schedule controls are refilled from
            // Settings by UpdateUI.
            Const.preferences.EmailPasswords.RejectChanges();
        }

        public void UpdateUI()
        {
            if (!loaded)
                return;

            if (Connect.CurrentInstance != null && Connect.CurrentInstance.Settings != null)
            {
                //we have some settings we need to initialize in the GUI
                checkBoxCheckForNewMsgsEvery.Checked = Connect.CurrentInstance.Settings.CheckForNewMsgsEvery;
                numericUpDownCheckForNewMsgsMinutes.Enabled = Connect.CurrentInstance.Settings.CheckForNewMsgsEvery;
                // The control's Minimum is 5 and a smaller Value would throw, so a stored 0
                // displays as 5, and the next Save writes 5.
                numericUpDownCheckForNewMsgsMinutes.Value = Connect.CurrentInstance.Settings.CheckForNewMsgsEveryMinutes < 5 ? 5 : Connect.CurrentInstance.Settings.CheckForNewMsgsEveryMinutes;

                checkBoxCheckForNewMsgsAtStart.Checked = Connect.CurrentInstance.Settings.CheckForNewMsgsOnStart;

            }
        }

        /// <summary>
        /// Keeps the minutes box usable only while periodic checking is on; the designer starts it
        /// disabled.
        /// </summary>
        private void checkBoxCheckForNewMsgsEvery_CheckedChanged(object sender, EventArgs e)
        {
            numericUpDownCheckForNewMsgsMinutes.Enabled = checkBoxCheckForNewMsgsEvery.Checked;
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
            this.tabControlEncryption = new System.Windows.Forms.TabControl();
            this.tabPageManagePasswords = new System.Windows.Forms.TabPage();
            this.tabManagePasswords1 = new tabManagePasswords();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.tabEncryptionSettings = new tabEncryptionSettings();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.tabSolterex1 = new WelneVik.GUI.tabSolterex();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.numericUpDownCheckForNewMsgsMinutes = new System.Windows.Forms.NumericUpDown();
            this.checkBoxCheckForNewMsgsEvery = new System.Windows.Forms.CheckBox();
            this.checkBoxCheckForNewMsgsAtStart = new System.Windows.Forms.CheckBox();
            this.tabControlEncryption.SuspendLayout();
            this.tabPageManagePasswords.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownCheckForNewMsgsMinutes)).BeginInit();
            this.SuspendLayout();
            // 
            // tabControlEncryption
            // 
            this.tabControlEncryption.Controls.Add(this.tabPageManagePasswords);
            this.tabControlEncryption.Controls.Add(this.tabPage2);
            this.tabControlEncryption.Controls.Add(this.tabPage1);
            this.tabControlEncryption.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlEncryption.Location = new System.Drawing.Point(0, 0);
            this.tabControlEncryption.Name = "tabControlEncryption";
            this.tabControlEncryption.SelectedIndex = 0;
            this.tabControlEncryption.Size = new System.Drawing.Size(676, 346);
            this.tabControlEncryption.TabIndex = 0;
            // 
            // tabPageManagePasswords
            // 
            this.tabPageManagePasswords.Controls.Add(this.tabManagePasswords1);
            this.tabPageManagePasswords.Location = new System.Drawing.Point(4, 22);
            this.tabPageManagePasswords.Name = "tabPageManagePasswords";
            this.tabPageManagePasswords.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageManagePasswords.Size = new System.Drawing.Size(668, 320);
            this.tabPageManagePasswords.TabIndex = 0;
            this.tabPageManagePasswords.Text = "Manage Passwords";
            this.tabPageManagePasswords.UseVisualStyleBackColor = true;
            // 
            // tabManagePasswords1
            // 
            this.tabManagePasswords1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabManagePasswords1.Location = new System.Drawing.Point(3, 3);
            this.tabManagePasswords1.Margin = new System.Windows.Forms.Padding(0);
            this.tabManagePasswords1.Name = "tabManagePasswords1";
            this.tabManagePasswords1.Size = new System.Drawing.Size(662, 314);
            this.tabManagePasswords1.TabIndex = 0;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.tabEncryptionSettings);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(668, 320);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Encryption Settings";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // tabEncryptionSettings
            // 
            this.tabEncryptionSettings.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.tabEncryptionSettings.Location = new System.Drawing.Point(170, 17);
            this.tabEncryptionSettings.MinimumSize = new System.Drawing.Size(304, 286);
            this.tabEncryptionSettings.Name = "tabEncryptionSettings";
            this.tabEncryptionSettings.Size = new System.Drawing.Size(329, 286);
            this.tabEncryptionSettings.TabIndex = 0;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.tabSolterex1);
            this.tabPage1.Controls.Add(this.groupBox3);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(668, 320);
            this.tabPage1.TabIndex = 2;
            this.tabPage1.Text = "Solterex Settings";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // tabSolterex1
            // 
            this.tabSolterex1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabSolterex1.Location = new System.Drawing.Point(3, 3);
            this.tabSolterex1.Name = "tabSolterex1";
            this.tabSolterex1.Size = new System.Drawing.Size(662, 256);
            this.tabSolterex1.TabIndex = 0;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.label1);
            this.groupBox3.Controls.Add(this.numericUpDownCheckForNewMsgsMinutes);
            this.groupBox3.Controls.Add(this.checkBoxCheckForNewMsgsEvery);
            this.groupBox3.Controls.Add(this.checkBoxCheckForNewMsgsAtStart);
            this.groupBox3.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.groupBox3.Location = new System.Drawing.Point(3, 259);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(662, 58);
            this.groupBox3.TabIndex = 4;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Schedule";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(503, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(43, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "minutes";
            // 
            // numericUpDownCheckForNewMsgsMinutes
            // 
            this.numericUpDownCheckForNewMsgsMinutes.Enabled = false;
            this.numericUpDownCheckForNewMsgsMinutes.Location = new System.Drawing.Point(442, 17);
            this.numericUpDownCheckForNewMsgsMinutes.Minimum = new decimal(new int[] { 5, 0, 0, 0 });
            this.numericUpDownCheckForNewMsgsMinutes.Name = "numericUpDownCheckForNewMsgsMinutes";
            this.numericUpDownCheckForNewMsgsMinutes.Size = new System.Drawing.Size(60, 20);
            this.numericUpDownCheckForNewMsgsMinutes.TabIndex = 2;
            this.numericUpDownCheckForNewMsgsMinutes.Value = new decimal(new int[] { 5, 0, 0, 0 });
            // 
            // checkBoxCheckForNewMsgsEvery
            // 
            this.checkBoxCheckForNewMsgsEvery.AutoSize = true;
            this.checkBoxCheckForNewMsgsEvery.Location = new System.Drawing.Point(268, 19);
            this.checkBoxCheckForNewMsgsEvery.Name = "checkBoxCheckForNewMsgsEvery";
            this.checkBoxCheckForNewMsgsEvery.Size = new System.Drawing.Size(174, 17);
            this.checkBoxCheckForNewMsgsEvery.TabIndex = 1;
            this.checkBoxCheckForNewMsgsEvery.Text = "Check for new messages every";
            this.checkBoxCheckForNewMsgsEvery.UseVisualStyleBackColor = true;
            this.checkBoxCheckForNewMsgsEvery.CheckedChanged += new System.EventHandler(this.checkBoxCheckForNewMsgsEvery_CheckedChanged);
            // 
            // checkBoxCheckForNewMsgsAtStart
            // 
            this.checkBoxCheckForNewMsgsAtStart.AutoSize = true;
            this.checkBoxCheckForNewMsgsAtStart.Location = new System.Drawing.Point(11, 19);
            this.checkBoxCheckForNewMsgsAtStart.Name = "checkBoxCheckForNewMsgsAtStart";
            this.checkBoxCheckForNewMsgsAtStart.Size = new System.Drawing.Size(192, 17);
            this.checkBoxCheckForNewMsgsAtStart.TabIndex = 0;
            this.checkBoxCheckForNewMsgsAtStart.Text = "Check for new messages at startup";
            this.checkBoxCheckForNewMsgsAtStart.UseVisualStyleBackColor = true;
            // 
            // tabsEncryption
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControlEncryption);
            this.Name = "tabsEncryption";
            this.Size = new System.Drawing.Size(676, 346);
            this.tabControlEncryption.ResumeLayout(false);
            this.tabPageManagePasswords.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownCheckForNewMsgsMinutes)).EndInit();
            this.ResumeLayout(false);
        }
        
    }
}
