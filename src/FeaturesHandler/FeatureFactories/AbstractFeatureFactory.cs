/*
 * Builds the list of feature entries (plugin view model, data handler and script handler) that the
 * application shows for a connected device, based on the feature settings the device reports.
 * InitializeFeatures is the only entry point that runs the whole pipeline. It appends each feature
 * group in a fixed order, then applies the OWP marking, the privilege filter, the FTT/OSDH merge
 * and the database feature types, each step working on the list the previous one produced.
 * Subclasses supply device-specific and default features and the application profile handed to
 * every script handler. Plugins are looked up through FeaturePluginLoader, and a feature whose
 * plugin is not found is skipped without error.
 */
using DatabaseHandler;
using DeviceLayerInterface;
using FeatureGenerics.DataHandler;
using FeatureGenerics.Interfaces;
using FeatureGenerics.ViewModel;
using FeatureOwp;
using FeaturesHandler.DataHandler;
using FeaturesHandler.ViewModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Dynamic;
using System.IO;
using System.Linq;
using Utility;

namespace FeaturesHandler.FeatureFactories
{
    /// <summary>
    /// Base factory that turns a device's reported feature settings into IFeatureInfo entries;
    /// derived classes decide the extra features and the application profile.
    /// </summary>
    public abstract class AbstractFeatureFactory : IFeatureFactory
    {
        /// <summary>
        /// Returns an empty list when device is null or its properties report
        /// SupportsWriteProtectionError, because everything is built inside that guard. The order
        /// of the Add calls sets the order of entries in the result. AddOwpFeature must come after
        /// every group it marks as write protectable. The privilege filter runs after all
        /// additions, so default and device features are filtered too. The merge runs after
        /// filtering, and feature types are assigned last so the merged entry also gets one.
        /// </summary>
        public List<IFeatureInfo> InitializeFeatures(List<IFeatureSettings> deviceFeatures, IDevice device = null)
        {
            // Stays null when the guard below is skipped; it is only read inside the guard.
            List<IFeatureInfo> removedFeatures = null;
            // One privileges object is shared by every entry built in this call and by the
            // visibility filter below.
            FeaturePrivileges privileges = new PrivilegesLicense();
            List<IFeatureInfo> featureListToBuild = new List<IFeatureInfo>();

            if (device != null && !device.DeviceProperties.SupportsWriteProtectionError)
            {
                // The last argument is fullFunctionality; this call always passes true, so
                // ActiLume view models are always built with full functionality from here.
                AddLedBasicCommandFeatures(featureListToBuild, deviceFeatures, device, privileges, true);
                AddGeneralCommandFeatures(featureListToBuild, deviceFeatures, privileges);
                AddLedBasicConfigFeatures(featureListToBuild, deviceFeatures, privileges);
                AddLedExtraConfigFeatures(featureListToBuild, deviceFeatures, privileges);
                AddCorridorModeAndTrialsFeatures(featureListToBuild, deviceFeatures, privileges);
                AddLedAdvancementConfigFeatures(featureListToBuild, deviceFeatures, privileges);
                AddCommandFeatures(featureListToBuild, deviceFeatures, privileges);
                AddResetModulesValuesCommand(featureListToBuild, deviceFeatures, privileges);
                AddCodedLightRandomize(featureListToBuild, deviceFeatures, privileges);
                AddDeviceFeatures(featureListToBuild, deviceFeatures, privileges);
                // Runs after the groups above and after AddDeviceFeatures, so those entries can be
                // marked OEM write protectable; features added later by AddDefaultFeatures are not
                // marked.
                AddOwpFeature(featureListToBuild, deviceFeatures, privileges);
                AddDefaultFeatures(featureListToBuild, privileges);
                // Entries to drop are collected first and removed in a second loop, because
                // removing from featureListToBuild while enumerating it would make the foreach
                // throw InvalidOperationException.
                removedFeatures = new List<IFeatureInfo>();
                foreach (var featureInfo in featureListToBuild)
                {
                    // A feature ID that FeatureMapper cannot resolve is dropped as well, not only
                    // one whose show privilege is denied.
                    PrivilegeFeature? existentFeatureType = FeatureMapper.ResolveFeature(featureInfo.Feature.FeatureId);

                    if (!existentFeatureType.HasValue || !privileges.IsShowAllowedOnFeature(existentFeatureType.Value))
                    {
                        removedFeatures.Add(featureInfo);
                    }
                }
                foreach (var removedFeature in removedFeatures)
                {
                    featureListToBuild.Remove(removedFeature);
                }

                // Runs after the filter, so if either OccupancyDaylight or FieldTaskTuning was
                // removed above, no merged entry is created.
                MergeFttOsdhFeatures(featureListToBuild, deviceFeatures, privileges);
                AssignFeatureTypes(featureListToBuild);
            }
            return featureListToBuild;
        }

        /// <summary>
        /// Adds one entry per feature in featuresToInitialize that the device also reports, in the
        /// order of featuresToInitialize, not the device's order. A feature whose plugin is not
        /// found is skipped. Single throws InvalidOperationException if the device reports the same
        /// feature ID more than once. The list is passed by ref, but the method only adds to it, so
        /// callers see the added entries in their own list.
        /// </summary>
        internal void BuildFeatureGroup(List<IFeatures> featuresToInitialize, ref List<IFeatureInfo> featureListToBuild, List<IFeatureSettings> deviceFeatures, FeaturePrivileges privileges)
        {
            IFeaturePlugin featurePluginLibrary = null;
            FeatureViewModel featureViewModel = null;
            FeatureDataHandlerBase featureDataHandler = null;
            IScriptDataHandler scriptDataHandler = null;

            // The Where keeps only features whose ID appears at least once in deviceFeatures;
            // features the device does not report are never looked up.
            foreach (var feat in featuresToInitialize.Where(f => { return deviceFeatures.Any(df => df.FeatureId.Equals(f.FeatureId)); }))
            {
                featurePluginLibrary = FeaturePluginLoader.FindPlugin(feat.FeatureId);

                if (featurePluginLibrary != null)
                {
                    // The device's reported version picks the view model version, and it is stored
                    // on the entry.
                    int featureVersion = deviceFeatures.Single(f => f.FeatureId == feat.FeatureId).FeatureVersion;

                    featureViewModel = featurePluginLibrary.GetViewModel(featureVersion);
                    // Each data handler gets privileges narrowed to this feature through
                    // GetFeaturePrivileges, while the script handler and FeatureInfo get the
                    // shared privileges object.
                    featureDataHandler = featurePluginLibrary.GetDataHandler(featureViewModel, feat, GetFeaturePrivileges(feat.FeatureId, privileges));
                    scriptDataHandler = new ScriptDataHandler(featureDataHandler, privileges, GetApplicationProfile());

                    featureListToBuild.Add(new FeatureInfo(scriptDataHandler, featureDataHandler, feat, featureViewModel, featureVersion, privileges));
                }
            }
        }

