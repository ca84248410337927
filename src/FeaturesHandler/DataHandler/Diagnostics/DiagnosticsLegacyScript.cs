using System.Collections.Generic;
using System.Data;
using CommLayer;
using CommLayerInterface;
using FeatureGenerics.Scripts;
using NetworkLayout;
using Utility;
using CancellationToken = Utility.Types.CancellationToken;

namespace FeaturesHandler.DataHandler.Diagnostics
{
    /// <summary>
    /// Reads the diagnostics block of a device that reports no diagnostics feature: eight bytes
    /// at 0x04 of bank 0xC810, kept as they came in one row of the Diagnostics table.
    /// </summary>
    internal class DiagnosticsLegacyScript : FeatureScript
    {
        private const ushort DIAGNOSTICS_MB = 0xC810;
        private const byte DIAGNOSTICS_ADDR = 0x04;
        private const byte DIAGNOSTICS_LENGTH = 0x08;

        internal DiagnosticsLegacyScript(ICommunicationManager commManager, CancellationToken cancellationToken)
            : base(commManager, cancellationToken)
        {
            var table = new DataTable(FeatureSet.Diagnostics.FeatureId);
            table.Columns.Add(FeatureSet.Diagnostics.FeatureId, typeof(byte[]));
            FeatureData.Add(FeatureSet.Diagnostics.FeatureId, table);
        }

        public override List<ushort> UsedMemoryBanks()
        {
            return new List<ushort> { DIAGNOSTICS_MB };
        }

        internal void RequestDiagnostics(NetworkNode node)
        {
            // Cleared first, so a failed read leaves no row of an earlier one.
            FeatureData[FeatureSet.Diagnostics.FeatureId].Clear();
            QueueAction(() => ReadMemoryBank(DIAGNOSTICS_MB, DIAGNOSTICS_ADDR, DIAGNOSTICS_LENGTH, OnDiagnosticsRead, node),
                FeatureSet.Diagnostics.FeatureId, ReadWriteStatus.Read, node);
        }

        private void OnDiagnosticsRead(CommunicationMessage message)
        {
            FeatureData[FeatureSet.Diagnostics.FeatureId].Rows.Add(new object[] { message.Data });
        }
    }
}
