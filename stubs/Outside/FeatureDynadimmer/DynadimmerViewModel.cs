// Stand-in for the outside plugin view model FeatureDynadimmer.DynadimmerViewModel (and its data
// class): the Dynadimmer's time-based switch and how its times are kept (fixed or reference based).
using FeatureGenerics.ViewModel;
using Utility;

namespace FeatureDynadimmer
{
    public enum DynadimTimeBased
    {
        Fixed,
        ReferenceBased,
    }

    public class DynadimmerViewModelData : FeatureViewModel
    {
        public DynadimmerViewModelData(int featureVersion)
            : base(FeatureSet.Dynadim.FeatureId, FeatureSet.Dynadim.LongName, featureVersion)
        {
            InitializeParameterDictionary();
        }

        public Parameter<bool> TimeBased => (Parameter<bool>)Parameters[nameof(TimeBased)];

        public DynadimTimeBased TimeBasedType
        {
            get => ((Parameter<DynadimTimeBased>)Parameters[nameof(TimeBasedType)]).Value;
            set => ((Parameter<DynadimTimeBased>)Parameters[nameof(TimeBasedType)]).Value = value;
        }

        public override void InitializeParameterDictionary()
        {
            Parameters[nameof(TimeBased)] = new Parameter<bool>(nameof(TimeBased), nameof(TimeBased));
            Parameters[nameof(TimeBasedType)] = new Parameter<DynadimTimeBased>(nameof(TimeBasedType), nameof(TimeBasedType));
        }
    }

    public class DynadimmerViewModel : DynadimmerViewModelData
    {
        public DynadimmerViewModel(int featureVersion)
            : base(featureVersion)
        {
        }
    }
}
