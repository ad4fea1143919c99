/*
 * Dispinterface for the activation, deactivation and close events of one Inspector window; its
 * DispIds match the matching explorer events.
 */
namespace ManagedOffice
{
    using System;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("0006307D-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeLibType(TypeLibTypeFlags.FDispatchable), ComImport]
    public interface UCOMIInspectorEvents
    {
        [DispId(0xf001), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Activate();
        [DispId(0xf006), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Deactivate();
        /// <summary>
        /// Close has no Cancel parameter, so a handler cannot keep the window open.
        /// </summary>
        [DispId(0xf008), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Close();
    }
}
