/*
 * Button states where pressed is -1, the COM value for true, and mixed is 2.
 */
namespace Microsoft.Office.Core
{
    using System.Runtime.InteropServices;

    public enum MsoButtonState
    {
        msoButtonUp = 0,
        msoButtonDown = -1,
        msoButtonMixed = 2
    }
}
