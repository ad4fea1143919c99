/*
 * Builds the add-in's buttons on one inspector's command bar for one mail item and keeps three
 * options (compress attachments, encrypt attachments, encrypt message) in step between the buttons
 * and the item. Create picks a button set from the item's reason, seeds the three flags from the
 * saved preferences and paints them through UpdateMLButtons. Each toggle click flips its flag,
 * clears the other two when it turns on, repaints, and sends the companion PDF add-in a window
 * message while any option is on. ClearEncryptOptions resets all three, and Dispose releases the
 * COM buttons.
 */
using System;
using Microsoft.Office.Core;
using System.Diagnostics;
using MessageLock.Classes.Utility;
using System.Runtime.InteropServices;
using System.Drawing;
using log4net;

namespace MessageLock
{
	public class ToolbarButtons : System.IDisposable
	{
        #region "Members"
        /// <summary>
        /// The mail item whose flags the buttons read and write; Dispose sets it to null, which is
        /// why ClearEncryptOptions checks it first.
        /// </summary>
        private BaseMailItem m_gItem;
        private bool handlers_added = false;

        private static readonly log4net.ILog Log = 
            log4net.LogManager.GetLogger(typeof(ToolbarButtons));

		/// <summary>
		/// One wrapper per button, each starting with no button, so a wrapper whose button was
		/// never created (such as the compress and encrypt ones in a read window) stays inert:
		/// Update and DeleteButtonAndIcons do nothing while its fields are null.
		/// </summary>
		public ButtonWrapper wrapperCompressFile = new ButtonWrapper();
		public ButtonWrapper wrapperEncryptAttachments = new ButtonWrapper();
		public ButtonWrapper wrapperEncryptMessage = new ButtonWrapper();
		public ButtonWrapper wrapperViewer = new ButtonWrapper();
		public ButtonWrapper wrapperOptions = new ButtonWrapper();
        public ButtonWrapper wrapperBuy = new ButtonWrapper();
		public ButtonWrapper wrapperHelp = new ButtonWrapper();
        
        /// <summary>
        /// Face and mask bitmaps for the three toggle buttons, one pair per state, handed to
        /// ButtonIcons when each button is built.
        /// </summary>
        private Bitmap Comp_Attachment_on = Resources.Comp_Attachment_on;
        private Bitmap Comp_Attachment_off = Resources.Comp_Attachment_off;
		private Bitmap Comp_Attachment_on_mask = Resources.Comp_Attachment_on_mask;
		private Bitmap Comp_Attachment_off_mask = Resources.Comp_Attachment_off_mask;

        private Bitmap Enc_Att_on = Resources.Enc_Att_on;
        private Bitmap Enc_Att_off = Resources.Enc_Att_off;
		private Bitmap Enc_Att_on_mask = Resources.Enc_Att_on_mask;
		private Bitmap Enc_Att_off_mask = Resources.Enc_Att_off_mask;

        private Bitmap Enc_Email_on = Resources.Enc_Email_on;
        private Bitmap Enc_Email_off = Resources.Enc_Email_off;
		private Bitmap Enc_Email_on_mask = Resources.Enc_Email_on_mask;
		private Bitmap Enc_Email_off_mask = Resources.Enc_Email_off_mask;

        /// <summary>
        /// Static, so every instance shares one lock; ButtonIcons holds it around its clipboard
        /// paste, so two windows repainting at once don't overwrite each other's clipboard
        /// contents.
        /// </summary>
        public static object tool_lock = new object();

        /// <summary>
        /// Supplies CreateButton, which adds each control to the command bar.
        /// </summary>
        private IMailItemButtonsHelper mi_helper = null;

		#endregion

		#region "Construcrors"
		public ToolbarButtons(BaseMailItem item, IMailItemButtonsHelper helper)
        {
			m_gItem = item;
            mi_helper = helper;
		}
		#endregion

		#region "IDisposable"
		/// <summary>
		/// Drops the item before releasing the buttons; Delete can run more than once because each
		/// wrapper nulls its button after the first release.
		/// </summary>
		public void Dispose()
		{
			m_gItem = null;
            Delete();
		}

