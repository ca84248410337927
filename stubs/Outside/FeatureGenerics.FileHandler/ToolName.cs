// Stand-in for the outside FeatureGenerics.FileHandler.ToolName: the tool that wrote a file (an XML
// attribute of coded-light calibration files). The library reads it and names no member.
namespace FeatureGenerics.FileHandler
{
    public enum ToolName
    {
        Unknown = 0,
    }
}
