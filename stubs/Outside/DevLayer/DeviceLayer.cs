// Stand-in for the outside DevLayer.DeviceLayer: the host's device layer. A test or example sets
// its physical devices and the selected one.
using System.Collections.Generic;
using System.Linq;
using DeviceLayerInterface;
using NetworkLayout;

namespace DevLayer
{
    public class DeviceLayer : IDeviceLayer
    {
        private static readonly DeviceLayer _instance = new DeviceLayer();

        public static DeviceLayer GetInstance => _instance;

        /// <summary>The devices on the network.</summary>
        public List<IDevice> PhysicalDevices { get; } = new List<IDevice>();

        public IDevice SelectedDevice { get; set; }

        public List<IDevice> GetPhysicalDevices()
        {
            return PhysicalDevices.ToList();
        }

        /// <summary>Selects the physical device at this node (none when there is none).</summary>
        public void SetSelectedDevice(NetworkNode node)
        {
            SelectedDevice = PhysicalDevices.FirstOrDefault(d => d.Node?.Address == node?.Address);
        }
    }
}