        /// <summary>
        /// Command group: ComBox, PowerBox and ComBoxReadOnly, each added only if the device
        /// reports it.
        /// </summary>
        private void AddCommandFeatures(List<IFeatureInfo> featureListToBuild, List<IFeatureSettings> deviceFeatures, FeaturePrivileges privileges)
        {
            List<IFeatures> commandFeatures = new List<IFeatures>()
            {
                FeatureSet.ComBox,
                FeatureSet.PowerBox,
                FeatureSet.ComBoxReadOnly,
            };
            BuildFeatureGroup(commandFeatures, ref featureListToBuild, deviceFeatures, privileges);
        }

        /// <summary>
        /// Adds the reset-modules command only when the device reports it and its plugin exists.
        /// Unlike BuildFeatureGroup, the data handler is created with null for both the feature and
        /// the per-feature privileges. The FeatureInfo is built from a new FeatureSettings rather
        /// than from a separate data handler argument.
        /// </summary>
        private void AddResetModulesValuesCommand(List<IFeatureInfo> featureListToBuild, List<IFeatureSettings> deviceFeatures, FeaturePrivileges privileges)
        {
            if (deviceFeatures.Any(f => f.FeatureId == FeatureSet.ResetModulesValuesCommand.FeatureId))
            {
                // Throws if the device reports this feature ID more than once, as Single does
                // elsewhere.
                int featureVersion = deviceFeatures.Single(f => f.FeatureId == FeatureSet.ResetModulesValuesCommand.FeatureId).FeatureVersion;
                var featurePluginLibrary = FeaturePluginLoader.FindPlugin(FeatureSet.ResetModulesValuesCommand.FeatureId);
                if (featurePluginLibrary == null)
                {
                    return;
                }

                FeatureViewModel featureViewModel = featurePluginLibrary.GetViewModel(featureVersion);
                FeatureDataHandlerBase featureDataHandler = featurePluginLibrary.GetDataHandler(featureViewModel, null, null);
                IScriptDataHandler scriptDataHandler = new ScriptDataHandler(featureDataHandler, privileges, GetApplicationProfile());
                IFeatureSettings feat = new FeatureSettings(FeatureSet.ResetModulesValuesCommand.FeatureId, featureVersion);

                featureListToBuild.Add(new FeatureInfo(scriptDataHandler, FeatureSet.ResetModulesValuesCommand, featureViewModel, feat, privileges));
            }
        }

        /// <summary>
        /// Adds the randomize entry only when the device reports CodedLight at version 2. For
        /// example, CodedLight version 3 returns before any plugin lookup, and no CodedLight at all
        /// skips the whole block. The randomize feature itself is always built at version 1 and is
        /// not required in deviceFeatures.
        /// </summary>
        private void AddCodedLightRandomize(List<IFeatureInfo> featureListToBuild, List<IFeatureSettings> deviceFeatures, FeaturePrivileges privileges)
        {
            if (deviceFeatures.Any(f => f.FeatureId == FeatureSet.CodedLight.FeatureId))
            {
                int codedLightVersion = deviceFeatures.Single(f => f.FeatureId == FeatureSet.CodedLight.FeatureId).FeatureVersion;
                if (codedLightVersion != 2)
                {
                    return;
                }

                int featureVersion = 1;
                var featurePluginLibrary = FeaturePluginLoader.FindPlugin(FeatureSet.CodedLightRandomize.FeatureId);
                if (featurePluginLibrary == null)
                {
                    return;
                }

                FeatureViewModel featureViewModel = featurePluginLibrary.GetViewModel(featureVersion);
                FeatureDataHandlerBase featureDataHandler = featurePluginLibrary.GetDataHandler(featureViewModel, null, null);
                IScriptDataHandler scriptDataHandler = new ScriptDataHandler(featureDataHandler, privileges, GetApplicationProfile());
                IFeatureSettings feat = new FeatureSettings(FeatureSet.CodedLightRandomize.FeatureId, featureVersion);

                featureListToBuild.Add(new FeatureInfo(scriptDataHandler, FeatureSet.CodedLightRandomize, featureViewModel, feat, privileges));
            }
        }

        /// <summary>
        /// ActiLume, wireless and wired entries are added before the fixed basic command group, so
        /// they come first in the list for this group.
        /// </summary>
        private void AddLedBasicCommandFeatures(List<IFeatureInfo> featureListToBuild, List<IFeatureSettings> deviceFeatures, IDevice device, FeaturePrivileges privileges, bool fullFunctionality)
        {
            AddActiLumeFeatures(featureListToBuild, deviceFeatures, privileges, fullFunctionality);
            AddActiLumeWirelessFeatures(featureListToBuild, deviceFeatures, privileges);
            // The only caller passes the device from inside InitializeFeatures' null check, so
            // device is not null here.
            AddActiLumeWiredFeatures(featureListToBuild, deviceFeatures, device, privileges, fullFunctionality);

            List<IFeatures> ledBasicCommandFeatures = new List<IFeatures>()
            {
                FeatureSet.ControlsInterfaceSelection,
                FeatureSet.TouchAndDim,
                FeatureSet.DaliPowerSupply,
                FeatureSet.SrPowerSupply,
                FeatureSet.OccupancyDaylight,
                FeatureSet.FieldTaskTuning,
                FeatureSet.Lcu2070,
                FeatureSet.Lcu2071,
                FeatureSet.DloDls,
                FeatureSet.OsGlb,
                FeatureSet.StepDimming,
                FeatureSet.SrBridgeLoadSpecification,
                FeatureSet.SrBridgeZtvOutput,
                FeatureSet.SrBridgeRelaySwitchedOutput,
                FeatureSet.DwellTime,
                FeatureSet.Lpt,
                FeatureSet.Fcc,
                FeatureSet.AuxPowerSupply,
            };
            BuildFeatureGroup(ledBasicCommandFeatures, ref featureListToBuild, deviceFeatures, privileges);
        }

