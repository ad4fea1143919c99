namespace MessageLock.Forms
{
    partial class frmTrialTimer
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmTrialTimer));
            this.uxLabel = new System.Windows.Forms.Label();
            this.uxBuy = new System.Windows.Forms.LinkLabel();
            this.uxProgress = new System.Windows.Forms.ProgressBar();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.uxTimeLeft = new System.Windows.Forms.Label();
            this.uxTimeLeftIndicator = new System.Windows.Forms.Label();
            this.uxExclamation = new System.Windows.Forms.PictureBox();
            this.uxEnterKey = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.uxExclamation)).BeginInit();
            this.SuspendLayout();
            // 
            // uxLabel
            // 
            this.uxLabel.Location = new System.Drawing.Point(61, 12);
            this.uxLabel.Name = "uxLabel";
            this.uxLabel.Size = new System.Drawing.Size(249, 40);
            this.uxLabel.TabIndex = 0;
            this.uxLabel.Text = "Thank you for evaluating MessageLock\r\nThere are 0 days remaining in your free tri" +
    "al.\r\nClick here to obtain a permanent license key.";
            // 
            // uxBuy
            // 
            this.uxBuy.AutoSize = true;
            this.uxBuy.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.uxBuy.Location = new System.Drawing.Point(12, 52);
            this.uxBuy.Name = "uxBuy";
            this.uxBuy.Size = new System.Drawing.Size(291, 17);
            this.uxBuy.TabIndex = 1;
            this.uxBuy.TabStop = true;
            this.uxBuy.Text = "Click here to obtain a permanent license key.";
            this.uxBuy.Click += new System.EventHandler(this.linkLabel1_Click);
            this.uxBuy.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.uxBuy_LinkClicked);
            // 
            // uxProgress
            // 
            this.uxProgress.Location = new System.Drawing.Point(12, 91);
            this.uxProgress.Maximum = TicksPerSecond * 5;
            this.uxProgress.Name = "uxProgress";
            this.uxProgress.Size = new System.Drawing.Size(249, 14);
            this.uxProgress.Step = 1;
            this.uxProgress.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.uxProgress.TabIndex = 2;
            this.uxProgress.Value = TicksPerSecond * 5;
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // uxTimeLeft
            // 
            this.uxTimeLeft.AutoSize = true;
            this.uxTimeLeft.Location = new System.Drawing.Point(9, 73);
            this.uxTimeLeft.Name = "uxTimeLeft";
            this.uxTimeLeft.Size = new System.Drawing.Size(50, 13);
            this.uxTimeLeft.TabIndex = 3;
            this.uxTimeLeft.Text = "Time left:";
            // 
            // uxTimeLeftIndicator
            // 
            this.uxTimeLeftIndicator.AutoSize = true;
            this.uxTimeLeftIndicator.Location = new System.Drawing.Point(267, 92);
            this.uxTimeLeftIndicator.Name = "uxTimeLeftIndicator";
            this.uxTimeLeftIndicator.Size = new System.Drawing.Size(44, 13);
            this.uxTimeLeftIndicator.TabIndex = 4;
            this.uxTimeLeftIndicator.Text = "XX sec.";
            // 
            // uxExclamation
            // 
            this.uxExclamation.Location = new System.Drawing.Point(12, 12);
            this.uxExclamation.Name = "uxExclamation";
            this.uxExclamation.Size = new System.Drawing.Size(32, 32);
            this.uxExclamation.TabIndex = 5;
            this.uxExclamation.TabStop = false;
            this.uxExclamation.Paint += new System.Windows.Forms.PaintEventHandler(this.uxExlamanation_Paint);
            // 
            // uxEnterKey
            // 
            this.uxEnterKey.Location = new System.Drawing.Point(12, 113);
            this.uxEnterKey.Name = "uxEnterKey";
            this.uxEnterKey.Size = new System.Drawing.Size(291, 23);
            this.uxEnterKey.TabIndex = 6;
            this.uxEnterKey.Text = "Enter Key";
            this.uxEnterKey.UseVisualStyleBackColor = true;
            this.uxEnterKey.Click += new System.EventHandler(this.uxEnterKey_Click);
            // 
            // frmTrialTimer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(308, 148);
            this.Controls.Add(this.uxEnterKey);
            this.Controls.Add(this.uxExclamation);
            this.Controls.Add(this.uxTimeLeftIndicator);
            this.Controls.Add(this.uxTimeLeft);
            this.Controls.Add(this.uxProgress);
            this.Controls.Add(this.uxBuy);
            this.Controls.Add(this.uxLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmTrialTimer";
            this.ShowInTaskbar = false;
            this.Text = "MessageLock Trial";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmTrialTimer_FormClosing);
            this.Load += new System.EventHandler(this.frmTrialTimer_Load);
            ((System.ComponentModel.ISupportInitialize)(this.uxExclamation)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label uxLabel;
        private System.Windows.Forms.LinkLabel uxBuy;
        private System.Windows.Forms.ProgressBar uxProgress;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Label uxTimeLeft;
        private System.Windows.Forms.Label uxTimeLeftIndicator;
        private System.Windows.Forms.PictureBox uxExclamation;
        private System.Windows.Forms.Button uxEnterKey;
    }
}
