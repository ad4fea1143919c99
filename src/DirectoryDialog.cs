/*
 * Folder picker: the shell's SHBrowseForFolder with the BROWSEINFO layout on 32-bit Windows, else
 * the framework's FolderBrowserDialog. Selected stays empty when the user cancels.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

/// <summary>
/// Shows the picker modally and keeps the chosen path; a new call clears the previous choice first.
/// </summary>
public class DirectoryDialog
{
	public enum BrowseForTypes
	{
		/// <summary>
		/// These values are passed unchanged as the shell's BROWSEINFO flags; the
		/// FolderBrowserDialog path ignores them.
		/// </summary>
		Directories = 0x0001,
		FileSystemAncestors = 0x0008,
		Computers = 0x1000,
		Printers = 0x2000,
		FilesAndDirectories = 0x4000
	}

	[DllImport("shell32.dll", CharSet = CharSet.Auto)]
	private static extern IntPtr SHBrowseForFolder(ref BROWSEINFO bi);

	[DllImport("shell32.dll", CharSet = CharSet.Auto)]
	private static extern bool SHGetPathFromIDList(IntPtr pidl, StringBuilder pszPath);

	public string Title = "";
	public BrowseForTypes BrowseFor = BrowseForTypes.Directories;
	private string _selected = "";

	public string Selected
	{
		get { return _selected; }
	}

	public DialogResult ShowDialog(IWin32Window owner)
	{
		// Cleared first so that a cancelled dialog never reports an earlier pick.
		_selected = "";
		// The shell call is used only in a 32-bit process on Windows NT; a 64-bit process or
		// another platform takes the framework dialog.
		if (IntPtr.Size == 4 && Environment.OSVersion.Platform == PlatformID.Win32NT)
		{
			BROWSEINFO bi = new BROWSEINFO();
			bi.hWndOwner = (owner == null) ? IntPtr.Zero : owner.Handle;
			// A 260-character buffer (MAX_PATH) for the shell to write the chosen item's display
			// name into.
			bi.pszDisplayName = new string(' ', 260);
			bi.lpszTitle = Title;
			bi.ulFlags = (int)BrowseFor;
			IntPtr pidl = SHBrowseForFolder(ref bi);
			if (pidl == IntPtr.Zero)
				return DialogResult.Cancel;
			StringBuilder path = new StringBuilder(260);
			// This fails for items with no file-system path, such as a computer or a printer; then
			// Selected stays empty and the result is Cancel.
			if (SHGetPathFromIDList(pidl, path))
				_selected = path.ToString();
			// The shell allocates the item ID list with the COM task allocator, so it is freed
			// here.
			Marshal.FreeCoTaskMem(pidl);
		}
		else
		{
			using (FolderBrowserDialog fbd = new FolderBrowserDialog())
			{
				fbd.Description = Title;
				if (fbd.ShowDialog(owner) == DialogResult.OK)
					_selected = fbd.SelectedPath;
			}
		}
		return string.IsNullOrEmpty(_selected) ? DialogResult.Cancel : DialogResult.OK;
	}
}
