// Stand-in for the outside 1-10 V minimum dim level feature plugin (FeatureMinDimLevel1To10V): the
// view model is MinDimLevel1To10VViewModel; its values sit in memory bank
// MinDimLevel1To10VPlugin.MemoryBank of the communication stand-in (byte 0: enabled, byte 1: minimum
// dim level in percent, byte 2: dim to off).
using FeatureGenerics.ViewModel;
using FeaturePlugins;
using Utility;

namespace FeatureMinDimLevel1To10V
{
    public class MinDimLevel1To10VPlugin : MemoryBankPlugin
    {
        public const ushort MemoryBank = 0xC913;

        public override string FeatureId => FeatureSet.MinDimLevelOneToTenVolt.FeatureId;

        public override FeatureViewModel GetViewModel(int featureVersion, string featureId = null, string readableName = null, object additionalData = null)
        {
            return new MinDimLevel1To10VViewModel(featureVersion);
        }

        protected override MemoryBankLayout GetLayout(int featureVersion)
        {
            return new MemoryBankLayout().EnabledAt(MemoryBank, 0x00)
                .Field(FeatureSet.MinDimLevelOneToTenVolt.MinDimLevel, MemoryBank, 0x01, 1)
                .Field(FeatureSet.MinDimLevelOneToTenVolt.EnabledDimToOff, MemoryBank, 0x02, 1);
        }
    }
}
