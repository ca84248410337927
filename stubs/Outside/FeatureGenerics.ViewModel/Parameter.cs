// Stand-in for the outside FeatureGenerics.ViewModel parameters: one value of a feature view model
// (Parameter, Parameter<T> with range validation, ContainerParameter<T> holding a list of
// parameters), its status and its change event. A parameter checks its limits itself whenever its
// value changes (so a stale status of an earlier rule goes with the old value). Its changes can be
// held back while a view model copies into it (raised once each when the copy is done), and a
// listening view model whose events are suspended takes them on its ResumeEvents.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace FeatureGenerics.ViewModel
{
    /// <summary>Valid and Warning count as valid; Information and Error mark a broken rule.</summary>
    public enum ParameterStatus
    {
        Valid = 0,
        Information,
        Warning,
        Error,
    }

    public class ParameterChangedEventArgs : EventArgs
    {
        /// <summary>The value changed.</summary>
        public const string Value = "Value";

        /// <summary>The status or status message changed (set by validation).</summary>
        public const string ValidAndCorrect = "ValidAndCorrect";

        /// <summary>The visibility changed.</summary>
        public const string Visible = "Visible";

        public ParameterChangedEventArgs(string propertyThatChanged)
        {
            PropertyThatChanged = propertyThatChanged;
        }

        public string PropertyThatChanged { get; }
    }

    public abstract class Parameter
    {
        private ParameterStatus _status;
        private string _statusMessage = string.Empty;
        private bool _visible = true;
        private List<string> _heldChanges;

        protected Parameter(string key, string name)
        {
            Key = key;
            Name = name;
        }

        public event EventHandler<ParameterChangedEventArgs> ParameterChanged;

        public string Key { get; }
        public string Name { get; set; }
        public string Unit { get; set; } = string.Empty;

        public ParameterStatus Status
        {
            get { return _status; }
            set
            {
                if (_status == value) return;
                _status = value;
                OnParameterChanged(ParameterChangedEventArgs.ValidAndCorrect);
            }
        }

        public string StatusMessage
        {
            get { return _statusMessage; }
            set
            {
                if (_statusMessage == value) return;
                _statusMessage = value;
                OnParameterChanged(ParameterChangedEventArgs.ValidAndCorrect);
            }
        }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                if (_visible == value) return;
                _visible = value;
                OnParameterChanged(ParameterChangedEventArgs.Visible);
            }
        }

        public virtual bool IsValid => Status == ParameterStatus.Valid || Status == ParameterStatus.Warning;

        /// <summary>The value as text (for export and logs).</summary>
        public abstract string ValueText { get; }

        /// <summary>The type of the value (null for a parameter without a single value).</summary>
        public virtual Type ValueType => null;

        /// <summary>The value as an object (for the data-handler and plugin bases).</summary>
        public virtual object ObjectValue
        {
            get { return null; }
            set { }
        }

        /// <summary>Sets the status back to valid and checks the value against its limits.</summary>
        public virtual void Validate()
        {
            Status = ParameterStatus.Valid;
            StatusMessage = string.Empty;
        }

        /// <summary>Copies value, limits, unit, status and visibility from another parameter of the same kind.</summary>
        public virtual void CopyFrom(Parameter other)
        {
            if (other == null) return;
            Unit = other.Unit;
            Visible = other.Visible;
            Status = other.Status;
            StatusMessage = other.StatusMessage;
        }

        /// <summary>True when the other parameter holds the same value.</summary>
        public abstract bool ValueEquals(Parameter other);

        /// <summary>A deep copy without subscribers.</summary>
        public virtual Parameter Clone()
        {
            Parameter clone = (Parameter)MemberwiseClone();
            clone.ParameterChanged = null;
            clone._heldChanges = null;
            return clone;
        }

        public virtual SerializedFeatureItemData Serialize()
        {
            return new SerializedFeatureItemData(Name, ValueText, Unit);
        }

        /// <summary>Holds the change events back until ReleaseChanges (while a view model copies into this parameter).</summary>
        internal void HoldChanges()
        {
            if (_heldChanges == null) _heldChanges = new List<string>();
        }

        /// <summary>Raises the changes held back since HoldChanges, once each.</summary>
        internal void ReleaseChanges()
        {
            List<string> heldChanges = _heldChanges;
            _heldChanges = null;
            if (heldChanges == null) return;
            foreach (string propertyThatChanged in heldChanges) OnParameterChanged(propertyThatChanged);
        }

        protected void OnParameterChanged(string propertyThatChanged)
        {
            if (_heldChanges != null)
            {
                if (!_heldChanges.Contains(propertyThatChanged)) _heldChanges.Add(propertyThatChanged);
                return;
            }
            var eventArgs = new ParameterChangedEventArgs(propertyThatChanged);
            foreach (EventHandler<ParameterChangedEventArgs> handler in ParameterChanged?.GetInvocationList() ?? new Delegate[0])
            {
                // A view model whose events are suspended takes the change on its ResumeEvents.
                if (handler.Target is FeatureViewModel model && model.HoldBackParameterChange(handler, this, eventArgs)) continue;
                handler(this, eventArgs);
            }
        }
    }

    public class Parameter<T> : Parameter
    {
        private T _value;
        private T _min;
        private T _max;
        private bool _hasMin;
        private bool _hasMax;

        public Parameter(string key, string name)
            : base(key, name)
        {
        }

        public Parameter(string key, string name, T value)
            : base(key, name)
        {
            _value = value;
        }

        public T Value
        {
            get { return _value; }
            set
            {
                if (EqualityComparer<T>.Default.Equals(_value, value)) return;
                _value = value;
                Validate();
                OnParameterChanged(ParameterChangedEventArgs.Value);
            }
        }

        public T Min
        {
            get { return _min; }
            set { _min = value; _hasMin = true; }
        }

        public T Max
        {
            get { return _max; }
            set { _max = value; _hasMax = true; }
        }

        public override string ValueText => Convert.ToString(_value, CultureInfo.InvariantCulture) ?? string.Empty;

        public override Type ValueType => typeof(T);

        public override object ObjectValue
        {
            get { return _value; }
            set { Value = (T)value; }
        }

        public override void Validate()
        {
            base.Validate();
            if (!(_value is IComparable)) return;
            Comparer<T> comparer = Comparer<T>.Default;
            if ((_hasMin && comparer.Compare(_value, _min) < 0) || (_hasMax && comparer.Compare(_value, _max) > 0))
            {
                Status = ParameterStatus.Error;
                StatusMessage = string.Format(CultureInfo.InvariantCulture, "{0} [{1}..{2}]",
                    FeatureGenericStrings.Validator_ValueOutOfRange, _hasMin ? (object)_min : string.Empty, _hasMax ? (object)_max : string.Empty);
            }
        }

        public override void CopyFrom(Parameter other)
        {
            if (other is Parameter<T> typed)
            {
                _min = typed._min;
                _max = typed._max;
                _hasMin = typed._hasMin;
                _hasMax = typed._hasMax;
                Value = typed.Value;
            }
            base.CopyFrom(other);
        }

        public override bool ValueEquals(Parameter other)
        {
            return other is Parameter<T> typed && EqualityComparer<T>.Default.Equals(_value, typed._value);
        }
    }

    /// <summary>A parameter that holds a list of parameters (e.g. a list of choices or entries).</summary>
    public class ContainerParameter<T> : Parameter where T : Parameter
    {
        public ContainerParameter(string key, string name)
            : base(key, name)
        {
        }

        public List<T> Parameters { get; private set; } = new List<T>();

        public override bool IsValid => base.IsValid && Parameters.All(p => p.IsValid);

        public override string ValueText => string.Join(";", Parameters.Select(p => p.ValueText));

        public override void Validate()
        {
            base.Validate();
            foreach (T parameter in Parameters) parameter.Validate();
        }

        public override void CopyFrom(Parameter other)
        {
            if (other is ContainerParameter<T> typed)
            {
                Parameters = typed.Parameters.Select(p => (T)p.Clone()).ToList();
                OnParameterChanged(ParameterChangedEventArgs.Value);
            }
            base.CopyFrom(other);
        }

        public override bool ValueEquals(Parameter other)
        {
            return other is ContainerParameter<T> typed && typed.Parameters.Count == Parameters.Count
                && Parameters.Zip(typed.Parameters, (a, b) => a.ValueEquals(b)).All(equal => equal);
        }

        public override Parameter Clone()
        {
            var clone = (ContainerParameter<T>)base.Clone();
            clone.Parameters = Parameters.Select(p => (T)p.Clone()).ToList();
            return clone;
        }

        public override SerializedFeatureItemData Serialize()
        {
            return new SerializedFeatureItemData(Name, string.Empty, Unit, Parameters.Select(p => p.Serialize()).ToList());
        }
    }
}
