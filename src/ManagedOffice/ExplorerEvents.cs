/*
 * Explorer window events: six plain EventHandler notifications plus two before-switch events with
 * their own argument types, bound by ComEvents to ExplorerEventSink and the given interface
 * identifier.
 */
using System;

namespace ManagedOffice
{
	[ComEvents(typeof(ExplorerEventSink), "0006304F-0000-0000-C000-000000000046")]
	public interface ExplorerEvents
	{
		event System.EventHandler Activated;
		event System.EventHandler Closed;
		event System.EventHandler Deactivated;
		event System.EventHandler FolderSwitch;
		event System.EventHandler SelectionChange;
		event System.EventHandler ViewSwitch;
		event ManagedOffice.BeforeFolderSwitchEventHandler BeforeFolderSwitch;
		event ManagedOffice.BeforeViewSwitchEventHandler BeforeViewSwitch;
	}
}
