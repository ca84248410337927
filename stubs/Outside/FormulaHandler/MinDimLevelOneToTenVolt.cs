// Stand-in for the outside FormulaHandler names of the 1-10 V minimum dim level. Each name is the
// stand-in's own text, made from its class's name.
namespace FormulaHandler
{
    public static class MinDimLevelOneToTenVoltFeature
    {
        public const string FeatureName = "MinDimLevelOneToTenVoltFeature";
    }

    public static class MinDimLevelOneToTenVoltItem
    {
        public static class ShowAsFeature
        {
            public const string LongName = "ShowAsFeature";
        }
    }
}
