/*
 * File-to-file password encryption for the .aes, .ml256 and .twofish layers. A file holds the
 * algorithm's 4-byte magic, a 16-byte salt, an 8-byte password check, the 16-byte IV and then the
 * CBC/PKCS7 ciphertext. Key and check are derived from the password and the salt (PBKDF2), so
 * Decrypt recognises a wrong password before it writes anything and returns false. AES goes
 * through the framework, Twofish through BouncyCastle; the X64 and X86 classes differ only in name.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.IO;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace MessageLock.Conveyor
{
    /// <summary>
    /// Subclasses supply only the magic and a cipher stream, and the header, key derivation and
    /// password check are shared. With a four-character magic the header is 4 + 16 + 8 + 16 = 44
    /// bytes.
    /// </summary>
    public abstract class PasswordFileEncryptor : Encryptor
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(PasswordFileEncryptor));

        /// <summary>
        /// Changing any of these sizes or the PBKDF2 round count changes the header offsets or the
        /// derived key, so files written with the old values would no longer decrypt.
        /// </summary>
        private const int SaltSize = 16, CheckSize = 8, IvSize = 16, KeySize = 32, Iterations = 10000;
        private readonly byte[] magic;

        protected PasswordFileEncryptor(string magic)
        {
            this.magic = Encoding.ASCII.GetBytes(magic);
        }

        /// <summary>
        /// A stream that encrypts (or decrypts) what is written to it into output.
        /// </summary>
        protected abstract Stream CreateCipherStream(Stream output, byte[] key, byte[] iv, bool encrypt);

        public bool Encrypt(string src_file, string dst_file, string password)
        {
            // Salt and IV are drawn fresh on each call, so encrypting the same file twice with the
            // same password gives different output.
            byte[] salt = new byte[SaltSize], iv = new byte[IvSize], key, check;
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(salt);
                rng.GetBytes(iv);
            }
            DeriveKey(password, salt, out key, out check);
            using (FileStream input = File.OpenRead(src_file))
            using (FileStream output = File.Create(dst_file))
            {
                // This order must match the offsets Decrypt reads: with a four-byte magic the salt
                // is at 4..19, the check at 20..27 and the IV at 28..43.
                foreach (byte[] part in new[] { magic, salt, check, iv })
                    output.Write(part, 0, part.Length);
                // Disposing the cipher stream inside the output's using writes the padded final
                // block before the file closes.
                using (Stream cipher = CreateCipherStream(output, key, iv, true))
                    input.CopyTo(cipher);
            }
            return true;
        }

        public bool Decrypt(string src_file, string dst_file, string password)
        {
            using (FileStream input = File.OpenRead(src_file))
            {
                byte[] header = new byte[magic.Length + SaltSize + CheckSize + IvSize], key, check;
                // A file shorter than the header, or one carrying another class's magic, is
                // refused before any key is derived; for example, an MLT1 file given to an AES
                // class stops here.
                if (input.Read(header, 0, header.Length) != header.Length || !header.Take(magic.Length).SequenceEqual(magic))
                {
                    Log.Debug("Decrypt: not a " + Encoding.ASCII.GetString(magic) + " file: " + src_file);
                    return false;
                }
                DeriveKey(password, header.Skip(magic.Length).Take(SaltSize).ToArray(), out key, out check);
                // The check is compared before File.Create runs, so a wrong password leaves any
                // existing dst_file untouched.
                if (!header.Skip(magic.Length + SaltSize).Take(CheckSize).SequenceEqual(check))
                {
                    Log.Debug("Decrypt: wrong password for " + src_file);
                    return false;
                }
                // input is already past the header, so CopyTo feeds only ciphertext, and the IV is
                // the header's last IvSize bytes.
                using (FileStream output = File.Create(dst_file))
                using (Stream cipher = CreateCipherStream(output, key, header.Skip(header.Length - IvSize).ToArray(), false))
                    input.CopyTo(cipher);
            }
            return true;
        }

        /// <summary>
        /// Both values come from one PBKDF2-SHA256 output stream: the key is its first 32 bytes and
        /// the check the next 8. Swapping the two calls would change both.
        /// </summary>
        private static void DeriveKey(string password, byte[] salt, out byte[] key, out byte[] check)
        {
            using (Rfc2898DeriveBytes kdf = new Rfc2898DeriveBytes(password, salt, Iterations, HashAlgorithmName.SHA256))
            {
                key = kdf.GetBytes(KeySize);
                check = kdf.GetBytes(CheckSize);
            }
        }
    }

    public class AesEncryptorX64 : PasswordFileEncryptor
    {
        public AesEncryptorX64() : base("MLA1") { }

        protected override Stream CreateCipherStream(Stream output, byte[] key, byte[] iv, bool encrypt)
        {
            // Aes.Create defaults to CBC mode with PKCS7 padding, and the 32-byte key selects
            // AES-256.
            Aes aes = Aes.Create();
            return new CryptoStream(output, encrypt ? aes.CreateEncryptor(key, iv) : aes.CreateDecryptor(key, iv), CryptoStreamMode.Write);
        }
    }

    /// <summary>
    /// It inherits the MLA1 magic, so a file written by either AES class opens with the other.
    /// </summary>
    public class AesEncryptorX86 : AesEncryptorX64 { }

    public class TwofishEncryptorX64 : PasswordFileEncryptor
    {
        public TwofishEncryptorX64() : base("MLT1") { }

        protected override Stream CreateCipherStream(Stream output, byte[] key, byte[] iv, bool encrypt)
        {
            // CBC with PKCS7 padding, like the AES path. The read side of CipherStream is null
            // because this stream is only written to.
            IBufferedCipher cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new TwofishEngine()), new Pkcs7Padding());
            cipher.Init(encrypt, new ParametersWithIV(new KeyParameter(key), iv));
            return new CipherStream(output, null, cipher);
        }
    }

    public class TwofishEncryptorX86 : TwofishEncryptorX64 { }
}
