/*
 * Modal error box that Helpers.ShowException shows every reported error in: the message with the
 * build and Outlook versions and the exception text, selectable so it can be copied, and an OK
 * button.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MessageLock.Forms
{
    public class frmErrorLight : Form
    {
        private TextBox uxMessage;
        private Button uxOK;

        public frmErrorLight()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Blocks until the user closes the box. The text is set before showing, so the read-only
        /// box opens already filled. The form is not disposed here, so disposing it is left to the
        /// caller.
        /// </summary>
        public void ShowException(string text)
        {
            uxMessage.Text = text;
            ShowDialog();
        }

        private void InitializeComponent()
        {
            this.uxMessage = new System.Windows.Forms.TextBox();
            this.uxOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // uxMessage
            // 
            this.uxMessage.Location = new System.Drawing.Point(12, 12);
            this.uxMessage.Multiline = true;
            this.uxMessage.Name = "uxMessage";
            this.uxMessage.ReadOnly = true;
            this.uxMessage.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.uxMessage.Size = new System.Drawing.Size(460, 200);
            this.uxMessage.TabIndex = 1;
            // 
            // uxOK
            // 
            this.uxOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.uxOK.Location = new System.Drawing.Point(397, 222);
            this.uxOK.Name = "uxOK";
            this.uxOK.Size = new System.Drawing.Size(75, 23);
            this.uxOK.TabIndex = 0;
            this.uxOK.Text = "OK";
            // 
            // frmErrorLight
            // 
            this.AcceptButton = this.uxOK;
            this.ClientSize = new System.Drawing.Size(484, 257);
            this.Controls.Add(this.uxMessage);
            this.Controls.Add(this.uxOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmErrorLight";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "MessageLock Error";
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
