/*
 * Holds one device's export state. The constructor sets only Device, so the rest keep their
 * defaults (Supported, unselected, Idle, null ExportData) until set.
 */
using System.Collections.Generic;
using DeviceLayerInterface;
using FeatureGenerics.ViewModel;

namespace FeaturesHandler.Export
{
    public class ExportDevice : IExportDevice
    {
        public ExportDevice(IDevice device)
        {
            Device = device;
        }

        public IDevice Device { get; }

        public bool IsInUpdateMode { get; }

        public ExportSupportedState SupportedState { get; set; }

        public bool Selected { get; set; }

        public ExportProcessState ExportState { get; set; }

        public bool DeviceFailed { get; set; }

        public List<SerializedFeatureItemData> ExportData { get; set; }
    }
}
