/*
 * Receives control messages from another process as WM_COPYDATA window messages sent to a hidden
 * form placed off screen. Each payload is parsed as CommunicationMessage XML and passed to every
 * subscribed handler. Callers create the form, then call SubscribeToCommunication and
 * UnsubscribeFromCommunication. Handlers run inside WndProc on the thread that pumps this window's
 * messages, so the sending process waits until they return.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using WindowsUtilities;
using log4net;

namespace MessageLock
{
    /// <summary>
    /// The transmit of communication messages is performed in the taskhost. To
    /// receive messages the addin must create a window (Form instance) and receive
    /// the window messages.
    /// </summary>
    public class AddinCommunicationForm
        : Form
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(AddinCommunicationForm));

        /// <summary>
        /// The event that implements a new message received event 
        /// </summary>
        private event CommunicationMessage.CommunicationMessageReceiveHandler CommunicationMessageReceived;

        #region Private Interface
        private System.ComponentModel.IContainer components = null;
        #endregion

        public AddinCommunicationForm()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Subscribe a caller to the ReloadUserConfiguration message
        /// </summary>
        /// <param name="handler">The caller's implementation that will be executed </param>
        public void SubscribeToCommunication(
            CommunicationMessage.CommunicationMessageReceiveHandler handler)
        {
            // Ordinary multicast delegate rules apply: if the same handler is added twice it runs
            // twice for each message, and one unsubscribe call removes only one of those copies.
            this.CommunicationMessageReceived += handler;
        }

        /// <summary>
        /// Remove the supplied handler from the list of subscribed handlers.
        /// </summary>
        /// <param name="handler">The initial handler used to subscribe</param>
        public void UnsubscribeFromCommunication(
            CommunicationMessage.CommunicationMessageReceiveHandler handler)
        {
            this.CommunicationMessageReceived -= handler;
        }

        #region Private Interface

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
                CommunicationMessageReceived = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Handle the WM_COPYDATA send message.
        /// </summary>
        /// <param name="m">Windows message</param>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // Only WM_COPYDATA gets extra handling. Every message, including this one, still
            // reaches base.WndProc, so the form keeps its normal window behaviour.
            if (Win32Message.WM_COPYDATA == m.Msg)
            {
                try
                {
                    WinMessageHelper.COPYDATASTRUCT cds = new WinMessageHelper.COPYDATASTRUCT();

                    Type cdsType = cds.GetType();
                    // GetLParam copies the COPYDATASTRUCT that lParam points to, including lpData
                    // as a string. The sender's buffer is valid only while this message is being
                    // handled, so the data must be copied now.
                    cds = (WinMessageHelper.COPYDATASTRUCT) m.GetLParam(cdsType);

                    CommunicationMessage msg = CommunicationMessage.Load(cds.lpData);

                    // Handlers run synchronously within this call.
                    this.FireCommunicationMessageReceived(msg);
                }
                catch (Exception exc)
                {
                    // Parse failures and exceptions thrown by any handler end up here. They are
                    // logged at debug level and swallowed, so a bad message cannot break the
                    // window's message loop.
                    Log.Debug("WM_COPYDATA process message failed: " + exc.Message);
                }
                
            }

            base.WndProc(ref m);
        }

        /// <summary>
        /// This is the logic used by the addin to process a new message by invoking
        /// all the callers that have registered.
        /// </summary>
        /// <param name="msg"></param>
        protected void FireCommunicationMessageReceived(CommunicationMessage msg)
        {
            // A null check is needed because the event field stays null until the first
            // subscription.
            if (CommunicationMessageReceived != null)
                this.CommunicationMessageReceived(this, msg);
        }

        /// <summary>
        /// Make the form invisible and move it off screen.
        /// </summary>
        private void OnFormLoad(object sender, EventArgs e)
        {
            this.Visible = false;

            // make it an invisible window moved off screen
            Location = new System.Drawing.Point(-10 - Size.Width, -10 - Size.Height);
        }

        /// <summary>
        /// Initialize the components.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // AddinCommunicationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 262);
            this.Name = "MessageLockAddinCommunicationForm";
            this.Text = "MessageLockAddinCommunicationForm";

            ShowInTaskbar = false;
            Load += new System.EventHandler(this.OnFormLoad);
            
            this.ResumeLayout(false);
        }
        #endregion Private Interface

    }

}
