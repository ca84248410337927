using ActivitiesInterface;
using CommLayerInterface;
using FeatureAoc;
using FeatureGenerics;
using FeatureGenerics.ViewModel;
using FeaturesHandler.FeatureFactories;
using FeaturesHandler.MasterFeatureHandler;
using Languages;
using System;
using System.Collections.Generic;
using System.Linq;
using Utility;

namespace FeaturesHandler.Activity
{
    /// <summary>
    ///     An activity responsible for reading aoc value after a device read.
    /// </summary>
    public class ReadAocValueActivity : ActivitiesInterface.Activity
    {
        private readonly IReadAocValueActivityContent _activityContent;
        private AocViewModel _viewModel;
        private IFeatureInfo _aocFeatureInfo;
        private IMasterFeatureHandler _masterFeatureHandler;
        private IFeatureFactory _featureFactory;

        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="activityContent"> The activity content</param>
        /// <param name="waitForUserInput">True of the activity should wait for the user to end the activity.</param>
        public ReadAocValueActivity(IReadAocValueActivityContent activityContent, bool waitForUserInput) : base(
            activityContent, waitForUserInput)
        {
            _activityContent = activityContent;
            // Exposed through the internal FeatureFactory property so it can be replaced before
            // the activity runs.
            FeatureFactory = new WorkflowFeatureFactory();
        }

        /// <summary>
        ///     The name of the activity use by the UI.
        /// </summary>
        public override string Name {
            get { return Strings.LocalizedText10; }
        }

        internal IFeatureFactory FeatureFactory
        {
            get => _featureFactory;
            set => _featureFactory = value;
        }

        /// <summary>
        ///     Resets the activity to its initial state.
        /// </summary>
        protected override void ResetActivity()
        {
            _activityContent.SetCurrentStep(Enum.GetName(typeof(ReadAocValueActivityStep),ReadAocValueActivityStep.CreateViewModelAndDataHandler));
        }

        /// <summary>
        ///     The main execution body of the activity.
        /// </summary>
        protected override void RunActivity()
        {
            if (!_activityContent.ShouldReadAocValue)
            {
                InvokeDone(new SuccessPurpose());
                return;
            }

            CreateViewModelAndDataHandler();
        }

        private void CreateViewModelAndDataHandler()
        {
            // A read device without the Aoc feature fails right away with the
            // feature-not-supported exit code in the GUI message.
            if (_activityContent.ReadDevice.Features.Exists(x => x.FeatureId == FeatureSet.Aoc.FeatureId))
            {
                
                // All features of the read device are initialized, but only the Aoc entry is used
                // below.
                var featuresInfo = FeatureFactory.InitializeFeatures(_activityContent.ReadDevice.Features, _activityContent.ReadDevice).ToList();
                _aocFeatureInfo = featuresInfo.Find(x => x.Feature.FeatureId == FeatureSet.Aoc.FeatureId);

                _viewModel = (AocViewModel)_aocFeatureInfo.ViewModel;
                
                _masterFeatureHandler = new MasterFeatureHandlerBase();
                // Failure results from the data handler facade are routed to
                // DataHandlerFacadeInit_OnFeatureResultAvailable, which ends the activity as
                // unsuccessful.
                _masterFeatureHandler.SetDataHandlerFacadeEvents(_aocFeatureInfo, null, DataHandlerFacadeInit_OnFeatureResultAvailable);

                _activityContent.FeaturesHandlerInitializers.InitViewModelsAndDataHandlers(_activityContent.ReadDevice,
                    new List<IFeatureInfo> { _aocFeatureInfo });
                // Subscribing before HandleFeatureInfos starts the read ensures a replacement
                // raised during the read is not missed; a failed read replaces the view model too,
                // so success is reported only from HandleReadDataResultAocValue.
                _viewModel.ViewModelReplaced += ViewModelReplaced;
                _masterFeatureHandler.ActionDone += HandleReadDataResultAocValue;
                _masterFeatureHandler.AddFeatureInfo(_aocFeatureInfo);
                _masterFeatureHandler.HandleFeatureInfos(ReadWriteStatus.Read, false, false);
                return;
            }

            _activityContent.StepAndGuiMessage = new Tuple<string, string>( Enum.GetName(typeof(ReadAocValueActivityStep), ReadAocValueActivityStep.HandleReadFailure), ((int)ExitCode.FeaturesHandler_Activity_ReadAocValueActivity_Feature_Not_Supported).ToString());
            FinishAsUnsuccessful();
        }

        /// <summary>
        /// Unsubscribes first so a later replacement cannot store the value a second time.
        /// AocValue.Value is read from the replacement-raising view model.
        /// </summary>
        private void ViewModelReplaced(object sender, EventArgs e)
        {
            _viewModel.ViewModelReplaced -= ViewModelReplaced;
            _activityContent.ReadAocValue = _viewModel.AocValue.Value;
            _activityContent.SetCurrentStep(Enum.GetName(typeof(ReadAocValueActivityStep),
                ReadAocValueActivityStep.ReadAocValueFromViewModel));
        }

        private void DataHandlerFacadeInit_OnFeatureResultAvailable(object sender, ResultEventArgs e)
        {
            _activityContent.StepAndGuiMessage = new Tuple<string, string>(Enum.GetName(typeof(ReadAocValueActivityStep), ReadAocValueActivityStep.HandleReadFailure),
                ((int)ExitCode.FeaturesHandler_Activity_ReadAocValueActivity_DataHandlerFacadeInit_OnFeatureResultAvailable_AocViewModel_Creation).ToString());

            FinishAsUnsuccessful();
        }

        /// <summary>
        /// Both handlers are detached so a later read on the same master handler cannot reach this
        /// activity. Only the first result is checked; when the list is empty nothing is done here.
        /// </summary>
        private void HandleReadDataResultAocValue(object sender, MasterFeatureHandlerResultEventArgs e)
        {
            _masterFeatureHandler.ActionDone -= HandleReadDataResultAocValue;
            _masterFeatureHandler.RemoveDataHandlerFacadeEvents(_aocFeatureInfo, null, DataHandlerFacadeInit_OnFeatureResultAvailable);
            if (e.ResultEventArgs.Any())
            {
                if (e.ResultEventArgs.First().Success != Success.SUCCESSFUL)
                {
                    _activityContent.StepAndGuiMessage = new Tuple<string, string>(Enum.GetName(typeof(ReadAocValueActivityStep), ReadAocValueActivityStep.HandleReadFailure), ((int)ExitCode.FeaturesHandler_Activity_ReadAocValueActivity_HandleReadDataResult_Read_aoc).ToString());
                    FinishAsUnsuccessful();
                }
                else
                {
                    InvokeDone(new SuccessPurpose());
                }
            }
        }
    }
}
