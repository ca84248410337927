using System.Collections.Generic;

namespace FeaturesHandler.Export
{
    /// <summary>
    /// The devices offered for an export, as the host shows them.
    /// </summary>
    public interface IExportViewModel
    {
        IEnumerable<IExportDevice> Devices { get; }

        void AddSelectedDevice(IExportDevice device);

        void ClearSelectedDevices();
    }
}
