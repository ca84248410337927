/*
 * Converts the factory-link configuration, a luminaire string and a luminaire version string,
 * between the view model and a FeatureData whose items are one-column, one-row DataTables keyed by
 * item name. GetFeatureData builds those tables from Model when it is valid, and SetFeatureData
 * reads them back into a validated clone of the view model. ReadConfiguration and
 * WriteConfiguration cast Script to LuminaireFeatureBase and run the luminaire call through
 * ExecuteReadWriteFunction. HandleFeatureDataReceived copies the first row of a received table
 * into the temporary view model instead of Model.
 */
using System.Data;
using FeaturesHandler.DataHandler;
using Utility;

internal class FactoryLinkDataHandler :
    FeatureGenerics.DataHandler.FeatureDataHandlerBase,
    FeatureGenerics.DataHandler.IFileDataHandler
{
    public FactoryLinkDataHandler(
        FeaturesHandler.ViewModel.FactoryLinkViewModel model)
        : base(model,
              FeatureSet.EcoFactoryLink)
    { }

    /// <summary>
    /// Both casts use "as", so each yields null when the underlying model is not
    /// FactoryLinkViewModelData.
    /// </summary>
    private FeaturesHandler.ViewModel.FactoryLinkViewModelData ViewModel => Model as FeaturesHandler.ViewModel.FactoryLinkViewModelData;
    private FeaturesHandler.ViewModel.FactoryLinkViewModelData TempViewModel => TempModel as FeaturesHandler.ViewModel.FactoryLinkViewModelData;

    public bool IsDataValidForSaving()
    {
        return Model.IsValid;
    }

    public FeatureGenerics.DataHandler.FeatureData GetFeatureData(bool allowSaving)
    {
        FeatureGenerics.DataHandler.FeatureData featureData = new FeatureGenerics.DataHandler.FeatureData(FeatureId, Model.FeatureIdExtension, Model.FeatureVersion);

        // An invalid model still returns featureData with its id, extension and version, but with
        // no items, after raising the save error.
        if (Model.IsValid)
        {
            // With allowSaving false the result carries only the header fields and no luminaire
            // items.
            if (allowSaving)
            {
                // The table, its single column and the item key all use the same name, because
                // SetFeatureData and HandleFeatureDataReceived look up Rows[0] by that column
                // name.
                DataTable luminaireTable = new DataTable(Utility.FeatureSet.EcoFactoryLink.Luminaire);
                luminaireTable.Columns.Add(Utility.FeatureSet.EcoFactoryLink.Luminaire, typeof(string));
                luminaireTable.Rows.Add(ViewModel.Luminaire.Value);
                FeatureGenerics.DataHandler.FeatureItemData luminaireData = new FeatureGenerics.DataHandler.FeatureItemData();
                luminaireData.ItemName = Utility.FeatureSet.EcoFactoryLink.Luminaire;
                luminaireData.FeatureData = luminaireTable;
                featureData.ItemData.Add(luminaireData.ItemName, luminaireData);

                DataTable luminaireVersionTable = new DataTable(Utility.FeatureSet.EcoFactoryLink.LuminaireVersion);
                luminaireVersionTable.Columns.Add(Utility.FeatureSet.EcoFactoryLink.LuminaireVersion, typeof(string));
                luminaireVersionTable.Rows.Add(ViewModel.LuminaireVersion.Value);
                FeatureGenerics.DataHandler.FeatureItemData luminaireVersionData = new FeatureGenerics.DataHandler.FeatureItemData();
                luminaireVersionData.ItemName = Utility.FeatureSet.EcoFactoryLink.LuminaireVersion;
                luminaireVersionData.FeatureData = luminaireVersionTable;
                featureData.ItemData.Add(luminaireVersionData.ItemName, luminaireVersionData);
            }
        }
        else
        {
            string errorMessage = string.Format(DataHandlerStrings.FeatureSaveErrorMessage, FeatureId);
            string errorMessageDescription = null;

            InvokeErrorMessage(errorMessage, errorMessageDescription);
        }

        return featureData;
    }

    public FeatureGenerics.ViewModel.FeatureViewModel SetFeatureData(
        FeatureGenerics.DataHandler.FeatureData data,
        bool allowLoadingEnabled,
        bool allowLoadingConfiguration)
    {
        // Both items must be present even when allowLoadingConfiguration is false; otherwise the
        // load error is raised and null is returned.
        if (data.ItemData.ContainsKey(Utility.FeatureSet.EcoFactoryLink.Luminaire)
            && data.ItemData.ContainsKey(Utility.FeatureSet.EcoFactoryLink.LuminaireVersion))
        {
            // Edits go to a clone, so the current view model stays unchanged and the caller
            // receives the new instance.
            FeaturesHandler.ViewModel.FactoryLinkViewModelData newViewModel = ViewModel.Clone() as FeaturesHandler.ViewModel.FactoryLinkViewModelData;

            if (allowLoadingConfiguration)
            {
                FeatureGenerics.DataHandler.FeatureItemData luminaireData = data.ItemData[Utility.FeatureSet.EcoFactoryLink.Luminaire];
                // Only the first row is read, so each item table must hold at least one row.
                newViewModel.Luminaire.Value = (string)luminaireData.FeatureData.Rows[0][Utility.FeatureSet.EcoFactoryLink.Luminaire];

                FeatureGenerics.DataHandler.FeatureItemData luminaireVersionData = data.ItemData[Utility.FeatureSet.EcoFactoryLink.LuminaireVersion];
                newViewModel.LuminaireVersion.Value = (string)luminaireVersionData.FeatureData.Rows[0][Utility.FeatureSet.EcoFactoryLink.LuminaireVersion];
            }

            // Validate runs whether or not values were loaded, so the returned model's validity
            // matches its current values.
            newViewModel.Validate();

            return newViewModel;
        }
        else
        {
            string errorMessage = string.Format(DataHandlerStrings.FeatureLoadErrorMessage, FeatureId);
            string errorMessageDescription = null;

            InvokeErrorMessage(errorMessage, errorMessageDescription);

            return null;
        }
    }

    public override void ReadConfiguration()
    {
        LuminaireFeatureBase script = (LuminaireFeatureBase)Script;
        // Reading goes through ResetLuminaireTable with ReadNode, labelled with the Luminaire item
        // name.
        ExecuteReadWriteFunction(() => script.ResetLuminaireTable(ReadNode), Utility.FeatureSet.EcoFactoryLink.Luminaire);
    }

    public override void WriteConfiguration()
    {
        LuminaireFeatureBase script = (LuminaireFeatureBase)Script;
        // Only the luminaire value is written; the luminaire version is sent nowhere here.
        ExecuteReadWriteFunction(() => script.SetLuminaire(ViewModel.Luminaire.Value, WriteNode), Utility.FeatureSet.EcoFactoryLink.Luminaire);
    }

    /// <summary>
    /// Names other than the two factory-link items are ignored, and so is a table without a row
    /// (a failed read).
    /// </summary>
    public override void HandleFeatureDataReceived(string featureName)
    {
        DataTable featureData = Script.GetData(featureName);
        if (featureData.Rows.Count == 0) return;

        if (featureName == Utility.FeatureSet.EcoFactoryLink.Luminaire)
        {
            // Field<string> gives null for a DBNull cell, so the luminaire value can become null.
            TempViewModel.Luminaire.Value = featureData.Rows[0].Field<string>(Utility.FeatureSet.EcoFactoryLink.Luminaire);
        }
        else if(featureName == Utility.FeatureSet.EcoFactoryLink.LuminaireVersion)
        {
            TempViewModel.LuminaireVersion.Value = featureData.Rows[0].Field<string>(Utility.FeatureSet.EcoFactoryLink.LuminaireVersion);
        }
    }
}
