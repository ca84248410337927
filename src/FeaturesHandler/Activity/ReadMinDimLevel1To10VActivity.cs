/*
 * Reads the 1-10V minimum dim level from the read device when the activity content asks for it,
 * and otherwise succeeds at once. The read runs asynchronously through a master feature handler
 * that holds only this feature's info. The level reaches the content through the view model's
 * replacement event, read errors arrive through data handler facade events, and the outcome comes
 * from ActionDone. Each failure path sets StepAndGuiMessage to the ReadMinDimLevel1To10V step with
 * its own exit code before calling FinishAsUnsuccessful.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ActivitiesInterface;
using CommLayer.InterfaceProxy;
using CommLayerInterface;
using DatabaseHandler.EcoFactoryLink;
using FeatureAoc;
using FeatureGenerics;
using FeatureMinDimLevel1To10V;
using FeatureStartFadeUpTime;
using FeaturesHandler.DataHandler;
using FeaturesHandler.FeatureFactories;
using FeaturesHandler.MasterFeatureHandler;
using Utility;
using Feature = FeatureGenerics.Feature;

namespace FeaturesHandler.Activity
{
    public class ReadMinDimLevel1To10VActivity : ActivitiesInterface.Activity
    {
        private readonly IReadMinDimLevel1To10VActivityContent _activityContent;
        /// <summary>
        /// These three fields are set only in ReadMinDimLevel1To10VFeature, and the event handlers
        /// below rely on them being set before any event fires.
        /// </summary>
        private MinDimLevel1To10VViewModel _viewModel;
        private IFeatureInfo _minDimLevel1To10VFeatureInfo;
        private IMasterFeatureHandler _masterFeatureHandler;

        public ReadMinDimLevel1To10VActivity(IReadMinDimLevel1To10VActivityContent activityContent,
            bool waitForUserInput)
            : base(activityContent, waitForUserInput)
        {
            _activityContent = activityContent;
            // This is the default factory; the internal setter lets another factory be put in its
            // place before the activity runs.
            FeatureFactory = new WorkflowFeatureFactory();
        }

        public override string Name
        {
            get { return Strings.LocalizedText15; }
        }

        internal IFeatureFactory FeatureFactory { get; set; }

        protected override void ResetActivity()
        {
            // A reset always returns the step to Start, whatever step a previous run reached.
            _activityContent.SetCurrentStep(
                Enum.GetName(typeof (ReadMinDimLevel1To10VActivityStep), ReadMinDimLevel1To10VActivityStep.Start));
        }

        protected override void RunActivity()
        {
            // When no read is requested, the device is not touched and the activity succeeds.
            if (!_activityContent.ShouldReadMinDimLevel1To10V)
                InvokeDone(new SuccessPurpose());
            else
            {
                ReadMinDimLevel1To10VFeature();
            }
        }

        private void ReadMinDimLevel1To10VFeature()
        {

            // The device's own feature list is checked first; if it lacks the feature, the
            // activity fails with ReadingLightLevelFailed35 before any handler is built.
            if (_activityContent.ReadDevice.Features.Exists(x => x.FeatureId == FeatureSet.MinDimLevelOneToTenVolt.FeatureId))
            {
                // Every feature of the device is initialized, but only the minimum dim level info
                // is picked out and used afterwards.
                var featureInfos = FeatureFactory.InitializeFeatures(_activityContent.ReadDevice.Features, _activityContent.ReadDevice).ToList();
                _minDimLevel1To10VFeatureInfo = featureInfos.Find(x => x.Feature.FeatureId == FeatureSet.MinDimLevelOneToTenVolt.FeatureId);

                // A new handler is built on each run, so handlers from earlier runs are not
                // reused.
                _masterFeatureHandler = new MasterFeatureHandlerBase();

                // The view model must be a MinDimLevel1To10VViewModel, or the cast throws
                // InvalidCastException.
                _viewModel = (MinDimLevel1To10VViewModel)_minDimLevel1To10VFeatureInfo.ViewModel;
                // The read level arrives through the view model being replaced, which a failed read
                // raises too; ActionDone, raised after it, decides the outcome.
                _viewModel.ViewModelReplaced += OnViewModelReplaced;

                _masterFeatureHandler.AddFeatureInfo(_minDimLevel1To10VFeatureInfo);

                // ActionDone is subscribed before the read is started at the last step, so its
                // completion cannot be missed.
                _masterFeatureHandler.ActionDone += OnMasterFeatureHandlerReadDone;

                _activityContent.FeaturesHandlerInitializers.InitViewModelsAndDataHandlers(_activityContent.ReadDevice,
                    new List<IFeatureInfo> { _minDimLevel1To10VFeatureInfo }, null);

                // Error events are wired before the read starts, and are unhooked again once
                // ActionDone fires.
                _masterFeatureHandler.SetDataHandlerFacadeEvents(_minDimLevel1To10VFeatureInfo, null, OnReadError);

                // This starts the read, and results come back only through the three handlers
                // wired above.
                _masterFeatureHandler.HandleFeatureInfos(ReadWriteStatus.Read, true, true, true, true);
            }
            else
            {
                _activityContent.StepAndGuiMessage = new Tuple<string, string>(
                    Enum.GetName(typeof(ReadMinDimLevel1To10VActivityStep),
                        ReadMinDimLevel1To10VActivityStep.ReadMinDimLevel1To10V),
                    ((int) ExitCode.ReadingLightLevelFailed35).ToString());
                FinishAsUnsuccessful();
            }
        }

        private void OnViewModelReplaced(object sender, EventArgs e)
        {
            // Unsubscribe first so a later replacement cannot store the level a second time.
            _viewModel.ViewModelReplaced -= OnViewModelReplaced;

            // The read level is stored and the step is moved to
            // VerifyMinDimLevel1To10VReadSuccess, but success is still decided later by
            // ActionDone.
            _activityContent.ReadLightLevel = _viewModel.LightLevel.Value;
            _activityContent.SetCurrentStep(
                Enum.GetName(typeof(ReadMinDimLevel1To10VActivityStep),
                    ReadMinDimLevel1To10VActivityStep.VerifyMinDimLevel1To10VReadSuccess));
        }
        
        /// <summary>
        /// A read error fails the activity with ReadDeviceFailed36, which is distinct from the
        /// codes 35 and 37 used on the other failure paths.
        /// </summary>
        private void OnReadError(object sender, ResultEventArgs e)
        {
            _activityContent.StepAndGuiMessage = new Tuple<string, string>(
                Enum.GetName(typeof(ReadMinDimLevel1To10VActivityStep),
                    ReadMinDimLevel1To10VActivityStep.ReadMinDimLevel1To10V),
                ((int)ExitCode.ReadDeviceFailed36).ToString());
            FinishAsUnsuccessful();
        }

        private void OnMasterFeatureHandlerReadDone(object sender, MasterFeatureHandlerResultEventArgs e)
        {
            // Both subscriptions are removed first, so a repeated ActionDone or a late error
            // cannot finish the activity a second time.
            _masterFeatureHandler.ActionDone -= OnMasterFeatureHandlerReadDone;

            _masterFeatureHandler.RemoveDataHandlerFacadeEvents(_minDimLevel1To10VFeatureInfo, null, OnReadError);

            // With an empty result list nothing happens here.
            if (e.ResultEventArgs.Any())
            {
                // Only the first result counts, and any status other than SUCCESSFUL fails with
                // ReadMinDimLevelFailed37.
                switch (e.ResultEventArgs.First().Success)
                {
                    case Success.SUCCESSFUL:
                        InvokeDone(new SuccessPurpose());
                        break;
                    default:
                        _activityContent.StepAndGuiMessage = new Tuple<string, string>(
                           Enum.GetName(typeof(ReadMinDimLevel1To10VActivityStep),
                            ReadMinDimLevel1To10VActivityStep.ReadMinDimLevel1To10V), ((int)ExitCode.ReadMinDimLevelFailed37).ToString());
                        FinishAsUnsuccessful();
                        break;
                }
            }

        }
    }
}
