/*
 * Parameterless handler type used by the ApplicationEvents Quit event.
 */
namespace ManagedOffice
{
	public delegate void QuitEventHandler();
}
