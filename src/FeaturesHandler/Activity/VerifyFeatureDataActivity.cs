using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ActivitiesInterface;
using CommLayerInterface;
using DeviceLayerInterface;
using FeaturesHandler.DataHandler;
using FeaturesHandler.MasterFeatureHandler;
using FeatureGenerics;
using Languages.Resources;
using NetworkLayout;
using Utility;

namespace FeaturesHandler.Activity
{
    public partial class VerifyFeatureDataActivity : global::ActivitiesInterface.Activity
    {
        #region Global variables

        readonly IVerifyFeatureDataActivityContent _activityContent;
        LinkedList<IMasterFeatureHandler> _featuresWrittenToDevicesHandlers;
        LinkedListNode<IMasterFeatureHandler> _currentFeatureHandler;
        List<ResultEventArgs> _results;

        #endregion Global variables

        #region Constructor

        public VerifyFeatureDataActivity(IVerifyFeatureDataActivityContent activityContent, bool waitForUserInput)
            : base(activityContent, waitForUserInput)
        {
            _activityContent = activityContent;
        }

        #endregion Constructor

        #region Activity base overrides

        public override string Name
        {
            get { return Strings.LocalizedText23; }
        }

        protected override void ResetActivity()
        {
            // Each run starts again from the Read step.
            _activityContent.SetCurrentStep(Enum.GetName(typeof(VerifyFeatureDataActivityStep), VerifyFeatureDataActivityStep.Read));
        }

        protected override void RunActivity()
        {
            if (_activityContent.WriteAndVerify)
            {
                if (_activityContent.FeaturesWrittenToDevice.Any() && _activityContent.DeviceFeatures.Any())
                {
                    // write mode was activated prior to this step.

                    #region find the masterFeatureHandlers we need to work from

                    // use the same memoryareahandlers as the writeoperation to ensure same comparison
                    _featuresWrittenToDevicesHandlers = new LinkedList<IMasterFeatureHandler>();
                    foreach (var kvp in _activityContent.DeviceFeatures)
                    {
                        LinkedList<IMasterFeatureHandler> handlers = kvp.Value;
                        foreach (var h in handlers)
                        {
                            // check for written feature
                            bool found = _activityContent.FeaturesWrittenToDevice.Any(fi => fi.Feature.FeatureId.Equals(h.FeatureInfos.First()?.Feature.FeatureId));
                            if (!found)
                                continue;

                            _featuresWrittenToDevicesHandlers.AddLast(h);
                        }
                    }

                    #endregion find the masterFeatureHandlers we need to work from

                    #region register the necessary event handlers

                    foreach (IMasterFeatureHandler featureHandler in _featuresWrittenToDevicesHandlers)
                    {
                        foreach (IFeatureInfo featureInfo in featureHandler.FeatureInfos)
                        {
                            RegisterEventsForFeature(featureHandler, featureInfo);
                        }
                    }

                    #endregion register the necessary event handlers

                    // With an empty list, results are evaluated immediately. _results is still
                    // null then, which counts as success.
                    LinkedListNode<IMasterFeatureHandler> feature = _featuresWrittenToDevicesHandlers.First;
                    if (feature != null)
                        StartHandlingFeature(feature);
                    else
                        EvaluateResults();
                    return;
                }

                // WriteAndVerify was requested, but either nothing was written or there are no
                // device features, so verification is skipped.
                _activityContent.LastExitCode = ExitCode.Skipped;

                InvokeLoggableEvent(ComponentStrings.ResourceManager.GetString("WriteAndVerify", CultureInfo.CreateSpecificCulture("en-US")), LoggableEventArgs.Levels.Info);

                SetStepAndReportFinish(VerifyFeatureDataActivityStep.Read, ExitCode.Skipped, ResourceAccess.IntAt(133).ToString());
                return;
            }

            // WriteAndVerify is off, so nothing needs verifying and the activity completes as
            // successful.
            InvokeDone();
        }

