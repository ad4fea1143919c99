/*
 * Dispinterface for a folder's item collection. ItemAdd passes each newly added item untyped, so
 * its handler casts it before use.
 */
namespace ManagedOffice
{
    using System;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("00063077-0000-0000-C000-000000000046"), ComImport, TypeLibType(TypeLibTypeFlags.FDispatchable), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface UCOMIItemsEvents
    {
        [DispId(0xf001), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ItemAdd(object Item);
    }
}
