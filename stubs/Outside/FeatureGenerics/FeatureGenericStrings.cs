// Stand-in for the outside FeatureGenerics.FeatureGenericStrings resource class: each text is
// its own name.
namespace FeatureGenerics
{
    public static class FeatureGenericStrings
    {
        public static string Validator_ViewModelIsNull => nameof(Validator_ViewModelIsNull);
        public static string Validator_ValueOutOfRange => nameof(Validator_ValueOutOfRange);
        public static string FeatureEnabled => nameof(FeatureEnabled);
        public static string FeatureDataDoesNotFit => nameof(FeatureDataDoesNotFit);
    }
}
