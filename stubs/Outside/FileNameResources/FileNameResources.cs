// Stand-in for the outside resource class FileNameResources.FileNameResources: each text is its
// own name.
namespace FileNameResources
{
    public static class FileNameResources
    {
        public static string ExportFeatureHandler_ExportReadFromCloud => nameof(ExportFeatureHandler_ExportReadFromCloud);
    }
}
