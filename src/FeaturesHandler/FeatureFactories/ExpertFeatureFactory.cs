/*
 * Extends the advanced factory with a two-member device feature group and its own application
 * profile. It inherits the default feature, whose script handler picks up the profile returned
 * here through the override.
 */
using System.Collections.Generic;
using Utility;
namespace FeaturesHandler.FeatureFactories
{
  public class ExpertFeatureFactory : AdvancedFeatureFactory
  {
    internal override void AddDeviceFeatures(List<IFeatureInfo> featureListToBuild, List<IFeatureSettings> deviceFeatures, FeaturePrivileges privileges)
    {
      base.AddDeviceFeatures(featureListToBuild, deviceFeatures, privileges);
      List<IFeatures> featureSet = new List<IFeatures>()
      {
        Utility.FeatureSet.CodedLightInjector,
        Utility.FeatureSet.CodedLightPwm
      };
      BuildFeatureGroup(featureSet, ref featureListToBuild, deviceFeatures, privileges);
    }

    protected override ApplicationProfile GetApplicationProfile()
    {
      return (ApplicationProfile)ResourceAccess.IntAt(4);
    }
  }
}
