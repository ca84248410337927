// Stand-in for the outside namespace FileHandler.Parsers.TableValues. The library names the
// namespace (EnergyMeterFeatureBase.cs) but uses none of its types; this empty class only makes
// the namespace exist.
namespace FileHandler.Parsers.TableValues
{
    internal static class NamespaceMarker
    {
    }
}
