/*
 * Handler receiving the added item, marshalled as IDispatch for late binding.
 */
namespace ManagedOffice
{
	public delegate void ItemAddEventHandler([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object item);
}
