/*
 * Connects an energy meter's view model to the device script behind it. LoadViewModel and
 * SaveFeatureData convert the reset flag between the model and a one-row FeatureData table.
 * ReadConfiguration queues read requests chosen by the script's runtime type, and
 * WriteConfiguration may queue an energy reset. HandleFeatureDataReceived routes each returned
 * table by feature name into setters on TempModel. Received values go to TempModel, while loading,
 * saving and the reset work on Model.
 */
using FeatureGenerics.DataHandler;
using FeatureGenerics.ViewModel;
using FeaturesHandler.DataHandler;
using FeaturesHandler.ViewModel;
using System.Data;
using Utility;

class EnergyMeterFeature : EnergyMeterDataHandlerBase 
{
    /// <summary>
    /// Explicit casts of the base models; they throw InvalidCastException if the base holds a model
    /// of another type.
    /// </summary>
    private EnergyMeterViewModelData ModelData { get { return (EnergyMeterViewModelData)Model; } }
    /// <summary>
    /// Values received from the device are written here, not into ModelData.
    /// </summary>
    private EnergyMeterViewModelData TempModelData { get { return (EnergyMeterViewModelData)TempModel; } }

    public EnergyMeterFeature(EnergyMeterViewModel viewModel, int scriptVersion)
            : base(viewModel, FeatureSet.EnergyMeter, scriptVersion)
    {
    }

    public bool IsModelValid() {
        // Reports the validity of the live Model, not of the copy that LoadViewModel returns.
        return Model.IsValid;
    }
                      
    public FeatureViewModel LoadViewModel(FeatureData data, bool allowLoadingEnabled, bool allowLoadingConfiguration) {
      // The ResetEnabled item must be present even when allowLoadingConfiguration is false;
      // otherwise an error is raised and null is returned.
      if (!data.ItemData.ContainsKey(FeatureSet.EnergyMeter.ResetEnabled)) {
        string message = string.Format(DataHandlerStrings.FeatureLoadErrorMessage, FeatureId);
        InvokeErrorMessage(message, null);
        return null;
      }

      // A clone is changed and returned, so Model itself is left as it was.
      var viewModelData = (EnergyMeterViewModelData) Model.Clone();

       if (allowLoadingConfiguration) {
        FeatureItemData resetBool = data.ItemData[FeatureSet.EnergyMeter.ResetEnabled];
        // The table needs at least one row, and the cell must hold a boxed bool, or the index or
        // the unboxing throws.
        viewModelData.ResetEnabled.Value = (bool) resetBool.FeatureData.Rows[0][FeatureSet.EnergyMeter.ResetEnabled];
      }

       viewModelData.Validate();
       return viewModelData;
    }

    public FeatureData SaveFeatureData(bool allowSaving) {
        // The result is created before the validity check, so an invalid model still returns an
        // empty FeatureData rather than null, along with the error message.
        FeatureData result = new FeatureData(FeatureId, Model.FeatureIdExtension, Model.FeatureVersion);
      if (!ModelData.IsValid) {
        string message = string.Format(DataHandlerStrings.FeatureSaveErrorMessage, FeatureId);
        InvokeErrorMessage(message, null);
        return result;
      }

      if (allowSaving) {
        // The table, its single column and the item key all use the ResetEnabled name, which is
        // the key LoadViewModel looks up; a true flag is saved as one row holding true.
        DataTable table = new DataTable(FeatureSet.EnergyMeter.ResetEnabled);
        FeatureItemData item = new FeatureItemData {ItemName = FeatureSet.EnergyMeter.ResetEnabled, FeatureData = table};
        table.Columns.Add(FeatureSet.EnergyMeter.ResetEnabled, typeof(bool));
        table.Rows.Add(ModelData.ResetEnabled.Value);
        result.ItemData.Add(item.ItemName, item);
      }

      return result;
    }

    public override void ReadConfiguration()
    {
      // A script from the EnergyMeterFeatureBase family only uses the combined Values request and
      // returns early. Any other script is cast to EnergyConsumedFeatureBase, and that cast throws
      // if Script is neither type.
      EnergyMeterFeatureBase meterScript = Script as EnergyMeterFeatureBase;
      if (meterScript != null) {
        var valuesScript = meterScript as ValuesFeature;
        if (valuesScript != null) {
          ExecuteReadWriteFunction(() => valuesScript.RequestValues(ReadNode), FeatureSet.EnergyMeter.Values);
        }
        return;
      }

      var script = (EnergyConsumedFeatureBase) Script;
      ExecuteReadWriteFunction(() => script.RequestEnergyConsumed(ReadNode), FeatureSet.EnergyMeter.EnergyConsumed);
      ExecuteReadWriteFunction(() => script.RequestEnergyConsumedTotal(ReadNode), FeatureSet.EnergyMeter.EnergyConsumedTotal);

      // Optional requests depend on what the script supports: an EnergyScriptV2 also reads actual
      // power, and a UnitOfEnergyFeature also reads both energy units. A script of both types gets
      // both sets of requests.
      var energyScriptV2 = script as EnergyScriptV2;
      if (energyScriptV2 != null) {
        ExecuteReadWriteFunction(() => energyScriptV2.QueueReadActualPower(ReadNode), FeatureSet.EnergyMeter.ActualPowerConsumption);
      }

      var energyScriptV4 = script as UnitOfEnergyFeature;
      if (energyScriptV4 != null) {
        ExecuteReadWriteFunction(() => energyScriptV4.RequestUnitOfEnergyConsumed(ReadNode), FeatureSet.EnergyMeter.UnitOfEnergyConsumed);
        ExecuteReadWriteFunction(() => energyScriptV4.RequestUnitOfEnergyConsumedTotal(ReadNode), FeatureSet.EnergyMeter.UnitOfEnergyConsumedTotal);
      }
    }

