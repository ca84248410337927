using ActivitiesInterface;
using FeaturesHandler.FileHandler;

namespace FeaturesHandler.Activity
{
    /// <summary>
    /// Steps of the <see cref="LoadProjectFileActivity"/>.
    /// </summary>
    public enum LoadProjectFileActivityStep
    {
        CheckParameters,
        FileReadingException
    }

    /// <summary>
    /// Everything the <see cref="LoadProjectFileActivity"/> reads and fills in.
    /// </summary>
    public interface ILoadProjectFileActivityContent : IActivityContent
    {
        /// <summary>
        /// True to keep the project file loaded before.
        /// </summary>
        bool SkipReloadingFile { get; }

        ConfigurationType ConfigurationType { get; }

        /// <summary>
        /// The path of the project file; a file ending in .mprj is encrypted.
        /// </summary>
        string FileLocation { get; }

        /// <summary>
        /// The encrypted content of a project file, used instead of the file when set.
        /// </summary>
        string EncryptedProjectFile { get; }

        /// <summary>
        /// The project file read.
        /// </summary>
        ProjectFile ProjectFile { get; set; }

        UserActions UserAction { get; }
    }
}
