// Stand-in for the outside FeatureCodedLightPwm view model: the coded-light PWM calibration of a
// driver (calibrated LED current, reference voltage, the average duty cycle of each dim level
// 10..100 % and, per dim level, the offsets from each of five starting levels to each of five
// target levels). Values are limited to their ranges by Validate.
using System.Collections.Generic;
using System.Linq;
using FeatureGenerics.ViewModel;

namespace FeatureCodedLightPwm
{
    public abstract class CodedLightPwmViewModel : FeatureViewModel
    {
        protected CodedLightPwmViewModel(int featureVersion)
            : base("CodedLightPwm", "CodedLightPwm", featureVersion)
        {
        }
    }

    public class CodedLightPwmViewModelData : CodedLightPwmViewModel
    {
        /// <summary>The starting levels, each holding the offsets to the five target levels.</summary>
        public const int OffsetCount = 5;

        public CodedLightPwmViewModelData(int featureVersion = 1)
            : base(featureVersion)
        {
            InitializeParameterDictionary();
        }

        public Parameter<int> CalibratedLedCurrent => (Parameter<int>)Parameters[nameof(CalibratedLedCurrent)];
        public Parameter<double> ReferenceVoltage => (Parameter<double>)Parameters[nameof(ReferenceVoltage)];

        public Parameter<double> DutyCycle10Percent => DutyCycle(10);
        public Parameter<double> DutyCycle20Percent => DutyCycle(20);
        public Parameter<double> DutyCycle30Percent => DutyCycle(30);
        public Parameter<double> DutyCycle40Percent => DutyCycle(40);
        public Parameter<double> DutyCycle50Percent => DutyCycle(50);
        public Parameter<double> DutyCycle60Percent => DutyCycle(60);
        public Parameter<double> DutyCycle70Percent => DutyCycle(70);
        public Parameter<double> DutyCycle80Percent => DutyCycle(80);
        public Parameter<double> DutyCycle90Percent => DutyCycle(90);
        public Parameter<double> DutyCycle100Percent => DutyCycle(100);

        public ContainerParameter<Offset> Offset10Percent => Offsets(10);
        public ContainerParameter<Offset> Offset20Percent => Offsets(20);
        public ContainerParameter<Offset> Offset30Percent => Offsets(30);
        public ContainerParameter<Offset> Offset40Percent => Offsets(40);
        public ContainerParameter<Offset> Offset50Percent => Offsets(50);
        public ContainerParameter<Offset> Offset60Percent => Offsets(60);
        public ContainerParameter<Offset> Offset70Percent => Offsets(70);
        public ContainerParameter<Offset> Offset80Percent => Offsets(80);
        public ContainerParameter<Offset> Offset90Percent => Offsets(90);
        public ContainerParameter<Offset> Offset100Percent => Offsets(100);

        public override void InitializeParameterDictionary()
        {
            Parameters = new Dictionary<string, Parameter>();
            Add(new Parameter<int>(nameof(CalibratedLedCurrent), nameof(CalibratedLedCurrent)) { Min = 0, Max = 5000, Unit = "mA" });
            Add(new Parameter<double>(nameof(ReferenceVoltage), nameof(ReferenceVoltage)) { Min = 0, Max = 60, Unit = "V" });
            for (int percent = 10; percent <= 100; percent += 10)
            {
                Add(new Parameter<double>(DutyCycleKey(percent), DutyCycleKey(percent)) { Min = 0, Max = 100, Unit = "%" });
                var offsets = new ContainerParameter<Offset>(OffsetKey(percent), OffsetKey(percent));
                offsets.Parameters.AddRange(Enumerable.Range(0, OffsetCount).Select(i => new Offset(OffsetKey(percent) + "." + i)));
                Add(offsets);
            }
        }

        private void Add(Parameter parameter)
        {
            Parameters.Add(parameter.Key, parameter);
        }

        private Parameter<double> DutyCycle(int percent) => (Parameter<double>)Parameters[DutyCycleKey(percent)];

        private ContainerParameter<Offset> Offsets(int percent) => (ContainerParameter<Offset>)Parameters[OffsetKey(percent)];

        private static string DutyCycleKey(int percent) => "DutyCycle" + percent + "Percent";

        private static string OffsetKey(int percent) => "Offset" + percent + "Percent";
    }

    /// <summary>The PWM offsets from one starting level to the target levels -1, -1/2, 0, +1/2 and +1.</summary>
    public class Offset : Parameter
    {
        private Dictionary<string, Parameter<int>> _values;

        public Offset(string key)
            : base(key, key)
        {
            _values = new[] { nameof(MinusOne), nameof(MinusH), nameof(Zero), nameof(PlusH), nameof(PlusOne) }
                .ToDictionary(n => n, n => new Parameter<int>(n, n) { Min = -128, Max = 127 });
        }

        public Parameter<int> MinusOne => _values[nameof(MinusOne)];
        public Parameter<int> MinusH => _values[nameof(MinusH)];
        public Parameter<int> Zero => _values[nameof(Zero)];
        public Parameter<int> PlusH => _values[nameof(PlusH)];
        public Parameter<int> PlusOne => _values[nameof(PlusOne)];

        public override bool IsValid => base.IsValid && _values.Values.All(v => v.IsValid);

        public override string ValueText => string.Join(",", _values.Values.Select(v => v.ValueText));

        public override void Validate()
        {
            base.Validate();
            foreach (Parameter<int> value in _values.Values) value.Validate();
        }

        public override void CopyFrom(Parameter other)
        {
            if (other is Offset offset)
            {
                foreach (KeyValuePair<string, Parameter<int>> value in offset._values) _values[value.Key].CopyFrom(value.Value);
            }
            base.CopyFrom(other);
        }

        public override bool ValueEquals(Parameter other)
        {
            return other is Offset offset && _values.All(v => v.Value.ValueEquals(offset._values[v.Key]));
        }

        public override Parameter Clone()
        {
            var clone = (Offset)base.Clone();
            clone._values = _values.ToDictionary(v => v.Key, v => (Parameter<int>)v.Value.Clone());
            return clone;
        }
    }
}
