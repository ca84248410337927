/*
 * Checks that a newly built PrivilegesLicense is not activated, refuses to show or read the AOC
 * feature, and returns no displayable privileges, plugin privileges, licence details or order
 * number.
 */
using Xunit;

namespace FeaturesHandler.Tests
{
    public class LicenceTests
    {
        [Fact]
        public void RealLicenceRefusesAndShowsNothing()
        {
            PrivilegesLicense licence = new PrivilegesLicense();

            Assert.False(licence.IsActivated);
            Assert.False(licence.IsShowAllowedOnFeature(PrivilegeFeature.AOC));
            Assert.False(licence.IsOperationAllowedOnFeature(PrivilegeFeature.AOC, FeatureOperation.READ));
            Assert.Empty(licence.GetDisplayablePrivileges());
            Assert.Empty(licence.GetDisplayablePluginPrivileges());
            Assert.Empty(licence.GetDisplayableLicenseDetails());
            Assert.Equal(string.Empty, licence.GetOrderNumber());
        }
    }
}
