/*
 * Writes feature data to a device one master feature handler at a time and turns the collected
 * results into an exit code. RunActivity checks the first device entry's handler list.
 * RegisterMasterFeatureHandlerEvents then subscribes each handler and passes the first linked-list
 * node to FeatureHandle, which records that node as current and asks the handler to write.
 * FeaturesHandleComplete removes the subscriptions, derives the exit code from the results list
 * and finishes through either InvokeDone or FinishHandle. The activity content is shared state: it
 * supplies the device features, the device reader and the write-and-verify flag, and receives the
 * written features, the exit code and the step message.
 */
using ActivitiesInterface;
using CommLayerInterface;
using DeviceLayerInterface;
using FeaturesHandler.MasterFeatureHandler;
using FeatureGenerics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FeaturesHandler.Activity
{
    public partial class WriteFeatureDataActivity : global::ActivitiesInterface.Activity
    {
        private readonly IWriteFeatureDataActivityContent _activityContent;
        /// <summary>
        /// Node of the handler that is currently writing; being a linked-list node, it also reaches
        /// the handler that follows it.
        /// </summary>
        private LinkedListNode<IMasterFeatureHandler> _currentFeatureHandler;
        /// <summary>
        /// Results read by FeaturesHandleComplete; while this is null, the run counts as a success.
        /// </summary>
        private List<ResultEventArgs> _results;

        public WriteFeatureDataActivity(IWriteFeatureDataActivityContent activityContent, bool waitForUserInput) : base(activityContent, waitForUserInput)
        {
            _activityContent = activityContent;
        }

        public override string Name => Strings.LocalizedText26;

        /// <summary>
        /// Reports the step as None, the state before any writing.
        /// </summary>
        protected override void ResetActivity()
        {
            _activityContent.SetCurrentStep(Enum.GetName(typeof (WriteFeatureDataActivityStep),
                    WriteFeatureDataActivityStep.None));
        }

        protected override void RunActivity()
        {
            // A null feature map raises an exception instead of producing an exit code.
            if (_activityContent.DeviceFeatures == null)
            {
                throw new NullReferenceException();
            }

            if (!_activityContent.DeviceFeatures.Any())
            {
                _activityContent.LastExitCode = ExitCode.NoFeatureHandlingClassDefined;
                InvokeLoggableEvent(Languages.Resources.ComponentStrings.CmnActivityFinishedUnsuccessful,
                    LoggableEventArgs.Levels.Information);
                FinishHandle(
                    WriteFeatureDataActivityStep.None,
                    ExitCode.NoFeatureHandlingClassDefined,
                    ExitCode.NoFeatureHandlingClassDefined.ToString());
                return;
            }

            // Only the first device entry is used, here and in every later method.
            var deviceFeatures = _activityContent.DeviceFeatures.First();
            // Writing goes ahead only if at least one feature info of any handler is on the device
            // or is software-only; selection is not checked here. For example, two handlers whose
            // infos are all absent from the device end with NoFeatureIsSelected.
            if (!deviceFeatures.Value.SelectMany(df => df.FeatureInfos).Any(IsFeatureAvailable))
            {
                _activityContent.LastExitCode = ExitCode.NoFeatureIsSelected;
                InvokeLoggableEvent(Languages.Resources.ComponentStrings.CmnActivityFinishedUnsuccessful,
                    LoggableEventArgs.Levels.Information);
                FinishHandle(
                    WriteFeatureDataActivityStep.None,
                    ExitCode.NoFeatureIsSelected,
                    ExitCode.NoFeatureIsSelected.ToString());
                return;
            }

            RegisterMasterFeatureHandlerEvents();
        }

        private void OnFeatureHandlerErrorMessageEvent(object sender, ResultEventArgs resultEventArgs)
        {
            InvokeLoggableEvent(string.Format(
                Strings.LocalizedText24, resultEventArgs.Message,
                resultEventArgs.CommunicationAction, resultEventArgs.FeatureName), LoggableEventArgs.Levels.Error);
        }

        private void RegisterMasterFeatureHandlerEvents()
        {
            _activityContent.FeaturesWrittenToDevice = new List<IFeatureInfo>();

            var deviceFeatureHandlers = _activityContent.DeviceFeatures.First();
            foreach (var featureHandler in deviceFeatureHandlers.Value)
            {
                foreach (IFeatureInfo featureInfo in featureHandler.FeatureInfos)
                {
                    RegisterFeatureInfoEvents(featureHandler, featureInfo);
                }
            }

            var firstFeatureHandler = _activityContent.DeviceFeatures.First().Value.First;
            if (firstFeatureHandler != null)
            {
                FeatureHandle(firstFeatureHandler);
                return;
            }

            FeaturesHandleComplete();
        }

        private void RegisterFeatureInfoEvents(IMasterFeatureHandler masterFeatureHandler, IFeatureInfo featureInfo)
        {
            // Removing before adding keeps one subscription per handler although this runs once
            // per feature info: a handler with three infos is subscribed once, not three times.
            masterFeatureHandler.ActionDone -= FeatureHandler_ActionDone;
            masterFeatureHandler.ActionDone += FeatureHandler_ActionDone;
            // Passes null for the second event and sends history updates to the log.
            masterFeatureHandler.SetDataHandlerFacadeEvents(featureInfo, null, OnUpdateHistoryEvent);
        }

        private void FeatureHandle(LinkedListNode<IMasterFeatureHandler> featureHandler)
        {
            // Yields text such as "F1 ext1, F2 ext2" from the selected infos that are not
            // software-only; the text is empty when none qualify.
            string featureNames = string.Join(", ", featureHandler.Value.FeatureInfos
                .Where(info => info.Selected && !info.IsSoftwareOnlyFeature).Select(info => $"{info.Feature.FeatureId} {info.FeatureSettings.FeatureIdExtension}").ToArray());
            // Any on a string tests for characters, so this means at least one name was built.
            // Otherwise this handler's infos are neither recorded nor subscribed for errors, yet
            // the write below still runs.
            if (featureNames.Any())
            {
                InvokeLoggableEvent(string.Format("Writing features: {0}", featureNames), LoggableEventArgs.Levels.Error);
                foreach (IFeatureInfo featureInfo in featureHandler.Value.FeatureInfos)
                {
                    // Every info of the handler is recorded, including unselected and
                    // software-only ones.
                    _activityContent.FeaturesWrittenToDevice.Add(featureInfo);
                    featureInfo.DataHandlerFacade.ErrorMessage += OnFeatureHandlerErrorMessageEvent;
                }
            }

            _currentFeatureHandler = featureHandler;
            // Write mode with the content's write-and-verify flag; the remaining flags are fixed
            // values.
            _currentFeatureHandler.Value.HandleFeatureInfos(ReadWriteStatus.Write, false, _activityContent.WriteAndVerify, false, true);
        }

        private void UnRegisterMasterFeatureHandlerEvents()
        {
            foreach (var masterFeatureHandler in _activityContent.DeviceFeatures.First().Value)
            {
                foreach (var featureInfo in masterFeatureHandler.FeatureInfos)
                {
                    // Only non-null facades are detached, since a facade may be null here.
                    if (featureInfo.DataHandlerFacade != null)
                    {
                        featureInfo.DataHandlerFacade.ErrorMessage -= OnFeatureHandlerErrorMessageEvent;
                    }
                }

                masterFeatureHandler.ActionDone -= FeatureHandler_ActionDone;
            }
        }

        private void FeaturesHandleComplete()
        {
            UnRegisterMasterFeatureHandlerEvents();

            InvokeLoggableEvent(Strings.LocalizedText25, LoggableEventArgs.Levels.Error);
            // Any Fail, NOT_SUCCESSFUL or CommunicationError result gives FailedToWriteFeatures; a
            // null list, or one without those values, gives Success.
            _activityContent.LastExitCode = _results != null && (_results.Any(r => r.Success == Success.Fail)
                                                          || _results.Any(r => r.Success == Success.NOT_SUCCESSFUL)
                                                          || _results.Any(r => r.Success == Success.CommunicationError))
                ? ExitCode.FailedToWriteFeatures
                : ExitCode.Success;
            // A CommunicationError (refused or not verified) takes priority and reports the SaveToFile
            // step, using the first such result's message or the exit code name when it is empty.
            if (_results != null && _results.Any(r => r.Success == Success.CommunicationError))
            {
                var message = _results.First(r => r.Success == Success.CommunicationError).Message;
                FinishHandle(WriteFeatureDataActivityStep.SaveToFile,
                    ExitCode.FailedToWriteFeatures,
                    string.IsNullOrEmpty(message) ? ExitCode.FailedToWriteFeatures.ToString() : message);
                return;
            }

            // Fail or NOT_SUCCESSFUL with no communication error reports the Write step, with the
            // exit code name as its message.
            if (_results != null && (_results.Any(r => r.Success == Success.Fail) || _results.Any(r => r.Success == Success.NOT_SUCCESSFUL)))
            {
                FinishHandle(
                    WriteFeatureDataActivityStep.Write,
                    ExitCode.FailedToWriteFeatures,
                    ExitCode.FailedToWriteFeatures.ToString());
                return;
            }

            // On success the activity ends through InvokeDone instead of FinishAsUnsuccessful.
            HandleComplete();
        }

        private void OnUpdateHistoryEvent(object sender, ResultEventArgs e)
        {
            InvokeLoggableEvent(e.Message, LoggableEventArgs.Levels.Information);
        }

        private void HandleComplete()
        {
            InvokeDone(new SuccessPurpose());
        }

        private void FinishHandle(WriteFeatureDataActivityStep step, ExitCode code, string logMessage)
        {
            // Overwrites any exit code set before, such as the one derived in
            // FeaturesHandleComplete.
            _activityContent.LastExitCode = code;
            // Pairs the step name, such as "Write", with the message.
            _activityContent.StepAndGuiMessage = new Tuple<string, string>(
                Enum.GetName(typeof(WriteFeatureDataActivityStep), step), logMessage);
            FinishAsUnsuccessful();
        }

        private bool IsFeatureAvailable(IFeatureInfo featureInfo)
        {
            // A feature counts as available when the read device reports its id and extension, or
            // when it is software-only.
            return _activityContent.ReadDevice.HasFeature(featureInfo.FeatureSettings.FeatureId, featureInfo.FeatureSettings.FeatureIdExtension)
                   || featureInfo.IsSoftwareOnlyFeature;
        }

    }
}
