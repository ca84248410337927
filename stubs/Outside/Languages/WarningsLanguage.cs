// Stand-in for the outside warning texts (Languages.WarningsLanguage): each text is its own name.
namespace Languages
{
    public static class WarningsLanguage
    {
        public static string FeatureHandlerDidntInitializeCorrectly => nameof(FeatureHandlerDidntInitializeCorrectly);
        public static string InputsCorrectForFeature => nameof(InputsCorrectForFeature);
        public static string Dynadimmer_SceneIncomplete => nameof(Dynadimmer_SceneIncomplete);
        public static string Dynadimmer_CompileWrongFormat => nameof(Dynadimmer_CompileWrongFormat);
        public static string ErrorReplayScriptCurveOutOfRange => nameof(ErrorReplayScriptCurveOutOfRange);
        public static string FeatureVersionNotSupported => nameof(FeatureVersionNotSupported);
    }
}
