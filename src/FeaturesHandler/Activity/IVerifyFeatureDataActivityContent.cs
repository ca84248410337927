using System.Collections.Generic;
using ActivitiesInterface;
using DeviceLayerInterface;
using FeaturesHandler.MasterFeatureHandler;

namespace FeaturesHandler.Activity
{
    /// <summary>
    /// Steps of the <see cref="VerifyFeatureDataActivity"/>.
    /// </summary>
    public enum VerifyFeatureDataActivityStep
    {
        Read,
        NoReachableDevices,
        Fail
    }

    /// <summary>
    /// Everything the <see cref="VerifyFeatureDataActivity"/> reads and fills in.
    /// </summary>
    public interface IVerifyFeatureDataActivityContent : IActivityContent
    {
        /// <summary>
        /// False to skip the verification.
        /// </summary>
        bool WriteAndVerify { get; }

        /// <summary>
        /// The features the write sent to the device.
        /// </summary>
        List<IFeatureInfo> FeaturesWrittenToDevice { get; }

        /// <summary>
        /// The handlers of each device, as used by the write.
        /// </summary>
        Dictionary<IDevice, LinkedList<IMasterFeatureHandler>> DeviceFeatures { get; }
    }
}
