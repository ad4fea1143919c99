/*
 * Click handlers for the add-in's menu: preferences, a purchase page opened through Process.Start,
 * and a secure inbox download. The UI thread switches the shared InboxProgress form to progress
 * mode, runs SynchronizeInbox on a new thread with that form as its argument, and shows the form
 * modally over the main window.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using log4net;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Core;
using MessageLock.Forms;

namespace MessageLock
{
    public partial class MessageLockMenu : IDisposable
    {
        private Microsoft.Office.Core.CommandBarButton btnMLStandard;
        private Microsoft.Office.Core.CommandBarButton btnMLTools;
        private Microsoft.Office.Core.CommandBarButton btnSolterexReceiveMessages;

        // IM: Buy it button
        private Microsoft.Office.Core.CommandBarButton btnMlBuy;

        // IM: connect to the site to buy MessageLock
        private void btnMlBuy_Click(object sender, ref bool CancelDefault) 
        {
            System.Diagnostics.Process.Start("http://www.shop.example/ml/buy.htm");
        }

        private void btnSolterexReceiveMessages_Click(object sender, ref bool CancelDefault)
        {
            Connect.CurrentInstance.InboxProgress.SwitchToProgress();
            Thread thread = new Thread(new ParameterizedThreadStart(WelneVik.Impl.InboxLogic.Instance.SynchronizeInbox));
            thread.Start(Connect.CurrentInstance.InboxProgress);
            Connect.CurrentInstance.InboxProgress.ShowDialog(WelneVik.Impl.SolterexUtility.GetOutlookMainWindowHandle());
        }
        private void btnMLStandard_Click(object sender, ref bool CancelDefault)
        {
            MessageLock.Forms.frmPreferencesOutlook.ShowPrefs();
        }

        private static readonly ILog Log = LogManager.GetLogger(typeof(MessageLockMenu));
    }
}
