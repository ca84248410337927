using System;
using System.Linq;
using CommLayerInterface;
using FeatureDiagnostics;
using FeatureGenerics;
using FeaturesHandler.MasterFeatureHandler;
using Utility;

namespace FeaturesHandler.DataHandler.Diagnostics
{
    /// <summary>
    /// Wraps the master feature handler to read the diagnostics. Each read subscribes a one-shot
    /// completion handler that takes the read model as DiagnosticsViewModel and raises ReadDone.
    /// </summary>
    public class DiagnosticsMasterFeatureHandlerWrapper : IDiagnosticsDataHandler
    {
        private readonly IMasterFeatureHandler _masterFeatureHandler;

        public DiagnosticsMasterFeatureHandlerWrapper(IMasterFeatureHandler masterFeatureHandler)
        {
            _masterFeatureHandler = masterFeatureHandler;
        }

        public event EventHandler<ResultEventArgs> ReadDone;

        public DiagnosticsViewModel DiagnosticsViewModel { get; private set; }

        /// <summary>
        /// The version of the diagnostics read, that of the first feature's model.
        /// </summary>
        public int ScriptVersion { get; private set; }

        /// <summary>
        /// Raises ReadDone with CommunicationAction.Read when the master handler finishes.
        /// </summary>
        public void ReadConfiguration()
        {
            foreach (var info in _masterFeatureHandler.FeatureInfos)
            {
                _masterFeatureHandler.SetDataHandlerFacadeEvents(info, null, null);
            }

            // Subscribe before starting, so a completion raised during HandleFeatureInfos is not
            // missed.
            _masterFeatureHandler.ActionDone += MasterFeatureHandlerOnReadActionDone;
            _masterFeatureHandler.HandleFeatureInfos(ReadWriteStatus.Read, false, false);
        }

        private void MasterFeatureHandlerOnReadActionDone(object sender, MasterFeatureHandlerResultEventArgs e)
        {
            _masterFeatureHandler.ActionDone -= MasterFeatureHandlerOnReadActionDone;

            foreach (var info in _masterFeatureHandler.FeatureInfos)
            {
                _masterFeatureHandler.RemoveDataHandlerFacadeEvents(info, null, null);
            }

            DiagnosticsViewModel = _masterFeatureHandler.FeatureInfos.Select(info => info.ViewModel).OfType<DiagnosticsViewModel>().FirstOrDefault();
            ScriptVersion = DiagnosticsViewModel?.FeatureVersion ?? 0;

            // Successful only when every feature read was.
            Success success = e.ResultEventArgs.All(arg => arg.Success == Success.SUCCESSFUL) ? Success.SUCCESSFUL : Success.NOT_SUCCESSFUL;
            var message = string.Join("\n", e.ResultEventArgs.Select(arg => arg.Message).Distinct().ToArray());

            ReadDone?.Invoke(this, new ResultEventArgs(FeatureSet.Diagnostics.FeatureId, success, message, CommunicationAction.Read));
        }
    }
}
