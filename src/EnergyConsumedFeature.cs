using System;
using CommLayer;
using CommLayerInterface;
using NetworkLayout;
using Utility;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Reads the counters from bank 0xC803 at the same addresses as the values block: total at 0x04,
/// resettable at 0x0A, six bytes each.
/// </summary>
internal class EnergyConsumedFeature : EnergyConsumedFeatureBase
{
  #region Const

  /// <summary>
  /// The memory bank for the feature we want to read/write.
  /// </summary>
  private const ushort GENERIC_ZENTEVIK_CONTROLS_DC = 0xC803;

  /// <summary>
  /// The start address of the energyConsumed.
  /// </summary>
  private const byte ENERGY_CONSUMED_OFFSET = 0x0A;

  /// <summary>
  /// The length in bytes of the energyConsumed.
  /// </summary>
  private const byte ENERGY_CONSUMED_LENGTH = 0x06;

  /// <summary>
  /// The start address of the energyConsumedTotal.
  /// </summary>
  private const byte ENERGY_CONSUMED_TOTAL_OFFSET = 0x04;

  /// <summary>
  /// The length in bytes of the energyConsumedTotal.
  /// </summary>
  private const byte ENERGY_CONSUMED_TOTAL_LENGTH = 0x06;

  /// <summary>
  /// A bank used to single drivers from a common controlled group.
  /// </summary>
  private const ushort GENERIC_CMD_ENTRY = 0xC802;

  /// <summary>
  /// Subcommand used for resetting ResettableCounter values.
  /// </summary>
  private const byte SUBCMD_ENERGY_RESET_COUNTER_CONSUMED = 0x00;

  /// <summary>
  /// The command.
  /// </summary>
  private const byte COMMAND = 0x04;

  #endregion

  /// <summary>
  /// Default EnergyConsumedFeature class constructor with an ICommunicationManager as a parameter.
  /// </summary>
  /// <param name="commManager">CommunicationManager.</param>
  public EnergyConsumedFeature(ICommunicationManager commManager)
    : base(commManager)
  {
  }

  public override List<UInt16> UsedMemoryBanks()
  {
    // Returns an empty list even though reads and the reset use banks 0xC803 and 0xC802.
    return new List<UInt16>();
  }

  protected override void ReadEnergyConsumed(NetworkNode node)
  {
    ReadMemoryBank(GENERIC_ZENTEVIK_CONTROLS_DC, ENERGY_CONSUMED_OFFSET, ENERGY_CONSUMED_LENGTH,
                  OnEnergyConsumedRead, node);
  }

  protected override void ReadEnergyConsumedTotal(NetworkNode node)
  {
    ReadMemoryBank(GENERIC_ZENTEVIK_CONTROLS_DC, ENERGY_CONSUMED_TOTAL_OFFSET, ENERGY_CONSUMED_TOTAL_LENGTH,
                  OnEnergyConsumedTotalRead, node);
  }
  /// <summary>
  /// Reset the energy consumed for a driver from a common control group.
  /// </summary>
  protected override void WriteEnergyResetCommand(NetworkNode node)
  {
    // Eight request bytes, all zero except the subcommand in the last position.
    var requestBytes = new byte[8];
    requestBytes[7] = SUBCMD_ENERGY_RESET_COUNTER_CONSUMED;
    // Sends COMMAND with the reset-counter subcommand through the command entry bank instead of
    // writing the counter itself.
    WriteCommandEntry(GENERIC_CMD_ENTRY, COMMAND, requestBytes, node, true);
  }

  protected override void OnEnergyConsumedRead(CommunicationMessage message)
  {
    StoreEnergyConsumed(DecodeEnergyCounter(ExtractCounterBytes(message)));
  }

  protected override void OnEnergyConsumedTotalRead(CommunicationMessage message)
  {
    StoreEnergyConsumedTotal(DecodeEnergyCounter(ExtractCounterBytes(message)));
  }

  /// <summary>
  /// Converting the six big-endian bytes containing the energy value into an UInt64 (8 bytes).
  /// </summary>
  /// <param name="energyCounters">Byte array of the EnergyCounters</param>
  protected ulong DecodeEnergyCounter(byte[] energyCounters)
  {
    // Six big-endian bytes padded with two leading zeros; at least six bytes are required or
    // indexing throws. Max value is 2^48 - 1.
    var dataFixed = new byte[8]
    {
      0x00,
      0x00,
      energyCounters[0],
      energyCounters[1],
      energyCounters[2],
      energyCounters[3],
      energyCounters[4],
      energyCounters[5]

    };
    //if computer is LittleEndian, data must be turned around
    if (BitConverter.IsLittleEndian)
    {
      // Bytes 00 00 00 00 00 00 01 00 decode to 256 after reversal on a little-endian host.
      Array.Reverse(dataFixed);
    }

    return BitConverter.ToUInt64(dataFixed, 0);
  }

  /// <summary>
  /// Copies the data bytes of the received Communication message.
  /// </summary>
  /// <param name="message">Communication Message</param>
  /// <returns>Byte array</returns>
  protected byte[] ExtractCounterBytes(CommunicationMessage message)
  {
    // Copies the data so decoding never touches the message buffer.
    var messageByte = new byte[message.Data.Length];
    for (int i = 0; i < message.Data.Length; i++)
    {
      messageByte[i] = message.Data[i];
    }
    return messageByte;
  }
}
