/*
 * Holds a factory-link feature's state. This is two string parameters for the selected luminaire
 * type and version, the list of available type/version pairs, and a data-failure flag. The
 * parameters live in a dictionary built by InitializeParameterDictionary, and each constructor
 * calls it before the typed accessors are used. Validation and correction go through
 * LuminaireStatusUpdater delegates, and the private copy constructor backs Clone.
 */
using FeatureGenerics.Validator;
using FeatureGenerics.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using Languages;

namespace FeaturesHandler.ViewModel
{
    public class FactoryLinkViewModelData : FeatureViewModel
    {
        public FactoryLinkViewModelData(string featureId, string readableName, int featureVersion = 1, int? featureIdExtension = null) : base(featureId, readableName, featureVersion, featureIdExtension)
        {
            this.HasEnabled = false;

            this.InitializeParameterDictionary();

            // Both values start empty until a synchronizer selects the first available luminaire.
            Luminaire.Value = string.Empty;
            LuminaireVersion.Value = string.Empty;

            this.ValidateModelDelegate = LuminaireStatusUpdater.UpdateLuminaireStatus;
            this.CorrectModelDelegate = LuminaireStatusUpdater.ApplyLuminaireStatus;
            this.Luminaires = new List<Tuple<string, string>>();
        }

        private FactoryLinkViewModelData(FactoryLinkViewModelData model) : base(model.FeatureId, model.ReadableName, model.FeatureVersion, model.FeatureIdExtension)
        {
            // The clone shares the same list instance as the original, so changing one model's
            // Luminaires changes the other's.
            this.Luminaires = model.Luminaires;
            this.ValidateModelDelegate = LuminaireStatusUpdater.UpdateLuminaireStatus;
            this.CorrectModelDelegate = LuminaireStatusUpdater.ApplyLuminaireStatus;

            this.InitializeParameterDictionary();
            // This calls the base Copy directly, so this class's override and its change
            // notification are skipped while cloning.
            base.Copy(model);
        }

        public Parameter<string> Luminaire { get => (Parameter<string>)this.Parameters[FactoryLinkViewModelData.ParameterKeys.LuminaireKey]; }
        public Parameter<string> LuminaireVersion { get => (Parameter<string>)this.Parameters[FactoryLinkViewModelData.ParameterKeys.LuminaireVersionKey]; }

        public List<Tuple<string, string>> Luminaires { get; set; }

        public bool DataFailure { get; set; }

        #region Methods

        public override object Clone()
        {
            return new FactoryLinkViewModelData(this);
        }

        /// <summary>
        /// The index is zero-based into Luminaires, and an index outside the list makes ElementAt
        /// throw.
        /// </summary>
        public Tuple<string, string> GetLuminaireVersionByIndex(int index)
        {
            return this.Luminaires.ElementAt(index);
        }

        /// <summary>
        /// Returns the position of the pair that matches both selected parameters. It returns 0
        /// when none matches, which is also the result for an empty list.
        /// </summary>
        public int GetSelectedLuminaireIndex()
        {
            var selectedLuminaire = this.Luminaires.FirstOrDefault(this.IsSelectedLuminaire);
            if (selectedLuminaire != null)
            {
                // IndexOf locates the same pair, because Tuple equality compares both items.
                return this.Luminaires.IndexOf(selectedLuminaire);
            }

            return 0;
        }

        public override void Copy(FeatureViewModel model)
        {
            base.Copy(model);
            // Raises one change notification after the whole copy instead of one per parameter.
            this.InvokeViewModelChanged(false);
        }


        public override bool EqualsViewModelFromDevice(FeatureViewModel other, bool compareEnable, bool compareConfiguration)
        {
            // Only another FactoryLinkViewModelData or a subclass can be equal. The parameters are
            // then compared using the given enable and configuration flags.
            return (other as FactoryLinkViewModelData) != null &&
                this.EqualsWithParams(other, compareEnable, compareConfiguration);
        }

        #endregion

        public sealed override void InitializeParameterDictionary()
        {
            this.Parameters = new Dictionary<string, Parameter>()
           {
               { FactoryLinkViewModelData.ParameterKeys.LuminaireKey, new Parameter<string>(FactoryLinkViewModelData.ParameterKeys.LuminaireKey, StringsViewModel.LocalizedText16) },
               { FactoryLinkViewModelData.ParameterKeys.LuminaireVersionKey, new Parameter<string>(FactoryLinkViewModelData.ParameterKeys.LuminaireVersionKey, StringsViewModel.LocalizedText17) }
           };
        }

        #region Help functions

        private bool IsSelectedLuminaire(Tuple<string, string> luminaire)
        {
            // Both the type and the version must match, so the same type with another version is
            // not selected.
            return luminaire.Item1 == this.Luminaire.Value && luminaire.Item2 == this.LuminaireVersion.Value;
        }

        #endregion

        internal static class ParameterKeys
        {
            public static string LuminaireKey => Datas.Feature_FactoryLinkLuminaireType;

            public static string LuminaireVersionKey => Datas.Feature_FactoryLinkLuminaireVersion;
        }
    }
}
