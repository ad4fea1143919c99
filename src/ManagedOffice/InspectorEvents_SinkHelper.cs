/*
 * Receives an inspector's Activate, Deactivate and Close calls from Outlook and invokes plain .NET
 * delegates, without the ComEventSink base that the other sinks use. Subscribers attach through
 * the OnActivate, OnDeactivate and OnClose events. Their add and remove accessors combine
 * delegates into one private field per event, and the interface methods call that field directly.
 */
namespace ManagedOffice
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// This class provides examples on how to enable some of events in the item interface.
	/// and how to use event sinks. It also enables associated events for Microsoft Outlook Top Level Container.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	public sealed class InspectorEvents_SinkHelper : UCOMIInspectorEvents
	{
		
		//the private delegates this class will invoke from the inporter class
		private InspectorEvents_ActivateEventHandler InspectorEvents_ActivateEvent;
		//defining a publically visible events similar to one exposed in outlook type library
		public event InspectorEvents_ActivateEventHandler OnActivate
		{
			//this delegates instruct the event handling mechanism to return the delegate
			//associated with the event and to add/remove them if asked to do so
			add
			{
				// Combined delegates run in the order they were subscribed. Adding the same
				// handler twice makes it run twice, and one removal takes out only its last
				// occurrence.
				InspectorEvents_ActivateEvent += value;
			}
			remove
			{
				InspectorEvents_ActivateEvent -= value;
			}
		}
		private InspectorEvents_CloseEventHandler InspectorEvents_CloseEvent;
		//defining a publically visible events similar to one exposed in outlook type library
		public event InspectorEvents_CloseEventHandler OnClose
		{
			//this delegates instruct the event handling mechanism to return the delegate
			//associated with the event and to add/remove them if asked to do so
			add
			{
				InspectorEvents_CloseEvent += value;
			}
			remove
			{
				InspectorEvents_CloseEvent -= value;
			}
		}
		private InspectorEvents_DeactivateEventHandler InspectorEvents_DeactivateEvent;
		//defining a publically visible events similar to one exposed in outlook type library
		public event InspectorEvents_DeactivateEventHandler OnDeactivate
		{
			//this delegates instruct the event handling mechanism to return the delegate
			//associated with the event and to add/remove them if asked to do so
			add
			{
				InspectorEvents_DeactivateEvent += value;
			}
			remove
			{
				InspectorEvents_DeactivateEvent -= value;
			}
		}
		//defining the Activate method - this is the method which is invoked by the
		//Outlook object model guts and thus enables us to respond to the event as soon
		//as it was initialized in the top level container
		public void Activate()
		{
			if(null != InspectorEvents_ActivateEvent)
			{
				// All handlers run synchronously on Outlook's calling thread. An exception from
				// one of them stops the rest and propagates back into Outlook.
				InspectorEvents_ActivateEvent();
			}
		}
		public void Deactivate()
		{
			if(null != InspectorEvents_DeactivateEvent)
			{
				InspectorEvents_DeactivateEvent();
			}
		}
		public void Close()
		{
			if(null != InspectorEvents_CloseEvent)
			{
				InspectorEvents_CloseEvent();
			}
		}

	}
}
