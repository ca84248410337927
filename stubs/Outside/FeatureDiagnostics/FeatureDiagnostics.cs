// Stand-in for the outside diagnostics plugin type FeatureDiagnostics.FeatureDiagnostics that the
// library names: the plugin of the Diagnostics feature with the cancellation token and the NTC
// values the library hands it before it asks for a data handler or a script. The plugin itself
// (stubs/Plugins/FeatureDiagnostics) derives from it.
using CommLayer;
using DeviceLayerInterface;
using FeatureGenerics.DataHandler;
using FeatureGenerics.Interfaces;
using FeatureGenerics.Scripts;
using FeatureGenerics.ViewModel;
using NetworkLayout;
using Utility;
using CancellationToken = Utility.Types.CancellationToken;

namespace FeatureDiagnostics
{
    public abstract class FeatureDiagnostics : IFeaturePlugin
    {
        public string FeatureId => FeatureSet.Diagnostics.FeatureId;

        /// <summary>Given to the scripts made next.</summary>
        public CancellationToken CancellationToken { get; set; }

        /// <summary>The NTC values of the device.</summary>
        public int? Beta { get; set; }
        public int? Resistance { get; set; }

        public abstract FeatureViewModel GetViewModel(int featureVersion, string featureId = null, string readableName = null, object additionalData = null);

        public abstract FeatureDataHandlerBase GetDataHandler(FeatureViewModel viewModel, IFeatures feature = null, PrivilegesData privileges = null);

        public abstract FeatureScript GetScript(string scriptId, ICommunicationManager commManager, object additionalData = null);

        public abstract void InitializeViewModel(IDeviceProperties deviceProperties, FeatureViewModel viewModel, NetworkNode node = null);
    }
}
