/*
 * Stand-in for the COM connection points of Outlook's objects (IConnectionPointContainer /
 * IConnectionPoint, also as the obsolete UCOMI* interfaces). A sink advised on a connection point
 * is called the way IDispatch::Invoke calls it: the method of the sink's interface whose [Guid] is
 * the point's IID and whose [DispId] is the event's DispId, with the arguments in an object[]
 * that comes back with the ref arguments (Cancel) the sink wrote; as COM marshals them, a ref
 * argument the interface marks [In] only is not copied back.
 */
namespace Microsoft.Office.Interop.Outlook
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using ComTypes = System.Runtime.InteropServices.ComTypes;

    public class ConnectionPointContainer : UCOMIConnectionPointContainer, ComTypes.IConnectionPointContainer
    {
        private readonly Dictionary<Guid, ConnectionPoint> points = new Dictionary<Guid, ConnectionPoint>();

        private ConnectionPoint Point(Guid iid)
        {
            lock (points)
            {
                ConnectionPoint cp;
                if (!points.TryGetValue(iid, out cp))
                    points[iid] = cp = new ConnectionPoint(this, iid);
                return cp;
            }
        }

        /// <summary>
        /// Calls every advised sink's method for (iid, dispId); returns args with the ref values
        /// the sinks wrote, each sink seeing what the previous one wrote.
        /// </summary>
        public object[] RaiseComEvent(string iid, int dispId, params object[] args)
        {
            return Point(new Guid(iid)).Raise(dispId, args);
        }

        public void FindConnectionPoint(ref Guid riid, out UCOMIConnectionPoint ppCP)
        {
            ppCP = Point(riid);
        }

        public void FindConnectionPoint(ref Guid riid, out ComTypes.IConnectionPoint ppCP)
        {
            ppCP = Point(riid);
        }

        public void EnumConnectionPoints(out UCOMIEnumConnectionPoints ppEnum)
        {
            throw new NotSupportedException();
        }

        public void EnumConnectionPoints(out ComTypes.IEnumConnectionPoints ppEnum)
        {
            throw new NotSupportedException();
        }
    }

    public class ConnectionPoint : UCOMIConnectionPoint, ComTypes.IConnectionPoint
    {
        private readonly ConnectionPointContainer container;
        private readonly Guid iid;
        private readonly Dictionary<int, object> sinks = new Dictionary<int, object>();
        private int nextCookie = 1;

        public ConnectionPoint(ConnectionPointContainer container, Guid iid)
        {
            this.container = container;
            this.iid = iid;
        }

        public void Advise(object pUnkSink, out int pdwCookie)
        {
            lock (sinks)
            {
                pdwCookie = nextCookie++;
                sinks[pdwCookie] = pUnkSink;
            }
        }

        public void Unadvise(int dwCookie)
        {
            lock (sinks)
                sinks.Remove(dwCookie);
        }

        public object[] Raise(int dispId, object[] args)
        {
            List<object> current;
            lock (sinks)
                current = new List<object>(sinks.Values);
            foreach (object sink in current)
            {
                foreach (Type iface in sink.GetType().GetInterfaces())
                {
                    if (iface.GUID != iid)
                        continue;
                    InterfaceMapping map = sink.GetType().GetInterfaceMap(iface);
                    for (int i = 0; i < map.InterfaceMethods.Length; i++)
                    {
                        DispIdAttribute id = (DispIdAttribute)Attribute.GetCustomAttribute(map.InterfaceMethods[i], typeof(DispIdAttribute));
                        if (id != null && id.Value == dispId)
                        {
                            object[] given = (object[])args.Clone();
                            try
                            {
                                map.TargetMethods[i].Invoke(sink, args);
                            }
                            catch (TargetInvocationException e)
                            {
                                // Outlook ignores a sink's failed HRESULT and goes on with the
                                // next sink; the error is only written out.
                                Console.Error.WriteLine("Outlook stand-in: event sink failed: " + e.InnerException);
                            }
                            ParameterInfo[] parameters = map.InterfaceMethods[i].GetParameters();
                            for (int p = 0; p < parameters.Length; p++)
                                if (parameters[p].ParameterType.IsByRef && parameters[p].IsIn && !parameters[p].IsOut)
                                    args[p] = given[p];
                        }
                    }
                }
            }
            return args;
        }

        public void GetConnectionInterface(out Guid pIID)
        {
            pIID = iid;
        }

        public void GetConnectionPointContainer(out UCOMIConnectionPointContainer ppCPC)
        {
            ppCPC = container;
        }

        public void GetConnectionPointContainer(out ComTypes.IConnectionPointContainer ppCPC)
        {
            ppCPC = container;
        }

        public void EnumConnections(out UCOMIEnumConnections ppEnum)
        {
            throw new NotSupportedException();
        }

        public void EnumConnections(out ComTypes.IEnumConnections ppEnum)
        {
            throw new NotSupportedException();
        }
    }
}
