/*
 * Relays per-item Outlook events (open, read, close, reply, reply all, forward, send) to the
 * handlers registered on the ComEventSink base, each under its own static key object. Events that
 * can be cancelled hand the cancel flag to handlers inside the argument array and copy it back, so
 * a handler can stop the item from being opened, closed, replied to, forwarded or sent.
 */
namespace ManagedOffice
{
	using System;
	using System.Runtime.InteropServices;

	//this class implements two event interfaces - one active and one passive.
	//these event interfaces deal with raising and enabling some of evnets defined in Microsoft
	//Outlook Top Level Container
	[ClassInterface(ClassInterfaceType.None)]
	public sealed class ItemEventsSink : ComEventSink , UCOMItemEvents
	{
		
		//this member holds the GUID of the interface the sink implements and the interface
		//over which Outlook will send events to this assembly
		internal const string InterfaceID = "0006303A-0000-0000-C000-000000000046";

		//defining the very same events as defined by interfaces
		public void Open(ref  bool Cancel)
		{
			 object [] eventContainer = RaiseEvent( ItemOpenEvent , new Object[] { Cancel });
			 Cancel = (bool) eventContainer[0];
		}
		public void Forward([InAttribute] [MarshalAs(UnmanagedType.IDispatch)] Object Forward, ref  bool Cancel)
		{
			 // Handlers get the new forward item at index 0 and the cancel flag at index 1.
			 object [] eventContainer = RaiseEvent(ItemForwardEvent , new Object[]{ Forward , Cancel });
			 Cancel = (bool) eventContainer[1];
		}
		public void Close(ref bool Cancel)
		{
			 object [] eventContainer = RaiseEvent(ItemCloseEvent , new Object[]{Cancel});
			 Cancel = (bool) eventContainer[0];
		}
		public void Read()
		{
			 RaiseEvent( ItemReadEvent , new Object[]{});
		}
		public void Reply(Object Response, ref bool Cancel)
		{
			 object [] eventContainer = RaiseEvent(ItemReplyEvent , new Object[]{Response , Cancel});
			 Cancel = (bool) eventContainer[1];
		}
		public void ReplyAll(Object Response, ref bool Cancel)
		{
			 object [] eventContainer = RaiseEvent(ItemReplyAllEvent , new Object[]{Response , Cancel});
			 Cancel = (bool) eventContainer[1];
		}
		public void Send(ref bool Cancel)
		{
			// The cancel flag sits in slot 0 here, not slot 1 as in the application-level
			// ItemSend, so a handler written for one event cannot assume the other's array layout.
			object [] eventContainer = RaiseEvent(ItemSendEvent , new Object[]{Cancel});
			Cancel = (bool) eventContainer[0];
		}
		public void Write(ref bool Cancel)
		{
		}
		public void AttachmentAdd(Object Attachment)
		{      
		}
		//this object serves the role of a key to identify the event in the event dictionary
		private static readonly Object ItemOpenEvent = new Object();
		private static readonly Object ItemForwardEvent= new Object();
		private static readonly Object ItemReadEvent = new Object();
		private static readonly Object ItemCloseEvent = new Object();
		private static readonly Object ItemReplyEvent = new Object();
		private static readonly Object ItemReplyAllEvent = new Object();
		private static readonly Object ItemSendEvent = new Object();
		private static readonly Object ItemWriteEvent = new Object();
		private static readonly Object ItemAttachmentAdd = new Object();
	}
}
