/*
 * Registry of the open inspector wrappers, shared by the event handlers and the ribbon callbacks:
 * InspectorWrapper adds itself when it wraps a mail window and removes itself on Dispose, marks its
 * window active on activation, and ribbon callbacks find the wrapper of the window they were called
 * for by the raw inspector object.
 */
using System.Collections.Generic;

namespace MessageLock
{
    public static class Context
    {
        private static readonly object _lock = new object();
        private static readonly List<InspectorWrapper> _inspectors = new List<InspectorWrapper>();
        private static InspectorWrapper _active = null;

        public static void AddInspector(InspectorWrapper iw)
        {
            lock (_lock)
                _inspectors.Add(iw);
        }

        public static void DelInspector(InspectorWrapper iw)
        {
            lock (_lock)
            {
                _inspectors.Remove(iw);
                if (_active == iw)
                    _active = null;
            }
        }

        public static void SetActive(object comInspector)
        {
            lock (_lock)
                _active = FindInspectorByComHandler(comInspector);
        }

        public static InspectorWrapper GetActiveInspector()
        {
            lock (_lock)
                return _active;
        }

        /// <summary>
        /// Null when the window has no wrapper.
        /// </summary>
        public static InspectorWrapper FindInspectorByComHandler(object comInspector)
        {
            lock (_lock)
                return _inspectors.Find(iw => iw.comHandler == comInspector);
        }
    }
}
