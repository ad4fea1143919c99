/*
 * Forwards Outlook's notice that an item was added to a watched collection to the handlers
 * registered on the ComEventSink base. The new item is the only argument, and the static key
 * object ItemAddEvent picks out which handlers run.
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
	public sealed class ItemsEventsSink : ComEventSink, UCOMIItemsEvents
	{
		//this member holds the GUID of the interface the sink implements and the interface
		//over which Outlook will send events to this assembly
		internal const string InterfaceID = "00063077-0000-0000-C000-000000000046";

		//defining the very same events as defined by interfaces
		public void ItemAdd(object item)
		{
			// The item is passed on unwrapped, just as Outlook sent it, and nothing is read back
			// from the array that RaiseEvent returns.
			RaiseEvent(ItemAddEvent, new Object[]{item});
		}


		//this object serves the role of a key to identify the event in the event dictionary
		private static readonly Object ItemAddEvent = new Object();
	}
}
