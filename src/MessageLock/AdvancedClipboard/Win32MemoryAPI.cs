/*
 * kernel32 global-memory calls used by ClipboardHelper for the clipboard data blocks.
 */
using System;
using System.Runtime.InteropServices;

namespace MessageLock.AdvancedClipboard
{
    internal static class Win32MemoryAPI
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr GlobalAlloc(uint uFlags, UIntPtr dwBytes);

        /// <summary>
        /// The pointer stays valid until the matching GlobalUnlock.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr GlobalLock(IntPtr hMem);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool GlobalUnlock(IntPtr hMem);

        /// <summary>
        /// May report more bytes than were requested at allocation.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern UIntPtr GlobalSize(IntPtr hMem);
    }
}
