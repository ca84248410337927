// Stand-in for the outside FeatureGenerics.FileHandler.SaveData: the contents of a feature file
// (format version, tool version, device info, OEM write protection and the features' data). It is
// XML-serialisable; the copy constructor makes a deep copy.
using System.Collections.Generic;
using System.Linq;
using FeatureGenerics.DataHandler;

namespace FeatureGenerics.FileHandler
{
    public class SaveData
    {
        /// <summary>The format version this build writes (the version the last migration step reaches).</summary>
        public static readonly int SAVE_DATA_VERSION = ResourceAccess.IntAt(70);

        public SaveData()
        {
        }

        public SaveData(SaveData other)
        {
            Version = other.Version;
            ToolVersion = other.ToolVersion;
            DeviceInfo = other.DeviceInfo == null ? null : new DeviceInfo { DeviceName = other.DeviceInfo.DeviceName, DeviceVersion = other.DeviceInfo.DeviceVersion };
            OemWriteProtection = other.OemWriteProtection == null ? null : new OemWriteProtection { Password = other.OemWriteProtection.Password };
            Features = other.Features?.Select(f => new FeatureData(f)).ToList();
        }

        public int Version { get; set; }
        public string ToolVersion { get; set; }
        public DeviceInfo DeviceInfo { get; set; } = new DeviceInfo();
        public OemWriteProtection OemWriteProtection { get; set; }
        public List<FeatureData> Features { get; set; } = new List<FeatureData>();
    }

    /// <summary>The device a feature file was saved from.</summary>
    public class DeviceInfo
    {
        public string DeviceName { get; set; }
        public string DeviceVersion { get; set; }
    }
}
