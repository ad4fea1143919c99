/*
 * Cipher choice for SyncEncryptor, AES as 0 and Twofish as 1, declared apart from EncryptionType.
 */
namespace MessageLock.Conveyor
{
    public enum SyncEncryptMethod
    {
        AES,
        Twofish
    }
}
