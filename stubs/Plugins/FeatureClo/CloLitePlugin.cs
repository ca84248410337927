// Stand-in plugin of FeatureClo: builds its view model and keeps its values in memory bank
// 0xC90A of the stand-in device (enabled flag at address 0, then the parameters).
using FeatureGenerics.ViewModel;
using FeatureClo;
using Utility;

namespace FeaturePlugins
{
    public class CloLitePlugin : MemoryBankPlugin
    {
        public override string FeatureId => FeatureSet.CloLite.FeatureId;

        public override FeatureViewModel GetViewModel(int featureVersion, string featureId = null, string readableName = null, object additionalData = null)
        {
            return new CloLiteViewModelData(featureVersion);
        }

        protected override MemoryBankLayout GetLayout(int featureVersion)
        {
            return new MemoryBankLayout()
                .EnabledAt(0xC90A, 0)
                .Field("MaximumWorkingHours", 0xC90A, 1, 4)
                .Field("InitialPowerLevel", 0xC90A, 5, 1);
        }
    }
}
