using System;
using System.Collections.Generic;
using System.Linq;
using Utility;
using ActivitiesInterface;
using CommLayerInterface;
using Device = DeviceLayerInterface.IDevice;
using DeviceLayerInterface;
using FeatureGenerics;
using FeatureGenerics.DataHandler;
using FeaturesHandler.MasterFeatureHandler;
using TupleLogMessageStep = System.Tuple<string, string>;
using ComponentStrings = Languages.Resources.ComponentStrings;

namespace FeaturesHandler.Activity
{
    /// <summary>
    /// This class extends the generic Activity and implements the steps needed to
    /// execute the Bulk Read activity.
    /// </summary>
    public partial class ReadFeatureDataActivity : ActivitiesInterface.Activity
    {
        #region Variables

        /// <summary>
        /// List of Features to start the Bulk Read for.
        /// </summary>
        private readonly LinkedList<IMasterFeatureHandler> _featuresToRead = new LinkedList<IMasterFeatureHandler>();

        /// <summary>
        /// The current MasterFeatureHandler to execute the Bulk Read for.
        /// </summary>
        private LinkedListNode<IMasterFeatureHandler> _currentFeatureHandler;

        /// <summary>
        /// The result that the Activity will send.
        /// </summary>
        private List<FeatureGenerics.ResultEventArgs> _results;
        #endregion

        private readonly IReadFeatureDataActivityContent _activityContent;

        public ReadFeatureDataActivity(IReadFeatureDataActivityContent activityContent, bool waitForUserInput)
          : base(activityContent, waitForUserInput)
        {
            _activityContent = activityContent;
        }

        public override string Name
        {
            get { return Strings.LocalizedText13; }
        }

        protected override void ResetActivity()
        {
            _activityContent.SetCurrentStep(Enum.GetName(typeof(ReadFeatureDataActivityStep), ReadFeatureDataActivityStep.ReadingFeatures));
        }

        protected override void RunActivity()
        {
            // A null feature map is a precondition failure and aborts the run instead of being
            // reported to the user interface.
            if (_activityContent.DeviceFeatures == null)
            {
                throw new NullReferenceException();
            }

            // With no device entry at all the run ends as BadArgument; a device whose features are
            // all unavailable ends below as ReadFailure.
            if (!_activityContent.DeviceFeatures.Any())
            {
                _activityContent.LastExitCode = ExitCode.BadArgument;
                InvokeLoggableEvent(ComponentStrings.ResourceManager.GetString(nameof(ComponentStrings.General_BADARGUMENT), ComponentStrings.Culture), LoggableEventArgs.Levels.Error);
                SendStepAndMessageToGui(ReadFeatureDataActivityStep.ReadingFeatures, ExitCode.BadArgument, Languages.Languages.PrefixWithErrorNumber(Languages.Resources.ComponentStrings.FeaturesHandler_Activity_ReadFeatureDataActivity_NoFeaturesToRead));
                return;
            }

            // Only the first device entry is read; any further entries in DeviceFeatures are
            // ignored by this activity.
            var firstDevice = _activityContent.DeviceFeatures.First();
            var features = firstDevice.Value;

            // Every feature info of the first device is checked; when none is present on the
            // device and none is software-only, the read fails before any handler is started.
            if (!features.SelectMany(df => df.FeatureInfos).Any(IsFeatureAvailable))
            {
                _activityContent.LastExitCode = ExitCode.ReadFailure;
                InvokeLoggableEvent(ComponentStrings.ResourceManager.GetString(nameof(ComponentStrings.General_BADARGUMENT), ComponentStrings.Culture), LoggableEventArgs.Levels.Error);
                SendStepAndMessageToGui(ReadFeatureDataActivityStep.ReadingFeatures, ExitCode.ReadFailure, Languages.Languages.PrefixWithErrorNumber(Languages.Resources.ComponentStrings.FeaturesHandler_Activity_ReadFeatureDataActivity_NoFeaturesToRead));
                return;
            }

            // The list is rebuilt on every run so handlers from an earlier run are not read again.
            _featuresToRead.Clear();

            firstDevice = _activityContent.DeviceFeatures.First();
            foreach (var featureHandler in firstDevice.Value)
            {
                _featuresToRead.AddLast(featureHandler);
            }

            // The device entry can hold an empty handler list; the run then completes with no
            // results, which the exit-code rule treats as success.
            if (_featuresToRead.Any())
            {
                SetupFeatureIfNeeded();
                ReadFeaturesDataStart();
            }
            else
            {
                _results = new List<FeatureGenerics.ResultEventArgs>();
                onAllFeaturesDoneHandler();
            }
        }

