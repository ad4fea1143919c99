/*
 * Provides a settings page that mirrors fields of the shared Utility.Const.preferences object.
 * UpdateUI copies those fields into the checkboxes, the size box and the sign-file text box, and
 * Save writes the controls back. Values reach the preferences only through Save, so Cancel has
 * nothing to undo.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MessageLock.Classes;

namespace MessageLock.Forms.PreferencesTabs
{
	public class tabAdvancedSettings : System.Windows.Forms.UserControl, IPreferenceTab
	{
        private CodeIntellects.Office2003Controls.Office2003HeaderSub office2003HeaderSub1;
        private System.Windows.Forms.GroupBox groupBox1;
        private Label label1;
        private NumericUpDown numericUpDown1;
        private CheckBox checkBoxDomain;
        private CheckBox checkBoxSize;
        private CheckBox checkBoxEmail;
        private CheckBox checkBoxExtension; 
        private CodeIntellects.Office2003Controls.Office2003HeaderSub office2003HeaderSub2;
        private System.Windows.Forms.GroupBox groupBox2;

        private Button btbrowsesignfile;
        private TextBox userdefinedsignfile;

        /// <summary>
        /// Set by the Load event; Save does nothing until then, so a tab that was never shown
        /// cannot overwrite the preferences with designer defaults such as a size of 1 KB.
        /// </summary>
        private bool loaded = false;       
        private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Initializes a new instance of the <see cref="T:tabAdvancedSettings"/> class.
		/// </summary>
		public tabAdvancedSettings()
		{
			InitializeComponent();
		}

        private void tabAdvancedSettings_Load(object sender, System.EventArgs e)
        {
            loaded = true;
            this.UpdateUI();
        }

        /// <summary>
        /// Copies the preferences into the controls.
        /// </summary>
        public void UpdateUI()
        {
            // Without a preferences object, the controls keep their designer values.
            if (Utility.Const.preferences == null) return;
            // In evaluation mode, the sign-file header, text box and browse button are disabled,
            // but the stored file name is still shown and saved.
            if (!Connect.Evaluation)
            {
                userdefinedsignfile.Enabled = true;
                this.btbrowsesignfile.Enabled = true;
                office2003HeaderSub2.Enabled = true;

            }
            else
            {
                office2003HeaderSub2.Enabled = false;
                userdefinedsignfile.Enabled = false;
                this.btbrowsesignfile.Enabled = false;
            }
            this.userdefinedsignfile.Text = Utility.Const.preferences.UserSignFileName;
            this.checkBoxSize.Checked = Utility.Const.preferences.UseSmallFileExclusions;
            this.checkBoxExtension.Checked = Utility.Const.preferences.UseFileExtensionExclusions;
            this.checkBoxEmail.Checked = Utility.Const.preferences.UseEmailAddressRestrictions;
            this.checkBoxDomain.Checked = Utility.Const.preferences.UseDomainRestrictions;
            // NumericUpDown throws ArgumentOutOfRangeException for values outside 0 to
            // 1,000,000,000, the range set in InitializeComponent.
            this.numericUpDown1.Value = Utility.Const.preferences.SmallFileSizeKB;
        }

        /// <summary>
        /// Save data - required by interface
        /// </summary>
        public void Save()
        {
            if (!loaded) return;

            Utility.Const.preferences.UseSmallFileExclusions = this.checkBoxSize.Checked;
            Utility.Const.preferences.UseFileExtensionExclusions = this.checkBoxExtension.Checked;
            Utility.Const.preferences.UseEmailAddressRestrictions = this.checkBoxEmail.Checked;
            Utility.Const.preferences.UseDomainRestrictions = this.checkBoxDomain.Checked;
            // The cast cannot overflow, because the control's maximum of 1,000,000,000 fits in an
            // int.
            Utility.Const.preferences.SmallFileSizeKB = (int)this.numericUpDown1.Value;
            Utility.Const.preferences.UserSignFileName = this.userdefinedsignfile.Text;
        }

        /// <summary>
        /// Cancel data - required by interface
        /// </summary>
        public void Cancel()
		{
		}

        private void btbrowsesignfile_Click(object sender, EventArgs e)
        {
            // Only the OK result changes the text box, and the stored file name changes only when
            // Save runs.
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = @"Select file for signing encrypted mail";
            openFileDialog.CheckFileExists = true;
            openFileDialog.Filter = @"Text files (*.txt)|*.txt|All files (*.*)|*.*";
            openFileDialog.FilterIndex = 1;

            if (DialogResult.OK == openFileDialog.ShowDialog())
            {
                this.userdefinedsignfile.Text = openFileDialog.FileName;
            }
            openFileDialog.Dispose();
        }

		#region Component Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        } // dispose()

        private void InitializeComponent()
        {
            this.office2003HeaderSub2 = new CodeIntellects.Office2003Controls.Office2003HeaderSub();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.btbrowsesignfile = new System.Windows.Forms.Button();
            this.userdefinedsignfile = new System.Windows.Forms.TextBox();
            this.office2003HeaderSub1 = new CodeIntellects.Office2003Controls.Office2003HeaderSub();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.numericUpDown1 = new System.Windows.Forms.NumericUpDown();
            this.checkBoxDomain = new System.Windows.Forms.CheckBox();
            this.checkBoxSize = new System.Windows.Forms.CheckBox();
            this.checkBoxEmail = new System.Windows.Forms.CheckBox();
            this.checkBoxExtension = new System.Windows.Forms.CheckBox();
            this.office2003HeaderSub2.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.office2003HeaderSub1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).BeginInit();
            this.SuspendLayout();
            // 
            // office2003HeaderSub2
            // 
            this.office2003HeaderSub2.BackColor = System.Drawing.SystemColors.Control;
            this.office2003HeaderSub2.Controls.Add(this.groupBox2);
            this.office2003HeaderSub2.Location = new System.Drawing.Point(3, 145);
            this.office2003HeaderSub2.Name = "office2003HeaderSub2";
            this.office2003HeaderSub2.Size = new System.Drawing.Size(313, 92);
            this.office2003HeaderSub2.TabIndex = 5;
            this.office2003HeaderSub2.TitleFont = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.office2003HeaderSub2.TitleText = "User defined file with sign";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.btbrowsesignfile);
            this.groupBox2.Controls.Add(this.userdefinedsignfile);
            this.groupBox2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox2.Location = new System.Drawing.Point(0, 0);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(313, 92);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            // 
            // btbrowsesignfile
            // 
            this.btbrowsesignfile.Location = new System.Drawing.Point(184, 57);
            this.btbrowsesignfile.Name = "btbrowsesignfile";
            this.btbrowsesignfile.Size = new System.Drawing.Size(110, 23);
            this.btbrowsesignfile.TabIndex = 13;
            this.btbrowsesignfile.Text = "Browse";
            this.btbrowsesignfile.UseVisualStyleBackColor = true;
            this.btbrowsesignfile.Click += new System.EventHandler(this.btbrowsesignfile_Click);
            // 
            // userdefinedsignfile
            // 
            this.userdefinedsignfile.Location = new System.Drawing.Point(19, 31);
            this.userdefinedsignfile.Name = "userdefinedsignfile";
            this.userdefinedsignfile.Size = new System.Drawing.Size(275, 20);
            this.userdefinedsignfile.TabIndex = 14;
            // 
            // office2003HeaderSub1
            // 
            this.office2003HeaderSub1.BackColor = System.Drawing.SystemColors.Control;
            this.office2003HeaderSub1.Controls.Add(this.groupBox1);
            this.office2003HeaderSub1.Location = new System.Drawing.Point(3, 3);
            this.office2003HeaderSub1.Name = "office2003HeaderSub1";
            this.office2003HeaderSub1.Size = new System.Drawing.Size(313, 135);
            this.office2003HeaderSub1.TabIndex = 1;
            this.office2003HeaderSub1.TitleFont = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.office2003HeaderSub1.TitleText = "Advanced Settings";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.numericUpDown1);
            this.groupBox1.Controls.Add(this.checkBoxDomain);
            this.groupBox1.Controls.Add(this.checkBoxSize);
            this.groupBox1.Controls.Add(this.checkBoxEmail);
            this.groupBox1.Controls.Add(this.checkBoxExtension);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(313, 135);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(270, 104);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(20, 13);
            this.label1.TabIndex = 11;
            this.label1.Text = "Kb";
            // 
            // numericUpDown1
            // 
            this.numericUpDown1.Location = new System.Drawing.Point(208, 99);
            this.numericUpDown1.Maximum = new decimal(new int[] {
            1000000000,
            0,
            0,
            0});
            this.numericUpDown1.Name = "numericUpDown1";
            this.numericUpDown1.Size = new System.Drawing.Size(56, 20);
            this.numericUpDown1.TabIndex = 10;
            this.numericUpDown1.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // checkBoxDomain
            // 
            this.checkBoxDomain.AutoSize = true;
            this.checkBoxDomain.Location = new System.Drawing.Point(16, 31);
            this.checkBoxDomain.Name = "checkBoxDomain";
            this.checkBoxDomain.Size = new System.Drawing.Size(149, 17);
            this.checkBoxDomain.TabIndex = 6;
            this.checkBoxDomain.Text = "Enable domain restrictions";
            this.checkBoxDomain.UseVisualStyleBackColor = true;
            // 
            // checkBoxSize
            // 
            this.checkBoxSize.AutoSize = true;
            this.checkBoxSize.Location = new System.Drawing.Point(16, 100);
            this.checkBoxSize.Name = "checkBoxSize";
            this.checkBoxSize.Size = new System.Drawing.Size(186, 17);
            this.checkBoxSize.TabIndex = 9;
            this.checkBoxSize.Text = "Do not compress files smaller than";
            this.checkBoxSize.UseVisualStyleBackColor = true;
            // 
            // checkBoxEmail
            // 
            this.checkBoxEmail.AutoSize = true;
            this.checkBoxEmail.Location = new System.Drawing.Point(16, 54);
            this.checkBoxEmail.Name = "checkBoxEmail";
            this.checkBoxEmail.Size = new System.Drawing.Size(139, 17);
            this.checkBoxEmail.TabIndex = 7;
            this.checkBoxEmail.Text = "Enable email restrictions";
            this.checkBoxEmail.UseVisualStyleBackColor = true;
            // 
            // checkBoxExtension
            // 
            this.checkBoxExtension.AutoSize = true;
            this.checkBoxExtension.Location = new System.Drawing.Point(16, 77);
            this.checkBoxExtension.Name = "checkBoxExtension";
            this.checkBoxExtension.Size = new System.Drawing.Size(176, 17);
            this.checkBoxExtension.TabIndex = 8;
            this.checkBoxExtension.Text = "Enable file extension restrictions";
            this.checkBoxExtension.UseVisualStyleBackColor = true;
            // 
            // tabAdvancedSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.office2003HeaderSub2);
            this.Controls.Add(this.office2003HeaderSub1);
            this.Name = "tabAdvancedSettings";
            this.Size = new System.Drawing.Size(319, 241);
            this.Load += new System.EventHandler(this.tabAdvancedSettings_Load);
            this.office2003HeaderSub2.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.office2003HeaderSub1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).EndInit();
            this.ResumeLayout(false);

        } // InitializeComponent()
		#endregion

    
    } // tabAdvancedSettings
} // namespace
