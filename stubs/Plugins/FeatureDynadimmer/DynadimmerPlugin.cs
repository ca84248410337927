// Stand-in plugin of FeatureDynadimmer: builds its view model and keeps its values in memory bank
// 0xC924 of the stand-in device (enabled flag at address 0, time based at 1, its type at 2).
using FeatureDynadimmer;
using FeatureGenerics.ViewModel;
using Utility;

namespace FeaturePlugins
{
    public class DynadimmerPlugin : MemoryBankPlugin
    {
        public override string FeatureId => FeatureSet.Dynadim.FeatureId;

        public override FeatureViewModel GetViewModel(int featureVersion, string featureId = null, string readableName = null, object additionalData = null)
        {
            return new DynadimmerViewModel(featureVersion);
        }

        protected override MemoryBankLayout GetLayout(int featureVersion)
        {
            return new MemoryBankLayout()
                .EnabledAt(0xC924, 0)
                .Field(nameof(DynadimmerViewModelData.TimeBased), 0xC924, 1, 1)
                .Field(nameof(DynadimmerViewModelData.TimeBasedType), 0xC924, 2, 1);
        }
    }
}
