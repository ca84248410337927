// Stand-in plugin base: an IFeaturePlugin for a feature kept in memory banks. A plugin names its
// feature id, builds its view model and gives its memory-bank layout; the data handler and script
// come from here. Any script id gets the memory-bank script (override GetScript to refuse ids).
using CommLayer;
using DeviceLayerInterface;
using FeatureGenerics.DataHandler;
using FeatureGenerics.Interfaces;
using FeatureGenerics.Scripts;
using FeatureGenerics.ViewModel;
using NetworkLayout;
using Utility;

namespace FeaturePlugins
{
    public abstract class MemoryBankPlugin : IFeaturePlugin
    {
        public abstract string FeatureId { get; }

        /// <summary>A new view model of this version (additionalData as IFeaturePlugin.GetViewModel).</summary>
        public abstract FeatureViewModel GetViewModel(int featureVersion, string featureId = null, string readableName = null, object additionalData = null);

        /// <summary>Where the values of a view model of this version are kept.</summary>
        protected abstract MemoryBankLayout GetLayout(int featureVersion);

        public virtual FeatureDataHandlerBase GetDataHandler(FeatureViewModel viewModel, IFeatures feature = null, PrivilegesData privileges = null)
        {
            return new MemoryBankDataHandler(viewModel, GetLayout(viewModel.FeatureVersion), feature, privileges,
                () => GetViewModel(viewModel.FeatureVersion, viewModel.FeatureId, viewModel.ReadableName));
        }

        /// <summary>The script for the layout of version 1 (the data handler reads the version from its model).</summary>
        public virtual FeatureScript GetScript(string scriptId, ICommunicationManager commManager, object additionalData = null)
        {
            return new MemoryBankScript(commManager, GetLayout(1));
        }

        public virtual void InitializeViewModel(IDeviceProperties deviceProperties, FeatureViewModel viewModel, NetworkNode node = null)
        {
        }
    }
}
