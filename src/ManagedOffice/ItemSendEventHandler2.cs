/*
 * Item-level send handler taking only a by-reference Cancel flag.
 */
namespace ManagedOffice
{
	public delegate void ItemSendEventHandler2([System.Runtime.InteropServices.In]ref bool Cancel);
}
