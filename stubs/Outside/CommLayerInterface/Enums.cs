// Stand-in for the outside CommLayerInterface enums: read/write status and results of the
// communication layer. Each name any caller uses is its own value.
namespace CommLayerInterface
{
    public enum ReadWriteStatus
    {
        NEW = 0,
        READ,
        WRITE,
        RESET,
        HIGH,
        Read,
        Write,
        Reset,
        Reading,
        Resetting,
        Verifying,
        Verify,
        WriteAndVerify,
        WriteOnly,
        FeatureRead,
        FeatureWrite,
        NominalValueWritten,
        Success,
        NoProperties,
        NotRelevant,
        STATUS_FAILURE,
        STATUS_DEST_MULTICAST,
        STATUS_MISSING_NODE,
        STATUS_SUBNODES_OUT_OF_RANGE,
    }

    public enum Result
    {
        Success = 0,
        CommunicationLayerFailure,
        CommandNotSupported,
        AttributeGetError,
    }

    public enum CommunicationState
    {
        READ_DONE = 0,
        WRITE_DONE,
        RESET_DONE,
    }
}
