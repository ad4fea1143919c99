/*
 * Small progress window with a header, a status line and a bar, used while the preferences load
 * and while DecompressionEngine unzips. UpdateProgressForm shows the window if it is not shown yet.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MessageLock.Forms
{
    /// <summary>
    /// Non-modal progress window. A caller creates it and calls UpdateProgressForm as often as
    /// needed; closing or disposing it is left to the caller.
    /// </summary>
    public class frmOperationProgressLight : Form
    {
        private Label uxHeader;
        private Label uxText;
        private ProgressBar uxProgress;

        public frmOperationProgressLight()
        {
            this.uxHeader = new Label();
            this.uxText = new Label();
            this.uxProgress = new ProgressBar();
            this.SuspendLayout();
            this.uxHeader.Location = new Point(12, 12);
            this.uxHeader.Size = new Size(360, 16);
            // The header is the system default font made bold.
            this.uxHeader.Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold);
            this.uxText.Location = new Point(12, 34);
            this.uxText.Size = new Size(360, 16);
            this.uxText.AutoEllipsis = true;
            this.uxProgress.Location = new Point(12, 58);
            this.uxProgress.Size = new Size(360, 16);
            this.ClientSize = new Size(384, 86);
            this.Controls.AddRange(new Control[] { this.uxHeader, this.uxText, this.uxProgress });
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.Text = Resources.strPleaseWait;
            this.ResumeLayout(false);
        }

        public void UpdateProgressForm(string header, string text, int percent)
        {
            // Show is non-modal, so the first call returns at once; later calls only update the
            // texts and the bar.
            if (!Visible) Show();
            uxHeader.Text = header;
            uxText.Text = text;
            // ProgressBar keeps its default 0 to 100 range, so percent must lie in that range. A
            // value outside it makes ProgressBar throw ArgumentOutOfRangeException.
            uxProgress.Value = percent;
            // Repaints at once, so the new texts show even while the caller's work keeps the
            // message loop from running.
            Refresh();
        }
    }
}
