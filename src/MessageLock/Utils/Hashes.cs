/*
 * Hashes a string's UTF-16 bytes with SHA-256 through a SHA256Managed created lazily for each
 * thread, since one instance can't hash on two threads at once. ComputeHashNew returns hyphenated
 * hex such as "3A-F1-..."; ComputeHash decodes the raw digest as UTF-8, so the two results are not
 * interchangeable.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace MessageLock.Utils {

	static public class Hashes {

		[ThreadStatic]
		static private SHA256 mSha;

		static public string ComputeHash(string value) {
			byte[] bytes = Strings.StrToByteArray(value);
			byte[] hash = sha.ComputeHash(bytes);
			return System.Text.Encoding.UTF8.GetString(hash);
		}

		static public string ComputeHashNew(string value) {
			byte[] bytes = Strings.StrToByteArray(value);
			byte[] hash = sha.ComputeHash(bytes);

			// This is better for storing in a UserProfile
			return BitConverter.ToString(hash, 0);
		}

		public static SHA256 sha {
			get {
				if(mSha == null) {
					mSha = new SHA256Managed();
				}
				return mSha;
			}
		}
	}
}
