// Stand-in for the outside FeatureGenerics.DataHandler.FeatureDataHandlerBase: the base of every
// feature data handler. It holds the model, the temporary model of a read, the script and the
// nodes; ExecuteReadWriteFunction registers a step's name in FeaturesPending and runs it; the
// script's step events come back as FeatureDataReceived / FeatureDataWritten (FeatureDataReset
// while State is RESET). Its file side saves each parameter as one item (a one-row table whose
// column is the parameter key) plus the enabled state, and loads them back into a validated clone.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CommLayerInterface;
using FeatureGenerics.Interfaces;
using FeatureGenerics.Scripts;
using FeatureGenerics.ViewModel;
using NetworkLayout;
using Utility;

namespace FeatureGenerics.DataHandler
{
    public abstract class FeatureDataHandlerBase : IFeatureDataHandler, IFileDataHandler
    {
        /// <summary>The item name of the enabled state in feature data.</summary>
        public const string EnabledItemName = "Enabled";

        private IFeatureScript _script;

        protected FeatureDataHandlerBase(FeatureViewModel model, IFeatures feature = null, PrivilegesData privileges = null)
        {
            Model = model;
            Feature = feature;
            Privileges = privileges;
        }

        public event EventHandler<FeatureEventArgs> FeatureDataReceived;
        public event EventHandler<FeatureEventArgs> FeatureDataWritten;
        public event EventHandler<FeatureEventArgs> FeatureDataReset;
        public event EventHandler<ResultEventArgs> ErrorMessage;

        public IFeatures Feature { get; }
        public PrivilegesData Privileges { get; }
        public virtual string FeatureId => Feature?.FeatureId ?? Model?.FeatureId;
        public virtual string FeatureLongName => Feature?.LongName ?? Model?.ReadableName;

        public FeatureViewModel Model { get; protected set; }
        public FeatureViewModel TempModel { get; set; }
        public NetworkNode ReadNode { get; set; }
        public NetworkNode WriteNode { get; set; }
        public List<string> FeaturesPending { get; } = new List<string>();
        public ReadWriteStatus State { get; set; }
        public bool ReadWriteResult { get; set; } = true;
        public bool ActionResult { get; set; } = true;
        public string StatusMessage { get; set; } = string.Empty;
        public bool RecoverableErrorDetectedDuringRead { get; set; }

        public List<ushort> FeatureMemoryBanks => _script?.UsedMemoryBanks() ?? new List<ushort>();

        /// <summary>The script; its step events are passed on while it is set.</summary>
        public IFeatureScript Script
        {
            get { return _script; }
            set
            {
                if (_script != null)
                {
                    _script.FeatureReceived -= OnScriptFeatureReceived;
                    _script.FeatureWritten -= OnScriptFeatureWritten;
                }
                _script = value;
                if (_script != null)
                {
                    _script.FeatureReceived += OnScriptFeatureReceived;
                    _script.FeatureWritten += OnScriptFeatureWritten;
                }
            }
        }

        public virtual void ReadEnabled() { }
        public virtual void ReadConfiguration() { }
        public virtual void WriteEnabled() { }
        public virtual void WriteConfiguration() { }
        public virtual void ResetConfiguration() { }

        /// <summary>Takes the data of a finished read step (Script.GetData(featureName)) into TempModel.</summary>
        public virtual void HandleFeatureDataReceived(string featureName) { }

        public void SetActionResultStatus(bool result, string message)
        {
            ActionResult = result;
            StatusMessage = message;
        }

        public void InvokeErrorMessage(string message, string description)
        {
            string text = string.IsNullOrEmpty(description) ? message : message + " " + description;
            ErrorMessage?.Invoke(this, new ResultEventArgs(FeatureId, Success.NOT_SUCCESSFUL, text, CurrentAction()));
        }

        /// <summary>Registers the step name as pending, then runs the step (which queues script actions).</summary>
        protected void ExecuteReadWriteFunction(Action function, string featureName)
        {
            lock (FeaturesPending)
            {
                FeaturesPending.Add(featureName);
            }
            function();
        }

