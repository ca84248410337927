/*
 * A master view model built from a list of feature view models, wired to occupancy and daylight
 * tuning rules. The public constructor assigns the rule delegates, validates at once and
 * subscribes to events. The private copy constructor used by Clone only reassigns the delegates.
 */
using FeatureGenerics.Validator;
using FeatureGenerics.ViewModel;
using System.Collections.Generic;

namespace FeaturesHandler.ViewModel
{
    public sealed class FttOsDhViewModel : MasterViewModel
    {
        public FttOsDhViewModel(List<FeatureViewModel> viewModels, string featureId, string readableName, int featureVersion = 1, int? featureIdExtension = null) : base(viewModels, featureId, readableName, featureVersion, featureIdExtension)
        {
            this.ValidateModelDelegate = DaylightTuningRules.ValidateOccupancyDaylight;
            this.CorrectModelDelegate = DaylightTuningRules.ApplyDaylightTuning;
            this.Validate();
            this.SubscribeEvents();
        }

        /// <summary>
        /// The clone is neither validated nor subscribed to events here.
        /// </summary>
        private FttOsDhViewModel(FttOsDhViewModel model) : base(model)
        {
            this.ValidateModelDelegate = DaylightTuningRules.ValidateOccupancyDaylight;
            this.CorrectModelDelegate = DaylightTuningRules.ApplyDaylightTuning;
        }

        #region Methods

        public override object Clone()
        {
            return new FttOsDhViewModel(this);
        }

        #endregion
    }
}