        /// <summary>
        /// Builds one ActiLumeGeneral entry plus one entry per ActiLumeMode and ActiLumeScene
        /// setting that carries a FeatureIdExtension. For example, mode extensions reported as 3
        /// then 1 produce mode entries in order 1, 3, followed by the scene entries.
        /// </summary>
        private void AddActiLumeFeatures(List<IFeatureInfo> featureListToBuild, List<IFeatureSettings> deviceFeatures, FeaturePrivileges privileges, bool fullFunctionality)
        {
            // OrderBy on a nullable int puts settings without an extension first; the loop below
            // then skips them.
            var orderedFeatureSettings = deviceFeatures
                .Where(f => f.FeatureId == FeatureSet.ActiLumeMode.FeatureId)
                .OrderBy(f => f.FeatureIdExtension)
                .ToList();

            if (deviceFeatures.Any(f => f.FeatureId == FeatureSet.ActiLumeGeneral.FeatureId))
            {
                var featurePluginLibrary = FeaturePluginLoader.FindPlugin(FeatureSet.ActiLumeGeneral.FeatureId);
                if (featurePluginLibrary != null)
                {
                    int featureVersion = deviceFeatures.Single(f => f.FeatureId == FeatureSet.ActiLumeGeneral.FeatureId).FeatureVersion;

                    // For the general entry, fullFunctionality is passed directly as the fourth
                    // GetViewModel argument, while the mode and scene entries receive it inside an
                    // ExpandoObject.
                    FeatureViewModel featureViewModel = featurePluginLibrary.GetViewModel(featureVersion, null, null, fullFunctionality);
                    FeatureDataHandlerBase featureDataHandler = featurePluginLibrary.GetDataHandler(featureViewModel);
                    IScriptDataHandler scriptDataHandler = new ScriptDataHandler(featureDataHandler, privileges, GetApplicationProfile());

                    featureListToBuild.Add(new FeatureInfo(scriptDataHandler, featureDataHandler, FeatureSet.ActiLumeGeneral, featureViewModel, featureVersion, privileges));
                }
            }

            // The plugin lookup is repeated for each setting; a missing plugin skips that setting
            // only.
            foreach (var feat in orderedFeatureSettings.Where(f => f.FeatureIdExtension.HasValue))
            {
                var featurePluginLibrary = FeaturePluginLoader.FindPlugin(FeatureSet.ActiLumeMode.FeatureId);
                if (featurePluginLibrary != null)
                {
                    int featureVersion = feat.FeatureVersion;
                    int additionalFeatureId = feat.FeatureIdExtension.Value;
                    // The ExpandoObject carries the extension under a key from StringLookup and a
                    // DeviceFeatureFullFunctionality flag; the dictionary cast is used because the
                    // key is not a compile-time member name.
                    dynamic additionalFeatures = new ExpandoObject();
                    ((IDictionary<string, object>)additionalFeatures)[StringLookup.alp(25857)] = additionalFeatureId;
                    additionalFeatures.DeviceFeatureFullFunctionality = fullFunctionality;

                    FeatureViewModel featureViewModel = featurePluginLibrary.GetViewModel(featureVersion, null, null, additionalFeatures);
                    FeatureDataHandlerBase featureDataHandler = featurePluginLibrary.GetDataHandler(featureViewModel);
                    // Mode and scene script handlers are created with the extra true argument,
                    // which the general entry's handler does not get.
                    IScriptDataHandler scriptDataHandler = new ScriptDataHandler(featureDataHandler, privileges, GetApplicationProfile(), true);
                    // The entry's FeatureSettings keeps the extension, so several mode entries
                    // share one feature ID but differ by extension.
                    IFeatureSettings featureSetting = new FeatureSettings(FeatureSet.ActiLumeMode.FeatureId, featureVersion, additionalFeatureId);

                    featureListToBuild.Add(new FeatureInfo(scriptDataHandler, featureDataHandler, FeatureSet.ActiLumeMode, featureViewModel, featureSetting, privileges));
                }
            }
            // Scene settings are gathered separately and follow all mode entries in the list.
            orderedFeatureSettings = deviceFeatures
                .Where(f => f.FeatureId == FeatureSet.ActiLumeScene.FeatureId)
                .OrderBy(f => f.FeatureIdExtension)
                .ToList();

            foreach (var feat in orderedFeatureSettings.Where(f => f.FeatureIdExtension.HasValue))
            {
                var featurePluginLibrary = FeaturePluginLoader.FindPlugin(FeatureSet.ActiLumeScene.FeatureId);
                if (featurePluginLibrary != null)
                {
                    int featureVersion = feat.FeatureVersion;
                    int additionalFeatureId = feat.FeatureIdExtension.Value;
                    dynamic additionalFeatures = new ExpandoObject();
                    ((IDictionary<string, object>)additionalFeatures)[StringLookup.alp(25925)] = additionalFeatureId;
                    additionalFeatures.DeviceFeatureFullFunctionality = fullFunctionality;

                    FeatureViewModel featureViewModel = featurePluginLibrary.GetViewModel(featureVersion, null, null, additionalFeatures);
                    FeatureDataHandlerBase featureDataHandler = featurePluginLibrary.GetDataHandler(featureViewModel);
                    IScriptDataHandler scriptDataHandler = new ScriptDataHandler(featureDataHandler, privileges, GetApplicationProfile(), true);
                    IFeatureSettings featureSetting = new FeatureSettings(FeatureSet.ActiLumeScene.FeatureId, featureVersion, additionalFeatureId);

                    featureListToBuild.Add(new FeatureInfo(scriptDataHandler, featureDataHandler, FeatureSet.ActiLumeScene, featureViewModel, featureSetting, privileges));
                }
            }
        }

