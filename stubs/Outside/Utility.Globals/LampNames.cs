// Stand-in for the outside lamp names (Utility.Globals.LampNames). Each name is the stand-in's own
// text, made from its member's name.
namespace Utility.Globals
{
    public static class LampNames
    {
        public const string AzimuthSmallSize = "AzimuthSmallSize";
        public const string AzimuthMediumSize = "AzimuthMediumSize";
        public const string AzimuthLargeSize = "AzimuthLargeSize";
    }
}
