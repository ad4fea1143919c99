/*
 * Send handler: item marshalled as IDispatch, CancelDefault passed by reference.
 */
namespace ManagedOffice
{
	public delegate void ItemSendEventHandler([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]object item, ref bool CancelDefault);
}
