// Stand-in for the maker's diagnostics plugin (the Diagnostics feature). Its data handler reads the
// diagnostics block of a device through its script from the communication stand-in and puts the
// values into the DiagnosticsViewModel, in their order: eight bytes at 0x04 of bank 0xC811, the
// time (seconds, 4 bytes big-endian), two single values (2 bytes big-endian, then a signed byte)
// and a bit value (bit 0 of the last byte).
using System.Collections.Generic;
using System.Data;
using CommLayer;
using CommLayerInterface;
using DeviceLayerInterface;
using FeatureGenerics.DataHandler;
using FeatureGenerics.Scripts;
using FeatureGenerics.ViewModel;
using FeatureMtpIndoor.MtpService.Diagnostics;
using NetworkLayout;
using Utility;
using CancellationToken = Utility.Types.CancellationToken;

namespace FeatureDiagnostics
{
    public class DiagnosticsPlugin : FeatureDiagnostics
    {
        public override FeatureViewModel GetViewModel(int featureVersion, string featureId = null, string readableName = null, object additionalData = null)
        {
            return new DiagnosticsViewModel(featureId ?? FeatureId, readableName ?? FeatureSet.Diagnostics.ShortName, featureVersion);
        }

        /// <summary>Every handler reads under the Diagnostics feature, whatever its model's id.</summary>
        public override FeatureDataHandlerBase GetDataHandler(FeatureViewModel viewModel, IFeatures feature = null, PrivilegesData privileges = null)
        {
            return new DiagnosticsDataHandler((DiagnosticsViewModel)viewModel);
        }

        public override FeatureScript GetScript(string scriptId, ICommunicationManager commManager, object additionalData = null)
        {
            return new DiagnosticsScript(commManager, CancellationToken);
        }

        public override void InitializeViewModel(IDeviceProperties deviceProperties, FeatureViewModel viewModel, NetworkNode node = null)
        {
        }
    }

    internal class DiagnosticsDataHandler : FeatureDataHandlerBase
    {
        public DiagnosticsDataHandler(DiagnosticsViewModel viewModel) : base(viewModel, FeatureSet.Diagnostics)
        {
        }

        public override void ReadConfiguration()
        {
            var script = (DiagnosticsScript)Script;
            ExecuteReadWriteFunction(() => script.RequestDiagnostics(ReadNode), DiagnosticsScript.StepName);
        }

        public override void HandleFeatureDataReceived(string featureName)
        {
            DataTable data = Script.GetData(featureName);
            if (data == null || data.Rows.Count == 0) return;

            byte[] bytes = (byte[])data.Rows[0][0];
            var model = (DiagnosticsViewModel)TempModel;
            ((TimeDiagnosticsValue)model.Values[0]).DriverValue = (uint)(bytes[0] << 24 | bytes[1] << 16 | bytes[2] << 8 | bytes[3]);
            ((SingleDiagnosticsValue)model.Values[1]).DriverValue = bytes[4] << 8 | bytes[5];
            ((SingleDiagnosticsValue)model.Values[2]).DriverValue = (sbyte)bytes[6];
            ((BitDiagnosticsValue)model.Values[3]).DriverValue = (bytes[7] & 0x01) != 0;
        }
    }

    internal class DiagnosticsScript : FeatureScript
    {
        public const string StepName = "Diagnostics";
        public const ushort DiagnosticsBank = 0xC811;

        public DiagnosticsScript(ICommunicationManager commManager, CancellationToken cancellationToken)
            : base(commManager, cancellationToken)
        {
            var table = new DataTable(StepName);
            table.Columns.Add(StepName, typeof(byte[]));
            FeatureData.Add(StepName, table);
        }

        public override List<ushort> UsedMemoryBanks()
        {
            return new List<ushort> { DiagnosticsBank };
        }

        public void RequestDiagnostics(NetworkNode node)
        {
            FeatureData[StepName].Clear();
            QueueAction(() => ReadMemoryBank(DiagnosticsBank, 0x04, 0x08, m => FeatureData[StepName].Rows.Add(new object[] { m.Data }), node),
                StepName, ReadWriteStatus.Read, node);
        }
    }
}
