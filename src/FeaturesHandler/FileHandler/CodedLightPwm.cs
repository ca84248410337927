/*
 * Defines the XML shape of a project file and its order settings, plus static helpers that load
 * and save feature, coded-light and project files through XMLHandler. Feature and project loads,
 * and feature saves, rewrap any failure as an IOException with a localized message. Coded-light
 * loads instead return null for non-IO errors. The two conversion helpers check version or
 * migration state first; coded-light data is then handed to CodedLightPwmMapper.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using FeatureGenerics.FileHandler;
using FileHandler;

namespace FeaturesHandler.FileHandler
{
    [XmlRoot(ElementName = "PF")]
    public class ProjectFile
    {
        [XmlIgnore]
        public const int PROJECT_FILE_VERSION = 0;

        /// <summary>
        /// The getter always returns the constant 0, so a saved file always carries the current
        /// format version. On load, the setter stores the incoming attribute in Version. For
        /// example, reading Version="2" gives FileVersion 0 and Version 2.
        /// </summary>
        [XmlAttribute(AttributeName = "Version")]
        public int FileVersion
        {
            get { return PROJECT_FILE_VERSION; }
            set { Version = value; }
        }

        /// <summary>
        /// XmlIgnore keeps the file's read-back version out of the written XML, so only FileVersion
        /// is serialized.
        /// </summary>
        [XmlIgnore]
        public int Version { get; set; }

        [XmlAttribute(AttributeName = "ToolName")]
        public ToolName ToolName { get; set; }

        [XmlAttribute(AttributeName = "ToolVersion")]
        public string ToolVersion { get; set; }

        [XmlElement(ElementName = "os")]
        public OrderSettings OrderSettings { get; set; }

        /// <summary>
        /// Without an attribute, this serializes as an element named after the property.
        /// </summary>
        public SaveData SaveData { get; set; }

        [XmlElement(ElementName = "ac")]
        public int AocCurrent { get; set; }
    }

    public class OrderSettings
    {
        [XmlElement(ElementName = "d12nc")]
        public string Device12Nc { get; set; }

        [XmlElement(ElementName = "p")]
        public string Protocol { get; set; }

        [XmlElement(ElementName = "q")]
        public uint Quantity { get; set; }

        [XmlElement(ElementName = "cf1")]
        public string CustomField1 { get; set; }

        [XmlElement(ElementName = "cf2")]
        public string CustomField2 { get; set; }
    }

    public static class FeatureFileHandler
    {
        public static SaveData OpenFeatureFile(string path)
        {
            try
            {
                return (SaveData)global::FileHandler.XML.XMLHandler.Load(path, typeof(SaveData));
            }
            catch (Exception e)
            {
                // Only the message of the original exception is kept. The inner exception and its
                // stack trace are not attached.
                throw new IOException(string.Format(StringsFileHandler.LocalizedTextThree, e.Message));
            }
        }

        public static CodedLightData OpenCodedLightFile(string path)
        {
            try
            {
                return (CodedLightData)global::FileHandler.XML.XMLHandler.Load(path, typeof(CodedLightData));
            }
            catch (IOException)
            {
                // A bare throw rethrows IO failures with their original stack intact.
                throw;
            }
            catch (Exception)
            {
                // Any other failure, such as malformed XML, becomes null, so callers must check
                // the result.
                return null;
            }
        }

        public static ProjectFile OpenProjectFile(string path)
        {
            try
            {
                return (ProjectFile)global::FileHandler.XML.XMLHandler.Load(path, typeof(ProjectFile));
            }
            catch (Exception e)
            {
                throw new IOException(string.Format(StringsFileHandler.LocalizedTextThree, e.Message));
            }
        }

        public static ProjectFile DeserializeProjectFileXmlBlob(string xmlBlob)
        {
            // This path has no try/catch, so deserialization errors propagate unwrapped.
            return (ProjectFile) FileAccessor.DeserializeXmlBlob(xmlBlob, typeof(ProjectFile));
        }

        public static void SaveFeatureFile(string path, SaveData saveData)
        {
            try
            {
                global::FileHandler.XML.XMLHandler.SaveObjectToXml(path, saveData, typeof(SaveData));
            }
            catch (Exception e)
            {
                throw new IOException(string.Format(StringsFileHandler.LocalizedTextFour, e.Message));
            }
        }

        /// <summary>
        /// Check if the featureID with extension is distinct
        /// </summary>
        /// <param name="saveData"></param>
        /// <returns>true = saveData contains duplicate entries, false = no duplicate keys</returns>
        public static bool ContainsDuplicateFeatures(SaveData saveData)
        {
            // Each key pairs FeatureId with its nullable extension. Distinct uses KeyValuePair's
            // default equality, which compares both parts. For example, ("A",1), ("A",1),
            // ("A",null) gives 3 against 2 and reports duplicates, while ("A",1), ("A",null)
            // counts as distinct.
            var keyValuePairs = saveData.Features.Select(featureData => new KeyValuePair<string, int?>(featureData.FeatureId, featureData.FeatureIdExtension)).ToList();

            return keyValuePairs.Count != keyValuePairs.Distinct().Count(); // if true -> duplicate(s) found
        }

        public static void ConvertFeatureData(SaveData saveData, bool isLedOutdoor, DeviceLayerInterface.IDevice device, out List<string> conversionWarnings)
        {
            // Calling this on data that needs no migration throws, so callers should check
            // RequiresMigration first. Warnings are only produced on the migration path.
            if (SaveDataMigrations.RequiresMigration(saveData))
            {
                var warnings = new List<string>();
                SaveDataMigrations.MigrateSaveData(saveData, isLedOutdoor, device, warnings);
                conversionWarnings = warnings;
            }
            else
            {
                throw new InvalidOperationException(StringsFileHandler.LocalizedTextOne);
            }
        }

        public static void ConvertCodedLightData(CodedLightData data, FeatureCodedLightPwm.CodedLightPwmViewModel viewModel)
        {
            // Data whose FileVersion is greater than Version is rejected before any mapping; equal
            // values pass through.
            if (data.FileVersion > data.Version)
            {
                throw new InvalidOperationException(StringsFileHandler.LocalizedTextFive);
            }
            CodedLightPwmMapper.ApplyCodedLightData(data, viewModel);
        }
    }
}
