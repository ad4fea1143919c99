/*
 * Progress window of a secure send: status text, progress bar and a Cancel/Close button. The upload thread
 * calls SetStatusString, UpdateProgress and SwitchToFinish, also before the window has a handle: the values
 * are kept in fields and shown on the window's own thread.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using WelneVik.Impl;

namespace WelneVik.GUI
{
    public class SolterexProgress : Form
    {
        private Label labelStatus;
        private ProgressBar progressBar;
        private Button buttonCancel;

        private volatile string _status = string.Empty;
        /// <summary>
        /// Written by the calling thread and read in ApplyState on the window's thread.
        /// </summary>
        private long _done, _total;
        private volatile bool _finished, _canceled;
        /// <summary>
        /// 1 while an ApplyState call is queued; Interlocked.Exchange lets only the first of
        /// several quick updates queue one, and that call shows the latest fields.
        /// </summary>
        private int _pending;

        /// <summary>
        /// Set by the SendParams constructor; Cancel cancels that send.
        /// </summary>
        public SendParams SendParams { get; set; }

        public bool Canceled
        {
            get { return _canceled; }
        }

        public SolterexProgress()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Resets cancel, finish, text and counts so the same window can be reused for another run.
        /// </summary>
        public void SwitchToProgress()
        {
            _canceled = false;
            _finished = false;
            _status = string.Empty;
            _done = _total = 0;
            ShowState();
        }

        public void SwitchToFinish()
        {
            _finished = true;
            ShowState();
        }

        public void SetStatusString(string status)
        {
            _status = status;
            ShowState();
        }

        public void UpdateProgress(long done, long total)
        {
            _done = done;
            _total = total;
            ShowState();
        }

        /// <summary>
        /// Without a handle the state is shown when the handle is created; otherwise on the window's thread,
        /// one pending update at a time.
        /// </summary>
        private void ShowState()
        {
            try
            {
                if (IsHandleCreated && Interlocked.Exchange(ref _pending, 1) == 0)
                    BeginInvoke((MethodInvoker)ApplyState);
            }
            catch (InvalidOperationException)
            {
                // BeginInvoke throws when the handle goes away after the IsHandleCreated check;
                // clearing the flag keeps that lost call from blocking later updates.
                _pending = 0;
            }
        }

        private void ApplyState()
        {
            // Cleared before the fields are read, so an update arriving while this runs queues
            // another call instead of being lost.
            _pending = 0;
            labelStatus.Text = _status;
            // Percent of the total: 250 of 1000 gives 25, more done than total stays at 100, and a
            // total of 0 gives 0.
            progressBar.Value = _total > 0 ? (int)Math.Min(100, _done * 100 / _total) : 0;
            progressBar.Visible = !_finished;
            buttonCancel.Text = _finished ? "Close" : "Cancel";
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Shows values set before the handle existed; the flag stops a second call being
            // queued meanwhile.
            _pending = 1;
            BeginInvoke((MethodInvoker)ApplyState);
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Before the finish it cancels the run and then closes; after it, the button reads
            // Close and only closes.
            if (!_finished)
            {
                _canceled = true;
                if (SendParams != null)
                    SendParams.Cancel();
            }
            Close();
        }

        private void InitializeComponent()
        {
            this.labelStatus = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelStatus
            // 
            this.labelStatus.Location = new System.Drawing.Point(12, 12);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(376, 70);
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(12, 88);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(376, 20);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(313, 118);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // SolterexProgress
            // 
            this.ClientSize = new System.Drawing.Size(400, 153);
            this.Controls.Add(this.labelStatus);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SolterexProgress";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Solterex";
            this.ResumeLayout(false);
        }
    }
}