    public override void WriteConfiguration()
    {
      //Reset to zero now?
      if (ModelData.AutoResetEnergy && ModelData.ResetEnabled.Value) {
        // This runs only when AutoResetEnergy and ResetEnabled are both set. Energy is zeroed
        // locally before the reset is queued, and ResetEnabled is cleared afterwards so that a
        // later write does not reset again.
        ModelData.Energy.Value = 0;
        ExecuteReadWriteFunction(ResetEnergy, FeatureSet.EnergyMeter.EnergyConsumed);
        ModelData.ResetEnabled.Value = false;
      }
    }

    public override void HandleFeatureDataReceived(string featureName)
    {
      // Both routers get the same call and each ignores it unless the script type matches, so a
      // feature name that no handler knows changes nothing.
      DataTable data = Script.GetData(featureName);

      HandleScriptData(featureName, data);
      HandleValuesData(featureName);
    }

    private void HandleValuesData(string featureName)
    {
      EnergyMeterFeatureBase meterScript = Script as EnergyMeterFeatureBase;
      if (meterScript == null) {
        return;
      }

      if (featureName != FeatureSet.EnergyMeter.Values) {
        return;
      }

      // Row 0 of the Values table must have every column read below, because each handler indexes
      // a fixed column name.
      DataTable data = Script.GetData(featureName);
      HandleActiveEnergy(data);
      HandleActiveEnergyResettable(data);
      HandleUnitForPower(data);
      HandleActivePower(data);
      HandleUnitForEnergy(data);
      HandleUnitForEnergyResettable(data);
      HandleApparentEnergy(data);
      HandleApparentEnergyResettable(data);
      HandleApparentPower(data);
      HandleActiveEnergyLoadside(data);
      HandleActiveEnergyLoadsideResettable(data);
      HandleActivePowerLoadside(data);
    }

    private void HandleScriptData(string featureName, DataTable featureData)
    {
      // Each handler checks the feature name itself, so only the handler whose name matches the
      // incoming one acts on the data.
      EnergyConsumedFeatureBase script = Script as EnergyConsumedFeatureBase;
      if (script == null) {
        return;
      }

      HandleEnergyConsumedTotal(featureName, featureData);
      HandleEnergyConsumed(featureName, featureData);
      HandleActualPowerConsumption(featureName, featureData);
      HandleUnitOfEnergyConsumedTotal(featureName, featureData);
      HandleUnitOfEnergyConsumed(featureName, featureData);
    }

    private void HandleEnergyConsumedTotal(string featureName, DataTable data)
    {
      if (featureName != FeatureSet.EnergyMeter.EnergyConsumedTotal) {
        return;
      }

      // Unboxing with (ulong) needs the cell to hold exactly a ulong, and another numeric type
      // throws. A received measurement clears ResetEnabled on TempModelData.
      ulong result = (ulong)data.Rows[0][FeatureSet.EnergyMeter.EnergyConsumedTotal];
      TempModelData.EnergyTotal.Value = result;
      TempModelData.ResetEnabled.Value = false;
    }

    private void HandleEnergyConsumed(string featureName, DataTable data)
    {
      if (featureName != FeatureSet.EnergyMeter.EnergyConsumed) {
        return;
      }

      ulong result = (ulong)data.Rows[0][FeatureSet.EnergyMeter.EnergyConsumed];
      TempModelData.Energy.Value = result;
      TempModelData.ResetEnabled.Value = false;
    }

    private void HandleActualPowerConsumption(string featureName, DataTable data)
    {
      if (featureName != FeatureSet.EnergyMeter.ActualPowerConsumption) {
        return;
      }

      ulong result = (ulong)data.Rows[0][FeatureSet.EnergyMeter.ActualPowerConsumption];
      TempModelData.ActualPowerConsumption.Value = result;
      TempModelData.ResetEnabled.Value = false;
    }

