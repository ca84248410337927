/*
 * Chooses which feature settings to write from the values present in the activity content and
 * builds master feature handlers for them against the read device. It then initializes view models
 * and data handlers from those handlers' feature infos and stores the handlers in the content,
 * keyed by the write device, before reporting success. With nothing to write, it reports
 * unsupported features and finishes unsuccessfully.
 */
using System.Collections.Generic;
using System.Linq;
using ActivitiesInterface;
using DeviceLayerInterface;
using Languages;
using Utility;

namespace FeaturesHandler.Activity
{
    public class InitializeFeaturesToWriteActivity : ActivitiesInterface.Activity
    {
        readonly IInitializeFeaturesToWriteActivityContent _activityContent;

        public InitializeFeaturesToWriteActivity(IInitializeFeaturesToWriteActivityContent activityContent,
                                                 bool waitForUserInput)
            : base(activityContent, waitForUserInput)
        {
            _activityContent = activityContent;
        }

        public override string Name
        {
            get
            {
                return Strings.LocalizedText06;
            }
        }

        protected override void ResetActivity()
        {
            _activityContent.SetCurrentStep(InitializeFeaturesToWriteStep.CreateFeatures.ToString());
        }

        protected override void RunActivity()
        {
            // An Aoc value adds an Aoc v1 setting and a light level adds a MinDimLevelOneToTenVolt
            // v1 setting; both present gives two settings, and neither gives an empty list.
            List<IFeatureSettings> featuresToWrite = new List<IFeatureSettings>();

           if (_activityContent.AocValueToWrite != null)
            {
                featuresToWrite.Add(new FeatureSettings(FeatureSet.Aoc.FeatureId, 1, null));
            }

            if (_activityContent.LightLevelToWrite != null)
            {
                featuresToWrite.Add(new FeatureSettings(FeatureSet.MinDimLevelOneToTenVolt.FeatureId, 1, null));
            }

              if (featuresToWrite.Any())
            {
                InitializeDeviceFeatures(featuresToWrite);
            }
            else
            {
                // The exit code is cast to long, so the GUI message carries its number as text
                // rather than the enum name.
                _activityContent.StepAndGuiMessage =
                    new
                        System.Tuple<string, string>(
                        InitializeFeaturesToWriteStep.HandleFeaturesErrors.ToString(),
                        ((long) ExitCode.FeaturesNotSupported).ToString());

                FinishAsUnsuccessful();
            }
        }

        void InitializeDeviceFeatures(List<IFeatureSettings> featuresToWrite)
        {
            // Handlers are built from what the read device reports but stored under the write
            // device, so Key.Node below is the write device's node, the same value as the argument
            // after it.
            Dictionary<IDevice, LinkedList<MasterFeatureHandler.IMasterFeatureHandler>> featureHandlers =
                new Dictionary
                    <IDevice, LinkedList<MasterFeatureHandler.IMasterFeatureHandler>>
                {
                    {
                        _activityContent.WriteDevice,
                        FeatureHandlerBuilder.BuildMasterFeatureHandlers(
                            featuresToWrite,
                            _activityContent.ReadDevice)
                        }
                };

            // Initialize all master feature handlers with all features and settings in FeatureInfos
            foreach (KeyValuePair<IDevice, LinkedList<MasterFeatureHandler.IMasterFeatureHandler>> devMfhPair in featureHandlers)
            {
                _activityContent.FeaturesHandlerInitializers.
                    InitViewModelsAndDataHandlers(
                        devMfhPair.Key,
                        devMfhPair.Value.
                            SelectMany(f => f.FeatureInfos).ToList(),
                        devMfhPair.Key.Node,
                        _activityContent.WriteDevice.Node,
                        null);
            }

            // Store in activityContent
            _activityContent.DeviceFeatures = featureHandlers;

            // DeviceFeatures is assigned first, so the content already holds the handlers when
            // success is reported.
            InvokeDone(new SuccessPurpose());
        }
    }
}
