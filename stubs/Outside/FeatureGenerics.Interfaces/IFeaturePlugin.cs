// Stand-in for the outside FeatureGenerics.Interfaces.IFeaturePlugin: what a feature plugin (a
// Feature*.dll in plugins/) offers: its feature id, a view model for a version, a data handler
// for a view model, a script for a script id, and the view model's set-up from device properties.
using CommLayer;
using DeviceLayerInterface;
using FeatureGenerics.DataHandler;
using FeatureGenerics.Scripts;
using FeatureGenerics.ViewModel;
using NetworkLayout;
using Utility;

namespace FeatureGenerics.Interfaces
{
    public interface IFeaturePlugin
    {
        string FeatureId { get; }

        /// <summary>
        /// A new view model of this version. additionalData is what the feature needs beyond that
        /// (a bool, an ExpandoObject, a List&lt;int&gt; of feature ids or an int extension).
        /// </summary>
        FeatureViewModel GetViewModel(int featureVersion, string featureId = null, string readableName = null, object additionalData = null);

        FeatureDataHandlerBase GetDataHandler(FeatureViewModel viewModel, IFeatures feature = null, PrivilegesData privileges = null);

        /// <summary>The script for a script id (null when the id is unknown); additionalData as for GetViewModel.</summary>
        FeatureScript GetScript(string scriptId, ICommunicationManager commManager, object additionalData = null);

        void InitializeViewModel(IDeviceProperties deviceProperties, FeatureViewModel viewModel, NetworkNode node = null);
    }
}
