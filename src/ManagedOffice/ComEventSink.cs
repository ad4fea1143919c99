/*
 * Base of the event sinks: keeps the handlers added through COMWrapper under each sink's static
 * key objects and calls them when the COM source calls the sink. RaiseEvent returns the argument
 * array, in which handlers have written back their by-reference arguments (Cancel).
 */
namespace ManagedOffice
{
	using System;
	using System.ComponentModel;

	public abstract class ComEventSink
	{
		private readonly EventHandlerList m_handlers = new EventHandlerList();

		public void AddHandler(object key, Delegate value)
		{
			lock (m_handlers)
				m_handlers.AddHandler(key, value);
		}

		public void RemoveHandler(object key, Delegate value)
		{
			lock (m_handlers)
				m_handlers.RemoveHandler(key, value);
		}

		protected object[] RaiseEvent(object key, object[] args)
		{
			Delegate handler;
			lock (m_handlers)
				handler = m_handlers[key];
			// Each handler sees what the previous one wrote into the array, as with one COM call
			// per advised handler.
			if (null != handler)
				foreach (Delegate d in handler.GetInvocationList())
					d.DynamicInvoke(args);
			return args;
		}
	}
}
