/*
 * Abstract base for feature scripts that write programmer trace data to network nodes; subclasses
 * supply the traceability data and per-node work, and the base gets the communication manager and
 * null.
 */
using CommLayer;
using FeatureGenerics.Scripts;
using NetworkLayout;

/// <summary>
/// Base class for scripts that write programmer traceability data.
/// </summary>
internal abstract class ProgrammerTraceScript : FeatureScript
{
    internal abstract FeaturesHandler.TraceabilityData Traceability { get; }

    internal abstract void WriteProgrammerTrace(int programmerType, int interfaceType, long userId, Utility.SimpleVersion programmerVersion, int timeStamp, NetworkNode node);

    internal abstract void ProcessNetworkNode(NetworkNode node);

    internal ProgrammerTraceScript(ICommunicationManager commManager)
        : base(commManager, null)
    {
    }
}
