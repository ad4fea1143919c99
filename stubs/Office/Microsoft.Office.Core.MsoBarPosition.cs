/*
 * Office command bar positions numbered 0 to 6 by order, so reordering the members would change
 * the values Office reads.
 */
namespace Microsoft.Office.Core
{
    using System.Runtime.InteropServices;

    public enum MsoBarPosition
    {
        msoBarLeft,
        msoBarTop,
        msoBarRight,
        msoBarBottom,
        msoBarFloating,
        msoBarPopup,
        msoBarMenuBar
    }
}
