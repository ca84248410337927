/*
 * Picks a feature factory by application profile. The default profile gives the advanced factory,
 * and a profile equal to ResourceAccess.IntAt(4) gives the expert one.
 */
using Utility;
namespace FeaturesHandler.FeatureFactories
{
  public static class FeatureFactoryFactory
  {
    public static IFeatureFactory GetFeatureFactory(
      ApplicationProfile applicationProfile = default(ApplicationProfile))
    {
      IFeatureFactory iFeatureFactory = null;
      if (applicationProfile == default(ApplicationProfile))
      {
        iFeatureFactory = new AdvancedFeatureFactory();
      }
      else if ((int)applicationProfile == ResourceAccess.IntAt(4))
      {
        iFeatureFactory = new ExpertFeatureFactory();
      }
      // Any other profile leaves this null, so callers must check the result.
      return iFeatureFactory;
    }

    public static IFeatureFactory GetWorkflowFeatureFactory() => new WorkflowFeatureFactory();
  }
}
