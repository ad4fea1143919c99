namespace MessageLock.Forms.PreferencesTabs
{
    partial class tabPassword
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(tabPassword));
            this.uxSetPassword = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.uxNewPass = new System.Windows.Forms.TextBox();
            this.uxConfirmPass = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.uxOldPassword = new System.Windows.Forms.TextBox();
            this.unselectableEditBox1 = new MessageLock.Forms.Controls.UnselectableEditBox();
            this.SuspendLayout();
            // 
            // uxSetPassword
            // 
            this.uxSetPassword.Location = new System.Drawing.Point(113, 123);
            this.uxSetPassword.Name = "uxSetPassword";
            this.uxSetPassword.Size = new System.Drawing.Size(112, 23);
            this.uxSetPassword.TabIndex = 0;
            this.uxSetPassword.Text = "Set password";
            this.uxSetPassword.UseVisualStyleBackColor = true;
            this.uxSetPassword.Click += new System.EventHandler(this.uxSetPassword_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 60);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(80, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "New password:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 89);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(93, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Confirm password:";
            // 
            // uxNewPass
            // 
            this.uxNewPass.Location = new System.Drawing.Point(113, 57);
            this.uxNewPass.MaxLength = 255;
            this.uxNewPass.Name = "uxNewPass";
            this.uxNewPass.PasswordChar = '*';
            this.uxNewPass.Size = new System.Drawing.Size(206, 20);
            this.uxNewPass.TabIndex = 3;
            this.uxNewPass.UseSystemPasswordChar = true;
            // 
            // uxConfirmPass
            // 
            this.uxConfirmPass.Location = new System.Drawing.Point(113, 86);
            this.uxConfirmPass.MaxLength = 255;
            this.uxConfirmPass.Name = "uxConfirmPass";
            this.uxConfirmPass.PasswordChar = '*';
            this.uxConfirmPass.Size = new System.Drawing.Size(206, 20);
            this.uxConfirmPass.TabIndex = 4;
            this.uxConfirmPass.UseSystemPasswordChar = true;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(3, 33);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(74, 13);
            this.label3.TabIndex = 1;
            this.label3.Text = "Old password:";
            // 
            // uxOldPassword
            // 
            this.uxOldPassword.Location = new System.Drawing.Point(113, 30);
            this.uxOldPassword.MaxLength = 255;
            this.uxOldPassword.Name = "uxOldPassword";
            this.uxOldPassword.PasswordChar = '*';
            this.uxOldPassword.Size = new System.Drawing.Size(206, 20);
            this.uxOldPassword.TabIndex = 3;
            this.uxOldPassword.UseSystemPasswordChar = true;
            // 
            // unselectableEditBox1
            // 
            this.unselectableEditBox1.BackColor = System.Drawing.SystemColors.Control;
            this.unselectableEditBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.unselectableEditBox1.Cursor = System.Windows.Forms.Cursors.Default;
            this.unselectableEditBox1.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.unselectableEditBox1.HideSelection = false;
            this.unselectableEditBox1.Location = new System.Drawing.Point(0, 152);
            this.unselectableEditBox1.Multiline = true;
            this.unselectableEditBox1.Name = "unselectableEditBox1";
            this.unselectableEditBox1.ReadOnly = true;
            this.unselectableEditBox1.ShortcutsEnabled = false;
            this.unselectableEditBox1.Size = new System.Drawing.Size(371, 205);
            this.unselectableEditBox1.TabIndex = 6;
            this.unselectableEditBox1.TabStop = false;
            this.unselectableEditBox1.Text = resources.GetString("unselectableEditBox1.Text");
            this.unselectableEditBox1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // tabPassword
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.unselectableEditBox1);
            this.Controls.Add(this.uxConfirmPass);
            this.Controls.Add(this.uxOldPassword);
            this.Controls.Add(this.uxNewPass);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.uxSetPassword);
            this.Name = "tabPassword";
            this.Size = new System.Drawing.Size(374, 342);
            this.Load += new System.EventHandler(this.tabPassword_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button uxSetPassword;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox uxNewPass;
        private System.Windows.Forms.TextBox uxConfirmPass;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox uxOldPassword;
        private Controls.UnselectableEditBox unselectableEditBox1;
    }
}
