/*
 * Relays application-wide Outlook events (new mail, an item being sent, quitting) to the handlers
 * registered on the ComEventSink base, each under its own static key object. NewMail and Quit
 * carry no arguments. ItemSend passes the item and the cancel flag, then reads the flag back, and
 * this is how a handler can stop a message from leaving.
 */
namespace ManagedOffice
{
	using System;
	using System.Runtime.InteropServices;

	//this class implements two event interfaces - one active and one passive.
	//these event interfaces deal with raising and enabling some of evnets defined in Microsoft
	//Outlook Top Level Container.In interop assembly types UCOMIItemsEvents came from ..itemsevents interface, UCOMApplicationEvents came from
	//application interface event dispinterfaces.
	[ClassInterface(ClassInterfaceType.None)]
	public sealed class ApplicationEventsSink : ComEventSink, UCOMIApplicationEvents
	{
		//this member holds the GUID of the interface the sink implements and the interface
		//over which Outlook will send events to this assembly
		internal const string InterfaceID = "0006304E-0000-0000-C000-000000000046";

		//defining the very same events as defined by interfaces
		//note the use of a reference for sender argument - this ref is necessary so as to
		//to be able to pass out null reference from event handler - this is essential to be
		//able to break the race when two layers are listening for the same event
		public void NewMail()
		{
			RaiseEvent(NewMailEvent,new Object[]{});
		}
		public void ItemSend(object item, ref bool CancelDefault)
		{
			// The flag is boxed into slot 1 of the array, so a handler cancels the send by writing
			// true into that slot. The cast on the next line needs the slot to still hold a bool.
			// Otherwise an InvalidCastException or NullReferenceException is thrown back into
			// Outlook.
			object [] eventContainer = RaiseEvent(ItemSendEvent , new Object[]{item , CancelDefault});
			CancelDefault = (bool) eventContainer[1];
		}
		public void Quit()
		{
			RaiseEvent(QuitEvent,new Object[]{});
		}
		//this object serves the role of a key to identify the event in the event dictionary
		private static readonly Object ItemSendEvent = new Object();
		private static readonly Object NewMailEvent = new Object();
		private static readonly Object QuitEvent = new Object();
	}
}
