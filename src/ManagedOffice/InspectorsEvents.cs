/*
 * Single NewInspector event, bound by ComEvents to InspectorsEventsSink and its identifier.
 */
namespace ManagedOffice
{
	[ComEvents(typeof(InspectorsEventsSink), "00063079-0000-0000-C000-000000000046")]
	public interface InspectorsEvents
	{
		event ManagedOffice.NewInspectorEventHandler NewInspector;
	}
}
