/*
 * Small progress window of CompressionEngine: the file being zipped, its progress and the progress
 * over all files. Zipping runs on the UI thread, so each setter repaints its control at once.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace MessageLock.Forms
{
    public class frmZipProgressLight : Form
    {
        private Label uxFile = new Label { Location = new Point(12, 12), Size = new Size(360, 16), AutoEllipsis = true };
        private ProgressBar uxFileProgress = new ProgressBar { Location = new Point(12, 34), Size = new Size(360, 16) };
        private ProgressBar uxTotalProgress = new ProgressBar { Location = new Point(12, 58), Size = new Size(360, 16) };

        public frmZipProgressLight()
        {
            Controls.AddRange(new Control[] { uxFile, uxFileProgress, uxTotalProgress });
            ClientSize = new Size(384, 86);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            TopMost = true;
            Text = Resources.COMPRESSION_HEADER_TEXT;
        }

        public string currentFile
        {
            set { uxFile.Text = Path.GetFileName(value); uxFile.Refresh(); }
        }

        public short currentFileProgress
        {
            set { uxFileProgress.Value = value; uxFileProgress.Refresh(); }
        }

        public short totalProgress
        {
            set { uxTotalProgress.Value = value; uxTotalProgress.Refresh(); }
        }
    }
}
