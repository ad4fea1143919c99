/*
 * Handler receiving a newly opened inspector, marshalled as a COM interface.
 */
namespace ManagedOffice
{
	public delegate void NewInspectorEventHandler([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]object inspector);
}
