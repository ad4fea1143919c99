/*
 * Open handler taking a by-reference Cancel flag it can set.
 */
namespace ManagedOffice
{
	public delegate void ItemOpenEventHandler(ref bool Cancel);
}
