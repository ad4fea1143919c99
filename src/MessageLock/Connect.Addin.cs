/*
 * The other half of Connect. InitAddin, called from OnConnection once the Outlook version is known,
 * creates the database on first run and loads the preferences, opens the Redemption session on
 * Outlook's own MAPI session, hooks Outlook's events onto the handlers in Connect.cs (through the
 * ManagedOffice event interfaces), adds the explorer menu where Outlook has no ribbon, starts the
 * service login unless the user chose to configure it later, and wraps inspectors already open.
 * OnBeginShutdown undoes the hooks and stops what OnConnection started.
 */
using System;
using Interop.Redemption;
using MessageLock.Classes.Utility;
using MessageLock.Utils;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace MessageLock
{
	public partial class Connect
	{
		ManagedOffice.ApplicationEvents appEvents = null;
		ManagedOffice.InspectorsEvents inspectorsEvents = null;
		ManagedOffice.ItemsEvents inboxEvents = null;

		/// <summary>
		/// Runs inside OnConnection's try, so a failure is shown by its catch.
		/// </summary>
		private void InitAddin()
		{
			Log.Debug("Connect.InitAddin");
			if (!DB.HasDatabase)
				DB.CreateUserDatabase();
			Const.preferences = new Preferences();
			Const.preferences.LoadPreferences();

			// Shares Outlook's logged-on MAPI session instead of logging on again.
			oSession = app.Session;
			_rdoSession = Redemption.RedemptionLoader.new_RDOSession();
			_rdoSession.MAPIOBJECT = oSession.MAPIOBJECT;

			oInspectors = app.Inspectors;
			inspectorsEvents = (ManagedOffice.InspectorsEvents)ManagedOffice.COMWrapper.Wrap(oInspectors, typeof(ManagedOffice.InspectorsEvents));
			inspectorsEvents.NewInspector += new ManagedOffice.NewInspectorEventHandler(Inspectors_NewInspector);
			appEvents = (ManagedOffice.ApplicationEvents)ManagedOffice.COMWrapper.Wrap(app, typeof(ManagedOffice.ApplicationEvents));
			appEvents.ItemSend += new ManagedOffice.ItemSendEventHandler(app_ItemSend);
			appEvents.NewMail += new ManagedOffice.NewMailEventHandler(app_NewMail);
			oMAPIFolder = oSession.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderInbox);
			oInbox = oMAPIFolder.Items;
			inboxEvents = (ManagedOffice.ItemsEvents)ManagedOffice.COMWrapper.Wrap(oInbox, typeof(ManagedOffice.ItemsEvents));
			inboxEvents.ItemAdd += new ManagedOffice.ItemAddEventHandler(oItems_ItemAdd);
			// Outlook 2000 has no Redemption inbox hook; OnConnection starts the polling watcher
			// there instead.
			if (OLVersion.OL2000 != olVersion)
			{
				RDOItems rdoInbox = _rdoSession.GetDefaultFolder(rdoDefaultFolders.olFolderInbox).Items;
				rdoInbox.ItemAdd += Items_ItemAdd;
				itemsKeepAlive.Add(rdoInbox);
			}

			// The explorer ribbon came with Outlook 2010; Outlook 2007 has it only in inspectors.
			if (!HasRibbon || OLVersion.OL2007 == olVersion)
				MLockMenu = new MessageLockMenu(app.ActiveExplorer().CommandBars);
			if (!_settings.ConfigureLater)
				bWorkerSolterex.RunWorkerAsync();
			WelneVik.Impl.Scheduler.Instance.InitializeScheduler();
			CheckUnwrappedInspectors(null);
		}

		/// <summary>
		///     Implements the OnBeginShutdown method of the IDTExtensibility2 interface.
		///     Receives notification that the host application is being unloaded.
		/// </summary>
		public void OnBeginShutdown(ref System.Array custom)
		{
			Log.Debug("Connect.OnBeginShutdown");
			if (!IsStarted)
				return;

			try
			{
				inspectorsEvents.NewInspector -= new ManagedOffice.NewInspectorEventHandler(Inspectors_NewInspector);
				appEvents.ItemSend -= new ManagedOffice.ItemSendEventHandler(app_ItemSend);
				appEvents.NewMail -= new ManagedOffice.NewMailEventHandler(app_NewMail);
				inboxEvents.ItemAdd -= new ManagedOffice.ItemAddEventHandler(oItems_ItemAdd);
				foreach (RDOItems rdoItems in itemsKeepAlive)
					rdoItems.ItemAdd -= Items_ItemAdd;
				itemsKeepAlive.Clear();
				if (null != MLockMenu)
					MLockMenu.Dispose();
				_mailWatcher.Stop();
				WelneVik.Impl.Scheduler.Instance.Uninitialize();
				_AddinCommunicationForm.UnsubscribeFromCommunication(OnCommunicationMessageReceived);
				_AddinCommunicationForm.Close();
			}
			catch (System.Exception ex)
			{
				Helpers.ShowException(ex, true);
			}
		}
	}
}
