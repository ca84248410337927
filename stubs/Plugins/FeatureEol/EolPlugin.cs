// Stand-in plugin of FeatureEol: builds its view model and keeps its values in memory bank
// 0xC903 of the stand-in device (enabled flag at address 0, then the parameters).
using FeatureGenerics.ViewModel;
using FeatureEol;
using Utility;

namespace FeaturePlugins
{
    public class EolPlugin : MemoryBankPlugin
    {
        public override string FeatureId => FeatureSet.Eol.FeatureId;

        public override FeatureViewModel GetViewModel(int featureVersion, string featureId = null, string readableName = null, object additionalData = null)
        {
            return new EOLViewModelData(featureVersion);
        }

        protected override MemoryBankLayout GetLayout(int featureVersion)
        {
            return new MemoryBankLayout()
                .EnabledAt(0xC903, 0)
                .Field("EOLValue", 0xC903, 1, 1);
        }
    }
}
