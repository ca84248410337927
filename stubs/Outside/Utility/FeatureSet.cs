// Stand-in for the outside Utility.FeatureSet: the feature ids and the item names of each feature.
// Each id and name is the stand-in's own text, made from its member's name.
using System.Reflection;

namespace Utility
{
    public static partial class FeatureSet
    {
        public static class ActiLumeGeneral
        {
            public const string FeatureId = "ActiLumeGeneral";
            public const string LongName = "ActiLumeGeneral";
            public const string ShortName = "ActiLumeGeneral";
        }

        public static class ActiLumeMode
        {
            public const string FeatureId = "ActiLumeMode";
            public const string LongName = "ActiLumeMode";
            public const string ShortName = "ActiLumeMode";
        }

        public static class ActiLumeScene
        {
            public const string FeatureId = "ActiLumeScene";
            public const string LongName = "ActiLumeScene";
            public const string ShortName = "ActiLumeScene";
        }

        public static class ActiLumeWiredGeneral
        {
            public const string FeatureId = "ActiLumeWiredGeneral";
            public const string LongName = "ActiLumeWiredGeneral";
            public const string ShortName = "ActiLumeWiredGeneral";
        }

        public static class ActiLumeWiredMode
        {
            public const string DaylightRegulationCutoff = "DaylightRegulationCutoff";
            public const string FeatureId = "ActiLumeWiredMode";
            public const string GeneralValues = "GeneralValues";
            public const string LongName = "ActiLumeWiredMode";
            public const string ShortName = "ActiLumeWiredMode";
        }

        public static class ActiLumeWiredScene
        {
            public const string FeatureId = "ActiLumeWiredScene";
            public const string LongName = "ActiLumeWiredScene";
            public const string ShortName = "ActiLumeWiredScene";
        }

        public static class ActiLumeWirelessGeneral
        {
            public const string FeatureId = "ActiLumeWirelessGeneral";
            public const string LongName = "ActiLumeWirelessGeneral";
            public const string ShortName = "ActiLumeWirelessGeneral";
        }

        public static class ActiLumeWirelessMode
        {
            public const string FeatureId = "ActiLumeWirelessMode";
            public const string LongName = "ActiLumeWirelessMode";
            public const string ShortName = "ActiLumeWirelessMode";
        }

        public static class ActiveCooling
        {
            public const string FeatureId = "ActiveCooling";
            public const string LongName = "ActiveCooling";
            public const string ShortName = "ActiveCooling";
        }

        public static class Alo
        {
            public const string FeatureId = "Alo";
            public const string LongName = "Alo";
            public const string ShortName = "Alo";
        }

        public static class AloMin
        {
            public const string FeatureId = "AloMin";
            public const string LongName = "AloMin";
            public const string ShortName = "AloMin";
        }

        public static class AmpDim
        {
            public const string FeatureId = "AmpDim";
            public const string LongName = "AmpDim";
            public const string ShortName = "AmpDim";
        }

        public static class AmpDimLed
        {
            public const string FeatureId = "AmpDimLed";
            public const string LongName = "AmpDimLed";
            public const string ShortName = "AmpDimLed";
        }

        public static class Aoc
        {
            public const string Enabled = "Enabled";
            public const string FeatureId = "Aoc";
            public const string LongName = "Aoc";
            public const string ShortName = "Aoc";
            public const string Value = "Value";
        }

        public static class AocMultiChannel
        {
            public const string FeatureId = "AocMultiChannel";
            public const string LongName = "AocMultiChannel";
            public const string ShortName = "AocMultiChannel";
        }

        public static class AuxPowerSupply
        {
            public const string FeatureId = "AuxPowerSupply";
            public const string LongName = "AuxPowerSupply";
            public const string ShortName = "AuxPowerSupply";
        }

        public static class BurnIn
        {
            public const string FeatureId = "BurnIn";
            public const string LongName = "BurnIn";
            public const string ShortName = "BurnIn";
        }

        public static class Cct
        {
            public const string FeatureId = "Cct";
            public const string LongName = "Cct";
            public const string ShortName = "Cct";
        }

        public static class CctMultiChannel
        {
            public const string FeatureId = "CctMultiChannel";
            public const string LongName = "CctMultiChannel";
            public const string ShortName = "CctMultiChannel";
        }

