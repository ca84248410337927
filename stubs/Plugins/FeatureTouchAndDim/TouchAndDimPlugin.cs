// Stand-in plugin of FeatureTouchAndDim: builds its view model and keeps its values in memory bank
// 0xC906 of the stand-in device (enabled flag at address 0, then the parameters).
using FeatureGenerics.ViewModel;
using FeatureTouchAndDim;
using Utility;

namespace FeaturePlugins
{
    public class TouchAndDimPlugin : MemoryBankPlugin
    {
        public override string FeatureId => FeatureSet.TouchAndDim.FeatureId;

        public override FeatureViewModel GetViewModel(int featureVersion, string featureId = null, string readableName = null, object additionalData = null)
        {
            return new TouchAndDimViewModelData(featureVersion);
        }

        protected override MemoryBankLayout GetLayout(int featureVersion)
        {
            return new MemoryBankLayout()
                .EnabledAt(0xC906, 0)
                .Field("UseLastKnownLevel", 0xC906, 1, 1)
                .Field("BrownOutLevel", 0xC906, 2, 1)
                .Field("IgnoreToggleLimits", 0xC906, 3, 1);
        }
    }
}
