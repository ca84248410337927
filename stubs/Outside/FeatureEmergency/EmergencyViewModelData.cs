// Stand-in for the outside FeatureEmergency view model (DC emergency): the emergency level, held
// either in percent or in DALI arc power, and whether dimming is allowed in emergency.
using FeatureGenerics.ViewModel;
using Utility;

namespace FeatureEmergency
{
    public class EmergencyViewModelData : FeatureViewModel
    {
        private bool _levelInArcPower;

        public EmergencyViewModelData(int featureVersion)
            : base(FeatureSet.Emergency.FeatureId, FeatureSet.Emergency.LongName, featureVersion)
        {
            InitializeParameterDictionary();
        }

        public Parameter<int> EmergencyLevel => (Parameter<int>)Parameters["EmergencyLevel"];

        public bool HasDimmingOption { get; set; }

        /// <summary>True: EmergencyLevel is an arc power level (0..254); false: a percentage (0..100).</summary>
        public bool LevelInArcPower
        {
            get { return _levelInArcPower; }
            set
            {
                _levelInArcPower = value;
                EmergencyLevel.Max = value ? 254 : 100;
            }
        }

        public override void InitializeParameterDictionary()
        {
            Parameters["EmergencyLevel"] = new Parameter<int>("EmergencyLevel", "Emergency level") { Min = 0, Max = 100 };
        }
    }
}
