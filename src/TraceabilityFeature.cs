/*
 * Records and reads programmer traceability sessions on a network node, using the memory-bank
 * accesses inherited from ProgrammerTraceScript. WriteProgrammerTrace checks every field's range,
 * captures the values in a WriteContext and queues its RunWrite. RunWrite then sends them to the
 * control command bank as two parameter blocks, each followed by a command and a checksum.
 * ProcessNetworkNode replaces the stored TraceabilityData and queues RunRead, which requests the
 * session count, the internal time code and three records from the traceability bank. Each reply
 * reaches ProcessReceivedMessage, which decodes it by address with TraceabilityCodec into the
 * object that Traceability exposes.
 */
using System;
using System.Collections.Generic;
using FeaturesHandler;

internal class TraceabilityFeature : ProgrammerTraceScript
{
    #region nested class [WriteContext]

    /// <summary>
    /// Holds the arguments of one WriteProgrammerTrace call, so that RunWrite, handed to
    /// QueueAction as a parameterless delegate, still has them.
    /// </summary>
    private sealed class WriteContext
    {
        public TraceabilityFeature Owner;
        public NetworkLayout.NetworkNode node;
        public long userId;
        public int programmerType;
        public int interfaceType;
        public Utility.SimpleVersion programmerVersion;
        public int timeStamp;

        internal void RunWrite()
        {
            // Narrowing the types to byte loses nothing, because WriteProgrammerTrace rejects
            // values outside 0..7 before anything is queued.
            Owner.WriteSessionData(node, userId, (byte)programmerType, (byte)interfaceType, programmerVersion.Major, programmerVersion.Minor, programmerVersion.Micro, programmerVersion.Update, timeStamp);
        }
    }

    #endregion

    #region nested class [ReadContext]

    /// <summary>
    /// Binds the node to RunRead for QueueAction, as WriteContext does for writes.
    /// </summary>
    private sealed class ReadContext
    {
        public TraceabilityFeature Owner;
        public NetworkLayout.NetworkNode node;

        internal void RunRead()
        {
            Owner.ReadTraceabilityData(node);
        }
    }

    #endregion

    #region fields

    private const UInt16 CONTROL_COMMAND_ENTRY_MB = 0x6402; // Memory bank 25602.
    /// <summary>
    /// Part 1 is 8 bytes starting here, so it fills 0x04..0x0B and ends just before
    /// COMMAND_ADDRESS.
    /// </summary>
    private const Byte PARAMETER_7_ADDRESS = 0x04;
    /// <summary>
    /// Part 2 is 6 bytes starting here and also ends at 0x0B, so both parts put their selector byte
    /// at the same address.
    /// </summary>
    private const Byte PARAMETER_5_ADDRESS = 0x06;
    private const Byte COMMAND_ADDRESS = 0x0C;
    private const Byte CHECKSUM_ADDR = 0x0D;
    /// <summary>
    /// Written as the final parameter byte of part 1 and part 2 respectively.
    /// </summary>
    private const Byte WRITE_SESSION_DATA_PART_1 = 0x00;
    private const Byte WRITE_SESSION_DATA_PART_2 = 0x01;
    private const Byte START_CONFIGURING_SESSION_CMD = 0x7D;
    private const UInt16 ZENTEVIK_TRACEABILITY_MB = 0x6433; // Traceability feature is in memory bank 25651.
    private const Byte SESSION_COUNT_ADDRESS = 0x04;
    private const Byte INTERNAL_TIME_CODE_ADDRESS = 0x06;
    /// <summary>
    /// Each record holds a 1-byte programmer id, a 1-byte interface id, a 5-byte user id, a 2-byte
    /// version and a 3-byte timestamp, so it spans 12 bytes; record 1 starts at 0x09 + 0x0C = 0x15.
    /// </summary>
    private const Byte RECORD0_PROGRAMMER_ID_ADDRESS = 0x09;
    private const Byte RECORD0_INTERFACE_ID_ADDRESS = 0x0A;
    private const Byte RECORD0_USER_ID_ADDRESS = 0x0B;
    private const Byte RECORD0_PROGRAMMER_VERSION_ADDRESS = 0x10;
    private const Byte RECORD0_SESSION_TIMESTAMP_ADDRESS = 0x12;
    private const Byte RECORD1_PROGRAMMER_ID_ADDRESS = 0x15;
    private const Byte RECORD1_INTERFACE_ID_ADDRESS = 0x16;
    private const Byte RECORD1_USER_ID_ADDRESS = 0x17;
    private const Byte RECORD1_PROGRAMMER_VERSION_ADDRESS = 0x1C;
    private const Byte RECORD1_SESSION_TIMESTAMP_ADDRESS = 0x1E;
    private const Byte RECORD2_PROGRAMMER_ID_ADDRESS = 0x21;
    private const Byte RECORD2_INTERFACE_ID_ADDRESS = 0x22;
    private const Byte RECORD2_USER_ID_ADDRESS = 0x23;
    private const Byte RECORD2_PROGRAMMER_VERSION_ADDRESS = 0x28;
    private const Byte RECORD2_SESSION_TIMESTAMP_ADDRESS = 0x2A;

