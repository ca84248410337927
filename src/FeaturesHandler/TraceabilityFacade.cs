/*
 * Wraps two traceability scripts, chosen by the communication type, and turns their callback
 * events into three public events: session started, log read and session data verified. Each
 * public operation attaches a private one-shot handler before starting the script call. That
 * handler detaches itself before raising the facade event. Verification runs in two stages, a
 * record search by timestamp and then a read of the found record. Between the stages, the expected
 * record and the node are kept in fields, so starting a second VerifySession before the first
 * reports replaces that state.
 */
using CommLayer;
using CommLayerInterface;
using FeatureGenerics.Scripts;
using FeaturesHandler.Scripts.Traceability;
using NetworkLayout;
using System;
using Utility;

namespace FeaturesHandler
{
    public class TraceabilityFacade
    {
        private readonly ProgrammerTraceScript _traceabilityScript;
        private readonly TraceabilityFeatureBase _traceabilityVerification;
        private NetworkNode _node;
        private TraceabilityRecordData _writtenRecordData;

        public TraceabilityFacade(ICommunicationManager commManager)
        {
            // Only the standard communication type is supported. Any other type makes the
            // constructor throw ArgumentException, with the type formatted into the localized
            // message.
            switch (commManager.CurrentCommType)
            {
                case CommType.StandardCommType:
                    _traceabilityScript = new TraceabilityFeature(commManager);
                    _traceabilityVerification = new TraceabilityReader(commManager);
                    break;
                default:
                    throw new ArgumentException(string.Format(Strings.LocalizedText20, commManager.CurrentCommType));
            }
        }

        public event EventHandler<TraceabilityEventArgs> SessionStarted;
        public event EventHandler<TraceabilityEventArgs> TraceabilityLogRead;
        public event EventHandler<TraceabilityEventArgs> SessionDataVerified;

        /// <summary>
        /// The data is read from the script's Traceability property on each access, not copied by
        /// the facade.
        /// </summary>
        public TraceabilityData TraceabilityData => _traceabilityScript.Traceability;

        /// <summary>
        /// Completion is reported through SessionStarted. The handler is attached before the write
        /// begins so a synchronously raised FeatureWritten is not missed, and detached again when
        /// the input is refused.
        /// </summary>
        public void StartSession(int programmerType, int interfaceType, long userId, SimpleVersion programmerVersion, int timeStamp, NetworkNode node)
        {
            // first start session by writing the info to the first traceability record
            _traceabilityScript.FeatureWritten += StartSession;
            try { _traceabilityScript.WriteProgrammerTrace(programmerType, interfaceType, userId, programmerVersion, timeStamp, node); }
            catch (ArgumentException) { _traceabilityScript.FeatureWritten -= StartSession; throw; }
        }

        /// <summary>
        /// The expected record holds only the programmer, interface, user and version fields. The
        /// timestamp is not stored in it but is passed to the search as its key, and reversedSearch
        /// sets the direction of that search.
        /// </summary>
        public void VerifySession(int programmerType, int interfaceType, long userId, SimpleVersion programmerVersion, int timeStamp, NetworkNode node, bool reversedSearch)
        {
            // create a temporary record with expected data
            _writtenRecordData = new TraceabilityRecordData
            {
                ProgrammerId = programmerType,
                InterfaceId = interfaceType,
                UserId = userId,
                ProgrammerVersionMajor = programmerVersion.Major,
                ProgrammerVersionMinor = programmerVersion.Minor,
                ProgrammerVersionMicro = programmerVersion.Micro,
                ProgrammerVersionUpdate = programmerVersion.Update
            };

            // The node is kept because the second stage, RecordSearchFinished, must read the
            // record from the same node.
            _node = node;
            _traceabilityVerification.FeatureReceived += RecordSearchFinished;
            try { _traceabilityVerification.BeginRecordSearch(timeStamp, reversedSearch, _node); }
            catch (ArgumentException) { _traceabilityVerification.FeatureReceived -= RecordSearchFinished; throw; }
        }

        public void ReadTraceabilityLog(NetworkNode node)
        {
            // The handler is attached before processing starts so that a FeatureReceived raised
            // synchronously is still caught.
            _traceabilityScript.FeatureReceived += TraceabilityLogReceived;
            _traceabilityScript.ProcessNetworkNode(node);
        }

