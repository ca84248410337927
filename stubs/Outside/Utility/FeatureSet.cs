// Stand-in for the outside Utility.FeatureSet: the feature ids and the item names of each feature.
// Each id and name is the stand-in's own text, made from its member's name. Each feature is a
// value (an IFeatures) whose members give its id, names and item names.
using System.Reflection;

namespace Utility
{
    public static partial class FeatureSet
    {
        public static readonly ActiLumeGeneralFeature ActiLumeGeneral = new ActiLumeGeneralFeature();

        public sealed class ActiLumeGeneralFeature : IFeatures
        {
            public string FeatureId => "ActiLumeGeneral";
            public string LongName => "ActiLumeGeneral";
            public string ShortName => "ActiLumeGeneral";
        }

        public static readonly ActiLumeModeFeature ActiLumeMode = new ActiLumeModeFeature();

        public sealed class ActiLumeModeFeature : IFeatures
        {
            public string FeatureId => "ActiLumeMode";
            public string LongName => "ActiLumeMode";
            public string ShortName => "ActiLumeMode";
        }

        public static readonly ActiLumeSceneFeature ActiLumeScene = new ActiLumeSceneFeature();

        public sealed class ActiLumeSceneFeature : IFeatures
        {
            public string FeatureId => "ActiLumeScene";
            public string LongName => "ActiLumeScene";
            public string ShortName => "ActiLumeScene";
        }

        public static readonly ActiLumeWiredGeneralFeature ActiLumeWiredGeneral = new ActiLumeWiredGeneralFeature();

        public sealed class ActiLumeWiredGeneralFeature : IFeatures
        {
            public string FeatureId => "ActiLumeWiredGeneral";
            public string LongName => "ActiLumeWiredGeneral";
            public string ShortName => "ActiLumeWiredGeneral";
        }

        public static readonly ActiLumeWiredModeFeature ActiLumeWiredMode = new ActiLumeWiredModeFeature();

        public sealed class ActiLumeWiredModeFeature : IFeatures
        {
            public string DaylightRegulationCutoff => "DaylightRegulationCutoff";
            public string FeatureId => "ActiLumeWiredMode";
            public string GeneralValues => "GeneralValues";
            public string LongName => "ActiLumeWiredMode";
            public string ShortName => "ActiLumeWiredMode";
        }

        public static readonly ActiLumeWiredSceneFeature ActiLumeWiredScene = new ActiLumeWiredSceneFeature();

        public sealed class ActiLumeWiredSceneFeature : IFeatures
        {
            public string FeatureId => "ActiLumeWiredScene";
            public string LongName => "ActiLumeWiredScene";
            public string ShortName => "ActiLumeWiredScene";
        }

        public static readonly ActiLumeWirelessGeneralFeature ActiLumeWirelessGeneral = new ActiLumeWirelessGeneralFeature();

        public sealed class ActiLumeWirelessGeneralFeature : IFeatures
        {
            public string FeatureId => "ActiLumeWirelessGeneral";
            public string LongName => "ActiLumeWirelessGeneral";
            public string ShortName => "ActiLumeWirelessGeneral";
        }

        public static readonly ActiLumeWirelessModeFeature ActiLumeWirelessMode = new ActiLumeWirelessModeFeature();

        public sealed class ActiLumeWirelessModeFeature : IFeatures
        {
            public string FeatureId => "ActiLumeWirelessMode";
            public string LongName => "ActiLumeWirelessMode";
            public string ShortName => "ActiLumeWirelessMode";
        }

        public static readonly ActiveCoolingFeature ActiveCooling = new ActiveCoolingFeature();

        public sealed class ActiveCoolingFeature : IFeatures
        {
            public string FeatureId => "ActiveCooling";
            public string LongName => "ActiveCooling";
            public string ShortName => "ActiveCooling";
        }

        public static readonly AloFeature Alo = new AloFeature();

        public sealed class AloFeature : IFeatures
        {
            public string FeatureId => "Alo";
            public string LongName => "Alo";
            public string ShortName => "Alo";
        }

