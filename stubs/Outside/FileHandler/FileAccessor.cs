// Stand-in for the outside file accessor (FileHandler.FileAccessor): reads an object from XML
// text with XmlSerializer.
using System.IO;
using System.Xml.Serialization;

namespace FileHandler
{
    public static class FileAccessor
    {
        public static object DeserializeXmlBlob(string xmlBlob, System.Type type)
        {
            using (var reader = new StringReader(xmlBlob))
            {
                return new XmlSerializer(type).Deserialize(reader);
            }
        }
    }
}
