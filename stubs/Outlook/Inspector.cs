/*
 * Stand-in for Outlook's Inspector (the window of one item) and Inspectors. An inspector has its
 * own CommandBars and raises InspectorEvents (Activate 0xF001, Deactivate 0xF006, Close 0xF008);
 * Inspectors raises NewInspector (0xF001) when an item is shown.
 */
namespace Microsoft.Office.Interop.Outlook
{
    using System.Collections;
    using System.Collections.Generic;
    using Microsoft.Office.Core;

    public class Inspector : ConnectionPointContainer
    {
        public const string EventsIID = "0006307D-0000-0000-C000-000000000046";

        private readonly Application app;
        private readonly MailItem item;
        private readonly CommandBarsClass commandBars = new CommandBarsClass();

        internal Inspector(Application app, MailItem item)
        {
            this.app = app;
            this.item = item;
        }

        public object CurrentItem
        {
            get { return item; }
        }

        public NameSpace Session
        {
            get { return app.Session; }
        }

        public CommandBars CommandBars
        {
            get { return commandBars; }
        }

        public string Caption
        {
            get { return (string.IsNullOrEmpty(item.Subject) ? "Untitled" : item.Subject) + " - Message"; }
        }

        /// <summary>
        /// Always false in this stub, whereas Outlook answers whether Word is the editor of the
        /// item's window.
        /// </summary>
        public bool IsWordMail()
        {
            return false;
        }

        /// <summary>
        /// Deactivates the inspector that was active, then raises this one's Activate.
        /// </summary>
        public void Activate()
        {
            Inspector previous = app.Inspectors.active;
            app.Inspectors.active = this;
            if (previous != null && previous != this)
                previous.RaiseComEvent(EventsIID, 0xf006);
            RaiseComEvent(EventsIID, 0xf001);
        }

        /// <summary>
        /// olSave saves the item first; the item's Close event (ref Cancel) may keep the window.
        /// </summary>
        public void Close(OlInspectorClose SaveMode)
        {
            // olPromptForSave is handled like olDiscard here, with no prompt and no save, unlike
            // Outlook, which asks the user whether to save changes.
            if (SaveMode == OlInspectorClose.olSave)
                item.Save();
            if ((bool)item.RaiseComEvent(MailItem.EventsIID, 0xf004, false)[0])
                return;
            Closed();
        }

        internal void Closed()
        {
            app.Inspectors.Remove(this);
            if (item.inspector == this)
                item.inspector = null;
            RaiseComEvent(EventsIID, 0xf008);
        }
    }

    public class Inspectors : ConnectionPointContainer, IEnumerable
    {
        public const string EventsIID = "00063079-0000-0000-C000-000000000046";

        private readonly List<Inspector> list = new List<Inspector>();
        internal Inspector active;

        public int Count
        {
            get { lock (list) return list.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return ToArray().GetEnumerator();
        }

        internal Inspector[] ToArray()
        {
            lock (list)
                return list.ToArray();
        }

        internal bool Contains(Inspector inspector)
        {
            lock (list)
                return list.Contains(inspector);
        }

        internal void Show(Inspector inspector)
        {
            lock (list)
            {
                if (list.Contains(inspector))
                    return;
                list.Add(inspector);
            }
            RaiseComEvent(EventsIID, 0xf001, inspector);
        }

        internal void Remove(Inspector inspector)
        {
            lock (list)
                list.Remove(inspector);
            if (active == inspector)
                active = null;
        }
    }
}
