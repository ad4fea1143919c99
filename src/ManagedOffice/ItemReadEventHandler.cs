/*
 * Parameterless handler type behind the ItemRead event of ItemEvents.
 */
namespace ManagedOffice
{
	public delegate void ItemReadEventHandler();
}