    private void HandleUnitOfEnergyConsumed(string featureName, DataTable data)
    {
      if (featureName != FeatureSet.EnergyMeter.UnitOfEnergyConsumed) {
        return;
      }

      // Unit cells must hold an sbyte. The raw code goes to the model setter, and unit updates
      // leave ResetEnabled unchanged.
      sbyte result = (sbyte)data.Rows[0][FeatureSet.EnergyMeter.UnitOfEnergyConsumed];
      TempModelData.SetEnergyConsumedUnit(result);
    }

    private void HandleUnitOfEnergyConsumedTotal(string featureName, DataTable data)
    {
      if (featureName != FeatureSet.EnergyMeter.UnitOfEnergyConsumedTotal) {
        return;
      }

      sbyte result = (sbyte)data.Rows[0][FeatureSet.EnergyMeter.UnitOfEnergyConsumedTotal];
      TempModelData.SetEnergyConsumedTotalUnit(result);
    }

    private void HandleActiveEnergy(DataTable data){
      // Non-resettable readings clear ResetEnabled on TempModelData.
      ulong result = (ulong)data.Rows[0][FeatureSet.EnergyMeter.ActiveEnergy];
      TempModelData.ActiveEnergyConsumption.Value = result;
      TempModelData.ResetEnabled.Value = false;
    }

    private void HandleActiveEnergyResettable(DataTable data)
    {
      // Resettable counters only store their value and leave ResetEnabled unchanged.
      ulong result = (ulong) data.Rows[0][FeatureSet.EnergyMeter.ActiveEnergyResettable];
      TempModelData.ActiveEnergyResettableConsumption.Value = result;
    }

    private void HandleUnitForPower(DataTable data)
    {
      sbyte result = (sbyte)data.Rows[0][FeatureSet.EnergyMeter.UnitForPower];
      TempModelData.SetUnitForPower(result);
    }

    private void HandleActivePower(DataTable data){
      ulong result = (ulong)data.Rows[0][FeatureSet.EnergyMeter.ActivePower];
      TempModelData.ResetEnabled.Value = false;
      TempModelData.ActivePowerConsumption.Value = result;
    }

    private void HandleUnitForEnergy(DataTable data)
    {
      sbyte result = (sbyte) data.Rows[0][FeatureSet.EnergyMeter.UnitForEnergy];
      TempModelData.SetUnitForEnergy(result);
    }

    private void HandleUnitForEnergyResettable(DataTable data)
    {
      sbyte result = (sbyte)data.Rows[0][FeatureSet.EnergyMeter.UnitForEnergyResettable];
      TempModelData.SetUnitForEnergyResettable(result);
    }

    private void HandleApparentEnergy(DataTable data)
    {
      ulong result = (ulong)data.Rows[0][FeatureSet.EnergyMeter.ApparentEnergy];
      TempModelData.ApparentEnergyConsumption.Value = result;
      TempModelData.ResetEnabled.Value = false;
    }

    private void HandleApparentEnergyResettable(DataTable data)
    {
      ulong result = (ulong)data.Rows[0][FeatureSet.EnergyMeter.ApparentEnergyResettable];
      TempModelData.ApparentEnergyResettableConsumption.Value = result;
    }

    private void HandleApparentPower(DataTable data){
      ulong result = (ulong)data.Rows[0][FeatureSet.EnergyMeter.ApparentPower];
      TempModelData.ApparentPowerConsumption.Value = result;
      TempModelData.ResetEnabled.Value = false;
    }

    private void HandleActiveEnergyLoadside(DataTable data){
      ulong result = (ulong)data.Rows[0][FeatureSet.EnergyMeter.ActiveEnergyLoadside];
      TempModelData.ActiveEnergyLoadsideConsumption.Value = result;
      TempModelData.ResetEnabled.Value = false;
    }

    private void HandleActiveEnergyLoadsideResettable(DataTable data){
      ulong result = (ulong)data.Rows[0][FeatureSet.EnergyMeter.ActiveEnergyLoadsideResettable];
      TempModelData.ActiveEnergyLoadsideResettableConsumption.Value = result;
    }

    private void HandleActivePowerLoadside(DataTable data){
      ulong result = (ulong)data.Rows[0][FeatureSet.EnergyMeter.ActivePowerLoadside];
      TempModelData.ResetEnabled.Value = false;
      TempModelData.ActivePowerLoadsideConsumption.Value = result;
    }

    private void ResetEnergy() {
      // Called through ExecuteReadWriteFunction from WriteConfiguration. The cast throws if Script
      // is not an EnergyConsumedFeatureBase, and the reset goes to WriteNode rather than the
      // ReadNode used for reads.
      EnergyConsumedFeatureBase energyScript = (EnergyConsumedFeatureBase) Script;
      energyScript.ResetEnergyConsumed(WriteNode);
    }
  }
