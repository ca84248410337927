// Stand-in for the outside FeatureGenerics.FileHandler.ToolName: the tool that wrote a project
// file. The library names no tool; None (0) is what a project file without a tool name holds.
namespace FeatureGenerics.FileHandler
{
    public enum ToolName
    {
        None = 0,
    }
}