        /// <summary>
        /// Releases each listed wrapper's COM button and disposes its icons, skipping any wrapper
        /// whose button is already null.
        /// </summary>
        public void Delete()
        {
            wrapperCompressFile.DeleteButtonAndIcons();
            wrapperEncryptAttachments.DeleteButtonAndIcons();
            wrapperEncryptMessage.DeleteButtonAndIcons();
            wrapperViewer.DeleteButtonAndIcons();
            wrapperOptions.DeleteButtonAndIcons();
            wrapperHelp.DeleteButtonAndIcons();
            wrapperBuy.DeleteButtonAndIcons();
        }

        /// <summary>
        /// Unhooks the given Click handler through ComAwareEventInfo before releasing the COM
        /// button, then disposes the icons; nothing happens when btn is already null, and the ref
        /// parameters leave the caller's own fields null.
        /// </summary>
        private void DeleteButtonAndIcons(ref CommandBarButton btn, _CommandBarButtonEvents_ClickEventHandler handler, ref ButtonIcons Icons)
        {
            if (btn != null)
            {
                new System.Runtime.InteropServices.ComAwareEventInfo(typeof(Microsoft.Office.Core._CommandBarButtonEvents_Event), "Click").RemoveEventHandler(btn, handler);
                ManagedOffice.COMWrapper.Release(btn);
                btn = null;
                if (Icons != null)
                {
                    Icons.Dispose();
                    Icons = null;
                }
            }
        }
		#endregion

		#region "Methods"
        /// <summary>
        /// A reason not listed in the switch creates no buttons, but the flag seeding below still
        /// runs. For example, with CompressAttachments saved as true, the item setting becomes true
        /// and the compress button is painted pressed; in a read window the same flag lands on a
        /// wrapper without icons, so painting does nothing.
        /// </summary>
        public void Create(CommandBarControls ctrlCmdBarML)
        {
            switch (m_gItem.Reason)
            {
                case BaseMailItem.MailItemReason.Unknown:
                case BaseMailItem.MailItemReason.New:
                    CreateNewEmailButtons(ctrlCmdBarML);
                    break;
                case BaseMailItem.MailItemReason.Forward:
                    CreateForwardEmailButtons(ctrlCmdBarML);
                    break;
                case BaseMailItem.MailItemReason.Read:
                    CreateReadEmailButtons(ctrlCmdBarML);
                    break;
                case BaseMailItem.MailItemReason.Reply:
                    CreateReplyEMailButtons(ctrlCmdBarML);
                    break;
                case BaseMailItem.MailItemReason.ReplyAll:
                    CreateReplyAllEmailButtons(ctrlCmdBarML);
                    break;
            }

            // Each preference goes both to the wrapper, which drives the painted state, and to the
            // item settings, so the two start out equal.
            wrapperCompressFile.state = Const.preferences.CompressAttachments;
            m_gItem.Settings.CompressAttachments = Const.preferences.CompressAttachments;

            wrapperEncryptAttachments.state = Const.preferences.EncryptAttachments;
            m_gItem.Settings.EncryptAttachments = Const.preferences.EncryptAttachments;

            wrapperEncryptMessage.state = Const.preferences.EncryptMessages;
            m_gItem.Settings.EncryptMessage = Const.preferences.EncryptMessages;

            UpdateMLButtons();
        }

		/// <summary>
		/// Reply, reply-all, forward and new windows get the same full set: options, the three
		/// toggles, the zip viewer only when the item has a sender address, then help and buy.
		/// </summary>
		private void CreateReplyEMailButtons(CommandBarControls ctrlCmdBarML)
		{
			CreateOptionsButton(ctrlCmdBarML);
			CreateCompressFilesButton(ctrlCmdBarML);
			CreateEncryptAttachmentsButton(ctrlCmdBarML);
			CreateEncryptMessageButton(ctrlCmdBarML);
            if (!String.IsNullOrEmpty(m_gItem.SenderEmailAddress))
            {
                CreateZipViewerButton(ctrlCmdBarML);
            }
			CreateHelpButton(ctrlCmdBarML);
            CreateBuyButton(ctrlCmdBarML);
		}

