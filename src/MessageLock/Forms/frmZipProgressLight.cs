/*
 * Small progress window of CompressionEngine: the file being zipped, its progress and the progress
 * over all files. Zipping runs on the UI thread, so each setter repaints its control at once.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace MessageLock.Forms
{
    /// <summary>
    /// CompressionEngine drives this window through three write-only properties. The class never
    /// calls Show, so the caller must show the window itself.
    /// </summary>
    public class frmZipProgressLight : Form
    {
        private Label uxFile;
        private ProgressBar uxFileProgress;
        private ProgressBar uxTotalProgress;

        public frmZipProgressLight()
        {
            this.uxFile = new Label();
            this.uxFileProgress = new ProgressBar();
            this.uxTotalProgress = new ProgressBar();
            this.SuspendLayout();
            this.uxFile.Location = new Point(12, 12);
            this.uxFile.Size = new Size(360, 16);
            this.uxFile.AutoEllipsis = true;
            this.uxFileProgress.Location = new Point(12, 34);
            this.uxFileProgress.Size = new Size(360, 16);
            this.uxTotalProgress.Location = new Point(12, 58);
            this.uxTotalProgress.Size = new Size(360, 16);
            this.ClientSize = new Size(384, 86);
            this.Controls.AddRange(new Control[] { this.uxFile, this.uxFileProgress, this.uxTotalProgress });
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.Text = Resources.COMPRESSION_HEADER_TEXT;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Only the file name is displayed, with any folders dropped, so a path such as
        /// temp\docs\report.pdf shows as report.pdf.
        /// </summary>
        public string currentFile
        {
            set { uxFile.Text = Path.GetFileName(value); uxFile.Refresh(); }
        }

        /// <summary>
        /// Assigned to a ProgressBar left at its default 0 to 100 range. A value outside that range
        /// makes ProgressBar throw ArgumentOutOfRangeException.
        /// </summary>
        public short currentFileProgress
        {
            set { uxFileProgress.Value = value; uxFileProgress.Refresh(); }
        }

        /// <summary>
        /// Uses the same 0 to 100 range as the per-file bar, and the value here is the progress
        /// over all files together.
        /// </summary>
        public short totalProgress
        {
            set { uxTotalProgress.Value = value; uxTotalProgress.Refresh(); }
        }
    }
}
