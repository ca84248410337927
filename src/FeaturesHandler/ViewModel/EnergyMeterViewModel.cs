/*
 * Feature view model whose only added behaviour is a Copy that detaches its event subscriptions,
 * copies through the base class, reattaches them and raises a change notification.
 */
using FeatureGenerics.ViewModel;
using Languages;


namespace FeaturesHandler.ViewModel
{
    public sealed class EnergyMeterViewModel : EnergyMeterViewModelData
    {
        #region Constructor

        public EnergyMeterViewModel(string featureId, string readableName, int featureVersion = 1, int? featureIdExtension = null) 
            : base(featureId, readableName, featureVersion, featureIdExtension)
        {
            SubscribeEvents();
        }

        #endregion

        #region Methods

        public override void Copy(FeatureViewModel model)
        {
            // Detaching first keeps handlers from reacting to each value that base.Copy
            // overwrites; a single notification follows instead.
            UnsubscribeEvents();
            base.Copy(model);
            SubscribeEvents();
            InvokeViewModelChanged(false);
        }

        #endregion
    }
}
