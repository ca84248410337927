// Stand-in plugin of FeatureOccupancyDaylight: builds its view model and keeps its values in memory
// bank 0xC921 of the stand-in device (enabled flag at address 0, background and eco level at 1, 2).
using FeatureGenerics.ViewModel;
using FeatureOccupancyDaylight;
using Utility;

namespace FeaturePlugins
{
    public class OccupancyDaylightPlugin : MemoryBankPlugin
    {
        public override string FeatureId => FeatureSet.OccupancyDaylight.FeatureId;

        public override FeatureViewModel GetViewModel(int featureVersion, string featureId = null, string readableName = null, object additionalData = null)
        {
            return new OccupancyDaylightViewModel(featureVersion);
        }

        protected override MemoryBankLayout GetLayout(int featureVersion)
        {
            return new MemoryBankLayout()
                .EnabledAt(0xC921, 0)
                .Field(nameof(OccupancyDaylightViewModel.BackgroundLightLevel), 0xC921, 1, 1)
                .Field(nameof(OccupancyDaylightViewModel.EcoLevel), 0xC921, 2, 1);
        }
    }
}
