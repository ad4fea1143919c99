/*
 * String helpers: list de-duplication, GUID and self-extracting-archive name checks, readable file
 * sizes, UTF-16 encoding used by Hashes, and rewriting of embedded-image references in HTML. Every
 * method is stateless; FileBytesToString reports failures through Helpers.ShowException and
 * returns a fixed fallback.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;

using MessageLock.Classes.Utility;

namespace MessageLock.Utils {

	public class Strings {

		#region RemoveDuplicates()

		/// <summary>
		/// Walks from the end and drops an item when any earlier item equals it, so first
		/// occurrences keep their order: [a,b,a,c,b] becomes [a,b,c]. Comparison is ordinal and
		/// case-sensitive.
		/// </summary>
		public static void RemoveDuplicates( List<string> list ) {
            for ( int i = list.Count - 1; i > 0; i-- ) {
                for ( int c = i-1; c >= 0; c-- )
                    if ( list[i] == list[c] ) {
                        list.RemoveAt( i );
                        break;
                    }
            }
		}

		#endregion

        #region ValidateGUID()

        private const int GuidLen = 36; // A GUID string is always 36 characters long.

        /// <summary>
        /// Validates the format of a GUID string.
        /// </summary>
        /// <param name="guid">The GUID string to validate.</param>
        /// <returns>True or False depending on validity.</returns>
        public static bool ValidateGUID(string guid) {
			// With exactly 36 characters, the unanchored pattern of 32 word characters and four
			// hyphens must cover the whole string; braced or longer forms fail the length test.
			if (guid.Length != GuidLen)
				return false;

			string pattern = @"[\d\w]{8}-[\w\d]{4}-[\w\d]{4}-[\w\d]{4}-[\w\d]{12}";
			if (!Regex.IsMatch (guid, pattern))
				return false;

			// Everything's ok.
			return true;
		}

        #endregion

        #region ValidateSFXName()
        /// <summary>
        /// Validates the format of the outbound sfx name.
        /// </summary>
        /// <param name="name">The name to validate.</param>
        /// <returns>True or False depending on validity.</returns>
        public static bool ValidateSFXName(string name) {
			// True for names containing "Secure-Message-from-", then an @, and ending in .exe;
			// matching is case-sensitive.
			if ( Regex.IsMatch( name, @"Secure-Message-from-.*@.*.{2,4}\.exe$" ) ||
					Regex.IsMatch( name, @"^Secure-Message-from-.*@.*.{2,4}\.exe$" ) )
				return true;
			return false;
		}
		#endregion

		/// <summary>
		/// Validates the format of the outbound zip sfx name.
		/// </summary>
		/// <param name="name">The name to validate.</param>
		/// <returns>True or False depending on validity.</returns>
		public static bool ValidateZIPSFXName(string name) {
			// Same test for names ending in .exe.zip.
			if(Regex.IsMatch(name, @"Secure-Message-from-.*@.*.{2,4}\.exe\.zip$") ||
					Regex.IsMatch(name, @"^Secure-Message-from-.*@.*.{2,4}\.exe\.zip$"))
				return true;
			return false;
		}

		
		#region FileBytesToString()
		internal static string FileBytesToString(long bytes) {
			try {
				// Default to bytes
				FileSuffixes fSuffix = FileSuffixes.Bytes;
				double result = 0;

				// Reset to bytes
				result = bytes;

				// Divides by 1024 while the quotient stays above 1, up to TB: 1536 gives "1.5 KB",
				// but exactly 1024 stays "1024.0 Bytes" because 1024/1024 is not greater than 1.
				if((result/ 1024) > 1) {
					// Set to kilobytes
					result = result/1024;
					fSuffix = FileSuffixes.KB;

					if((result / 1024) > 1) {
						// Set to megabytes
						result = result / 1024;
						fSuffix = FileSuffixes.MB;

						if((result / 1024) > 1) {
							// Set to gigabytes
							result = result / 1024;
							fSuffix = FileSuffixes.GB;

							if((result / 1024) > 1) {
								// Set to terabytes
								result = result / 1024;
								fSuffix = FileSuffixes.TB;
							}
						}
					}
				}
				return result.ToString("###0.0") + " " + fSuffix.ToString();
			} catch(Exception ex) {
				Helpers.ShowException(ex, true);
				return "0.0 KB";
			}
		}
		#endregion

        #region StrToByteArray()
        public static byte[] StrToByteArray(string str)
		{
			// UnicodeEncoding yields UTF-16 little-endian bytes without a byte order mark, so
			// "abc" gives 6 bytes; a null string throws.
			UnicodeEncoding encoding=new UnicodeEncoding();
			return encoding.GetBytes(str);
		}
		#endregion

		#region ReplaceImgSrc()
		/// <summary>
		/// Changes a given source string to remove weird image names in the HMTL string
		/// </summary>
		/// <param name="src">The source string</param>
		/// <param name="dst">The destination string</param>
		/// <returns>An empty string array.</returns>
		public static string[] ReplaceImgSrc(string src, ref string dst) {
			// Regular expression that checks for CIDs that we change.
			string regExp = @"\bsrc=""cid:(image[\d]{3}.[\w]{3,6})@[\w\d]{8}.[\w\d]{8}""";
			string repString = @"src=""$1""";
			Regex re = new Regex(regExp);

			// Create an array list
			ArrayList cids = new ArrayList();

			dst = re.Replace(src, repString); 

			return (string[])cids.ToArray(typeof(string));
		}
		#endregion
	}
}
