using System;
using System.Collections.Generic;
using System.Linq;
using CommLayer.DataHandlers;
using CommLayerInterface;
using FeatureGenerics;
using FeatureGenerics.Interfaces;
using FeaturesHandler.DataHandler;
using FeaturesHandler.ViewModel;

namespace FeaturesHandler.MasterFeatureHandler
{
    public class MasterFeatureHandlerBase : IMasterFeatureHandler
    {
        // Internals start---
        protected LinkedList<IFeatureInfo> FeatureInfosToHandle { get; } = new LinkedList<IFeatureInfo>();

        /// <summary>
        /// ActionDone event handler for handling of resulting event args.
        /// </summary>
        public event EventHandler<MasterFeatureHandlerResultEventArgs> ActionDone;

        /// <summary>
        /// The combined events counter tracks if communications for all function modules are done.
        /// When all communications are done a refresh of viewmodel binding is connonly done.
        /// </summary>
        private int _combinedFeaturesCounter = -1;

        private MasterFeatureHandlerResultEventArgs _results;

        public List<IFeatureInfo> FeatureInfos { get; }

        protected IFeatureInfo CurrentFeatureInfoHandled { get; set; }

        protected ReadWriteStatus Status { get; private set; }

        protected bool RecoveryExecuting { get; private set; }

        protected bool WriteAndVerify { get; private set; }

        public MasterFeatureHandlerBase()
        {
            FeatureInfos = new List<IFeatureInfo>();
        }

        public void AddFeatureInfo(IFeatureInfo featureInfo)
        {
            if (featureInfo != null)
            {
                FeatureInfos.Add(featureInfo);
            }
        }

        public IFeatureInfo GetFeatureInfo(string featureId)
        {
            // Returns the first feature info with a matching id, or null if none matches.
            return FeatureInfos.Find(x => x.Feature.FeatureId == featureId);
        }

        /// <summary>
        /// Set events for data handler facade.
        /// </summary>
        /// <param name="featureInfo">Feature info.</param>
        /// <param name="highLevelLoggingHandler">HighLevelLogging event handler.</param>
        /// <param name="errorMessageHandler">ErrorMessage event handler.</param>
        public void SetDataHandlerFacadeEvents(IFeatureInfo featureInfo, EventHandler<HighLevelLoggingEventArgs> highLevelLoggingHandler = null, EventHandler<ResultEventArgs> errorMessageHandler = null)
        {
            // Detaching first means calling this again for the same feature info does not add the
            // handlers twice, so one completion never advances the queue twice.
            RemoveDataHandlerFacadeEvents(featureInfo, highLevelLoggingHandler, errorMessageHandler); // Make sure these events are only attached to the data handler facade once per feature info.

            // A master feature is driven by its script handlers, each reporting separately. Other
            // features complete through the facade's own events.
            if (featureInfo.ViewModel is MasterViewModel)
            {
                foreach (var scriptDataHandler in featureInfo.DataHandlerFacade.ScriptHandlers)
                {
                    scriptDataHandler.ReadDone += ScriptLightConfigReadDone;
                    scriptDataHandler.WriteDone += ScriptLightConfigWriteDone;
                }
            }
            else
            {
                featureInfo.DataHandlerFacade.ReadDone += CommunicationDone;
                featureInfo.DataHandlerFacade.WriteDone += CommunicationDone;
                featureInfo.DataHandlerFacade.VerifyDone += CommunicationDone;
            }
            featureInfo.DataHandlerFacade.HighLevelLogging += highLevelLoggingHandler;
            featureInfo.DataHandlerFacade.ErrorMessage += errorMessageHandler;
        }

        /// <summary>
        /// Remove events for data handler facade.
        /// </summary>
        /// <param name="featureInfo">Feature info.</param>
        /// <param name="highLevelLoggingHandler">HighLevelLogging event handler.</param>
        /// <param name="errorMessageHandler">ErrorMessage event handler.</param>
        public void RemoveDataHandlerFacadeEvents(IFeatureInfo featureInfo, EventHandler<HighLevelLoggingEventArgs> highLevelLoggingHandler = null, EventHandler<ResultEventArgs> errorMessageHandler = null)
        {
            if (featureInfo.ViewModel is MasterViewModel)
            {
                foreach (var scriptDataHandler in featureInfo.DataHandlerFacade.ScriptHandlers)
                {
                    scriptDataHandler.ReadDone -= ScriptLightConfigReadDone;
                    scriptDataHandler.WriteDone -= ScriptLightConfigWriteDone;
                }
            }
            else
            {
                featureInfo.DataHandlerFacade.ReadDone -= CommunicationDone;
                featureInfo.DataHandlerFacade.WriteDone -= CommunicationDone;
                featureInfo.DataHandlerFacade.VerifyDone -= CommunicationDone;
            }
            featureInfo.DataHandlerFacade.HighLevelLogging -= highLevelLoggingHandler;
            featureInfo.DataHandlerFacade.ErrorMessage -= errorMessageHandler;
        }

