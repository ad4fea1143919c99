/*
 * Internal contract that lets other code drive any preference tab through the same UpdateUI and
 * Cancel calls.
 */
namespace MessageLock.Forms.PreferencesTabs
{
    internal interface IPreferenceTab
    {
        void UpdateUI();
        void Cancel();
    }
}
