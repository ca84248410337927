using CommLayer;
using CommLayerInterface;
using FeatureGenerics.Scripts;
using NetworkLayout;
using System;
using Utility;

/// <summary>
/// Base for reading the total and resettable energy counters separately and for resetting the
/// resettable counter.
/// </summary>
internal abstract class EnergyConsumedFeatureBase : FeatureScript
{
  protected EnergyConsumedFeatureBase(ICommunicationManager commManager)
    : base(commManager, null)
  {
    var tableEnergyConsumedTotal = new System.Data.DataTable(FeatureSet.EnergyMeter.EnergyConsumedTotal);
    tableEnergyConsumedTotal.Columns.Add(FeatureSet.EnergyMeter.EnergyConsumedTotal, typeof(UInt64));

    FeatureData.Add(FeatureSet.EnergyMeter.EnergyConsumedTotal, tableEnergyConsumedTotal);

    var tableEnergyConsumed = new System.Data.DataTable(FeatureSet.EnergyMeter.EnergyConsumed);
    tableEnergyConsumed.Columns.Add(FeatureSet.EnergyMeter.EnergyConsumed, typeof(UInt64));

    FeatureData.Add(FeatureSet.EnergyMeter.EnergyConsumed, tableEnergyConsumed);
  }

  #region Public Command function
  /// <summary>
  /// Add totalenergyconsumed to table
  /// </summary>
  /// <param name="energyConsumedTotalValue">Energy consumed value</param>
  protected void StoreEnergyConsumedTotal(UInt64 energyConsumedTotalValue)
  {
    //Get datatable from the featuredata
    var rows = FeatureData[FeatureSet.EnergyMeter.EnergyConsumedTotal].Rows;
    //Define row configuration
    var row = new Object[]
    {
      energyConsumedTotalValue
    };
    rows.Add(row);
  }

  /// <summary>
  /// Add energyconsumed to table
  /// </summary>
  /// <param name="energyConsumedValue">Energy consumed value</param>
  protected void StoreEnergyConsumed(UInt64 energyConsumedValue)
  {
    //Get datatable from the featuredata
    var rows = FeatureData[FeatureSet.EnergyMeter.EnergyConsumed].Rows;
    //Define row configuration
    var row = new Object[]
    {
      energyConsumedValue
    };
    rows.Add(row);
  }
  #endregion

  /// <summary>
  /// Clears and Reads and adds energyMeter data
  /// </summary>
  /// <param name="node">node</param>
  internal void RequestEnergyConsumed(NetworkNode node)
  {
    var energyConsumed = FeatureData[FeatureSet.EnergyMeter.EnergyConsumed];
    // Cleared before queueing so the table holds only the reply to this request.
    energyConsumed.Clear();
    QueueAction(() => ReadEnergyConsumed(node), FeatureSet.EnergyMeter.EnergyConsumed,
                ReadWriteStatus.Read, node);
  }

  /// <summary>
  /// Clears and Reads and adds energyMeter data
  /// </summary>
  /// <param name="node">node</param>
  internal void RequestEnergyConsumedTotal(NetworkNode node)
  {
    FeatureData[FeatureSet.EnergyMeter.EnergyConsumedTotal].Clear();
    QueueAction(() => ReadEnergyConsumedTotal(node), FeatureSet.EnergyMeter.EnergyConsumedTotal,
        ReadWriteStatus.Read, node);
  }
  internal void ResetEnergyConsumed(NetworkNode node)
  {
    // The table is emptied before the reset is written, so a later RequestEnergyConsumed is needed
    // to see the post-reset value.
    FeatureData[FeatureSet.EnergyMeter.EnergyConsumed].Clear();
    QueueAction(() => WriteEnergyResetCommand(node), FeatureSet.EnergyMeter.EnergyConsumed,
        ReadWriteStatus.Write, node);
  }

  /// <summary>
  /// Reads the energyConsumed value.
  /// </summary>
  /// <param name="node">The network node to read from.</param> 
  protected abstract void ReadEnergyConsumed(NetworkNode node);

  /// <summary>
  /// Reads the energyConsumedTotal value.
  /// </summary>
  /// <param name="node">The network node to read from.</param> 
  protected abstract void ReadEnergyConsumedTotal(NetworkNode node);
  /// <summary>
  /// Writes the command that resets the energy consumed.
  /// </summary>
  /// <param name="node">The network node to reset.</param>
  protected abstract void WriteEnergyResetCommand(NetworkNode node);

  /// <summary>
  /// Reply handlers passed to the memory reads; they must store one UInt64 row in the matching
  /// table.
  /// </summary>
  protected abstract void OnEnergyConsumedRead(CommunicationMessage message);
  protected abstract void OnEnergyConsumedTotalRead(CommunicationMessage message);
}
