/*
 * user32 clipboard calls used by ClipboardHelper to save and restore every clipboard format.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace MessageLock.AdvancedClipboard
{
    internal static class Win32ClipboardAPI
    {
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool OpenClipboard(IntPtr hWndNewOwner);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool CloseClipboard();

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool EmptyClipboard();

        /// <summary>
        /// Pass 0 to get the first format, then the previous result to get the next; 0 means the
        /// end or an error.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern uint EnumClipboardFormats(uint format);

        /// <summary>
        /// Returns the number of characters copied, or 0 for a predefined format that has no
        /// registered name.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int GetClipboardFormatName(uint format, StringBuilder lpszFormatName, int cchMaxCount);

        /// <summary>
        /// The returned handle stays owned by the clipboard, which must be open.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr GetClipboardData(uint uFormat);

        /// <summary>
        /// Once this succeeds, the system owns hMem and the caller must not free it.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr SetClipboardData(uint uFormat, IntPtr hMem);
    }
}
