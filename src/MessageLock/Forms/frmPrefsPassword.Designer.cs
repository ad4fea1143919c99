namespace MessageLock.Forms
{
    partial class frmPrefsPassword
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmPrefsPassword));
            this.uxOk = new System.Windows.Forms.Button();
            this.uxEnterPassword = new System.Windows.Forms.Label();
            this.uxPassworLabel = new System.Windows.Forms.Label();
            this.uxPassword = new System.Windows.Forms.TextBox();
            this.uxCancel = new System.Windows.Forms.Button();
            this.uxStore = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // uxOk
            // 
            this.uxOk.Location = new System.Drawing.Point(74, 94);
            this.uxOk.Name = "uxOk";
            this.uxOk.Size = new System.Drawing.Size(75, 23);
            this.uxOk.TabIndex = 1;
            this.uxOk.Text = "OK";
            this.uxOk.UseVisualStyleBackColor = true;
            this.uxOk.Click += new System.EventHandler(this.uxOk_Click);
            // 
            // uxEnterPassword
            // 
            this.uxEnterPassword.AutoSize = true;
            this.uxEnterPassword.Location = new System.Drawing.Point(11, 9);
            this.uxEnterPassword.Name = "uxEnterPassword";
            this.uxEnterPassword.Size = new System.Drawing.Size(138, 13);
            this.uxEnterPassword.TabIndex = 1;
            this.uxEnterPassword.Text = "Enter the password, please.";
            // 
            // uxPassworLabel
            // 
            this.uxPassworLabel.AutoSize = true;
            this.uxPassworLabel.Location = new System.Drawing.Point(12, 38);
            this.uxPassworLabel.Name = "uxPassworLabel";
            this.uxPassworLabel.Size = new System.Drawing.Size(56, 13);
            this.uxPassworLabel.TabIndex = 2;
            this.uxPassworLabel.Text = "Password:";
            // 
            // uxPassword
            // 
            this.uxPassword.Location = new System.Drawing.Point(74, 35);
            this.uxPassword.MaxLength = 255;
            this.uxPassword.Name = "uxPassword";
            this.uxPassword.PasswordChar = '*';
            this.uxPassword.Size = new System.Drawing.Size(194, 20);
            this.uxPassword.TabIndex = 0;
            this.uxPassword.UseSystemPasswordChar = true;
            this.uxPassword.KeyUp += new System.Windows.Forms.KeyEventHandler(this.uxPassword_KeyUp);
            // 
            // uxCancel
            // 
            this.uxCancel.Location = new System.Drawing.Point(193, 94);
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.Size = new System.Drawing.Size(75, 23);
            this.uxCancel.TabIndex = 2;
            this.uxCancel.Text = "Cancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            this.uxCancel.Click += new System.EventHandler(this.uxCancel_Click);
            // 
            // uxStore
            // 
            this.uxStore.AutoSize = true;
            this.uxStore.Location = new System.Drawing.Point(74, 61);
            this.uxStore.Name = "uxStore";
            this.uxStore.Size = new System.Drawing.Size(171, 17);
            this.uxStore.TabIndex = 5;
            this.uxStore.Text = "Store password for this session";
            this.uxStore.UseVisualStyleBackColor = true;
            // 
            // frmPrefsPassword
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(275, 122);
            this.Controls.Add(this.uxStore);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxPassword);
            this.Controls.Add(this.uxPassworLabel);
            this.Controls.Add(this.uxEnterPassword);
            this.Controls.Add(this.uxOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmPrefsPassword";
            this.ShowInTaskbar = false;
            this.Text = "Password required";
            this.Load += new System.EventHandler(this.frmPrefsPassword_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button uxOk;
        private System.Windows.Forms.Label uxEnterPassword;
        private System.Windows.Forms.Label uxPassworLabel;
        private System.Windows.Forms.TextBox uxPassword;
        private System.Windows.Forms.Button uxCancel;
        private System.Windows.Forms.CheckBox uxStore;
    }
}
