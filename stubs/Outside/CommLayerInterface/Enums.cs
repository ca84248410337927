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
        Verify,
        WriteAndVerify,
        WriteOnly,
        NominalValueWritten,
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
