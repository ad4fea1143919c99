/*
 * Managed layout of the Windows shell BROWSEINFO structure for a folder-browse dialog, with
 * pointer fields held as IntPtr and its strings in the character set of the shell call.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
internal struct BROWSEINFO {
	internal IntPtr hWndOwner;
	internal IntPtr pIDLRoot;
	internal string pszDisplayName;
	internal string lpszTitle;
	internal int ulFlags;
	internal IntPtr lpfnCallback;
	internal IntPtr lParam;
	internal int iImage;
}
