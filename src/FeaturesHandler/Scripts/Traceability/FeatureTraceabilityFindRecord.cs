using System;
using System.Collections.Generic;
using CommLayerInterface;
using NetworkLayout;
using CommLayer;
using FeaturesHandler.Scripts;
using FeaturesHandler.Scripts.Traceability;
using Utility.Constants;

/// <summary>
/// Traceability record search and read feature
/// </summary>
internal class TraceabilityReader : TraceabilityFeatureBase
{
    /// <summary>
    /// Zentevik traceability memory bank
    /// </summary>
    private const ushort ZENTEVIK_TRACEABILITY_MB = 0x6433;

    /// <summary>
    /// Record index feature name
    /// </summary>
    private const string FEATURE_NAME_RECORD_INDEX = "TraceabilityRecordIndex";

    /// <summary>
    /// Record data feature name
    /// </summary>
    private const string FEATURE_NAME_RECORD_DATA = "TraceabilityRecordData";

    /// <summary>
    /// Data read buffer
    /// </summary>
    private TraceabilityRecordData _dataReadBuffer;

    /// <summary>
    /// Network node
    /// </summary>
    private NetworkNode _node;

    /// <summary>
    /// Expected time stamp
    /// </summary>
    private List<byte> _expectedTimeStamp;

    /// <summary>
    /// Current record index
    /// </summary>
    private int _currentRecord;

    /// <summary>
    /// Current address being read
    /// </summary>
    private byte _currentAddress;

    /// <summary>
    /// Is search reversed
    /// </summary>
    private bool _reversedSearch;

    /// <summary>
    /// C'tor
    /// </summary>
    /// <param name="commManager">dependency injection for communication manager</param>
    internal TraceabilityReader(ICommunicationManager commManager)
        : base(commManager)
    {
    }

    /// <summary>
    /// Implement base property
    /// </summary>
    public override List<ushort> UsedMemoryBanks()
    {
        // Only the traceability memory bank is reported, so every record field and timestamp byte
        // is read from this one bank.
        return new List<ushort> { ZENTEVIK_TRACEABILITY_MB };
    }

    /// <summary>
    /// Search for a record to read from
    /// </summary>
    /// <param name="timeStamp">timestamp of the record to find. If not found, the next available record is returned</param>
    /// <param name="reversedSearch">Should the search start searching in reversed order (start from latest record)</param>
    /// <param name="node">network node</param>
    internal override void BeginRecordSearch(int timeStamp, bool reversedSearch, NetworkNode node)
    {
        _reversedSearch = reversedSearch;
        _node = node;
        // Valid timestamps are 0 to MAX_TIMESTAMP inclusive; anything outside is rejected before
        // any state is queued, but the search direction and node are already stored.
        if (timeStamp > TraceabilityConstants.MAX_TIMESTAMP || timeStamp < 0)
            throw new ArgumentException(string.Format(Strings.ScriptSetupMessage, timeStamp, TraceabilityConstants.MAX_TIMESTAMP), "number");

        Byte timeStampByte2Lsb;
        Byte timeStampByte1;
        Byte timeStampByte0Msb;
        TraceabilityCodec.SplitTimeStamp(timeStamp, out timeStampByte2Lsb, out timeStampByte1, out timeStampByte0Msb);
        // Stored most significant byte first, so index 0 matches the byte at TimeStampAddress and
        // later indexes match the following addresses.
        _expectedTimeStamp = new List<byte> { timeStampByte0Msb, timeStampByte1, timeStampByte2Lsb };
        // Must run after _reversedSearch is set, since the starting record depends on the search
        // direction.
        SetFirstRecordIndex();
        // Resets the byte position and the found index so a previous search cannot leave the
        // comparison partway into a timestamp or its index behind.
        _currentAddress = 0;
        _determinedRecordIndex = null;
        QueueAction(ReadTimeStamp, FEATURE_NAME_RECORD_INDEX, ReadWriteStatus.Read, node);
    }

    /// <summary>
    /// Read a record with a given index
    /// </summary>
    /// <param name="recordIndex">The index of the record to read</param>
    /// <param name="node">network node </param>
    internal override void ReadRecord(int recordIndex, NetworkNode node)
    {
        // Accepts only 0 to Count - 1; with three record layouts, valid indexes are 0, 1 and 2.
        if (recordIndex > _recordAddresses.Count - 1 || recordIndex < 0)
            throw new ArgumentException(string.Format(Strings.ScriptSetupMessage, recordIndex, _recordAddresses.Count), "number");

        // A fresh buffer per read keeps fields from an earlier record from surviving into this
        // one.
        _dataReadBuffer = new TraceabilityRecordData();
        QueueAction(() => ReadRecordDataFromAddress(recordIndex, node), FEATURE_NAME_RECORD_DATA, ReadWriteStatus.Read, node);
    }

