/*
 * Parameterless handler type used by the ApplicationEvents NewMail event.
 */
namespace ManagedOffice
{
	public delegate void NewMailEventHandler();
}
