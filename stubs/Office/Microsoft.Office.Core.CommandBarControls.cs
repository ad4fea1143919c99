/*
 * Collection of the controls on a command bar. Add creates a control and the indexer fetches one,
 * both through COM.
 */
namespace Microsoft.Office.Core
{
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, Guid("000C0306-0000-0000-C000-000000000046")]
    public interface CommandBarControls : _IMsoDispObj, IEnumerable
    {
        /// <summary>
        /// Every argument to Add is optional. Type takes an MsoControlType value, and a Temporary
        /// value of true drops the control when Office closes.
        /// </summary>
        [DispId(0x60030000)]
        [return: MarshalAs(UnmanagedType.Interface)]
        CommandBarControl Add([In, Optional, MarshalAs(UnmanagedType.Struct)] object Type, [Optional, In, MarshalAs(UnmanagedType.Struct)] object Id, [Optional, In, MarshalAs(UnmanagedType.Struct)] object Parameter, [Optional, In, MarshalAs(UnmanagedType.Struct)] object Before, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Temporary);

        /// <summary>
        /// DispId 0 makes this the default member, so Index may be a position number or a caption.
        /// </summary>
        CommandBarControl this[[MarshalAs(UnmanagedType.Struct), In] object Index] { [DispId(0)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }
}
