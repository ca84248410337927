// Stand-in for the outside plugin view model FeatureMinDimLevel1To10V.MinDimLevel1To10VViewModel:
// the minimum dim level of the 1-10 V interface (percent) and whether dimming goes on to off.
// Parameter keys are the feature-file item names of the feature.
using System.Collections.Generic;
using FeatureGenerics.ViewModel;
using Utility;

namespace FeatureMinDimLevel1To10V
{
    public class MinDimLevel1To10VViewModel : FeatureViewModel
    {
        public MinDimLevel1To10VViewModel(int featureVersion)
            : base(FeatureSet.MinDimLevelOneToTenVolt.FeatureId, FeatureSet.MinDimLevelOneToTenVolt.LongName, featureVersion)
        {
            InitializeParameterDictionary();
        }

        public Parameter<int> LightLevel => (Parameter<int>)Parameters[FeatureSet.MinDimLevelOneToTenVolt.MinDimLevel];

        public override void InitializeParameterDictionary()
        {
            string level = FeatureSet.MinDimLevelOneToTenVolt.MinDimLevel;
            string dimToOff = FeatureSet.MinDimLevelOneToTenVolt.EnabledDimToOff;
            Parameters[level] = new Parameter<int>(level, level) { Min = 0, Max = 100, Unit = "%" };
            Parameters[dimToOff] = new Parameter<bool>(dimToOff, dimToOff);
            // The dimming curve, chosen by its key in AvailableCurves.
            Parameters["CurveSelection"] = new Parameter<int>("CurveSelection", "Curve") { Min = 0, Max = AvailableCurves.Count - 1 };
        }

        /// <summary>The dimming curves offered: selection value -> display name.</summary>
        public Dictionary<int, string> AvailableCurves { get; } = new Dictionary<int, string> { { 0, "Linear" }, { 1, "Logarithmic" } };

        public Parameter<int> CurveSelection => (Parameter<int>)Parameters["CurveSelection"];
    }
}
