// Stand-in for the outside FeatureGenerics.Validator and FeatureGenerics.Feature namespaces. The
// library only imports them (view models, ReadMinDimLevel1To10VActivity.cs) and uses none of their
// types; these markers keep the namespaces present.
namespace FeatureGenerics.Validator
{
    internal static class NamespaceMarker
    {
    }
}

namespace FeatureGenerics.Feature
{
    internal static class NamespaceMarker
    {
    }
}