    private const String FEATURE_NAME = "Traceability";

    /// <summary>
    /// Replaced on each ProcessNetworkNode call and filled in by the read replies; it is null until
    /// the first call.
    /// </summary>
    private TraceabilityData _traceabilityData;

    #endregion

    #region constructor

    internal TraceabilityFeature(CommLayer.ICommunicationManager commManager) : base(commManager)
    {
    }

    #endregion

    #region properties

    /// <summary>
    /// Returns the object created by the latest ProcessNetworkNode. Fields whose replies have not
    /// been processed yet keep the values TraceabilityData starts with.
    /// </summary>
    internal override TraceabilityData Traceability
    {
        get
        {
            return (_traceabilityData);
        }
    }
    #endregion

    #region methods

    // Override of the function with the same name in base class.
    public override List<UInt16> UsedMemoryBanks()
    {
        // Only the traceability bank is reported here, not the control command bank that writes go
        // to.
        List<UInt16> memoryBanks = new List<UInt16>();

        memoryBanks.Add(ZENTEVIK_TRACEABILITY_MB);

        return memoryBanks;
    }

    /// <summary>
    /// All validation runs before QueueAction, so an out-of-range argument throws straight to the
    /// caller and no write is queued.
    /// </summary>
    internal override void WriteProgrammerTrace(Int32 programmerType, Int32 interfaceType, long userId, Utility.SimpleVersion programmerVersion, Int32 timeStamp, NetworkLayout.NetworkNode node)
    {
        WriteContext context = new WriteContext();
        context.Owner = this;
        context.node = node;
        context.userId = userId;
        context.programmerType = programmerType;
        context.interfaceType = interfaceType;
        context.programmerVersion = programmerVersion;
        context.timeStamp = timeStamp;

        // Programmer and interface types are each sent as one whole byte, but only 0..7 are
        // accepted.
        if (context.programmerType < 0 || context.programmerType > 7)
            throw new System.ArgumentException(String.Format(FeaturesHandler.Scripts.Strings.ScriptSetupMessage, "ProgrammerType", "[0..7]"), "BasicTraceabilityFeature.RecordConnection");

        if (context.interfaceType < 0 || context.interfaceType > 7)
            throw new System.ArgumentException(String.Format(FeaturesHandler.Scripts.Strings.ScriptSetupMessage, "InterfaceType", "[0..7]"), "BasicTraceabilityFeature.RecordConnection");

        // 1099511627776 is 2^40, the first value that does not fit in the five bytes written for
        // the user id.
        if (context.userId < 0 || context.userId >= 1099511627776)
            throw new System.ArgumentException(String.Format(FeaturesHandler.Scripts.Strings.ScriptSetupMessage, "UserId", "[0..0xFFFFFFFFFF]"), "BasicTraceabilityFeature.RecordConnection");

        // The major, minor, micro and update limits match their 4, 5, 4 and 3 bit fields in the
        // packed 16-bit version; a larger value would spill into the neighbouring field.
        if (context.programmerVersion.Major < 0 || context.programmerVersion.Major > 15)
            throw new System.ArgumentException(String.Format(FeaturesHandler.Scripts.Strings.ScriptSetupMessage, "programmerVersion.Major", "[0..15]"), "BasicTraceabilityFeature.RecordConnection");

        if (context.programmerVersion.Minor < 0 || context.programmerVersion.Minor > 31)
            throw new System.ArgumentException(String.Format(FeaturesHandler.Scripts.Strings.ScriptSetupMessage, "programmerVersion.Minor", "[0..31]"), "BasicTraceabilityFeature.RecordConnection");

        if (context.programmerVersion.Micro < 0 || context.programmerVersion.Micro > 15)
            throw new System.ArgumentException(String.Format(FeaturesHandler.Scripts.Strings.ScriptSetupMessage, "programmerVersion.Micro", "[0..15]"), "BasicTraceabilityFeature.RecordConnection");

        if (context.programmerVersion.Update < 0 || context.programmerVersion.Update > 7)
            throw new System.ArgumentException(String.Format(FeaturesHandler.Scripts.Strings.ScriptSetupMessage, "programmerVersion.Update", "[0..7]"), "BasicTraceabilityFeature.RecordConnection");

        // The timestamp is sent as three bytes, so values above 0xFFFFFF are rejected.
        if (context.timeStamp > 0xFFFFFF)
            throw new System.ArgumentException(String.Format(FeaturesHandler.Scripts.Strings.ScriptSetupMessage, "timeStamp", "[..0xFFFFFF]"), "BasicTraceabilityFeature.RecordConnection");

        // Writes are queued with NEW status, while the read in ProcessNetworkNode uses HIGH.
        base.QueueAction(context.RunWrite, "queuedmanager", CommLayerInterface.ReadWriteStatus.NEW, context.node);
    }

