/*
 * Inspector window activate, close and deactivate events, each parameterless, bound by ComEvents
 * to InspectorEventsSink.
 */
namespace ManagedOffice
{
	[ComEvents(typeof(InspectorEventsSink), "0006307D-0000-0000-C000-000000000046")]
	public interface InspectorEvents
	{
		event ManagedOffice.InspectorEvents_ActivateEventHandler OnActivate;
		event ManagedOffice.InspectorEvents_CloseEventHandler OnClose;
		event ManagedOffice.InspectorEvents_DeactivateEventHandler OnDeactivate;
	}
}