    /// <summary>
    /// Read all data banks of a record
    /// </summary>
    private void ReadRecordDataFromAddress(int recordIndex, NetworkNode node)
    {
        // Each read below replies into its own callback, which fills one field of the shared
        // buffer.
        var recrodBank = _recordAddresses[recordIndex];
        ReadMemoryBank(ZENTEVIK_TRACEABILITY_MB, recrodBank.ProgrammerIdAddress, recrodBank.ProgrammerIdLength,
            ReadProgrammerId, node);
        ReadMemoryBank(ZENTEVIK_TRACEABILITY_MB, recrodBank.InterfaceIdAddress, recrodBank.InterfaceIdLength,
            ReadInterfaceId, node);
        ReadMemoryBank(ZENTEVIK_TRACEABILITY_MB, recrodBank.UserIdAddress, recrodBank.UserIdLength,
            ReadUserId, node);
        ReadMemoryBank(ZENTEVIK_TRACEABILITY_MB, recrodBank.VersionAddress, recrodBank.VersionLength,
            ReadProgrammerVersion, node);
    }

    private void ReadProgrammerId(CommunicationMessage message)
    {
        _dataReadBuffer.ProgrammerId = message.Data[0];
    }

    private void ReadInterfaceId(CommunicationMessage message)
    {
        _dataReadBuffer.InterfaceId = message.Data[0];
    }

    private void ReadUserId(CommunicationMessage message)
    {
        // Uses the first five bytes of the reply, so USER_ID_LENGTH is expected to be at least
        // five.
        _dataReadBuffer.UserId = TraceabilityCodec.DecodeUserId(message.Data[0], message.Data[1], message.Data[2],
            message.Data[3], message.Data[4]);
    }

    private void ReadProgrammerVersion(CommunicationMessage message)
    {
        // Two raw bytes yield four version parts, stored in the order major, minor, micro, update.
        var versions = TraceabilityCodec.DecodeVersion(message.Data[0], message.Data[1]);
        _dataReadBuffer.ProgrammerVersionMajor = versions[0];
        _dataReadBuffer.ProgrammerVersionMinor = versions[1];
        _dataReadBuffer.ProgrammerVersionMicro = versions[2];
        _dataReadBuffer.ProgrammerVersionUpdate = versions[3];
    }

    /// <summary>
    /// Compare the read timestamp byte and continue until we have a match
    /// </summary>
    private void ReadTimeStamp(CommunicationMessage message)
    {
        // A matching byte advances to the next timestamp byte; a mismatch abandons the whole
        // record at once.
        if (message.Data[0] == _expectedTimeStamp[_currentAddress])
        {
            // With RecordEndAddress 3, the match is complete when the third byte (offset 2)
            // matches.
            if (_currentAddress >= _recordAddresses[_currentRecord].RecordEndAddress - 1)
            {
                // The search stops here without queuing more reads, leaving the found index for
                // DeterminedRecordIndex.
                _determinedRecordIndex = _currentRecord;
                return;
            }

            _currentAddress += 1;
            var nextByteActions = new List<Action>
                    {
                        ReadTimeStamp
                    };
            // Queued into the same sub-queue so the next byte read runs as part of this search.
            QueueActionsToExistingSubQueue(nextByteActions, FEATURE_NAME_RECORD_INDEX, ReadWriteStatus.Read, message.Node);
            return;
        }

        if (HasMoreRecords())
        {
            NextRecordIndex();
            // Each new record is compared from its first timestamp byte again.
            _currentAddress = 0;
            var newActions = new List<Action>
                    {
                        ReadTimeStamp
                    };
            QueueActionsToExistingSubQueue(newActions, FEATURE_NAME_RECORD_INDEX, ReadWriteStatus.Read, message.Node);
        }
        else
        {
            // Set only when the last record in the search direction also fails, marking the
            // timestamp as not found.
            _determinedRecordIndex = null;
        }
    }

    /// <summary>
    /// Set the first index to search
    /// </summary>
    private void SetFirstRecordIndex()
    {
        // A reversed search starts with the last record, e.g. index 2 of three; otherwise with
        // index 0.
        _currentRecord = _reversedSearch ? _recordAddresses.Count - 1 : 0;
    }

    /// <summary>
    /// Set to next index to search
    /// </summary>
    private void NextRecordIndex()
    {
        if (_reversedSearch)
            _currentRecord -= 1;
        else
            _currentRecord += 1;
    }

    /// <summary>
    /// Are there further records left to search
    /// </summary>
    private bool HasMoreRecords()
    {
        // True while a further record remains in the current direction, so the index never moves
        // outside 0 to Count - 1.
        return _reversedSearch ? _currentRecord > 0 : _currentRecord < _recordAddresses.Count - 1;
    }

