/*
 * Every encryption choice as its own bit from 1 up to 0x80, with EnumDescription text for display.
 * AES256 is 4 here but 3 in CompressEncryptMethod, so converting between the two types needs an
 * explicit mapping.
 */
namespace MessageLock
{
    using MessageLock.Utils;

    public enum EncryptionMethods
    {
        [EnumDescription("Zip 2.0 Compatible")]
        Zip2Compatible = 1,
        [EnumDescription("ZIP AES 128")]
        AES128 = 2,
        [EnumDescription("ZIP AES 256")]
        AES256 = 4,
        [EnumDescription("AES 256")]
        MessageLockAES = 8,
        [EnumDescription("Twofish")]
        MessageLockTwoFish = 0x10,
        [EnumDescription("Self-Decrypt 256")]
        AES256_EXE = 0x20,
        [EnumDescription("ML256")]
        AES256_ML = 0x40,
        [EnumDescription("Solterex")]
        Solterex = 0x80
    }
}