        public void HandleFeatureInfos(ReadWriteStatus status, bool recoveryExecuting, bool writeAndVerify, bool ignoreWrittenFeatures = false, bool ignoreSoftwareOnlyFeatures = false)
        {
            // A new result list is made for every run, so ActionDone only carries outcomes from
            // this call.
            _results = new MasterFeatureHandlerResultEventArgs(new List<ResultEventArgs>());

            Status = status;
            RecoveryExecuting = recoveryExecuting;
            WriteAndVerify = writeAndVerify;

            FeatureInfosToHandle.Clear();

            foreach (var featureInfo in FeatureInfos)
            {
                // Events are suspended on every feature, not only the queued ones.
                // InvokeActionDone resumes them all, so both sides must cover the same set.
                featureInfo.ViewModel.SuspendEvents();
            }

            foreach (var featureInfotoHandle in GetFeatureInfosToHandle(ignoreWrittenFeatures, ignoreSoftwareOnlyFeatures))
            {
                FeatureInfosToHandle.AddLast(featureInfotoHandle);
            }

            // Enable the master feature to wait for events from function modules.
            if (FeatureInfosToHandle.Count > 0)
            {
                // Only the first queued feature is checked for being the master. The combined
                // counter is armed only when the master leads the queue. Otherwise it keeps its
                // previous value, -1 after a finished combined run.
                var masterViewModel = FeatureInfosToHandle.First.Value.ViewModel as MasterViewModel;
                if (masterViewModel != null)
                {
                    _combinedFeaturesCounter = masterViewModel.ViewModels.Count;
                }
            }

            var feature = FeatureInfosToHandle.First;

            if (feature != null)
            {
                HandleNextFeatureInfo(feature);
            }
            else
            {
                // With nothing selected, the run ends at once. ActionDone still fires, with an
                // empty result list.
                InvokeViewModelChanges();
            }
        }

        public bool CanRead()
        {
            // A feature without a data handler facade counts as able, so one such feature makes
            // this true. An empty feature list gives false. The other Can methods follow the same
            // rule.
            return FeatureInfos.Any(f => f.DataHandlerFacade != null ? f.DataHandlerFacade.CanRead : true);
        }

        public bool CanWrite()
        {
            return FeatureInfos.Any(f => f.DataHandlerFacade != null ? f.DataHandlerFacade.CanWrite : true);
        }

        public bool CanReset()
        {
            return FeatureInfos.Any(f => f.DataHandlerFacade != null ? f.DataHandlerFacade.CanReset : true);
        }

        public bool CanLoad()
        {
            return FeatureInfos.Any(f => f.DataHandlerFacade != null ? f.DataHandlerFacade.CanLoad : true);
        }

        public bool CanSave()
        {
            return FeatureInfos.Any(f => f.DataHandlerFacade != null ? f.DataHandlerFacade.CanSave : true);
        }

        protected virtual IEnumerable<IFeatureInfo> GetFeatureInfosToHandle(bool ignoreWrittenFeatures = false, bool ignoreSoftwareOnlyFeatures = false)
        {
            return FeatureInfos.Where(f => PassesFeatureFilters(ignoreWrittenFeatures, ignoreSoftwareOnlyFeatures, f));
        }

        /// <summary>
        /// Issues one asynchronous operation for the node. The next node is started from
        /// CommunicationDone when the operation reports back, so only one feature is in progress at
        /// a time. A status not listed below starts nothing, and the run then never completes.
        /// </summary>
        protected virtual void HandleNextFeatureInfo(LinkedListNode<IFeatureInfo> feature)
        {
            IFeatureInfo featureInfo = feature.Value;

            CurrentFeatureInfoHandled = featureInfo;

            if (Status == ReadWriteStatus.Read)
            {
                featureInfo.DataHandlerFacade.Read();
            }
            else if (Status == ReadWriteStatus.Write || Status == ReadWriteStatus.WriteAndVerify || Status == ReadWriteStatus.WriteOnly)
            {
                // WriteOnly always writes without verifying. Write and WriteAndVerify add
                // verification when asked for, or while recovery is running.
                if (Status != ReadWriteStatus.WriteOnly && (WriteAndVerify || RecoveryExecuting))
                {
                    featureInfo.DataHandlerFacade.WriteAndVerify();
                }
                else
                {
                    featureInfo.DataHandlerFacade.Write();
                }
            }
            else if (Status == ReadWriteStatus.Verify)
            {
                featureInfo.DataHandlerFacade.Verify();
            }
            else if (Status == ReadWriteStatus.Reset)
            {
                featureInfo.DataHandlerFacade.Reset();
            }
        }

        protected virtual void InvokeViewModelChanges()
        {
            // Only the handled features are told their view model changed. Unselected or filtered
            // ones are left as they were.
            foreach (IFeatureInfo featureInfo in FeatureInfosToHandle)
            {
                featureInfo.ViewModel.InvokeViewModelChanged(true);
            }

            InvokeActionDone();
        }

