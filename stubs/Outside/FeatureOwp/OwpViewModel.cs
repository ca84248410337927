// Stand-in for the outside plugin view model FeatureOwp.OwpViewModel: OEM write protection, with
// (from version 3) the list of features it can protect. Nothing reads an entry of that list back,
// so an entry keeps nothing of what it is given.
using System.Collections.Generic;
using FeatureGenerics.ViewModel;
using Utility;

namespace FeatureOwp
{
    public class OwpFeature
    {
        public OwpFeature(string featureId, bool isProtected)
        {
        }
    }

    public class OwpViewModel : FeatureViewModel
    {
        public OwpViewModel(int featureVersion)
            : base(FeatureSet.Owp.FeatureId, FeatureSet.Owp.LongName, featureVersion)
        {
        }

        public List<OwpFeature> Features { get; } = new List<OwpFeature>();
    }
}
