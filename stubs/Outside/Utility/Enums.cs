// Stand-in for the outside Utility enums: the host's application profile and the feature types.
namespace Utility
{
    public enum ApplicationProfile
    {
        Default = 0,
        Workflow = 1,
        Expert = 2,
        Advanced = 3,
        Oem = 4,
    }

    public enum FeatureType
    {
        Platinum = 0,
        Undefined,
        Configuration,
        Hidden,
        ReadOnly,
        ReadWrite,
        Writable,
    }
}