        /// <summary>
        /// Called when the feature has been read
        /// </summary>
        private void TraceabilityLogReceived(object sender, FeatureEventArgs featureEventArgs)
        {
            _traceabilityScript.FeatureReceived -= TraceabilityLogReceived;
            OnTraceabilityLogRead(featureEventArgs.Result);
        }

        /// <summary>
        /// Called when the feature has been written
        /// </summary>
        private void StartSession(object sender, FeatureEventArgs featureEventArgs)
        {
            _traceabilityScript.FeatureWritten -= StartSession;
            OnSessionStarted(featureEventArgs.Result);
        }

        /// <summary>
        /// Called when the traceability records have been read from the programmer
        /// </summary>
        private void RecordSearchFinished(object sender, FeatureEventArgs featureEventArgs)
        {
            _traceabilityVerification.FeatureReceived -= RecordSearchFinished;
            var recordIndex = _traceabilityVerification.DeterminedRecordIndex;
            // A null index means the search found no matching record, so verification fails at
            // once and no record is read.
            if (recordIndex == null)
            {
                OnSessionDataVerified(false);
                return;
            }

            // The handler for the second stage is attached before ReadRecord for the same
            // synchronous-event reason. VerifySession here resolves to the private (object,
            // FeatureEventArgs) overload.
            _traceabilityVerification.FeatureReceived += VerifySession;
            _traceabilityVerification.ReadRecord(recordIndex.Value, _node);
        }

        /// <summary>
        /// Called when the session data has been read from the programmer memory
        /// </summary>
        private void VerifySession(object sender, FeatureEventArgs featureEventArgs)
        {
            _traceabilityVerification.FeatureReceived -= VerifySession;

            // verify the session start
            var sessionStartData = _traceabilityVerification.RecordData;
            // Success is whatever TraceabilityRecordData.Equals reports when the record read from
            // the device is compared with the expected record built in the public VerifySession.
            OnSessionDataVerified(sessionStartData.Equals(_writtenRecordData));
        }

        #region EventHandling
        private void OnSessionStarted(bool success)
        {
            // Copying the delegate to a local means the null check and the invoke see the same
            // handler list, even if a subscriber is removed in between.
            var localSessionStarted = SessionStarted;
            localSessionStarted?.Invoke(this, new TraceabilityEventArgs(success));
        }

        private void OnTraceabilityLogRead(bool success)
        {
            var localTraceabilityLogRead = TraceabilityLogRead;
            localTraceabilityLogRead?.Invoke(this, new TraceabilityEventArgs(success));
        }

        private void OnSessionDataVerified(bool success)
        {
            var localSessionDataVerified = SessionDataVerified;
            localSessionDataVerified?.Invoke(this, new TraceabilityEventArgs(success));
        }

        #endregion
    }

    /// <summary>
    /// Carries only the outcome flag. The flag is set once in the constructor, because the setter
    /// is private.
    /// </summary>
    public class TraceabilityEventArgs : EventArgs
    {
        public TraceabilityEventArgs(bool success)
        {
            Success = success;
        }

        public bool Success { get; private set; }
    }

    public class TraceabilityData
    {
        public TraceabilityData()
        {
            // Every instance starts with exactly three default records. The list property has no
            // setter, so the list object stays fixed while its items can be changed.
            TraceabilityRecords = new System.Collections.Generic.List<TraceabilityRecord>
            {
                new TraceabilityRecord(),
                new TraceabilityRecord(),
                new TraceabilityRecord()
            };
        }

        public System.Collections.Generic.List<TraceabilityRecord> TraceabilityRecords { get; }
        public int SessionCount { get; set; }
        public int InternalTimeCode { get; set; }
    }

    public class TraceabilityRecord
    {
        public int ProgrammerId { get; set; }
        public int InterfaceId { get; set; }
        public long UserId { get; set; }
        public int ProgrammerVersionMajor { get; set; }
        public int ProgrammerVersionMinor { get; set; }
        public int ProgrammerVersionMicro { get; set; }
        public int ProgrammerVersionUpdate { get; set; }
        public int SessionTimeStamp { get; set; }
    }
}