        /// <summary>
        /// Sets up features that support Data Handling and haven't got a data handler jet.
        /// </summary>
        private void SetupFeatureIfNeeded()
        {
            var featureEntries = new List<string>();
            foreach (var fi in _featuresToRead.SelectMany(f => f.FeatureInfos))
            {
                featureEntries.Add(string.Format("({0}, {1})", fi.FeatureSettings.FeatureId, fi.FeatureSettings.FeatureVersion));
            }

            InvokeLoggableEvent(string.Format("'{0}' is starting a Bulk Read for the following Features: {1}", _activityContent.ReadDevice, string.Join(", ",
                featureEntries.ToArray())), LoggableEventArgs.Levels.Debug);

            // Init viewmodels.
            _activityContent.FeaturesHandlerInitializers.InitViewModelsAndDataHandlers(_activityContent.ReadDevice, _featuresToRead.SelectMany(f => f.FeatureInfos.Where(fi => fi.IsWrittenToDevice == false)).ToList(), null);

            // Setup ErrorMessageHandler on DataHandlers
            var features = _activityContent.FeatureConfigFileData.Features;
            // Only features listed in the config file get the error logger attached; other
            // features being read get no debug logging of their errors.
            foreach (var f in features)
            {
                // The lookup key is built from the config entry so it can be compared by value
                // with the settings of the features being read.
                var featureSettings = new FeatureSettings(f.FeatureId, f.FeatureVersion, f.FeatureIdExtension);

                // SingleOrDefault throws if two feature infos share the same settings, so each id,
                // version and extension combination is expected at most once among the features
                // being read.
                var featureInfo = _featuresToRead.SelectMany(f1 => f1.FeatureInfos).SingleOrDefault(x => x.FeatureSettings.Equals(featureSettings));

                if (featureInfo != null)
                    featureInfo.DataHandlerFacade.ErrorMessage += DataHandlerFacade_ErrorMessage;
            }
        }

        private void DataHandlerFacade_ErrorMessage(object sender, ResultEventArgs resultEventArgs)
        {
            InvokeLoggableEvent(string.Format(FeaturesHandler.Strings.LocalizedText12, resultEventArgs.Message, resultEventArgs.CommunicationAction, resultEventArgs.FeatureName), LoggableEventArgs.Levels.Debug);
        }

        /// <summary>
        /// Starts the Bulk Read. The events of all the IMasterFeatureHandlers are set up. Then the first IMasterFeatureHandler will start HandleFeatureInfos.
        /// </summary>
        private void ReadFeaturesDataStart()
        {
            foreach (var featureHandler in _featuresToRead)
            {
                foreach (var featureInfo in featureHandler.FeatureInfos)
                {
                    // Removing before adding keeps exactly one subscription even though this runs
                    // once per feature info of the same handler, and even when a previous run left
                    // it attached.
                    featureHandler.ActionDone -= FeatureHandlerActionDone;
                    featureHandler.ActionDone += FeatureHandlerActionDone;
                    featureHandler.SetDataHandlerFacadeEvents(featureInfo, null, InstanceOnErrorMessage);
                }
            }

            InvokeLoggableEvent(FeaturesHandler.Strings.LocalizedText14, LoggableEventArgs.Levels.Debug);

            var featureHandlerNode = _featuresToRead.First;
            if (featureHandlerNode != null)
            {
                StartFeatureRead(featureHandlerNode);
            }
            else
            {
                onAllFeaturesDoneHandler();
            }
        }

        /// <summary>
        /// Start HandleFeatureInfos for a single IMasterFeatureHandler.
        /// </summary>
        private void StartFeatureRead(LinkedListNode<IMasterFeatureHandler> featureHandler)
        {
            _currentFeatureHandler = featureHandler;
            // The current node is stored before the call because the completion handler advances
            // from it; setting it afterwards would race a synchronous completion.
            _currentFeatureHandler.Value.HandleFeatureInfos(ReadWriteStatus.Read, false, false, true, true);
        }

        /// <summary>
        /// Move on to the next IMasterFeatureHandler. Start HandleFeatureInfos if there is a next IMasterFeatureHandler, else stop reading.
        /// </summary>
        private void ReadNextFeature()
        {
            // Handlers are read one after another: the next one starts only when the current one
            // reports ActionDone, and the end of the list finishes the activity.
            var node = _currentFeatureHandler.Next;
            if (node != null)
            {
                StartFeatureRead(node);
                return;
            }

            onAllFeaturesDoneHandler();
        }

