// Stand-in for the outside OemWriteProtection: the OEM write-protection password of a feature file.
namespace FeatureGenerics.DataHandler
{
    public class OemWriteProtection
    {
        public string Password { get; set; }
    }
}
