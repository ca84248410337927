// Stand-in plugin of FeatureCorridor: builds its view model and keeps its values in memory bank
// 0xC901 of the stand-in device (enabled flag at address 0, then the parameters).
using FeatureGenerics.ViewModel;
using FeatureCorridor;
using Utility;

namespace FeaturePlugins
{
    public class CorridorPlugin : MemoryBankPlugin
    {
        public override string FeatureId => FeatureSet.CorridorMode.FeatureId;

        public override FeatureViewModel GetViewModel(int featureVersion, string featureId = null, string readableName = null, object additionalData = null)
        {
            return new CorridorViewModelData(featureVersion);
        }

        protected override MemoryBankLayout GetLayout(int featureVersion)
        {
            return new MemoryBankLayout()
                .EnabledAt(0xC901, 0)
                .Field("NormalLevel", 0xC901, 1, 1)
                .Field("BackGroundLevel", 0xC901, 2, 1)
                .Field("FadeDelayTime", 0xC901, 3, 2)
                .Field("FadeTime", 0xC901, 5, 2)
                .Field("ProlongTime", 0xC901, 7, 2)
                .Field("ActivationTime", 0xC901, 9, 2);
        }
    }
}
