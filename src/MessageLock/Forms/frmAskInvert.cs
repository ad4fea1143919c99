/*
 * Asks whether a recipient with no stored settings gets .zip archives renamed to .piz (for mail
 * servers that block .zip), and whether to remember that choice for the address.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MessageLock.Forms
{
    /// <summary>
    /// Built entirely in code, with no designer file; AskInvert creates, shows and disposes an
    /// instance in one call.
    /// </summary>
    public class frmAskInvert : Form
    {
        private Label uxText;
        /// <summary>
        /// AskInvert reads this after the dialog closes, whatever closed it, so remember reports
        /// the box even when the answer is No.
        /// </summary>
        private CheckBox uxRemember;
        private Button uxYes;
        private Button uxNo;

        /// <summary>
        /// Both ref values are only written, never read. invert is true only when Yes closed the
        /// dialog; No, Enter, Escape and the close box all give false. Example: the user ticks the
        /// box and presses Enter, so invert = false and remember = true.
        /// </summary>
        public static void AskInvert(ref bool invert, ref bool remember)
        {
            using (frmAskInvert form = new frmAskInvert())
            {
                invert = form.ShowDialog() == DialogResult.Yes;
                // Read inside the using block, before the form is disposed.
                remember = form.uxRemember.Checked;
            }
        }

        public frmAskInvert()
        {
            this.uxText = new Label();
            this.uxRemember = new CheckBox();
            this.uxYes = new Button();
            this.uxNo = new Button();
            this.SuspendLayout();
            this.uxText.Location = new Point(12, 12);
            this.uxText.Size = new Size(360, 42);
            this.uxText.Text = "Send the archive with the extension .piz instead of .zip? Some mail servers reject .zip attachments.";
            this.uxRemember.Name = "uxRemember";
            this.uxRemember.Location = new Point(12, 58);
            this.uxRemember.Size = new Size(360, 20);
            this.uxRemember.Text = "Remember my choice for this recipient";
            this.uxYes.Name = "uxYes";
            this.uxYes.Location = new Point(216, 88);
            this.uxYes.Size = new Size(75, 23);
            this.uxYes.Text = "Yes";
            this.uxYes.DialogResult = DialogResult.Yes;
            this.uxNo.Name = "uxNo";
            this.uxNo.Location = new Point(297, 88);
            this.uxNo.Size = new Size(75, 23);
            this.uxNo.Text = "No";
            this.uxNo.DialogResult = DialogResult.No;
            // Enter and Escape both mean No, so the keyboard alone never turns renaming on; only
            // activating Yes does.
            this.AcceptButton = this.uxNo;
            this.CancelButton = this.uxNo;
            this.ClientSize = new Size(384, 123);
            this.Controls.AddRange(new Control[] { this.uxText, this.uxRemember, this.uxYes, this.uxNo });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            // Keeps the prompt above other windows so the modal question is not hidden behind the
            // window that raised it.
            this.TopMost = true;
            this.Text = Resources.strMessageLock;
            this.ResumeLayout(false);
        }
    }
}
