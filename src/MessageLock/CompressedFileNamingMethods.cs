/*
 * The naming options use the separate bits 1, 2, 4 and 8, so they can be masked or combined.
 */
namespace MessageLock
{
    internal enum CompressedFileNamingMethods
    {
        DateTimeStamp = 1,
        RecipientAndSubject = 2,
        RandomString = 4,
        StaticString = 8
    }
}
