using System.Collections.Generic;
using DeviceLayerInterface;
using Utility;

namespace FeaturesHandler.FeatureFactories
{
    /// <summary>
    /// Builds the feature infos of a device from the features it reports.
    /// </summary>
    public interface IFeatureFactory
    {
        List<IFeatureInfo> InitializeFeatures(List<IFeatureSettings> deviceFeatures, IDevice device = null);
    }
}
