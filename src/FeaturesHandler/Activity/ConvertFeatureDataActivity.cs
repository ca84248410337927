/*
 * Checks a loaded feature configuration file against the device it was read from and the device it
 * will be written to, migrates a copy of the saved data, and builds feature handlers for every
 * physical device from it. RunActivity applies its checks in a fixed order: an empty file, a file
 * needing no migration, interface items the read device cannot take, features no factory
 * recognises, no selected hardware features, and features the write device cannot map. Each
 * failure ends through MoveToDoneState, which records an exit code and a step/message pair and
 * then finishes as retry, cancel, terminated or failure. When every check passes, each file
 * feature's data is pushed into matching feature infos on every device, and grouped master view
 * models are validated once all their sub-features have data. Results reach the caller through the
 * activity content: converted settings, unknown and unmapped features, and the device-to-handler
 * map.
 */
using ActivitiesInterface;
using DeviceLayerInterface;
using FeatureGenerics.DataHandler;
using FeatureGenerics.FileHandler;
using FeaturesHandler.FeatureFactories;
using FeaturesHandler.MasterFeatureHandler;
using FeaturesHandler.ViewModel;
using Languages;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Utility;
using LanguageResources = Languages.Resources.ComponentStrings;

namespace FeaturesHandler.Activity
{
    /// <summary>
    /// An activity that converts the feature data from one device type to another.
    /// </summary>
    public class ConvertFeatureDataActivity : ActivitiesInterface.Activity
    {
        /// <summary>
        /// Holds every input and output of a run: the file data, the read and write devices, the
        /// device layer, the user's action and the exit code and messages written back for the GUI.
        /// </summary>
        private readonly IConvertFeatureDataActivityContent _activityContent;

        /// <inheritdoc />
        public ConvertFeatureDataActivity(IConvertFeatureDataActivityContent activityContent, bool waitForUserInput) : base(activityContent,
            waitForUserInput)
        {
            _activityContent = activityContent;
        }

        /// <inheritdoc />
        public override string Name => Strings.LocalizedText02;

        /// <inheritdoc />
        protected override void ResetActivity()
        {
            // Puts the content back on the Conversion step, so a rerun after retry starts with the
            // first step shown.
            _activityContent.SetCurrentStep(nameof(ConvertFeatureDataActivityStep.Conversion));
        }

