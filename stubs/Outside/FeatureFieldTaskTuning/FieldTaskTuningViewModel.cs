// Stand-in for the outside plugin view model FeatureFieldTaskTuning.FieldTaskTuningViewModel: the
// field task tuning level (percent).
using FeatureGenerics.ViewModel;
using Utility;

namespace FeatureFieldTaskTuning
{
    public class FieldTaskTuningViewModel : FeatureViewModel
    {
        public FieldTaskTuningViewModel(int featureVersion)
            : base(FeatureSet.FieldTaskTuning.FeatureId, FeatureSet.FieldTaskTuning.LongName, featureVersion)
        {
            InitializeParameterDictionary();
        }

        public Parameter<byte> FieldTaskTuningValue => (Parameter<byte>)Parameters[nameof(FieldTaskTuningValue)];

        public override void InitializeParameterDictionary()
        {
            Parameters[nameof(FieldTaskTuningValue)] = new Parameter<byte>(nameof(FieldTaskTuningValue), nameof(FieldTaskTuningValue)) { Min = 0, Max = 100, Unit = "%" };
        }
    }
}
