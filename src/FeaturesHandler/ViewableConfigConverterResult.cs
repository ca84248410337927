/*
 * Holds the outcome of converting one feature's configuration into view models: the feature id, a
 * success flag, and either the view models or an error message. Every other constructor chains to
 * the two-argument one, which creates the empty list before they add to it.
 */
using System.Collections.Generic;
using FeatureGenerics.ViewModel;

namespace FeaturesHandler
{
    public class ViewableConfigConverterResult
    {
        public ViewableConfigConverterResult(string featureId, bool succeeded, List<FeatureViewModel> viewModels) : this(featureId, succeeded)
        {
            // AddRange copies the items into the list, so later changes to the caller's list are
            // not seen here; a null list throws.
            FeatureViewModels.AddRange(viewModels);
        }

        public ViewableConfigConverterResult(string featureId, bool succeeded, string errorMessage) : this(featureId,
            succeeded)
        {
            // FeatureViewModels stays empty here, not null.
            ErrorMessage = errorMessage;
        }

        internal ViewableConfigConverterResult(string featureId, bool succeeded)
        {
            FeatureId = featureId;
            Succeeded = succeeded;
            FeatureViewModels = new List<FeatureViewModel>();
        }

        internal ViewableConfigConverterResult(string featureId, bool succeeded, FeatureViewModel viewModel) : this(featureId, succeeded)
        {
            FeatureViewModels.Add(viewModel);
        }

        public bool Succeeded { get; internal set; }
        public string ErrorMessage { get; internal set; }
        public string FeatureId { get; internal set; }
        public List<FeatureViewModel> FeatureViewModels { get; internal set; }
    }
}
