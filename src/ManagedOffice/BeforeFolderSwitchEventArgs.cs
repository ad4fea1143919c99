/*
 * Arguments of BeforeFolderSwitch: the folder about to open; setting Cancel stops the switch.
 */
namespace ManagedOffice
{
	public class BeforeFolderSwitchEventArgs : System.EventArgs
	{
		public object NewFolder;
		public bool Cancel;
	}
}
