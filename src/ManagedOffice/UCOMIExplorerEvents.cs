/*
 * Declares the Outlook explorer event dispinterface, so a managed sink can receive window, folder,
 * view and selection events from an explorer window. Because it is based on IDispatch, Outlook
 * matches each call by its DispId rather than by declaration order, so the ids must stay as
 * written even though the methods are not listed in id order.
 */
namespace ManagedOffice
{
    using System;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("0006304F-0000-0000-C000-000000000046"), TypeLibType(TypeLibTypeFlags.FDispatchable), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), ComImport]
    public interface UCOMIExplorerEvents
    {
        [DispId(0xf001), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Activated();
        [DispId(0xf008), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Closed();
        [DispId(0xf006), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Deactivated();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0xf002)]
        void FolderSwitch();
        [DispId(0xf007), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SelectionChange();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0xf004)]
        void ViewSwitch();
        /// <summary>
        /// newFolder is the folder about to open, and setting cancel to true stops the switch.
        /// </summary>
        [DispId(0xf003), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void BeforeFolderSwitch([MarshalAs(UnmanagedType.IDispatch)] object newFolder, ref bool cancel);
        /// <summary>
        /// newView is the name of the view about to apply, and cancel works in the same way.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0xf005)]
        void BeforeViewSwitch([MarshalAs(UnmanagedType.Struct)] string newView, ref bool cancel);
    }
}
