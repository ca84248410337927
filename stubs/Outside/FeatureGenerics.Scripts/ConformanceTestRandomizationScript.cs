// Stand-in for the outside FeatureGenerics.Scripts.ConformanceTestRandomizationScript: only the id
// under which a coded-light plugin gives its randomization script (the stand-in's own text).
namespace FeatureGenerics.Scripts
{
    public static class ConformanceTestRandomizationScript
    {
        public const string RandomizationScriptId = "RandomizationScript";
    }
}
