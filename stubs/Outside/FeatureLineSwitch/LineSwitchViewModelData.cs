// Stand-in for the outside FeatureLineSwitch view model: the high and low voltage levels, the fade
// on / fade off times and the switch-off delay.
using FeatureGenerics.ViewModel;
using Utility;

namespace FeatureLineSwitch
{
    public class LineSwitchViewModelData : FeatureViewModel
    {
        public LineSwitchViewModelData(int featureVersion)
            : base(FeatureSet.LineSwitch.FeatureId, FeatureSet.LineSwitch.LongName, featureVersion)
        {
            InitializeParameterDictionary();
        }

        public Parameter<int> HighVoltageLevel => (Parameter<int>)Parameters["HighVoltageLevel"];
        public Parameter<int> LowVoltageLevel => (Parameter<int>)Parameters["LowVoltageLevel"];
        public Parameter<int> FadeOnTime => (Parameter<int>)Parameters["FadeOnTime"];
        public Parameter<int> SwitchOffDelayTime => (Parameter<int>)Parameters["SwitchOffDelayTime"];
        public Parameter<int> FadeOffTime => (Parameter<int>)Parameters["FadeOffTime"];

        public override void InitializeParameterDictionary()
        {
            Parameters["HighVoltageLevel"] = new Parameter<int>("HighVoltageLevel", "High voltage level") { Min = 0, Max = 100, Unit = "%" };
            Parameters["LowVoltageLevel"] = new Parameter<int>("LowVoltageLevel", "Low voltage level") { Min = 0, Max = 100, Unit = "%" };
            Parameters["FadeOnTime"] = new Parameter<int>("FadeOnTime", "Fade on time") { Min = 0, Max = 255, Unit = "s" };
            Parameters["SwitchOffDelayTime"] = new Parameter<int>("SwitchOffDelayTime", "Switch off delay time") { Min = 0, Max = 255, Unit = "s" };
            Parameters["FadeOffTime"] = new Parameter<int>("FadeOffTime", "Fade off time") { Min = 0, Max = 255, Unit = "s" };
        }
    }
}
