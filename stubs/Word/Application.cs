/*
 * Stand-in for Word's Application as the Outlook 2002 Word editor exposes it: only its command
 * bars, which InspectorWrapper reads when the inspector is a Word mail (never in this stand-in).
 */
namespace Microsoft.Office.Interop.Word
{
    public interface Application
    {
        Microsoft.Office.Core.CommandBars CommandBars { get; }
    }
}
