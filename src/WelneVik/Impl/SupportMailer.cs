/*
 * Sends a crash report through Outlook. It creates a mail item addressed to the support mailbox
 * and puts the error text in the body. When the root logger's first FileAppender exists, its log
 * file is attached; then the item is saved and sent. Every failure is logged and swallowed, so
 * callers never see an exception. The COM objects it creates are released on the success path, or
 * in the finally block if an exception cut that path short.
 */
using System;
using System.Linq;
using Microsoft.Office.Interop.Outlook;
using log4net;
using log4net.Repository.Hierarchy;
using log4net.Appender;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace WelneVik.Impl
{
    public class SupportMailer
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SupportMailer));
        
        public static void CreateSendItem(Microsoft.Office.Interop.Outlook._Application OutlookApp, string error)
        { 
            Microsoft.Office.Interop.Outlook.MailItem mItem = null;
            Microsoft.Office.Interop.Outlook.Recipients outRecips = null;
            Microsoft.Office.Interop.Outlook.Recipient outRecip = null;
            Microsoft.Office.Interop.Outlook.Attachments outAttachments = null;
            Microsoft.Office.Interop.Outlook.Attachment attachment = null;

            try
			{
				// If CreateItem does not yield a MailItem, the cast gives null and the next line
				// throws, which ends in the log.
				mItem = OutlookApp.CreateItem(OlItemType.olMailItem) as MailItem;
				
                mItem.Subject = "Solterex.com add in crash report";
                mItem.To = "crash@service.example";

				mItem.Body = error;

				Hierarchy hierarchy = (Hierarchy)log4net.LogManager.GetRepository();


				// Only appenders attached directly to the root logger are searched.
				FileAppender fileAppender =
					hierarchy.Root.Appenders.OfType<FileAppender>().FirstOrDefault();

				string logfile = fileAppender != null ? fileAppender.File : string.Empty;

                outAttachments = mItem.Attachments;
                // Without a file appender there is no log to attach; the report goes without it.
                if (!string.IsNullOrEmpty(logfile))
                    attachment = outAttachments.Add(logfile, OlAttachmentType.olByValue, 1, "LogFile");
				
				mItem.Save();
                ((_MailItem)mItem).Send();

                if(attachment != null)
                    ManagedOffice.COMWrapper.Release(attachment);
                if(outAttachments != null)
                    ManagedOffice.COMWrapper.Release(outAttachments);
                ManagedOffice.COMWrapper.Release(mItem);
                // Released already: the finally block must not release them again.
                attachment = null; outAttachments = null; mItem = null;

            }
			catch (System.Exception e)
			{
                Log.Error("Error while trying to send error report to support.", e);
                
			}
			finally
			{
                
                if (outRecip != null) ManagedOffice.COMWrapper.Release(outRecip);
				if (outRecips != null) ManagedOffice.COMWrapper.Release(outRecips);
				if (mItem != null) ManagedOffice.COMWrapper.Release(mItem);
                if (attachment != null) ManagedOffice.COMWrapper.Release(attachment);
                if (outAttachments != null) ManagedOffice.COMWrapper.Release(outAttachments);    
            }
		}
    }
}
