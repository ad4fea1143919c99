/*
 * Size units from Bytes to TB, each one a single bit rather than a scale factor.
 */
namespace MessageLock
{
    internal enum FileSuffixes
    {
        Bytes = 1,
        KB = 2,
        MB = 4,
        GB = 8,
        TB = 0x10
    }
}