        public static class Clo
        {
            public const string FeatureId = "Clo";
            public const string LongName = "Clo";
            public const string ShortName = "Clo";
        }

        public static class CloHid
        {
            public const string FeatureId = "CloHid";
            public const string LongName = "CloHid";
            public const string ShortName = "CloHid";
        }

        public static class CloLite
        {
            public const string FeatureId = "CloLite";
            public const string LongName = "CloLite";
            public const string ShortName = "CloLite";
        }

        public static class CloMultiChannel
        {
            public const string FeatureId = "CloMultiChannel";
            public const string LongName = "CloMultiChannel";
            public const string ShortName = "CloMultiChannel";
        }

        public static class CodedLight
        {
            public const string FeatureId = "CodedLight";
            public const string LongName = "CodedLight";
            public const string ShortName = "CodedLight";
        }

        public static class CodedLightInjector
        {
            public const string FeatureId = "CodedLightInjector";
            public const string LongName = "CodedLightInjector";
            public const string ShortName = "CodedLightInjector";
        }

        public static class CodedLightPwm
        {
            public const string FeatureId = "CodedLightPwm";
            public const string LongName = "CodedLightPwm";
            public const string ShortName = "CodedLightPwm";
        }

        public static class CodedLightRandomize
        {
            public const string FeatureId = "CodedLightRandomize";
            public const string LongName = "CodedLightRandomize";
            public const string ShortName = "CodedLightRandomize";
        }

        public static class CodedMains
        {
            public const string FeatureId = "CodedMains";
            public const string LongName = "CodedMains";
            public const string ShortName = "CodedMains";
        }

        public static class CodedMainsReceiver
        {
            public const string FeatureId = "CodedMainsReceiver";
            public const string LongName = "CodedMainsReceiver";
            public const string ShortName = "CodedMainsReceiver";
        }

        public static class ComBox
        {
            public const string FeatureId = "ComBox";
            public const string LongName = "ComBox";
            public const string ShortName = "ComBox";
        }

        public static class ComBoxReadOnly
        {
            public const string FeatureId = "ComBoxReadOnly";
            public const string LongName = "ComBoxReadOnly";
            public const string ShortName = "ComBoxReadOnly";
        }

        public static class ControlsInterfaceSelection
        {
            public const string FeatureId = "ControlsInterfaceSelection";
            public const string LongName = "ControlsInterfaceSelection";
            public const string SelectedInterface = "SelectedInterface";
            public const string ShortName = "ControlsInterfaceSelection";
        }

        public static class CorridorMode
        {
            public const string FeatureId = "CorridorMode";
            public const string LongName = "CorridorMode";
            public const string ShortName = "CorridorMode";
        }

        public static class Dali102
        {
            public const string FeatureId = "Dali102";
            public const string LongName = "Dali102";
            public const string ShortName = "Dali102";
        }

        public static class Dali202
        {
            public const string FeatureId = "Dali202";
            public const string LongName = "Dali202";
            public const string ShortName = "Dali202";
        }

        public static class DaliMasterDevice
        {
            public const string FeatureId = "DaliMasterDevice";
            public const string LongName = "DaliMasterDevice";
            public const string ShortName = "DaliMasterDevice";
        }

        public static class DaliPowerSupply
        {
            public const string FeatureId = "DaliPowerSupply";
            public const string LongName = "DaliPowerSupply";
            public const string ShortName = "DaliPowerSupply";
        }

        public static class DeviceInfo
        {
            public const string FeatureId = "DeviceInfo";
            public const string LongName = "DeviceInfo";
            public const string ShortName = "DeviceInfo";
        }

        public static class Diagnostics
        {
            public const string FeatureId = "Diagnostics";
            public const string LongName = "Diagnostics";
            public const string ShortName = "Diagnostics";
        }

        public static class DiagnosticsEmergency
        {
            public const string FeatureId = "DiagnosticsEmergency";
            public const string LongName = "DiagnosticsEmergency";
            public const string ShortName = "DiagnosticsEmergency";
        }

        public static class DiagnosticsLed
        {
            public const string FeatureId = "DiagnosticsLed";
            public const string LongName = "DiagnosticsLed";
            public const string ShortName = "DiagnosticsLed";
        }