        public static readonly AloMinFeature AloMin = new AloMinFeature();

        public sealed class AloMinFeature : IFeatures
        {
            public string FeatureId => "AloMin";
            public string LongName => "AloMin";
            public string ShortName => "AloMin";
        }

        public static readonly AmpDimFeature AmpDim = new AmpDimFeature();

        public sealed class AmpDimFeature : IFeatures
        {
            public string FeatureId => "AmpDim";
            public string LongName => "AmpDim";
            public string ShortName => "AmpDim";
        }

        public static readonly AmpDimLedFeature AmpDimLed = new AmpDimLedFeature();

        public sealed class AmpDimLedFeature : IFeatures
        {
            public string FeatureId => "AmpDimLed";
            public string LongName => "AmpDimLed";
            public string ShortName => "AmpDimLed";
        }

        public static readonly AocFeature Aoc = new AocFeature();

        public sealed class AocFeature : IFeatures
        {
            public string Enabled => "Enabled";
            public string FeatureId => "Aoc";
            public string LongName => "Aoc";
            public string ShortName => "Aoc";
            public string Value => "Value";
        }

        public static readonly AocMultiChannelFeature AocMultiChannel = new AocMultiChannelFeature();

        public sealed class AocMultiChannelFeature : IFeatures
        {
            public string FeatureId => "AocMultiChannel";
            public string LongName => "AocMultiChannel";
            public string ShortName => "AocMultiChannel";
        }

        public static readonly AuxPowerSupplyFeature AuxPowerSupply = new AuxPowerSupplyFeature();

        public sealed class AuxPowerSupplyFeature : IFeatures
        {
            public string FeatureId => "AuxPowerSupply";
            public string LongName => "AuxPowerSupply";
            public string ShortName => "AuxPowerSupply";
        }

        public static readonly BurnInFeature BurnIn = new BurnInFeature();

        public sealed class BurnInFeature : IFeatures
        {
            public string FeatureId => "BurnIn";
            public string LongName => "BurnIn";
            public string ShortName => "BurnIn";
        }

        public static readonly CctFeature Cct = new CctFeature();

        public sealed class CctFeature : IFeatures
        {
            public string FeatureId => "Cct";
            public string LongName => "Cct";
            public string ShortName => "Cct";
        }

        public static readonly CctMultiChannelFeature CctMultiChannel = new CctMultiChannelFeature();

        public sealed class CctMultiChannelFeature : IFeatures
        {
            public string FeatureId => "CctMultiChannel";
            public string LongName => "CctMultiChannel";
            public string ShortName => "CctMultiChannel";
        }

        public static readonly CloFeature Clo = new CloFeature();

        public sealed class CloFeature : IFeatures
        {
            public string FeatureId => "Clo";
            public string LongName => "Clo";
            public string ShortName => "Clo";
        }

        public static readonly CloHidFeature CloHid = new CloHidFeature();

        public sealed class CloHidFeature : IFeatures
        {
            public string FeatureId => "CloHid";
            public string LongName => "CloHid";
            public string ShortName => "CloHid";
        }

        public static readonly CloLiteFeature CloLite = new CloLiteFeature();

        public sealed class CloLiteFeature : IFeatures
        {
            public string FeatureId => "CloLite";
            public string LongName => "CloLite";
            public string ShortName => "CloLite";
        }

        public static readonly CloMultiChannelFeature CloMultiChannel = new CloMultiChannelFeature();

        public sealed class CloMultiChannelFeature : IFeatures
        {
            public string FeatureId => "CloMultiChannel";
            public string LongName => "CloMultiChannel";
            public string ShortName => "CloMultiChannel";
        }

        public static readonly CodedLightFeature CodedLight = new CodedLightFeature();

        public sealed class CodedLightFeature : IFeatures
        {
            public string FeatureId => "CodedLight";
            public string LongName => "CodedLight";
            public string ShortName => "CodedLight";
        }

        public static readonly CodedLightInjectorFeature CodedLightInjector = new CodedLightInjectorFeature();

