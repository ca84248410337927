using System.Collections.Generic;
using Utility;
namespace FeaturesHandler.FeatureFactories
{
  /// <summary>
  /// Factory of the workflow activities; it builds the device's features and adds no default or
  /// extra device features.
  /// </summary>
  public class WorkflowFeatureFactory : AbstractFeatureFactory
  {
    internal override void AddDefaultFeatures(List<IFeatureInfo> featureListToBuild, FeaturePrivileges privileges)
    {
    }

    internal override void AddDeviceFeatures(List<IFeatureInfo> featureListToBuild, List<IFeatureSettings> deviceFeatures, FeaturePrivileges privileges)
    {
    }

    protected override ApplicationProfile GetApplicationProfile()
    {
      return default(ApplicationProfile);
    }
  }
}
