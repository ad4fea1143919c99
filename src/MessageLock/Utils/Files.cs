/*
 * Filesystem helpers for the add-in's working files: they clean file names, rename archives
 * between .zip and .piz, move a folder's files with an overwrite prompt, and manage a private area
 * under the user's temp path. GetAppTempFolder builds that area on each call, CreateTempFolder
 * makes a uniquely named folder inside it, and DeleteTempFolder or CleanUpTempFolder empty it
 * through Delete, which clears file attributes first. Cleanup is best-effort: entries that cannot
 * be removed are skipped silently.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Text;
using MessageLock.Classes.Utility;

namespace MessageLock.Utils {
	public class Files {
		/// <summary>
		/// Fixed name of the subfolder created under the system temp path; every temporary folder
		/// made here lives inside it.
		/// </summary>
		private const String _TempSubFolder = "MessageLock Temporary Data";

		public static string replaceInvalidCharsInFile(string source) {
			// Each character Windows forbids in a file name becomes a hyphen, so "a:b?c" yields
			// "a-b-c".
			return replaceCharsWith(source, Path.GetInvalidFileNameChars(), '-');
		}

		/// <summary>
		/// Searches the unchanged source but writes into a same-length copy, so found positions
		/// line up; a null source throws.
		/// </summary>
		public static string replaceCharsWith(string source, char[] chars, char destination) {
			int index = 0;
			StringBuilder sb = new StringBuilder(source);
			while (true) {
				int i = source.IndexOfAny(chars, index);
				if (i == -1) { break; }

				index = i;
				sb[index] = destination;
				index++;
			}
			return sb.ToString();
		}

		public static void Delete(String pathfile) {
			// Clears read-only and other attributes first, since File.Delete refuses a read-only
			// file.
			File.SetAttributes(pathfile, FileAttributes.Normal);
			File.Delete(pathfile);
        }

        /// <summary>
        /// Moves the files from one directory to another one
        /// </summary>
        /// <param name="source">source folder</param>
        /// <param name="destination">destination folder</param>
		public static void MoveFoldersContent(string source, string destination) {
			string[] files = Directory.GetFiles(source);

			foreach(string file in files) {
				string dest = Path.Combine(destination, Path.GetFileName(file));

				// On a name clash the user decides: Yes deletes the existing target before the
				// move, No skips this file and leaves it in the source folder.
				if (File.Exists(dest)) {
					DialogResult res = MessageBox.Show(string.Format(MessageLock.Resources.strAskOverwriteFile, Path.GetFileName(file)), MessageLock.Resources.strMessageLock, MessageBoxButtons.YesNo);

					if(res == DialogResult.Yes) {
						try {
							Files.Delete(dest);
						}
						catch(IOException) { }
					} else { continue; }
				}

				File.Move(file, dest);
			}
		}
		/// <summary>
		/// invert file's extension between .piz and .zip 
		/// </summary>
		/// <param name="file">file to change extention</param>
		/// <returns>file with inverted extention</returns>
		public static string InvertExtension(string file) {
			if (String.IsNullOrEmpty(file)) { return null; }

			string newFile;

			// The comparison is case-insensitive, so "Report.ZIP" becomes "Report.piz"; any other
			// extension returns the path unchanged without touching the disk.
			string ext = Path.GetExtension(file).ToLower();
			#region switch(ext)
			switch(ext) {
				case ".zip":
					newFile = Path.ChangeExtension(file, ".piz");
					break;
				default:
					return file;
			}
			#endregion
			// Renames the file on disk, so the caller must use the returned path from here on;
			// File.Move throws if the new name already exists.
			File.Move(file, newFile);
			return newFile;
		}

		/// <summary>
		/// file normalization (piz to zip)
		/// </summary>
		/// <param name="file">file to normalize</param>
		/// <returns>file normalized in zip</returns>
		public static string NormalizeExtension(string file) {

			if (String.IsNullOrEmpty(file)) { return null; }

			string newFile;

			string ext = Path.GetExtension(file).ToLower();
			#region switch(ext)
			switch(ext) {
				case ".piz":
					newFile = Path.ChangeExtension(file, ".zip");
					break;

				default: return file;
			}
			#endregion
			// Reverses InvertExtension: a .piz file, in any letter case, is renamed on disk to
			// .zip.
			File.Move(file, newFile);

			return newFile;
		}

		public static String GetAppTempFolder() {
			String appTempFolder = System.IO.Path.GetTempPath();
			// Both directories are checked and created on every call, so the area reappears if
			// something removed it.
			if (!Directory.Exists(appTempFolder)) Directory.CreateDirectory(appTempFolder);

			appTempFolder = Path.Combine(appTempFolder, _TempSubFolder);
			if (!Directory.Exists(appTempFolder)) Directory.CreateDirectory(appTempFolder);

			return appTempFolder;
		}

		public static void CleanUpTempFolder() {
			CleanUpTempFolder(GetAppTempFolder());
		}

		/// <summary>
		/// Deletes the files, then recurses into each subfolder before removing it; dir itself is
		/// kept, and any entry that fails is left behind.
		/// </summary>
		public static void CleanUpTempFolder(String dir) {
			String[] files = Directory.GetFiles(dir);
			for(int i = 0; i < files.Length; i++) {
				try {
					Delete(files[i]);
				}
				catch(IOException) { }
				catch(UnauthorizedAccessException) { }//Couldn't erase the file
			}

			String[] dirs = Directory.GetDirectories(dir);
			for(int i = 0; i < dirs.Length; i++) {
				try {
					CleanUpTempFolder(dirs[i]);
					Directory.Delete(dirs[i], true);
				}
				catch(IOException) { }
				catch(UnauthorizedAccessException) { }//Couldn't erase the sub folder
			}
		}

		public static String CreateTempFolder() {
			String ret = "";
			// PWGenerator is set to lowercase letters only before it produces folder names.
			PWGenerator.IncludeLowerCase = true;
			PWGenerator.IncludeUpperCase = false;
			PWGenerator.IncludeSpecialChars = false;
			PWGenerator.IncludeNumbers = false;

			String appTempFolder = GetAppTempFolder();

			// New random names are drawn until one does not already exist in the temp area, and
			// only then is the folder created.
			do {
				ret = Path.Combine(appTempFolder, PWGenerator.Generate(12));
			} while(Directory.Exists(ret));//Generate random file names until one doesn't exist

			Directory.CreateDirectory(ret);
			return ret;
		}

		public static void DeleteTempFolder(String dir) {
			if(null != dir) {
				try {
					CleanUpTempFolder(dir);
					// Directory.Delete without recursion succeeds only if the cleanup emptied the
					// folder; errors go to Helpers.ShowException instead of the caller.
					Directory.Delete(dir);
				}
				catch(Exception e) {
					Helpers.ShowException(e, false);
				}
			}
		}
	}
}
