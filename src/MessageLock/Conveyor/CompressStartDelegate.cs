/*
 * Callback type with no arguments, set as an engine's StartDelegate.
 */
namespace MessageLock.Conveyor
{
    public delegate void CompressStartDelegate();
}
