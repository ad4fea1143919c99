/*
 * Declares the version-specific command bar steps that InspectorWrapper calls through mi_helper:
 * get the window's command bars, find or add the add-in's bar, clear old buttons and create new
 * ones. A missing bar is signalled by BarNotFoundException and missing buttons by
 * ButtonNotFoundException.
 */
using Microsoft.Office.Interop.Outlook;

namespace MessageLock
{
    /// <summary>
    /// Wrap mail item specific methods
    /// </summary>
    public interface IMailItemButtonsHelper
    {
        Microsoft.Office.Core.CommandBar FindCmdBar(Microsoft.Office.Core.CommandBars wBars, string name);

        Microsoft.Office.Core.CommandBar AddCommandBar(Microsoft.Office.Core.CommandBars wBars, string name);

        void FindButtons(Microsoft.Office.Core.CommandBarControls controlsMessageLock, ToolbarButtons buttons);

        Microsoft.Office.Core.CommandBarButton CreateButton(Microsoft.Office.Core.CommandBarControls ctrlCmdBarML, string caption, string toolTip, Microsoft.Office.Core.MsoButtonStyle style, string tag);

        Microsoft.Office.Core.CommandBars GetCommandBars(Inspector inspector, object comInspector);
    }
}
