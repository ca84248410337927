// Stand-in for the outside FeatureCorridor view model (corridor mode): normal and background levels
// (DALI arc power), delay, fade, prolong and activation times, and an infinite prolong time.
using FeatureGenerics.ViewModel;
using Utility;

namespace FeatureCorridor
{
    public class CorridorViewModelData : FeatureViewModel
    {
        public CorridorViewModelData(int featureVersion)
            : base(FeatureSet.CorridorMode.FeatureId, FeatureSet.CorridorMode.LongName, featureVersion)
        {
            InitializeParameterDictionary();
        }

        public Parameter<int> NormalLevel => (Parameter<int>)Parameters["NormalLevel"];
        public Parameter<int> BackGroundLevel => (Parameter<int>)Parameters["BackGroundLevel"];
        public Parameter<int> FadeDelayTime => (Parameter<int>)Parameters["FadeDelayTime"];
        public Parameter<int> FadeTime => (Parameter<int>)Parameters["FadeTime"];
        public Parameter<int> ProlongTime => (Parameter<int>)Parameters["ProlongTime"];
        public Parameter<int> ActivationTime => (Parameter<int>)Parameters["ActivationTime"];

        /// <summary>True when the level stays up without end after the presence signal.</summary>
        public bool ProlongTimeInfinite { get; set; }

        public override void InitializeParameterDictionary()
        {
            Parameters["NormalLevel"] = new Parameter<int>("NormalLevel", "Normal level") { Min = 0, Max = 254 };
            Parameters["BackGroundLevel"] = new Parameter<int>("BackGroundLevel", "Background level") { Min = 0, Max = 254 };
            Parameters["FadeDelayTime"] = new Parameter<int>("FadeDelayTime", "Delay time") { Min = 0, Max = 3600, Unit = "s" };
            Parameters["FadeTime"] = new Parameter<int>("FadeTime", "Fade time") { Min = 0, Max = 3600, Unit = "s" };
            Parameters["ProlongTime"] = new Parameter<int>("ProlongTime", "Prolong time") { Min = 0, Max = 3600, Unit = "s" };
            Parameters["ActivationTime"] = new Parameter<int>("ActivationTime", "Activation time") { Min = 0, Max = 3600, Unit = "s" };
        }
    }
}
