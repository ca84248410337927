// Stand-in for the outside resource class of the diagnostics texts: each text is its own name.
namespace Languages.Resources
{
    public static class MultiOneDiagnosticsStrings
    {
        public static string DiagnosticsVersion => nameof(DiagnosticsVersion);
        public static string Unavailable => nameof(Unavailable);
        public static string TimeRepresentation => nameof(TimeRepresentation);
    }
}
