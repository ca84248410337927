// Stand-in for the outside Utility.IFeatures: a feature's id and names (the values of FeatureSet).
namespace Utility
{
    public interface IFeatures
    {
        string FeatureId { get; }
        string ShortName { get; }
        string LongName { get; }
    }
}
