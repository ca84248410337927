// Stand-in for the outside Utility.ApplicationProfile: the host's application profile. The library
// names no member; it compares with default and casts numbers, so no member is written.
namespace Utility
{
    public enum ApplicationProfile
    {
    }
}
