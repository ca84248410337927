// Stand-in for the outside plugin view model FeatureAoc.AocViewModel (and its data class): the AOC
// (adjustable output current) of a device, in mA, and how it is enabled.
using FeatureGenerics.ViewModel;
using Utility;

namespace FeatureAoc
{
    public class AocViewModelData : FeatureViewModel
    {
        public enum AocEnablingMode
        {
            Internal,
            External,
        }

        public AocViewModelData(int featureVersion)
            : base(FeatureSet.Aoc.FeatureId, FeatureSet.Aoc.LongName, featureVersion)
        {
            InitializeParameterDictionary();
        }

        public Parameter<int> AocValue => (Parameter<int>)Parameters[FeatureSet.Aoc.Value];

        public AocEnablingMode EnablingMode
        {
            get => ((Parameter<AocEnablingMode>)Parameters[nameof(EnablingMode)]).Value;
            set => ((Parameter<AocEnablingMode>)Parameters[nameof(EnablingMode)]).Value = value;
        }

        public override void InitializeParameterDictionary()
        {
            Parameters[FeatureSet.Aoc.Value] = new Parameter<int>(FeatureSet.Aoc.Value, nameof(AocValue)) { Min = 0, Max = 2000, Unit = "mA" };
            Parameters[nameof(EnablingMode)] = new Parameter<AocEnablingMode>(nameof(EnablingMode), nameof(EnablingMode));
        }
    }

    public class AocViewModel : AocViewModelData
    {
        public AocViewModel(int featureVersion)
            : base(featureVersion)
        {
        }
    }
}
