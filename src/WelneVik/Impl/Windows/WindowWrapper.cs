/*
 * Presents a raw window handle as an IWin32Window, so it can serve as the owner of a WinForms
 * dialog.
 */
using System;
using System.Windows.Forms;

namespace WelneVik.Impl.Windows
{
    public class WindowWrapper : IWin32Window
    {
        public WindowWrapper(IntPtr handle)
        {
            _hwnd = handle;
        }

        private IntPtr _hwnd;

        public IntPtr Handle
        {
            get { return _hwnd; }
        }
    }
}
