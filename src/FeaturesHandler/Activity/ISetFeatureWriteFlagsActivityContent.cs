using System.Collections.Generic;
using ActivitiesInterface;
using CommLayer;
using DeviceLayerInterface;
using FeaturesHandler.MasterFeatureHandler;

namespace FeaturesHandler.Activity
{
    /// <summary>
    /// Steps of the <see cref="SetFeatureWriteFlagsActivity"/>.
    /// </summary>
    public enum SetFeatureWriteFlagsActivityStep
    {
        Start,
        SetFeatureWriteFlagsActivity,
        CommunicationFailure,
        DvaliWriteFlagMembankNotSupported,
        GetDVALIAttributeError,
        DVALIWriteAttributeFailure
    }

    /// <summary>
    /// Everything the <see cref="SetFeatureWriteFlagsActivity"/> reads and fills in.
    /// </summary>
    public interface ISetFeatureWriteFlagsActivityContent : IActivityContent
    {
        ICommunicationManager CommunicationManager { get; }

        /// <summary>
        /// The device whose memory-bank write flags are set.
        /// </summary>
        IDevice WriteDevice { get; }

        /// <summary>
        /// The memory banks whose dirty bits are known to be invalid.
        /// </summary>
        List<ushort> InvalidDirtyBitsMemoryBanks { get; }

        /// <summary>
        /// The handlers of each device; only the first entry is used.
        /// </summary>
        Dictionary<IDevice, LinkedList<IMasterFeatureHandler>> DeviceFeatures { get; }
    }
}
