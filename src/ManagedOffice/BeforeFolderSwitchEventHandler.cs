/*
 * Handler for BeforeFolderSwitch, carrying BeforeFolderSwitchEventArgs with the sender.
 */
namespace ManagedOffice
{
	public delegate void BeforeFolderSwitchEventHandler(object sender, BeforeFolderSwitchEventArgs e);
}
