/*
 * Cipher names with AES as 0 and Twofish as 1, kept separate from SyncEncryptMethod.
 */
namespace MessageLock
{
    public enum EncryptionType
    {
        AES,
        Twofish
    }
}
