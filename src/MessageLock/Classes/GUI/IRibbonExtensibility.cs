/*
 * Lets Office ask the add-in for its ribbon layout: the host calls GetCustomUI and loads the XML
 * markup string it returns.
 */
namespace MessageLock.Classes.GUI
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport]
    [Guid("000C0396-0000-0000-C000-000000000046")]
    [TypeLibType(4160)]
    public interface IRibbonExtensibility
    {
        /// <summary>
        /// RibbonID names the kind of window being built, so one add-in can return different markup
        /// for each kind of window.
        /// </summary>
        [DispId(1)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        string GetCustomUI([In, MarshalAs(UnmanagedType.BStr)] string RibbonID);
    }
}
