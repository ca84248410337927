using System;
using Xunit;

namespace FeaturesHandler.Tests
{
    public class LicenceTests
    {
        [Fact]
        public void RealLicenceRefusesEveryFeatureAndShowsNothing()
        {
            PrivilegesLicense licence = new PrivilegesLicense();

            Assert.False(licence.IsActivated);
            foreach (PrivilegeFeature feature in Enum.GetValues(typeof(PrivilegeFeature)))
            {
                Assert.False(licence.IsShowAllowedOnFeature(feature));
                foreach (FeatureOperation operation in Enum.GetValues(typeof(FeatureOperation)))
                {
                    Assert.False(licence.IsOperationAllowedOnFeature(feature, operation));
                }
            }
            Assert.Empty(licence.GetDisplayablePrivileges());
            Assert.Empty(licence.GetDisplayablePluginPrivileges());
            Assert.Empty(licence.GetDisplayableLicenseDetails());
            Assert.Equal(string.Empty, licence.GetOrderNumber());
        }

        [Fact]
        public void FeatureMapperMapsKnownIdsOnlyAndSharesMtpVariants()
        {
            Assert.Equal(PrivilegeFeature.AOC, FeatureMapper.ResolveFeature(Utility.FeatureSet.Aoc.FeatureId));
            Assert.Equal(PrivilegeFeature.MTP_INDOOR, FeatureMapper.ResolveFeature(Utility.FeatureSet.MtpOutdoor.FeatureId));
            Assert.Null(FeatureMapper.ResolveFeature("NoSuchFeature"));
            Assert.Null(FeatureMapper.ResolveFeature(null));
        }
    }
}
