/*
 * Window message numbers used by the add-in's window messaging.
 */
namespace WindowsUtilities
{
	public static class Win32Message
	{
		public const int WM_COPYDATA = 0x004A;
	}
}
