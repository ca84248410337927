// Stand-in plugin base: the data handler of a feature kept in memory banks. ReadEnabled /
// ReadConfiguration queue a read of the enabled flag / the parameters and take the reply into
// TempModel; WriteEnabled / WriteConfiguration write them from Model; ResetConfiguration writes the
// values of a new view model (the feature's defaults). A part whose right the factory refused in
// the PrivilegesData it handed in (enabled / configuration, read / write) is not read or written,
// and a reset needs both write rights; with no PrivilegesData handed in nothing is refused. Saving
// and loading feature files is FeatureDataHandlerBase's default format.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using FeatureGenerics.DataHandler;
using FeatureGenerics.ViewModel;
using Utility;

namespace FeaturePlugins
{
    public class MemoryBankDataHandler : FeatureDataHandlerBase
    {
        /// <summary>Step names (also the names in FeaturesPending and in the script's tables).</summary>
        public const string EnabledStep = "Enabled";
        public const string ConfigurationStep = "Configuration";
        public const string ResetStep = "Reset";

        private readonly Func<FeatureViewModel> _defaults;

        /// <param name="defaults">Makes a view model with the feature's default values (for Reset); null: no reset.</param>
        public MemoryBankDataHandler(FeatureViewModel model, MemoryBankLayout layout, IFeatures feature = null, PrivilegesData privileges = null,
            Func<FeatureViewModel> defaults = null)
            : base(model, feature, privileges)
        {
            Layout = layout;
            _defaults = defaults;
        }

        public MemoryBankLayout Layout { get; }

        private MemoryBankScript MemoryScript => (MemoryBankScript)Script;

        public override void ReadEnabled()
        {
            if (Layout.Enabled == null || !Allowed(p => p.AllowEnabledRead)) return;
            ExecuteReadWriteFunction(() => MemoryScript.RequestRead(EnabledStep, new[] { Layout.Enabled }, ReadNode), EnabledStep);
        }

        public override void ReadConfiguration()
        {
            if (Layout.Fields.Count == 0 || !Allowed(p => p.AllowConfigurationRead)) return;
            ExecuteReadWriteFunction(() => MemoryScript.RequestRead(ConfigurationStep, Layout.Fields, ReadNode), ConfigurationStep);
        }

        public override void WriteEnabled()
        {
            if (Layout.Enabled == null || !Allowed(p => p.AllowEnabledWrite)) return;
            var values = new[] { new KeyValuePair<MemoryBankField, object>(Layout.Enabled, Model.FeatureEnabled) };
            ExecuteReadWriteFunction(() => MemoryScript.RequestWrite(EnabledStep, values, WriteNode), EnabledStep);
        }

        public override void WriteConfiguration()
        {
            if (Layout.Fields.Count == 0 || !Allowed(p => p.AllowConfigurationWrite)) return;
            var values = Layout.Fields.Select(f => new KeyValuePair<MemoryBankField, object>(f, ParameterValue(Model, f.Key))).ToList();
            ExecuteReadWriteFunction(() => MemoryScript.RequestWrite(ConfigurationStep, values, WriteNode), ConfigurationStep);
        }

        public override void ResetConfiguration()
        {
            if (_defaults == null || !Allowed(p => p.AllowEnabledWrite && p.AllowConfigurationWrite)) return;
            FeatureViewModel defaults = _defaults();
            var values = Layout.Fields.Select(f => new KeyValuePair<MemoryBankField, object>(f, ParameterValue(defaults, f.Key))).ToList();
            if (Layout.Enabled != null) values.Add(new KeyValuePair<MemoryBankField, object>(Layout.Enabled, defaults.FeatureEnabled));
            if (values.Count == 0) return;
            ExecuteReadWriteFunction(() => MemoryScript.RequestWrite(ResetStep, values, WriteNode), ResetStep);
        }

        public override void HandleFeatureDataReceived(string featureName)
        {
            DataTable table = Script.GetData(featureName);
            if (table == null || table.Rows.Count == 0 || TempModel == null) return;
            DataRow row = table.Rows[0];
            foreach (DataColumn column in table.Columns)
            {
                var data = (byte[])row[column];
                if (column.ColumnName == MemoryBankScript.EnabledColumn && featureName == EnabledStep)
                {
                    TempModel.FeatureEnabled = (bool)Layout.Enabled.Decode(data, typeof(bool));
                    continue;
                }
                MemoryBankField field = Layout.Fields.First(f => f.Key == column.ColumnName);
                if (!TempModel.Parameters.TryGetValue(field.Key, out Parameter parameter)) continue;
                parameter.ObjectValue = field.Decode(data, parameter.ValueType);
            }
        }

        /// <summary>Whether the PrivilegesData handed in grants this right (none handed in: granted).</summary>
        private bool Allowed(Func<PrivilegesData, bool> right)
        {
            return Privileges == null || right(Privileges);
        }

        private static object ParameterValue(FeatureViewModel model, string key)
        {
            if (!model.Parameters.TryGetValue(key, out Parameter parameter))
                throw new ArgumentException("No parameter " + key, nameof(key));
            return parameter.ObjectValue;
        }
    }
}
