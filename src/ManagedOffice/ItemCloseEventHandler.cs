/*
 * Close handler taking a by-reference Cancel flag it can set.
 */
namespace ManagedOffice
{
	public delegate void ItemCloseEventHandler(ref bool Cancel);
}