    internal override void ProcessNetworkNode(NetworkLayout.NetworkNode node)
    {
        ReadContext context = new ReadContext();
        context.Owner = this;
        context.node = node;
        // A fresh TraceabilityData is created before the read is queued, so this read's replies
        // fill a new object rather than one left from a previous node.
        _traceabilityData = new TraceabilityData();
        base.QueueAction(context.RunRead, "queuedmanager", CommLayerInterface.ReadWriteStatus.HIGH, context.node);
    }

    private void WriteSessionData(NetworkLayout.NetworkNode node, long userId, byte programmerType, byte interfaceType, Int32 versionMajor, Int32 versionMinor, Int32 versionMicro, Int32 versionUpdate, Int32 timeStamp)
    {
        // The user id is split big-endian into five bytes: 0x0102030405 gives 0x01 as the MSB
        // through 0x05 as the LSB.
        Byte userIdByte4Lsb = (Byte)(userId & 0xFF);
        Byte userIdByte3 = (Byte)(userId >> 8 & 0xFF);
        Byte userIdByte2 = (Byte)(userId >> 16 & 0xFF);
        Byte userIdByte1 = (Byte)(userId >> 24 & 0xFF);
        Byte userIdByte0Msb = (Byte)(userId >> 32 & 0xFF);

        UInt16 version = (Byte)versionMajor;
        version = (UInt16)(version << 5 | (Byte)versionMinor);
        version = (UInt16)(version << 4 | (Byte)versionMicro);
        version = (UInt16)(version << 3 | (Byte)versionUpdate);
        Byte versionLsb = (Byte)(version & 0xFF);
        Byte versionMsb = (Byte)(version >> 8 & 0xFF);

        Byte timeStampByte2Lsb;
        Byte timeStampByte1;
        Byte timeStampByte0Msb;
        TraceabilityCodec.SplitTimeStamp(timeStamp, out timeStampByte2Lsb, out timeStampByte1, out timeStampByte0Msb);

        // The control bank is unlocked before the two parts are written and locked again after
        // both.
        base.UnlockMemoryBank(CONTROL_COMMAND_ENTRY_MB, node);

        // Part 1 layout from 0x04: the user id bytes MSB first, then the interface type, the
        // programmer type and the part 1 selector at 0x0B.
        Byte[] sessionDataPart1 = new Byte[8];
        sessionDataPart1[0] = userIdByte0Msb;
        sessionDataPart1[1] = userIdByte1;
        sessionDataPart1[2] = userIdByte2;
        sessionDataPart1[3] = userIdByte3;
        sessionDataPart1[4] = userIdByte4Lsb;
        sessionDataPart1[5] = interfaceType;
        sessionDataPart1[6] = programmerType;
        sessionDataPart1[7] = WRITE_SESSION_DATA_PART_1;

        base.WriteMemoryBank(CONTROL_COMMAND_ENTRY_MB, PARAMETER_7_ADDRESS, sessionDataPart1, node);
        // Each part is followed by the configuring command at 0x0C and a checksum at 0x0D. The
        // checksum is computed over the parameter bytes plus that command byte, so its inputs must
        // be the same arrays just written.
        base.WriteMemoryBank(CONTROL_COMMAND_ENTRY_MB, COMMAND_ADDRESS, new Byte[] { START_CONFIGURING_SESSION_CMD }, node);
        Byte checksumPart1 = Utility.Calculation.CalculateCheckSum(sessionDataPart1, new Byte[] { START_CONFIGURING_SESSION_CMD });
        base.WriteMemoryBank(CONTROL_COMMAND_ENTRY_MB, CHECKSUM_ADDR, new Byte[] { checksumPart1 }, node);

        // Part 2 layout from 0x06: the timestamp MSB first, the version MSB then LSB, and the part
        // 2 selector at 0x0B.
        Byte[] sessionDataPart2 = new Byte[6];
        sessionDataPart2[0] = timeStampByte0Msb;
        sessionDataPart2[1] = timeStampByte1;
        sessionDataPart2[2] = timeStampByte2Lsb;
        sessionDataPart2[3] = versionMsb;
        sessionDataPart2[4] = versionLsb;
        sessionDataPart2[5] = WRITE_SESSION_DATA_PART_2;

        base.WriteMemoryBank(CONTROL_COMMAND_ENTRY_MB, PARAMETER_5_ADDRESS, sessionDataPart2, node);
        base.WriteMemoryBank(CONTROL_COMMAND_ENTRY_MB, COMMAND_ADDRESS, new Byte[] { START_CONFIGURING_SESSION_CMD }, node);
        Byte checksumPart2 = Utility.Calculation.CalculateCheckSum(sessionDataPart2, new Byte[] { START_CONFIGURING_SESSION_CMD });
        base.WriteMemoryBank(CONTROL_COMMAND_ENTRY_MB, CHECKSUM_ADDR, new Byte[] { checksumPart2 }, node);

        base.LockMemoryBank(CONTROL_COMMAND_ENTRY_MB, node);
    }

