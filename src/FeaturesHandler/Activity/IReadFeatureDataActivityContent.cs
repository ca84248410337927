using System.Collections.Generic;
using ActivitiesInterface;
using DeviceLayerInterface;
using FeatureGenerics.FileHandler;
using FeaturesHandler.MasterFeatureHandler;

namespace FeaturesHandler.Activity
{
    /// <summary>
    /// Steps of the <see cref="ReadFeatureDataActivity"/>.
    /// </summary>
    public enum ReadFeatureDataActivityStep
    {
        ReadingFeatures,
        AllFeaturesRead,
        AllFeaturesReadWithError
    }

    /// <summary>
    /// Everything the <see cref="ReadFeatureDataActivity"/> reads and fills in.
    /// </summary>
    public interface IReadFeatureDataActivityContent : IActivityContent
    {
        /// <summary>
        /// The handlers of each device; only the first entry is read.
        /// </summary>
        Dictionary<IDevice, LinkedList<IMasterFeatureHandler>> DeviceFeatures { get; }

        /// <summary>
        /// The device the features are read from.
        /// </summary>
        IDevice ReadDevice { get; }

        IFeaturesHandlerInitializers FeaturesHandlerInitializers { get; }

        /// <summary>
        /// The feature file whose features get their errors logged.
        /// </summary>
        SaveData FeatureConfigFileData { get; }
    }
}
