/*
 * Forward handler: the forwarded item as IDispatch, plus a by-reference Cancel flag.
 */
namespace ManagedOffice
{
	public delegate void ItemForwardEventHandler([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object Forward, [System.Runtime.InteropServices.In] ref bool Cancel);
}