    private void ReadTraceabilityData(NetworkLayout.NetworkNode node)
    {
        // Each read asks for exactly one field's width, and ProcessReceivedMessage relies on those
        // widths when it indexes message.Data. The reads are issued in ascending address order.
        base.ReadMemoryBank(ZENTEVIK_TRACEABILITY_MB, SESSION_COUNT_ADDRESS, 2, ProcessReceivedMessage, node);
        base.ReadMemoryBank(ZENTEVIK_TRACEABILITY_MB, INTERNAL_TIME_CODE_ADDRESS, 3, ProcessReceivedMessage, node);

        // Record 0 fields; the record 1 and record 2 groups below use the same widths at addresses
        // 12 and 24 bytes higher.
        base.ReadMemoryBank(ZENTEVIK_TRACEABILITY_MB, RECORD0_PROGRAMMER_ID_ADDRESS, 1, ProcessReceivedMessage, node);
        base.ReadMemoryBank(ZENTEVIK_TRACEABILITY_MB, RECORD0_INTERFACE_ID_ADDRESS, 1, ProcessReceivedMessage, node);
        base.ReadMemoryBank(ZENTEVIK_TRACEABILITY_MB, RECORD0_USER_ID_ADDRESS, 5, ProcessReceivedMessage, node);
        base.ReadMemoryBank(ZENTEVIK_TRACEABILITY_MB, RECORD0_PROGRAMMER_VERSION_ADDRESS, 2, ProcessReceivedMessage, node);
        base.ReadMemoryBank(ZENTEVIK_TRACEABILITY_MB, RECORD0_SESSION_TIMESTAMP_ADDRESS, 3, ProcessReceivedMessage, node);

        base.ReadMemoryBank(ZENTEVIK_TRACEABILITY_MB, RECORD1_PROGRAMMER_ID_ADDRESS, 1, ProcessReceivedMessage, node);
        base.ReadMemoryBank(ZENTEVIK_TRACEABILITY_MB, RECORD1_INTERFACE_ID_ADDRESS, 1, ProcessReceivedMessage, node);
        base.ReadMemoryBank(ZENTEVIK_TRACEABILITY_MB, RECORD1_USER_ID_ADDRESS, 5, ProcessReceivedMessage, node);
        base.ReadMemoryBank(ZENTEVIK_TRACEABILITY_MB, RECORD1_PROGRAMMER_VERSION_ADDRESS, 2, ProcessReceivedMessage, node);
        base.ReadMemoryBank(ZENTEVIK_TRACEABILITY_MB, RECORD1_SESSION_TIMESTAMP_ADDRESS, 3, ProcessReceivedMessage, node);

        base.ReadMemoryBank(ZENTEVIK_TRACEABILITY_MB, RECORD2_PROGRAMMER_ID_ADDRESS, 1, ProcessReceivedMessage, node);
        base.ReadMemoryBank(ZENTEVIK_TRACEABILITY_MB, RECORD2_INTERFACE_ID_ADDRESS, 1, ProcessReceivedMessage, node);
        base.ReadMemoryBank(ZENTEVIK_TRACEABILITY_MB, RECORD2_USER_ID_ADDRESS, 5, ProcessReceivedMessage, node);
        base.ReadMemoryBank(ZENTEVIK_TRACEABILITY_MB, RECORD2_PROGRAMMER_VERSION_ADDRESS, 2, ProcessReceivedMessage, node);
        base.ReadMemoryBank(ZENTEVIK_TRACEABILITY_MB, RECORD2_SESSION_TIMESTAMP_ADDRESS, 3, ProcessReceivedMessage, node);
    }

