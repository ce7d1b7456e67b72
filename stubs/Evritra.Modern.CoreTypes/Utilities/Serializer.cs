// Stand-in for Evritra.Modern.CoreTypes, Evritra's own library (served by no registry): only the members that NotificationsView calls, written from its callers.
using System.IO;
using System.Xml.Serialization;

namespace Evritra.Modern.CoreTypes.Utilities
{
    /// <summary>
    /// Turns objects into XML text and back, with <see cref="XmlSerializer"/>.
    /// </summary>
    public static class Serializer
    {
        /// <summary>
        /// Writes the value as XML text.
        /// </summary>
        public static string Serialize<T>(T value)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(T)).Serialize(writer, value);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Reads a value back from XML text.
        /// </summary>
        public static T Deserialize<T>(string xml)
        {
            using (var reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
