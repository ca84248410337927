/*
 * Whether a device can be exported; the default value is Supported.
 */
namespace FeaturesHandler.Export
{
    public enum ExportSupportedState
    {
        Supported,
        NotSupported
    }
}
