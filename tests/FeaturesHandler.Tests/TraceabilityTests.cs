/*
 * Exercises TraceabilityFacade and TraceabilityReader against memory in
 * CommunicationManager.Instance: starting sessions, refusing out-of-range arguments, reading the
 * log, verifying sessions and searching for a record. The constructor clears memory and hooks
 * DeviceActsOnSessionWrite to MemoryWritten, and Dispose unhooks it so later tests on the shared
 * singleton are not affected. SeedLog writes a known log with Record, using the same byte layout
 * that TraceabilityCodec is checked to decode. Each call is followed by ProcessQueue, so its event
 * has fired before the asserts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommLayer;
using NetworkLayout;
using Utility;
using Xunit;

namespace FeaturesHandler.Tests
{
    /// <summary>
    /// Traceability on the communication stand-in. The
    /// test's device acts on the session write as a device would: when a part's checksum lands in
    /// the control bank it checks it, and after part 2 it stores the session as the next log record.
    /// </summary>
    [Collection("CommunicationStandIn")]
    public class TraceabilityTests : IDisposable
    {
        private const ushort ControlBank = 0x6402;
        private const ushort LogBank = 0x6433;
        private const int Address = 8901;
        /// <summary>
        /// Three 12-byte record slots: 0x09, 0x15 and 0x21 are 12 apart.
        /// </summary>
        private static readonly byte[] RecordAddresses = { 0x09, 0x15, 0x21 };

        private readonly CommunicationManager _comm = CommunicationManager.Instance;
        private readonly NetworkNode _node = new NetworkNode(Address);
        /// <summary>
        /// Part 1's parameters, kept until part 2 arrives to complete the record.
        /// </summary>
        private byte[] _part1;

        public TraceabilityTests()
        {
            _comm.Clear();
            _comm.MemoryWritten += DeviceActsOnSessionWrite;
        }

        public void Dispose()
        {
            _comm.MemoryWritten -= DeviceActsOnSessionWrite;
        }

        private void DeviceActsOnSessionWrite(object sender, MemoryWrittenEventArgs e)
        {
            // Only a write landing at address 0x0D of the control bank triggers the check.
            if (e.MemoryBank != ControlBank || e.Addr != 0x0D) return;
            int address = e.Node.Address.Value;
            // Ten bytes from 0x04, so entry[0] to entry[9] cover addresses 0x04 to 0x0D.
            byte[] entry = _comm.GetBytes(address, ControlBank, 0x04, 10);
            bool part2 = entry[7] == 0x01;
            // Part 1 uses entry[0..7] (eight bytes); part 2 uses entry[2..7] (six bytes), which
            // include its marker byte.
            byte[] parameters = entry.Skip(part2 ? 2 : 0).Take(part2 ? 6 : 8).ToArray();
            // A part whose byte 8 or checksum does not match is ignored, so it is neither kept nor
            // logged.
            if (entry[8] != 0x7D || entry[9] != Calculation.CalculateCheckSum(parameters, new byte[] { 0x7D })) return;
            if (!part2)
            {
                _part1 = parameters;
                return;
            }
            // Record: programmer, interface, user id (5), version (2), time stamp (3); the newest last.
            byte[] record = new[] { _part1[6], _part1[5] }.Concat(_part1.Take(5)).Concat(parameters.Skip(3).Take(2)).Concat(parameters.Take(3)).ToArray();
            byte[] count = _comm.GetBytes(address, LogBank, 0x04, 2);
            // Big-endian count at 0x04: bytes 0x00, 0x07 give 7.
            int sessions = (count[0] << 8) + count[1];
            if (sessions >= 3)
                _comm.SetBytes(address, LogBank, 0x09, _comm.GetBytes(address, LogBank, 0x15, 24));
            // Sessions 0, 1 and 2 go to 0x09, 0x15 and 0x21; from the fourth on, each new record
            // lands at 0x21.
            _comm.SetBytes(address, LogBank, RecordAddresses[Math.Min(sessions, 2)], record);
            // Writes the count back big-endian, one higher.
            _comm.SetBytes(address, LogBank, 0x04, (byte)((sessions + 1) >> 8), (byte)(sessions + 1));
        }

        private static byte[] Record(int programmer, int interfaceType, long userId, SimpleVersion v, int timeStamp)
        {
            // Packs the version into 16 bits: (1, 2, 3, 4) gives 4096 + 256 + 24 + 4 = 0x111C; the
            // seeded (15, 31, 15, 7) fills every field without overlap.
            int version = v.Major << 12 | v.Minor << 7 | v.Micro << 3 | v.Update;
            // Programmer, interface, a five-byte big-endian user id, the two version bytes, then a
            // three-byte big-endian time stamp: 12 bytes, one slot.
            return new[] { (byte)programmer, (byte)interfaceType, (byte)(userId >> 32), (byte)(userId >> 24), (byte)(userId >> 16), (byte)(userId >> 8), (byte)userId,
                (byte)(version >> 8), (byte)version, (byte)(timeStamp >> 16), (byte)(timeStamp >> 8), (byte)timeStamp };
        }

        private void SeedLog()
        {
            // Count 7 at 0x04, then 0x01, 0x00, 0x02, which reads back as internal time code
            // 0x010002; the count is higher than the three records stored.
            _comm.SetBytes(Address, LogBank, 0x04, 0x00, 0x07, 0x01, 0x00, 0x02);
            _comm.SetBytes(Address, LogBank, 0x09, Record(1, 2, 0x0102030405, new SimpleVersion(1, 2, 3, 4), 0x000010));
            _comm.SetBytes(Address, LogBank, 0x15, Record(7, 0, 0xFFFFFFFFFF, new SimpleVersion(15, 31, 15, 7), 0x00A0B0));
            _comm.SetBytes(Address, LogBank, 0x21, Record(3, 6, 42, new SimpleVersion(0, 1, 0, 0), 0xFFFFFF));
        }

        [Fact]
        public void StartSessionStoresARecordThatDecodesToItsData()
        {
            var facade = new TraceabilityFacade(_comm);
            var results = new List<bool>();
            facade.SessionStarted += (s, e) => results.Add(e.Success);

            facade.StartSession(5, 3, 0x123456789A, new SimpleVersion(9, 20, 11, 6), 0xABCDEF, _node);
            _comm.ProcessQueue();

            Assert.Equal(new[] { true }, results);
            // The log was empty, so the record lands in the first slot.
            byte[] r = _comm.GetBytes(Address, LogBank, 0x09, 12);
            Assert.Equal(new[] { 5, 3 }, new int[] { r[0], r[1] });
            Assert.Equal(0x123456789AL, TraceabilityCodec.DecodeUserId(r[2], r[3], r[4], r[5], r[6]));
            Assert.Equal(new[] { 9, 20, 11, 6 }, TraceabilityCodec.DecodeVersion(r[7], r[8]));
            var record = new TraceabilityRecord();
            TraceabilityCodec.SetSessionTimeStamp(r[9], r[10], r[11], record);
            Assert.Equal(0xABCDEF, record.SessionTimeStamp);
        }

        [Theory]
        [InlineData(8, 0L, 0)]
        [InlineData(0, 0x10000000000L, 0)]
        [InlineData(0, 0L, 0x1000000)]
        public void OutOfRangeSessionIsRefusedWithItsMessageAndWritesNothing(int programmer, long userId, int timeStamp)
        {
            var facade = new TraceabilityFacade(_comm);
            int started = 0;
            facade.SessionStarted += (s, e) => started++;

            var ex = Assert.Throws<ArgumentException>(() => facade.StartSession(programmer, 0, userId, new SimpleVersion(1, 0, 1, 1), timeStamp, _node));
            _comm.ProcessQueue();

            // The message text is a hidden resource: under the stand-in it is its own key, without the range.
            Assert.StartsWith(FeaturesHandler.Scripts.Strings.ScriptSetupMessage, ex.Message);
            Assert.Equal(0, started);
            // 0x0E bytes cover the control bank up to 0x0D; 0x2D is 0x21 + 12, the end of the last
            // log slot.
            Assert.All(_comm.GetBytes(Address, ControlBank, 0, 0x0E), b => Assert.Equal(0, b));
            Assert.All(_comm.GetBytes(Address, LogBank, 0, 0x2D), b => Assert.Equal(0, b));

            // The refused call left no handler behind: the next session is reported once.
            facade.StartSession(1, 1, 1, new SimpleVersion(1, 1, 1, 1), 1, _node);
            _comm.ProcessQueue();
            Assert.Equal(1, started);
        }

        [Fact]
        public void ReadLogDecodesEveryRecordInOrder()
        {
            SeedLog();
            var facade = new TraceabilityFacade(_comm);
            bool? read = null;
            facade.TraceabilityLogRead += (s, e) => read = e.Success;

            facade.ReadTraceabilityLog(_node);
            _comm.ProcessQueue();

            Assert.True(read);
            TraceabilityData data = facade.TraceabilityData;
            Assert.Equal(7, data.SessionCount);
            Assert.Equal(0x010002, data.InternalTimeCode);
            var expected = new[]
            {
                new { P = 1, I = 2, U = 0x0102030405L, V = new[] { 1, 2, 3, 4 }, T = 0x000010 },
                new { P = 7, I = 0, U = 0xFFFFFFFFFFL, V = new[] { 15, 31, 15, 7 }, T = 0x00A0B0 },
                new { P = 3, I = 6, U = 42L, V = new[] { 0, 1, 0, 0 }, T = 0xFFFFFF },
            };
            for (int i = 0; i < 3; i++)
            {
                TraceabilityRecord r = data.TraceabilityRecords[i];
                Assert.Equal(expected[i].P, r.ProgrammerId);
                Assert.Equal(expected[i].I, r.InterfaceId);
                Assert.Equal(expected[i].U, r.UserId);
                Assert.Equal(expected[i].V, new[] { r.ProgrammerVersionMajor, r.ProgrammerVersionMinor, r.ProgrammerVersionMicro, r.ProgrammerVersionUpdate });
                Assert.Equal(expected[i].T, r.SessionTimeStamp);
            }
        }

        [Fact]
        public void StartedSessionsAreVerifiedByTheirTimeStampAndAnUnrecordedOneIsNot()
        {
            var facade = new TraceabilityFacade(_comm);
            var version = new SimpleVersion(2, 3, 4, 5);
            // Four sessions with time stamps 0x100 to 0x400; the device keeps only the last three.
            for (int i = 1; i <= 4; i++)
            {
                facade.StartSession(i, 1, 1000 + i, version, 0x100 * i, _node);
                _comm.ProcessQueue();
            }
            var verified = new List<bool>();
            facade.SessionDataVerified += (s, e) => verified.Add(e.Success);

            // A refused search leaves no handler behind, so each verify below is reported once.
            Assert.Throws<ArgumentException>(() => facade.VerifySession(3, 1, 1003, version, -1, _node, false));
            // Four sessions: the device keeps the newest three.
            facade.VerifySession(3, 1, 1003, version, 0x300, _node, false);
            _comm.ProcessQueue();
            // Session 4 is the newest record and is found.
            facade.VerifySession(4, 1, 1004, version, 0x400, _node, true);
            _comm.ProcessQueue();
            // Same time stamp as session 3 but a different user id, so verification fails: it
            // compares more than the time stamp.
            facade.VerifySession(3, 1, 9999, version, 0x300, _node, false);
            _comm.ProcessQueue();
            // Session 1 was dropped from the log when session 4 was stored.
            facade.VerifySession(1, 1, 1001, version, 0x100, _node, false);
            _comm.ProcessQueue();

            Assert.Equal(new[] { true, true, false, false }, verified);
        }

        [Fact]
        public void RecordSearchThatFailsFindsNothingAfterAFoundOne()
        {
            SeedLog();
            var reader = new TraceabilityReader(_comm);
            // 0x00A0B0 is the time stamp of the second seeded record, hence index 1.
            reader.BeginRecordSearch(0x00A0B0, false, _node);
            _comm.ProcessQueue();
            Assert.Equal(1, reader.DeterminedRecordIndex);

            // The node no longer answers, and the failed search clears the earlier index instead
            // of keeping 1.
            _comm.MissingNodes.Add(Address);
            reader.BeginRecordSearch(0x00A0B0, false, _node);
            _comm.ProcessQueue();

            Assert.Null(reader.DeterminedRecordIndex);
        }
    }
}
