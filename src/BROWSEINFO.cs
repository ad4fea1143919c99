/*
 * Managed layout of the Windows shell BROWSEINFO structure for a folder-browse dialog, with
 * pointer fields held as int.
 */
using System;

internal struct BROWSEINFO {
	internal IntPtr hWndOwner;
	internal int pIDLRoot;
	internal string pszDisplayName;
	internal string lpszTitle;
	internal int ulFlags;
	internal int lpfnCallback;
	internal int lParam;
	internal int iImage;
}
