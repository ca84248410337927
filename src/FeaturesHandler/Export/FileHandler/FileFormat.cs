/*
 * The kinds of export file; the default value is Excel.
 */
namespace FeaturesHandler.Export.FileHandler
{
    public enum FileFormat
    {
        Excel,
        Xml,
        Null
    }
}
