/*
 * Asks whether a recipient with no stored settings gets .zip archives renamed to .piz (for mail
 * servers that block .zip), and whether to remember that choice for the address.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MessageLock.Forms
{
    public class frmAskInvert : Form
    {
        private Label uxText = new Label { Location = new Point(12, 12), Size = new Size(360, 42),
            Text = "Send the archive with the extension .piz instead of .zip? Some mail servers reject .zip attachments." };
        private CheckBox uxRemember = new CheckBox { Name = "uxRemember", Location = new Point(12, 58), Size = new Size(360, 20), Text = "Remember my choice for this recipient" };
        private Button uxYes = new Button { Name = "uxYes", Location = new Point(216, 88), Size = new Size(75, 23), Text = "Yes", DialogResult = DialogResult.Yes };
        private Button uxNo = new Button { Name = "uxNo", Location = new Point(297, 88), Size = new Size(75, 23), Text = "No", DialogResult = DialogResult.No };

        public static void AskInvert(ref bool invert, ref bool remember)
        {
            using (frmAskInvert form = new frmAskInvert())
            {
                invert = form.ShowDialog() == DialogResult.Yes;
                remember = form.uxRemember.Checked;
            }
        }

        public frmAskInvert()
        {
            Controls.AddRange(new Control[] { uxText, uxRemember, uxYes, uxNo });
            AcceptButton = uxNo;
            CancelButton = uxNo;
            ClientSize = new Size(384, 123);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            TopMost = true;
            Text = Resources.strMessageLock;
        }
    }
}