        /// <inheritdoc />
        protected override void RunActivity()
        {
            // Missing file data or a missing feature list is treated as a programming error and
            // thrown, not reported through an exit code.
            if (_activityContent.FeatureConfigFileData == null)
            {
                throw new System.NullReferenceException();
            }

            if (_activityContent.FeatureConfigFileData.Features == null)
            {
                throw new System.NullReferenceException();
            }

            // Migration and the data-setting loop below work on this SaveData built from the
            // content's file data, not on the content's FeatureConfigFileData itself.
            var featureConfigFileDataCopy = new SaveData(_activityContent.FeatureConfigFileData);
            if (featureConfigFileDataCopy.Features.Any() == false)
            {
                // Log texts are read in en-US, while the GUI message passed to MoveToDoneState
                // uses the resource property, which follows the resource class's culture.
                var messageToLog =
                    LanguageResources.ResourceManager.GetString(
                        "FeaturesHandler_Activity_ConvertFeatureDataActivity_NoFeaturesPa_no_Please_close_this_GUI_and_launch",
                        CultureInfo.CreateSpecificCulture("en-US"));
                InvokeLoggableEvent(messageToLog, LoggableEventArgs.Levels.Info);

                MoveToDoneState(ExitCode.ConversationFailedNoFeaturesInFile,
                    Languages.Languages.PrefixWithErrorNumber(LanguageResources
                        .FeaturesHandler_Activity_ConvertFeatureDataActivity_NoFeatures),
                    ConvertFeatureDataActivityStep.Conversion);

                return;
            }

            // Only files that SaveDataMigrations flags as needing migration are converted; a file
            // that needs none ends with the unknown-old-features exit code.
            if (SaveDataMigrations.RequiresMigration(featureConfigFileDataCopy) == false)
            {
                var featuresContainedInFile = LanguageResources.ResourceManager.GetString(
                    "FeaturesHandler_Activity_ContainedFeatures_Conversion_Failure",
                    CultureInfo.CreateSpecificCulture("en-US"));
                InvokeLoggableEvent(featuresContainedInFile, LoggableEventArgs.Levels.Info);

                MoveToDoneState(ExitCode.ConversationFailedUnknownoldFeaturesInFile,
                    Languages.Languages.PrefixWithErrorNumber(LanguageResources
                        .FeaturesHandler_Activity_ConvertFeatureDataActivity_ConversionFailure),
                    ConvertFeatureDataActivityStep.Conversion);

                return;
            }

            // MTP data of the file stays outdoor only when the read device has the MTP outdoor
            // feature.
            var ledOutdoor = _activityContent.ReadDevice.Features.Any(f => f.FeatureId == Utility.FeatureSet.MtpOutdoor.FeatureId);
            // MigrateSaveData adds a message to this list for each unsupported version it meets;
            // these are only logged at debug level, joined by blank lines, and do not stop the
            // conversion.
            var unsupportedOwpVersion = new List<string>();
            SaveDataMigrations.MigrateSaveData(featureConfigFileDataCopy, ledOutdoor, _activityContent.ReadDevice, unsupportedOwpVersion);
            if (unsupportedOwpVersion.Count > 0)
            {
                InvokeLoggableEvent(
                    string.Join(System.Environment.NewLine + System.Environment.NewLine, unsupportedOwpVersion.ToArray()),
                    LoggableEventArgs.Levels.Debug);
            }

            // The converted settings keep only id, version and extension from the migrated copy;
            // the item data itself is applied later from featureConfigFileDataCopy.
            _activityContent.ConvertedFeatureConfigFileData =
                featureConfigFileDataCopy.Features.Select(feature => new FeatureSettings(feature.FeatureId, feature.FeatureVersion, feature.FeatureIdExtension))
                                         .Cast<IFeatureSettings>().ToList();

            // The factory and EnsureRequiredFeatureSettings receive new FeatureSettings objects
            // built from ConvertedFeatureConfigFileData, not the objects stored on the content.
            var convertedSettings = _activityContent.ConvertedFeatureConfigFileData.Select(feature => new FeatureSettings(feature))
                                                    .Cast<IFeatureSettings>().ToList();

            var workflowFactory = FeatureFactoryFactory.GetWorkflowFeatureFactory();
            var listFileFull = workflowFactory.InitializeFeatures(convertedSettings, _activityContent.ReadDevice);
            // Runs on the same list the factory just received, before unknown features are
            // computed from it.
            FeatureHandlerBuilder.EnsureRequiredFeatureSettings(convertedSettings);

            // A setting is unknown when no initialised feature matches both its id and its
            // extension; version is not compared, so a file feature with an unusual version but a
            // known id and extension still counts as known.
            _activityContent.UnknownFeatures =
                convertedSettings.Where(f => listFileFull.Any(fi => fi.FeatureSettings.FeatureId == f.FeatureId &&
                                                                    fi.FeatureSettings.FeatureIdExtension == f.FeatureIdExtension) == false).ToList();

            // Only when the read device lacks ControlsInterfaceSelection at the version given by
            // ResourceAccess.IntAt(63) is the file checked for interface items; if it has that
            // feature, this check is skipped.
            if (_activityContent.ReadDevice.Features.Any(f => f.FeatureId == Utility.FeatureSet.ControlsInterfaceSelection.FeatureId &&
                                                              f.FeatureVersion == ResourceAccess.IntAt(63)) == false)
            {
                // One "Interface" item on any of the five listed features is enough to reject the
                // whole file with the interfaces failure message.
                if (featureConfigFileDataCopy.Features.Any(
                        fi => fi.ItemKeys.Contains("Interface") &&
                              (fi.FeatureId == Utility.FeatureSet.Dynadim.FeatureId             ||
                               fi.FeatureId == Utility.FeatureSet.LumiStep.FeatureId            ||
                               fi.FeatureId == Utility.FeatureSet.AmpDim.FeatureId              ||
                               fi.FeatureId == Utility.FeatureSet.LineSwitch.FeatureId          ||
                               fi.FeatureId == Utility.FeatureSet.MinDimLevelOneToTenVolt.FeatureId)))
                {
                    var messageToLog =
                        LanguageResources.ResourceManager.GetString(
                            "FeaturesHandler_Activity_ContainedFeatures_Conversion_To_Old_Gear_Type_Failure",
                            CultureInfo.CreateSpecificCulture("en-US"));
                    InvokeLoggableEvent(messageToLog, LoggableEventArgs.Levels.Info);

                    MoveToDoneState(ExitCode.ConversationFailedInvalidFeaturesInFile,
                        Languages.Languages.PrefixWithErrorNumber(LanguageResources
                            .FeaturesHandler_Activity_ConvertFeatureDataActivity_InterfacesFailure),
                        ConvertFeatureDataActivityStep.Conversion);

                    return;
                }
            }

            // Both the log and the GUI message list the unknown features by short name, separated
            // by ", ", for example "A, B" for two unknown features.
            if (_activityContent.UnknownFeatures.Any())
            {
                var messageToLog =
                    string.Format(
                        LanguageResources.ResourceManager.GetString("This_Device_Type_Does_Not_Support_Features_0",
                            CultureInfo.CreateSpecificCulture("en-US")),
                        string.Join(", ", _activityContent.UnknownFeatures.Select(x => x.GetShortName()).ToArray()));
                InvokeLoggableEvent(messageToLog, LoggableEventArgs.Levels.Info);

                MoveToDoneState(ExitCode.ConversationFailedUnknownoldFeaturesInFile,
                    string.Format(Languages.Languages.PrefixWithErrorNumber(LanguageResources.FeaturesHandler_Activity_ConvertFeatureDataActivity_UnknownFeaturesInFile),
                        string.Join(", ", _activityContent.UnknownFeatures.Select(x => x.GetShortName()).ToArray())),
                    ConvertFeatureDataActivityStep.Conversion);

                return;
            }

            // One handler list per physical device, each built from a fresh list of settings so
            // that devices do not share settings objects; the handlers are built against
            // ReadDevice, not against the physical device.
            var deviceFeatures = new Dictionary<IDevice, LinkedList<IMasterFeatureHandler>>();
            foreach (IDevice device in _activityContent.DevLayer.GetPhysicalDevices())
            {
                convertedSettings =
                    _activityContent.ConvertedFeatureConfigFileData.Select(feature => new FeatureSettings(feature))
                                    .Cast<IFeatureSettings>().ToList();

                var deviceFeatureHandlersForConversion =
                    FeatureHandlerBuilder.BuildMasterFeatureHandlers(convertedSettings, _activityContent.ReadDevice);
                deviceFeatures.Add(device, deviceFeatureHandlersForConversion);
            }

            // With EcoFactoryLinkEnabled false, at least one selected feature that is not
            // software-only must exist; only the first device's handlers are inspected, since each
            // device's list is built from the same settings and read device.
            if (_activityContent.EcoFactoryLinkEnabled == false)
            {
                var selectedHardwareFeatures = deviceFeatures.Values.First()
                             .SelectMany(fi => fi.FeatureInfos)
                             .Where(fi => fi.Selected)
                             .Where(fi => fi.IsSoftwareOnlyFeature == false);
                if (selectedHardwareFeatures.Any() == false)
                {
                    var messageToLog = LanguageResources.ResourceManager.GetString(
                        "FeaturesHandler_Activity_ConvertFeatureDataActivity_NoFeaturesPa_no_Please_close_this_GUI_and_launch",
                        CultureInfo.CreateSpecificCulture("en-US"));
                    InvokeLoggableEvent(messageToLog, LoggableEventArgs.Levels.Info);
                    MoveToDoneState(ExitCode.ConversationFailedNoFeaturesInFile,
                        Languages.Languages.PrefixWithErrorNumber(LanguageResources
                            .FeaturesHandler_Activity_ConvertFeatureDataActivity_NoFeatures),
                        ConvertFeatureDataActivityStep.Conversion);

                    return;
                }
            }

            foreach (var item in deviceFeatures)
            {
                // Sets up view models and data handlers per device, passing that device's node and
                // the write device's node; DoConversion and the data loop below read ViewModel and
                // DataHandlerFacade on these feature infos.
                _activityContent.FeaturesHandlerInitializers.InitViewModelsAndDataHandlers(item.Key,
                    item.Value.SelectMany(i => i.FeatureInfos).ToList(), item.Key.Node,
                    _activityContent.WriteDevice.Node, null);
            }

            // Stored before DoConversion, which reads DeviceFeatures from the content rather than
            // from a parameter.
            _activityContent.DeviceFeatures = deviceFeatures;

            // When features cannot be mapped to the write device, the run ends at the Finalization
            // step with an empty message, and UnmappedFeatures stays on the content for the
            // caller.
            if (DoConversion() == false)
            {
                MoveToDoneState(ExitCode.ConversationFailedBecauseNoFeaturesExistedInTheState, string.Empty,
                    ConvertFeatureDataActivityStep.Finalization);
                return;
            }

            // messageList gets one line per file feature that found a match; featureCount counts
            // hits per device and master feature id for grouped view models.
            var messageList = new List<string>();
            var featureCount = new Dictionary<(IDevice, string), int>();

            /*
             * Set data on the features with data
             */
            foreach (var fd in featureConfigFileDataCopy.Features)
            {
                var data = new Utility.FeatureSettings(fd.FeatureId, fd.FeatureVersion, fd.FeatureIdExtension);
                // Keeps the "Contained feature ... allowing feature ..." line to one per file
                // feature, even when the feature matches on several devices.
                var multipleFeaturesMessageAdded = false;

                foreach (var fh in _activityContent.DeviceFeatures)
                {
                    // SingleOrDefault expects at most one feature info with this id and extension
                    // per device; a second match throws InvalidOperationException.
                    var tmpFeat1 = fh.Value.SelectMany(f => f.FeatureInfos).SingleOrDefault(x => x.FeatureSettings.FeatureId
                                                                                                                     .Equals(data.FeatureId) &&
                                                           x.FeatureSettings.FeatureIdExtension.Equals(data.FeatureIdExtension));

                    if (tmpFeat1 == null)
                    {
                        // A file feature that has no direct match may be covered by a master view
                        // model that groups several sub-features. The hit is counted per device and
                        // master feature id, so validation can wait until all of its sub-features
                        // have received data on that device.
                        tmpFeat1 = FindCachedFeatureInfo(fh.Value, fd);

                        if (tmpFeat1 != null)
                        {
                            if (featureCount.ContainsKey((fh.Key, tmpFeat1.Feature.FeatureId)))
                            {
                                featureCount[(fh.Key, tmpFeat1.Feature.FeatureId)] += 1;
                            }
                            else
                            {
                                featureCount.Add((fh.Key, tmpFeat1.Feature.FeatureId), 1);
                            }
                        }
                    }

                    // A file feature that matches neither directly nor through a master view model
                    // on this device is skipped without error.
                    if (tmpFeat1 == null)
                    {
                        continue;
                    }

                    if (multipleFeaturesMessageAdded == false)
                    {
                        messageList.Add(
                            string.Format("Contained feature {0}-{1} version {2}", fd.FeatureId, fd.FeatureIdExtension, fd.FeatureVersion) +
                            string.Format(" allowing feature {0}-{1} version {2}", tmpFeat1.FeatureSettings.FeatureId,
                                tmpFeat1.FeatureSettings.FeatureIdExtension, tmpFeat1.FeatureSettings.FeatureVersion));
                        multipleFeaturesMessageAdded = true;
                    }

                    // A false return ends the whole run with the invalid-data exit code, naming
                    // the feature; data already set on earlier devices or features is not undone.
                    if (tmpFeat1.DataHandlerFacade.SetFeatureData(fd, true) == false)
                    {
                        InvokeLoggableEvent(
                            string.Format(
                                LanguageResources.ResourceManager.GetString("The_Feature_0_Contains_Invalid_Data",
                                    CultureInfo.CreateSpecificCulture("en-US")),
                                tmpFeat1.Feature.ShortName), LoggableEventArgs.Levels.Info);

                        MoveToDoneState(ExitCode.ConversationFailedInvalidFeaturesInFile,
                            string.Format(
                                Languages.Languages.PrefixWithErrorNumber(LanguageResources
                                    .FeaturesHandler_Activity_ConvertFeatureDataActivityContainsInvalidData),
                                tmpFeat1.Feature.ShortName), ConvertFeatureDataActivityStep.Conversion);

                        return;
                    }

                    // A master feature is validated only once its hit count on this device equals its
                    // number of sub view models. For example, with three sub view models it is
                    // validated on the third hit, not on the first two.
                    if (featureCount.ContainsKey((fh.Key, tmpFeat1.Feature.FeatureId)) &&
                        featureCount[(fh.Key, tmpFeat1.Feature.FeatureId)] ==
                        ((MasterViewModel)tmpFeat1.ViewModel).ViewModels.Count)
                    {
                        // A direct match has no featureCount entry, so this validation applies
                        // only to features reached through FindCachedFeatureInfo.
                        tmpFeat1.ViewModel.Validate();
                        if (tmpFeat1.ViewModel.IsValid == false)
                        {
                            InvokeLoggableEvent(
                                string.Format(LanguageResources.ResourceManager.GetString(
                                        "The_Feature_0_Contains_Invalid_Data",
                                        CultureInfo.CreateSpecificCulture("en-US")),
                                    tmpFeat1.Feature.ShortName), LoggableEventArgs.Levels.Info);
                            MoveToDoneState(ExitCode.ConversationFailedInvalidFeaturesInFile,
                                string.Format(Languages.Languages.PrefixWithErrorNumber(LanguageResources
                                        .FeaturesHandler_Activity_ConvertFeatureDataActivityContainsInvalidData),
                                    tmpFeat1.Feature.ShortName), ConvertFeatureDataActivityStep.Conversion);

                            return;
                        }
                    }
                }
            }

            // On success the debug intro message names both devices and joins all match lines with
            // ", " before the activity signals success.
            InvokeLoggableEvent(
                string.Format("Converted values from old device {0}", _activityContent.ReadDevice) +
                string.Format(" to new device {0}", _activityContent.WriteDevice) +
                " using data from the configuration: " + string.Join(", ", messageList.ToArray()),
                LoggableEventArgs.Levels.Debug, LoggableEventArgs.Type.Intro);
            InvokeDone(new SuccessPurpose());
        }