        /// <summary>
        /// Builds the ActiLumeWirelessGeneral entry and one entry per wireless mode setting with an
        /// extension. The general view model receives the list of reported mode extensions, so it
        /// is built even when that list is empty.
        /// </summary>
        private void AddActiLumeWirelessFeatures(List<IFeatureInfo> featureListToBuild, List<IFeatureSettings> deviceFeatures, FeaturePrivileges privileges)
        {
            // This query already keeps only settings with an extension and sorts them, so the
            // later HasValue filters find nothing more to drop.
            var orderedFeatureSettings = deviceFeatures
                .Where(f => f.FeatureId == FeatureSet.ActiLumeWirelessMode.FeatureId && f.FeatureIdExtension.HasValue)
                .OrderBy(f => f.FeatureIdExtension)
                .ToList();

            if (deviceFeatures.Any(f => f.FeatureId == FeatureSet.ActiLumeWirelessGeneral.FeatureId))
            {
                var featurePluginLibrary = FeaturePluginLoader.FindPlugin(FeatureSet.ActiLumeWirelessGeneral.FeatureId);

                if (featurePluginLibrary != null)
                {
                    // For example, modes reported with extensions 5 and 2 give supportedFeatureIds
                    // [2, 5].
                    var supportedFeatureIds = orderedFeatureSettings
                        .Where(f => f.FeatureIdExtension.HasValue)
                        .Select(f => f.FeatureIdExtension.Value)
                        .ToList();

                    int featureVersion = deviceFeatures.Single(f => f.FeatureId == FeatureSet.ActiLumeWirelessGeneral.FeatureId).FeatureVersion;
                    FeatureViewModel featureViewModel = featurePluginLibrary.GetViewModel(featureVersion, null, null, supportedFeatureIds);
                    FeatureDataHandlerBase featureDataHandler = featurePluginLibrary.GetDataHandler(featureViewModel);
                    IScriptDataHandler scriptDataHandler = new ScriptDataHandler(featureDataHandler, privileges, GetApplicationProfile());

                    featureListToBuild.Add(new FeatureInfo(scriptDataHandler, featureDataHandler, FeatureSet.ActiLumeWirelessGeneral, featureViewModel, featureVersion, privileges));
                }
            }

            var filteredOrderedFeatureSettings = orderedFeatureSettings
                .Where(f => f.FeatureIdExtension.HasValue)
                .OrderBy(f => f.FeatureIdExtension)
                .ToList();

            foreach (var feat in filteredOrderedFeatureSettings)
            {
                var featurePluginLibrary = FeaturePluginLoader.FindPlugin(FeatureSet.ActiLumeWirelessMode.FeatureId);
                if (featurePluginLibrary != null)
                {
                    int featureVersion = feat.FeatureVersion;
                    int additionalFeatureId = feat.FeatureIdExtension.Value;

                    // Wireless modes pass the extension as a bare int rather than in an
                    // ExpandoObject, and their script handlers are created without the extra true
                    // argument.
                    FeatureViewModel featureViewModel = featurePluginLibrary.GetViewModel(featureVersion, null, null, additionalFeatureId);
                    FeatureDataHandlerBase featureDataHandler = featurePluginLibrary.GetDataHandler(featureViewModel);
                    IScriptDataHandler scriptDataHandler = new ScriptDataHandler(featureDataHandler, privileges, GetApplicationProfile());
                    // Passes the nullable extension directly; it has a value here because of the
                    // filter above.
                    IFeatureSettings featureSetting = new FeatureSettings(FeatureSet.ActiLumeWirelessMode.FeatureId, featureVersion, feat.FeatureIdExtension);

                    featureListToBuild.Add(new FeatureInfo(scriptDataHandler, featureDataHandler, FeatureSet.ActiLumeWirelessMode, featureViewModel, featureSetting, privileges));
                }
            }
        }

