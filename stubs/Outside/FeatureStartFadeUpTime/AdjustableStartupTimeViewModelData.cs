// Stand-in for the outside FeatureStartFadeUpTime view model (adjustable start-up time): the fade-up
// time at start.
using FeatureGenerics.ViewModel;
using Utility;

namespace FeatureStartFadeUpTime
{
    public class AdjustableStartupTimeViewModelData : FeatureViewModel
    {
        public AdjustableStartupTimeViewModelData(int featureVersion)
            : base(FeatureSet.StartUpFadeTime.FeatureId, FeatureSet.StartUpFadeTime.LongName, featureVersion)
        {
            InitializeParameterDictionary();
        }

        public Parameter<int> AstValue => (Parameter<int>)Parameters["AstValue"];

        public override void InitializeParameterDictionary()
        {
            Parameters["AstValue"] = new Parameter<int>("AstValue", "Fade-up time") { Min = 0, Max = 255, Unit = "s" };
        }
    }
}