        public sealed class CodedLightInjectorFeature : IFeatures
        {
            public string FeatureId => "CodedLightInjector";
            public string LongName => "CodedLightInjector";
            public string ShortName => "CodedLightInjector";
        }

        public static readonly CodedLightPwmFeature CodedLightPwm = new CodedLightPwmFeature();

        public sealed class CodedLightPwmFeature : IFeatures
        {
            public string FeatureId => "CodedLightPwm";
            public string LongName => "CodedLightPwm";
            public string ShortName => "CodedLightPwm";
        }

        public static readonly CodedLightRandomizeFeature CodedLightRandomize = new CodedLightRandomizeFeature();

        public sealed class CodedLightRandomizeFeature : IFeatures
        {
            public string FeatureId => "CodedLightRandomize";
            public string LongName => "CodedLightRandomize";
            public string ShortName => "CodedLightRandomize";
        }

        public static readonly CodedMainsFeature CodedMains = new CodedMainsFeature();

        public sealed class CodedMainsFeature : IFeatures
        {
            public string FeatureId => "CodedMains";
            public string LongName => "CodedMains";
            public string ShortName => "CodedMains";
        }

        public static readonly CodedMainsReceiverFeature CodedMainsReceiver = new CodedMainsReceiverFeature();

        public sealed class CodedMainsReceiverFeature : IFeatures
        {
            public string FeatureId => "CodedMainsReceiver";
            public string LongName => "CodedMainsReceiver";
            public string ShortName => "CodedMainsReceiver";
        }

        public static readonly ComBoxFeature ComBox = new ComBoxFeature();

        public sealed class ComBoxFeature : IFeatures
        {
            public string FeatureId => "ComBox";
            public string LongName => "ComBox";
            public string ShortName => "ComBox";
        }

        public static readonly ComBoxReadOnlyFeature ComBoxReadOnly = new ComBoxReadOnlyFeature();

        public sealed class ComBoxReadOnlyFeature : IFeatures
        {
            public string FeatureId => "ComBoxReadOnly";
            public string LongName => "ComBoxReadOnly";
            public string ShortName => "ComBoxReadOnly";
        }

        public static readonly ControlsInterfaceSelectionFeature ControlsInterfaceSelection = new ControlsInterfaceSelectionFeature();

        public sealed class ControlsInterfaceSelectionFeature : IFeatures
        {
            public string FeatureId => "ControlsInterfaceSelection";
            public string LongName => "ControlsInterfaceSelection";
            public string SelectedInterface => "SelectedInterface";
            public string ShortName => "ControlsInterfaceSelection";
        }

        public static readonly CorridorModeFeature CorridorMode = new CorridorModeFeature();

        public sealed class CorridorModeFeature : IFeatures
        {
            public string FeatureId => "CorridorMode";
            public string LongName => "CorridorMode";
            public string ShortName => "CorridorMode";
        }

        public static readonly Dali102Feature Dali102 = new Dali102Feature();

        public sealed class Dali102Feature : IFeatures
        {
            public string FeatureId => "Dali102";
            public string LongName => "Dali102";
            public string ShortName => "Dali102";
        }

        public static readonly Dali202Feature Dali202 = new Dali202Feature();

        public sealed class Dali202Feature : IFeatures
        {
            public string FeatureId => "Dali202";
            public string LongName => "Dali202";
            public string ShortName => "Dali202";
        }

        public static readonly DaliMasterDeviceFeature DaliMasterDevice = new DaliMasterDeviceFeature();

        public sealed class DaliMasterDeviceFeature : IFeatures
        {
            public string FeatureId => "DaliMasterDevice";
            public string LongName => "DaliMasterDevice";
            public string ShortName => "DaliMasterDevice";
        }

        public static readonly DaliPowerSupplyFeature DaliPowerSupply = new DaliPowerSupplyFeature();

        public sealed class DaliPowerSupplyFeature : IFeatures
        {
            public string FeatureId => "DaliPowerSupply";
            public string LongName => "DaliPowerSupply";
            public string ShortName => "DaliPowerSupply";
        }