        private void CreateReplyAllEmailButtons(CommandBarControls ctrlCmdBarML)
        {
            CreateOptionsButton(ctrlCmdBarML);
            CreateCompressFilesButton(ctrlCmdBarML);
            CreateEncryptAttachmentsButton(ctrlCmdBarML);
            CreateEncryptMessageButton(ctrlCmdBarML);
            if (!String.IsNullOrEmpty(m_gItem.SenderEmailAddress))
            {
                CreateZipViewerButton(ctrlCmdBarML);
            }
            CreateHelpButton(ctrlCmdBarML);
            CreateBuyButton(ctrlCmdBarML);
        }

		private void CreateForwardEmailButtons(CommandBarControls ctrlCmdBarML)
		{
			CreateOptionsButton(ctrlCmdBarML);
			CreateCompressFilesButton(ctrlCmdBarML);
			CreateEncryptAttachmentsButton(ctrlCmdBarML);
			CreateEncryptMessageButton(ctrlCmdBarML);
            if (!String.IsNullOrEmpty(m_gItem.SenderEmailAddress))
            {
                CreateZipViewerButton(ctrlCmdBarML);
            }
			CreateHelpButton(ctrlCmdBarML);
            CreateBuyButton(ctrlCmdBarML);
		}

		private void CreateNewEmailButtons(CommandBarControls ctrlCmdBarML)
		{
			CreateOptionsButton(ctrlCmdBarML);
			CreateCompressFilesButton(ctrlCmdBarML);
			CreateEncryptAttachmentsButton(ctrlCmdBarML);
			CreateEncryptMessageButton(ctrlCmdBarML);
            if (!String.IsNullOrEmpty(m_gItem.SenderEmailAddress))
            {
                CreateZipViewerButton(ctrlCmdBarML);
            }
			CreateHelpButton(ctrlCmdBarML);
            CreateBuyButton(ctrlCmdBarML);
		}

		/// <summary>
		/// Read windows get no compress or encrypt buttons, so those wrappers keep null buttons and
		/// icons.
		/// </summary>
		private void CreateReadEmailButtons(CommandBarControls ctrlCmdBarML)
		{
			CreateOptionsButton(ctrlCmdBarML);
            if (!String.IsNullOrEmpty(m_gItem.SenderEmailAddress))
            {
                CreateZipViewerButton(ctrlCmdBarML);
            }
			CreateHelpButton(ctrlCmdBarML);
            CreateBuyButton(ctrlCmdBarML);
		}

        private void button_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            Process.Start(@"http://www.vendor-shop.example/ml/buy.htm");
        }

		/// <summary>
		/// Repaints only the three toggles; each wrapper skips the call when its icons were never
		/// created.
		/// </summary>
		public void UpdateMLButtons()
		{
			wrapperCompressFile.Update();
			wrapperEncryptAttachments.Update();
			wrapperEncryptMessage.Update();
		}

		/// <summary>
		/// Hooks each created button's Click to its handler, once; a wrapper whose button was
		/// never created (such as the toggles in a read window) is skipped.
		/// </summary>
		public void AddHandlers()
		{
			if (handlers_added) return;
			if (wrapperCompressFile.button != null) wrapperCompressFile.button.Click += btnCompressFiles_Click;
			if (wrapperEncryptAttachments.button != null) wrapperEncryptAttachments.button.Click += btnEncryptAttachments_Click;
			if (wrapperEncryptMessage.button != null) wrapperEncryptMessage.button.Click += EncryptMessage_Click;
			if (wrapperViewer.button != null) wrapperViewer.button.Click += btnViewer_Click;
			if (wrapperOptions.button != null) wrapperOptions.button.Click += btnOptions_Click;
			if (wrapperHelp.button != null) wrapperHelp.button.Click += btnHelp_Click;
			if (wrapperBuy.button != null) wrapperBuy.button.Click += button_Click;
			handlers_added = true;
		}

