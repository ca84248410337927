/*
 * Reads a device's actual power consumption as a two-byte value from a memory bank and keeps it in
 * a one-column table registered in the shared feature data. QueueReadActualPower empties that
 * table and queues the read. The reply callback decodes the two bytes and appends them as one row.
 * The read and decode steps are virtual, so subclasses can change where and how the value is
 * obtained.
 */
using System.Data;
using CommLayer;
using CommLayerInterface;
using NetworkLayout;
using Utility;

internal class EnergyScriptV2 : EnergyConsumedFeature
{
	private const ushort GENERIC_ZENTEVIK_CONTROLS_DC = 51203;

	private const byte ACTUAL_POWER_CONSUMPTION_OFFSET = 19;

	private const byte ACTUAL_POWER_CONSUMPTION_LENGHT = 2;

	public EnergyScriptV2(ICommunicationManager commManager)
		: base(commManager)
	{
		DataTable dataTable = new DataTable(FeatureSet.EnergyMeter.ActualPowerConsumption);
		dataTable.Columns.Add(FeatureSet.EnergyMeter.ActualPowerConsumption, typeof(ulong));
		base.FeatureData.Add(FeatureSet.EnergyMeter.ActualPowerConsumption, dataTable);
	}

	internal void QueueReadActualPower(NetworkNode node)
	{
		// The table is emptied before queuing so rows from an earlier read are not mixed with the
		// new value.
		base.FeatureData[FeatureSet.EnergyMeter.ActualPowerConsumption].Clear();
		QueueAction(delegate
		{
			ReadActualPowerConsumption(node);
		}, FeatureSet.EnergyMeter.ActualPowerConsumption, ReadWriteStatus.Reading, node);
	}

	protected virtual void ReadActualPowerConsumption(NetworkNode node)
	{
		ReadMemoryBank(GENERIC_ZENTEVIK_CONTROLS_DC, ACTUAL_POWER_CONSUMPTION_OFFSET, ACTUAL_POWER_CONSUMPTION_LENGHT, OnPowerConsumptionReceived, node);
	}

	protected virtual void OnPowerConsumptionReceived(CommunicationMessage message)
	{
		// Big-endian decode of the first two bytes: 0x01 and 0x2C give (1 << 8) | 44 = 300.
		StoreActualPowerConsumption((message.Data[0] << 8) | message.Data[1]);
	}

	protected void StoreActualPowerConsumption(int actualPowerConsumption)
	{
		base.FeatureData[FeatureSet.EnergyMeter.ActualPowerConsumption].Rows.Add(actualPowerConsumption);
	}
}
