// Stand-in for the outside plugin view model FeatureAloMin.AloMinViewModel (and its data class):
// the lowest ALO level a device accepts, in percent.
using FeatureGenerics.ViewModel;
using Utility;

namespace FeatureAloMin
{
    public class AloMinViewModelData : FeatureViewModel
    {
        public AloMinViewModelData(int featureVersion)
            : base(FeatureSet.AloMin.FeatureId, FeatureSet.AloMin.LongName, featureVersion)
        {
            InitializeParameterDictionary();
        }

        public Parameter<int> AloMinValue => (Parameter<int>)Parameters[nameof(AloMinValue)];

        public override void InitializeParameterDictionary()
        {
            Parameters[nameof(AloMinValue)] = new Parameter<int>(nameof(AloMinValue), nameof(AloMinValue)) { Min = 0, Max = 100, Unit = "%" };
        }
    }

    public class AloMinViewModel : AloMinViewModelData
    {
        public AloMinViewModel(int featureVersion)
            : base(featureVersion)
        {
        }
    }
}