		/// <summary>
		/// A failure is shown to the user and swallowed, leaving the wrapper with whatever was
		/// assigned before the throw, so the remaining buttons are still built.
		/// </summary>
		private void CreateCompressFilesButton(CommandBarControls ctrlCmdBarML)
		{
			try
			{
				wrapperCompressFile.button = mi_helper.CreateButton(ctrlCmdBarML,
					"Compress Files",
					Resources.strBtnCompressFilesToolTip,
					Microsoft.Office.Core.MsoButtonStyle.msoButtonIconAndCaption, "4");

				wrapperCompressFile.icons = new ButtonIcons(
					wrapperCompressFile.button,
					Comp_Attachment_on,
					Comp_Attachment_off,
					Comp_Attachment_on_mask,
					Comp_Attachment_off_mask);
			}
			catch (System.Exception ex)
			{
				Helpers.ShowException(ex, true);
			}
		}

		/// <summary>
		/// The new state is the opposite of the button's current pressed state: a button that is up
		/// yields true, and one that is down yields false.
		/// </summary>
		private void btnCompressFiles_Click(CommandBarButton Ctrl, ref bool CancelDefault)
		{
			try
			{
				bool state = !(wrapperCompressFile.button.State == MsoButtonState.msoButtonDown);

				wrapperCompressFile.state = state;
				m_gItem.CompressAttachmentsP = state;

				// Turning compression on clears both encryption options, so a click leaves at most
				// one of the three on; turning it off leaves the others as they are.
				if (wrapperCompressFile.state)
				{
					wrapperEncryptAttachments.state = false;
					m_gItem.EncryptAttachmentsP = false;

					wrapperEncryptMessage.state = false;
					m_gItem.EncryptMessageP = false;

				}

				UpdateMLButtons();
                // The companion add-in is told only while some option is on; for example,
                // switching compression off with nothing else on sends no message.
                if (m_gItem.EncryptMessageP || m_gItem.EncryptAttachmentsP || m_gItem.CompressAttachmentsP) notifyPDFPostmanAbout(m_gItem);
			}
			catch (System.Exception ex)
			{
				Helpers.ShowException(ex, true);
			}
		}

		private void CreateEncryptAttachmentsButton(CommandBarControls ctrlCmdBarML)
		{
			try
			{
				wrapperEncryptAttachments.button = mi_helper.CreateButton(ctrlCmdBarML,
					"Encrypt Attachments",
					Resources.strBtnEncryptAttachmentsToolTip,
					Microsoft.Office.Core.MsoButtonStyle.msoButtonIconAndCaption, "8");

				wrapperEncryptAttachments.icons =
					new ButtonIcons(
						wrapperEncryptAttachments.button,
						Enc_Att_on,
						Enc_Att_off,
						Enc_Att_on_mask,
						Enc_Att_off_mask);


			}
			catch (System.Exception ex)
			{
				Helpers.ShowException(ex, true);
			}
		}

		/// <summary>
		/// Same toggle rule as compression: flip from the button's pressed state and, when turning
		/// on, clear compression and message encryption.
		/// </summary>
		private void btnEncryptAttachments_Click(CommandBarButton Ctrl, ref bool CancelDefault)
		{
			try
			{
				bool state = !(wrapperEncryptAttachments.button.State == MsoButtonState.msoButtonDown);
				wrapperEncryptAttachments.state = state;
				m_gItem.EncryptAttachmentsP = state;

				if (wrapperEncryptAttachments.state)
				{
					wrapperCompressFile.state = false;
					m_gItem.CompressAttachmentsP = false;

					wrapperEncryptMessage.state = false;
					m_gItem.EncryptMessageP = false;
				}

				UpdateMLButtons();
                if (m_gItem.EncryptMessageP || m_gItem.EncryptAttachmentsP || m_gItem.CompressAttachmentsP) notifyPDFPostmanAbout(m_gItem);
			}
			catch (System.Exception ex)
			{
				Helpers.ShowException(ex, true);
			}
		}

