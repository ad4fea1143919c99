/*
 * Binds the MAPI property interface through IUnknown, so each call goes to a vtable slot by
 * position. The method order here must therefore match the native interface exactly, and moving a
 * line would call the wrong native method. Methods return ints and pass MAPI structures as raw
 * pointers, which callers marshal themselves.
 */
namespace MessageLock.Classes.Utility
{
    using System;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("00020303-0000-0000-C000-000000000046"), ComImport, ComVisible(false), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMAPIProp
    {
        int GetLastError(int hResult, uint ulFlags, out IntPtr lppMAPIError);
        int SaveChanges(uint ulFlags);
        /// <summary>
        /// GetProps writes the number of values into lpcValues and points lppPropArray at a native
        /// array of SPropValue entries.
        /// </summary>
        int GetProps(IntPtr lpPropTagArray, uint ulFlags, [Out] out uint lpcValues, out IntPtr lppPropArray);
        int GetPropList(uint ulFlags, out IntPtr lppPropTagArray);
        int OpenProperty(uint ulPropTag, ref Guid lpiid, uint ulInterfaceOptions, uint ulFlags, out IntPtr lppUnk);
        /// <summary>
        /// SetProps reads cValues SPropValue entries from lpPropArray, and lppProblems receives any
        /// failures for single properties.
        /// </summary>
        int SetProps(uint cValues, IntPtr lpPropArray, out IntPtr lppProblems);
        int DeleteProps(IntPtr lpPropTagArray, out IntPtr lppProblems);
        int CopyTo(uint ciidExclude, ref Guid rgiidExclude, IntPtr lpExcludeProps, uint ulUIParam, IntPtr lpProgress, ref Guid lpInterface, IntPtr lpDestObj, uint ulFlags, out IntPtr lppProblems);
        int CopyProps(IntPtr lpIncludeProps, uint ulUIParam, IntPtr lpProgress, ref Guid lpInterface, IntPtr lpDestObj, uint ulFlags, out IntPtr lppProblems);
        int GetNamesFromIDs(out IntPtr lppPropTags, ref Guid lpPropSetGuid, uint ulFlags, out uint lpcPropNames, out IntPtr lpppPropNames);
        int GetIDsFromNames(uint cPropNames, ref IntPtr lppPropNames, uint ulFlags, out IntPtr lppPropTags);
    }
}
