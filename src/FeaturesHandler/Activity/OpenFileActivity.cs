/*
 * Loads a feature configuration file into the shared activity content and validates it before
 * reporting success. RunActivity can first wait for the user to pick a file or cancel. For
 * direct-flash configurations it then checks the path, opens the file, copies any OEM
 * write-protection password and removes the energy-meter entry. It rejects files with duplicate or
 * unsupported features. Every rejection goes through SetExitCodeAndPurposeAndWaitForUserFeedback,
 * which stores an error step, message and exit code, then ends the activity.
 */
using ActivitiesInterface;
using FeatureGenerics.DataHandler;
using FeaturesHandler.FileHandler;
using Languages;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Utility;

namespace FeaturesHandler.Activity
{
    /// <summary>
    ///     Activity for opening feature file selected by user
    /// </summary>
    public class OpenFileActivity : ActivitiesInterface.Activity
    {
        /// <summary>
        /// Shared two-way: the activity reads user choices from it (UserAction, FileLocation,
        /// ConfigurationType) and writes results back (FeatureConfigFileData, OemWriteProtection,
        /// LastExitCode, StepAndGuiMessage).
        /// </summary>
        private readonly IOpenFileActivityContent _activityContent;

        /// <summary>
        ///     Activity for opening a feature file,
        ///     can be either interactive (allow pause to wait for user feedback)
        ///     or non-interactive (read and finish) to read a device
        /// </summary>
        /// <param name="activityContent">Content holder with all information the activity needs.</param>
        /// <param name="waitForUserInput">
        ///     True if the activity needs to wait for user feedback to finish execution
        ///     false if the activity shouldn't wait for user interactions
        /// </param>
        public OpenFileActivity(IOpenFileActivityContent activityContent, bool waitForUserInput) : base(activityContent,
            waitForUserInput) {
            _activityContent = activityContent;
        }

        /// <summary>
        ///     Name of this activity
        /// </summary>
        public override string Name {
            get { return Strings.LocalizedText17; }
        }

        /// <summary>
        ///     Reset activity to initial value
        /// </summary>
        protected override void ResetActivity()
        {
            // On the first run or after a cancelled batch, ShowFileDialog is set and then
            // overwritten by OpenFile below. Clearing the flag means later resets set only
            // OpenFile.
            if (_activityContent.FirstTimeOrBatchCanceled)
            {
                _activityContent.SetCurrentStep(Enum.GetName(typeof(OpenFileActivityStep), OpenFileActivityStep.ShowFileDialog));
                _activityContent.FirstTimeOrBatchCanceled = false;
            }
            _activityContent.SetCurrentStep(Enum.GetName(typeof(OpenFileActivityStep), OpenFileActivityStep.OpenFile));
        }


