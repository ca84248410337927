using System.Collections.Generic;
using ActivitiesInterface;
using DeviceLayerInterface;
using FeatureGenerics.FileHandler;
using FeaturesHandler.MasterFeatureHandler;
using Utility;

namespace FeaturesHandler.Activity
{
    /// <summary>
    /// Steps of the <see cref="ConvertFeatureDataActivity"/>.
    /// </summary>
    public enum ConvertFeatureDataActivityStep
    {
        Conversion,
        Finalization
    }

    /// <summary>
    /// Everything the <see cref="ConvertFeatureDataActivity"/> reads and fills in.
    /// </summary>
    public interface IConvertFeatureDataActivityContent : IActivityContent
    {
        /// <summary>
        /// The feature file to convert; it is not changed.
        /// </summary>
        SaveData FeatureConfigFileData { get; }

        /// <summary>
        /// The device the feature file was made for.
        /// </summary>
        IDevice ReadDevice { get; }

        /// <summary>
        /// The device the features are written to.
        /// </summary>
        IDevice WriteDevice { get; }

        /// <summary>
        /// The device layer whose physical devices get the features.
        /// </summary>
        IDeviceLayer DevLayer { get; }

        bool EcoFactoryLinkEnabled { get; }

        IFeaturesHandlerInitializers FeaturesHandlerInitializers { get; }

        /// <summary>
        /// The settings of the features of the migrated file.
        /// </summary>
        List<IFeatureSettings> ConvertedFeatureConfigFileData { get; set; }

        /// <summary>
        /// The features of the file that the read device does not support.
        /// </summary>
        List<IFeatureSettings> UnknownFeatures { get; set; }

        /// <summary>
        /// The features that have no counterpart on the write device.
        /// </summary>
        List<IFeatureInfo> UnmappedFeatures { get; set; }

        /// <summary>
        /// The handlers of each physical device, holding the values of the file.
        /// </summary>
        Dictionary<IDevice, LinkedList<IMasterFeatureHandler>> DeviceFeatures { get; set; }

        UserActions UserAction { get; }
    }
}