    /// <summary>
    /// Read the next timestamp byte of the current record
    /// </summary>
    /// <remarks>We are considering here that since we read from low byte to high, if first address doesnt match no need to check others</remarks>
    private void ReadTimeStamp()
    {
        var recrodBank = _recordAddresses[_currentRecord];
        // Reads a single byte at an offset into the timestamp; the byte cast wraps if the sum
        // exceeds 255.
        ReadMemoryBank(ZENTEVIK_TRACEABILITY_MB, (byte)(recrodBank.TimeStampAddress + _currentAddress),
            1, ReadTimeStamp, _node);
    }

    private class RecordAddressLayout
    {
        private readonly byte _programmerIdAddress;

        public RecordAddressLayout(byte programmerIdAddress)
        {
            _programmerIdAddress = programmerIdAddress;
        }

        public byte ProgrammerIdAddress { get { return _programmerIdAddress; } }
        public byte ProgrammerIdLength { get { return 1; } }
        /// <summary>
        /// Fields are packed back to back, each following the previous one's address plus length.
        /// </summary>
        public byte InterfaceIdAddress { get { return (byte)(ProgrammerIdAddress + ProgrammerIdLength); } }
        public byte InterfaceIdLength { get { return 1; } }
        public byte UserIdAddress { get { return (byte)(InterfaceIdAddress + InterfaceIdLength); } }
        public byte UserIdLength { get { return TraceabilityConstants.USER_ID_LENGTH; } }
        public byte VersionAddress { get { return (byte)(UserIdAddress + UserIdLength); } }
        public byte VersionLength { get { return 2; } }
        /// <summary>
        /// For a record starting at address A, the timestamp begins at A + 4 + USER_ID_LENGTH: 1
        /// programmer byte, 1 interface byte, the user id and 2 version bytes.
        /// </summary>
        public byte TimeStampAddress { get { return (byte)(VersionAddress + VersionLength); } }
        /// <summary>
        /// End of the timestamp bytes, relative to the timestamp address
        /// </summary>
        public byte RecordEndAddress { get { return 3; } }
    }

    /// <summary>
    /// The order of this list defines the record indexes used by the search and by ReadRecord.
    /// </summary>
    private readonly List<RecordAddressLayout> _recordAddresses = new List<RecordAddressLayout>
    {
        new RecordAddressLayout(TraceabilityConstants.RECORD1_PROGRAMMER_ID_ADDRESS),
        new RecordAddressLayout(TraceabilityConstants.RECORD2_PROGRAMMER_ID_ADDRESS),
        new RecordAddressLayout(TraceabilityConstants.RECORD3_PROGRAMMER_ID_ADDRESS)
    };

    /// <summary>
    /// Determined index if the record was found. Null if not
    /// </summary>
    private int? _determinedRecordIndex;

    /// <summary>
    /// The index associated with the timestamp
    /// </summary>
    internal override int? DeterminedRecordIndex
    {
        get { return _determinedRecordIndex; }
    }

    /// <summary>
    /// read buffer
    /// </summary>
    internal override TraceabilityRecordData RecordData
    {
        get { return _dataReadBuffer; }
    }
}

namespace FeaturesHandler.Scripts.Traceability
{
    /// <summary>
    /// Traceability record data
    /// </summary>
    public class TraceabilityRecordData : IEquatable<TraceabilityRecordData>
    {
        /// <summary>
        /// Programmer id
        /// </summary>
        public int ProgrammerId { get; set; }

        /// <summary>
        /// Interface id
        /// </summary>
        public int InterfaceId { get; set; }

        /// <summary>
        /// User id
        /// </summary>
        public long UserId { get; set; }

        /// <summary>
        /// Programmer version - major version
        /// </summary>
        public int ProgrammerVersionMajor { get; set; }

        /// <summary>
        /// Programmer version - minor version
        /// </summary>
        public int ProgrammerVersionMinor { get; set; }

        /// <summary>
        /// Programmer version - micro version
        /// </summary>
        public int ProgrammerVersionMicro { get; set; }

        /// <summary>
        /// Programmer version - update version
        /// </summary>
        public int ProgrammerVersionUpdate { get; set; }

        /// <summary>
        /// Match test
        /// </summary>
        /// <param name="other">record to compare</param>
        /// <returns>true if all data matches false if not</returns>
        public bool Equals(TraceabilityRecordData other)
        {
            // A null argument throws here, since other is dereferenced without a check.
            return ProgrammerId == other.ProgrammerId && InterfaceId == other.InterfaceId && UserId == other.UserId
                    && ProgrammerVersionMajor == other.ProgrammerVersionMajor && ProgrammerVersionMinor == other.ProgrammerVersionMinor
                    && ProgrammerVersionMicro == other.ProgrammerVersionMicro && ProgrammerVersionUpdate == other.ProgrammerVersionUpdate;
        }
    }
}
