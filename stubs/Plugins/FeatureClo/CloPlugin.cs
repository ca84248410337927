// Stand-in plugin of FeatureClo (CLO): builds its view model; only its enabled flag is kept in
// memory bank 0xC909 of the stand-in device (the schedule is not read or written by any job).
using FeatureClo;
using FeatureGenerics.ViewModel;
using Utility;

namespace FeaturePlugins
{
    public class CloPlugin : MemoryBankPlugin
    {
        public override string FeatureId => FeatureSet.Clo.FeatureId;

        public override FeatureViewModel GetViewModel(int featureVersion, string featureId = null, string readableName = null, object additionalData = null)
        {
            return new CLOViewModel(featureVersion);
        }

        protected override MemoryBankLayout GetLayout(int featureVersion)
        {
            return new MemoryBankLayout().EnabledAt(0xC909, 0);
        }
    }
}
