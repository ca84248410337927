// Stand-in for the outside CommLayer.DataHandlers namespace. The library only imports it
// (MasterFeatureHandlerBase.cs) and uses none of its types; this marker keeps the namespace present.
namespace CommLayer.DataHandlers
{
    internal static class NamespaceMarker
    {
    }
}
