using System;
using DeviceLayerInterface;
using CancellationToken = Utility.Types.CancellationToken;

namespace FeaturesHandler.Export
{
    /// <summary>
    /// An export of the selected devices, run on its own thread; ActionFinished tells its end.
    /// </summary>
    public interface IExportHandler
    {
        event EventHandler ActionFinished;

        bool IsExporting { get; set; }

        int ActionExecutionTryCount { get; set; }

        void AddDevice(IDevice device);

        void ClearDevices();

        void Export(UpdateDeviceLabelDelegate updateDeviceLabel, CancellationToken cancellationToken = null);

        void ExportClosing();
    }
}
