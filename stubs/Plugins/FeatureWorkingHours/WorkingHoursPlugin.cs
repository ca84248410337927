// Stand-in plugin of FeatureWorkingHours: builds its view model and keeps its values in memory bank
// 0xC907 of the stand-in device (enabled flag at address 0, then the parameters).
using FeatureGenerics.ViewModel;
using FeatureWorkingHours;
using Utility;

namespace FeaturePlugins
{
    public class WorkingHoursPlugin : MemoryBankPlugin
    {
        public override string FeatureId => FeatureSet.WorkingHours.FeatureId;

        public override FeatureViewModel GetViewModel(int featureVersion, string featureId = null, string readableName = null, object additionalData = null)
        {
            return new WorkingHoursViewModelData(featureVersion);
        }

        protected override MemoryBankLayout GetLayout(int featureVersion)
        {
            return new MemoryBankLayout()
                .EnabledAt(0xC907, 0)
                .Field("WorkingHours", 0xC907, 1, 4);
        }
    }
}
