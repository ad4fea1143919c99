/*
 * One MAPI property value: its tag, then eight bytes that hold the value union.
 */
namespace MessageLock.Classes.Utility
{
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential)]
    public struct SPropValue
    {
        public uint ulPropTag;
        public uint dwAlignPad;
        public long Value;
    }
}
