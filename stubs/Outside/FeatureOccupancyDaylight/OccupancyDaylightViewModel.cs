// Stand-in for the outside plugin view model FeatureOccupancyDaylight.OccupancyDaylightViewModel:
// the background and eco light levels (percent) of occupancy/daylight control.
using FeatureGenerics.ViewModel;
using Utility;

namespace FeatureOccupancyDaylight
{
    public class OccupancyDaylightViewModel : FeatureViewModel
    {
        public OccupancyDaylightViewModel(int featureVersion)
            : base(FeatureSet.OccupancyDaylight.FeatureId, FeatureSet.OccupancyDaylight.LongName, featureVersion)
        {
            InitializeParameterDictionary();
        }

        public Parameter<byte> BackgroundLightLevel => (Parameter<byte>)Parameters[nameof(BackgroundLightLevel)];

        public Parameter<byte> EcoLevel => (Parameter<byte>)Parameters[nameof(EcoLevel)];

        public override void InitializeParameterDictionary()
        {
            Parameters[nameof(BackgroundLightLevel)] = new Parameter<byte>(nameof(BackgroundLightLevel), nameof(BackgroundLightLevel)) { Min = 0, Max = 100, Unit = "%" };
            Parameters[nameof(EcoLevel)] = new Parameter<byte>(nameof(EcoLevel), nameof(EcoLevel)) { Min = 0, Max = 100, Unit = "%" };
        }
    }
}