		private void CreateEncryptMessageButton(CommandBarControls ctrlCmdBarML)
		{
			try
			{
				wrapperEncryptMessage.button =
					mi_helper.CreateButton(ctrlCmdBarML,
					"Encrypt Message",
					Resources.strBtnEncryptEMailToolTip,
					Microsoft.Office.Core.MsoButtonStyle.msoButtonIconAndCaption,
                    "9");
				wrapperEncryptMessage.icons =
					new ButtonIcons(
						wrapperEncryptMessage.button,
						Enc_Email_on,
						Enc_Email_off,
						Enc_Email_on_mask,
						Enc_Email_off_mask);
			}
			catch (System.Exception ex)
			{
				Helpers.ShowException(ex, true);
			}
		}

		/// <summary>
		/// Same toggle rule again: when turned on, this clears compression and attachment
		/// encryption.
		/// </summary>
		private void EncryptMessage_Click(CommandBarButton Ctrl, ref bool CancelDefault)
		{
			try
			{
				bool state = !(wrapperEncryptMessage.button.State == MsoButtonState.msoButtonDown);
				wrapperEncryptMessage.state = state;
				m_gItem.EncryptMessageP = state;

				if (wrapperEncryptMessage.state)
				{
					wrapperCompressFile.state = false;
					m_gItem.CompressAttachmentsP = false;

					wrapperEncryptAttachments.state = false;
					m_gItem.EncryptAttachmentsP = false;
				}

				UpdateMLButtons();
                if (m_gItem.EncryptMessageP || m_gItem.EncryptAttachmentsP || m_gItem.CompressAttachmentsP) notifyPDFPostmanAbout(m_gItem);
			}
			catch (System.Exception ex)
			{
				Helpers.ShowException(ex, true);
			}
		}

		/// <summary>
		/// Built in caption-only style with no ButtonIcons, so UpdateMLButtons never touches it.
		/// </summary>
		private void CreateZipViewerButton(CommandBarControls ctrlCmdBarML)
		{
			try
			{
				wrapperViewer.button = mi_helper.CreateButton(ctrlCmdBarML, "Zip Viewer",
					Resources.strBtnZipViewerToolTip, MsoButtonStyle.msoButtonCaption, "10");
			}
			catch (System.Exception ex)
			{
				Helpers.ShowException(ex, true);
			}
		}

		/// <summary>
		/// Opens the zip viewer for this window's mail item.
		/// </summary>
		private void btnViewer_Click(CommandBarButton Ctrl, ref bool CancelDefault)
		{
			Forms.frmZipViewer.Show(m_gItem);
		}


		/// <summary>
		/// The on and off faces are the same bitmaps, so Update(false) only sets the button up and
		/// applies that single face.
		/// </summary>
		private void CreateOptionsButton(CommandBarControls ctrlCmdBarML)
		{
			try
			{
				wrapperOptions.button =
					mi_helper.CreateButton(ctrlCmdBarML, "Options",
					Resources.strButtonOptionToollTip, MsoButtonStyle.msoButtonIcon, "1");

				wrapperOptions.icons =
					new ButtonIcons(wrapperOptions.button,
						Resources.envelope16,
						Resources.envelope16,
						Resources.envelope16_mask,
						Resources.envelope16_mask);

				wrapperOptions.icons.Update(false);
			}
			catch (System.Exception ex)
			{
				Helpers.ShowException(ex, true);
			}
		}

        /// <summary>
        /// Same pattern as the options button, with one face for both states.
        /// </summary>
        private void CreateBuyButton(CommandBarControls ctrlCmdBarML)
        {
            try
            {
                wrapperBuy.button =
                    mi_helper.CreateButton(ctrlCmdBarML, "Buy",
                    Resources.strButtonBuyToollTip, MsoButtonStyle.msoButtonIcon, "11");

                wrapperBuy.icons =
                    new ButtonIcons(wrapperBuy.button,
                        Resources.buyNow16,
                        Resources.buyNow16,
                        Resources.buyNow16_mask,
                        Resources.buyNow16_mask);

                wrapperBuy.icons.Update(false);
            }
            catch (System.Exception ex)
            {
                Helpers.ShowException(ex, true);
            }
        }

