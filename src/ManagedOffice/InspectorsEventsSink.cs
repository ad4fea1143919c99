/*
 * Forwards Outlook's notice that a new inspector window has opened to the handlers registered on
 * the ComEventSink base. The raw inspector object is handed on unwrapped as the single argument,
 * under the static key NewInspectorEvent.
 */
namespace ManagedOffice
{
	using System;
	using System.Runtime.InteropServices;

	//this class implements two event interfaces - one active and one passive.
	//these event interfaces deal with raising and enabling some of evnets defined in Microsoft
	//Outlook Top Level Container
	[ClassInterface(ClassInterfaceType.None)]
	public sealed class InspectorsEventsSink : ComEventSink, UCOMIInspectorsEvents
	{
		
		//this member holds the GUID of the interface the sink implements and the interface
		//over which Outlook will send events to this assembly
		internal const string InterfaceID = "00063079-0000-0000-C000-000000000046";

		//defining the very same events as defined by interfaces
		public void NewInspector(object inspector)
		{
			RaiseEvent(NewInspectorEvent, new Object[]{inspector});
		}

		//this object serves the role of a key to identify the event in the event dictionary
		private static readonly Object NewInspectorEvent = new Object();
	}
}
