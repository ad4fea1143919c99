/*
 * Dispinterface for the events of one Outlook item, covering opening, reading, writing, closing,
 * replying, forwarding, sending and adding attachments, each matched by its DispId. Most of these
 * events take Cancel by reference, so a handler that sets Cancel to true stops Outlook from
 * completing that action.
 */
namespace ManagedOffice
{
    using System;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("0006303A-0000-0000-C000-000000000046"), TypeLibType(TypeLibTypeFlags.FDispatchable), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), ComImport]
    public interface UCOMItemEvents
    {
        [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig, MethodCodeType=MethodCodeType.Runtime), DispId(0xf003)]
        void Open(ref bool Cancel);
        [DispId(0xf468), MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig, MethodCodeType=MethodCodeType.Runtime)]
        void Forward([In, MarshalAs(UnmanagedType.IDispatch)] object Forward, ref bool Cancel);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0xf004)]
        void Close(ref bool Cancel);
        [DispId(0xf001), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Read();
        /// <summary>
        /// Reply, ReplyAll and Forward receive the new response item that Outlook has just created.
        /// </summary>
        [DispId(0xf466), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Reply(object Response, ref bool Cancel);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0xf467)]
        void ReplyAll(object Response, ref bool Cancel);
        /// <summary>
        /// Send fires before the item is sent, and setting Cancel to true keeps it from being sent.
        /// </summary>
        [DispId(0xf005), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Send(ref bool Cancel);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0xf002)]
        void Write(ref bool Cancel);
        /// <summary>
        /// AttachmentAdd has no Cancel parameter, so a handler cannot block the attachment.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0xf00b)]
        void AttachmentAdd(object Attachment);
    }
}
