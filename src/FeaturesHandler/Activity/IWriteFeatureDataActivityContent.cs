using System.Collections.Generic;
using ActivitiesInterface;
using DeviceLayerInterface;
using FeaturesHandler.MasterFeatureHandler;

namespace FeaturesHandler.Activity
{
    /// <summary>
    /// Steps of the <see cref="WriteFeatureDataActivity"/>.
    /// </summary>
    public enum WriteFeatureDataActivityStep
    {
        None,
        Write,
        SaveToFile
    }

    /// <summary>
    /// Everything the <see cref="WriteFeatureDataActivity"/> reads and fills in.
    /// </summary>
    public interface IWriteFeatureDataActivityContent : IActivityContent
    {
        /// <summary>
        /// The handlers of each device; only the first entry is written.
        /// </summary>
        Dictionary<IDevice, LinkedList<IMasterFeatureHandler>> DeviceFeatures { get; }

        /// <summary>
        /// The device whose features tell what can be written.
        /// </summary>
        IDevice ReadDevice { get; }

        /// <summary>
        /// True to read back and compare what was written.
        /// </summary>
        bool WriteAndVerify { get; }

        /// <summary>
        /// The features sent to the device.
        /// </summary>
        List<IFeatureInfo> FeaturesWrittenToDevice { get; set; }
    }
}
