/*
 * Gives a COM object (or any object found by ProgId) a managed interface. Wrap returns the object
 * itself when it already implements the interface; otherwise a transparent proxy whose calls are
 * made late-bound by name, as IDispatch does. Adding a handler to an event of a [ComEvents]
 * interface creates the interface's sink once per proxy, advises it on the object's connection
 * point and stores the handler in the sink under the sink's static key for that event.
 */
namespace ManagedOffice
{
	using System;
	using System.Reflection;
	using System.Runtime.InteropServices;
	using System.Runtime.InteropServices.ComTypes;
	using System.Runtime.Remoting.Messaging;
	using System.Runtime.Remoting.Proxies;

	public sealed class COMWrapper : RealProxy
	{
		private readonly object m_target;
		private ComEventSink m_sink = null;
		private int m_cookie;

		private COMWrapper(object target, Type iface) : base(iface)
		{
			m_target = target;
		}

		public static object Wrap(object com, Type iface)
		{
			if (null == com || iface.IsInstanceOfType(com))
				return com;
			return new COMWrapper(com, iface).GetTransparentProxy();
		}

		public static object CreateInstance(Type iface)
		{
			ComProgIdAttribute progId = (ComProgIdAttribute) Attribute.GetCustomAttribute(iface, typeof(ComProgIdAttribute));
			return Wrap(Microsoft.VisualBasic.Interaction.CreateObject(progId.Value, ""), iface);
		}

		/// <summary>
		/// Releases a COM object; objects that are not COM objects (managed sinks, stand-ins) pass.
		/// </summary>
		public static int Release(object o)
		{
			return Marshal.IsComObject(o) ? Marshal.ReleaseComObject(o) : 0;
		}

		public override IMessage Invoke(IMessage msg)
		{
			IMethodCallMessage call = (IMethodCallMessage) msg;
			MethodInfo method = (MethodInfo) call.MethodBase;
			object[] args = call.Args;
			string name = method.Name;
			object ret = null;
			try
			{
				ComEventsAttribute events = name.StartsWith("add_") || name.StartsWith("remove_")
					? (ComEventsAttribute) Attribute.GetCustomAttribute(method.DeclaringType, typeof(ComEventsAttribute)) : null;
				if (null != events)
					Subscribe(events, name, (Delegate) args[0]);
				else if (method.DeclaringType == typeof(object))
					ret = method.Invoke(m_target, args);
				else if (method.DeclaringType == typeof(IDisposable))
				{
					if (m_target is IDisposable)
						((IDisposable) m_target).Dispose();
					else
						Release(m_target);
				}
				else
				{
					BindingFlags flags = BindingFlags.InvokeMethod;
					if (name.StartsWith("get_"))
						flags = BindingFlags.GetProperty;
					else if (name.StartsWith("set_"))
						flags = BindingFlags.SetProperty;
					if (flags != BindingFlags.InvokeMethod)
						name = name.Substring(4);
					// Enums go over IDispatch as their numbers.
					for (int i = 0; i < args.Length; i++)
						if (args[i] is Enum)
							args[i] = Convert.ToInt32(args[i]);
					ret = m_target.GetType().InvokeMember(name, flags, null, m_target, args);
					if (null != ret && method.ReturnType.IsInterface)
						ret = Wrap(ret, method.ReturnType);
				}
			}
			catch (TargetInvocationException e)
			{
				return new ReturnMessage(e.InnerException, call);
			}
			return new ReturnMessage(ret, args, args.Length, call.LogicalCallContext, call);
		}

		/// <summary>
		/// The key is the sink's static field named after the event ("ItemSend" -> ItemSendEvent;
		/// "OnClose" -> ..._CloseEvent).
		/// </summary>
		private void Subscribe(ComEventsAttribute events, string accessor, Delegate handler)
		{
			if (null == m_sink)
			{
				m_sink = (ComEventSink) Activator.CreateInstance(events.SinkType);
				Guid iid = new Guid(events.InterfaceID);
				IConnectionPoint cp;
				((IConnectionPointContainer) m_target).FindConnectionPoint(ref iid, out cp);
				cp.Advise(m_sink, out m_cookie);
			}
			string evName = accessor.Substring(accessor.IndexOf('_') + 1);
			string shortName = evName.StartsWith("On") ? evName.Substring(2) : evName;
			FieldInfo key = Array.Find(events.SinkType.GetFields(BindingFlags.Static | BindingFlags.NonPublic),
				f => f.Name == evName + "Event" || f.Name.EndsWith("_" + shortName + "Event"));
			if (accessor.StartsWith("add_"))
				m_sink.AddHandler(key.GetValue(null), handler);
			else
				m_sink.RemoveHandler(key.GetValue(null), handler);
		}
	}
}
