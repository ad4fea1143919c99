/*
 * Callback type with no arguments, set as an engine's StopDelegate.
 */
namespace MessageLock.Conveyor
{
    public delegate void CompressStopDelegate();
}