        public static class DiagnosticsLedSubset1
        {
            public const string FeatureId = "DiagnosticsLedSubset1";
            public const string LongName = "DiagnosticsLedSubset1";
            public const string ShortName = "DiagnosticsLedSubset1";
        }

        public static class DiagnosticsLedSubset2
        {
            public const string FeatureId = "DiagnosticsLedSubset2";
            public const string LongName = "DiagnosticsLedSubset2";
            public const string ShortName = "DiagnosticsLedSubset2";
        }

        public static class DiagnosticsLedSubset3
        {
            public const string FeatureId = "DiagnosticsLedSubset3";
            public const string LongName = "DiagnosticsLedSubset3";
            public const string ShortName = "DiagnosticsLedSubset3";
        }

        public static class DiagnosticsLedSubset4
        {
            public const string FeatureId = "DiagnosticsLedSubset4";
            public const string LongName = "DiagnosticsLedSubset4";
            public const string ShortName = "DiagnosticsLedSubset4";
        }

        public static class DiagnosticsMotorController
        {
            public const string FeatureId = "DiagnosticsMotorController";
            public const string LongName = "DiagnosticsMotorController";
            public const string ShortName = "DiagnosticsMotorController";
        }

        public static class DloDls
        {
            public const string FeatureId = "DloDls";
            public const string LongName = "DloDls";
            public const string ShortName = "DloDls";
        }

        public static class DriverAddressing
        {
            public const string FeatureId = "DriverAddressing";
            public const string LongName = "DriverAddressing";
            public const string ShortName = "DriverAddressing";
        }

        public static class DriverTemperatureProtection
        {
            public const string FeatureId = "DriverTemperatureProtection";
            public const string LongName = "DriverTemperatureProtection";
            public const string ShortName = "DriverTemperatureProtection";
        }

        public static class DwellTime
        {
            public const string FeatureId = "DwellTime";
            public const string LongName = "DwellTime";
            public const string ShortName = "DwellTime";
        }

        public static class Dynadim
        {
            public const string FeatureId = "Dynadim";
            public const string LongName = "Dynadim";
            public const string Override = "Override";
            public const string ShortName = "Dynadim";
        }

        public static class DynadimLed
        {
            public const string FeatureId = "DynadimLed";
            public const string LongName = "DynadimLed";
            public const string ShortName = "DynadimLed";
        }

        public static class DynadimmerOverride
        {
            public const string FeatureId = "DynadimmerOverride";
            public const string LongName = "DynadimmerOverride";
            public const string ShortName = "DynadimmerOverride";
        }

        public static class EcoFactoryLink
        {
            public const string FeatureId = "EcoFactoryLink";
            public const string LongName = "EcoFactoryLink";
            public const string Luminaire = "Luminaire";
            public const string LuminaireVersion = "LuminaireVersion";
            public const string ShortName = "EcoFactoryLink";
        }

        public static class Emergency
        {
            public const string FeatureId = "Emergency";
            public const string LongName = "Emergency";
            public const string ShortName = "Emergency";
        }

        public static class EnergyMeter
        {
            public const string ActiveEnergy = "ActiveEnergy";
            public const string ActiveEnergyLoadside = "ActiveEnergyLoadside";
            public const string ActiveEnergyLoadsideResettable = "ActiveEnergyLoadsideResettable";
            public const string ActiveEnergyResettable = "ActiveEnergyResettable";
            public const string ActivePower = "ActivePower";
            public const string ActivePowerLoadside = "ActivePowerLoadside";
            public const string ActualPowerConsumption = "ActualPowerConsumption";
            public const string ApparentEnergy = "ApparentEnergy";
            public const string ApparentEnergyResettable = "ApparentEnergyResettable";
            public const string ApparentPower = "ApparentPower";
            public const string EnergyConsumed = "EnergyConsumed";
            public const string EnergyConsumedTotal = "EnergyConsumedTotal";
            public const string FeatureId = "EnergyMeter";
            public const string LongName = "EnergyMeter";
            public const string ResetEnabled = "ResetEnabled";
            public const string ShortName = "EnergyMeter";
            public const string UnitForEnergy = "UnitForEnergy";
            public const string UnitForEnergyResettable = "UnitForEnergyResettable";
            public const string UnitForPower = "UnitForPower";
            public const string UnitOfEnergyConsumed = "UnitOfEnergyConsumed";
            public const string UnitOfEnergyConsumedTotal = "UnitOfEnergyConsumedTotal";
            public const string Values = "Values";
        }

