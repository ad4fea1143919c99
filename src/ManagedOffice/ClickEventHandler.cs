/*
 * Button click handler: sender as COM interface, CancelDefault by reference.
 */
namespace ManagedOffice
{
	public delegate void ClickEventHandler([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]object sender, ref bool CancelDefault);
}
