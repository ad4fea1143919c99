/*
 * Per-item events for open, forward, close, read, reply, reply-all and send, bound by ComEvents to
 * ItemEventsSink; all but read carry an item or a cancel flag.
 */
namespace ManagedOffice
{
	[ComEvents(typeof(ItemEventsSink), "0006303A-0000-0000-C000-000000000046")]
	public interface ItemEvents
	{
		event ManagedOffice.ItemOpenEventHandler ItemOpen;
		event ManagedOffice.ItemForwardEventHandler ItemForward;
		event ManagedOffice.ItemCloseEventHandler ItemClose;
		event ManagedOffice.ItemReadEventHandler ItemRead;
		event ManagedOffice.ItemReplyEventHandler ItemReply;
		event ManagedOffice.ItemReplyAllEventHandler ItemReplyAll;
		event ManagedOffice.ItemSendEventHandler2 ItemSend;
	}
}
