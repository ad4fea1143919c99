/*
 * Single ItemAdd event, bound by ComEvents to ItemsEventsSink and its identifier.
 */
namespace ManagedOffice
{
	[ComEvents(typeof(ItemsEventsSink), "00063077-0000-0000-C000-000000000046")]
	public interface ItemsEvents
	{
		event ManagedOffice.ItemAddEventHandler ItemAdd;
	}
}