        public static readonly DeviceInfoFeature DeviceInfo = new DeviceInfoFeature();

        public sealed class DeviceInfoFeature : IFeatures
        {
            public string FeatureId => "DeviceInfo";
            public string LongName => "DeviceInfo";
            public string ShortName => "DeviceInfo";
        }

        public static readonly DiagnosticsFeature Diagnostics = new DiagnosticsFeature();

        public sealed class DiagnosticsFeature : IFeatures
        {
            public string FeatureId => "Diagnostics";
            public string LongName => "Diagnostics";
            public string ShortName => "Diagnostics";
        }

        public static readonly DiagnosticsEmergencyFeature DiagnosticsEmergency = new DiagnosticsEmergencyFeature();

        public sealed class DiagnosticsEmergencyFeature : IFeatures
        {
            public string FeatureId => "DiagnosticsEmergency";
            public string LongName => "DiagnosticsEmergency";
            public string ShortName => "DiagnosticsEmergency";
        }

        public static readonly DiagnosticsLedFeature DiagnosticsLed = new DiagnosticsLedFeature();

        public sealed class DiagnosticsLedFeature : IFeatures
        {
            public string FeatureId => "DiagnosticsLed";
            public string LongName => "DiagnosticsLed";
            public string ShortName => "DiagnosticsLed";
        }

        public static readonly DiagnosticsLedSubset1Feature DiagnosticsLedSubset1 = new DiagnosticsLedSubset1Feature();

        public sealed class DiagnosticsLedSubset1Feature : IFeatures
        {
            public string FeatureId => "DiagnosticsLedSubset1";
            public string LongName => "DiagnosticsLedSubset1";
            public string ShortName => "DiagnosticsLedSubset1";
        }

        public static readonly DiagnosticsLedSubset2Feature DiagnosticsLedSubset2 = new DiagnosticsLedSubset2Feature();

        public sealed class DiagnosticsLedSubset2Feature : IFeatures
        {
            public string FeatureId => "DiagnosticsLedSubset2";
            public string LongName => "DiagnosticsLedSubset2";
            public string ShortName => "DiagnosticsLedSubset2";
        }

        public static readonly DiagnosticsLedSubset3Feature DiagnosticsLedSubset3 = new DiagnosticsLedSubset3Feature();

        public sealed class DiagnosticsLedSubset3Feature : IFeatures
        {
            public string FeatureId => "DiagnosticsLedSubset3";
            public string LongName => "DiagnosticsLedSubset3";
            public string ShortName => "DiagnosticsLedSubset3";
        }

        public static readonly DiagnosticsLedSubset4Feature DiagnosticsLedSubset4 = new DiagnosticsLedSubset4Feature();

        public sealed class DiagnosticsLedSubset4Feature : IFeatures
        {
            public string FeatureId => "DiagnosticsLedSubset4";
            public string LongName => "DiagnosticsLedSubset4";
            public string ShortName => "DiagnosticsLedSubset4";
        }

        public static readonly DiagnosticsMotorControllerFeature DiagnosticsMotorController = new DiagnosticsMotorControllerFeature();

        public sealed class DiagnosticsMotorControllerFeature : IFeatures
        {
            public string FeatureId => "DiagnosticsMotorController";
            public string LongName => "DiagnosticsMotorController";
            public string ShortName => "DiagnosticsMotorController";
        }

        public static readonly DloDlsFeature DloDls = new DloDlsFeature();

        public sealed class DloDlsFeature : IFeatures
        {
            public string FeatureId => "DloDls";
            public string LongName => "DloDls";
            public string ShortName => "DloDls";
        }

        public static readonly DriverAddressingFeature DriverAddressing = new DriverAddressingFeature();

        public sealed class DriverAddressingFeature : IFeatures
        {
            public string FeatureId => "DriverAddressing";
            public string LongName => "DriverAddressing";
            public string ShortName => "DriverAddressing";
        }

        public static readonly DriverTemperatureProtectionFeature DriverTemperatureProtection = new DriverTemperatureProtectionFeature();

