/*
 * Reads the service's XML replies (ClientRequestResultOf...) with XmlSerializer, default names, no namespace.
 */
using System.IO;
using System.Xml.Serialization;

namespace Solterex.Net.Shared.Logic
{
    public static class SerializationHelper
    {
        public static T XmlStreamToObject<T>(Stream stream)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            return (T)serializer.Deserialize(stream);
        }
    }
}
