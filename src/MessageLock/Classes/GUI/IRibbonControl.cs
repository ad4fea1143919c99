/*
 * Describes the control object that Office passes to ribbon callbacks. It tells a handler which
 * control fired, in what window and with what tag, and each property is reached by its COM
 * dispatch id.
 */
namespace MessageLock.Classes.GUI
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("000C0395-0000-0000-C000-000000000046")]
    [TypeLibType(4160)]
    [ComImport]
    public interface IRibbonControl
    {
        [DispId(1)]
        string Id { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.BStr)] [DispId(1)] get; }
        /// <summary>
        /// Context comes back as a plain IDispatch object for the window that holds the control,
        /// such as an Inspector, so a handler casts it to the type it expects.
        /// </summary>
        [DispId(2)]
        object Context { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [DispId(2)] [return: MarshalAs(UnmanagedType.IDispatch)] get; }
        /// <summary>
        /// Tag returns the tag attribute given to the control in the ribbon XML.
        /// </summary>
        [DispId(3)]
        string Tag { [DispId(3)] [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }
    }
}