        /// <summary>
        /// Wired modes are read from device.Features, while the general and scene entries are read
        /// from configFeatures. The general entry needs both the config to report
        /// ActiLumeWiredGeneral and the device to report at least one wired mode with an extension.
        /// When device.Features is null, no general or mode entry is built, but scenes from
        /// configFeatures still are.
        /// </summary>
        private void AddActiLumeWiredFeatures(List<IFeatureInfo> featureListToBuild, List<IFeatureSettings> configFeatures, IDevice device, FeaturePrivileges privileges, bool fullFunctionality)
        {
            List<IFeatureSettings> orderedFeatureSettings;
            if (device.Features != null)
            {
                orderedFeatureSettings = device.Features.Where(f => f.FeatureId == FeatureSet.ActiLumeWiredMode.FeatureId && f.FeatureIdExtension.HasValue)
                            .OrderBy(f => f.FeatureIdExtension).ToList();
            }
            else
            {
                orderedFeatureSettings = null;
            }

            // Checked before the mode entries, so the general entry precedes them in the list.
            if (configFeatures.Any(f => f.FeatureId == FeatureSet.ActiLumeWiredGeneral.FeatureId) && orderedFeatureSettings != null)
            {
                List<int> supportedFeatureIds = orderedFeatureSettings
                    .Where(f => f.FeatureIdExtension.HasValue)
                    .Select(f => f.FeatureIdExtension.Value)
                    .ToList();

                // An empty list of mode extensions skips the general entry entirely, unlike the
                // wireless path.
                if (supportedFeatureIds.Any())
                {
                    var featurePluginLibrary = FeaturePluginLoader.FindPlugin(FeatureSet.ActiLumeWiredGeneral.FeatureId);

                    if (featurePluginLibrary != null)
                    {
                        // The version comes from configFeatures, not from the device's feature
                        // list.
                        int featureVersion = configFeatures.Single(f => f.FeatureId == FeatureSet.ActiLumeWiredGeneral.FeatureId).FeatureVersion;
                        FeatureViewModel featureViewModel = featurePluginLibrary.GetViewModel(featureVersion, null, null, supportedFeatureIds);
                        FeatureDataHandlerBase featureDataHandler = featurePluginLibrary.GetDataHandler(featureViewModel);
                        IScriptDataHandler scriptDataHandler = new ScriptDataHandler(featureDataHandler, privileges, GetApplicationProfile());

                        featureListToBuild.Add(new FeatureInfo(scriptDataHandler, featureDataHandler, FeatureSet.ActiLumeWiredGeneral, featureViewModel, featureVersion, privileges));
                    }
                }
            }

            if (orderedFeatureSettings != null)
            {
                foreach (var feat in orderedFeatureSettings.Where(f => f.FeatureIdExtension.HasValue))
                {
                    var featurePluginLibrary = FeaturePluginLoader.FindPlugin(FeatureSet.ActiLumeWiredMode.FeatureId);
                    if (featurePluginLibrary != null)
                    {
                        int featureId = feat.FeatureIdExtension.Value;
                        int featureVersion = feat.FeatureVersion;
                        // Counts extensions below ResourceAccess.IntAt(18) or above
                        // ResourceAccess.IntAt(105) across the whole mode list. The count depends
                        // only on that list, so every mode entry gets the same numberOfModes.
                        int numberOfModes = orderedFeatureSettings.Count(f => f.FeatureIdExtension.HasValue
                            && (f.FeatureIdExtension.Value < ResourceAccess.IntAt(18) || f.FeatureIdExtension.Value > ResourceAccess.IntAt(105)));

                        dynamic additionalFeatures = new ExpandoObject();
                        ((IDictionary<string, object>)additionalFeatures)[StringLookup.alp(25857)] = featureId;
                        // Wired modes get the mode count as DeviceAdditionalFeatures, which
                        // ActiLume and wireless modes do not get.
                        additionalFeatures.DeviceAdditionalFeatures = numberOfModes;
                        additionalFeatures.DeviceFeatureFullFunctionality = fullFunctionality;

                        FeatureViewModel featureViewModel = featurePluginLibrary.GetViewModel(featureVersion, null, null, additionalFeatures);
                        FeatureDataHandlerBase featureDataHandler = featurePluginLibrary.GetDataHandler(featureViewModel);
                        IScriptDataHandler scriptDataHandler = new ScriptDataHandler(featureDataHandler, privileges, GetApplicationProfile(), true);
                        // featureId here holds the extension, not the feature ID; the feature ID
                        // comes from FeatureSet.ActiLumeWiredMode.
                        IFeatureSettings featureSetting = new FeatureSettings(FeatureSet.ActiLumeWiredMode.FeatureId, featureVersion, featureId);

                        featureListToBuild.Add(new FeatureInfo(scriptDataHandler, featureDataHandler, FeatureSet.ActiLumeWiredMode, featureViewModel, featureSetting, privileges));
                    }
                }
            }

            // Scene settings come from configFeatures even when device.Features is null, so scenes
            // can exist without a wired general or mode entry.
            var filteredOrderedConfigFeatureSettings = configFeatures
                .Where(f => f.FeatureId == FeatureSet.ActiLumeWiredScene.FeatureId)
                .OrderBy(f => f.FeatureIdExtension)
                .ToList();

            foreach (var feat in filteredOrderedConfigFeatureSettings.Where(f => f.FeatureIdExtension.HasValue))
            {
                var featurePluginLibrary = FeaturePluginLoader.FindPlugin(FeatureSet.ActiLumeWiredScene.FeatureId);

                if (featurePluginLibrary != null)
                {
                    int featureVersion = feat.FeatureVersion;
                    int featureId = feat.FeatureIdExtension.Value;

                    dynamic additionalFeatures = new ExpandoObject();
                    ((IDictionary<string, object>)additionalFeatures)[StringLookup.alp(25925)] = featureId;
                    additionalFeatures.DeviceFeatureFullFunctionality = fullFunctionality;

                    FeatureViewModel featureViewModel = featurePluginLibrary.GetViewModel(featureVersion, null, null, additionalFeatures);
                    FeatureDataHandlerBase featureDataHandler = featurePluginLibrary.GetDataHandler(featureViewModel);
                    IScriptDataHandler scriptDataHandler = new ScriptDataHandler(featureDataHandler, privileges, GetApplicationProfile(), true);
                    IFeatureSettings featureSetting = new FeatureSettings(FeatureSet.ActiLumeWiredScene.FeatureId, featureVersion, featureId);

                    featureListToBuild.Add(new FeatureInfo(scriptDataHandler, featureDataHandler, FeatureSet.ActiLumeWiredScene, featureViewModel, featureSetting, privileges));
                }
            }
        }

        /// <summary>
        /// General command group; each feature is added only if the device reports it, in the
        /// listed order.
        /// </summary>
        private void AddGeneralCommandFeatures(List<IFeatureInfo> featureListToBuild, List<IFeatureSettings> deviceFeatures, FeaturePrivileges privileges)
        {
            List<IFeatures> generalCommandFeatures = new List<IFeatures>()
            {
                FeatureSet.LampSelection,
                FeatureSet.CloHid,
                FeatureSet.Dynadim,
                FeatureSet.LumiStep,
                FeatureSet.LineSwitch,
                FeatureSet.AmpDim,
                FeatureSet.Alo,
                FeatureSet.AloMin,
            };
            BuildFeatureGroup(generalCommandFeatures, ref featureListToBuild, deviceFeatures, privileges);
        }

        /// <summary>
        /// Adds the fixed basic configuration group, then LSI separately because its reported
        /// version is adjusted before the view model is chosen.
        /// </summary>
        private void AddLedBasicConfigFeatures(List<IFeatureInfo> featureListToBuild, List<IFeatureSettings> deviceFeatures, FeaturePrivileges privileges)
        {
            List<IFeatures> ledBasicConfigFeatures = new List<IFeatures>();
            ledBasicConfigFeatures.Add(FeatureSet.Aoc);
            ledBasicConfigFeatures.Add(FeatureSet.AocMultiChannel);
            ledBasicConfigFeatures.Add(FeatureSet.Clo);
            ledBasicConfigFeatures.Add(FeatureSet.CloMultiChannel);
            ledBasicConfigFeatures.Add(FeatureSet.CloLite);
            ledBasicConfigFeatures.Add(FeatureSet.ActiveCooling);
            ledBasicConfigFeatures.Add(FeatureSet.MinDimLevel);
            ledBasicConfigFeatures.Add(FeatureSet.Cct);
            ledBasicConfigFeatures.Add(FeatureSet.CctMultiChannel);
            ledBasicConfigFeatures.Add(FeatureSet.CodedLight);
            ledBasicConfigFeatures.Add(FeatureSet.OemTraceability);
            ledBasicConfigFeatures.Add(FeatureSet.DriverTemperatureProtection);
            ledBasicConfigFeatures.Add(FeatureSet.MtpIndoor);
            ledBasicConfigFeatures.Add(FeatureSet.MtpLite);
            ledBasicConfigFeatures.Add(FeatureSet.NtcOnLedSet);

            BuildFeatureGroup(ledBasicConfigFeatures, ref featureListToBuild, deviceFeatures, privileges);

            // LSI entries follow the whole basic configuration group in the list.
            if (deviceFeatures.Any(f => f.FeatureId == FeatureSet.Lsi.FeatureId))
            {
                int featureVersion = deviceFeatures.Single(f => f.FeatureId == FeatureSet.Lsi.FeatureId).FeatureVersion;
                // A reported version 1 is built as version 2; for example, a device reporting LSI
                // version 1 gets a version 2 view model and an entry stored with version 2. Other
                // versions are used unchanged.
                if (featureVersion == 1)
                {
                    featureVersion = 2;
                }

                var featurePluginLibrary = FeaturePluginLoader.FindPlugin(FeatureSet.Lsi.FeatureId);
                if (featurePluginLibrary == null)
                {
                    // Returning here only skips LSI, since the group above has already been added.
                    return;
                }

                FeatureViewModel featureViewModel = featurePluginLibrary.GetViewModel(featureVersion);
                FeatureDataHandlerBase featureDataHandler = featurePluginLibrary.GetDataHandler(featureViewModel);
                IScriptDataHandler scriptDataHandler = new ScriptDataHandler(featureDataHandler, privileges, GetApplicationProfile());

                featureListToBuild.Add(new FeatureInfo(scriptDataHandler, featureDataHandler, FeatureSet.Lsi, featureViewModel, featureVersion, privileges));
            }
        }

