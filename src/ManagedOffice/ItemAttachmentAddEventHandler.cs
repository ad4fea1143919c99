/*
 * Handler receiving an added attachment, passed in as a COM interface.
 */
namespace ManagedOffice
{
	public delegate void ItemAttachmentAddEventHandler([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] object Attachment);
}
