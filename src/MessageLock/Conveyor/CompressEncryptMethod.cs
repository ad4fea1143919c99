/*
 * Archive encryption choices numbered 0 to 3 by position, unlike the bit values in
 * EncryptionMethods.
 */
namespace MessageLock.Conveyor
{
    public enum CompressEncryptMethod
    {
        None,
        Zip2,
        AES128,
        AES256
    }
}
