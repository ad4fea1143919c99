/*
 * Helper contract for the command bar buttons on mail windows. It finds or adds a named bar,
 * creates tagged buttons on it, collects existing buttons and gets the bars for an Inspector.
 */
namespace MessageLock
{
    using Microsoft.Office.Core;
    using Microsoft.Office.Interop.Outlook;

    public interface IMailItemButtonsHelper
    {
        CommandBar FindCmdBar(CommandBars wBars, string name);
        void FindButtons(CommandBarControls controlsMessageLock, ToolbarButtons buttons);
        CommandBar AddCommandBar(CommandBars wBars, string name);
        CommandBarButton CreateButton(CommandBarControls ctrlCmdBarML, string caption, string toolTip, MsoButtonStyle style, string tag);
        CommandBars GetCommandBars(Inspector inspector, object comInspector);
    }
}
