/*
 * Message types with MSG as 1, MHT as 2 and PDF as 3, so no member has the zero default value.
 */
namespace MessageLock
{
    public enum MessageType
    {
        MSG = 1,
        MHT = 2,
        PDF = 3
    }
}
