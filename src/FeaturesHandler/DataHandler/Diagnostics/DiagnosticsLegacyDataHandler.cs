using System.Data;
using CommLayer;
using DeviceLayerInterface;
using FeatureDiagnostics;
using FeatureGenerics.DataHandler;
using FeatureMtpIndoor.MtpService.Diagnostics;
using Utility;

namespace FeaturesHandler.DataHandler.Diagnostics
{
    /// <summary>
    /// Reads the diagnostics of a device that reports no diagnostics feature through
    /// DiagnosticsLegacyScript and puts them into the values of the model, in their order: the
    /// time (seconds, 4 bytes big-endian), two single values (2 bytes big-endian, then a signed
    /// byte) and a bit value (bit 0 of the last byte).
    /// </summary>
    internal class DiagnosticsLegacyDataHandler : FeatureDataHandlerBase
    {
        internal DiagnosticsLegacyDataHandler(DiagnosticsViewModel viewModel, IDeviceLayer deviceLayer, ICommunicationLayer communicationLayer)
            : base(viewModel, FeatureSet.Diagnostics)
        {
        }

        public override void ReadConfiguration()
        {
            var script = (DiagnosticsLegacyScript)Script;
            ExecuteReadWriteFunction(() => script.RequestDiagnostics(ReadNode), FeatureSet.Diagnostics.FeatureId);
        }

        public override void HandleFeatureDataReceived(string featureName)
        {
            DataTable data = Script.GetData(featureName);
            // A failed read leaves the table empty and the values as they were.
            if (data == null || data.Rows.Count == 0) return;

            byte[] bytes = (byte[])data.Rows[0][0];
            var model = (DiagnosticsViewModel)TempModel;
            ((TimeDiagnosticsValue)model.Values[0]).DriverValue = (uint)(bytes[0] << 24 | bytes[1] << 16 | bytes[2] << 8 | bytes[3]);
            ((SingleDiagnosticsValue)model.Values[1]).DriverValue = bytes[4] << 8 | bytes[5];
            ((SingleDiagnosticsValue)model.Values[2]).DriverValue = (sbyte)bytes[6];
            ((BitDiagnosticsValue)model.Values[3]).DriverValue = (bytes[7] & 0x01) != 0;
        }
    }
}
