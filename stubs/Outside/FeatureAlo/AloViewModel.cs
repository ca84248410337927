// Stand-in for the outside plugin view model FeatureAlo.AloViewModel (and its data class): the
// ALO (adjustable light output) level of a device, in percent.
using FeatureGenerics.ViewModel;
using Utility;

namespace FeatureAlo
{
    public class AloViewModelData : FeatureViewModel
    {
        public AloViewModelData(int featureVersion)
            : base(FeatureSet.Alo.FeatureId, FeatureSet.Alo.LongName, featureVersion)
        {
            InitializeParameterDictionary();
        }

        public Parameter<int> AloValue => (Parameter<int>)Parameters[nameof(AloValue)];

        public override void InitializeParameterDictionary()
        {
            Parameters[nameof(AloValue)] = new Parameter<int>(nameof(AloValue), nameof(AloValue)) { Min = 0, Max = 100, Unit = "%" };
        }
    }

    public class AloViewModel : AloViewModelData
    {
        public AloViewModel(int featureVersion)
            : base(featureVersion)
        {
        }
    }
}
