using System.Collections.Generic;
using System.Xml.Serialization;

namespace FeaturesHandler.FileHandler
{
    /// <summary>
    /// A coded-light PWM calibration file.
    /// </summary>
    [XmlRoot(ElementName = "CodedLight")]
    public class CodedLightData
    {
        [XmlIgnore]
        public const int CODED_LIGHT_FILE_VERSION = 1;

        /// <summary>
        /// The format version the file was written in.
        /// </summary>
        [XmlAttribute(AttributeName = "Version")]
        public int FileVersion { get; set; }

        /// <summary>
        /// The newest format version this build reads.
        /// </summary>
        [XmlIgnore]
        public int Version
        {
            get { return CODED_LIGHT_FILE_VERSION; }
        }

        [XmlElement(ElementName = "GenericInfo")]
        public CodedLightGenericInfo GenericInfo { get; set; }

        [XmlArray(ElementName = "PwmConfig")]
        [XmlArrayItem(ElementName = "DimLevelConfig")]
        public List<CodedLightPwmConfig> PwmConfig { get; set; }
    }

    public class CodedLightGenericInfo
    {
        [XmlElement(ElementName = "CalibratedLedCurrent")]
        public int CalibratedLedCurrent { get; set; }

        [XmlElement(ElementName = "RefVoltage")]
        public double RefVoltage { get; set; }
    }

    /// <summary>
    /// The calibration of one dim level: its average duty cycle and the offsets measured from each
    /// starting level.
    /// </summary>
    public class CodedLightPwmConfig
    {
        [XmlAttribute(AttributeName = "DimLevel")]
        public int DimLevel { get; set; }

        [XmlElement(ElementName = "DutyCycleAvg")]
        public double DutyCycleAvg { get; set; }

        [XmlElement(ElementName = "PwmOffsetFromM1")]
        public CodedLightPwmOffsets PwmOffsetFromM1 { get; set; }

        [XmlElement(ElementName = "PwmOffsetFromMh")]
        public CodedLightPwmOffsets PwmOffsetFromMh { get; set; }

        [XmlElement(ElementName = "PwmOffsetFromPz")]
        public CodedLightPwmOffsets PwmOffsetFromPz { get; set; }

        [XmlElement(ElementName = "PwmOffsetFromPh")]
        public CodedLightPwmOffsets PwmOffsetFromPh { get; set; }

        [XmlElement(ElementName = "PwmOffsetFromP1")]
        public CodedLightPwmOffsets PwmOffsetFromP1 { get; set; }
    }

    /// <summary>
    /// The offsets from one starting level to each target level.
    /// </summary>
    public class CodedLightPwmOffsets
    {
        [XmlAttribute(AttributeName = "M1")]
        public int PwmOffsetToM1 { get; set; }

        [XmlAttribute(AttributeName = "Mh")]
        public int PwmOffsetToMh { get; set; }

        [XmlAttribute(AttributeName = "Pz")]
        public int PwmOffsetToPz { get; set; }

        [XmlAttribute(AttributeName = "Ph")]
        public int PwmOffsetToPh { get; set; }

        [XmlAttribute(AttributeName = "P1")]
        public int PwmOffsetToP1 { get; set; }
    }
}
