using ActivitiesInterface;
using DeviceLayerInterface;

namespace FeaturesHandler.Activity
{
    /// <summary>
    ///     Steps of the <see cref="ReadMinDimLevel1To10VActivity"/>.
    /// </summary>
    public enum ReadMinDimLevel1To10VActivityStep
    {
        Start,
        ReadMinDimLevel1To10V,
        VerifyMinDimLevel1To10VReadSuccess
    }

    /// <summary>
    ///     Everything the <see cref="ReadMinDimLevel1To10VActivity"/> reads and fills in.
    /// </summary>
    public interface IReadMinDimLevel1To10VActivityContent : IActivityContent
    {
        /// <summary>
        ///     False to skip the read.
        /// </summary>
        bool ShouldReadMinDimLevel1To10V { get; }

        /// <summary>
        ///     The device the minimum dim level is read from.
        /// </summary>
        IDevice ReadDevice { get; }

        IFeaturesHandlerInitializers FeaturesHandlerInitializers { get; }

        /// <summary>
        ///     The 1-10V minimum dim level read.
        /// </summary>
        int ReadLightLevel { get; set; }
    }
}
