/*
 * Parameterless handler type behind the OnActivate event of InspectorEvents.
 */
namespace ManagedOffice
{
	public delegate void InspectorEvents_ActivateEventHandler();
}
