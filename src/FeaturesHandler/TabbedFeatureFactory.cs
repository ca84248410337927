/*
 * Builds the handler objects behind the diagnostics and energy meter tabs for the currently
 * selected device. Each public entry point checks the device, picks a variant (legacy, single LED
 * feature, LED subsets or other diagnostics), and wires a view model, a data handler, a
 * ScriptDataHandler and a script bound to the device node. The result is a
 * MasterFeatureHandlerBase holding one or more FeatureInfo entries, wrapped when the caller wants
 * a tab-specific interface. One PrivilegesLicense is created per call and shared by every handler
 * built in that call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommLayer;
using DeviceLayerInterface;
using FeatureDiagnostics;
using FeatureGenerics.DataHandler;
using FeatureGenerics.Interfaces;
using FeatureGenerics.Scripts;
using FeatureGenerics.ViewModel;
using FeaturesHandler.DataHandler;
using FeaturesHandler.DataHandler.Diagnostics;
using FeaturesHandler.DataHandler.EnergyMeter;
using FeaturesHandler.MasterFeatureHandler;
using FeaturesHandler.ViewModel;
using Utility;
using Utility.Types;

namespace FeaturesHandler
{
    /// <summary>
    /// Stateless factory; every method takes what it needs as arguments and builds new objects on
    /// each call.
    /// </summary>
    public static class TabbedFeatureFactory
    {
        /// <summary>
        /// Returns null when no device is selected or no diagnostics variant yields a handler;
        /// otherwise it wraps the chosen master handler for the diagnostics tab.
        /// </summary>
        public static IDiagnosticsDataHandler GetDiagnosticsDataHandler(IDeviceLayer deviceLayer, ICommunicationLayer communicationLayer, ApplicationProfile profile, CancellationToken cancellationToken = null)
        {
            if (deviceLayer.SelectedDevice == null) return null;
            FeaturePrivileges privileges = new PrivilegesLicense();
            // The legacy test runs first, so a device without diagnostics file content takes the
            // legacy path even if it also lists the LED diagnostics feature.
            bool legacy = HasLegacyDiagnostics(deviceLayer.SelectedDevice);
            if (legacy)
            {
                MasterFeatureHandlerBase legacyHandler = GetLegacyDiagnostics(deviceLayer, communicationLayer, profile, cancellationToken, privileges, deviceLayer.SelectedDevice);
                return new DiagnosticsMasterFeatureHandlerWrapper(legacyHandler);
            }

            if (HasLedDiagnostics(deviceLayer.SelectedDevice))
            {
                // Here the LED handler's FeatureInfo is tagged with FeatureSet.DiagnosticsLed,
                // whereas GetDiagnosticsMasterFeatureHandler below tags the same path with
                // FeatureSet.Diagnostics.
                return new DiagnosticsMasterFeatureHandlerWrapper(GetDiagnosticsMasterFeatureHandler(profile, cancellationToken, deviceLayer.SelectedDevice, privileges, FeatureSet.DiagnosticsLed));
            }

            // Falls back to the subset or other-diagnostics lookup, which returns null when the
            // device lists none of those features.
            var handler = GetDiagnosticsMasterFeatureHandler(profile, cancellationToken, deviceLayer.SelectedDevice, privileges);
            if (handler != null)
            {
                return new DiagnosticsMasterFeatureHandlerWrapper(handler);
            }

            return null;
        }

        /// <summary>
        /// Same decision order as GetDiagnosticsDataHandler (legacy, then LED, then subsets or
        /// others), but it returns the master handler without the diagnostics wrapper.
        /// </summary>
        public static IMasterFeatureHandler GetDiagnosticsMasterFeatureHandler(IDeviceLayer deviceLayer, ICommunicationLayer communicationLayer, ApplicationProfile profile, CancellationToken cancellationToken = null)
        {
            IDevice device = deviceLayer.SelectedDevice;
            if (device == null) return null;

            FeaturePrivileges privileges = new PrivilegesLicense();
            if (HasLegacyDiagnostics(device))
            {
                return GetLegacyDiagnostics(deviceLayer, communicationLayer, profile, cancellationToken, privileges, device);
            }

            if (HasLedDiagnostics(device))
            {
                return GetDiagnosticsMasterFeatureHandler(profile, cancellationToken, device, privileges, FeatureSet.Diagnostics);
            }

            return GetDiagnosticsMasterFeatureHandler(profile, cancellationToken, device, privileges);
        }

        /// <summary>
        /// Returns null when no device is selected or the device lists no energy meter feature;
        /// otherwise it builds a single-feature master handler wrapped for the energy meter tab.
        /// </summary>
        public static IEnergyMeterDataHandler GetEnergyMeterDataHandler(IDeviceLayer deviceLayer, ICommunicationLayer communicationLayer, ApplicationProfile profile)
        {
            if (deviceLayer.SelectedDevice == null)
            {
                return null;
            }

            string scriptId;
            FeaturePrivileges privileges;
            EnergyMeterViewModel viewModel;
            EnergyMeterFeature masterDataHandler;
            IScriptDataHandler scriptDataHandler;
            IFeatureScript script;
            MasterFeatureHandlerBase masterFeatureHandler;
            IDevice device = deviceLayer.SelectedDevice;
            // All is true on an empty feature list, so a device with no features at all counts as
            // legacy and ends in a null return.
            bool legacyDeviceDetected = device.Features.All(x => x.FeatureId != FeatureSet.EnergyMeter.FeatureId);
            if (!legacyDeviceDetected)
            {
                // If the device lists the energy meter feature more than once, the version comes
                // from the first entry.
                int version = device.Features.First(x => x.FeatureId == FeatureSet.EnergyMeter.FeatureId).FeatureVersion;
                privileges = new PrivilegesLicense();
                viewModel = new EnergyMeterViewModel(FeatureSet.EnergyMeter.FeatureId, FeatureSet.EnergyMeter.ShortName, version);
                // Device properties are copied into the view model before the feature data handler
                // is built around it.
                EnergyMeterPropertyMapper.MapProperties(device.DeviceProperties, viewModel);
                masterDataHandler = new EnergyMeterFeature(viewModel, version);
                scriptDataHandler = new ScriptDataHandler(masterDataHandler, privileges, profile, false);
                scriptId = device.GetFeatureScriptId(FeatureSet.EnergyMeter.FeatureId);
                // The script comes from the shared ScriptFactory bound to the CommunicationManager
                // singleton, and it is assigned only when one exists for the device's script id.
                script = ScriptFactory.CreateScript(scriptId, CommunicationManager.Instance);
                if (script != null)
                {
                    masterDataHandler.Script = script;
                }

                // Reads and writes both target the selected device's node.
                masterDataHandler.ReadNode = device.Node;
                masterDataHandler.WriteNode = device.Node;
                masterFeatureHandler = new MasterFeatureHandlerBase();
                masterFeatureHandler.AddFeatureInfo(new FeatureInfo(
                    scriptDataHandler,
                    null,
                    FeatureSet.EnergyMeter,
                    viewModel,
                    version,
                    privileges));
                return new EnergyMeterMasterFeatureHandlerWrapper(masterFeatureHandler, deviceLayer);
            }

            return null;
        }

        /// <summary>
        /// Relies on the device's own HasFeature check for the single LED diagnostics feature id.
        /// </summary>
        public static bool HasLedDiagnostics(IDevice device)
        {
            return device.HasFeature(FeatureSet.DiagnosticsLed.FeatureId);
        }

        /// <summary>
        /// Keeps the device's feature order, so a device listing Subset3 then Subset1 yields them
        /// in that order; subsets the device does not list are left out.
        /// </summary>
        public static List<IFeatureSettings> GetLedDiagnosticsSubsets(IDevice device)
        {
            var allSubsetFeatures = new List<string> {
                FeatureSet.DiagnosticsLedSubset1.FeatureId,
                FeatureSet.DiagnosticsLedSubset2.FeatureId,
                FeatureSet.DiagnosticsLedSubset3.FeatureId,
                FeatureSet.DiagnosticsLedSubset4.FeatureId
            };
            return device.Features.Where(f => allSubsetFeatures.Contains(f.FeatureId)).ToList();
        }

        /// <summary>
        /// Picks the motor controller and emergency diagnostics features, in the device's order; an
        /// empty list means neither is present.
        /// </summary>
        public static List<IFeatureSettings> GetOtherDiagnostics(IDevice device)
        {
            var allAvailableFeatures = new List<string> {
                FeatureSet.DiagnosticsMotorController.FeatureId,
                FeatureSet.DiagnosticsEmergency.FeatureId
            };
            return device.Features.Where(f => allAvailableFeatures.Contains(f.FeatureId)).ToList();
        }

        /// <summary>
        /// A null or empty diagnostics file content marks the device as legacy.
        /// </summary>
        public static bool HasLegacyDiagnostics(IDevice device)
        {
            return string.IsNullOrEmpty(device.DiagnosticsFileContent);
        }
        /// <summary>
        /// Builds one FeatureInfo per LED subset, each with its own view model named after the
        /// subset's feature id and its own script id, while the FeatureInfo itself is tagged
        /// FeatureSet.Diagnostics.
        /// </summary>
        static List<IFeatureInfo> GetLedDiagnosticsSubsetHandlers(IEnumerable<IFeatureSettings> ledDiagnosticsFeatures,
            IDevice device, ApplicationProfile profile, FeaturePrivileges privileges, CancellationToken cancellationToken)
        {
            List<IFeatureInfo> featureInfos = new List<IFeatureInfo>();
            foreach (var diagnosticsLedSubset in ledDiagnosticsFeatures)
            {
                int version = diagnosticsLedSubset.FeatureVersion;
                string featureId = diagnosticsLedSubset.FeatureId;
                DiagnosticsViewModel viewModel = new DiagnosticsViewModel(featureId, FeatureSet.GetShortNameByFeatureId(featureId), version);
                string diagnosticsLedSubsetScriptId = device.GetFeatureScriptId(featureId);
                IScriptDataHandler scriptDataHandler =
                    GetDiagnosticsScriptDataHandler(device, profile, privileges, cancellationToken, viewModel, diagnosticsLedSubsetScriptId);
                featureInfos.Add(new FeatureInfo(
                    scriptDataHandler,
                    null,
                    FeatureSet.Diagnostics,
                    viewModel,
                    version,
                    privileges));
            }

            return featureInfos;
        }

        /// <summary>
        /// Same construction as the LED subset handlers, applied to the motor controller and
        /// emergency features.
        /// </summary>
        static IEnumerable<IFeatureInfo> GetOtherDiagnosticsHandlers(IEnumerable<IFeatureSettings> otherDiagnosticsFeatures,
            IDevice device, ApplicationProfile profile, FeaturePrivileges privileges, CancellationToken cancellationToken)
        {
            List<IFeatureInfo> featureInfos = new List<IFeatureInfo>();
            foreach (var diagnosticsFeature in otherDiagnosticsFeatures)
            {
                string featureId = diagnosticsFeature.FeatureId;
                int version = diagnosticsFeature.FeatureVersion;
                DiagnosticsViewModel viewModel = new DiagnosticsViewModel(featureId, FeatureSet.GetShortNameByFeatureId(featureId), version);
                string diagnosticsScriptId = device.GetFeatureScriptId(featureId);
                IScriptDataHandler scriptDataHandler =
                    GetDiagnosticsScriptDataHandler(device, profile, privileges, cancellationToken, viewModel, diagnosticsScriptId);
                featureInfos.Add(new FeatureInfo(
                    scriptDataHandler,
                    null,
                    FeatureSet.Diagnostics,
                    viewModel,
                    version,
                    privileges));
            }

            return featureInfos;
        }

        /// <summary>
        /// Shared by both subset and other-diagnostics paths. It returns null when the diagnostics
        /// plugin cannot be found or is not a FeatureDiagnostics instance.
        /// </summary>
        static IScriptDataHandler GetDiagnosticsScriptDataHandler(IDevice device, ApplicationProfile profile,
            FeaturePrivileges privileges, CancellationToken cancellationToken, DiagnosticsViewModel viewModel, string diagnosticsLedSubsetScriptId)
        {
            if (!(FeaturePluginLoader.FindPlugin(FeatureSet.Diagnostics.FeatureId) is FeatureDiagnostics.FeatureDiagnostics diagnosticsPlugin)) return null;
            {
                // The NTC beta and resistance are read only when the device properties implement
                // IPropertiesDiagnostics; otherwise the plugin gets null for both.
                var diagnosticsFeatureProperties = device.DeviceProperties as DeviceLayerInterface.FeatureProperties.IPropertiesDiagnostics;
                // Token and NTC values are set on the plugin before GetDataHandler and GetScript
                // are called on it below.
                diagnosticsPlugin.CancellationToken = cancellationToken;
                diagnosticsPlugin.Beta = diagnosticsFeatureProperties?.NtcBeta;
                diagnosticsPlugin.Resistance = diagnosticsFeatureProperties?.NtcResistance;
            }

            FeatureDataHandlerBase diagnosticsFeatureDataHandler = diagnosticsPlugin.GetDataHandler(viewModel);
            // The ScriptDataHandler wraps the plugin's data handler; the script and nodes assigned
            // next are set on that inner handler.
            IScriptDataHandler scriptDataHandler = new ScriptDataHandler(diagnosticsFeatureDataHandler, privileges, profile, false);
            {
                FeatureScript diagnosticsLedSubsetScript = diagnosticsPlugin.GetScript(diagnosticsLedSubsetScriptId, CommunicationManager.Instance);
                if (diagnosticsLedSubsetScript != null)
                    diagnosticsFeatureDataHandler.Script = diagnosticsLedSubsetScript;
                diagnosticsFeatureDataHandler.ReadNode = device.Node;
                diagnosticsFeatureDataHandler.WriteNode = device.Node;
            }

            return scriptDataHandler;
        }

        /// <summary>
        /// Builds a single legacy diagnostics entry at the fixed DiagnosticsLegacySetting version,
        /// with a DiagnosticsLegacyScript bound to the CommunicationManager singleton and the given
        /// cancellation token.
        /// </summary>
        static MasterFeatureHandlerBase GetLegacyDiagnostics(IDeviceLayer deviceLayer, ICommunicationLayer communicationLayer, ApplicationProfile profile, CancellationToken cancellationToken, FeaturePrivileges privileges, IDevice selectedDevice)
        {
            DiagnosticsViewModel viewModel = new DiagnosticsViewModel(FeatureSet.Diagnostics.FeatureId, FeatureSet.Diagnostics.ShortName, DiagnosticsLegacySetting.Version);
            var masterFeatureHandler = new MasterFeatureHandlerBase();
            // Unlike the plugin-based paths, the legacy data handler receives the device and
            // communication layers directly.
            var dataHandler = new DiagnosticsLegacyDataHandler(viewModel, deviceLayer, communicationLayer);
            var scriptDataHandler = new ScriptDataHandler(dataHandler, privileges, profile, false);
            var script = new DiagnosticsLegacyScript(CommunicationManager.Instance, cancellationToken);
            dataHandler.Script = script;
            dataHandler.ReadNode = selectedDevice.Node;
            masterFeatureHandler.AddFeatureInfo(new FeatureInfo(
                scriptDataHandler,
                null,
                FeatureSet.Diagnostics,
                viewModel,
                DiagnosticsLegacySetting.Version,
                privileges));
            return masterFeatureHandler;
        }

        /// <summary>
        /// Builds a single LED diagnostics entry through the diagnostics plugin and tags it with
        /// the feature passed in; returns null if the plugin cannot be found.
        /// </summary>
        static IMasterFeatureHandler GetDiagnosticsMasterFeatureHandler(ApplicationProfile profile,
            CancellationToken cancellationToken, IDevice selectedDevice, FeaturePrivileges privileges, IFeatures feature)
        {
            MasterFeatureHandlerBase diagnosticsDataDandlers = null;
            if (FeaturePluginLoader.FindPlugin(FeatureSet.Diagnostics.FeatureId) is FeatureDiagnostics.FeatureDiagnostics diagnosticsPlugin)
            {
                var diagnosticsFeatureProperties = selectedDevice.DeviceProperties as DeviceLayerInterface.FeatureProperties.IPropertiesDiagnostics;
                diagnosticsPlugin.CancellationToken = cancellationToken;
                diagnosticsPlugin.Beta = diagnosticsFeatureProperties?.NtcBeta;
                diagnosticsPlugin.Resistance = diagnosticsFeatureProperties?.NtcResistance;

                // First throws if the device's feature list has no LED diagnostics entry, so this
                // assumes the caller has already checked HasLedDiagnostics.
                int version = selectedDevice.Features.First(x => x.FeatureId == FeatureSet.DiagnosticsLed.FeatureId).FeatureVersion;
                FeatureViewModel viewModel = diagnosticsPlugin.GetViewModel(version, FeatureSet.DiagnosticsLed.FeatureId, FeatureSet.DiagnosticsLed.ShortName);
                FeatureDataHandlerBase diagnosticsFeatureDataHandler = diagnosticsPlugin.GetDataHandler(viewModel);
                IScriptDataHandler scriptDataHandler = new ScriptDataHandler(diagnosticsFeatureDataHandler, privileges, profile, false);
                string diagnosticsLedScriptid = selectedDevice.GetFeatureScriptId(FeatureSet.DiagnosticsLed.FeatureId);
                FeatureScript script = diagnosticsPlugin.GetScript(diagnosticsLedScriptid, CommunicationManager.Instance);

                if (script != null)
                {
                    diagnosticsFeatureDataHandler.Script = script;
                }

                diagnosticsFeatureDataHandler.ReadNode = selectedDevice.Node;

                diagnosticsDataDandlers = new MasterFeatureHandlerBase();
                diagnosticsDataDandlers.AddFeatureInfo(new FeatureInfo(scriptDataHandler, null, feature, viewModel, version, privileges));
            }

            return diagnosticsDataDandlers;
        }

        /// <summary>
        /// LED subsets take priority: if any subset is present, motor controller and emergency
        /// features are ignored. For example, Subset1, Subset3 and MotorController give two
        /// entries. It returns null when neither group is present.
        /// </summary>
        static IMasterFeatureHandler GetDiagnosticsMasterFeatureHandler(ApplicationProfile profile,
            CancellationToken cancellationToken, IDevice selectedDevice, FeaturePrivileges privileges)
        {
            var subsets = GetLedDiagnosticsSubsets(selectedDevice);
            var others = GetOtherDiagnostics(selectedDevice);
            var infos = new List<IFeatureInfo>();

            // Only one of the two groups is built, so infos holds either subset entries or
            // other-diagnostics entries, never both.
            if (subsets.Any())
            {
                infos = GetLedDiagnosticsSubsetHandlers(subsets, selectedDevice, profile, privileges, cancellationToken).ToList();
            }
            else if (others.Any())
            {
                infos = GetOtherDiagnosticsHandlers(others, selectedDevice, profile, privileges, cancellationToken).ToList();
            }

            // Every built entry is added to one master handler, so each subset or
            // other-diagnostics feature becomes its own FeatureInfo under the same handler.
            if (infos.Any())
            {
                var diagnosticsDataDandlers = new MasterFeatureHandlerBase();
                foreach (var info in infos)
                {
                    diagnosticsDataDandlers.AddFeatureInfo(info);
                }

                return diagnosticsDataDandlers;
            }
            return null;
        }
    }
}
