/*
 * Office command bar control that exposes only Delete, whose Temporary argument may be left out.
 */
namespace Microsoft.Office.Core
{
    using System;
    using System.Runtime.InteropServices;

    [ComImport, Guid("000C0308-0000-0000-C000-000000000046")]
    public interface CommandBarControl : _IMsoOleAccDispObj, IAccessible
    {
        [DispId(0x60040007)]
        void Delete([In, Optional, MarshalAs(UnmanagedType.Struct)] object Temporary);
    }
}
