/*
 * Serves the add-in's ribbon to Office: GetCustomUI returns embedded XML for the compose, read and
 * explorer ribbons, and Office then calls the other public methods as callbacks for images,
 * buttons, toggle state and visibility. The three option toggles keep their state on the mail item
 * of the inspector found through control.Context, and each toggle clears the other two. After
 * OnRibbonLoad stores the ribbon, InvalidateRibbon makes Office query every callback again, which
 * is how a change to one toggle shows on the others. The companion PDF add-in gets a window
 * message while any option is on.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Extensibility;
using System.Runtime.InteropServices;
using System.Reflection;
using Microsoft.Office.Core;
using System.IO;
using System.Diagnostics;
using log4net;

namespace MessageLock.Classes.GUI
{
    using MessageLock.Classes.Utility;
    using MessageLock.Forms;

    public class RibbonInterface : IRibbonExtensibility
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(RibbonInterface));
        /// <summary>
        /// Set only by OnRibbonLoad; until then, InvalidateRibbon does nothing.
        /// </summary>
        private IRibbonUI _ribbonUI = null;

        /// <summary>
        /// Returns the whole resource text, or an empty string after showing the error. For
        /// example, a misspelled name makes GetManifestResourceStream return null, the StreamReader
        /// constructor throws, and the caller gets an empty string.
        /// </summary>
        public static string LoadResourceRibbonXML(string file_name)
        {
            string RibbonXML = string.Empty;

            try
            {
                Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
                System.IO.Stream file = thisExe.GetManifestResourceStream(file_name);
                StreamReader sr = new StreamReader(file);
                RibbonXML = sr.ReadToEnd();
                sr.Close();
                file.Close();
            }
            catch (Exception ex)
            {
                Helpers.ShowException(ex, true);
            }
            return RibbonXML;
        }

        /// <summary>
        /// Returns an empty string, meaning no customization, for any other ribbon ID and for every
        /// ID while Connect.IsStarted is false. The evaluation test must come before the plain
        /// explorer case, which would otherwise match first.
        /// </summary>
        public string GetCustomUI(string RibbonID)
        {
            string strRibbonXml = string.Empty;

            if (Connect.IsStarted && RibbonID == "Microsoft.Outlook.Mail.Compose")
                strRibbonXml = LoadResourceRibbonXML("MessageLock.resources.MLRibbon_Compose.xml");
            else if (Connect.IsStarted && RibbonID == "Microsoft.Outlook.Mail.Read") 
                strRibbonXml = LoadResourceRibbonXML("MessageLock.resources.MLRibbon_Read.xml");
            else if (Connect.IsStarted && RibbonID == "Microsoft.Outlook.Explorer" && Connect.Evaluation) 
                strRibbonXml = LoadResourceRibbonXML("MessageLock.resources.MLRibbon_Mail_eval.xml");
            else if (Connect.IsStarted && RibbonID == "Microsoft.Outlook.Explorer") 
                strRibbonXml = LoadResourceRibbonXML("MessageLock.resources.MLRibbon_Mail.xml");
            return strRibbonXml;
        }

        public void OnRibbonLoad(IRibbonUI ribbonUI)
        {
            _ribbonUI = ribbonUI;
        }

        /// <summary>
        /// Names not listed fall through to null, as does any exception while reading a resource,
        /// which is only logged.
        /// </summary>
        public System.Drawing.Bitmap OnLoadImage(String imageName)
        {
            System.Drawing.Bitmap ImageObject = null;
            try
            {
                if ("zaltenor_options" == imageName)
                    ImageObject = Resources.em32X32.ToBitmap();
                else if ("zaltenor_help" == imageName)
                    ImageObject = Resources.help_128x128;
                else if ("zaltenor_comp_attachment" == imageName)
                    ImageObject = Resources.Comp_Attachment_off;
                else if ("zaltenor_encr_attachment" == imageName)
                    ImageObject = Resources.Enc_Att_off;
                else if ("zaltenor_encr_message" == imageName)
                    ImageObject = Resources.Enc_Email_off;
                else if ("zaltenor_logo" == imageName)
                    ImageObject = Resources.zaltenor_logo;
                else if ("zaltenor_logo_small" == imageName)
                    ImageObject = Resources.zaltenor_logo_small;
                else if ("zaltenor_zipviewer" == imageName)
                    ImageObject = Resources.btnExtractInMail_Glyph;
                else if ("solterex_receive_all" == imageName)
                    ImageObject = Resources.btnSolterexReceiveAll;
                else if ("ml_buy" == imageName)
                    ImageObject = Resources.btnMlBuy;
            }
            catch (Exception ex)
            {
                Log.Debug("OnLoadImage: Can`t load image - " + ex.Message);
            }
            return ImageObject;
        }

        /// <summary>
        /// Button callbacks are told apart by control.Id; an unmatched ID does nothing.
        /// </summary>
        public void OnRibbonAction(IRibbonControl control)
        {
            if ("OptionsButton" == control.Id)
                Forms.frmPreferencesOutlook.ShowPrefs();
            else if ("HelpButton" == control.Id)
                Helpers.ShowHelpFile();
            else if ("SolterexReceiveAll" == control.Id)
            {
                // The sync runs on a worker thread because ShowDialog blocks this thread until the
                // progress form closes; the form itself is passed as the thread parameter. It is
                // switched to progress mode before the worker starts, so a quick run's outcome stays.
                Connect.CurrentInstance.InboxProgress.SwitchToProgress();
                System.Threading.Thread InboxSyncThread = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(WelneVik.Impl.InboxLogic.Instance.SynchronizeInbox));
                InboxSyncThread.Start(Connect.CurrentInstance.InboxProgress);
                Connect.CurrentInstance.InboxProgress.ShowDialog(WelneVik.Impl.SolterexUtility.GetOutlookMainWindowHandle());
            }
            else if ("ZipViewerButton" == control.Id)
            {
                // Nothing opens if the window has no wrapper or the wrapper has no mail item.
                InspectorWrapper InspWrapper = Context.FindInspectorByComHandler(control.Context);
                if ((null != InspWrapper) && (null != InspWrapper.mailItem)) frmZipViewer.Show(InspWrapper.mailItem);
            }
            else if ("MLBuyButton" == control.Id)
            {
                Process.Start(@"http://www.vendor-shop.example/ml/buy.htm");
            }
        }

        /// <summary>
        /// Clearing all three flags, then setting only the clicked one, keeps at most one option
        /// on. Pressing Encrypt Message while Compress is on leaves only EncryptMessageP true, and
        /// the invalidate makes Office re-read Compress as unpressed. Releasing a toggle leaves all
        /// three false and sends no message.
        /// </summary>
        public void OnRibbonToggleAction(IRibbonControl control, bool isPressed)
        {
            InspectorWrapper InspWrapper = Context.FindInspectorByComHandler(control.Context);
            if (null == InspWrapper) return;
            // clear the previous identifiers
            InspWrapper.mailItem.EncryptMessageP = false;
            InspWrapper.mailItem.EncryptAttachmentsP = false;
            InspWrapper.mailItem.CompressAttachmentsP = false;
            if (control.Id == "EncryptMessage")
                InspWrapper.mailItem.EncryptMessageP = isPressed;
            else if (control.Id == "EncryptAttachment")
                InspWrapper.mailItem.EncryptAttachmentsP = isPressed;
            else if (control.Id == "CompressAttachment")
                InspWrapper.mailItem.CompressAttachmentsP = isPressed;
            InvalidateRibbon();
            if (InspWrapper.mailItem.EncryptMessageP ||
                InspWrapper.mailItem.EncryptAttachmentsP ||
                InspWrapper.mailItem.CompressAttachmentsP)
                notifyPDFPostmanAbout(InspWrapper.mailItem);
        }

        /// <summary>
        /// The zip viewer shows only for a window whose item has a non-empty sender address. Every
        /// other control, and the zip viewer when that test fails, runs the logon call with the
        /// saved credentials on each query and is shown exactly when ConfigureLater is false.
        /// </summary>
        public bool GetRibbonVisible(IRibbonControl control)
        {
            bool result = false;
            InspectorWrapper InspWrapper = Context.FindInspectorByComHandler(control.Context);
            if (control.Id == "ZipViewerButton" && InspWrapper != null && InspWrapper.mailItem != null && 0 != InspWrapper.mailItem.SenderEmailAddress.Length)
            {
                result = true;
            }
            else
            {
                string SolterexEmail = string.Empty;
                string SolterexPublicKey = string.Empty;
                string SolterexError = string.Empty;
                bool CanSendLargeFiles = false;
                int iSolterexContactLimit = 0;
                bool SolterexSuccess = WelneVik.Impl.SolterexUtility.Logon(Connect.CurrentInstance.Settings.SolterexUsername, Connect.CurrentInstance.Settings.SolterexPassword,
                    ref SolterexEmail, ref SolterexPublicKey, ref SolterexError, ref CanSendLargeFiles, ref iSolterexContactLimit);
                result = !Connect.CurrentInstance.Settings.ConfigureLater;
            }
            return result;
        }

        /// <summary>
        /// Office may ask for a toggle state before this window has a wrapper, so one is built from
        /// the context and the ribbon is invalidated. A missing file or a COM failure shows a
        /// reinstall message, any other error is shown generically, and the toggle then reads as
        /// unpressed.
        /// </summary>
        public bool GetRibbonTogglePressed(IRibbonControl control)
        {
            InspectorWrapper InspWrapper = Context.FindInspectorByComHandler(control.Context);
            if (null == InspWrapper)
            {
                try
                {
                    InspWrapper = new InspectorWrapper(control.Context);
                    InvalidateRibbon();
                }
                catch (FileNotFoundException)
                {
                    MessageBox.Show(Resources.strReinstall, Resources.strMessageLock, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                    MessageBox.Show(Resources.strReinstall, Resources.strMessageLock, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (Exception ex)
                {
                    Helpers.ShowException(ex, true);
                }
                if (null == InspWrapper) return false;
            }
            // set the initial values
            if (InspWrapper._isFRun)
            {
                InspWrapper._isFRun = false;
                InspWrapper.mailItem.EncryptMessageP = Const.preferences.EncryptMessages;
                InspWrapper.mailItem.EncryptAttachmentsP = Const.preferences.EncryptAttachments;
                InspWrapper.mailItem.CompressAttachmentsP = Const.preferences.CompressAttachments;
            }
            // Unknown control IDs read as unpressed.
            if (control.Id == "EncryptMessage")
                return InspWrapper.mailItem.EncryptMessageP;
            else if (control.Id == "EncryptAttachment")
                return InspWrapper.mailItem.EncryptAttachmentsP;
            else if (control.Id == "CompressAttachment")
                return InspWrapper.mailItem.CompressAttachmentsP;
            return false;
        }

        /// <summary>
        /// Invalidate marks every control of this ribbon for refresh, so all toggle and visibility
        /// callbacks run again.
        /// </summary>
        public void InvalidateRibbon()
        {
            if (null != _ribbonUI)
                _ribbonUI.Invalidate();
        }

        /// <summary>
        /// Same notification as the toolbar path: find the companion add-in's window by title, and
        /// send the serialized message with the item's EntryId only when a positive handle comes
        /// back. Any failure is logged at debug level instead of being raised.
        /// </summary>
        private void notifyPDFPostmanAbout(BaseMailItem mailItem)
        {
            try
            {
                Log.Debug("Ribbon: Notify PDFPostman about encryption");
                WindowsUtilities.WinMessageHelper winMessageHelper = new WindowsUtilities.WinMessageHelper();
                int intHandle = winMessageHelper.GetWindowId(null, "PDFPostmanAddinCommunicationForm");

                if (intHandle > 0)
                {
                    // The version appended here is that of the assembly holding Helpers.
                    String OriginAssemblyName = "Zaltenor.MessageLock.v." + typeof(Helpers).Assembly.GetName().Version;
                    CommunicationMessage sendMsg = new CommunicationMessage(CommunicationMessageType.ClearCurrentMailItemEncryptProperties, OriginAssemblyName, mailItem.EntryId);

                    string objString = CommunicationMessage.Save(sendMsg);
                    winMessageHelper.SendWindowsStringMessage(intHandle, 0, objString);
                }
            }
            catch (Exception ex)
            {
                Log.Debug("notifyPDFPostmanAbout failed:" + ex.Message);
            }
        }
    }
}
