// Stand-in for the outside Utility.IFeatureSettings / FeatureSettings: one feature of a device
// (id, version, extension). Two settings are equal when id, version and extension are equal.
using System;

namespace Utility
{
    public interface IFeatureSettings
    {
        string FeatureId { get; }
        int FeatureVersion { get; }
        int? FeatureIdExtension { get; }
        string GetShortName();
    }

    public class FeatureSettings : IFeatureSettings, IEquatable<FeatureSettings>
    {
        public FeatureSettings(string featureId, int featureVersion, int? featureIdExtension = null)
        {
            FeatureId = featureId;
            FeatureVersion = featureVersion;
            FeatureIdExtension = featureIdExtension;
        }

        public FeatureSettings(IFeatureSettings other)
            : this(other.FeatureId, other.FeatureVersion, other.FeatureIdExtension)
        {
        }

        public string FeatureId { get; set; }
        public int FeatureVersion { get; set; }
        public int? FeatureIdExtension { get; set; }

        public string GetShortName()
        {
            return FeatureSet.GetShortNameByFeatureId(FeatureId);
        }

        public bool Equals(FeatureSettings other)
        {
            return other != null && FeatureId == other.FeatureId && FeatureVersion == other.FeatureVersion
                && FeatureIdExtension == other.FeatureIdExtension;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as FeatureSettings);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(FeatureId, FeatureVersion, FeatureIdExtension);
        }

        public override string ToString()
        {
            return FeatureId + " v" + FeatureVersion + (FeatureIdExtension.HasValue ? " #" + FeatureIdExtension.Value : string.Empty);
        }
    }
}
