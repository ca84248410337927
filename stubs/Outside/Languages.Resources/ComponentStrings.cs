// Stand-in for the outside resource class Languages.Resources.ComponentStrings: each text is its
// own name; the resource manager answers a key with the key when the class has it.
using System.Globalization;
using System.Resources;

namespace Languages.Resources
{
    public static class ComponentStrings
    {
        /// <summary>
        /// The manager ignores any culture it is given, so every culture gets the same key text,
        /// unlike a ResourceManager over compiled .resx resources, which returns the text for the
        /// culture asked for or falls back through that culture's parents.
        /// </summary>
        private static readonly ResourceManager resourceManager = new NameResourceManager(typeof(ComponentStrings));

        public static ResourceManager ResourceManager
        {
            get { return resourceManager; }
        }

        /// <summary>
        /// Nothing reads this culture, so setting it changes no text; in a .resx-generated class,
        /// the text properties pass this culture to the ResourceManager lookup.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        public static string General_BADARGUMENT => nameof(General_BADARGUMENT);
        public static string CmnActivityFinishedUnsuccessful => nameof(CmnActivityFinishedUnsuccessful);
        public static string WriteAndVerify => nameof(WriteAndVerify);
        public static string The_Feature_0_Contains_Invalid_Data => nameof(The_Feature_0_Contains_Invalid_Data);
        public static string This_Device_Type_Does_Not_Support_Features_0 => nameof(This_Device_Type_Does_Not_Support_Features_0);
        public static string FeaturesHandler_Activity_ContainedFeatures_Conversion_Failure => nameof(FeaturesHandler_Activity_ContainedFeatures_Conversion_Failure);
        public static string FeaturesHandler_Activity_ContainedFeatures_Conversion_To_Old_Gear_Type_Failure => nameof(FeaturesHandler_Activity_ContainedFeatures_Conversion_To_Old_Gear_Type_Failure);
        public static string FeaturesHandler_Activity_ConvertFeatureDataActivityContainsInvalidData => nameof(FeaturesHandler_Activity_ConvertFeatureDataActivityContainsInvalidData);
        public static string FeaturesHandler_Activity_ConvertFeatureDataActivity_ConversionFailure => nameof(FeaturesHandler_Activity_ConvertFeatureDataActivity_ConversionFailure);
        public static string FeaturesHandler_Activity_ConvertFeatureDataActivity_InterfacesFailure => nameof(FeaturesHandler_Activity_ConvertFeatureDataActivity_InterfacesFailure);
        public static string FeaturesHandler_Activity_ConvertFeatureDataActivity_NoFeatures => nameof(FeaturesHandler_Activity_ConvertFeatureDataActivity_NoFeatures);
        public static string FeaturesHandler_Activity_ConvertFeatureDataActivity_NoFeaturesPa_no_Please_close_this_GUI_and_launch => nameof(FeaturesHandler_Activity_ConvertFeatureDataActivity_NoFeaturesPa_no_Please_close_this_GUI_and_launch);
        public static string FeaturesHandler_Activity_ConvertFeatureDataActivity_UnknownFeaturesInFile => nameof(FeaturesHandler_Activity_ConvertFeatureDataActivity_UnknownFeaturesInFile);
        public static string FeaturesHandler_Activity_LoadProjectFileActivity_ExceptionStackTrace => nameof(FeaturesHandler_Activity_LoadProjectFileActivity_ExceptionStackTrace);
        public static string FeaturesHandler_Activity_LoadProjectFileActivity_LogMessage => nameof(FeaturesHandler_Activity_LoadProjectFileActivity_LogMessage);
        public static string FeaturesHandler_Activity_LoadProjectFileActivity_ProjectFileNotExist => nameof(FeaturesHandler_Activity_LoadProjectFileActivity_ProjectFileNotExist);
        public static string FeaturesHandler_Activity_LoadProjectFileActivity_WrongFileOrCorrupt => nameof(FeaturesHandler_Activity_LoadProjectFileActivity_WrongFileOrCorrupt);
        public static string FeaturesHandler_Activity_ReadFeatureDataActivity_NoFeaturesToRead => nameof(FeaturesHandler_Activity_ReadFeatureDataActivity_NoFeaturesToRead);
        public static string FeaturesHandler_Activity_ReadFeatureDataActivity_ReadFailure => nameof(FeaturesHandler_Activity_ReadFeatureDataActivity_ReadFailure);
        public static string FeaturesHandler_Activity_SelectFeatureFileActivity_DuplicateFeatures => nameof(FeaturesHandler_Activity_SelectFeatureFileActivity_DuplicateFeatures);
        public static string FeaturesHandler_Activity_SelectFeatureFileActivity_FeatureFileDoesNotExist => nameof(FeaturesHandler_Activity_SelectFeatureFileActivity_FeatureFileDoesNotExist);
        public static string FeaturesHandler_Activity_SelectFeatureFileActivity_FeatureFileIsNullOrEmpty => nameof(FeaturesHandler_Activity_SelectFeatureFileActivity_FeatureFileIsNullOrEmpty);
        public static string FeaturesHandler_Activity_SelectFeatureFileActivity_FeatureNotSupported => nameof(FeaturesHandler_Activity_SelectFeatureFileActivity_FeatureNotSupported);
        public static string FeaturesHandler_Activity_SelectFeatureFileActivity_WrongFileOrCorrupt => nameof(FeaturesHandler_Activity_SelectFeatureFileActivity_WrongFileOrCorrupt);
        public static string FeaturesHandler_Activity_VerifyFeatureDataActivity_VerifyFailure => nameof(FeaturesHandler_Activity_VerifyFeatureDataActivity_VerifyFailure);
    }
}
