/*
 * Finds another add-in's window by class and title and sends it a string as WM_COPYDATA; the
 * receiver reads the COPYDATASTRUCT back from the message's lParam. Needs Windows messaging
 * (user32).
 */
using System;
using System.Runtime.InteropServices;

namespace WindowsUtilities
{
	public class WinMessageHelper
	{
		[StructLayout(LayoutKind.Sequential)]
		public struct COPYDATASTRUCT
		{
			public IntPtr dwData;
			public int cbData;
			[MarshalAs(UnmanagedType.LPStr)]
			public string lpData;
		}

		[DllImport("user32.dll", EntryPoint = "FindWindow")]
		private static extern int FindWindow(string lpClassName, string lpWindowName);

		[DllImport("user32.dll", EntryPoint = "SendMessage")]
		private static extern int SendMessage(int hWnd, int Msg, int wParam, ref COPYDATASTRUCT lParam);

		/// <summary>
		/// The window handle, or 0 when no such window exists.
		/// </summary>
		public int GetWindowId(string className, string windowName)
		{
			return FindWindow(className, windowName);
		}

		/// <summary>
		/// Sent synchronously: returns once the receiver has handled the message.
		/// </summary>
		public void SendWindowsStringMessage(int hWnd, int wParam, string msg)
		{
			COPYDATASTRUCT cds = new COPYDATASTRUCT();
			cds.dwData = (IntPtr) 100;
			cds.lpData = msg;
			cds.cbData = System.Text.Encoding.Default.GetByteCount(msg) + 1;
			SendMessage(hWnd, Win32Message.WM_COPYDATA, wParam, ref cds);
		}
	}
}
