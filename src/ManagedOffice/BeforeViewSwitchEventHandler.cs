/*
 * Handler for BeforeViewSwitch, carrying BeforeViewSwitchEventArgs with the sender.
 */
namespace ManagedOffice
{
	public delegate void BeforeViewSwitchEventHandler(object sender, BeforeViewSwitchEventArgs e);
}