        /// <summary>
        /// Extra configuration group; entries follow the basic configuration ones in the list.
        /// </summary>
        private void AddLedExtraConfigFeatures(List<IFeatureInfo> featureListToBuild, List<IFeatureSettings> deviceFeatures, FeaturePrivileges privileges)
        {
            List<IFeatures> ledExtraConfigFeatures = new List<IFeatures>()
            {
                FeatureSet.InterfaceSelection,
                FeatureSet.StartUpFadeTime,
                FeatureSet.Eol,
                FeatureSet.WorkingHours,
                FeatureSet.MinDimLevelOneToTenVolt,
                FeatureSet.MotorControl,
                FeatureSet.DriverAddressing,
                FeatureSet.DeviceInfo,
                FeatureSet.SelfContainedEmergency,
                FeatureSet.AmpDimLed,
                FeatureSet.DynadimLed,
                FeatureSet.TunableWhite,
                FeatureSet.MtpOutdoor,
            };

            BuildFeatureGroup(ledExtraConfigFeatures, ref featureListToBuild, deviceFeatures, privileges);
        }

        /// <summary>
        /// Advancement configuration group, added after the corridor and trial features.
        /// </summary>
        private void AddLedAdvancementConfigFeatures(List<IFeatureInfo> featureListToBuild, List<IFeatureSettings> deviceFeatures, FeaturePrivileges privileges)
        {
            List<IFeatures> ledAdvancementConfigFeatures = new List<IFeatures>()
            {
                FeatureSet.Emergency,
                FeatureSet.LumenSelection,
                FeatureSet.Dali102,
                FeatureSet.CodedMains,
                FeatureSet.CodedMainsReceiver,
                FeatureSet.Dali202,
                FeatureSet.GenericLampSelection,
            };
            BuildFeatureGroup(ledAdvancementConfigFeatures, ref featureListToBuild, deviceFeatures, privileges);
        }

        /// <summary>
        /// Adds CorridorMode with its version adjusted, then the trial group through
        /// BuildFeatureGroup.
        /// </summary>
        private void AddCorridorModeAndTrialsFeatures(List<IFeatureInfo> featureListToBuild, List<IFeatureSettings> deviceFeatures, FeaturePrivileges privileges)
        {
            if (deviceFeatures.Any(f => f.FeatureId == FeatureSet.CorridorMode.FeatureId))
            {
                int featureVersion = deviceFeatures.Single(f => f.FeatureId == FeatureSet.CorridorMode.FeatureId).FeatureVersion;
                // A reported version 1 is built and stored as version 3; for example, version 1
                // gives a version 3 view model, while version 2 stays 2.
                if (featureVersion == 1)
                {
                    featureVersion = 3;
                }

                var featurePluginLibrary = FeaturePluginLoader.FindPlugin(FeatureSet.CorridorMode.FeatureId);
                // A missing plugin skips only CorridorMode; the trial features below are still
                // built.
                if (featurePluginLibrary != null)
                {
                    FeatureViewModel featureViewModel = featurePluginLibrary.GetViewModel(featureVersion);
                    FeatureDataHandlerBase featureDataHandler = featurePluginLibrary.GetDataHandler(featureViewModel);
                    IScriptDataHandler scriptDataHandler = new ScriptDataHandler(featureDataHandler, privileges, GetApplicationProfile());

                    featureListToBuild.Add(new FeatureInfo(scriptDataHandler, featureDataHandler, FeatureSet.CorridorMode, featureViewModel, featureVersion, privileges));
                }
            }

            List<IFeatures> trialsConfigFeatures = new List<IFeatures>()
            {
                FeatureSet.BurnIn,
                FeatureSet.QuickLampStart,
            };

            BuildFeatureGroup(trialsConfigFeatures, ref featureListToBuild, deviceFeatures, privileges);
        }

        /// <summary>
        /// Adds the OWP entry and marks existing entries whose IDs are OWP-protectable for this OWP
        /// version. The view model is cast to OwpViewModel, so a plugin returning another type
        /// throws InvalidCastException. Only entries already in the list when this runs are marked.
        /// </summary>
        private void AddOwpFeature(List<IFeatureInfo> featureListToBuild, List<IFeatureSettings> deviceFeatures, FeaturePrivileges privileges)
        {
            if (deviceFeatures.Any(f => f.FeatureId == FeatureSet.Owp.FeatureId))
            {
                int featureVersion = deviceFeatures.Single(f => f.FeatureId == FeatureSet.Owp.FeatureId).FeatureVersion;
                var featurePluginLibrary = FeaturePluginLoader.FindPlugin(FeatureSet.Owp.FeatureId);
                if (featurePluginLibrary == null)
                {
                    return;
                }

                OwpViewModel owpViewModel = (OwpViewModel)featurePluginLibrary.GetViewModel(featureVersion);
                // For example, versions 1 and 2 set HasEnabled to true, and version 3 sets it to
                // false.
                owpViewModel.HasEnabled = featureVersion <= 2;

                var featuresWithOwp = GetFeaturesWithOwp(featureVersion);

                // Entries are matched by feature ID, so every ActiLume mode or scene entry sharing
                // a listed ID would be marked too.
                foreach (var featureInfo in featureListToBuild.Where(x => featuresWithOwp.Contains(x.Feature.FeatureId)))
                {
                    featureInfo.IsOemWriteProtectable = true;

                    // From version 3 on, the view model also lists each marked feature, in list
                    // order, with false as its second argument.
                    if (featureVersion >= 3)
                    {
                        owpViewModel.Features.Add(new OwpFeature(featureInfo.Feature.FeatureId, false));
                    }
                }
                if (featureVersion >= 3)
                {
                    // From version 3 on, OWP lists itself last among its features.
                    owpViewModel.Features.Add(new OwpFeature(FeatureSet.Owp.FeatureId, false));
                }

                // The data handler is built from the view model after its Features list is filled.
                FeatureDataHandlerBase featureDataHandler = featurePluginLibrary.GetDataHandler(owpViewModel, null, GetFeaturePrivileges(FeatureSet.Owp.FeatureId, privileges));
                IScriptDataHandler scriptDataHandler = new ScriptDataHandler(featureDataHandler, privileges, GetApplicationProfile());

                // The OWP entry itself is always marked write protectable, whatever its version.
                var owpFeatureInfo = new FeatureInfo(scriptDataHandler, featureDataHandler, FeatureSet.Owp, owpViewModel, featureVersion, privileges) { IsOemWriteProtectable = true };
                featureListToBuild.Add(owpFeatureInfo);
            }
        }

