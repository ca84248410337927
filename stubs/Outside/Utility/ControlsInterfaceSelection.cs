// Stand-in for the outside Utility.ControlsInterfaceSelection: names of the control interfaces.
namespace Utility
{
    public static class ControlsInterfaceSelection
    {
        public const string DaliInterface = "DaliInterface";
        public const string DalkInterface = "DalkInterface";
    }
}
