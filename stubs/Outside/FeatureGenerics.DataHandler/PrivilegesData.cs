// Stand-in for the outside FeatureGenerics.DataHandler.PrivilegesData: which parts of one feature may be read
// and written.
namespace FeatureGenerics.DataHandler
{
    public class PrivilegesData
    {
        public bool AllowEnabledRead { get; set; }
        public bool AllowEnabledWrite { get; set; }
        public bool AllowConfigurationRead { get; set; }
        public bool AllowConfigurationWrite { get; set; }
    }
}
