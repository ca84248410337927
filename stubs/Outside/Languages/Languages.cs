// Stand-in for the outside Languages.Languages texts. Each text is its own name. The error-number
// table behind PrefixWithErrorNumber can't be had, so it gives the text back unchanged.
namespace Languages
{
    public static class Languages
    {
        public static string NoFileSelected => nameof(NoFileSelected);
        public static string ConfigurationFileDoesNotExist => nameof(ConfigurationFileDoesNotExist);
        public static string SelectedFeatureFileWasNotValid => nameof(SelectedFeatureFileWasNotValid);

        public static string PrefixWithErrorNumber(string text)
        {
            return text;
        }
    }
}
