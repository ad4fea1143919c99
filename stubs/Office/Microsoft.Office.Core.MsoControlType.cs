/*
 * Office control kinds numbered 0 to 26 only by their position, so each member's value depends on
 * every member above it, and inserting or moving a member would break the match with Office.
 */
namespace Microsoft.Office.Core
{
    using System.Runtime.InteropServices;

    public enum MsoControlType
    {
        msoControlCustom,
        /// <summary>
        /// msoControlButton is 1, the Type value passed to CommandBarControls.Add to create a plain
        /// button.
        /// </summary>
        msoControlButton,
        msoControlEdit,
        msoControlDropdown,
        msoControlComboBox,
        msoControlButtonDropdown,
        msoControlSplitDropdown,
        msoControlOCXDropdown,
        msoControlGenericDropdown,
        msoControlGraphicDropdown,
        msoControlPopup,
        msoControlGraphicPopup,
        msoControlButtonPopup,
        msoControlSplitButtonPopup,
        msoControlSplitButtonMRUPopup,
        msoControlLabel,
        msoControlExpandingGrid,
        msoControlSplitExpandingGrid,
        msoControlGrid,
        msoControlGauge,
        msoControlGraphicCombo,
        msoControlPane,
        msoControlActiveX,
        msoControlSpinner,
        msoControlLabelEx,
        msoControlWorkPane,
        msoControlAutoCompleteCombo
    }
}