        /// <summary>
        /// Returns the feature IDs that OWP covers for a version; each threshold adds to the list
        /// and returns early once the version is below the next one. For example, version 1 gives
        /// the first 7 IDs, version 2 gives 8, version 3 gives 29 and version 4 gives 30. The
        /// thresholds after 4 come from ResourceAccess.
        /// </summary>
        private List<string> GetFeaturesWithOwp(int featureVersion)
        {
            var retList = new List<string>();
            retList.Add(FeatureSet.AloMin.FeatureId);
            retList.Add(FeatureSet.Aoc.FeatureId);
            retList.Add(FeatureSet.MtpIndoor.FeatureId);
            retList.Add(FeatureSet.MtpOutdoor.FeatureId);
            retList.Add(FeatureSet.Clo.FeatureId);
            retList.Add(FeatureSet.CloLite.FeatureId);
            retList.Add(FeatureSet.LumenSelection.FeatureId);

            // A version of 1 or below, including zero or negative, returns only the base seven
            // IDs.
            if (featureVersion < 2) return retList;
            retList.Add(FeatureSet.MinDimLevelOneToTenVolt.FeatureId);

            if (featureVersion < 3) return retList;
            retList.Add(FeatureSet.Dynadim.FeatureId);
            retList.Add(FeatureSet.DynadimLed.FeatureId);
            retList.Add(FeatureSet.LineSwitch.FeatureId);
            retList.Add(FeatureSet.CorridorMode.FeatureId);
            retList.Add(FeatureSet.AmpDim.FeatureId);
            retList.Add(FeatureSet.TouchAndDim.FeatureId);
            retList.Add(FeatureSet.Eol.FeatureId);
            retList.Add(FeatureSet.StartUpFadeTime.FeatureId);
            retList.Add(FeatureSet.MinDimLevel.FeatureId);
            retList.Add(FeatureSet.CodedLight.FeatureId);
            retList.Add(FeatureSet.LumiStep.FeatureId);
            retList.Add(FeatureSet.SrPowerSupply.FeatureId);
            retList.Add(FeatureSet.OemTraceability.FeatureId);
            retList.Add(FeatureSet.WorkingHours.FeatureId);
            retList.Add(FeatureSet.ResetModulesValuesCommand.FeatureId);
            retList.Add(FeatureSet.Alo.FeatureId);
            retList.Add(FeatureSet.Emergency.FeatureId);
            retList.Add(FeatureSet.MtpLite.FeatureId);
            retList.Add(FeatureSet.ActiveCooling.FeatureId);
            retList.Add(FeatureSet.Cct.FeatureId);
            retList.Add(FeatureSet.Lsi.FeatureId);

            if (featureVersion < 4) return retList;
            retList.Add(FeatureSet.CodedMains.FeatureId);

            // From here on the thresholds are read from ResourceAccess, so how many IDs a higher
            // version gets depends on those values.
            if (featureVersion < ResourceAccess.IntAt(53)) return retList;
            retList.Add(FeatureSet.StepDimming.FeatureId);

            if (featureVersion < ResourceAccess.IntAt(33)) return retList;
            retList.Add(FeatureSet.DriverTemperatureProtection.FeatureId);

            if (featureVersion < ResourceAccess.IntAt(47)) return retList;
            retList.Add(FeatureSet.AuxPowerSupply.FeatureId);

            // Unlike the checks above, this one adds TunableWhite only when the version reaches
            // the threshold, and then returns in both cases.
            if (featureVersion >= ResourceAccess.IntAt(46)) retList.Add(FeatureSet.TunableWhite.FeatureId);

            return retList;
        }

        /// <summary>
        /// Replaces the OccupancyDaylight (version 2 or later) and FieldTaskTuning (version 1 or
        /// later) entries with one combined FttOsdh entry when both are reported and both are still
        /// in the list. The combined view model and facade wrap the two originals' view models,
        /// script handlers and file handlers. The merged entry is appended at the end, and the two
        /// originals are removed.
        /// </summary>
        private void MergeFttOsdhFeatures(List<IFeatureInfo> featureList, List<IFeatureSettings> deviceFeatures, FeaturePrivileges privileges)
        {
            // FirstOrDefault picks the first qualifying setting; a lower version yields null and
            // no merge.
            var featureSetting1 = deviceFeatures.FirstOrDefault(f => f.FeatureId == FeatureSet.OccupancyDaylight.FeatureId && f.FeatureVersion >= 2);
            var featureSetting2 = deviceFeatures.FirstOrDefault(f => f.FeatureId == FeatureSet.FieldTaskTuning.FeatureId && f.FeatureVersion >= 1);

            if (featureSetting1 != null && featureSetting2 != null)
            {
                // Entries are found by view model feature ID; if privilege filtering removed
                // either one, the merge is skipped.
                IFeatureInfo featureInfo1 = featureList.FirstOrDefault(t => t.ViewModel.FeatureId == featureSetting1.FeatureId);
                IFeatureInfo featureInfo2 = featureList.FirstOrDefault(t => t.ViewModel.FeatureId == featureSetting2.FeatureId);

                if (featureInfo1 != null && featureInfo2 != null)
                {
                    FttOsDhViewModel viewModel = new FttOsDhViewModel(new List<FeatureViewModel>() { featureInfo1.ViewModel, featureInfo2.ViewModel }, FeatureSet.FttOsdh.FeatureId, FeatureSet.FttOsdh.ShortName, 1);
                    FeatureDataHandlerFacade fttOsdhDataHandler = new FeatureDataHandlerFacade(FeatureSet.FttOsdh.FeatureId, new List<IScriptDataHandler> { featureInfo1.ScriptHandler, featureInfo2.ScriptHandler }, new List<IFileDataHandler> { featureInfo1.FileHandler, featureInfo2.FileHandler }, privileges);

                    // The merged entry is always version 1, whatever the versions of the two
                    // source features.
                    featureList.Add(new FeatureInfo(fttOsdhDataHandler, FeatureSet.FttOsdh, viewModel, 1));
                    featureList.Remove(featureInfo2);
                    featureList.Remove(featureInfo1);
                }
            }
        }

