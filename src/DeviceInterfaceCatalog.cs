using System.Collections.Generic;
using System.Linq;

using DeviceLayerInterface.FeatureProperties;

/// <summary>
/// The control interfaces of a device type, as the devices of that type on the device layer report
/// them.
/// </summary>
static class DeviceInterfaceCatalog
{
    /// <summary>
    /// The available interfaces of the device type a feature file was saved from; an empty list
    /// when no device of that type and version is known.
    /// </summary>
    internal static List<string> GetAvailableInterfaces(FeatureGenerics.FileHandler.DeviceInfo deviceInfo)
    {
        var properties = DevLayer.DeviceLayer.GetInstance.GetPhysicalDevices()
            .Where(d => d.DisplayName == deviceInfo.DeviceName && d.Version == deviceInfo.DeviceVersion)
            .Select(d => d.DeviceProperties as IPropertiesInterfaceSelection)
            .FirstOrDefault(p => p != null);

        return properties == null ? new List<string>() : new List<string>(properties.AvailableInterfaces);
    }
}
