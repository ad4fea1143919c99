/*
 * Direction stored in a single byte, where the zero default means Unknown.
 */
namespace MessageLock
{
    public enum EmailDirection : byte
    {
        Unknown = 0,
        Inbound = 1,
        Outbound = 2
    }
}
