// Stand-in for the outside FeatureGenerics.ViewModel.FeatureViewModel: the base of every feature
// view model. It holds the feature's id, name, version, extension, enabled state and parameters;
// validates them (parameter limits, then the model's own rule delegate), clones (deep), copies
// from another model, compares, serialises for export and raises change events. A copy takes over
// every value before its parameters report their changes, so a listener never sees a half-copied
// model. Suspended events, and the parameter changes a suspended model listens to, are held back
// and raised once on ResumeEvents. Events are raised synchronously.
using System;
using System.Collections.Generic;
using System.Linq;

namespace FeatureGenerics.ViewModel
{
    public class FeatureViewModel : ICloneable
    {
        private int _suspendCount;
        private bool _changedWhileSuspended;
        private bool _replacedWhileSuspended;
        private bool _subscribed;
        private Dictionary<EventHandler<ParameterChangedEventArgs>, KeyValuePair<Parameter, ParameterChangedEventArgs>> _heldParameterChanges;

        public FeatureViewModel(string featureId, string readableName, int featureVersion = 1, int? featureIdExtension = null)
        {
            FeatureId = featureId;
            ReadableName = readableName;
            FeatureVersion = featureVersion;
            FeatureIdExtension = featureIdExtension;
            HasEnabled = true;
        }

        /// <summary>Raised when the model changed (a parameter value, or InvokeViewModelChanged).</summary>
        public event EventHandler ViewModelChanged;

        /// <summary>Raised when the model's contents were replaced by Copy (e.g. after a read).</summary>
        public event EventHandler ViewModelReplaced;

        public string FeatureId { get; protected set; }
        public string ReadableName { get; protected set; }
        public int FeatureVersion { get; protected set; }
        public int? FeatureIdExtension { get; protected set; }

        /// <summary>True when the feature can be switched on and off.</summary>
        public bool HasEnabled { get; set; }

        public bool FeatureEnabled { get; set; }

        public Dictionary<string, Parameter> Parameters { get; protected set; } = new Dictionary<string, Parameter>();

        /// <summary>The model's own validation rule, run by Validate after the parameter limits.</summary>
        public Action<FeatureViewModel> ValidateModelDelegate { get; set; }

        /// <summary>The model's own correction rule, run by ValidateAndCorrect after Validate.</summary>
        public Action<FeatureViewModel> CorrectModelDelegate { get; set; }

        public virtual bool IsValid => Parameters.Values.All(p => p.IsValid);

        /// <summary>Builds the parameter dictionary of the model; a model with parameters overrides it.</summary>
        public virtual void InitializeParameterDictionary()
        {
        }

        public virtual void Validate()
        {
            foreach (Parameter parameter in Parameters.Values) parameter.Validate();
            ValidateModelDelegate?.Invoke(this);
        }

        public virtual void ValidateAndCorrect()
        {
            Validate();
            CorrectModelDelegate?.Invoke(this);
        }

        /// <summary>A deep copy: own parameters, no subscribers.</summary>
        public virtual object Clone()
        {
            var clone = (FeatureViewModel)MemberwiseClone();
            clone.ViewModelChanged = null;
            clone.ViewModelReplaced = null;
            clone._subscribed = false;
            clone._suspendCount = 0;
            clone._changedWhileSuspended = false;
            clone._replacedWhileSuspended = false;
            clone._heldParameterChanges = null;
            clone.Parameters = Parameters.ToDictionary(p => p.Key, p => p.Value.Clone());
            return clone;
        }

        /// <summary>Copies the enabled state and every parameter FROM the given model into this one.</summary>
        public virtual void Copy(FeatureViewModel model)
        {
            if (model == null) throw new ArgumentNullException(nameof(model));
            HasEnabled = model.HasEnabled;
            FeatureEnabled = model.FeatureEnabled;
            var copied = new List<Parameter>();
            foreach (KeyValuePair<string, Parameter> parameter in model.Parameters)
            {
                if (Parameters.TryGetValue(parameter.Key, out Parameter own))
                {
                    own.HoldChanges();
                    own.CopyFrom(parameter.Value);
                    copied.Add(own);
                }
                else
                    Parameters[parameter.Key] = parameter.Value.Clone();
            }
            foreach (Parameter parameter in copied) parameter.ReleaseChanges();
            Raise(ref _replacedWhileSuspended, ViewModelReplaced);
        }

