/*
 * Adds write-only cipher and password settings to Encryptor, whose methods still take their own
 * password argument.
 */
namespace MessageLock.Conveyor
{
    public interface SyncEncryptor : Encryptor
    {
        SyncEncryptMethod EncryptMethod { set; }

        string Password { set; }
    }
}