        protected void InvokeActionDone()
        {
            // This runs before ActionDone so that handlers of ActionDone see view models with
            // events active again.
            foreach (IFeatureInfo featureInfo in FeatureInfos)
            {
                featureInfo.ViewModel.ResumeEvents();
            }

            ActionDone?.Invoke(this, _results);
        }

        protected void CommunicationDone(object sender, ResultEventArgs e)
        {
            // Completion events that arrive before any feature has been handled are ignored and
            // leave no result.
            if (CurrentFeatureInfoHandled == null)
            {
                return;
            }

            // Save successful communication result returned events for later use.
            _results.ResultEventArgs.Add(new ResultEventArgs(e.FeatureName, e.Success, e.Message, e.CommunicationAction));

            // Handle next feature info to read, verify or write for this view model.
            LinkedListNode<IFeatureInfo> featureInfo = FeatureInfosToHandle.Find(CurrentFeatureInfoHandled);

            // When the current feature was the last queued, or is no longer in the queue, the run
            // ends. The views are refreshed and ActionDone is raised.
            if (featureInfo?.Next == null)
            {
                InvokeViewModelChanges();
                return;
            }

            HandleNextFeatureInfo(featureInfo.Next);
        }

        /// <summary>
        /// Function gives a negative result if one of the filters applies to the feature info parameter.
        /// </summary>
        /// <param name="ignoreWrittenFeatures">If ignore written features.</param>
        /// <param name="ignoreSoftwareOnlyFeatures">If ignore software only features.</param>
        /// <param name="f">Feature info to be checked against filters.</param>
        /// <returns>The function gives a positive result when the feature info object does not raise any filter flags enabled and the feature is selected. Otherwise the result is a negative value.</returns>
        private static bool PassesFeatureFilters(bool ignoreWrittenFeatures, bool ignoreSoftwareOnlyFeatures, IFeatureInfo f)
        {
            // A feature is handled only when it is selected and passes both enabled filters.
            // Previously written features are skipped when ignoreWrittenFeatures is set, and
            // software-only features are skipped when ignoreSoftwareOnlyFeatures is set.
            return !(ignoreWrittenFeatures && f.IsWrittenToDevice) && (!ignoreSoftwareOnlyFeatures || f.IsSoftwareOnlyFeature == false) && f.Selected;
        }

        private void ScriptLightConfigReadDone(object sender, ResultEventArgs e)
        {
            // Only events from script handlers count toward the combined counter.
            if (!(sender is IScriptDataHandler))
            {
                return;
            }

            // Handle number of combined events varies when number of Profiles changes for ALO etc
            _combinedFeaturesCounter--;

            // The counter starts at the number of child view models of the master feature. Each
            // script handler's event lowers it, and only the event that brings it to exactly 0
            // goes on. With 3 child view models, the first two events return early and the third
            // continues. A stray event while the counter is -1 moves it to -2, which never passes
            // this check.
            if (_combinedFeaturesCounter != 0)
            {
                return;
            }

            var masterViewModel = FeatureInfosToHandle?.First?.Value?.ViewModel as MasterViewModel;
            if (masterViewModel != null)
            {
                masterViewModel.Validate();
            }

            // The counter is disarmed before moving on, so later script events cannot complete the
            // master again.
            _combinedFeaturesCounter = -1;

            // Only the last script handler to report reaches here, and the counter is back at -1,
            // so the master feature is advanced exactly once per read. Its last event args stand
            // for the whole combined read.
            CommunicationDone(sender, e);
        }

        private void ScriptLightConfigWriteDone(object sender, ResultEventArgs e)
        {
            if (!(sender is IScriptDataHandler))
            {
                return;
            }

            // Handle number of combined events varies when number of Profiles changes for ALO etc
            _combinedFeaturesCounter--;

            if (_combinedFeaturesCounter != 0)
            {
                return;
            }

            // A write the facade verifies goes on to its read-back, whose last read carries the
            // result of the comparison.
            if (e.CommunicationAction == CommunicationAction.WriteAndVerify
                && (e.Success == Success.SUCCESSFUL || e.Success == Success.Warning)
                && CurrentFeatureInfoHandled.DataHandlerFacade.CanRead)
            {
                _combinedFeaturesCounter = ((MasterViewModel)FeatureInfosToHandle.First.Value.ViewModel).ViewModels.Count;
                return;
            }

            if (FeatureInfos.Count > 0)
            {
                // The combined write result is reported under the first registered feature's
                // settings id rather than the name the script handler gave. If FeatureSettings is
                // null, the name becomes null.
                e.FeatureName = FeatureInfos[0].FeatureSettings?.FeatureId;
            }

            _combinedFeaturesCounter = -1;

            CommunicationDone(sender, e);
        }
    }
}
