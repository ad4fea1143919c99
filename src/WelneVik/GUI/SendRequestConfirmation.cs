/*
 * Shows the service's reply to a send request.
 */
using System.Windows.Forms;

namespace WelneVik.GUI
{
    public class SendRequestConfirmation : Form
    {
        private Label labelData;
        private Button buttonOK;

        public SendRequestConfirmation()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets the label text directly, on the calling thread; the reply is shown in a fixed 300
        /// by 60 label that does not scroll.
        /// </summary>
        public string Data
        {
            get { return labelData.Text; }
            set { labelData.Text = value; }
        }

        private void InitializeComponent()
        {
            this.labelData = new System.Windows.Forms.Label();
            this.buttonOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.labelData.Location = new System.Drawing.Point(12, 12);
            this.labelData.Name = "labelData";
            this.labelData.Size = new System.Drawing.Size(300, 60);
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(237, 78);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.Text = "OK";
            this.AcceptButton = this.buttonOK;
            this.ClientSize = new System.Drawing.Size(324, 113);
            this.Controls.AddRange(new Control[] { labelData, buttonOK });
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SendRequestConfirmation";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Request Sent";
            this.ResumeLayout(false);
        }
    }
}
