using System.Collections.Generic;
using DeviceLayerInterface;
using FeatureGenerics.ViewModel;

namespace FeaturesHandler.Export
{
    /// <summary>
    /// One device of an export: whether it takes part, how far it got and the data exported.
    /// </summary>
    public interface IExportDevice
    {
        IDevice Device { get; }

        bool IsInUpdateMode { get; }

        ExportSupportedState SupportedState { get; set; }

        bool Selected { get; set; }

        ExportProcessState ExportState { get; set; }

        bool DeviceFailed { get; set; }

        List<SerializedFeatureItemData> ExportData { get; set; }
    }
}