        /// <summary>
        /// Finds the cached feature information.
        /// </summary>
        /// <param name="featureHandlers">The feature handlers.</param>
        /// <param name="data">The data.</param>
        /// <returns>Cached feature information.</returns>
        private IFeatureInfo FindCachedFeatureInfo(LinkedList<IMasterFeatureHandler> featureHandlers, FeatureData data)
        {
            // Returns the first feature info, in handler order and then info order, whose master
            // view model has a sub view model with the data's id and extension; version is
            // ignored, and null means no group covers the feature.
            foreach (var featureHandler in featureHandlers)
            {
                foreach (var cached in featureHandler.FeatureInfos)
                {
                    if (!(cached.ViewModel is MasterViewModel cache))
                    {
                        continue;
                    }

                    foreach (var viewModel in cache.ViewModels)
                    {
                        if (viewModel.FeatureId == data.FeatureId &&
                            viewModel.FeatureIdExtension == data.FeatureIdExtension)
                        {
                            return cached;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Does the conversion.
        /// </summary>
        /// <returns><c>true</c> if no unmapped features remain, otherwise <c>false</c>.</returns>
        private bool DoConversion()
        {
            // UnmappedFeatures is recomputed only when there is at least one device; with none,
            // the value already on the content decides the result.
            if (_activityContent.DeviceFeatures.Any())
            {
                // Only the first device's handlers are examined; a feature is unmapped when it is
                // selected, not software-only, and has no comparable feature on the write device.
                _activityContent.UnmappedFeatures = (from featureToConvert in _activityContent.DeviceFeatures.First()
                                                                                              .Value.SelectMany(df => df.FeatureInfos)
                                                     where featureToConvert.IsSoftwareOnlyFeature == false &&
                                                           featureToConvert.Selected                      &&
                                                           HasComparativeFeatureInTheNewDeviceType(featureToConvert) ==
                                                           false
                                                     select featureToConvert).ToList();
            }

            return _activityContent.UnmappedFeatures.Any() == false;
        }

        /// <summary>
        /// A direct match needs only id and extension; a master view model matches only if every
        /// sub view model finds a write-device feature with the same id, version and extension, so
        /// two sub-models with one version missing give false, and an empty sub-model list gives
        /// true.
        /// </summary>
        private bool HasComparativeFeatureInTheNewDeviceType(IFeatureInfo featureFromFile)
        {
            var hasSameFeature = _activityContent.WriteDevice.Features.Any(f => f.FeatureId == featureFromFile.FeatureSettings.FeatureId &&
                                                                                   f.FeatureIdExtension == featureFromFile.FeatureSettings.FeatureIdExtension);
            if (hasSameFeature)
            {
                return true;
            }

            if (featureFromFile.ViewModel is MasterViewModel viewModel)
            {
                return viewModel.ViewModels.All(f => _activityContent.WriteDevice.Features.Any(i => i.FeatureId == f.FeatureId &&
                                                                                                 i.FeatureVersion == f.FeatureVersion &&
                                                                                                 i.FeatureIdExtension == f.FeatureIdExtension));
            }

            return false;
        }

        /// <summary>
        /// Moves State to done.
        /// </summary>
        /// <param name="exitCode">The exit code.</param>
        /// <param name="message">The message.</param>
        /// <param name="step">The step.</param>
        private void MoveToDoneState(ExitCode exitCode, string message, ConvertFeatureDataActivityStep step)
        {
            // Exit code and message are stored before any waiting, so they are already set when
            // the user is asked.
            _activityContent.LastExitCode = exitCode;

            // The first tuple item is the step's enum name, for example "Conversion" or
            // "Finalization".
            _activityContent.StepAndGuiMessage = new System.Tuple<string, string>(System.Enum.GetName(typeof(ConvertFeatureDataActivityStep), step), message);
            // With user input the activity blocks, then ends as terminated, cancelled or retried,
            // in that order of precedence; without it, it ends as terminated or failed; every path
            // calls InvokeDone once.
            if (WaitForUserInput)
            {
                WaitForUserToCompleteInteraction();

                if (Terminating)
                {
                    InvokeDone(new TerminatedPurpose());
                    return;
                }

                if (_activityContent.UserAction == UserActions.Cancel)
                {
                    InvokeDone(new CancelPurpose());
                    return;
                }

                InvokeDone(new RetryPurpose());
                return;
            }

            if (Terminating)
            {
                InvokeDone(new TerminatedPurpose());
                return;
            }

            InvokeDone(new FailurePurpose());
        }
    }
}
