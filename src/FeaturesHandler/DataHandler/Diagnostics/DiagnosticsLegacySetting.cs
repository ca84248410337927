namespace FeaturesHandler.DataHandler.Diagnostics
{
    /// <summary>
    /// Settings of the diagnostics of devices that report no diagnostics feature.
    /// </summary>
    internal static class DiagnosticsLegacySetting
    {
        /// <summary>
        /// The diagnostics version the legacy handlers are built with.
        /// </summary>
        internal const int Version = 1;
    }
}