    private void ProcessReceivedMessage(CommLayerInterface.CommunicationMessage message)
    {
        // Replies are matched by start address only, which is distinct for every read issued
        // above. An address not listed here falls through and changes nothing.
        switch (message.Addr)
        {
            case SESSION_COUNT_ADDRESS:
                // The session count is 16-bit big-endian: Data {0x01, 0x2C} gives 300.
                _traceabilityData.SessionCount = (message.Data[0] << 8) + message.Data[1];
                break;

            case INTERNAL_TIME_CODE_ADDRESS:
                // The internal time code is 24-bit big-endian: Data {0x00, 0x01, 0x00} gives 256.
                _traceabilityData.InternalTimeCode = (message.Data[0] << 16) + (message.Data[1] << 8) + message.Data[2];
                break;

            case RECORD0_PROGRAMMER_ID_ADDRESS:
                _traceabilityData.TraceabilityRecords[0].ProgrammerId = message.Data[0];
                break;

            case RECORD0_INTERFACE_ID_ADDRESS:
                _traceabilityData.TraceabilityRecords[0].InterfaceId = message.Data[0];
                break;

            case RECORD0_USER_ID_ADDRESS:
                // Combines the five user id bytes, MSB first, into a long of at most 2^40 - 1; for
                // example 0x01, 0, 0, 0, 0x02 gives 4294967298.
                _traceabilityData.TraceabilityRecords[0].UserId = TraceabilityCodec.DecodeUserId(message.Data[0], message.Data[1], message.Data[2], message.Data[3], message.Data[4]);
                break;

            case RECORD0_PROGRAMMER_VERSION_ADDRESS:
                {
                    // Unpacks the two version bytes into major, minor, micro and update, in that
                    // array order.
                    Int32[] tempVersionArray = TraceabilityCodec.DecodeVersion(message.Data[0], message.Data[1]);
                    _traceabilityData.TraceabilityRecords[0].ProgrammerVersionMajor = tempVersionArray[0];
                    _traceabilityData.TraceabilityRecords[0].ProgrammerVersionMinor = tempVersionArray[1];
                    _traceabilityData.TraceabilityRecords[0].ProgrammerVersionMicro = tempVersionArray[2];
                    _traceabilityData.TraceabilityRecords[0].ProgrammerVersionUpdate = tempVersionArray[3];
                }
                break;

            case RECORD0_SESSION_TIMESTAMP_ADDRESS:
                // Combines the three MSB-first timestamp bytes and stores the result on record 0
                // inside the codec.
                TraceabilityCodec.SetSessionTimeStamp(message.Data[0], message.Data[1], message.Data[2], _traceabilityData.TraceabilityRecords[0]);
                break;

            // The record 1 cases repeat record 0's decoding at addresses 12 bytes higher.
            case RECORD1_PROGRAMMER_ID_ADDRESS:
                _traceabilityData.TraceabilityRecords[1].ProgrammerId = message.Data[0];
                break;

            case RECORD1_INTERFACE_ID_ADDRESS:
                _traceabilityData.TraceabilityRecords[1].InterfaceId = message.Data[0];
                break;

            case RECORD1_USER_ID_ADDRESS:
                _traceabilityData.TraceabilityRecords[1].UserId = TraceabilityCodec.DecodeUserId(message.Data[0], message.Data[1], message.Data[2], message.Data[3], message.Data[4]);
                break;

            case RECORD1_PROGRAMMER_VERSION_ADDRESS:
                {
                    Int32[] tempVersionArray = TraceabilityCodec.DecodeVersion(message.Data[0], message.Data[1]);
                    _traceabilityData.TraceabilityRecords[1].ProgrammerVersionMajor = tempVersionArray[0];
                    _traceabilityData.TraceabilityRecords[1].ProgrammerVersionMinor = tempVersionArray[1];
                    _traceabilityData.TraceabilityRecords[1].ProgrammerVersionMicro = tempVersionArray[2];
                    _traceabilityData.TraceabilityRecords[1].ProgrammerVersionUpdate = tempVersionArray[3];
                }
                break;

            case RECORD1_SESSION_TIMESTAMP_ADDRESS:
                TraceabilityCodec.SetSessionTimeStamp(message.Data[0], message.Data[1], message.Data[2], _traceabilityData.TraceabilityRecords[1]);
                break;

            // The record 2 cases repeat the same decoding at addresses 24 bytes above record 0.
            case RECORD2_PROGRAMMER_ID_ADDRESS:
                _traceabilityData.TraceabilityRecords[2].ProgrammerId = message.Data[0];
                break;

            case RECORD2_INTERFACE_ID_ADDRESS:
                _traceabilityData.TraceabilityRecords[2].InterfaceId = message.Data[0];
                break;

            case RECORD2_USER_ID_ADDRESS:
                _traceabilityData.TraceabilityRecords[2].UserId = TraceabilityCodec.DecodeUserId(message.Data[0], message.Data[1], message.Data[2], message.Data[3], message.Data[4]);
                break;

            case RECORD2_PROGRAMMER_VERSION_ADDRESS:
                {
                    Int32[] tempVersionArray = TraceabilityCodec.DecodeVersion(message.Data[0], message.Data[1]);
                    _traceabilityData.TraceabilityRecords[2].ProgrammerVersionMajor = tempVersionArray[0];
                    _traceabilityData.TraceabilityRecords[2].ProgrammerVersionMinor = tempVersionArray[1];
                    _traceabilityData.TraceabilityRecords[2].ProgrammerVersionMicro = tempVersionArray[2];
                    _traceabilityData.TraceabilityRecords[2].ProgrammerVersionUpdate = tempVersionArray[3];
                }
                break;

            case RECORD2_SESSION_TIMESTAMP_ADDRESS:
                // Stores record 2's timestamp the same way as record 0's.
                TraceabilityCodec.SetSessionTimeStamp(message.Data[0], message.Data[1], message.Data[2], _traceabilityData.TraceabilityRecords[2]);
                break;
        }
    }

    #endregion
}
