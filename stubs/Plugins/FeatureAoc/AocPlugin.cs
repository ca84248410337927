// Stand-in plugin of FeatureAoc: builds its view model and keeps its values in memory bank 0xC920
// of the stand-in device (enabled flag at address 0, the AOC value in mA at 1..2, the enabling
// mode at 3).
using FeatureAoc;
using FeatureGenerics.ViewModel;
using Utility;

namespace FeaturePlugins
{
    public class AocPlugin : MemoryBankPlugin
    {
        public override string FeatureId => FeatureSet.Aoc.FeatureId;

        public override FeatureViewModel GetViewModel(int featureVersion, string featureId = null, string readableName = null, object additionalData = null)
        {
            return new AocViewModel(featureVersion);
        }

        protected override MemoryBankLayout GetLayout(int featureVersion)
        {
            return new MemoryBankLayout()
                .EnabledAt(0xC920, 0)
                .Field(FeatureSet.Aoc.Value, 0xC920, 1, 2)
                .Field(nameof(AocViewModelData.EnablingMode), 0xC920, 3, 1);
        }
    }
}
