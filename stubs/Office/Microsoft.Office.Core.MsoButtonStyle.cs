/*
 * Button display styles whose values jump from 3 to 7, 11, 14 and 15, so only the listed numbers
 * are valid.
 */
namespace Microsoft.Office.Core
{
    using System.Runtime.InteropServices;

    public enum MsoButtonStyle
    {
        msoButtonAutomatic,
        msoButtonIcon,
        msoButtonCaption,
        msoButtonIconAndCaption,
        msoButtonIconAndWrapCaption = 7,
        msoButtonIconAndCaptionBelow = 11,
        msoButtonWrapCaption = 14,
        msoButtonIconAndWrapCaptionBelow = 15
    }
}
