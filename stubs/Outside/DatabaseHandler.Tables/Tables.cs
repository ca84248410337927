// Stand-in for the outside namespace DatabaseHandler.Tables. The library names the namespace
// (EnergyMeterDataHandlerBase.cs) but uses none of its types; this empty class only makes the
// namespace exist.
namespace DatabaseHandler.Tables
{
    internal static class NamespaceMarker
    {
    }
}
