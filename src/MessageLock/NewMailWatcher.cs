/*
 * Polls the default Outlook inbox every two seconds on a thread-pool thread and passes each
 * message it has not handled yet, by entry ID, to Connect.DoProcessInboundMessage. Start queues
 * ProcessLoop, which keeps calling ScanAndProcessInboundItems until Stop sets _doneEvent and then
 * waits on _exitEvent for the loop to end. Entry IDs go from ScanFolder through
 * ExcludeProcessedItems and, when only added items are wanted, through ExcludeNoWaitingItems,
 * which keeps only IDs that AddItem queued earlier. Callers and the worker share both ID lists,
 * and those lists are touched only under _internal_lock. _start_lock keeps Start and Stop from
 * running at the same time.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;

using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;

namespace MessageLock
{
    class NewMailWatcher: IDisposable
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(
                System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Entry IDs queued by AddItem; when only added items are scanned, ExcludeNoWaitingItems
        /// consumes them once they appear in the inbox.
        /// </summary>
        private readonly List<string> _waiting_items = new List<string>(100);
        /// <summary>
        /// Every entry ID already given to ProcessItems, whether or not processing succeeded; the
        /// list grows for the life of the watcher and keeps those IDs out of later scans.
        /// </summary>
        private readonly List<string> _processed_items = new List<string>(100);

        /// <summary>
        /// Non-null exactly while a worker is running, so Start and Stop use it both as the running
        /// flag and as the stop signal.
        /// </summary>
        private ManualResetEvent _doneEvent = null;
        /// <summary>
        /// ProcessLoop sets this on the way out, so Stop can block until the worker has left the
        /// loop.
        /// </summary>
        private ManualResetEvent _exitEvent = new ManualResetEvent(false);

        private Object _start_lock = new Object();
        private Object _internal_lock = new Object();

        /// <summary>
        /// Passed to ScanAndProcessInboundItems as only_waiting; when true, only IDs added through
        /// AddItem are processed.
        /// </summary>
        private bool _only_added = true;

        public void AddItem(string entryId)
        {
            Log.Debug("NewMailWatcher.AddItem (" + entryId + ")");
            lock(_internal_lock)
            {
                _waiting_items.Add(entryId);
            }
        }

        public void Start(bool only_added)
        {
            Log.Debug("NewMailWatcher.Start");
            lock(_start_lock)
            {
                // A second Start while a worker runs is ignored, along with its only_added value.
                if (null == _doneEvent)
                {
                    _only_added = only_added;
                    // Cleared before the worker is queued, so the exit signal from an earlier run
                    // cannot release the next Stop too soon.
                    _exitEvent.Reset();
                    _doneEvent = new ManualResetEvent(false);
                    ThreadPool.QueueUserWorkItem(new WaitCallback(ProcessLoop), null);
                }
            }
        }

        public void Stop()
        {
            Log.Debug("NewMailWatcher.Stop");
            lock(_start_lock)
            {
                if (null != _doneEvent)
                {
                    _doneEvent.Set();
                    // Blocks the caller until ProcessLoop returns; because _start_lock is held
                    // meanwhile, a concurrent Start cannot queue a second worker.
                    _exitEvent.WaitOne();
                    _doneEvent = null;
                }
            }
        }

        private void ProcessLoop(Object arg)
        {
            try
            {
                Log.Debug("NewMailWatcher.ProcessLoop");
                // The 2000 ms timeout doubles as the polling interval: WaitOne returns false after
                // each idle interval, which triggers a scan, and returns true once Stop sets the
                // event.
                while (!_doneEvent.WaitOne(2000, true))
                {
                    ScanAndProcessInboundItems(_only_added, true);
                }
            }
            catch (System.Exception e)
            {
                // An exception that escapes ends the loop, but _exitEvent is still set below, so
                // Stop does not wait forever.
                Classes.Utility.Helpers.ShowException(e, true);
            }

            _exitEvent.Set();
        }

        private string[] ExcludeProcessedItems(string[] items)
        {
            List<string> new_items = new List<string>(items.Length);
            lock (_internal_lock)
            {
                foreach (string item in items)
                {
                    // IndexOf is a linear search, so the cost grows with inbox size times the
                    // number of processed IDs.
                    if (_processed_items.IndexOf(item) < 0)
                        new_items.Add(item);
                }
            }
            string[] res = new string[new_items.Count];
            new_items.CopyTo(res);
            return res;
        }

        private string[] ScanInboundItems()
        {
            Log.Debug("NewMailWatcher.ScanInboundItems");
            string[] items = ScanFolder(OlDefaultFolders.olFolderInbox);
            return ExcludeProcessedItems(items);
        }

        private string[] ExcludeNoWaitingItems(string[] items, bool clear_waiting)
        {
            List<string> new_items = new List<string>(items.Length);
            string[] res = null;
            Log.Debug("NewMailWatcher.ExcludeNoWaitingItems");
            lock (_internal_lock)
            {
                foreach (string item in items)
                {
                    if (_waiting_items.IndexOf(item) >= 0)
                        new_items.Add(item);
                }
                res = new string[new_items.Count];
                new_items.CopyTo(res);
                // With clear_waiting, matched IDs leave the queue inside the same lock; an ID that
                // is queued but not yet in the inbox keeps waiting for a later scan.
                if (clear_waiting)
                {
                    foreach (string item in res)
                    {
                        _waiting_items.Remove(item);
                    }
                }
            }
            return res;
        }

        private string[] ScanInboundWaitingItems(bool clear_waiting)
        {
            Log.Debug("NewMailWatcher.ScanInboundWaitingItems");
            string[] items = ScanInboundItems();
            return ExcludeNoWaitingItems(items, clear_waiting);
        }

        public int ProcessItem(string item, bool flick_folder)
        {
            string[] items = { item };
            return ProcessItems(items, flick_folder);
        }

        /// <summary>
        /// Returns how many items were attempted, not how many succeeded. A failure on one item is
        /// reported, but that item still counts and is still marked processed. The folder comes
        /// from Connect.FlickFolder at most once, on the first encrypted message when flick_folder
        /// is set, and is handed back to Connect.FlickFolder in finally even if the loop fails.
        /// </summary>
        public int ProcessItems(IEnumerable<string> items, bool flick_folder)
        {
            int res = 0;
            MAPIFolder folder = null;

            Log.Debug("NewMailWatcher.ProcessItems");
            try
            {
                foreach (string item in items)
                {
                    Log.Debug("NewMailWatcher.ProcessItems: item - " + item);
                    BaseMailItem mailItem = null;
                    try
                    {
                        mailItem = Connect.CreateMailItem(item, BaseMailItem.MailItemReason.New);
                        if (null == folder && flick_folder && mailItem.IsEncryptedMessage())
                        {
                            folder = Connect.FlickFolder(OlDefaultFolders.olFolderInbox);
                        }
                        Connect.DoProcessInboundMessage(mailItem);
                    }
                    catch (System.Exception e)
                    {
                        Classes.Utility.Helpers.ShowException(e, false);
                    }
                    finally
                    {
                        // Runs after a failed processing too, so the item is released either way.
                        if (null != mailItem) mailItem.Dispose();
                    }

                    // Marked processed even after a failure, which also keeps a message that
                    // always throws from being retried on every poll.
                    lock (_internal_lock)
                    {
                        _processed_items.Add(item);
                    }
                    res++;
                }
            }
            catch(System.Exception e)
            {
                Classes.Utility.Helpers.ShowException(e, true);
            }
            finally
            {
                if (null != folder)
                {
                    try
                    {
                        Connect.FlickFolder(folder);
                    }
                    catch{ }
                }
            }
            return res;
        }

        /// <summary>
        /// If scanning throws, the error is reported and the count is 0.
        /// </summary>
        private int ScanAndProcessInboundItems(bool only_waiting, bool flick_folder)
        {
            int res = 0;
            Log.Debug("NewMailWatcher.ScanAndProcessInboundItems");
            try
            {
                string[] items;
                if (only_waiting)
                    items = ScanInboundWaitingItems(true);
                else
                    items = ScanInboundItems();
                res = ProcessItems(items, flick_folder);
            }
            catch (System.Exception e)
            {
                Classes.Utility.Helpers.ShowException(e, true);
            }

            return res;
        }

        private string[] ScanFolder(OlDefaultFolders folder)
        {
            string[] res = null;
            Log.Debug("NewMailWatcher.ScanFolder");
            List<string> items = new List<string>();

            MAPIFolder defaultFolder = Connect.app.Session.GetDefaultFolder(folder);
            foreach ( Object o in defaultFolder.Items)
            {
                // An inbox item that does not expose PostItem, such as a delivery report, is
                // passed over.
                PostItem pi = o as PostItem;
                if (null == pi) continue;
                string entryId = pi.EntryID;
                if (!string.IsNullOrEmpty(entryId))
                    items.Add(entryId);
                // Releases each item's COM reference as soon as its ID is read, instead of waiting
                // for garbage collection.
                ManagedOffice.COMWrapper.Release(pi);
            }

            res = new string[items.Count];
            items.CopyTo(res);
            return res;
        }

        #region IDisposable Members

        /// <summary>
        /// Dispose only stops the worker and blocks until the loop has exited.
        /// </summary>
        public void Dispose()
        {
            Stop();
        }

        #endregion
    }
}