        public static class Eol
        {
            public const string FeatureId = "Eol";
            public const string LongName = "Eol";
            public const string ShortName = "Eol";
        }

        public static class Fcc
        {
            public const string FeatureId = "Fcc";
            public const string LongName = "Fcc";
            public const string ShortName = "Fcc";
        }

        public static class FieldTaskTuning
        {
            public const string FeatureId = "FieldTaskTuning";
            public const string LongName = "FieldTaskTuning";
            public const string ShortName = "FieldTaskTuning";
        }

        public static class FttOsdh
        {
            public const string FeatureId = "FttOsdh";
            public const string LongName = "FttOsdh";
            public const string ShortName = "FttOsdh";
        }

        public static class GenericLampSelection
        {
            public const string FeatureId = "GenericLampSelection";
            public const string LongName = "GenericLampSelection";
            public const string ShortName = "GenericLampSelection";
        }

        public static class InterfaceSelection
        {
            public const string FeatureId = "InterfaceSelection";
            public const string LongName = "InterfaceSelection";
            public const string ShortName = "InterfaceSelection";
        }

        public static class LampSelection
        {
            public const string FeatureId = "LampSelection";
            public const string LongName = "LampSelection";
            public const string ShortName = "LampSelection";
        }

        public static class Lcu2070
        {
            public const string FeatureId = "Lcu2070";
            public const string LongName = "Lcu2070";
            public const string ShortName = "Lcu2070";
        }

        public static class Lcu2071
        {
            public const string FeatureId = "Lcu2071";
            public const string LongName = "Lcu2071";
            public const string ShortName = "Lcu2071";
        }

        public static class LineSwitch
        {
            public const string FeatureId = "LineSwitch";
            public const string LongName = "LineSwitch";
            public const string ShortName = "LineSwitch";
        }

        public static class Lpt
        {
            public const string FeatureId = "Lpt";
            public const string LongName = "Lpt";
            public const string ShortName = "Lpt";
        }

        public static class Lsi
        {
            public const string FeatureId = "Lsi";
            public const string LongName = "Lsi";
            public const string ShortName = "Lsi";
        }

        public static class LumenSelection
        {
            public const string FeatureId = "LumenSelection";
            public const string LongName = "LumenSelection";
            public const string ShortName = "LumenSelection";
        }

        public static class LumiStep
        {
            public const string FeatureId = "LumiStep";
            public const string LongName = "LumiStep";
            public const string ShortName = "LumiStep";
        }

        public static class MinDimLevel
        {
            public const string FeatureId = "MinDimLevel";
            public const string LongName = "MinDimLevel";
            public const string ShortName = "MinDimLevel";
        }

        public static class MinDimLevelOneToTenVolt
        {
            public const string Enabled = "Enabled";
            public const string EnabledDimToOff = "EnabledDimToOff";
            public const string FeatureId = "MinDimLevelOneToTenVolt";
            public const string LongName = "MinDimLevelOneToTenVolt";
            public const string MinDimLevel = "MinDimLevel";
            public const string ShortName = "MinDimLevelOneToTenVolt";
        }

        public static class MotorControl
        {
            public const string FeatureId = "MotorControl";
            public const string LongName = "MotorControl";
            public const string ShortName = "MotorControl";
        }

        public static class MtpIndoor
        {
            public const string FeatureId = "MtpIndoor";
            public const string LongName = "MtpIndoor";
            public const string ShortName = "MtpIndoor";
            public const string Values = "Values";
        }

        public static class MtpLite
        {
            public const string FeatureId = "MtpLite";
            public const string LongName = "MtpLite";
            public const string ShortName = "MtpLite";
        }

        public static class MtpOutdoor
        {
            public const string FeatureId = "MtpOutdoor";
            public const string LongName = "MtpOutdoor";
            public const string ShortName = "MtpOutdoor";
        }

        public static class NtcOnLedSet
        {
            public const string FeatureId = "NtcOnLedSet";
            public const string LongName = "NtcOnLedSet";
            public const string ShortName = "NtcOnLedSet";
        }

