using System;
using FeatureDiagnostics;
using FeatureGenerics;

namespace FeaturesHandler.DataHandler.Diagnostics
{
    /// <summary>
    /// Reads the diagnostics of the selected device; ReadDone reports the end of the read.
    /// </summary>
    public interface IDiagnosticsDataHandler
    {
        event EventHandler<ResultEventArgs> ReadDone;

        DiagnosticsViewModel DiagnosticsViewModel { get; }

        int ScriptVersion { get; }

        void ReadConfiguration();
    }
}
