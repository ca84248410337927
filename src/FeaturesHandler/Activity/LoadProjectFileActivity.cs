// ReSharper disable InvertIf
using System;
using ActivitiesInterface;
using Languages;
using Resources = Languages.Resources.ComponentStrings;

namespace FeaturesHandler.Activity
{
    /// <summary>
    /// Reads a project file and sets the project file in the activity content.
    /// </summary>
    public class LoadProjectFileActivity : ActivitiesInterface.Activity
    {
        /// <summary>
        /// Compared with the exact, case-sensitive extension that Path.GetExtension returns, dot
        /// included, so a path ending in .MPRJ is opened as a plain project file instead.
        /// </summary>
        const string ENCRYPTED_EXTENSION = ".mprj";

        readonly ILoadProjectFileActivityContent _activityContent;

        public LoadProjectFileActivity(ILoadProjectFileActivityContent activityContent, bool waitForUserInput)
            : base(activityContent, waitForUserInput)
        {
            _activityContent = activityContent;
        }

        public override string Name
        {
            get
            {
                return Strings.LocalizedText09;
            }
        }

        /// <summary>
        /// Resets to CheckParameters; RunActivity sets the same step again on every run.
        /// </summary>
        protected override void ResetActivity()
        {
            _activityContent.SetCurrentStep(LoadProjectFileActivityStep.CheckParameters.ToString());
        }

        protected override void RunActivity()
        {
            bool isEncryptedFile = false;

            _activityContent.SetCurrentStep(LoadProjectFileActivityStep.CheckParameters.ToString());

            // Outside EditProject, or when reloading is skipped, nothing is read and the activity
            // succeeds with ProjectFile left unchanged.
            if (_activityContent.SkipReloadingFile == false &&
                _activityContent.ConfigurationType == ConfigurationType.EditProject)
            {
                // A non-empty EncryptedProjectFile means the content is already in memory and
                // FileLocation is not needed to load it.
                if (true ==
                    string.
                        IsNullOrEmpty(
                            _activityContent.
                                EncryptedProjectFile))
                {
                    isEncryptedFile = false;
                }
                else
                {
                    isEncryptedFile = true;
                }

                // Check if projectfile exists
                if (true != System.IO.File.Exists(_activityContent.FileLocation) && isEncryptedFile == false)
                {
                    InvokeLoggableEvent(
                        Resources.ResourceManager.GetString(
                            "FeaturesHandler_Activity_LoadProjectFileActivity_ExceptionStackTrace",
                            System.Globalization.CultureInfo.CreateSpecificCulture("en")), LoggableEventArgs.Levels.Config);
                    PrepareForException(
                        Languages.Languages.PrefixWithErrorNumber(Resources.
                            FeaturesHandler_Activity_LoadProjectFileActivity_ProjectFileNotExist),
                        ExitCode
                            .
                            ProjectFileNotExist);
                    return;
                }

                // Any exception from reading, converting, deserializing or storing the project
                // file ends as ProjectFileWrongType, and the exception itself is not logged.
                try
                {
                    FileHandler.ProjectFile projectFile;
                    // In-memory content wins over the path; otherwise a .mprj file is read as text
                    // and converted before deserializing, and any other extension is opened
                    // directly.
                    if (System.IO.Path.GetExtension(_activityContent.FileLocation) == ENCRYPTED_EXTENSION || isEncryptedFile)
                    {
                        string xmlContent;
                        if (isEncryptedFile)
                        {
                            xmlContent =
                            ConversionWrapper.ConversionDllWrapper.Convert(
                                _activityContent.EncryptedProjectFile, false);
                        }
                        else
                        {
                            xmlContent =
                                ConversionWrapper.ConversionDllWrapper.Convert(
                                    System.IO.File.ReadAllText(_activityContent.FileLocation), false);
                        }
                        projectFile =
                            FileHandler.FeatureFileHandler.DeserializeProjectFileXmlBlob(xmlContent);
                    }
                    else
                    {
                        // Read projectFile from disk
                        projectFile =
                            FileHandler.FeatureFileHandler.OpenProjectFile(_activityContent.FileLocation);
                    }

                    // Set ProjectFileContent
                    SetProjectFile(projectFile);
                }
                catch (Exception)
                {
                    InvokeLoggableEvent(
                        Resources.ResourceManager.GetString(
                            "FeaturesHandler_Activity_LoadProjectFileActivity_LogMessage",
                            System.Globalization.CultureInfo.CreateSpecificCulture("en")), LoggableEventArgs.Levels.Config);
                    PrepareForException(
                        Languages.Languages.PrefixWithErrorNumber(Resources.
                            FeaturesHandler_Activity_LoadProjectFileActivity_WrongFileOrCorrupt),
                        ExitCode.ProjectFileWrongType);
                    return;
                }
            }

            // Reached only when loading succeeded or was skipped; the error paths return after
            // PrepareForException has already reported an outcome.
            InvokeDone(new SuccessPurpose());
        }

        /// <summary>
        /// Called only after deserialization succeeded, so a failed load leaves ProjectFile at its
        /// earlier value.
        /// </summary>
        void SetProjectFile(FileHandler.ProjectFile projectFile)
        {
            _activityContent.
                ProjectFile = projectFile;
        }

        /// <summary>
        /// Records the exit code and the FileReadingException step with its message, and waits for
        /// the user when WaitForUserInput is set. It then reports one outcome: terminated while
        /// terminating, cancel if the user chose Cancel, and failure otherwise.
        /// </summary>
        void PrepareForException(string logMessage, ExitCode exitCode)
        {
            _activityContent.LastExitCode = exitCode;

            _activityContent.StepAndGuiMessage =
                new
                    System.Tuple<string, string>(
                    LoadProjectFileActivityStep.FileReadingException.ToString(),
                    logMessage);

            if (WaitForUserInput)
            {
                WaitForUserToCompleteInteraction();
            }
            // Without waiting for input, UserAction keeps whatever value it held before, and that
            // value still decides between cancel and failure.
            if (Terminating == false)
            {
                if (_activityContent.UserAction == UserActions.Cancel)
                {
                    InvokeDone(new CancelPurpose());
                }
                else
                {
                    InvokeDone(new FailurePurpose());
                }

                return;
            }

            InvokeDone(new TerminatedPurpose());
        }
    }
}
