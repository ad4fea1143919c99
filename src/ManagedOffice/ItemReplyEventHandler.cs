/*
 * Reply handler: the new response item as IDispatch, plus a by-reference Cancel flag.
 */
namespace ManagedOffice
{
	public delegate void ItemReplyEventHandler([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object Response, [System.Runtime.InteropServices.In] ref bool Cancel);
}
