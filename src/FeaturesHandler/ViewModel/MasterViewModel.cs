/*
 * Groups several feature view models into one composite feature that is handled as a unit. The
 * composite is valid only when every sub model is valid, and it serializes to one item per sub
 * model. Equality and Copy pair sub models by list position, so list order matters. The composite
 * listens to every sub model parameter's ParameterChanged event, and most changes trigger
 * validation and correction of all sub models and then of the composite itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FeatureGenerics.ViewModel;
using Languages;

namespace FeaturesHandler.ViewModel
{
    public class MasterViewModel : FeatureViewModel
    {
        #region Constructors

        public List<FeatureViewModel> ViewModels { get; } = new List<FeatureViewModel>();

        /// <summary>
        ///     Makes a copy of the already existing master view model, sharing its sub view models.
        /// </summary>
        /// <param name="model">the viewmodel to copy.</param>
        internal MasterViewModel(MasterViewModel model)
            : base(model.FeatureId, model.ReadableName, model.FeatureVersion, model.FeatureIdExtension)
        {
            // The new list holds the same sub view model instances as the source, so a change made
            // through either composite is seen by both.
            ViewModels.AddRange(model.ViewModels);
        }

        /// <summary>
        ///     Constructor with Id, Readable name, etc.
        /// </summary>
        /// <param name="viewModels"></param>
        /// <param name="featureId"></param>
        /// <param name="readableName"></param>
        /// <param name="featureVersion"></param>
        /// <param name="featureIdExtension"></param>
        protected MasterViewModel(List<FeatureViewModel> viewModels,
            string featureId, string readableName, int featureVersion = 1, int? featureIdExtension = null)
            : base(featureId, readableName, featureVersion, featureIdExtension)
        {
            // Items are copied into this composite's own list, so later adding to or removing from
            // the caller's list does not affect it.
            ViewModels.AddRange(viewModels);
        }

        #endregion

        #region Properties

        public override bool IsValid
        {
            get
            {
                // All returns true on an empty list, so a composite with no sub models falls back
                // to the base class result.
                if (ViewModels.All(viewModel => viewModel.IsValid))
                {
                    return base.IsValid;
                }
                return false;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        ///     Serializes the parameters in this viewmodel.
        /// </summary>
        public override List<SerializedFeatureItemData> Serialize()
        {
            // A null or empty display name serializes to nothing, even when there are sub models.
            if (string.IsNullOrEmpty(ReadableName))
            {
                return new List<SerializedFeatureItemData>();
            }
            List<SerializedFeatureItemData> serialized = new List<SerializedFeatureItemData>();
            foreach (var viewModel in ViewModels)
            {
                // When an extension is set, the sub model's ReadableName acts as a format string:
                // "Meter {0}" with extension 2 yields "Meter 2".
                string name = viewModel.FeatureIdExtension.HasValue
                    ? string.Format(viewModel.ReadableName, viewModel.FeatureIdExtension.Value)
                    : viewModel.ReadableName;
                SerializedFeatureItemData serializedFeatureItemData = new SerializedFeatureItemData(name, "", "", null);
                foreach (var parameter in viewModel.Parameters)
                {
                    // Each parameter becomes a child entry under the sub model's item, in
                    // dictionary enumeration order.
                    serializedFeatureItemData.ItemValues.Add(parameter.Value.Serialize());
                }

                if (viewModel.HasEnabled)
                {
                    // Added only for sub models that report HasEnabled, but the value written is
                    // this composite's FeatureEnabled.
                    serializedFeatureItemData.ItemValues.Add(new SerializedFeatureItemData(StringsViewModel.LocalizedText02, FeatureEnabled.ToString(), "", null));
                }
                serialized.Add(serializedFeatureItemData);
            }
            return serialized;
        }
        
        /// <summary>
        ///     Checks if the parameters of this viewModel is equal to the model
        /// </summary>
        /// <param name="other">The model to compare</param>
        /// <param name="compareEnable"></param>
        /// <param name="compareConfiguration"></param>
        /// <returns></returns>
        public override bool EqualsViewModelFromDevice(FeatureViewModel other, bool compareEnable, bool compareConfiguration)
        {
            MasterViewModel otherModel = other as MasterViewModel;
            // A null or non-composite argument throws instead of returning false.
            if (otherModel == null)
            {
                throw new ArgumentException($"Null ref for: {nameof(otherModel)}");
            }

            if ((ViewModels.Count != otherModel.ViewModels.Count))
            {
                return false;
            }
            for (int index = 0; index < otherModel.ViewModels.Count; index++)
            {
                FeatureViewModel model = otherModel.ViewModels[index];
                FeatureViewModel thisModel = ViewModels[index];
                // Any exception from a sub model comparison counts as inequality rather than
                // propagating.
                try
                {
                    if (!thisModel.EqualsViewModelFromDevice(model, compareEnable, compareConfiguration))
                    {
                        return false;
                    }
                }
                catch
                {
                    return false; // all models are not equal, if one is different
                }
            }

            return true;
        }

        /// <summary>
        ///     Copy a view model into this view model.
        /// </summary>
        /// <param name="model"></param>
        public override void Copy(FeatureViewModel model)
        {
            MasterViewModel viewModel = model as MasterViewModel;
            if (viewModel == null)
            {
                throw new ArgumentException($"Null ref for: {nameof(viewModel)}");
            }

            // Handlers are detached before any value changes, so copying doesn't start the
            // correction pass in ParameterChanged for each copied parameter.
            UnsubscribeEvents();
            base.Copy(model);
            // Pairs sub models by index over the source's count: this list must be at least as
            // long or indexing throws, and any extra sub models here keep their values.
            for (int index = 0; index < viewModel.ViewModels.Count; index++)
            {
                ViewModels[index].Copy(viewModel.ViewModels[index]);
            }
            SubscribeEvents();

            InvokeViewModelChanged(false);
        }

        /// <summary>
        ///     Initializes the parameter dictionary.
        /// </summary>
        public override void InitializeParameterDictionary()
        {
        }

        /// <summary>
        ///     Called to subscribe to events
        /// </summary>
        public override void SubscribeEvents()
        {
            // Detaching first keeps repeated calls from attaching the handler to the same
            // parameter twice.
            UnsubscribeEvents();
            foreach (FeatureViewModel viewModel in ViewModels)
            {
                foreach (KeyValuePair<string, Parameter> parameter in viewModel.Parameters)
                {
                    parameter.Value.ParameterChanged += ParameterChanged;
                }
            }
        }

        /// <summary>
        ///     Called to unsubscribe to all the events in the feature.
        /// </summary>
        public override void UnsubscribeEvents()
        {
            foreach (FeatureViewModel viewModel in ViewModels)
            {
                foreach (KeyValuePair<string, Parameter> parameter in viewModel.Parameters)
                {
                    parameter.Value.ParameterChanged -= ParameterChanged;
                }
            }
        }

        protected override void ParameterChanged(object sender, ParameterChangedEventArgs eventArgs)
        {
            // Changes reported as ValidAndCorrect or Visible are ignored; any other property
            // change starts a full correction pass.
            if (eventArgs.PropertyThatChanged != ParameterChangedEventArgs.ValidAndCorrect
                && eventArgs.PropertyThatChanged != ParameterChangedEventArgs.Visible)
            {
                // Detached during the pass so that values changed by ValidateAndCorrect don't
                // re-enter this handler recursively.
                UnsubscribeEvents();
                foreach (FeatureViewModel viewModel in ViewModels)
                {
                    viewModel.ValidateAndCorrect();
                }
                // The composite's own correction runs last, after every sub model has been
                // corrected.
                base.ValidateAndCorrect();
                SubscribeEvents();
            }
        }

        #endregion
    }
}
