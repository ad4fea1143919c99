/*
 * Single Click event for a command bar button, bound by ComEvents to CommandBarButtonEventsSink.
 */
namespace ManagedOffice
{
	[ComEvents(typeof(CommandBarButtonEventsSink), "000C0351-0000-0000-C000-000000000046")]
	public interface ICommandBarButtonEvents
    {
        event ManagedOffice.ClickEventHandler Click;
    }
}
