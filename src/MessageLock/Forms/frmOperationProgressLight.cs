/*
 * Small progress window with a header, a status line and a bar, used while the preferences load
 * and while DecompressionEngine unzips. UpdateProgressForm shows the window if it is not shown yet.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MessageLock.Forms
{
    public class frmOperationProgressLight : Form
    {
        private Label uxHeader = new Label { Location = new Point(12, 12), Size = new Size(360, 16), Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold) };
        private Label uxText = new Label { Location = new Point(12, 34), Size = new Size(360, 16), AutoEllipsis = true };
        private ProgressBar uxProgress = new ProgressBar { Location = new Point(12, 58), Size = new Size(360, 16) };

        public frmOperationProgressLight()
        {
            Controls.AddRange(new Control[] { uxHeader, uxText, uxProgress });
            ClientSize = new Size(384, 86);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            TopMost = true;
            Text = Resources.strPleaseWait;
        }

        public void UpdateProgressForm(string header, string text, int percent)
        {
            if (!Visible) Show();
            uxHeader.Text = header;
            uxText.Text = text;
            uxProgress.Value = percent;
            Refresh();
        }
    }
}
