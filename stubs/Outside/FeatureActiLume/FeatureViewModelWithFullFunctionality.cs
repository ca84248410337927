// Stand-in for the outside plugin base view model
// FeatureActiLume.ViewModel.FeatureViewModelWithFullFunctionality: an ActiLume view model that
// knows whether the device offers the feature's full functionality.
using FeatureGenerics.ViewModel;

namespace FeatureActiLume.ViewModel
{
    public class FeatureViewModelWithFullFunctionality : FeatureViewModel
    {
        public FeatureViewModelWithFullFunctionality(string featureId, string readableName, int featureVersion = 1, int? featureIdExtension = null)
            : base(featureId, readableName, featureVersion, featureIdExtension)
        {
        }

        public bool FullFunctionality { get; set; }
    }
}
