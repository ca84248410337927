using FeatureGenerics.Validator;
using FeatureGenerics.ViewModel;
using Languages;

namespace FeaturesHandler.ViewModel
{
    /// <summary>
    /// Event subscriptions are kept off during Copy so that copying parameters raises a single
    /// change notification.
    /// </summary>
    public sealed class FactoryLinkViewModel : FactoryLinkViewModelData
    {
        public FactoryLinkViewModel(string featureId, string readableName, int featureVersion = 1, int? featureIdExtension = null)
            : base(featureId, readableName, featureVersion, featureIdExtension)
        {
            SubscribeEvents();
        }

        #region Copy

        public override void Copy(FeatureViewModel model)
        {
            // Unsubscribe first so each parameter assignment in base.Copy does not fire handlers;
            // base.Copy raises the one notification after the whole copy.
            UnsubscribeEvents();
            base.Copy(model);
            SubscribeEvents();
        }

        #endregion
    }
}
