// Stand-in for the outside Utility.Device namespace. The library only imports it
// (FeatureCreationHandler.cs) and uses none of its types; this marker keeps the namespace present.
namespace Utility.Device
{
    internal static class NamespaceMarker
    {
    }
}
