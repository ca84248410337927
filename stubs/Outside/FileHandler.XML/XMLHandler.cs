// Stand-in for the outside XML file handler (FileHandler.XML.XMLHandler): loads and saves an
// object as an XML file with XmlSerializer.
using System.IO;
using System.Xml.Serialization;

namespace FileHandler.XML
{
    public static class XMLHandler
    {
        public static object Load(string path, System.Type type)
        {
            using (var stream = File.OpenRead(path))
            {
                return new XmlSerializer(type).Deserialize(stream);
            }
        }

        public static void SaveObjectToXml(string path, object value, System.Type type)
        {
            using (var stream = File.Create(path))
            {
                new XmlSerializer(type).Serialize(stream, value);
            }
        }
    }
}
