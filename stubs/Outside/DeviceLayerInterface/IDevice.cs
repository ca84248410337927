// Stand-in for the outside DeviceLayerInterface: a device as the library sees it (IDevice), its
// properties (IDeviceProperties) and the device layer with the selected device (IDeviceLayer).
using System;
using System.Collections.Generic;
using CommLayerInterface;
using NetworkLayout;
using Utility;

namespace DeviceLayerInterface
{
    public interface IDevice
    {
        /// <summary>Raised when InitializeCommunication has finished.</summary>
        event EventHandler<StatusEventArgs> CommInitializationDone;

        List<IFeatureSettings> Features { get; }
        NetworkNode Node { get; }
        string DisplayName { get; }
        string Version { get; }
        IDeviceProperties DeviceProperties { get; }
        string DiagnosticsFileContent { get; }

        bool HasFeature(string featureId, int? featureIdExtension = null);
        string GetFeatureScriptId(string featureId, int? featureIdExtension = null);
        Dictionary<string, string> GetFeatureParameters(string featureId);
        void SetAccessLevel(int accessLevel);
        void LoadDeviceValues(bool forceReload);
        void InitializeCommunication(ReadWriteStatus status);
    }

    public interface IDeviceProperties
    {
        bool SupportsWriteProtectionError { get; }
        bool? AutoResetEnergyConsumedEnabled { get; }
    }

    public interface IDeviceLayer
    {
        IDevice SelectedDevice { get; }
        List<IDevice> GetPhysicalDevices();
    }
}
