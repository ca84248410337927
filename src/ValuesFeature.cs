using System;
using System.Collections.Generic;
using System.Linq;
using CommLayer;
using CommLayerInterface;
using NetworkLayout;
using Utility;

internal class ValuesFeature :EnergyMeterFeatureBase
{
  #region Const
  private const ushort FEATURE_MB = 0xC803;
  private const byte START_ADDR = 0x04;
  private const byte LENGTH = 0x33;
  private const int BYTE_LENGTH = 8;
  #endregion

  public ValuesFeature(CommLayer.ICommunicationManager commManager)
    : base(commManager)
  {
  }


  public override List<UInt16> UsedMemoryBanks()
  {
    return new List<UInt16>{FEATURE_MB};
  }

  protected override void OnValuesRead(CommunicationMessage message)
  {
    //get data values
    var values = FeatureData[FeatureSet.EnergyMeter.Values].Rows;
    // Twelve entries, one per column of the values table, in the same order.
    object[] valueRow = new object[0x0C];
    // Offsets are device addresses; ExtractBytes subtracts START_ADDR, so 0x04 maps to index 0 of
    // the received data.
    valueRow[0] = GetUInt64(ExtractBytes(message.Data, 0x04, 0x06));
    valueRow[1] = GetUInt64(ExtractBytes(message.Data, 0x0A, 0x06));
    valueRow[2] = (sbyte)ExtractBytes(message.Data, 0x10, 0x01)[0];
    valueRow[3] = GetUInt64(ExtractBytes(message.Data, 0x11, 0x04));
    valueRow[4] = (sbyte)ExtractBytes(message.Data, 0x15, 0x01)[0];
    valueRow[5] = (sbyte)ExtractBytes(message.Data, 0x16, 0x01)[0];
    valueRow[6] = GetUInt64(ExtractBytes(message.Data, 0x17, 0x06));
    valueRow[7] = GetUInt64(ExtractBytes(message.Data, 0x1D, 0x06));
    valueRow[8] = GetUInt64(ExtractBytes(message.Data, 0x23, 0x04));
    valueRow[9] = GetUInt64(ExtractBytes(message.Data, 0x27, 0x06));
    valueRow[10] = GetUInt64(ExtractBytes(message.Data, 0x2D, 0x06));
    // Last field ends at 0x33 + 4 = 0x37, which is START_ADDR + LENGTH, so the read covers exactly
    // all twelve fields.
    valueRow[11] = GetUInt64(ExtractBytes(message.Data, 0x33, 0x04));

    values.Add(valueRow);//add all values
  }

  protected override void ReadValues(NetworkNode node)
  {
    //Read feature
    ReadMemoryBank(FEATURE_MB, START_ADDR, LENGTH, OnValuesRead, node);
  }

  /// <summary>
  /// Extracts a set of bytes from another set of bytes
  /// </summary>
  /// <param name="message">Bytes to extract from</param>
  /// <param name="adress">Adress of first byte</param>
  /// <param name="length">Amount of bytes to be extracted</param>
  /// <returns>The extracted bytes</returns>
  protected virtual byte[] ExtractBytes(Byte[] message, int adress, int length)
  {
    // Throws if the message holds fewer bytes than the requested address range, for example a
    // short reply.
    return message.ToList().GetRange(adress - START_ADDR, length).ToArray();
  }

  /// <summary>
  /// Returns a UInt64 conversion of a bytearray.
  /// </summary>
  /// <param name="energyCounters">Byte array of the EnergyCounters</param>
  protected virtual UInt64 GetUInt64(byte[] energyCounters)
  {
    // Left-pads to eight bytes, so a 6-byte counter gets two leading zero bytes; more than eight
    // input bytes would give a negative array size and throw.
    var dataFixed = new byte[BYTE_LENGTH - energyCounters.Length];
    var dataFixedList = energyCounters.ToList();

    dataFixedList.InsertRange(0, dataFixed);

    if (BitConverter.IsLittleEndian)
    {
      // Device bytes are big-endian; reversing puts them in host order, e.g. 00 00 00 00 00 00 01
      // 02 reads as 258.
      dataFixedList.Reverse();
    }

    dataFixed = dataFixedList.ToArray();
    return BitConverter.ToUInt64(dataFixed, 0);
  }

}
