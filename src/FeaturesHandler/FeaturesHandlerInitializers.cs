/*
 * Connects each feature of a device to its view model and script data handler, so that the feature
 * can read from and write to network nodes. The public entry points first apply device-wide
 * filters to the device properties and privileges. They then walk the feature infos: a
 * MasterViewModel gets one pass for each script handler in its facade, and any other view model
 * gets one pass for the feature itself. Each pass looks up a plugin through FeaturePluginLoader,
 * lets it set up the view model, asks it for a FeatureScript and assigns the read and write nodes.
 * FeatureViewModelCorrection runs last, once every feature has been processed.
 */
using System.Collections.Generic;
using System.Linq;

using Utility;

using CommLayer;

using DatabaseHandler.EcoFactoryLink;

using NetworkLayout;

using FeatureGenerics.Interfaces;
using FeatureGenerics.Scripts;
using FeatureGenerics.ViewModel;

using FeaturesHandler.ViewModel;
using FeaturesHandler.DataHandler;
using FeaturesHandler.Privileges;

using DeviceLayerInterface;
using DeviceLayerInterface.FeatureProperties;

namespace FeaturesHandler
{
    /// <summary>
    /// FeaturesHandlerInitializers class implements IFeaturesHandlerInitializers interface.
    /// </summary>
    public class FeaturesHandlerInitializers : IFeaturesHandlerInitializers
    {
        #region public methods

        /// <summary>
        /// Initializes ScriptHandler for specific feature.
        /// </summary>
        /// <param name="deviceToInit">Device whose feature is being initialized.</param>
        /// <param name="featureInfo">Feature info of feature to be initialized.</param>
        /// <param name="script">Script identificator of data to handle.</param>
        public void InitDataHandlerScript(IDevice deviceToInit, IFeatureInfo featureInfo, string script)
        {
            // When no plugin is found, the result is null and the handler keeps whatever script it
            // already holds. The two node assignments below run in either case.
            var featureScript = InitializeScriptHandlerScript(featureInfo.Feature.FeatureId, script, CommunicationManager.Instance);

            if (featureScript != null)
            {
                featureInfo.ScriptHandler.Script = featureScript;
            }

            featureInfo.ScriptHandler.ReadNode = deviceToInit.Node;
            featureInfo.ScriptHandler.WriteNode = deviceToInit.Node;
        }
        /// <summary>
        /// Initializes all ViewModels and DataHandlers in each feature in given device using the device's node as ReadNode and WriteNode for created DataHandler.
        /// </summary>
        /// <param name="deviceToInit">Device whose features are being initialized.</param>
        /// <param name="featuresInfos">Feature infos of features to be initialized.</param>
        /// <param name="cloudDbHandler">Cloud database handler of EcoFactory cloud. Can be set to null.</param>
        public void InitViewModelsAndDataHandlers(IDevice deviceToInit, List<IFeatureInfo> featuresInfos, ICloudDatabaseHandler cloudDbHandler = null)
        {
            // Convenience overload in which reads and writes both go through the device's own
            // node.
            InitViewModelsAndDataHandlers(deviceToInit, featuresInfos, deviceToInit.Node, deviceToInit.Node, cloudDbHandler);
        }

        /// <summary>
        /// Initializes all ViewModels and DataHandlers in each feature in given device using readNode and writeNode as ReadNode and WriteNode for created DataHandler.
        /// </summary>
        /// <param name="deviceToInit">Device whose features are being initialized.</param>
        /// <param name="featuresInfos">Feature infos of features to be initialized.</param>
        /// <param name="readNode">Network node from which the device is and where device is asking for data.</param>
        /// <param name="writeNode">Network node to which the device is and to whom send data.</param>
        /// <param name="cloudDbHandler">Cloud database handler of EcoFactory cloud. Can be set to null.</param>
        public void InitViewModelsAndDataHandlers(IDevice deviceToInit, List<IFeatureInfo> featuresInfos, NetworkNode readNode, NetworkNode writeNode, ICloudDatabaseHandler cloudDbHandler = null)
        {
            // The filters run before the loop. This way the properties and privileges they change
            // are already in place when plugins initialize view models from DeviceProperties.
            GlobalModeModelFiltersInterface(deviceToInit);
            GlobalModeModelFiltersCLO(deviceToInit);

            foreach (var featureInfo in featuresInfos)
            {
                // For a master view model, the id and extension come from each script handler's
                // model rather than from FeatureSettings. One feature info can therefore set up
                // several sub-features, each with its own id, extension and handler.
                if (featureInfo.ViewModel is MasterViewModel master)
                {
                    foreach (var scriptHandler in featureInfo.DataHandlerFacade.ScriptHandlers)
                    {
                        var model = scriptHandler.Model;
                        var featureId = model.FeatureId;
                        var idExtension = model.FeatureIdExtension;
                        InitViewModelAndScript(deviceToInit, readNode, writeNode, cloudDbHandler, featureId, idExtension, model, scriptHandler);
                    }
                }
                else
                {
                    var featureId = featureInfo.FeatureSettings.FeatureId;
                    var idExtension = featureInfo.FeatureSettings.FeatureIdExtension;
                    var viewModel = featureInfo.ViewModel;

                    var scriptHandler = featureInfo.ScriptHandler;

                    InitViewModelAndScript(deviceToInit, readNode, writeNode, cloudDbHandler, featureId, idExtension, viewModel, scriptHandler);
                }
            }

            // Runs only after the loop and over the whole list, so any correction sees every view
            // model already initialized.
            FeatureViewModelCorrection.ApplyCorrection(featuresInfos);
        }
        #endregion public methods

