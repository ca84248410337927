// Stand-in for the outside FeatureMtpIndoor view model (module temperature protection, indoor): the
// available resistance options (the configured-view-model converter names the first one after the
// chosen sensor), the NTC beta and resistance values, the light-engine switch and the derating
// schedule (resistance at start and stop of dimming, and the dim level at stop, which the device
// properties may limit from below).
using System.Collections.Generic;
using FeatureGenerics.ViewModel;
using Utility;

namespace FeatureMtpIndoor
{
    public class MTPIndoorViewModelData : FeatureViewModel
    {
        public MTPIndoorViewModelData(int featureVersion)
            : base(FeatureSet.MtpIndoor.FeatureId, FeatureSet.MtpIndoor.LongName, featureVersion)
        {
            InitializeParameterDictionary();
        }

        /// <summary>The names of the sensor options.</summary>
        public static class NtcOptions
        {
            public const string Ntc100K = "NTC 100k";
            public const string R100 = "100R";
            public const string RResistorMode = "R resistor mode";
            public const string ResistorMode = "Resistor mode";
        }

        /// <summary>The sensor options offered; each option's Name is one of NtcOptions.</summary>
        public List<Parameter<string>> AvailableResistances => ((ContainerParameter<Parameter<string>>)Parameters["AvailableResistances"]).Parameters;

        public Parameter<bool> LightEnginesEnabled => (Parameter<bool>)Parameters["LightEnginesEnabled"];
        public Parameter<int> BetaValue => (Parameter<int>)Parameters["BetaValue"];
        public Parameter<int> ResistanceValue => (Parameter<int>)Parameters["ResistanceValue"];

        public MtpIndoorSchedule Schedule => new MtpIndoorSchedule(this);

        public override void InitializeParameterDictionary()
        {
            var options = new ContainerParameter<Parameter<string>>("AvailableResistances", "Available resistances");
            foreach (string option in new[] { NtcOptions.Ntc100K, NtcOptions.R100, NtcOptions.RResistorMode, NtcOptions.ResistorMode })
                options.Parameters.Add(new Parameter<string>(option, option, option));
            Parameters["AvailableResistances"] = options;
            Parameters["LightEnginesEnabled"] = new Parameter<bool>("LightEnginesEnabled", "Light engines");
            Parameters["BetaValue"] = new Parameter<int>("BetaValue", "NTC beta", 4000) { Min = 1000, Max = 10000, Unit = "K" };
            Parameters["ResistanceValue"] = new Parameter<int>("ResistanceValue", "NTC resistance", 100000) { Min = 100, Max = 1000000, Unit = "Ohm" };
            Parameters["RStartDim"] = new Parameter<int>("RStartDim", "Resistance at start of dimming") { Min = 0, Max = 1000000, Unit = "Ohm" };
            Parameters["RStopDim"] = new Parameter<int>("RStopDim", "Resistance at stop of dimming") { Min = 0, Max = 1000000, Unit = "Ohm" };
            Parameters["DimLevel"] = new Parameter<int>("DimLevel", "Dim level") { Min = 0, Max = 100, Unit = "%" };
        }
    }

    /// <summary>The derating schedule of an MTP indoor model (its parameters live in the model).</summary>
    public class MtpIndoorSchedule
    {
        private readonly MTPIndoorViewModelData _model;

        public MtpIndoorSchedule(MTPIndoorViewModelData model)
        {
            _model = model;
        }

        public Parameter<int> RStartDim => (Parameter<int>)_model.Parameters["RStartDim"];
        public Parameter<int> RStopDim => (Parameter<int>)_model.Parameters["RStopDim"];
        public Parameter<int> DimLevel => (Parameter<int>)_model.Parameters["DimLevel"];
    }
}