        public sealed class DriverTemperatureProtectionFeature : IFeatures
        {
            public string FeatureId => "DriverTemperatureProtection";
            public string LongName => "DriverTemperatureProtection";
            public string ShortName => "DriverTemperatureProtection";
        }

        public static readonly DwellTimeFeature DwellTime = new DwellTimeFeature();

        public sealed class DwellTimeFeature : IFeatures
        {
            public string FeatureId => "DwellTime";
            public string LongName => "DwellTime";
            public string ShortName => "DwellTime";
        }

        public static readonly DynadimFeature Dynadim = new DynadimFeature();

        public sealed class DynadimFeature : IFeatures
        {
            public string FeatureId => "Dynadim";
            public string LongName => "Dynadim";
            public string Override => "Override";
            public string ShortName => "Dynadim";
        }

        public static readonly DynadimLedFeature DynadimLed = new DynadimLedFeature();

        public sealed class DynadimLedFeature : IFeatures
        {
            public string FeatureId => "DynadimLed";
            public string LongName => "DynadimLed";
            public string ShortName => "DynadimLed";
        }

        public static readonly DynadimmerOverrideFeature DynadimmerOverride = new DynadimmerOverrideFeature();

        public sealed class DynadimmerOverrideFeature : IFeatures
        {
            public string FeatureId => "DynadimmerOverride";
            public string LongName => "DynadimmerOverride";
            public string ShortName => "DynadimmerOverride";
        }

        public static readonly EcoFactoryLinkFeature EcoFactoryLink = new EcoFactoryLinkFeature();

        public sealed class EcoFactoryLinkFeature : IFeatures
        {
            public string FeatureId => "EcoFactoryLink";
            public string LongName => "EcoFactoryLink";
            public string Luminaire => "Luminaire";
            public string LuminaireVersion => "LuminaireVersion";
            public string ShortName => "EcoFactoryLink";
        }

        public static readonly EmergencyFeature Emergency = new EmergencyFeature();

        public sealed class EmergencyFeature : IFeatures
        {
            public string FeatureId => "Emergency";
            public string LongName => "Emergency";
            public string ShortName => "Emergency";
        }

        public static readonly EnergyMeterFeature EnergyMeter = new EnergyMeterFeature();

        public sealed class EnergyMeterFeature : IFeatures
        {
            public string ActiveEnergy => "ActiveEnergy";
            public string ActiveEnergyLoadside => "ActiveEnergyLoadside";
            public string ActiveEnergyLoadsideResettable => "ActiveEnergyLoadsideResettable";
            public string ActiveEnergyResettable => "ActiveEnergyResettable";
            public string ActivePower => "ActivePower";
            public string ActivePowerLoadside => "ActivePowerLoadside";
            public string ActualPowerConsumption => "ActualPowerConsumption";
            public string ApparentEnergy => "ApparentEnergy";
            public string ApparentEnergyResettable => "ApparentEnergyResettable";
            public string ApparentPower => "ApparentPower";
            public string EnergyConsumed => "EnergyConsumed";
            public string EnergyConsumedTotal => "EnergyConsumedTotal";
            public string FeatureId => "EnergyMeter";
            public string LongName => "EnergyMeter";
            public string ResetEnabled => "ResetEnabled";
            public string ShortName => "EnergyMeter";
            public string UnitForEnergy => "UnitForEnergy";
            public string UnitForEnergyResettable => "UnitForEnergyResettable";
            public string UnitForPower => "UnitForPower";
            public string UnitOfEnergyConsumed => "UnitOfEnergyConsumed";
            public string UnitOfEnergyConsumedTotal => "UnitOfEnergyConsumedTotal";
            public string Values => "Values";
        }

        public static readonly EolFeature Eol = new EolFeature();

        public sealed class EolFeature : IFeatures
        {
            public string FeatureId => "Eol";
            public string LongName => "Eol";
            public string ShortName => "Eol";
        }

        public static readonly FccFeature Fcc = new FccFeature();

