using System.Collections.Generic;
using ActivitiesInterface;
using DeviceLayerInterface;
using FeaturesHandler.MasterFeatureHandler;

namespace FeaturesHandler.Activity
{
    /// <summary>
    /// Steps of the <see cref="InitializeFeaturesToWriteActivity"/>.
    /// </summary>
    public enum InitializeFeaturesToWriteStep
    {
        CreateFeatures,
        HandleFeaturesErrors
    }

    /// <summary>
    /// Everything the <see cref="InitializeFeaturesToWriteActivity"/> reads and fills in.
    /// </summary>
    public interface IInitializeFeaturesToWriteActivityContent : IActivityContent
    {
        /// <summary>
        /// The AOC value to write, or null for none.
        /// </summary>
        int? AocValueToWrite { get; }

        /// <summary>
        /// The 1-10 V minimum dim level to write, or null for none.
        /// </summary>
        int? LightLevelToWrite { get; }

        /// <summary>
        /// The device whose features the handlers are built from.
        /// </summary>
        IDevice ReadDevice { get; }

        /// <summary>
        /// The device the handlers write to.
        /// </summary>
        IDevice WriteDevice { get; }

        IFeaturesHandlerInitializers FeaturesHandlerInitializers { get; }

        /// <summary>
        /// The handlers built, under the write device.
        /// </summary>
        Dictionary<IDevice, LinkedList<IMasterFeatureHandler>> DeviceFeatures { get; set; }
    }
}
