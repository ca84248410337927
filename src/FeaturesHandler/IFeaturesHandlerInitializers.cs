using System.Collections.Generic;
using DatabaseHandler.EcoFactoryLink;
using DeviceLayerInterface;
using NetworkLayout;

namespace FeaturesHandler
{
    /// <summary>
    /// Gives the feature infos of a device their view models, scripts and nodes.
    /// </summary>
    public interface IFeaturesHandlerInitializers
    {
        void InitViewModelsAndDataHandlers(IDevice deviceToInit, List<IFeatureInfo> featuresInfos, ICloudDatabaseHandler cloudDbHandler = null);

        void InitViewModelsAndDataHandlers(IDevice deviceToInit, List<IFeatureInfo> featuresInfos, NetworkNode readNode, NetworkNode writeNode, ICloudDatabaseHandler cloudDbHandler = null);
    }
}
