// Stand-in plugin of FeatureStartFadeUpTime: builds its view model and keeps its values in memory bank
// 0xC905 of the stand-in device (enabled flag at address 0, then the parameters).
using FeatureGenerics.ViewModel;
using FeatureStartFadeUpTime;
using Utility;

namespace FeaturePlugins
{
    public class StartFadeUpTimePlugin : MemoryBankPlugin
    {
        public override string FeatureId => FeatureSet.StartUpFadeTime.FeatureId;

        public override FeatureViewModel GetViewModel(int featureVersion, string featureId = null, string readableName = null, object additionalData = null)
        {
            return new AdjustableStartupTimeViewModelData(featureVersion);
        }

        protected override MemoryBankLayout GetLayout(int featureVersion)
        {
            return new MemoryBankLayout()
                .EnabledAt(0xC905, 0)
                .Field("AstValue", 0xC905, 1, 1);
        }
    }
}
