/*
 * Builds one DataTable named Values with twelve energy-meter columns, holding 64-bit unsigned
 * counters and powers plus signed-byte unit fields, and registers it in FeatureData. RequestValues
 * empties that table, then queues the subclass's ReadValues as a read action for the node. The
 * subclass's OnValuesRead decodes the reply into a row.
 */
using System;
using System.Data;
using CommLayer;
using CommLayerInterface;
using FeatureGenerics.Scripts;
using FileHandler;
using FileHandler.Parsers.TableValues;
using NetworkLayout;
using Utility;
using Utility.Types;

internal abstract class EnergyMeterFeatureBase:FeatureScript
{
  protected EnergyMeterFeatureBase(ICommunicationManager commManager, CancellationToken cancellationToken = null)
      : base(commManager, cancellationToken)
  {
    var tableValues = new DataTable(FeatureSet.EnergyMeter.Values);
    // Column order matters because rows are added as positional object arrays: index 2 must be an
    // sbyte for UnitForPower, and index 3 a UInt64 for ActivePower. Reordering columns misplaces
    // values.
    tableValues.Columns.Add(FeatureSet.EnergyMeter.ActiveEnergy, typeof(UInt64));
    tableValues.Columns.Add(FeatureSet.EnergyMeter.ActiveEnergyResettable, typeof(UInt64));
    tableValues.Columns.Add(FeatureSet.EnergyMeter.UnitForPower, typeof(SByte));
    tableValues.Columns.Add(FeatureSet.EnergyMeter.ActivePower, typeof(UInt64));
    tableValues.Columns.Add(FeatureSet.EnergyMeter.UnitForEnergy, typeof(SByte));
    tableValues.Columns.Add(FeatureSet.EnergyMeter.UnitForEnergyResettable, typeof(SByte));
    tableValues.Columns.Add(FeatureSet.EnergyMeter.ApparentEnergy, typeof(UInt64));
    tableValues.Columns.Add(FeatureSet.EnergyMeter.ApparentEnergyResettable, typeof(UInt64));
    tableValues.Columns.Add(FeatureSet.EnergyMeter.ApparentPower, typeof(UInt64));
    tableValues.Columns.Add(FeatureSet.EnergyMeter.ActiveEnergyLoadside, typeof(UInt64));
    tableValues.Columns.Add(FeatureSet.EnergyMeter.ActiveEnergyLoadsideResettable, typeof(UInt64));
    tableValues.Columns.Add(FeatureSet.EnergyMeter.ActivePowerLoadside, typeof(UInt64));

    FeatureData.Add(FeatureSet.EnergyMeter.Values, tableValues);
  }



  /// <summary>
  /// Clears and Reads and adds energyMeter data
  /// </summary>
  /// <param name="node">node</param>
  public void RequestValues(NetworkNode node)
  {
    var values = FeatureData[FeatureSet.EnergyMeter.Values];
    // Cleared before queuing so the table holds only rows from this request instead of
    // accumulating earlier readings.
    values.Clear();
    //Read Normal
    QueueAction(() => ReadValues(node), FeatureSet.EnergyMeter.Values, ReadWriteStatus.Read, node);
  }
  protected abstract void ReadValues(NetworkNode node);

  protected abstract void OnValuesRead(CommunicationMessage message);
}
