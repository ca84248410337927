/*
 * Builds a device with three feature settings, registers it on the device layer as the selected
 * device, then asks the feature factory for feature infos and prints them. Given a path argument,
 * it runs OpenFileActivity on a content object that holds only that path and prints the features
 * the activity read. It returns 1 when the activity ends with anything other than SuccessPurpose,
 * and 0 otherwise.
 */
using System;
using System.Collections.Generic;
using ActivitiesInterface;
using CommLayer;
using DevLayer;
using FeatureGenerics.DataHandler;
using FeatureGenerics.FileHandler;
using FeaturesHandler;
using FeaturesHandler.Activity;
using FeaturesHandler.FeatureFactories;
using NetworkLayout;
using Utility;

namespace FeaturesHandler.Example
{
    /// <summary>
    /// Does the host's part: puts a stand-in device on the stand-in communication layer, builds its
    /// feature list, initialises the feature infos and prints what the library answered. Given a
    /// feature file as argument, it opens it with OpenFileActivity and prints its features.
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

            // The infos come from the device's own reported features. The initialiser below builds
            // view models and data handlers for these same infos, so it has to run after this
            // call.
            List<IFeatureInfo> infos = FeatureFactoryFactory.GetFeatureFactory().InitializeFeatures(device.Features, device);
            new FeaturesHandlerInitializers().InitViewModelsAndDataHandlers(device, infos);

            // Printing both counts side by side shows whether the factory built an info for every
            // reported feature.
            Console.WriteLine("Device {0} ({1}) reports {2} features; the library built {3} feature infos:",
                device.Node.Address.Value, device.Node.Name, device.Features.Count, infos.Count);
            foreach (IFeatureInfo info in infos)
            {
                Console.WriteLine("  {0} version {1}", info.Feature.FeatureId, info.FeatureSettings.FeatureVersion);
            }

            if (args.Length > 0)
            {
                // Only FileLocation is set. The flags stay false, the enums stay at their
                // defaults, and FeatureConfigFileData stays null until the activity fills it.
                var content = new OpenFileContent { FileLocation = args[0] };
                var activity = new OpenFileActivity(content, false);
                activity.Run();
                // Any done purpose other than SuccessPurpose goes to the else branch and exits
                // with 1.
                if (activity.DonePurpose is SuccessPurpose)
                {
                    Console.WriteLine("Feature file {0} (version {1}) holds {2} features:",
                        args[0], content.FeatureConfigFileData.Version, content.FeatureConfigFileData.Features.Count);
                    foreach (FeatureData feature in content.FeatureConfigFileData.Features)
                    {
                        // The extension is shown only when it has a value, for example "X #2
                        // version 1"; otherwise nothing appears between the id and the version.
                        Console.WriteLine("  {0}{1} version {2}", feature.FeatureId,
                            feature.FeatureIdExtension.HasValue ? " #" + feature.FeatureIdExtension : string.Empty, feature.FeatureVersion);
                    }
                }
                else
                {
                    // StepAndGuiMessage may be null, so the message prints as empty in that case.
                    Console.WriteLine("Feature file {0} was not opened: {1} ({2})", args[0], activity.FinishedExitCode, content.StepAndGuiMessage?.Item1);
                    return 1;
                }
            }
            return 0;
        }

        /// <summary>What the host hands to OpenFileActivity: the file to open, no user to wait for.</summary>
        private class OpenFileContent : ActivityContent, IOpenFileActivityContent
        {
            public bool FirstTimeOrBatchCanceled { get; set; }
            public bool SkipReloadingFile { get; set; }
            public string FileLocation { get; set; }
            public ConfigurationType ConfigurationType { get; set; }
            public UserAction UserAction { get; set; }
            /// <summary>
            /// It starts as an empty list because the interface exposes this property without a
            /// setter.
            /// </summary>
            public List<string> UnsupportedFeatures { get; set; } = new List<string>();
            public SaveData FeatureConfigFileData { get; set; }
            public OemWriteProtection OemWriteProtection { get; set; }
        }
    }
}