        /// <summary>
        /// All events eventually end up here. It's the place to evaluate if there is any more we can do, or if the activity should finish.
        /// </summary>
        void EvaluateResults()
        {
            // De-register events that were registered prior to read operation
            UnregisterAllEvents();

            InvokeLoggableEvent(Strings.LocalizedText22, LoggableEventArgs.Levels.Debug);

            #region Set the last exit code = success or cancellation

            // Exit code is Success when no results were collected, and also when no result carries
            // one of the three statuses below; any one of them yields Cancelled. The later
            // branches may still overwrite this through SetStepAndReportFinish.
            if (_results == null || (!_results.Any(r => r.Success == Success.CommunicationError) && !_results.Any(r => r.Success == Success.IN_PROGRESS) && !_results.Any(r => r.Success == Success.NOT_SUCCESSFUL)))
            {
                _activityContent.LastExitCode = ExitCode.Success;
            }
            else
            {
                _activityContent.LastExitCode = ExitCode.Cancelled;
            }

            #endregion Set the last exit code = success or cancellation

            #region Stop the activity if verification failed

            // A NOT_SUCCESSFUL result (no answer) takes precedence over the other two. It ends the
            // activity in the NoReachableDevices step, using the first such result's message, or
            // the resource text when that message is null or empty.
            if (_results != null && _results.Any(r => r.Success == Success.NOT_SUCCESSFUL))
            {
                string message = _results.First(r => r.Success == Success.NOT_SUCCESSFUL).Message;
                SetStepAndReportFinish(VerifyFeatureDataActivityStep.NoReachableDevices, ExitCode.Error, string.IsNullOrEmpty(message) ? ResourceAccess.IntAt(135).ToString() : message);
                return;
            }

            if (_results != null && (_results.Any(r => r.Success == Success.CommunicationError) || _results.Any(r => r.Success == Success.IN_PROGRESS)))
            {
                // Lists every feature whose result was a CommunicationError or IN_PROGRESS. A
                // feature reported more than once appears more than once in the list.
                string failing = string.Join(", ", _results.Where(r => r.Success == Success.CommunicationError || r.Success == Success.IN_PROGRESS).Select(r => r.FeatureName).ToList());
                InvokeLoggableEvent(ComponentStrings.FeaturesHandler_Activity_VerifyFeatureDataActivity_VerifyFailure + ": " + failing, LoggableEventArgs.Levels.Debug);

                SetStepAndReportFinish(VerifyFeatureDataActivityStep.Fail, ExitCode.Error, ResourceAccess.IntAt(136).ToString());
                return;
            }

            #endregion Stop the activity if verification failed

            InvokeDone();
        }

        void SetStepAndReportFinish(VerifyFeatureDataActivityStep step, ExitCode code, string logMessage)
        {
            _activityContent.LastExitCode = code;
            _activityContent.StepAndGuiMessage = new Tuple<string, string>(Enum.GetName(typeof(VerifyFeatureDataActivityStep), step), logMessage);
            // Every outcome that comes through here ends the activity as unsuccessful, including
            // Skipped. LastExitCode and StepAndGuiMessage tell the outcomes apart.
            FinishAsUnsuccessful();
        }

        #endregion Activity base overrides

        #region Private methods

        /// <summary>
        /// Only logs. Failure outcomes are decided from _results in EvaluateResults.
        /// </summary>
        void OnErrorMessage(object sender, ResultEventArgs resultEventArgs)
        {
            InvokeLoggableEvent(string.Format(Strings.LocalizedText21, resultEventArgs.Message, resultEventArgs.CommunicationAction, resultEventArgs.FeatureName), LoggableEventArgs.Levels.Debug);
        }

        void RegisterEventsForFeature(IMasterFeatureHandler masterFeatureHandler, IFeatureInfo featureInfo)
        {
            // Removing before adding keeps ActionDone subscribed exactly once, even though this
            // runs once per FeatureInfo of the same handler.
            masterFeatureHandler.ActionDone -= OnMasterFeatureHandlerActionDone;   // remove it in case it was already added
            masterFeatureHandler.ActionDone += OnMasterFeatureHandlerActionDone;

            masterFeatureHandler.SetDataHandlerFacadeEvents(featureInfo, null, OnMasterFeatureHandlerStarting);
        }

        /// <summary>
        /// If events were registered on feature handlers, prior to read operation,
        /// they need to be de-registered or there is a risk they will call methods
        /// that use invalid values.
        /// </summary>
        void UnregisterAllEvents()
        {
            // Unsubscribing a handler that was never attached has no effect, so every written
            // handler can be cleared here whether or not it was started.
            foreach (IMasterFeatureHandler h in _featuresWrittenToDevicesHandlers)
            {
                foreach (IFeatureInfo fi in h.FeatureInfos)
                {
                    if (fi.DataHandlerFacade != null)
                    {
                        fi.DataHandlerFacade.ErrorMessage -= OnErrorMessage;
                    }
                }
                h.ActionDone -= OnMasterFeatureHandlerActionDone;
            }
        }