        public sealed class FccFeature : IFeatures
        {
            public string FeatureId => "Fcc";
            public string LongName => "Fcc";
            public string ShortName => "Fcc";
        }

        public static readonly FieldTaskTuningFeature FieldTaskTuning = new FieldTaskTuningFeature();

        public sealed class FieldTaskTuningFeature : IFeatures
        {
            public string FeatureId => "FieldTaskTuning";
            public string LongName => "FieldTaskTuning";
            public string ShortName => "FieldTaskTuning";
        }

        public static readonly FttOsdhFeature FttOsdh = new FttOsdhFeature();

        public sealed class FttOsdhFeature : IFeatures
        {
            public string FeatureId => "FttOsdh";
            public string LongName => "FttOsdh";
            public string ShortName => "FttOsdh";
        }

        public static readonly GenericLampSelectionFeature GenericLampSelection = new GenericLampSelectionFeature();

        public sealed class GenericLampSelectionFeature : IFeatures
        {
            public string FeatureId => "GenericLampSelection";
            public string LongName => "GenericLampSelection";
            public string ShortName => "GenericLampSelection";
        }

        public static readonly InterfaceSelectionFeature InterfaceSelection = new InterfaceSelectionFeature();

        public sealed class InterfaceSelectionFeature : IFeatures
        {
            public string FeatureId => "InterfaceSelection";
            public string LongName => "InterfaceSelection";
            public string ShortName => "InterfaceSelection";
        }

        public static readonly LampSelectionFeature LampSelection = new LampSelectionFeature();

        public sealed class LampSelectionFeature : IFeatures
        {
            public string FeatureId => "LampSelection";
            public string LongName => "LampSelection";
            public string ShortName => "LampSelection";
        }

        public static readonly Lcu2070Feature Lcu2070 = new Lcu2070Feature();

        public sealed class Lcu2070Feature : IFeatures
        {
            public string FeatureId => "Lcu2070";
            public string LongName => "Lcu2070";
            public string ShortName => "Lcu2070";
        }

        public static readonly Lcu2071Feature Lcu2071 = new Lcu2071Feature();

        public sealed class Lcu2071Feature : IFeatures
        {
            public string FeatureId => "Lcu2071";
            public string LongName => "Lcu2071";
            public string ShortName => "Lcu2071";
        }

        public static readonly LineSwitchFeature LineSwitch = new LineSwitchFeature();

        public sealed class LineSwitchFeature : IFeatures
        {
            public string FeatureId => "LineSwitch";
            public string LongName => "LineSwitch";
            public string ShortName => "LineSwitch";
        }

        public static readonly LptFeature Lpt = new LptFeature();

        public sealed class LptFeature : IFeatures
        {
            public string FeatureId => "Lpt";
            public string LongName => "Lpt";
            public string ShortName => "Lpt";
        }

        public static readonly LsiFeature Lsi = new LsiFeature();

        public sealed class LsiFeature : IFeatures
        {
            public string FeatureId => "Lsi";
            public string LongName => "Lsi";
            public string ShortName => "Lsi";
        }

        public static readonly LumenSelectionFeature LumenSelection = new LumenSelectionFeature();

        public sealed class LumenSelectionFeature : IFeatures
        {
            public string FeatureId => "LumenSelection";
            public string LongName => "LumenSelection";
            public string ShortName => "LumenSelection";
        }

        public static readonly LumiStepFeature LumiStep = new LumiStepFeature();

        public sealed class LumiStepFeature : IFeatures
        {
            public string FeatureId => "LumiStep";
            public string LongName => "LumiStep";
            public string ShortName => "LumiStep";
        }

        public static readonly MinDimLevelFeature MinDimLevel = new MinDimLevelFeature();

        public sealed class MinDimLevelFeature : IFeatures
        {
            public string FeatureId => "MinDimLevel";
            public string LongName => "MinDimLevel";
            public string ShortName => "MinDimLevel";
        }

        public static readonly MinDimLevelOneToTenVoltFeature MinDimLevelOneToTenVolt = new MinDimLevelOneToTenVoltFeature();

