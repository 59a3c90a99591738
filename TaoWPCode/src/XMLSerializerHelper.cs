/*
 * Thin wrappers over XmlSerializer that write an object to a stream and read one back. A null
 * object or stream makes Serialize write nothing and makes Deserialize return null.
 */
using System;
using System.Xml.Serialization;
using System.IO;

namespace TaoWPCode
{
    public class XMLSerializerHelper
    {
        public static void Serialize(Stream streamObject, Object objForSerialization)
        {
            if (objForSerialization == null || streamObject == null)
            {
                return;
            }
            // The runtime type is used, so a subclass instance is written with its own members,
            // and reading it back needs that same type.
            XmlSerializer xmlSerializer = new XmlSerializer(objForSerialization.GetType());
            xmlSerializer.Serialize(streamObject, objForSerialization);
        }

        public static Object Deserialize(Stream streamObject, Type serializedObjectType)
        {
            if (serializedObjectType == null || streamObject == null)
            {
                return null;
            }
            XmlSerializer xmlSerializer = new XmlSerializer(serializedObjectType);
            // Malformed XML surfaces as an InvalidOperationException thrown by XmlSerializer.
            return xmlSerializer.Deserialize(streamObject);
        }
    }
}
