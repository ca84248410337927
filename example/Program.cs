using System;
using System.Collections.Generic;
using CommLayer;
using DevLayer;
using FeaturesHandler;
using FeaturesHandler.FeatureFactories;
using NetworkLayout;
using Utility;

namespace FeaturesHandler.Example
{
    /// <summary>
    /// Does the host's part: puts a stand-in device on the stand-in communication layer, builds its
    /// feature list, initialises the feature infos and prints what the library answered.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var device = new StandInDevice(new NetworkNode(1, "Example device"), new List<IFeatureSettings>
            {
                new FeatureSettings(FeatureSet.Aoc.FeatureId, 1),
                new FeatureSettings(FeatureSet.OccupancyDaylight.FeatureId, 2),
                new FeatureSettings(FeatureSet.FieldTaskTuning.FeatureId, 1),
            });
            // The device's AOC bank (stand-in plugin layout): enabled, 700 mA.
            CommunicationManager.Instance.SetBytes(device.Node.Address.Value, 0xC920, 0, 1, 0x02, 0xBC, 0);
            DeviceLayer.GetInstance.PhysicalDevices.Add(device);
            DeviceLayer.GetInstance.SelectedDevice = device;

            List<IFeatureInfo> infos = FeatureFactoryFactory.GetFeatureFactory().InitializeFeatures(device.Features, device);
            new FeaturesHandlerInitializers().InitViewModelsAndDataHandlers(device, infos);

            Console.WriteLine("Device {0} ({1}) reports {2} features; the library built {3} feature infos:",
                device.Node.Address.Value, device.Node.Name, device.Features.Count, infos.Count);
            foreach (IFeatureInfo info in infos)
            {
                Console.WriteLine("  {0} version {1}", info.Feature.FeatureId, info.FeatureSettings.FeatureVersion);
            }
            return 0;
        }
    }
}