        public sealed class MinDimLevelOneToTenVoltFeature : IFeatures
        {
            public string Enabled => "Enabled";
            public string EnabledDimToOff => "EnabledDimToOff";
            public string FeatureId => "MinDimLevelOneToTenVolt";
            public string LongName => "MinDimLevelOneToTenVolt";
            public string MinDimLevel => "MinDimLevel";
            public string ShortName => "MinDimLevelOneToTenVolt";
        }

        public static readonly MotorControlFeature MotorControl = new MotorControlFeature();

        public sealed class MotorControlFeature : IFeatures
        {
            public string FeatureId => "MotorControl";
            public string LongName => "MotorControl";
            public string ShortName => "MotorControl";
        }

        public static readonly MtpIndoorFeature MtpIndoor = new MtpIndoorFeature();

        public sealed class MtpIndoorFeature : IFeatures
        {
            public string FeatureId => "MtpIndoor";
            public string LongName => "MtpIndoor";
            public string ShortName => "MtpIndoor";
            public string Values => "Values";
        }

        public static readonly MtpLiteFeature MtpLite = new MtpLiteFeature();

        public sealed class MtpLiteFeature : IFeatures
        {
            public string FeatureId => "MtpLite";
            public string LongName => "MtpLite";
            public string ShortName => "MtpLite";
        }

        public static readonly MtpOutdoorFeature MtpOutdoor = new MtpOutdoorFeature();

        public sealed class MtpOutdoorFeature : IFeatures
        {
            public string FeatureId => "MtpOutdoor";
            public string LongName => "MtpOutdoor";
            public string ShortName => "MtpOutdoor";
        }

        public static readonly NtcOnLedSetFeature NtcOnLedSet = new NtcOnLedSetFeature();

        public sealed class NtcOnLedSetFeature : IFeatures
        {
            public string FeatureId => "NtcOnLedSet";
            public string LongName => "NtcOnLedSet";
            public string ShortName => "NtcOnLedSet";
        }

        public static readonly OccupancyDaylightFeature OccupancyDaylight = new OccupancyDaylightFeature();

        public sealed class OccupancyDaylightFeature : IFeatures
        {
            public string FeatureId => "OccupancyDaylight";
            public string LongName => "OccupancyDaylight";
            public string ShortName => "OccupancyDaylight";
        }

        public static readonly OemTraceabilityFeature OemTraceability = new OemTraceabilityFeature();

        public sealed class OemTraceabilityFeature : IFeatures
        {
            public string FeatureId => "OemTraceability";
            public string LongName => "OemTraceability";
            public string ShortName => "OemTraceability";
        }

        public static readonly OsGlbFeature OsGlb = new OsGlbFeature();

        public sealed class OsGlbFeature : IFeatures
        {
            public string FeatureId => "OsGlb";
            public string LongName => "OsGlb";
            public string ShortName => "OsGlb";
        }

        public static readonly OwpFeature Owp = new OwpFeature();

        public sealed class OwpFeature : IFeatures
        {
            public string EnabledFeatures => "EnabledFeatures";
            public string FeatureId => "Owp";
            public string LongName => "Owp";
            public string ShortName => "Owp";
        }

        public static readonly PowerBoxFeature PowerBox = new PowerBoxFeature();

        public sealed class PowerBoxFeature : IFeatures
        {
            public string FeatureId => "PowerBox";
            public string LongName => "PowerBox";
            public string ShortName => "PowerBox";
        }

        public static readonly QuickLampStartFeature QuickLampStart = new QuickLampStartFeature();

        public sealed class QuickLampStartFeature : IFeatures
        {
            public string FeatureId => "QuickLampStart";
            public string LongName => "QuickLampStart";
            public string ShortName => "QuickLampStart";
        }

        public static readonly ResetModulesValuesCommandFeature ResetModulesValuesCommand = new ResetModulesValuesCommandFeature();

