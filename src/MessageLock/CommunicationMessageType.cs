/*
 * Message kinds numbered from 1, so the zero default value matches no member.
 */
namespace MessageLock
{
    public enum CommunicationMessageType
    {
        SkipMessage = 1,
        ClearCurrentMailItemEncryptProperties = 2
    }
}