        /// <summary>
        /// Same feature, and (when asked) the same enabled state and the same parameter values.
        /// </summary>
        public bool EqualsWithParams(FeatureViewModel other, bool compareEnable, bool compareConfiguration)
        {
            if (other == null || other.FeatureId != FeatureId || other.FeatureIdExtension != FeatureIdExtension) return false;
            if (compareEnable && HasEnabled && FeatureEnabled != other.FeatureEnabled) return false;
            if (!compareConfiguration) return true;
            if (Parameters.Count != other.Parameters.Count) return false;
            return Parameters.All(p => other.Parameters.TryGetValue(p.Key, out Parameter o) && p.Value.ValueEquals(o));
        }

        /// <summary>Compares this model with one read from a device.</summary>
        public virtual bool EqualsViewModelFromDevice(FeatureViewModel other, bool compareEnable, bool compareConfiguration)
        {
            return EqualsWithParams(other, compareEnable, compareConfiguration);
        }

        /// <summary>One item named after the feature, holding its parameters (and its enabled state).</summary>
        public virtual List<SerializedFeatureItemData> Serialize()
        {
            var item = new SerializedFeatureItemData(ReadableName, string.Empty, string.Empty,
                Parameters.Values.Select(p => p.Serialize()).ToList());
            if (HasEnabled)
                item.ItemValues.Add(new SerializedFeatureItemData(FeatureGenericStrings.FeatureEnabled, FeatureEnabled.ToString(), string.Empty));
            return new List<SerializedFeatureItemData> { item };
        }

        /// <summary>Raises ViewModelChanged (held back while events are suspended).</summary>
        public void InvokeViewModelChanged(bool invokeAsync)
        {
            Raise(ref _changedWhileSuspended, ViewModelChanged);
        }

        /// <summary>Holds back ViewModelChanged and ViewModelReplaced until ResumeEvents.</summary>
        public void SuspendEvents()
        {
            _suspendCount++;
        }

        /// <summary>
        /// Ends a SuspendEvents; the last one hands on the parameter changes held back (one per
        /// listener), then raises the events held back, once each.
        /// </summary>
        public void ResumeEvents()
        {
            if (_suspendCount == 0) return;
            _suspendCount--;
            if (_suspendCount > 0) return;
            if (_heldParameterChanges != null)
            {
                var heldParameterChanges = _heldParameterChanges;
                _heldParameterChanges = null;
                foreach (var change in heldParameterChanges) change.Key(change.Value.Key, change.Value.Value);
            }
            if (_replacedWhileSuspended)
            {
                _replacedWhileSuspended = false;
                ViewModelReplaced?.Invoke(this, EventArgs.Empty);
            }
            if (_changedWhileSuspended)
            {
                _changedWhileSuspended = false;
                ViewModelChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>Listens to the parameters: a changed value re-validates the model and raises ViewModelChanged.</summary>
        public virtual void SubscribeEvents()
        {
            UnsubscribeEvents();
            foreach (Parameter parameter in Parameters.Values) parameter.ParameterChanged += ParameterChanged;
            _subscribed = true;
        }

        public virtual void UnsubscribeEvents()
        {
            foreach (Parameter parameter in Parameters.Values) parameter.ParameterChanged -= ParameterChanged;
            _subscribed = false;
        }

        protected virtual void ParameterChanged(object sender, ParameterChangedEventArgs eventArgs)
        {
            if (eventArgs.PropertyThatChanged == ParameterChangedEventArgs.ValidAndCorrect
                || eventArgs.PropertyThatChanged == ParameterChangedEventArgs.Visible)
                return;
            bool subscribed = _subscribed;
            UnsubscribeEvents();
            ValidateAndCorrect();
            if (subscribed) SubscribeEvents();
            InvokeViewModelChanged(false);
        }

        /// <summary>
        /// While events are suspended, holds back a parameter change for a listener of this model
        /// (a value change is kept over a status or visibility change); false when not suspended.
        /// </summary>
        internal bool HoldBackParameterChange(EventHandler<ParameterChangedEventArgs> handler, Parameter parameter, ParameterChangedEventArgs eventArgs)
        {
            if (_suspendCount == 0) return false;
            if (_heldParameterChanges == null)
                _heldParameterChanges = new Dictionary<EventHandler<ParameterChangedEventArgs>, KeyValuePair<Parameter, ParameterChangedEventArgs>>();
            if (!_heldParameterChanges.TryGetValue(handler, out var held) || held.Value.PropertyThatChanged != ParameterChangedEventArgs.Value)
                _heldParameterChanges[handler] = new KeyValuePair<Parameter, ParameterChangedEventArgs>(parameter, eventArgs);
            return true;
        }

        private void Raise(ref bool heldBack, EventHandler handler)
        {
            if (_suspendCount > 0)
            {
                heldBack = true;
                return;
            }
            handler?.Invoke(this, EventArgs.Empty);
        }
    }
}
