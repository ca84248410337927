using NetworkLayout;
using CommLayer;
using FeatureGenerics.Scripts;
using FeaturesHandler.Scripts.Traceability;

/// <summary>
/// Traceability record feature
/// </summary>
internal abstract class TraceabilityFeatureBase : FeatureScript
{
    /// <summary>
    /// Passes a null cancellation token, so queued actions of this feature cannot be cancelled
    /// through a token.
    /// </summary>
    internal TraceabilityFeatureBase(ICommunicationManager commManager)
        : base(commManager, null)
    {
    }

    /// <summary>
    /// Search for a record to read from
    /// </summary>
    /// <param name="timeStamp">timestamp of the record to find. If not found, the next available record is returned</param>
    /// <param name="reversedSearch">Should the search start searching in reversed order (start from latest record)</param>
    /// <param name="node">network node</param>
    internal abstract void BeginRecordSearch(int timeStamp, bool reversedSearch, NetworkNode node);

    /// <summary>
    /// Read a record with a given index
    /// </summary>
    /// <param name="recordIndex">The index of the record to read</param>
    /// <param name="node">network node </param>
    internal abstract void ReadRecord(int recordIndex, NetworkNode node);

    /// <summary>
    /// Determined index if the record was found. Null if not
    /// </summary>
    internal abstract int? DeterminedRecordIndex { get; }

    /// <summary>
    /// read data buffer
    /// </summary>
    internal abstract TraceabilityRecordData RecordData { get; }
}
