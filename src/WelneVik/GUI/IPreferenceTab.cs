/*
 * Contract each preferences tab implements: UpdateUI and Cancel, with no arguments or result.
 */
namespace WelneVik.GUI
{
    public interface IPreferenceTab
    {
        void UpdateUI();
        void Cancel();
    }
}
