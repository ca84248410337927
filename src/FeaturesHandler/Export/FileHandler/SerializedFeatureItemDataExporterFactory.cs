/*
 * Maps a FileFormat value to a new exporter on each call: Excel and Xml get exporters that write a
 * file, and Null gets one that writes nothing.
 */
namespace FeaturesHandler.Export.FileHandler
{
    public static class SerializedFeatureItemDataExporterFactory
    {
        public static ISerializedFeatureItemDataExporter CreateExporter(FileFormat fileFormat)
        {
            ISerializedFeatureItemDataExporter serializedFeatureItemDataExporter = null;
            switch (fileFormat)
            {
                case FileFormat.Excel:
                    serializedFeatureItemDataExporter = new ExcelFeatureExporter();
                    break;
                case FileFormat.Xml:
                    serializedFeatureItemDataExporter = new XmlFeatureExporter();
                    break;
                case FileFormat.Null:
                    serializedFeatureItemDataExporter = new NullFeatureExporter();
                    break;
            }

            // A value with no matching case leaves the switch and returns null.
            return serializedFeatureItemDataExporter;
        }
    }
}
