// Stand-in for the outside DeviceLayerInterface.NodeType: the kind of a network node.
namespace DeviceLayerInterface
{
    public enum NodeType
    {
        CoreLighting,
    }
}
