// Stand-in for the outside activity engine's shared types: the content every activity works on,
// the exit codes, the ways an activity can end (purposes), the user's answers and the kind of
// configuration. Every member any file of the library uses is here, each a distinct value.
using System;

namespace ActivitiesInterface
{
    /// <summary>
    /// What every activity content holds for the engine: the exit code the activity leaves, the
    /// step it is in, and the step and message it hands to the user interface.
    /// </summary>
    public interface IActivityContent
    {
        ExitCode LastExitCode { get; set; }

        Tuple<string, string> StepAndGuiMessage { get; set; }

        void SetCurrentStep(string step);
    }

    /// <summary>
    /// A plain content holder a host can derive its content classes from.
    /// </summary>
    public class ActivityContent : IActivityContent
    {
        public ExitCode LastExitCode { get; set; }

        public Tuple<string, string> StepAndGuiMessage { get; set; }

        /// <summary>The step is not kept: nothing here asks for it.</summary>
        public void SetCurrentStep(string step)
        {
        }
    }

    public enum ExitCode
    {
        Success = 0,
        Error,
        BadArgument,
        Cancelled,
        Skipped,
        ReadError,
        ReadFailure,
        FailedToWriteFeatures,
        FeaturesNotSupported,
        NoFeatureHandlingClassDefined,
        NoFeatureIsSelected,
        ProjectFileNotExist,
        ProjectFileWrongType,
        ConversationFailedNoFeaturesInFile,
        ConversationFailedUnknownoldFeaturesInFile,
        ConversationFailedInvalidFeaturesInFile,
        ConversationFailedBecauseNoFeaturesExistedInTheState,
        FeaturesHandler_Activity_SelectFeatureFileActivity_FeatureFileIsNullOrEmpty,
        FeaturesHandler_Activity_SelectFeatureFileActivity_FeatureFileDoesNotExist,
        FeaturesHandler_Activity_SelectFeatureFileActivity_WrongFileOrCorrupt,
        FeaturesHandler_Activity_SelectFeatureFileActivity_DuplicateFeatures,
        FeaturesHandler_Activity_SelectFeatureFileActivity_FeatureNotSupported,
        FeaturesHandler_Activity_ReadAocValueActivity_Feature_Not_Supported,
        FeaturesHandler_Activity_ReadAocValueActivity_DataHandlerFacadeInit_OnFeatureResultAvailable_AocViewModel_Creation,
        FeaturesHandler_Activity_ReadAocValueActivity_HandleReadDataResult_Read_aoc,

        // Members whose name ends in a number have that number as their value.
        ReadingLightLevelFailed35 = 35,
        ReadDeviceFailed36 = 36,
        ReadMinDimLevelFailed37 = 37,
        FeatureMemorybankMismath120 = 120,
        SetWriteFlagMemoryBankCommLayerFailure124 = 124,
        DvaliWriteFlagMembankNotSupported126 = 126,
        DvaliGetAttributeErrorFirstStep128 = 128,
        DvaliWriteAttributeFailure130 = 130,
    }

    /// <summary>Why an activity is done; the engine keeps the purpose it was done with.</summary>
    public abstract class Purpose
    {
    }

    public class SuccessPurpose : Purpose
    {
    }

    public class FailurePurpose : Purpose
    {
    }

    public class CancelPurpose : Purpose
    {
    }

    public class RetryPurpose : Purpose
    {
    }

    public class TerminatedPurpose : Purpose
    {
    }

    /// <summary>The user's answer in the open-file dialog; 0 (no member) is no answer.</summary>
    public enum UserAction
    {
        Open = 1,
        Cancel = 2,
    }

    /// <summary>The user's answer in the error dialogs of the load and convert activities; 0 (no member) is no answer.</summary>
    public enum UserActions
    {
        Cancel = 1,
    }

    public enum ConfigurationType
    {
        EditProject,
        DirectFlash,
    }

    /// <summary>A message an activity hands on to the host's log.</summary>
    public class LoggableEventArgs : EventArgs
    {
        public enum Levels
        {
            Debug,
            Info,
            Information,
            Config,
            Error,
        }

        public enum Type
        {
            Intro,
            UsabilityMessage,
        }

        public LoggableEventArgs(string message, Levels level, Type? messageType)
        {
            Message = message;
            Level = level;
            MessageType = messageType;
        }

        public string Message { get; }

        public Levels Level { get; }

        /// <summary>The kind of message, or null when the activity named none.</summary>
        public Type? MessageType { get; }
    }
}