        /// <summary>
        ///     Run activity
        /// </summary>
        protected override void RunActivity()
        {
            // With SkipReloadingFile set, whatever file data the content already holds is kept,
            // and none of the checks below run.
            if (_activityContent.SkipReloadingFile)
            {
                InvokeDone(new SuccessPurpose());
                return;
            }

            if (WaitForUserInput)
            {
                _activityContent.SetCurrentStep(
                    Enum.GetName(typeof(OpenFileActivityStep), OpenFileActivityStep.ShowFileDialog));

                // Terminating is tested right after the wait so a terminated run ends with
                // TerminatedPurpose before UserAction is looked at.
                WaitForUserToCompleteInteraction();

                if (Terminating)
                {
                    InvokeDone(new TerminatedPurpose());

                    return;
                }

                // A UserAction other than Open or Cancel matches no case and falls through to open
                // the file, the same as Open but without the log entry.
                switch (_activityContent.UserAction)
                {
                    case UserAction.Open:
                        if (_activityContent.ConfigurationType != ConfigurationType.DirectFlash)
                        {
                            // The open message is logged only outside direct-flash mode; direct
                            // flash logs the file path further down instead.
                            InvokeLoggableEvent(Strings.LocalizedText18, LoggableEventArgs.Levels.Information);
                        }
                        _activityContent.SetCurrentStep(
                            Enum.GetName(typeof(OpenFileActivityStep), OpenFileActivityStep.OpenFile));
                        break;
                    case UserAction.Cancel:
                        InvokeDone(new CancelPurpose());

                        return;
                }
            }

            // Non-interactive runs reach this line directly, so the OpenFile step is set here for
            // them as well.
            _activityContent.SetCurrentStep(
                Enum.GetName(typeof(OpenFileActivityStep), OpenFileActivityStep.OpenFile));

            // Only direct-flash runs check for an empty or missing path beforehand; other
            // configuration types go straight to the try block.
            if (_activityContent.ConfigurationType == ConfigurationType.DirectFlash)
            {
                if (string.IsNullOrEmpty(_activityContent.FileLocation))
                { 
                    InvokeLoggableEvent(Languages.Languages.NoFileSelected, LoggableEventArgs.Levels.Information);
                    SetExitCodeAndPurposeAndWaitForUserFeedback(Languages.Languages.PrefixWithErrorNumber(Languages.Resources.ComponentStrings
                        .FeaturesHandler_Activity_SelectFeatureFileActivity_FeatureFileIsNullOrEmpty),
                        ExitCode.FeaturesHandler_Activity_SelectFeatureFileActivity_FeatureFileIsNullOrEmpty);
                    return;
                }
                InvokeLoggableEvent($"File from ST Suite: {_activityContent.FileLocation}", LoggableEventArgs.Levels.Information);
                if (!File.Exists(_activityContent.FileLocation))
                {
                    InvokeLoggableEvent(Languages.Languages.ConfigurationFileDoesNotExist, LoggableEventArgs.Levels.Information);
                    SetExitCodeAndPurposeAndWaitForUserFeedback(Languages.Languages.PrefixWithErrorNumber(Languages.Resources.ComponentStrings
                        .FeaturesHandler_Activity_SelectFeatureFileActivity_FeatureFileDoesNotExist),
                        ExitCode.FeaturesHandler_Activity_SelectFeatureFileActivity_FeatureFileDoesNotExist);
                    return;
                }
            }

            try
            {
                _activityContent.FeatureConfigFileData =
                    FeatureFileHandler.OpenFeatureFile(_activityContent.FileLocation);

                // Only the password is carried into a new OemWriteProtection. When the file has
                // none, an OemWriteProtection already on the content is left unchanged.
                if (_activityContent.FeatureConfigFileData.OemWriteProtection != null)
                {
                    _activityContent.OemWriteProtection = new OemWriteProtection();
                    _activityContent.OemWriteProtection.Password =
                        _activityContent.FeatureConfigFileData.OemWriteProtection.Password;
                }
            }
            catch (IOException)
            {
                // Only IOException is caught here; any other exception from opening the file
                // leaves RunActivity uncaught.
                if (_activityContent.ConfigurationType != ConfigurationType.DirectFlash)
                {
                    InvokeLoggableEvent(Languages.Languages.SelectedFeatureFileWasNotValid, LoggableEventArgs.Levels.Information);
                }
                
                SetExitCodeAndPurposeAndWaitForUserFeedback(Languages.Languages.PrefixWithErrorNumber(Languages.Resources.ComponentStrings
                        .FeaturesHandler_Activity_SelectFeatureFileActivity_WrongFileOrCorrupt),
                    ExitCode.FeaturesHandler_Activity_SelectFeatureFileActivity_WrongFileOrCorrupt);

                return;
            }

            // Find returns the first match, so exactly one energy-meter entry is removed. With two
            // such entries, one remains and is passed on to the duplicate check.
            if (_activityContent.FeatureConfigFileData.Features.Any(x=>x.FeatureId == FeatureSet.EnergyMeter.FeatureId))
            {
                _activityContent.FeatureConfigFileData.Features.Remove(
                    _activityContent.FeatureConfigFileData.Features.Find(x => x.FeatureId == FeatureSet.EnergyMeter.FeatureId));
            }

            if (FeatureFileHandler.ContainsDuplicateFeatures(_activityContent.FeatureConfigFileData))
            {
                InvokeLoggableEvent(Strings.ErrorFeatureFileContainsDuplicates,
                    LoggableEventArgs.Levels.Information);

                SetExitCodeAndPurposeAndWaitForUserFeedback(Languages.Languages.PrefixWithErrorNumber(Languages.Resources.ComponentStrings
                    .FeaturesHandler_Activity_SelectFeatureFileActivity_DuplicateFeatures), ExitCode.FeaturesHandler_Activity_SelectFeatureFileActivity_DuplicateFeatures);

                return;
            }

            // The switch has only a default case, so the first unsupported feature found is
            // reported and the method returns. Any later unsupported features go unreported.
            foreach (var featureData in _activityContent.FeatureConfigFileData.Features.Where((featureData) => IsUnSupportedFeature(featureData)))
            {
                switch (featureData.FeatureId)
                {
                    default:
                    {
                        InvokeLoggableEvent(string.Format(Strings.FeatureNotSupportedText, featureData.FeatureId), LoggableEventArgs.Levels.Information);
                        SetExitCodeAndPurposeAndWaitForUserFeedback(string.Format(Languages.Languages.PrefixWithErrorNumber(Languages.Resources.ComponentStrings
                            .FeaturesHandler_Activity_SelectFeatureFileActivity_FeatureNotSupported), featureData.FeatureId), ExitCode.FeaturesHandler_Activity_SelectFeatureFileActivity_FeatureNotSupported);
                        return;
                    }
                }
            }

            // Reached only when no early return fired, i.e. every check passed or
            // SkipReloadingFile was not set and the file loaded cleanly.
            InvokeDone(new SuccessPurpose());
        }

        /// <summary>
        /// Puts the ShowErrorDialog step and message into StepAndGuiMessage and records the exit
        /// code. It waits for the user only in interactive mode; otherwise UserAction keeps
        /// whatever value it already had. The outcome is chosen in order: terminated, then cancel,
        /// else failure.
        /// </summary>
        private void SetExitCodeAndPurposeAndWaitForUserFeedback(string logMessage, ExitCode exitCode)
        {
            _activityContent.StepAndGuiMessage = new Tuple<string, string>(Enum.GetName(typeof(OpenFileActivityStep), OpenFileActivityStep.ShowErrorDialog), logMessage);

            _activityContent.LastExitCode = exitCode;
            if (WaitForUserInput)
            {
                WaitForUserToCompleteInteraction();
            }

            if (Terminating)
            {
                InvokeDone(new TerminatedPurpose());

                return;
            }

            if (_activityContent.UserAction == UserAction.Cancel)
            {
                InvokeDone(new CancelPurpose());

                return;
            }

            InvokeDone(new FailurePurpose());
        }

        private bool IsUnSupportedFeature(FeatureData featureData)
        {
            // True when the feature id appears in UnsupportedFeatures; an empty list marks every
            // feature as supported.
            return _activityContent.UnsupportedFeatures.Any(x => featureData.FeatureId == x);
        }
    }
}
