using CommLayer;
using CommLayerInterface;
using NetworkLayout;
using System;
using Utility;

/// <summary>
/// Reads the two energy unit bytes as separate single-value tables, each with its own request.
/// </summary>
internal class UnitOfEnergyFeature : EnergyMeterFeatureVariant
{
  #region Constants

  /// <summary>
  /// The memory bank for the feature we want to read/write.
  /// </summary>
  private const ushort GENERIC_ZENTEVIK_CONTROLS_DC = 0xC803;

  /// <summary>
  /// The start address of the UnitOfEnergyConsumedTotal.
  /// </summary>
  private const byte UNIT_OF_ENERGY_CONSUMED_TOTAL_OFFSET = 0x15;

  /// <summary>
  /// The length in bytes of the UnitOfEnergyConsumedTotal.
  /// </summary>
  private const byte UNIT_OF_ENERGY_CONSUMED_TOTAL_LENGTH = 0x01;

  /// <summary>
  /// The start address of the UnitOfEnergyConsumed.
  /// </summary>
  private const byte UNIT_OF_ENERGY_CONSUMED_OFFSET = 0x16;

  /// <summary>
  /// The length in bytes of the UnitOfEnergyConsumed.
  /// </summary>
  private const byte UNIT_OF_ENERGY_CONSUMED_LENGTH = 0x01;
  #endregion

  #region Constructors
  /// <summary>
  /// Default UnitOfEnergyFeature class constructor with an ICommunicationManager as a parameter.
  /// </summary>
  /// <param name="commManager">CommunicationManager.</param>
  public UnitOfEnergyFeature(ICommunicationManager commManager)
    : base(commManager)
  {

    // Table and column share one name, so lookups by table name and column name use the same
    // constant.
    var tableEnergyConsumed = new System.Data.DataTable(FeatureSet.EnergyMeter.UnitOfEnergyConsumed);
    tableEnergyConsumed.Columns.Add(FeatureSet.EnergyMeter.UnitOfEnergyConsumed, typeof(SByte));
    FeatureData.Add(FeatureSet.EnergyMeter.UnitOfEnergyConsumed, tableEnergyConsumed);

    var tableEnergyConsumedTotal = new System.Data.DataTable(FeatureSet.EnergyMeter.UnitOfEnergyConsumedTotal);
    tableEnergyConsumedTotal.Columns.Add(FeatureSet.EnergyMeter.UnitOfEnergyConsumedTotal, typeof(SByte));
    FeatureData.Add(FeatureSet.EnergyMeter.UnitOfEnergyConsumedTotal, tableEnergyConsumedTotal);
  }
  #endregion

  #region Public Command functions
  /// <summary>
  /// Read the UnitOfEnergyConsumed.
  /// </summary>
  /// <param name="node">Network node for which to read the UnitOfEnergyConsumed.</param>
  internal void RequestUnitOfEnergyConsumed(NetworkNode node)
  {
    var unitOfEnergyConsumed = FeatureData[FeatureSet.EnergyMeter.UnitOfEnergyConsumed];
    // Cleared first so each request leaves at most one row, which StoreUnitOfEnergyConsumed adds.
    unitOfEnergyConsumed.Clear();
    QueueAction(() => ReadUnitOfEnergyConsumed(node),
        FeatureSet.EnergyMeter.UnitOfEnergyConsumed,
        ReadWriteStatus.Read, node);
  }
  internal void RequestUnitOfEnergyConsumedTotal(NetworkNode node)
  { 
    FeatureData[FeatureSet.EnergyMeter.UnitOfEnergyConsumedTotal].Clear();
    QueueAction(() => ReadUnitOfEnergyConsumedTotal(node),
        FeatureSet.EnergyMeter.UnitOfEnergyConsumedTotal,
        ReadWriteStatus.Read, node);
  }
  #endregion

  #region Internal functions to get data from pmc and add it to the tabledata.
  protected virtual void ReadUnitOfEnergyConsumed(NetworkNode node)
  {
    // Reads one byte at 0x16, the same address the values block decodes into
    // UnitForEnergyResettable.
    ReadMemoryBank(GENERIC_ZENTEVIK_CONTROLS_DC, UNIT_OF_ENERGY_CONSUMED_OFFSET, UNIT_OF_ENERGY_CONSUMED_LENGTH,
                    OnUnitOfEnergyConsumedRead, node);
  }

  protected virtual void ReadUnitOfEnergyConsumedTotal(NetworkNode node)
  {
    // Reads one byte at 0x15, the same address the values block decodes into UnitForEnergy.
    ReadMemoryBank(GENERIC_ZENTEVIK_CONTROLS_DC, UNIT_OF_ENERGY_CONSUMED_TOTAL_OFFSET, UNIT_OF_ENERGY_CONSUMED_TOTAL_LENGTH,
                  OnUnitOfEnergyConsumedTotalRead, node);
  }
  protected virtual void OnUnitOfEnergyConsumedRead(CommunicationMessage message)
  {
    // The unit is signed, so bytes 0x80 and above become negative values, e.g. 0xFD is -3.
    var unitsOfEnergyConsumed = (sbyte)message.Data[0];
    StoreUnitOfEnergyConsumed(unitsOfEnergyConsumed);
  }

  protected virtual void OnUnitOfEnergyConsumedTotalRead(CommunicationMessage message)
  {
    var unitOfEnergyConsumedTotal = (sbyte)message.Data[0];
    StoreUnitOfEnergyConsumedTotal(unitOfEnergyConsumedTotal);
  }
  /// <summary>
  /// Add data to unitOfEnergyConsumedTotal
  /// </summary>
  /// <param name="unitOfEnergyConsumedTotal"></param>
  protected void StoreUnitOfEnergyConsumedTotal(sbyte unitOfEnergyConsumedTotal)
  {
    //Get datatable from the featuredata
    var rows = FeatureData[FeatureSet.EnergyMeter.UnitOfEnergyConsumedTotal].Rows;
    //Define row configuration
    var row = new Object[]
    {
      unitOfEnergyConsumedTotal
    };
    rows.Add(row);
  }
  protected void StoreUnitOfEnergyConsumed(sbyte unitOfEnergyConsumed)
  {
    //Get datatable from the featuredata
    var rows = FeatureData[FeatureSet.EnergyMeter.UnitOfEnergyConsumed].Rows;
    //Define row configuration
    var row = new Object[]
    {
      unitOfEnergyConsumed
    };
    rows.Add(row);
  }
  #endregion
}
