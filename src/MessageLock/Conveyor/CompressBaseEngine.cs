/*
 * Shared settings for compress and decompress engines: callers supply the callbacks and password
 * through write-only properties.
 */
namespace MessageLock.Conveyor
{
    public interface CompressBaseEngine
    {
        CompressStartDelegate StartDelegate { set; }

        CompressProgressDelegate ProgressDelegate { set; }

        CompressStopDelegate StopDelegate { set; }

        string Password { set; }
    }
}
