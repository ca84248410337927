// Stand-in plugin of FeatureFieldTaskTuning: builds its view model and keeps its values in memory
// bank 0xC922 of the stand-in device (enabled flag at address 0, the tuning level at 1).
using FeatureFieldTaskTuning;
using FeatureGenerics.ViewModel;
using Utility;

namespace FeaturePlugins
{
    public class FieldTaskTuningPlugin : MemoryBankPlugin
    {
        public override string FeatureId => FeatureSet.FieldTaskTuning.FeatureId;

        public override FeatureViewModel GetViewModel(int featureVersion, string featureId = null, string readableName = null, object additionalData = null)
        {
            return new FieldTaskTuningViewModel(featureVersion);
        }

        protected override MemoryBankLayout GetLayout(int featureVersion)
        {
            return new MemoryBankLayout()
                .EnabledAt(0xC922, 0)
                .Field(nameof(FieldTaskTuningViewModel.FieldTaskTuningValue), 0xC922, 1, 1);
        }
    }
}
