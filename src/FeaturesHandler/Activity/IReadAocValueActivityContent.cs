using ActivitiesInterface;
using DeviceLayerInterface;

namespace FeaturesHandler.Activity
{
    /// <summary>
    ///     Steps of the <see cref="ReadAocValueActivity"/>.
    /// </summary>
    public enum ReadAocValueActivityStep
    {
        CreateViewModelAndDataHandler,
        ReadAocValueFromViewModel,
        HandleReadFailure
    }

    /// <summary>
    ///     Everything the <see cref="ReadAocValueActivity"/> reads and fills in.
    /// </summary>
    public interface IReadAocValueActivityContent : IActivityContent
    {
        /// <summary>
        ///     False to skip the read.
        /// </summary>
        bool ShouldReadAocValue { get; }

        /// <summary>
        ///     The device the AOC value is read from.
        /// </summary>
        IDevice ReadDevice { get; }

        IFeaturesHandlerInitializers FeaturesHandlerInitializers { get; }

        /// <summary>
        ///     The AOC value read.
        /// </summary>
        int ReadAocValue { get; set; }
    }
}
