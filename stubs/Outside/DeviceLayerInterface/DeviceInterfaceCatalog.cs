// Stand-in for the outside DeviceLayerInterface.DeviceInterfaceCatalog: the control interfaces each
// device type (name and version, as a feature file's DeviceInfo holds them) offers. The host fills
// it; a device it does not know has none.
using System.Collections.Generic;
using FeatureGenerics.FileHandler;

namespace DeviceLayerInterface
{
    public static class DeviceInterfaceCatalog
    {
        private static readonly Dictionary<(string, string), List<string>> _interfaces = new Dictionary<(string, string), List<string>>();

        /// <summary>Sets the interfaces of a device type.</summary>
        public static void SetAvailableInterfaces(string deviceName, string deviceVersion, List<string> interfaces)
        {
            lock (_interfaces) _interfaces[(deviceName, deviceVersion)] = new List<string>(interfaces);
        }

        /// <summary>A copy of the interfaces of the device type, empty when it is not known.</summary>
        public static List<string> GetAvailableInterfaces(DeviceInfo deviceInfo)
        {
            lock (_interfaces)
            {
                return deviceInfo != null && _interfaces.TryGetValue((deviceInfo.DeviceName, deviceInfo.DeviceVersion), out List<string> list)
                    ? new List<string>(list)
                    : new List<string>();
            }
        }
    }
}
