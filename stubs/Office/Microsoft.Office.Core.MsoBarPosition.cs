/*
 * Office command bar positions numbered 0 to 6 by order, so reordering the members would change
 * the values Office reads.
 */
namespace Microsoft.Office.Core
{
    using System.Runtime.InteropServices;

    [TypeIdentifier("2df8d04c-5bfa-101b-bde5-00aa0044de52", "Microsoft.Office.Core.MsoBarPosition")]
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
