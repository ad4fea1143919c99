/*
 * Encrypts or decrypts one file into another, with a password given on each call, and returns
 * whether it succeeded.
 */
namespace MessageLock.Conveyor
{
    public interface Encryptor
    {
        bool Encrypt(string src_file, string dst_file, string password);
        bool Decrypt(string src_file, string dst_file, string password);
    }
}
