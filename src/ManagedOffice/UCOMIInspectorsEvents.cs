/*
 * Dispinterface that Outlook raises when it opens a new Inspector window. NewInspector receives
 * the window untyped, so a handler casts it to Inspector before using it.
 */
namespace ManagedOffice
{
    using System;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, Guid("00063079-0000-0000-C000-000000000046"), TypeLibType(TypeLibTypeFlags.FDispatchable), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface UCOMIInspectorsEvents
    {
        [DispId(0xf001), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void NewInspector(object inspector);
    }
}
