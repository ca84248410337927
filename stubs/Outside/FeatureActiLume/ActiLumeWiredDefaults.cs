// Stand-in for the outside FeatureActiLume plugin's device-specific defaults of the wired ActiLume
// modes and scenes, which the save-data migrations fill into old feature files. Every device type
// and firmware gets the same default set here.
namespace FeatureActiLume.ViewModelDefaults.DeviceSpecificDefaults
{
    public interface IActiLumeWiredModeDeviceSpecificDefaults
    {
        int GetGraceTimer(int mode);
        bool GetGraceFading(int mode);
        int GetRetentionTime(int mode);
        int GetOccupancyMode(int mode, int group);
        bool GetDaylightOverride(int mode, int group);
        bool GetDaylightSwitching(int mode, int group);
        bool GetDaylightRegulation(int mode, int group);
        int GetDaylightRegulationOffset(int mode, int group);
        int GetSwitchOnLevel(int mode, int group);
    }

    public interface IActiLumeWiredSceneDeviceSpecificDefaults
    {
        int GetDimBehavior(int scene, int group);
        int GetDimLevel(int scene, int group);
    }
}

namespace FeatureActiLume.ViewModelDefaults.DeviceSpecificDefaults.ActiLumeWiredDefaults
{
    public static class ActiLumeWiredModeDefaultsFactory
    {
        public static IActiLumeWiredModeDeviceSpecificDefaults GetDefaults(string typeName, string firmwareVersion)
        {
            return new ActiLumeWiredModeDefaults();
        }
    }

    public static class ActiLumeWiredSceneDefaultsFactory
    {
        public static IActiLumeWiredSceneDeviceSpecificDefaults GetDefaults(string typeName, string firmwareVersion)
        {
            return new ActiLumeWiredSceneDefaults();
        }
    }

    /// <summary>
    /// Modes 1 and 2 keep the light on after presence (grace time, fading); the others switch at once.
    /// </summary>
    internal class ActiLumeWiredModeDefaults : IActiLumeWiredModeDeviceSpecificDefaults
    {
        public int GetGraceTimer(int mode) { return mode <= 2 ? 60 : 0; }
        public bool GetGraceFading(int mode) { return mode <= 2; }
        public int GetRetentionTime(int mode) { return 900; }
        public int GetOccupancyMode(int mode, int group) { return mode; }
        public bool GetDaylightOverride(int mode, int group) { return false; }
        public bool GetDaylightSwitching(int mode, int group) { return mode <= 2; }
        public bool GetDaylightRegulation(int mode, int group) { return mode <= 2; }
        public int GetDaylightRegulationOffset(int mode, int group) { return 0; }
        public int GetSwitchOnLevel(int mode, int group) { return 100; }
    }

    /// <summary>
    /// The added group of a scene dims to the scene's share of full light.
    /// </summary>
    internal class ActiLumeWiredSceneDefaults : IActiLumeWiredSceneDeviceSpecificDefaults
    {
        public int GetDimBehavior(int scene, int group) { return 0; }
        public int GetDimLevel(int scene, int group) { return 100 * scene / (group + 1); }
    }
}
