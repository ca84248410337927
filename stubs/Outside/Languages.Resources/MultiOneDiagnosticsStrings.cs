// Stand-in for the outside resource class of the diagnostics texts: each text is its own name,
// but the time representation, which holds the hours and minutes its caller fills in.
namespace Languages.Resources
{
    public static class MultiOneDiagnosticsStrings
    {
        public static string DiagnosticsVersion => nameof(DiagnosticsVersion);
        public static string Unavailable => nameof(Unavailable);
        public static string TimeRepresentation => "{0} h {1} min";
    }
}
