/*
 * Sets memory-bank write flags on the write device through a dirty-bytes proxy, and succeeds at
 * once if the device lacks dirty-byte support. Banks are gathered from the first DeviceFeatures
 * entry: every script handler's banks go into the writable list, and those of unselected features
 * also go into the readable list. A mismatch exit code is used when the lists differ as sets and
 * some invalid dirty-bit bank is missing from the readable list. Otherwise both lists are sent to
 * the device, and a non-success result is mapped to a step and exit code before the activity
 * finishes unsuccessfully.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ActivitiesInterface;
using CommLayer.InterfaceProxy;
using CommLayerInterface;
using DeviceLayerInterface;

namespace FeaturesHandler.Activity
{
    public class SetFeatureWriteFlagsActivity : ActivitiesInterface.Activity
    {
        private readonly ISetFeatureWriteFlagsActivityContent _activityContent;
        /// <summary>
        /// A new proxy is created on each RunActivity call.
        /// </summary>
        private DirtyBytesProxy _proxy;

        public SetFeatureWriteFlagsActivity(ISetFeatureWriteFlagsActivityContent activityContent,
            bool waitForUserInput)
            : base(activityContent, waitForUserInput)
        {
            _activityContent = activityContent;
        }

        public override string Name
        {
            get { return Strings.LocalizedText19; }
        }

        protected override void ResetActivity()
        {
            _activityContent.SetCurrentStep(Enum.GetName(typeof(SetFeatureWriteFlagsActivityStep), SetFeatureWriteFlagsActivityStep.Start));
        }

        protected override void RunActivity()
        {
            List<ushort> memoryBanksWritables;
            List<ushort> featMembanksReadable;
            _proxy = new DirtyBytesProxy(_activityContent.CommunicationManager);

            if (_proxy.DirtyBytesSupported(_activityContent.WriteDevice.Node))
            {
                var invalidDirtyBitsMemoryBanks = _activityContent.InvalidDirtyBitsMemoryBanks;

                SetMemoryBanksFromReadableMemoryBanks(out memoryBanksWritables, out featMembanksReadable);

                // Example: if the invalid banks are {3,5} and the readable banks are [3,3], then
                // the missing banks are {5}.
                var missingBanks = invalidDirtyBitsMemoryBanks.Except(featMembanksReadable.Distinct());
                // SetEquals ignores order and duplicates, so a writable list of [1,2,2] equals a
                // readable list of [2,1].
                var writableBanksSet = new HashSet<ushort>(memoryBanksWritables.ToList());

                // Both conditions must hold; for example, when every feature is unselected, the
                // two lists hold the same banks and no mismatch is raised.
                if (!writableBanksSet.SetEquals(featMembanksReadable) && missingBanks.Any())
                {
                    SetStepToFinishAsUnsuccessful(SetFeatureWriteFlagsActivityStep.SetFeatureWriteFlagsActivity, ExitCode.FeatureMemorybankMismath120, ((int)ExitCode.FeatureMemorybankMismath120).ToString());
                }
                else
                {
                    // The readable list is passed before the writable one, and both keep any
                    // duplicate banks as they were collected.
                    var result = _proxy.SetMemorybanksToWrite(_activityContent.WriteDevice.Node, featMembanksReadable, memoryBanksWritables);

                    if (result != CommLayerInterface.Result.Success)
                        SetStepToFinishAsUnsuccessful(result);
                    else
                        InvokeDone(new SuccessPurpose());
                }

            }
            else
            {
                InvokeDone(new SuccessPurpose());
            }
        }

        /// <summary>
        /// Only the first entry's Value is walked; if DeviceFeatures is empty, both lists stay
        /// empty, compare as equal, and are still sent to the device.
        /// </summary>
        private void SetMemoryBanksFromReadableMemoryBanks(out List<ushort> writableMemoryBanks, out List<ushort> featMembanks)
        {
            writableMemoryBanks = new List<ushort>();
            featMembanks = new List<ushort>();

            if (_activityContent.DeviceFeatures.Any())
            {
                foreach (var featuresHandler in _activityContent.DeviceFeatures.First().Value)
                {
                    foreach (var featureInfo in featuresHandler.FeatureInfos)
                    {
                        foreach (var dataHandler in featureInfo.DataHandlerFacade.ScriptHandlers)
                        {
                            writableMemoryBanks.AddRange(dataHandler.FeatureMemoryBanks);

                            // Banks of selected features are counted as writable only, and so are
                            // kept out of the readable list.
                            if(featureInfo.Selected == false)
                                featMembanks.AddRange(dataHandler.FeatureMemoryBanks);
                        }
                    }
                }

            }
        }

        private void SetStepToFinishAsUnsuccessful(Result result)
        {
            // Three named results get their own step and exit code, and any other non-success
            // result falls to DVALIWriteAttributeFailure130.
            switch (result)
            {
                case Result.CommunicationLayerFailure:
                    SetStepToFinishAsUnsuccessful(SetFeatureWriteFlagsActivityStep.CommunicationFailure, ExitCode.SetWriteFlagMemoryBankCommLayerFailure124, ((int)ExitCode.SetWriteFlagMemoryBankCommLayerFailure124).ToString());
                    break;
                case Result.CommandNotSupported:
                    SetStepToFinishAsUnsuccessful(SetFeatureWriteFlagsActivityStep.DvaliWriteFlagMembankNotSupported, ExitCode.DvaliWriteFlagMembankNotSupported126, ((int)ExitCode.DvaliWriteFlagMembankNotSupported126).ToString());
                    break;
                case Result.AttributeGetError:
                    SetStepToFinishAsUnsuccessful(SetFeatureWriteFlagsActivityStep.GetDVALIAttributeError, ExitCode.DvaliGetAttributeErrorFirstStep128, ((int)ExitCode.DvaliGetAttributeErrorFirstStep128).ToString());
                    break;
                default:
                    SetStepToFinishAsUnsuccessful(SetFeatureWriteFlagsActivityStep.DVALIWriteAttributeFailure, ExitCode.DvaliWriteAttributeFailure130, ((int)ExitCode.DvaliWriteAttributeFailure130).ToString());
                    break;
            }
        }

        /// <summary>
        /// LastExitCode and StepAndGuiMessage are recorded before FinishAsUnsuccessful, and in
        /// every call shown the message is the exit code's number as a string.
        /// </summary>
        private void SetStepToFinishAsUnsuccessful(SetFeatureWriteFlagsActivityStep step, ExitCode code, string logMessage)
        {
            _activityContent.LastExitCode = code;
            _activityContent.StepAndGuiMessage = new Tuple<string, string>(Enum.GetName(typeof(SetFeatureWriteFlagsActivityStep), step), logMessage);

            FinishAsUnsuccessful();
        }
    }
}
