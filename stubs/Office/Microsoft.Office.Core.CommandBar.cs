/*
 * Local COM view of an Office command bar that declares only its controls, enabled state, name,
 * visibility and id. (Its TypeIdentifier is dropped here: the compiler ignores such embedded types in
 * a referenced assembly, and the stand-in's command bars implement it.)
 */
namespace Microsoft.Office.Core
{
    using System;
    using System.Runtime.InteropServices;

    [ComImport, Guid("000C0304-0000-0000-C000-000000000046")]
    public interface CommandBar : _IMsoOleAccDispObj, IAccessible
    {
        CommandBarControls Controls { [DispId(0x60040003)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        bool Enabled { [DispId(0x60040005)] get; [DispId(0x60040005)] [param: In] set; }

        string Name { [return: MarshalAs(UnmanagedType.BStr)] [DispId(0x6004000e)] get; [param: In, MarshalAs(UnmanagedType.BStr)] [DispId(0x6004000e)] set; }

        bool Visible { [DispId(0x6004001e)] get; [DispId(0x6004001e)] [param: In] set; }

        int Id { [DispId(0x60040024)] get; }
    }
}
