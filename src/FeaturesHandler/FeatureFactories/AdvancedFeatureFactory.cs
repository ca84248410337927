/*
 * Builds the default feature list for one profile: a single entry wired from a link view model, a
 * file data handler built on it, and a script data handler built on both. It adds no device
 * features. The profile, the feature type and several flags come from ResourceAccess.IntAt values
 * rather than literals.
 */
using System.Collections.Generic;
using FeatureGenerics.DataHandler;
using FeatureGenerics.ViewModel;
using FeaturesHandler.DataHandler;
using FeaturesHandler.ViewModel;
using Utility;
namespace FeaturesHandler.FeatureFactories
{
  public class AdvancedFeatureFactory : AbstractFeatureFactory
  {
    internal override void AddDefaultFeatures(List<IFeatureInfo> featureListToBuild, FeaturePrivileges privileges)
    {
      FactoryLinkViewModel factoryLinkViewModel = new FactoryLinkViewModel(Utility.FeatureSet.EcoFactoryLink.FeatureId, Utility.FeatureSet.EcoFactoryLink.ShortName, ResourceAccess.IntAt(4), null);
      FactoryLinkDataHandler iFileDataHandler = new FactoryLinkDataHandler(factoryLinkViewModel);
      // The profile comes from the virtual GetApplicationProfile, so a subclass that overrides it
      // also changes the profile used for this default feature.
      IScriptDataHandler iScriptDataHandler = new ScriptDataHandler(iFileDataHandler, privileges, GetApplicationProfile(), ResourceAccess.IntAt(0) != 0);
      featureListToBuild.Add(new FeatureInfo(iScriptDataHandler, iFileDataHandler, Utility.FeatureSet.EcoFactoryLink, factoryLinkViewModel, factoryLinkViewModel.FeatureVersion, privileges, null, ResourceAccess.IntAt(4) != 0, (FeatureType)ResourceAccess.IntAt(0)));
    }

    /// <summary>
    /// Empty, so this class adds no device features, and subclasses calling base get nothing from
    /// it.
    /// </summary>
    internal override void AddDeviceFeatures(List<IFeatureInfo> featureListToBuild, List<IFeatureSettings> deviceFeatures, FeaturePrivileges privileges)
    {
    }

    protected override ApplicationProfile GetApplicationProfile()
    {
      return (ApplicationProfile)ResourceAccess.IntAt(0);
    }
  }
}
