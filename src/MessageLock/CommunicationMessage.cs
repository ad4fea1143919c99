/*
 * Carries one control message between the helper process and the add-in: a message type, a sender
 * name and a mail item ID. Save turns an instance into an XML string and Load rebuilds an instance
 * from such a string. AddinCommunicationForm receives the string from the other process, calls
 * Load on it and passes the result to handlers of the delegate type declared here.
 */
using System;
using System.IO;
using System.Xml.Serialization;

using WindowsUtilities;

namespace MessageLock
{
    [XmlRoot("CommunicationMessage")]
    public class CommunicationMessage
    {
        // Callers of this function implement a handler with this signature.
        public delegate void CommunicationMessageReceiveHandler(object sender, CommunicationMessage msg);

        /// <summary>
        /// The parameterless constructor sets this to SkipMessage, and XmlSerializer calls that
        /// constructor before it copies elements from the XML, so a document without a MessageType
        /// element loads as SkipMessage.
        /// </summary>
        private CommunicationMessageType m_MessageType;

        private String m_SenderName;

        private String m_MailItemID;

        // The only requirement on a message to be used in XMLSerialization is that it have public constructor
        // with no arguments.
        public CommunicationMessage()
        {
            m_MessageType = CommunicationMessageType.SkipMessage;
            // Empty strings rather than null, so a loaded message that lacks SenderName or
            // MailItemID still reads as empty text.
            this.m_SenderName = String.Empty;
            m_MailItemID = String.Empty;
        }

        public CommunicationMessage(CommunicationMessageType messageType, String senderName, String mailItemID)
        {
            this.m_MessageType = messageType;
            this.m_SenderName = senderName;
            m_MailItemID = mailItemID;

        }

        [XmlElement("MessageType")]
        public CommunicationMessageType MessageType
        {
            get { return m_MessageType; }
            set { m_MessageType = value; }
        }

        [XmlElement("SenderName")]
        public String SenderName
        {
            get { return m_SenderName; }
            set { m_SenderName = value; }
        }

        [XmlElement("MailItemID")]
        public String MailItemID
        {
            get { return m_MailItemID; }
            set { m_MailItemID = value; }
        }

        /// <summary>
        /// Serialize the argument message to a string.
        /// </summary>
        /// <param name="message">The CommunicationMessage instance to serialize.</param>
        /// <returns>String containing a serialized instance</returns>
        public static String Save(CommunicationMessage message)
        {
            String serializedMessage = String.Empty;

            using(StringWriter outStream = new StringWriter())
            {
                System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(CommunicationMessage));
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                // Mapping the empty prefix to the empty namespace stops the serializer from adding
                // its default xsi and xsd namespace declarations to the root element.
                ns.Add(String.Empty, String.Empty);
                xmlSerializer.Serialize(outStream, message, ns);
                // Because StringWriter reports UTF-16, the XML declaration names utf-16; Load
                // reads the string through a StringReader, so that label does not affect parsing.
                serializedMessage = outStream.ToString();                
            }

            return serializedMessage;
        }

        /// <summary>
        /// Deserialize the String argument xml into a new CommunicationMessage instance.
        /// </summary>
        /// <param name="xml">Serialized message</param>
        /// <returns>CommunicationMessage instance</returns>
        public static CommunicationMessage Load(String xml)
        {
            CommunicationMessage deserializedMessage = null;

            using (StringReader inStream = new StringReader(xml))
            {
                System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(CommunicationMessage));
                // Malformed XML or a different root element makes Deserialize throw, and nothing
                // here catches it; WndProc in AddinCommunicationForm logs such failures.
                deserializedMessage = (CommunicationMessage) xmlSerializer.Deserialize(inStream);
            }

            return deserializedMessage;
        }

    }
}