        public sealed class ResetModulesValuesCommandFeature : IFeatures
        {
            public string FeatureId => "ResetModulesValuesCommand";
            public string LongName => "ResetModulesValuesCommand";
            public string ShortName => "ResetModulesValuesCommand";
        }

        public static readonly SelfContainedEmergencyFeature SelfContainedEmergency = new SelfContainedEmergencyFeature();

        public sealed class SelfContainedEmergencyFeature : IFeatures
        {
            public string FeatureId => "SelfContainedEmergency";
            public string LongName => "SelfContainedEmergency";
            public string ShortName => "SelfContainedEmergency";
        }

        public static readonly SrBridgeLoadSpecificationFeature SrBridgeLoadSpecification = new SrBridgeLoadSpecificationFeature();

        public sealed class SrBridgeLoadSpecificationFeature : IFeatures
        {
            public string FeatureId => "SrBridgeLoadSpecification";
            public string LongName => "SrBridgeLoadSpecification";
            public string ShortName => "SrBridgeLoadSpecification";
        }

        public static readonly SrBridgeRelaySwitchedOutputFeature SrBridgeRelaySwitchedOutput = new SrBridgeRelaySwitchedOutputFeature();

        public sealed class SrBridgeRelaySwitchedOutputFeature : IFeatures
        {
            public string FeatureId => "SrBridgeRelaySwitchedOutput";
            public string LongName => "SrBridgeRelaySwitchedOutput";
            public string ShortName => "SrBridgeRelaySwitchedOutput";
        }

        public static readonly SrBridgeZtvOutputFeature SrBridgeZtvOutput = new SrBridgeZtvOutputFeature();

        public sealed class SrBridgeZtvOutputFeature : IFeatures
        {
            public string FeatureId => "SrBridgeZtvOutput";
            public string LongName => "SrBridgeZtvOutput";
            public string ShortName => "SrBridgeZtvOutput";
        }

        public static readonly SrPowerSupplyFeature SrPowerSupply = new SrPowerSupplyFeature();

        public sealed class SrPowerSupplyFeature : IFeatures
        {
            public string FeatureId => "SrPowerSupply";
            public string LongName => "SrPowerSupply";
            public string ShortName => "SrPowerSupply";
        }

        public static readonly StartUpFadeTimeFeature StartUpFadeTime = new StartUpFadeTimeFeature();

        public sealed class StartUpFadeTimeFeature : IFeatures
        {
            public string FeatureId => "StartUpFadeTime";
            public string LongName => "StartUpFadeTime";
            public string ShortName => "StartUpFadeTime";
        }

        public static readonly StepDimmingFeature StepDimming = new StepDimmingFeature();

        public sealed class StepDimmingFeature : IFeatures
        {
            public string FeatureId => "StepDimming";
            public string LongName => "StepDimming";
            public string ShortName => "StepDimming";
        }

        public static readonly TouchAndDimFeature TouchAndDim = new TouchAndDimFeature();

        public sealed class TouchAndDimFeature : IFeatures
        {
            public string FeatureId => "TouchAndDim";
            public string LongName => "TouchAndDim";
            public string ShortName => "TouchAndDim";
        }

        public static readonly TunableWhiteFeature TunableWhite = new TunableWhiteFeature();

        public sealed class TunableWhiteFeature : IFeatures
        {
            public string FeatureId => "TunableWhite";
            public string LongName => "TunableWhite";
            public string ShortName => "TunableWhite";
        }

        public static readonly WorkingHoursFeature WorkingHours = new WorkingHoursFeature();

        public sealed class WorkingHoursFeature : IFeatures
        {
            public string FeatureId => "WorkingHours";
            public string LongName => "WorkingHours";
            public string ShortName => "WorkingHours";
        }

        /// <summary>
        /// The short name of the feature with this id, or the id itself when no feature has it.
        /// </summary>
        public static string GetShortNameByFeatureId(string featureId)
        {
            foreach (FieldInfo field in typeof(FeatureSet).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (field.GetValue(null) is IFeatures feature && feature.FeatureId == featureId)
                {
                    return feature.ShortName;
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
