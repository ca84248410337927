using System;
using CancellationToken = Utility.Types.CancellationToken;

namespace FeaturesHandler.Export
{
    /// <summary>
    /// An export of the selected devices, run on its own thread; ActionFinished tells its end.
    /// </summary>
    public interface IExportHandler
    {
        event EventHandler ActionFinished;

        void Export(UpdateDeviceLabelDelegate updateDeviceLabel, CancellationToken cancellationToken = null);
    }
}
