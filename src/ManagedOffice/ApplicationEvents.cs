/*
 * Application events NewMail, Quit and ItemSend, bound by ComEvents to ApplicationEventsSink and
 * the given interface identifier.
 */
namespace ManagedOffice
{
	[ComEvents(typeof(ApplicationEventsSink), "0006304E-0000-0000-C000-000000000046")]
	public interface ApplicationEvents
	{
		event ManagedOffice.NewMailEventHandler NewMail;
		event ManagedOffice.QuitEventHandler Quit;
		event ManagedOffice.ItemSendEventHandler ItemSend;
	}
}
