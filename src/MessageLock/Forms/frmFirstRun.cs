/*
 * Modal notice shown once, on the first start for a user, before DB.CreateUserDatabase writes the
 * user's database: the first-time text and an OK button.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MessageLock.Forms
{
    public class frmFirstRun : Form
    {
        private Label lblText;
        private Button btnOK;

        /// <summary>
        /// Shows the notice modally and disposes the form on return. The dialog result is ignored,
        /// so OK, Enter and the close box all just continue.
        /// </summary>
        public static void ShowFirstRunDlg()
        {
            using (frmFirstRun frm = new frmFirstRun())
            {
                frm.ShowDialog();
            }
        }

        public frmFirstRun()
        {
            this.lblText = new Label();
            this.btnOK = new Button();
            this.SuspendLayout();
            this.lblText.Location = new Point(12, 12);
            this.lblText.Size = new Size(396, 80);
            // The label has a fixed 396x80 size and no AutoSize, so text longer than that area is
            // clipped rather than growing the window.
            this.lblText.Text = Resources.strFirstTimeDialogText;
            this.btnOK.Name = "btnOK";
            this.btnOK.Location = new Point(333, 100);
            this.btnOK.Size = new Size(75, 25);
            this.btnOK.Text = "OK";
            this.btnOK.DialogResult = DialogResult.OK;
            // No CancelButton is set, so Escape does not close this form. Enter presses OK.
            this.AcceptButton = this.btnOK;
            this.ClientSize = new Size(420, 137);
            this.Controls.AddRange(new Control[] { this.lblText, this.btnOK });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.Text = Resources.strMessageLock;
            this.ResumeLayout(false);
        }
    }
}
