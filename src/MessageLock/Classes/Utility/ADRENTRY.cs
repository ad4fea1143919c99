/*
 * Managed layout of a MAPI address entry: a count of property values followed by a pointer to
 * their native array.
 */
namespace MessageLock.Classes.Utility
{
    using System;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential)]
    public struct ADRENTRY
    {
        public uint ulReserved1;
        public uint cValues;
        public IntPtr rgPropVals;
    }
}
