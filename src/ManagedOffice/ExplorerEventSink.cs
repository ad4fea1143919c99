/*
 * Relays an Outlook explorer window's events to the handlers registered on the ComEventSink base.
 * The plain notices are raised as EventHandler calls; the two before-switch events hand their
 * arguments object to the handlers and copy its Cancel back, so a handler can stop the switch.
 */
namespace ManagedOffice
{
	using System;
	using System.Runtime.InteropServices;

	[ClassInterface(ClassInterfaceType.None)]
	public sealed class ExplorerEventSink : ComEventSink, UCOMIExplorerEvents
	{
		internal const string InterfaceID = "0006304F-0000-0000-C000-000000000046";

		public void Activated()
		{
			RaiseEvent(ActivatedEvent, new Object[]{this, EventArgs.Empty});
		}
		public void Closed()
		{
			RaiseEvent(ClosedEvent, new Object[]{this, EventArgs.Empty});
		}
		public void Deactivated()
		{
			RaiseEvent(DeactivatedEvent, new Object[]{this, EventArgs.Empty});
		}
		public void FolderSwitch()
		{
			RaiseEvent(FolderSwitchEvent, new Object[]{this, EventArgs.Empty});
		}
		public void SelectionChange()
		{
			RaiseEvent(SelectionChangeEvent, new Object[]{this, EventArgs.Empty});
		}
		public void ViewSwitch()
		{
			RaiseEvent(ViewSwitchEvent, new Object[]{this, EventArgs.Empty});
		}
		public void BeforeFolderSwitch(object newFolder, ref bool cancel)
		{
			BeforeFolderSwitchEventArgs e = new BeforeFolderSwitchEventArgs();
			e.NewFolder = newFolder;
			e.Cancel = cancel;
			RaiseEvent(BeforeFolderSwitchEvent, new Object[]{this, e});
			cancel = e.Cancel;
		}
		public void BeforeViewSwitch(string newView, ref bool cancel)
		{
			BeforeViewSwitchEventArgs e = new BeforeViewSwitchEventArgs();
			e.NewView = newView;
			e.Cancel = cancel;
			RaiseEvent(BeforeViewSwitchEvent, new Object[]{this, e});
			cancel = e.Cancel;
		}
		//this object serves the role of a key to identify the event in the event dictionary
		private static readonly Object ActivatedEvent = new Object();
		private static readonly Object ClosedEvent = new Object();
		private static readonly Object DeactivatedEvent = new Object();
		private static readonly Object FolderSwitchEvent = new Object();
		private static readonly Object SelectionChangeEvent = new Object();
		private static readonly Object ViewSwitchEvent = new Object();
		private static readonly Object BeforeFolderSwitchEvent = new Object();
		private static readonly Object BeforeViewSwitchEvent = new Object();
	}
}
