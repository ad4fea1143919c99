/*
 * Parameterless handler type behind the OnClose event of InspectorEvents.
 */
namespace ManagedOffice
{
	public delegate void InspectorEvents_CloseEventHandler();
}
