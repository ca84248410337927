/*
 * The stages of a device in an export; the default value is Idle.
 */
namespace FeaturesHandler.Export
{
    public enum ExportProcessState
    {
        Idle,
        Queued,
        NotStarted,
        NotRelevant,
        Saved,
        Successful,
        Failed
    }
}
