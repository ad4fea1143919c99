/*
 * Bundles what one send needs: sender, recipient, passphrase, message, key, subject, attached
 * files, account credentials and flags. It also holds a progress listener, a wait handle and a
 * cancel flag that another thread can raise.
 */
using System.Threading;
using WelneVik.GUI;

namespace WelneVik.Impl
{
	public class SendParams
	{
        /// <summary>
        /// Volatile so that a Cancel call from one thread is seen at once by a worker thread
        /// polling Canceled. Once set, it is never cleared.
        /// </summary>
        volatile bool _cancel = false;

        public bool ReturnRecpt { get; set; }
		public string SenderName { get; set; }
		public string RecipientEmailAddress { get; set; }
		public string Passphrase { get; set; }
		public string Message { get; set; }
		public string Key { get; set; }
		public string Subject { get; set; }
		public string[] files { get; set; }
        public string AccountUsername { get; set; }
        public string AccountPassword { get; set; }
        public bool Canceled
        {
            get { return _cancel; }
        }
        public void Cancel()
        {
            _cancel = true;
        }

        public SolterexProgress ProgressListener { get; set; }
        public ManualResetEvent Signal { get; set; }

        public SendParams(string SenderName, 
			string RecipientEmailAddress,
			string Passphrase, string Message,
			string Key, 
			string Subject,
			string[] files,
            string AccountUsername, string AccountPassword,
			SolterexProgress ProgressListener,
			ManualResetEvent Signal,
            bool returnRecpt, bool invite)
		{
			this.SenderName = SenderName;
			this.RecipientEmailAddress = RecipientEmailAddress;
			this.Passphrase = Passphrase;
			this.Message = Message;
			this.Key = Key;
			this.Subject = Subject;
			this.files = files;
            this.AccountUsername = AccountUsername;
            this.AccountPassword = AccountPassword;
            this.ProgressListener = ProgressListener;
            // Links the listener back to these parameters, so ProgressListener must not be null or
            // construction throws NullReferenceException.
            this.ProgressListener.SendParams = this;
            this.Signal = Signal;
            ReturnRecpt = returnRecpt;
            Invite = invite;
        }

		/// <summary>
		/// Base address that SendRequestLogic appends its service path to.
		/// </summary>
		public static string HOST = "https://service.example/";

        public bool Invite { get; set; }
    }
}
