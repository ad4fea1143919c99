/*
 * Receives toolbar button clicks from Office and passes them on to the handlers registered with
 * the ComEventSink base. Click wraps the raw COM sender as a typed CommandBarButton and raises the
 * event stored under ClickEvent, with the button and the cancel flag as arguments, and copies the
 * flag back, so a handler can cancel the button's default action. It then releases the wrapper's
 * COM reference.
 */
namespace ManagedOffice
{
	using System;
	using System.Runtime.InteropServices;
	using Microsoft.Office.Core;
	//this class implements two event interfaces - one active and one passive.
	//these event interfaces deal with raising and enabling some of evnets defined in Microsoft
	//Office type library
	[ClassInterface(ClassInterfaceType.None)]
	public sealed class CommandBarButtonEventsSink : ComEventSink, UCOMICommandBarButtonEvents
	{
		
		//this member holds the GUID of the interface the sink implements and the interface
		//over which Outlook will send events to this assembly
		internal const string InterfaceID = "000C0351-0000-0000-C000-000000000046";

		//defining the very same events as defined by interfaces
		public void Click(object commandBarButton, ref bool CancelDefault)
		{
			Microsoft.Office.Core.CommandBarButton cb = (Microsoft.Office.Core.CommandBarButton) COMWrapper.Wrap(commandBarButton, typeof(Microsoft.Office.Core.CommandBarButton));

			object[] eventContainer = RaiseEvent( ClickEvent, new object[]{ cb , CancelDefault });
			CancelDefault = (bool) eventContainer[1];

			// Released as soon as RaiseEvent returns, so a handler must not keep the button object
			// for use after the call.
			ManagedOffice.COMWrapper.Release(cb);
			cb=null;
		}

		//this object serves the role of a key to identify the event in the event dictionary
		private static readonly Object ClickEvent = new Object();
	}
}
