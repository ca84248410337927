// Stand-in for the outside NetworkLayout types: a node of the driver network (address, name, type).
// Its type (DeviceLayerInterface.NodeType) is where FeatureViewModelCorrection.cs finds it.
using System;
using DeviceLayerInterface;

namespace NetworkLayout
{
    /// <summary>An address on the network; two addresses with the same value are equal.</summary>
    public sealed class NetworkAddress : IEquatable<NetworkAddress>
    {
        public NetworkAddress(int value)
        {
            Value = value;
        }

        public int Value { get; }

        public bool Equals(NetworkAddress other) => !(other is null) && other.Value == Value;
        public override bool Equals(object obj) => Equals(obj as NetworkAddress);
        public override int GetHashCode() => Value;
        public override string ToString() => Value.ToString();

        public static bool operator ==(NetworkAddress a, NetworkAddress b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(NetworkAddress a, NetworkAddress b) => !(a == b);
    }

    public class NetworkNode
    {
        public NetworkNode(int address, string name = null, NodeType type = NodeType.CoreLighting)
        {
            Address = new NetworkAddress(address);
            Name = name;
            Type = type;
        }

        public NetworkAddress Address { get; set; }
        public string Name { get; set; }
        public NodeType Type { get; set; }

        public override string ToString() => Address + "/" + Name;
    }
}
