/*
 * An item that can be checked, repaired, or both in one call, with each call returning success as
 * a bool.
 */
namespace MessageLock.Utils.Checking
{
    public interface ICheckableItem
    {
        bool Check();
        bool Repair();
        bool CheckAndRepair();
    }
}
