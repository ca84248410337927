// Stand-in for the outside FeatureTouchAndDim view model: the power-on level, whether the last known
// level is used instead, and (from version 2) whether the toggle limits are ignored.
using FeatureGenerics.ViewModel;
using Utility;

namespace FeatureTouchAndDim
{
    public class TouchAndDimViewModelData : FeatureViewModel
    {
        public TouchAndDimViewModelData(int featureVersion)
            : base(FeatureSet.TouchAndDim.FeatureId, FeatureSet.TouchAndDim.LongName, featureVersion)
        {
            InitializeParameterDictionary();
        }

        public Parameter<bool> UseLastKnownLevel => (Parameter<bool>)Parameters["UseLastKnownLevel"];
        public Parameter<int> BrownOutLevel => (Parameter<int>)Parameters["BrownOutLevel"];
        public Parameter<bool> IgnoreToggleLimits => (Parameter<bool>)Parameters["IgnoreToggleLimits"];

        /// <summary>Shows the ignore-toggle-limits option.</summary>
        public bool HasIgnoreToggleLimits
        {
            get { return IgnoreToggleLimits.Visible; }
            set { IgnoreToggleLimits.Visible = value; }
        }

        public override void InitializeParameterDictionary()
        {
            Parameters["UseLastKnownLevel"] = new Parameter<bool>("UseLastKnownLevel", "Use last known level");
            Parameters["BrownOutLevel"] = new Parameter<int>("BrownOutLevel", "Power on level") { Min = 0, Max = 100, Unit = "%" };
            Parameters["IgnoreToggleLimits"] = new Parameter<bool>("IgnoreToggleLimits", "Ignore toggle limits");
        }
    }
}
