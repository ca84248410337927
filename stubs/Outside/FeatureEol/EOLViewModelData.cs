// Stand-in for the outside FeatureEol view model (end of life indication): the activation time.
using FeatureGenerics.ViewModel;
using Utility;

namespace FeatureEol
{
    public class EOLViewModelData : FeatureViewModel
    {
        public EOLViewModelData(int featureVersion)
            : base(FeatureSet.Eol.FeatureId, FeatureSet.Eol.LongName, featureVersion)
        {
            InitializeParameterDictionary();
        }

        /// <summary>Working hours (in thousands) after which the end of life is signalled.</summary>
        public Parameter<int> EOLValue => (Parameter<int>)Parameters["EOLValue"];

        public override void InitializeParameterDictionary()
        {
            Parameters["EOLValue"] = new Parameter<int>("EOLValue", "Activation time") { Min = 0, Max = 255, Unit = "kh" };
        }
    }
}
