// Stand-in plugin of FeatureEmergency: builds its view model and keeps its values in memory bank
// 0xC902 of the stand-in device (enabled flag at address 0, then the parameters).
using FeatureGenerics.ViewModel;
using FeatureEmergency;
using Utility;

namespace FeaturePlugins
{
    public class EmergencyPlugin : MemoryBankPlugin
    {
        public override string FeatureId => FeatureSet.Emergency.FeatureId;

        public override FeatureViewModel GetViewModel(int featureVersion, string featureId = null, string readableName = null, object additionalData = null)
        {
            return new EmergencyViewModelData(featureVersion);
        }

        protected override MemoryBankLayout GetLayout(int featureVersion)
        {
            return new MemoryBankLayout()
                .EnabledAt(0xC902, 0)
                .Field("EmergencyLevel", 0xC902, 1, 1);
        }
    }
}