        public virtual bool IsDataValidForSaving()
        {
            return Model.IsValid;
        }

        public virtual FeatureData GetFeatureData(bool allowSaving)
        {
            var data = new FeatureData(FeatureId, Model.FeatureIdExtension, Model.FeatureVersion);
            if (!allowSaving) return data;
            if (Model.HasEnabled) AddItem(data, EnabledItemName, typeof(bool), Model.FeatureEnabled);
            foreach (KeyValuePair<string, Parameter> parameter in Model.Parameters)
            {
                Type type = PlainValueType(parameter.Value);
                if (type == null) continue;
                AddItem(data, parameter.Key, type, parameter.Value.ObjectValue);
            }
            return data;
        }

        public virtual FeatureViewModel SetFeatureData(FeatureData data, bool allowLoadingEnabled, bool allowLoadingConfiguration)
        {
            if (data == null || data.FeatureId != FeatureId)
            {
                InvokeErrorMessage(FeatureGenericStrings.FeatureDataDoesNotFit, FeatureId);
                return null;
            }
            var model = (FeatureViewModel)Model.Clone();
            try
            {
                if (allowLoadingEnabled && Model.HasEnabled && data.ItemData.TryGetValue(EnabledItemName, out FeatureItemData enabled))
                    model.FeatureEnabled = Convert.ToBoolean(enabled.FeatureData.Rows[0][0]);
                if (allowLoadingConfiguration)
                {
                    foreach (KeyValuePair<string, Parameter> parameter in model.Parameters)
                    {
                        Type type = PlainValueType(parameter.Value);
                        if (type == null || !data.ItemData.TryGetValue(parameter.Key, out FeatureItemData item)) continue;
                        object value = item.FeatureData.Rows[0][0];
                        Type plain = Nullable.GetUnderlyingType(type) ?? type;
                        parameter.Value.ObjectValue = value is DBNull ? null
                            : plain.IsEnum ? Enum.ToObject(plain, value)
                            : Convert.ChangeType(value, plain, System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
            }
            catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is IndexOutOfRangeException || ex is OverflowException)
            {
                InvokeErrorMessage(FeatureGenericStrings.FeatureDataDoesNotFit, FeatureId);
                return null;
            }
            model.Validate();
            return model;
        }

        /// <summary>The value type of a parameter saved as one item (a number, bool, enum or text), else null.</summary>
        private static Type PlainValueType(Parameter parameter)
        {
            Type type = parameter.ValueType;
            if (type == null) return null;
            Type plain = Nullable.GetUnderlyingType(type) ?? type;
            return plain.IsPrimitive || plain == typeof(string) || plain == typeof(decimal) || plain.IsEnum ? type : null;
        }

        private static void AddItem(FeatureData data, string name, Type type, object value)
        {
            Type plain = Nullable.GetUnderlyingType(type) ?? type;
            if (plain.IsEnum) { plain = typeof(int); value = value == null ? null : (object)Convert.ToInt32(value); }
            var table = new DataTable(name);
            table.Columns.Add(name, plain);
            table.Rows.Add(value ?? DBNull.Value);
            data.ItemData[name] = new FeatureItemData { ItemName = name, FeatureData = table };
        }

        private CommunicationAction CurrentAction()
        {
            if (State == ReadWriteStatus.READ) return CommunicationAction.READ;
            return State == ReadWriteStatus.RESET ? CommunicationAction.RESET : CommunicationAction.WRITE;
        }

        private void OnScriptFeatureReceived(object sender, FeatureEventArgs e)
        {
            FeatureDataReceived?.Invoke(this, e);
        }

        private void OnScriptFeatureWritten(object sender, FeatureEventArgs e)
        {
            if (State == ReadWriteStatus.RESET)
                FeatureDataReset?.Invoke(this, e);
            else
                FeatureDataWritten?.Invoke(this, e);
        }
    }
}
