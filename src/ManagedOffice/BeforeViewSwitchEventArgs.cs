/*
 * Arguments of BeforeViewSwitch: the name of the view about to apply; setting Cancel stops it.
 */
namespace ManagedOffice
{
	public class BeforeViewSwitchEventArgs : System.EventArgs
	{
		public string NewView;
		public bool Cancel;
	}
}