        #region private static methods

        /// <summary>
        /// Shared across all instances and consulted only by GlobalModeModelFiltersCLO.
        /// </summary>
        private static readonly FeaturePrivileges _privileges = new PrivilegesLicense();
        /// <summary>
        /// Acts only when the device properties implement IPropertiesInterfaceSelection; otherwise
        /// nothing changes. A Supports flag is set only if the device lists the matching feature.
        /// All three flags take the same value, which is true when ResourceAccess.IntAt(4) is
        /// non-zero. Flags whose feature is absent keep their previous value.
        /// </summary>
        private static void GlobalModeModelFiltersInterface(IDevice device)
        {
            if (device.DeviceProperties is IPropertiesInterfaceSelection deviceProperties)
            {
                if (device.Features.Any(f => (f.FeatureId == FeatureSet.AmpDimLed.FeatureId)))
                {
                    deviceProperties.SupportsAmpDim = ResourceAccess.IntAt(4) != 0;
                }

                if (device.Features.Any(f => (f.FeatureId == FeatureSet.MinDimLevelOneToTenVolt.FeatureId)))
                {
                    deviceProperties.SupportsMinDimLevel = ResourceAccess.IntAt(4) != 0;
                }

                if (device.Features.Any(f => (f.FeatureId == FeatureSet.LineSwitch.FeatureId)))
                {
                    deviceProperties.SupportsLineSwitch = ResourceAccess.IntAt(4) != 0;
                }
            }
        }

        /// <summary>
        /// When the device has the coded-mains feature and the resolved privilege does not allow
        /// showing it, CodedMainsPrivilegesFilter is applied to the device. If FeatureMapper
        /// returns no value for the feature, the device is left unfiltered.
        /// </summary>
        private static void GlobalModeModelFiltersCLO(IDevice device)
        {
            if (device.HasFeature(FeatureSet.CodedMains.FeatureId))
            {
                var privilege = FeatureMapper.ResolveFeature(FeatureSet.CodedMains.FeatureId);
                if (privilege.HasValue && !_privileges.IsShowAllowedOnFeature(privilege.Value))
                {
                    CodedMainsPrivilegesFilter.FilterPrivileges(device);
                }
            }
        }
        #endregion private static methods

        #region private methods

