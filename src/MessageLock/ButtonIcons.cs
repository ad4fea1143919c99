/*
 * Builds and applies the on and off faces of one command-bar button. The constructor captures the
 * button's current face through the clipboard and composites each source bitmap over it. Update
 * then sets the pressed state and, depending on the Outlook version, either assigns picture and
 * mask directly or pastes a composite face from a separate STA thread.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Office.Core;
using MessageLock.AdvancedClipboard;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using log4net;
using System.Threading;
using MessageLock.Classes.GUI;

namespace MessageLock
{
	public class ButtonIcons : System.IDisposable
	{
		private static readonly log4net.ILog Log =
			log4net.LogManager.GetLogger(typeof(ButtonIcons));
		/// <summary>
		/// Kept so Update can reach the button; Dispose only drops this reference and does not
		/// release the COM object.
		/// </summary>
		private CommandBarButton btn = null;
        /// <summary>
        /// Carries the requested state to UpdateThread, which takes no arguments because it is a
        /// ThreadStart target.
        /// </summary>
        private bool btnState = false;

        /// <summary>
        /// Imaes for on/off state of buttons and maask (to make image transparent)
        /// </summary>
        public Bitmap src_on, src_off;
        public Bitmap on, off;
        public Bitmap mask_on, mask_off;
        public Bitmap background;

		public void Dispose()
		{
			if (btn != null)
			{
				btn = null;
			}
			if (on != null) on.Dispose();
			if (off != null) off.Dispose();
			if (background != null) background.Dispose();
		}

		public ButtonIcons(CommandBarButton Ctrl, 
            Bitmap src_on_, 
            Bitmap src_off_, 
            Bitmap mask_on_, 
            Bitmap mask_off_)
		{
			src_on = src_on_;
			src_off = src_off_;
			mask_on = mask_on_;
			mask_off = mask_off_;
			btn = Ctrl;
			try
			{
				using (new ClipboardSaver())
				{
					Ctrl.CopyFace();
					// GetData returns null when the clipboard holds no bitmap, and the fallback
					// below covers that case too.
					background = (Bitmap)Clipboard.GetData(DataFormats.Bitmap);
				}
			}
			catch (TargetInvocationException)
			{
				Log.Debug("ButtonIcons.ctor - cannot get face from button");
			}
			// The composites below need a background to size against, so the fallback is a blank
			// 16 by 16 bitmap.
			if (null == background) background = new Bitmap(16, 16);

			CreateIcon(src_on, out on);
			CreateIcon(src_off, out off);
		}

        public void Update(bool state)
        {
            btn.State = state ? MsoButtonState.msoButtonDown : MsoButtonState.msoButtonUp;

            // These versions take the source and mask bitmaps directly; the composites are used
            // only on the clipboard path.
            if (Connect.versionMajor == "12" || Connect.versionMajor == "14" || Connect.versionMajor == "15" || Connect.olVersion >= Connect.OLVersion.OL2007)
            {
                btn.Picture = MyPictureHost.GetIPictureDispFromPicture(state ? src_on : src_off);
                btn.Mask = MyPictureHost.GetIPictureDispFromPicture(state ? mask_on : mask_off);
            }
            else
            {
                btnState = state;
                // Clipboard calls need a single-threaded apartment, so the paste runs on a fresh
                // STA thread, and Join keeps Update synchronous.
                Thread tempThread = new Thread(new ThreadStart(UpdateThread));
                tempThread.SetApartmentState(ApartmentState.STA);
                tempThread.Start();
                tempThread.Join();
            }
        }

        private void UpdateThread()
        {
            // The shared static lock stops two buttons from swapping clipboard contents between
            // setting and pasting.
            lock (ToolbarButtons.tool_lock)
            {
                //copy original image
                using (ClipboardSaver clip = new ClipboardSaver())
                {
                    if (btnState == false)
                    {
                        //set image in clipboard
                        Clipboard.SetDataObject(off, false);
                        btn.PasteFace();
                    }
                    else
                    {
                        //set image in clipboard
                        Clipboard.SetDataObject(on, false);
                        btn.PasteFace();
                    }
                }
            }
        }

		private void CreateIcon(Bitmap src, out Bitmap bmpDestination)
		{
			// The result has the background's size, with the source drawn at the origin over it;
			// with a 16 by 16 background, a larger source is cut to its top-left 16 by 16.
			bmpDestination = new Bitmap(background.Size.Width, background.Size.Height);
			Graphics gDest = Graphics.FromImage(bmpDestination);
			try
			{
				gDest.CompositingMode = CompositingMode.SourceOver;
				gDest.DrawImage(background, default(Point));
				gDest.DrawImage(src, default(Point));
			}
			finally
			{
				if (gDest != null) gDest.Dispose();
			}
		}
	}
}
