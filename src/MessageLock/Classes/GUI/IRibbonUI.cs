/*
 * Handle that Office gives the add-in for a loaded ribbon, used to make Office ask the callbacks
 * again for control state.
 */
namespace MessageLock.Classes.GUI
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("000C03A7-0000-0000-C000-000000000046")]
    [TypeLibType(4160)]
    [ComImport]
    public interface IRibbonUI
    {
        /// <summary>
        /// Invalidate runs the callbacks again for every custom control.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Invalidate();
        /// <summary>
        /// InvalidateControl runs them again only for the control whose id equals ControlID.
        /// </summary>
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void InvalidateControl([MarshalAs(UnmanagedType.BStr), In] string ControlID);
    }
}
