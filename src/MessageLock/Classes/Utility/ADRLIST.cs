/*
 * MAPI address list header, with its first entry laid out inline right after the count.
 */
namespace MessageLock.Classes.Utility
{
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential)]
    public struct ADRLIST
    {
        public uint cEntries;
        public ADRENTRY aEntries;
    }
}