        private void StartHandlingFeature(LinkedListNode<IMasterFeatureHandler> featureHandler)
        {
            string networkInfo = string.Join(", ", featureHandler.Value.FeatureInfos.Where(fi => !fi.IsSoftwareOnlyFeature && fi.Selected).Select(info => string.Format("{0}{1}", info.Feature.FeatureId, info.FeatureSettings.FeatureIdExtension)).ToArray());

            // networkInfo is empty when every FeatureInfo is software-only or unselected. In that
            // case no device line is logged and no ErrorMessage handlers are attached, but the
            // handler still runs below.
            if (networkInfo.Any())
            {
                HashSet<NetworkAddress> networkAddresses = FetchNetworkTargetDevices();
                string verifyInfo = "Verifying " + networkInfo + " on " + GetFeatureDeviceNetworkAddress(featureHandler.Value) + ", " + string.Format("device {0} of {1}", IdentifyDevicePositionToVerifyAgainst(featureHandler.Value, networkAddresses), networkAddresses.Count);
                InvokeLoggableEvent(verifyInfo, LoggableEventArgs.Levels.Debug);

                foreach (IFeatureInfo info in featureHandler.Value.FeatureInfos)
                {
                    // Each subscription here is matched by the removal in UnregisterAllEvents,
                    // which skips FeatureInfos whose DataHandlerFacade is null.
                    info.DataHandlerFacade.ErrorMessage += OnErrorMessage;
                }
            }

            // The current node is kept so the ActionDone handling can move to the next node in the
            // linked list.
            _currentFeatureHandler = featureHandler;
            _currentFeatureHandler.Value.HandleFeatureInfos(CommLayerInterface.ReadWriteStatus.Verify, false, _activityContent.WriteAndVerify, false, true);
        }

        #region new event handlers

        private void OnMasterFeatureHandlerStarting(object sender, ResultEventArgs e)
        {
            InvokeLoggableEvent(e.Message, LoggableEventArgs.Levels.Info);
        }

        private void InvokeDone()
        {
            InvokeDone(new SuccessPurpose());
        }

        #endregion new event handlers

        #region helper methods

        /// <summary>
        /// Utility method to get the networkaddress of the device a feature is connected to. 
        /// </summary>
        /// <param name="featureHandler"> the featurehandler the address comes from.</param>
        /// <returns></returns>
        private string GetFeatureDeviceNetworkAddress(IMasterFeatureHandler featureHandler)
        {
            // FttOsdh features reach their node through the first script handler of the
            // DataHandlerFacade. All other features use their own ScriptHandler.
            if (featureHandler.FeatureInfos.First().Feature.FeatureId == FeatureSet.FttOsdh.FeatureId)
            {
                return string.Format("{0}", featureHandler.FeatureInfos.First().DataHandlerFacade.ScriptHandlers.First().ReadNode.Address) + "/" + featureHandler.FeatureInfos.First().DataHandlerFacade.ScriptHandlers.First().ReadNode.Name;
            }
            return string.Format("{0}/{1}", featureHandler.FeatureInfos.First().ScriptHandler.ReadNode.Address, featureHandler.FeatureInfos.First().ScriptHandler.ReadNode.Name);
        }

        /// <summary>
        /// One address per device. Several written features on the same device collapse into a
        /// single entry, so the count reflects devices, not features.
        /// </summary>
        private HashSet<NetworkAddress> FetchNetworkTargetDevices()
        {
            HashSet<NetworkAddress> result = new HashSet<NetworkAddress>();
            foreach (IMasterFeatureHandler feature in _featuresWrittenToDevicesHandlers)
            {
                //If we are working with a fttosdh we need to acces this a little differently
                if (feature.FeatureInfos.First().Feature.FeatureId == FeatureSet.FttOsdh.FeatureId)
                {
                    result.Add(feature.FeatureInfos.First().DataHandlerFacade.ScriptHandlers.First().ReadNode.Address);
                }
                else
                {
                    result.Add(feature.FeatureInfos.First().ScriptHandler.ReadNode.Address);
                }
            }
            return result;
        }
        /// <summary>
        /// Gets the position of the device the feature is connected to among the target devices, counted from one.
        /// </summary>
        /// <param name="featureHandler" >Handler that holds the feature to verify. </param>
        /// <param name="networkDevices">A list of all the devices in the network</param>
        /// <returns>The position of the device in the network devices.</returns>
        private int IdentifyDevicePositionToVerifyAgainst(IMasterFeatureHandler featureHandler, HashSet<NetworkAddress> networkDevices)
        {
            //if featurehandler has fttosdh one of our special features
            if (featureHandler.FeatureInfos.First().Feature.FeatureId == FeatureSet.FttOsdh.FeatureId)
            {
                // Gives the 1-based position of this handler's address in the set's enumeration
                // order. For example, the second address enumerated returns 2, which the log
                // prints as "device 2 of N". First() throws if the address is absent, but the set
                // was built from the same handlers.
                return networkDevices.Select((item, idx) => new { item, idx }).First(x => x.item == featureHandler.FeatureInfos.First().DataHandlerFacade.ScriptHandlers.First().ReadNode.Address).idx + 1;
            }
            return networkDevices.Select((item, idx) => new { item, idx }).First(x => x.item == featureHandler.FeatureInfos.First().ScriptHandler.ReadNode.Address).idx + 1;
        }
        #endregion helper methods

        #endregion Private methods
    }
}
