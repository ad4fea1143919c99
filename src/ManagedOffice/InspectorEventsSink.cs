/*
 * Relays an Outlook inspector window's Activate, Deactivate and Close notices to the handlers
 * registered on the ComEventSink base. Each method raises its event with an empty argument array
 * under its own static key object. Nothing is read back, so handlers here can only observe and
 * cannot cancel.
 */
namespace ManagedOffice
{
	using System;
	using System.Runtime.InteropServices;

	//this class implements two event interfaces - one active and one passive.
	//these event interfaces deal with raising and enabling some of evnets defined in Microsoft
	//Outlook Top Level Container
	[ClassInterface(ClassInterfaceType.None)]
	public sealed class InspectorEventsSink : ComEventSink , UCOMIInspectorEvents
	{
		//this member holds the GUID of the interface the sink implements and the interface
		//over which Outlook will send events to this assembly
		internal const string InterfaceID = "0006307D-0000-0000-C000-000000000046";

		//defining the very same events as defined by interfaces
		public void Activate()
		{
			RaiseEvent(InspectorEvents_Event_ActivateEvent, new Object[]{});
		}
		public void Close()
		{
			RaiseEvent(InspectorEvents_Event_CloseEvent, new Object[]{});
		}
		public void Deactivate()
		{
			RaiseEvent(InspectorEvents_Event_DeactivateEvent, new Object[]{});
		}
		//this object serves the role of a key to identify the event in the event dictionary
		private static readonly Object InspectorEvents_Event_ActivateEvent = new Object();
		private static readonly Object InspectorEvents_Event_CloseEvent = new Object();
		private static readonly Object InspectorEvents_Event_DeactivateEvent = new Object();
	}
}
