// Stand-in for the outside DeviceLayerInterface.FeatureProperties: the feature-specific properties
// a device may offer (interface selection, Dynadimmer, MTP indoor, diagnostics NTC).
using System.Collections.Generic;

namespace DeviceLayerInterface.FeatureProperties
{
    public interface IPropertiesInterfaceSelection
    {
        List<string> AvailableInterfaces { get; }
        bool SupportsAmpDim { get; set; }
        bool SupportsMinDimLevel { get; set; }
        bool SupportsLineSwitch { get; set; }
    }

    public interface IPropertiesDynadimmer
    {
        bool? ShowOverride { get; }
    }

    public interface IPropertiesMtpIndoor
    {
        int? MinimumDimLevel { get; }
    }

    public interface IPropertiesDiagnostics
    {
        int? NtcBeta { get; }
        int? NtcResistance { get; }
    }
}