        private void InitViewModelAndScript(IDevice deviceToInit, NetworkNode readNode, NetworkNode writeNode, ICloudDatabaseHandler cloudDbHandler, string featureId, int? featureIdExtension, FeatureViewModel viewModel, IScriptDataHandler scriptHandler)
        {
            // The presence check uses both the id and the extension, so a device that lists the id
            // with a different extension takes the else branch.
            if (deviceToInit.HasFeature(featureId, featureIdExtension))
            {
                // These five ids are routed to the full-functionality path. The cast throws
                // InvalidCastException if the view model is of any other type.
                if (
                    (featureId == FeatureSet.ActiLumeGeneral.FeatureId) ||
                    (featureId == FeatureSet.ActiLumeMode.FeatureId) ||
                    (featureId == FeatureSet.ActiLumeScene.FeatureId) ||
                    (featureId == FeatureSet.ActiLumeWiredMode.FeatureId) ||
                    (featureId == FeatureSet.ActiLumeWiredScene.FeatureId)
                    )
                {
                    InitializeActiLumeScriptHandler(deviceToInit, featureId, featureIdExtension, scriptHandler, (FeatureActiLume.ViewModel.FeatureViewModelWithFullFunctionality)viewModel, readNode);
                }
                else
                {
                    var featurePlugin = FeaturePluginLoader.FindPlugin(featureId);
                    if (featurePlugin != null)
                    {
                        featurePlugin.InitializeViewModel(deviceToInit.DeviceProperties, viewModel, readNode);
                    }
                    // The script is requested after the plugin has initialized the view model. A
                    // null script leaves the handler's existing script in place.
                    InitializeDataHandlerScript(deviceToInit, featureId, featureIdExtension, scriptHandler);
                }
                // Nodes are assigned here only for features the device has. In the else branch,
                // only one case sets WriteNode.
                scriptHandler.ReadNode = readNode;
                scriptHandler.WriteNode = writeNode;
            }
            else
            {
                // For a feature the device lacks, only these two ids get any work; for all other
                // ids, the view model and handler stay untouched.
                if (featureId == FeatureSet.EcoFactoryLink.FeatureId)
                {
                    FactoryLinkSynchronizer.Synchronize(deviceToInit, viewModel, cloudDbHandler);
                }
                else if (featureId == FeatureSet.CodedLightRandomize.FeatureId)
                {
                    var featurePlugin = FeaturePluginLoader.FindPlugin(featureId);
                    var scriptId = GetScriptIdForViewModelVersion(viewModel.FeatureVersion);
                    // Unlike the other paths, a null script here overwrites the handler's script.
                    // Only WriteNode is set, so ReadNode keeps its earlier value.
                    scriptHandler.Script = featurePlugin == null ? null : featurePlugin.GetScript(scriptId, CommunicationManager.Instance, null);
                    scriptHandler.WriteNode = writeNode;
                }
            }
        }

        private void InitializeDataHandlerScript(IDevice device, string featureId, int? featureIdExtension, IScriptDataHandler dataHandler)
        {
            // The script id comes from the device, looked up by feature id and extension, so
            // sub-features of one device can use different scripts.
            var scriptId = device.GetFeatureScriptId(featureId, featureIdExtension);
            var script = InitializeScriptHandlerScript(featureId, scriptId, CommunicationManager.Instance);
            if (script != null)
            {
                dataHandler.Script = script;
            }
        }
        private void InitializeActiLumeScriptHandler(IDevice device, string featureId, int? featureIdExtension, IScriptDataHandler dataHandler, FeatureActiLume.ViewModel.FeatureViewModelWithFullFunctionality viewModel, NetworkNode readNode)
        {
            var scriptId = device.GetFeatureScriptId(featureId, featureIdExtension);
            var featurePlugin = FeaturePluginLoader.FindPlugin(featureId);
            // With no plugin, the view model is not initialized, the script stays null and the
            // handler keeps its current script.
            featurePlugin?.InitializeViewModel(device.DeviceProperties, viewModel, readNode);
            // The view model's FullFunctionality value is passed to the plugin, whereas every
            // other GetScript call in this class passes null.
            var script = featurePlugin == null ? null : featurePlugin.GetScript(scriptId, CommunicationManager.Instance, viewModel.FullFunctionality);
            if (script != null)
            {
                dataHandler.Script = script;
            }
        }
        private FeatureScript InitializeScriptHandlerScript(string featureId, string scriptId, ICommunicationManager commManager)
        {
            // This id skips the plugin lookup and always gets a default script from ScriptFactory,
            // so it never returns null because a plugin is missing.
            if (featureId == FeatureSet.EcoFactoryLink.FeatureId)
            {
                return ScriptFactory.CreateDefaultScript(scriptId, commManager);
            }
            var featurePlugin = FeaturePluginLoader.FindPlugin(featureId);
            if (featurePlugin == null)
            {
                return null;
            }
            return featurePlugin.GetScript(scriptId, commManager, null);
        }
        private string GetScriptIdForViewModelVersion(int featureVersion)
        {
            // Only a view model whose version equals ResourceAccess.IntAt(4) gets the
            // randomization script id. Any other version yields an empty id, which the caller
            // still passes on to the plugin as it is.
            if (featureVersion == ResourceAccess.IntAt(4))
            {
                return ConformanceTestRandomizationScript.RandomizationScriptId;
            }
            return string.Empty;
        }
        #endregion private methods
    }
}
