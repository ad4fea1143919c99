/*
 * Stand-in for office.dll's command-bar types that the interop views of this folder lack:
 * CommandBars, CommandBarButton (with its Click event) and CommandBarPopup. The classes in
 * CommandBarsClass.cs implement them.
 */
namespace Microsoft.Office.Core
{
    using System.Collections;

    public interface CommandBars : IEnumerable
    {
        int Count { get; }

        /// <summary>
        /// By name or 1-based position; a missing bar throws TargetInvocationException, as the
        /// late-bound call the add-in expects.
        /// </summary>
        CommandBar this[object Index] { get; }

        CommandBar ActiveMenuBar { get; }

        CommandBar Add(object Name, object Position, object MenuBar, object Temporary);
    }

    public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

    public interface _CommandBarButtonEvents_Event
    {
        event _CommandBarButtonEvents_ClickEventHandler Click;
    }

    public interface CommandBarButton : CommandBarControl, _CommandBarButtonEvents_Event
    {
        string Caption { get; set; }
        bool BeginGroup { get; set; }
        string TooltipText { get; set; }
        MsoButtonStyle Style { get; set; }
        MsoButtonState State { get; set; }
        stdole.IPictureDisp Picture { get; set; }
        stdole.IPictureDisp Mask { get; set; }
        string Tag { get; set; }
        void CopyFace();
        void PasteFace();

        /// <summary>
        /// Does what a click does: raises Click.
        /// </summary>
        void Execute();
    }

    public interface CommandBarPopup : CommandBarControl
    {
        string Caption { get; set; }
        CommandBarControls Controls { get; }
    }
}
