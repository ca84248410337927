using System.Collections.Generic;
using ActivitiesInterface;
using FeatureGenerics.DataHandler;
using FeatureGenerics.FileHandler;

namespace FeaturesHandler.Activity
{
    /// <summary>
    ///     Steps of the <see cref="OpenFileActivity"/>.
    /// </summary>
    public enum OpenFileActivityStep
    {
        ShowFileDialog,
        OpenFile,
        ShowErrorDialog
    }

    /// <summary>
    ///     Everything the <see cref="OpenFileActivity"/> reads and fills in.
    /// </summary>
    public interface IOpenFileActivityContent : IActivityContent
    {
        /// <summary>
        ///     True on the first run or after a batch was cancelled.
        /// </summary>
        bool FirstTimeOrBatchCanceled { get; set; }

        /// <summary>
        ///     True to keep the feature file loaded before.
        /// </summary>
        bool SkipReloadingFile { get; }

        /// <summary>
        ///     The path of the feature file to open.
        /// </summary>
        string FileLocation { get; }

        ConfigurationType ConfigurationType { get; }

        UserAction UserAction { get; }

        /// <summary>
        ///     Ids of the features this configuration does not support.
        /// </summary>
        List<string> UnsupportedFeatures { get; }

        /// <summary>
        ///     The feature file read.
        /// </summary>
        SaveData FeatureConfigFileData { get; set; }

        /// <summary>
        ///     The write protection of the feature file read.
        /// </summary>
        OemWriteProtection OemWriteProtection { get; set; }
    }
}
