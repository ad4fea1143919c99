namespace MessageLock.Classes.Utility
{
}
