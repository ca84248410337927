// Stand-in for the outside FeatureGenerics enums: the outcome of a feature action (Success), the
// action (CommunicationAction). Each name any caller uses is its own value.
namespace FeatureGenerics
{
    public enum Success
    {
        SUCCESSFUL = 0,
        NOT_SUCCESSFUL,
        IN_PROGRESS,
        Ok,
        Warning,
        Fail,
        CommunicationError,
        ReceivedAndDecoded,
    }

    public enum CommunicationAction
    {
        READ = 0,
        WRITE,
        RESET,
        Read,
        Write,
        Reading,
        Writing,
        Verifying,
        ReadingAfterWriting,
        WriteAndVerify,
    }
}
