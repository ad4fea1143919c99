/*
 * Button display styles whose values jump from 3 to 7, 11, 14 and 15, so only the listed numbers
 * are valid.
 */
namespace Microsoft.Office.Core
{
    using System.Runtime.InteropServices;

    [TypeIdentifier("2df8d04c-5bfa-101b-bde5-00aa0044de52", "Microsoft.Office.Core.MsoButtonStyle")]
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
