// Stand-in for the outside ALO-min feature plugin (FeatureAloMin): the view model is
// AloMinViewModel; the enabled flag and the lowest ALO level sit in memory bank
// AloMinPlugin.MemoryBank of the communication stand-in (byte 0: enabled, byte 1: level in percent).
using FeatureGenerics.ViewModel;
using FeaturePlugins;
using Utility;

namespace FeatureAloMin
{
    public class AloMinPlugin : MemoryBankPlugin
    {
        public const ushort MemoryBank = 0xC912;

        public override string FeatureId => FeatureSet.AloMin.FeatureId;

        public override FeatureViewModel GetViewModel(int featureVersion, string featureId = null, string readableName = null, object additionalData = null)
        {
            return new AloMinViewModel(featureVersion);
        }

        protected override MemoryBankLayout GetLayout(int featureVersion)
        {
            return new MemoryBankLayout().EnabledAt(MemoryBank, 0x00).Field(nameof(AloMinViewModelData.AloMinValue), MemoryBank, 0x01, 1);
        }
    }
}
