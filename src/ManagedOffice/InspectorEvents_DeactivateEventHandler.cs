/*
 * Parameterless handler type behind the OnDeactivate event of InspectorEvents.
 */
namespace ManagedOffice
{
	public delegate void InspectorEvents_DeactivateEventHandler();
}