        /// <summary>
        /// Called when the Bulk Read is complete.
        /// </summary>
        private void onAllFeaturesDoneHandler()
        {
            // Unhooks the same handlers that were attached during the run, so a later run of this
            // activity does not stack duplicate subscriptions. Only the first device's feature
            // handlers are visited, matching the set that was read.
            var firstDevice = _activityContent.DeviceFeatures.First();

            foreach (var masterFeatureHandler in firstDevice.Value)
            {
                masterFeatureHandler.ActionDone -= FeatureHandlerActionDone;
                foreach (var featureInfo in masterFeatureHandler.FeatureInfos)
                {
                    // Features that were never given a data handler have a null facade, so they
                    // are skipped rather than dereferenced.
                    if (featureInfo.DataHandlerFacade != null)
                    {
                        featureInfo.DataHandlerFacade.ErrorMessage -= DataHandlerFacade_ErrorMessage;
                    }
                }

            }

            // Success unless a collected result is NOT_SUCCESSFUL, CommunicationError or IN_PROGRESS; a null result list
            // also counts as success. The branches below may overwrite this value through
            // SendStepAndMessageToGui.
            _activityContent.LastExitCode =  (_results == null || (!_results.Any(r => r.Success == Success.NOT_SUCCESSFUL)
                                             && !_results.Any(r => r.Success == Success.CommunicationError) && !_results.Any(r => r.Success == Success.IN_PROGRESS))) ? ExitCode.Success : ExitCode.ReadFailure;

            // NOT_SUCCESSFUL outranks the others: only the first such result's message is shown,
            // falling back to the generic read-failure text when that message is null or empty.
            if (_results != null && _results.Any(r => r.Success == Success.NOT_SUCCESSFUL))
            {
                var message = _results.First(r => r.Success == Success.NOT_SUCCESSFUL).Message;
                SendStepAndMessageToGui(ReadFeatureDataActivityStep.AllFeaturesRead, ExitCode.ReadError, string.IsNullOrEmpty(message) ? Languages.Languages.PrefixWithErrorNumber(Languages.Resources.ComponentStrings.FeaturesHandler_Activity_ReadFeatureDataActivity_ReadFailure) : message);
            }
            else if (_results != null && _results.Any(r => r.Success == Success.CommunicationError) ||
                (_results != null && _results.Any(r => r.Success == Success.IN_PROGRESS)))
            {
                // CommunicationError or IN_PROGRESS results, with no NOT_SUCCESSFUL among them, end on the
                // AllFeaturesReadWithError step with ReadFailure rather than ReadError.
                SendStepAndMessageToGui(ReadFeatureDataActivityStep.AllFeaturesReadWithError, ExitCode.ReadFailure, Languages.Languages.PrefixWithErrorNumber(Languages.Resources.ComponentStrings.FeaturesHandler_Activity_ReadFeatureDataActivity_ReadFailure));
            }
            else
            {
                FinishAsSuccessful();
            }
        }

        private void InstanceOnErrorMessage(object sender, ResultEventArgs e)
        {
            InvokeLoggableEvent(e.Message, LoggableEventArgs.Levels.Error);
        }

        /// <summary>
        /// The Activity is done.
        /// </summary>
        private void FinishAsSuccessful()
        {
            InvokeDone(new SuccessPurpose());
        }

        /// <summary>
        /// Send a message to the Gui.
        /// </summary>
        private void SendStepAndMessageToGui(ReadFeatureDataActivityStep step, ExitCode code, string logMessage)
        {
            // This overwrites any exit code set before the call, so the code passed in here is the
            // one that stands.
            _activityContent.LastExitCode = code;

            // The step name and message are stored together so the user interface receives them as
            // a single value.
            _activityContent.StepAndGuiMessage = new TupleLogMessageStep(Enum.GetName(typeof(ReadFeatureDataActivityStep), step), logMessage);

            FinishAsUnsuccessful();
        }

        /// <summary>
        /// A feature can be read if the device has it or if it exists in software only.
        /// </summary>
        private bool IsFeatureAvailable(IFeatureInfo featureInfo)
        {
            // A feature missing on the device is still readable when it exists in software only;
            // any feature the device reports is always readable.
            if (!_activityContent.ReadDevice.HasFeature(featureInfo.FeatureSettings.FeatureId, featureInfo.FeatureSettings.FeatureIdExtension))
            {
                return featureInfo.IsSoftwareOnlyFeature;
            }

            return true;
        }

    }
}
