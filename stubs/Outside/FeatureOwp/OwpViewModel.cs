// Stand-in for the outside plugin view model FeatureOwp.OwpViewModel: OEM write protection, with
// (from version 3) the list of features it can protect.
using System.Collections.Generic;
using FeatureGenerics.ViewModel;
using Utility;

namespace FeatureOwp
{
    public class OwpFeature
    {
        public OwpFeature(string featureId, bool isProtected)
        {
            FeatureId = featureId;
            IsProtected = isProtected;
        }

        public string FeatureId { get; }

        public bool IsProtected { get; set; }
    }

    public class OwpViewModel : FeatureViewModel
    {
        public OwpViewModel(int featureVersion)
            : base(FeatureSet.Owp.FeatureId, FeatureSet.Owp.LongName, featureVersion)
        {
        }

        public List<OwpFeature> Features { get; private set; } = new List<OwpFeature>();

        public override object Clone()
        {
            var clone = (OwpViewModel)base.Clone();
            clone.Features = new List<OwpFeature>(Features);
            return clone;
        }
    }
}
