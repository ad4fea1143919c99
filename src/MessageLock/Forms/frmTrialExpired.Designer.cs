namespace MessageLock.Forms
{
    partial class frmTrialExpired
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
            this.uxTrialExpired = new System.Windows.Forms.Label();
            this.uxRegister = new System.Windows.Forms.Button();
            this.uxCancel = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // uxTrialExpired
            // 
            this.uxTrialExpired.Location = new System.Drawing.Point(50, 9);
            this.uxTrialExpired.Name = "uxTrialExpired";
            this.uxTrialExpired.Size = new System.Drawing.Size(219, 39);
            this.uxTrialExpired.TabIndex = 0;
            this.uxTrialExpired.Text = "Your MessageLock Trial is complete.\r\nClick here to obtain a permanent license key" +
    ".";
            // 
            // uxRegister
            // 
            this.uxRegister.Location = new System.Drawing.Point(67, 51);
            this.uxRegister.Name = "uxRegister";
            this.uxRegister.Size = new System.Drawing.Size(75, 23);
            this.uxRegister.TabIndex = 1;
            this.uxRegister.Text = "Register";
            this.uxRegister.UseVisualStyleBackColor = true;
            this.uxRegister.Click += new System.EventHandler(this.uxRegister_Click);
            // 
            // uxCancel
            // 
            this.uxCancel.Location = new System.Drawing.Point(174, 51);
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.Size = new System.Drawing.Size(75, 23);
            this.uxCancel.TabIndex = 2;
            this.uxCancel.Text = "Cancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            this.uxCancel.Click += new System.EventHandler(this.uxCancel_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(4, 9);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(32, 32);
            this.pictureBox1.TabIndex = 3;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox1_Paint);
            // 
            // frmTrialExpired
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(291, 87);
            this.ControlBox = false;
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxRegister);
            this.Controls.Add(this.uxTrialExpired);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "frmTrialExpired";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "MessageLock Trial";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.frmTrialExpired_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label uxTrialExpired;
        private System.Windows.Forms.Button uxRegister;
        private System.Windows.Forms.Button uxCancel;
        private System.Windows.Forms.PictureBox pictureBox1;
    }
}