		private void btnOptions_Click(CommandBarButton Ctrl, ref bool CancelDefault)
		{
            Forms.frmPreferencesOutlook.ShowPrefs();
		}

		private void CreateHelpButton(CommandBarControls ctrlCmdBarML)
		{
			try
			{
				wrapperHelp.button =
					mi_helper.CreateButton(ctrlCmdBarML, "Help", Resources.strButtonHelpToolTip, MsoButtonStyle.msoButtonIcon, "2");

				wrapperHelp.icons =
					new ButtonIcons(wrapperHelp.button,
						Resources.help_16x16,
						Resources.help_16x16,
						Resources.help_16x16_mask,
						Resources.help_16x16_mask);

				wrapperHelp.icons.Update(false);
			}
			catch (System.Exception ex)
			{
				Helpers.ShowException(ex, true);
			}
		}

		private void btnHelp_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            Helpers.ShowHelpFile();
        }
        #endregion

        /// <summary>
        /// Looks up the companion add-in's window by its title alone, passing null for the class
        /// name. Only a positive handle counts as found; otherwise nothing is sent.
        /// </summary>
        private void notifyPDFPostmanAbout(BaseMailItem mailItem)
        {
            try
            {
                Log.Debug("ToolbarButtons: Notify PDFPostman about encryption");
                WindowsUtilities.WinMessageHelper winMessageHelper = new WindowsUtilities.WinMessageHelper();
                int intHandle = winMessageHelper.GetWindowId(null, "PDFPostmanAddinCommunicationForm");

                if (intHandle > 0)
                {
                    // The sender is named by a fixed prefix plus this assembly's version, and the
                    // message carries the message type and the item's EntryId.
                    String OriginAssemblyName = "Zaltenor.MessageLock.v." + typeof(ToolbarButtons).Assembly.GetName().Version;
                    CommunicationMessage sendMsg = new CommunicationMessage(CommunicationMessageType.ClearCurrentMailItemEncryptProperties, OriginAssemblyName, mailItem.EntryId);

                    string objString = CommunicationMessage.Save(sendMsg);
                    // The message is serialized to a string with CommunicationMessage.Save and
                    // sent to that handle.
                    winMessageHelper.SendWindowsStringMessage(intHandle, 0, objString);
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged at debug level, so a missing or unreachable companion
                // add-in never interrupts the click.
                Log.Debug("notifyPDFPostmanAbout failed:" + ex.Message);
            }
        }

        /// <summary>
        /// Resets the item flags and all three toggles to off. It sets button.State directly rather
        /// than going through the icons, so faces are not repainted here, and each step tolerates a
        /// disposed item or a missing button.
        /// </summary>
        internal void ClearEncryptOptions()
        {
            if (m_gItem != null)
            {
                m_gItem.EncryptMessageP = false;
                m_gItem.EncryptAttachmentsP = false;
                m_gItem.CompressAttachmentsP = false;
            }

            if (wrapperEncryptMessage != null) 
            {
                if (wrapperEncryptMessage.button != null) wrapperEncryptMessage.button.State = MsoButtonState.msoButtonUp;
                wrapperEncryptMessage.state = false;
            }

            if (wrapperEncryptAttachments != null)
            {
                if (wrapperEncryptAttachments.button != null) wrapperEncryptAttachments.button.State = MsoButtonState.msoButtonUp;
                wrapperEncryptAttachments.state = false;
            }

            if (wrapperCompressFile != null) 
            {
                if (wrapperCompressFile.button != null) wrapperCompressFile.button.State = MsoButtonState.msoButtonUp;
                wrapperCompressFile.state = false;
            }
        }
	}

	/// <summary>
	/// Serializable exception with the usual constructors; the protected one rebuilds it from
	/// serialization data.
	/// </summary>
	[Serializable]
	public class ButtonNotFoundException : Exception
	{
        public ButtonNotFoundException()
        {
        }
        public ButtonNotFoundException(string msg) : base(msg)
        {
        }
        public ButtonNotFoundException(string msg, Exception inner)
            : base(msg, inner)
        {
        }
        protected ButtonNotFoundException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
	}
}