        /// <summary>
        /// Converts the shared privileges into the four read and write flags for one feature. For
        /// an ID FeatureMapper cannot resolve, the flags are left as the new PrivilegesData sets
        /// them.
        /// </summary>
        private PrivilegesData GetFeaturePrivileges(string featureId, FeaturePrivileges privileges)
        {
            PrivilegesData retData = new PrivilegesData();

            PrivilegeFeature? existentFeature = FeatureMapper.ResolveFeature(featureId);

            if (existentFeature.HasValue)
            {
                retData.AllowEnabledRead = privileges.IsOperationAllowedOnFeature(existentFeature.Value, FeatureOperation.EnabledRead);
                retData.AllowEnabledWrite = privileges.IsOperationAllowedOnFeature(existentFeature.Value, FeatureOperation.EnabledWrite);
                retData.AllowConfigurationWrite = privileges.IsOperationAllowedOnFeature(existentFeature.Value, FeatureOperation.ConfigurationWrite);
                retData.AllowConfigurationRead = privileges.IsOperationAllowedOnFeature(existentFeature.Value, FeatureOperation.ConfigurationRead);
            }

            return retData;
        }

        /// <summary>
        /// Sets each entry's FeatureType by matching its FeatureSettings ID and version against the
        /// database rows. The dictionary is scanned rather than indexed, so matching does not
        /// depend on how FeatureSettings compares keys. An entry with no matching row gets
        /// FeatureType's default value.
        /// </summary>
        private void AssignFeatureTypes(List<IFeatureInfo> featureList)
        {
            // Reads the database once per InitializeFeatures call, even if the list is empty.
            var featuresTypes = GetFeaturesTypeFromDatabase();

            foreach (IFeatureInfo featureInfo in featureList)
            {
                featureInfo.FeatureType = featuresTypes.Where(x => x.Key.FeatureId == featureInfo.FeatureSettings.FeatureId && x.Key.FeatureVersion == featureInfo.FeatureSettings.FeatureVersion)
                    .Select(x => x.Value).FirstOrDefault();
            }
        }

        /// <summary>
        /// Loads every row of the feature type table into a map from (feature ID, version) to
        /// parsed FeatureType. Row columns are read by names from StringLookup. A null in the
        /// version column makes Field&lt;int&gt; throw, and unknown type strings map to Undefined
        /// rather than failing.
        /// </summary>
        public Dictionary<IFeatureSettings, FeatureType> GetFeaturesTypeFromDatabase()
        {
            var dt = GetFeatureTypeTable();
            var returnValue = new Dictionary<IFeatureSettings, FeatureType>();
            foreach (DataRow row in dt.Rows)
            {
                var featureVersion = row.Field<int>(StringLookup.alp(25937));
                var featureId = row.Field<string>(StringLookup.alp(25974));
                var featureType = row.Field<string>(StringLookup.alp(25958));

                var featureSetting = new FeatureSettings(featureId, featureVersion);

                returnValue.Add(featureSetting, ParseFeatureType(featureType));
            }

            return returnValue;
        }

        /// <summary>
        /// Gets the shared SQLite handler, validates its connection and returns the feature type
        /// table. A FileNotFoundException while getting the handler and an SQLiteException while
        /// querying are both rethrown as DatabaseException with the same StringLookup message and
        /// the caught exception's InnerException. Other exception types pass through unchanged.
        /// </summary>
        private DataTable GetFeatureTypeTable()
        {
            SqliteDatabaseHandler dbHandler;
            try
            {
                dbHandler = SqliteDatabaseHandler.Instance;
            }
            catch (FileNotFoundException ex)
            {
                throw new DatabaseException(StringLookup.alp(25978), ex.InnerException);
            }

            try
            {
                dbHandler.ValidateDatabaseConnection();

                return dbHandler.GetFeatureTypeByFeatures();
            }
            catch (SQLiteException ex)
            {
                throw new DatabaseException(StringLookup.alp(25978), ex.InnerException);
            }
        }

        /// <summary>
        /// Maps a type string to FeatureType by exact, case-sensitive comparison with StringLookup
        /// values; null or any unmatched string gives Undefined.
        /// </summary>
        private FeatureType ParseFeatureType(string featureType)
        {
            if (featureType == StringLookup.alp(25748))
            {
                return FeatureType.Hidden;
            }
            else if (featureType == StringLookup.alp(25754))
            {
                return FeatureType.ReadOnly;
            }
            else if (featureType == StringLookup.alp(25774))
            {
                return FeatureType.Writable;
            }
            else if (featureType == StringLookup.alp(25782))
            {
                return FeatureType.ReadWrite;
            }
            else if (featureType == StringLookup.alp(25784))
            {
                return FeatureType.Configuration;
            }
            else
            {
                return FeatureType.Undefined;
            }
        }

        /// <summary>
        /// Called in InitializeFeatures after AddOwpFeature, so these entries are never marked OEM
        /// write protectable, but they still go through the privilege filter.
        /// </summary>
        internal abstract void AddDefaultFeatures(List<IFeatureInfo> featureListToBuild, FeaturePrivileges privileges);

        /// <summary>
        /// Called before AddOwpFeature, so entries added here can be marked write protectable when
        /// their IDs are listed.
        /// </summary>
        internal abstract void AddDeviceFeatures(List<IFeatureInfo> featureListToBuild, List<IFeatureSettings> deviceFeatures, FeaturePrivileges privileges);

        /// <summary>
        /// Called once for each script handler created, so every entry is built with the profile
        /// returned at that moment.
        /// </summary>
        protected abstract ApplicationProfile GetApplicationProfile();
    }
}
