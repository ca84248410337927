// Stand-in for the outside ALO feature plugin (FeatureAlo): the view model is AloViewModel; the
// enabled flag and the ALO level sit in memory bank AloPlugin.MemoryBank of the communication
// stand-in (byte 0: enabled, byte 1: level in percent).
using FeatureGenerics.ViewModel;
using FeaturePlugins;
using Utility;

namespace FeatureAlo
{
    public class AloPlugin : MemoryBankPlugin
    {
        public const ushort MemoryBank = 0xC911;

        public override string FeatureId => FeatureSet.Alo.FeatureId;

        public override FeatureViewModel GetViewModel(int featureVersion, string featureId = null, string readableName = null, object additionalData = null)
        {
            return new AloViewModel(featureVersion);
        }

        protected override MemoryBankLayout GetLayout(int featureVersion)
        {
            return new MemoryBankLayout().EnabledAt(MemoryBank, 0x00).Field(nameof(AloViewModelData.AloValue), MemoryBank, 0x01, 1);
        }
    }
}
