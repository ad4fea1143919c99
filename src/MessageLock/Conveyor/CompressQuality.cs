/*
 * Compression levels numbered from 0 for None up to 3 for High.
 */
namespace MessageLock.Conveyor
{
    public enum CompressQuality
    {
        None,
        Low,
        Medium,
        High
    }
}