        public static class OccupancyDaylight
        {
            public const string FeatureId = "OccupancyDaylight";
            public const string LongName = "OccupancyDaylight";
            public const string ShortName = "OccupancyDaylight";
        }

        public static class OemTraceability
        {
            public const string FeatureId = "OemTraceability";
            public const string LongName = "OemTraceability";
            public const string ShortName = "OemTraceability";
        }

        public static class OsGlb
        {
            public const string FeatureId = "OsGlb";
            public const string LongName = "OsGlb";
            public const string ShortName = "OsGlb";
        }

        public static class Owp
        {
            public const string EnabledFeatures = "EnabledFeatures";
            public const string FeatureId = "Owp";
            public const string LongName = "Owp";
            public const string ShortName = "Owp";
        }

        public static class PowerBox
        {
            public const string FeatureId = "PowerBox";
            public const string LongName = "PowerBox";
            public const string ShortName = "PowerBox";
        }

        public static class QuickLampStart
        {
            public const string FeatureId = "QuickLampStart";
            public const string LongName = "QuickLampStart";
            public const string ShortName = "QuickLampStart";
        }

        public static class ResetModulesValuesCommand
        {
            public const string FeatureId = "ResetModulesValuesCommand";
            public const string LongName = "ResetModulesValuesCommand";
            public const string ShortName = "ResetModulesValuesCommand";
        }

        public static class SelfContainedEmergency
        {
            public const string FeatureId = "SelfContainedEmergency";
            public const string LongName = "SelfContainedEmergency";
            public const string ShortName = "SelfContainedEmergency";
        }

        public static class SrBridgeLoadSpecification
        {
            public const string FeatureId = "SrBridgeLoadSpecification";
            public const string LongName = "SrBridgeLoadSpecification";
            public const string ShortName = "SrBridgeLoadSpecification";
        }

        public static class SrBridgeRelaySwitchedOutput
        {
            public const string FeatureId = "SrBridgeRelaySwitchedOutput";
            public const string LongName = "SrBridgeRelaySwitchedOutput";
            public const string ShortName = "SrBridgeRelaySwitchedOutput";
        }

        public static class SrBridgeZtvOutput
        {
            public const string FeatureId = "SrBridgeZtvOutput";
            public const string LongName = "SrBridgeZtvOutput";
            public const string ShortName = "SrBridgeZtvOutput";
        }

        public static class SrPowerSupply
        {
            public const string FeatureId = "SrPowerSupply";
            public const string LongName = "SrPowerSupply";
            public const string ShortName = "SrPowerSupply";
        }

        public static class StartUpFadeTime
        {
            public const string FeatureId = "StartUpFadeTime";
            public const string LongName = "StartUpFadeTime";
            public const string ShortName = "StartUpFadeTime";
        }

        public static class StepDimming
        {
            public const string FeatureId = "StepDimming";
            public const string LongName = "StepDimming";
            public const string ShortName = "StepDimming";
        }

        public static class TouchAndDim
        {
            public const string FeatureId = "TouchAndDim";
            public const string LongName = "TouchAndDim";
            public const string ShortName = "TouchAndDim";
        }

        public static class TunableWhite
        {
            public const string FeatureId = "TunableWhite";
            public const string LongName = "TunableWhite";
            public const string ShortName = "TunableWhite";
        }

        public static class WorkingHours
        {
            public const string FeatureId = "WorkingHours";
            public const string LongName = "WorkingHours";
            public const string ShortName = "WorkingHours";
        }

        /// <summary>
        /// The short name of the feature with this id, or the id itself when no feature has it.
        /// </summary>
        public static string GetShortNameByFeatureId(string featureId)
        {
            foreach (System.Type type in typeof(FeatureSet).GetNestedTypes())
            {
                FieldInfo id = type.GetField("FeatureId");
                if (id != null && (string)id.GetValue(null) == featureId)
                {
                    return (string)type.GetField("ShortName").GetValue(null);
                }
            }
            return featureId;
        }

        /// <summary>
        /// The name shown for a feature or item.
        /// </summary>
        public static string GetDisplayName(string name)
        {
            return GetShortNameByFeatureId(name);
        }
    }
}
