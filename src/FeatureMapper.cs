/// <summary>
/// Translates a feature identifier string into the matching PrivilegeFeature value, or null when
/// nothing matches. ResolveFeature compares the input against the FeatureId of each entry in
/// Utility.FeatureSet in a fixed sequence and returns at the first one that is equal. The class
/// holds no state, so calls need no setup and can come in any order. Most identifiers map
/// one-to-one, but several pairs and one triple collapse onto a shared PrivilegeFeature, so a
/// result cannot be turned back into a single identifier.
/// </summary>
internal static class FeatureMapper
{
	/// <summary>
	/// The comparison uses string ==, which is ordinal and case-sensitive, so an identifier that
	/// differs only in letter case or surrounding whitespace falls through every check and yields
	/// null. A null featureName compares equal only to a FeatureId that is itself null. No
	/// exception is thrown for unknown input, so callers must treat a null result as an
	/// unrecognised feature.
	/// </summary>
	internal static PrivilegeFeature? ResolveFeature(string featureName)
	{
		// Checks run top to bottom and the first equal FeatureId wins. If two FeatureSet entries
		// ever held identical text, only the earlier branch could be reached. Before adding an
		// entry, check that its identifier is not already used elsewhere in this chain.
		if (featureName == Utility.FeatureSet.ActiLumeGeneral.FeatureId)
		{
			return PrivilegeFeature.ACTILUME_GENERAL;
		}
		if (featureName == Utility.FeatureSet.ActiLumeMode.FeatureId)
		{
			return PrivilegeFeature.ACTILUME_MODE;
		}
		if (featureName == Utility.FeatureSet.ActiLumeScene.FeatureId)
		{
			return PrivilegeFeature.ACTILUME_SCENE;
		}
		if (featureName == Utility.FeatureSet.ActiLumeWirelessGeneral.FeatureId)
		{
			return PrivilegeFeature.ACTILUME_WIRELESS_GENERAL;
		}
		if (featureName == Utility.FeatureSet.ActiLumeWirelessMode.FeatureId)
		{
			return PrivilegeFeature.ACTILUME_WIRELESS_MODE;
		}
		if (featureName == Utility.FeatureSet.ActiLumeWiredGeneral.FeatureId)
		{
			return PrivilegeFeature.ACTILUME_WIRED_GENERAL;
		}
		if (featureName == Utility.FeatureSet.ActiLumeWiredMode.FeatureId)
		{
			return PrivilegeFeature.ACTILUME_WIRED_MODE;
		}
		if (featureName == Utility.FeatureSet.ActiLumeWiredScene.FeatureId)
		{
			return PrivilegeFeature.ACTILUME_WIRED_SCENE;
		}
		if (featureName == Utility.FeatureSet.ActiveCooling.FeatureId)
		{
			return PrivilegeFeature.ACTIVE_COOLING;
		}
		// Matching compares whole strings, not prefixes. Placing Alo ahead of AloMin therefore
		// lets it catch AloMin's identifier only if the two identifiers are exactly equal.
		if (featureName == Utility.FeatureSet.Alo.FeatureId)
		{
			return PrivilegeFeature.ALO;
		}
		if (featureName == Utility.FeatureSet.Aoc.FeatureId)
		{
			return PrivilegeFeature.AOC;
		}
		if (featureName == Utility.FeatureSet.AocMultiChannel.FeatureId)
		{
			return PrivilegeFeature.AOC_MULTI_CHANNEL;
		}
		if (featureName == Utility.FeatureSet.AloMin.FeatureId)
		{
			return PrivilegeFeature.ALO_MIN;
		}
		// Two identifiers fold into AMP_DIM: passing either AmpDim.FeatureId or
		// AmpDimLed.FeatureId returns the same value. Code that receives the result cannot tell
		// which variant was requested.
		if (featureName == Utility.FeatureSet.AmpDim.FeatureId || featureName == Utility.FeatureSet.AmpDimLed.FeatureId)
		{
			return PrivilegeFeature.AMP_DIM;
		}
		if (featureName == Utility.FeatureSet.AuxPowerSupply.FeatureId)
		{
			return PrivilegeFeature.AUX_POWER_SUPPLY;
		}
		if (featureName == Utility.FeatureSet.BurnIn.FeatureId)
		{
			return PrivilegeFeature.BURN_IN;
		}
		if (featureName == Utility.FeatureSet.Cct.FeatureId)
		{
			return PrivilegeFeature.CCT;
		}
		if (featureName == Utility.FeatureSet.CctMultiChannel.FeatureId)
		{
			return PrivilegeFeature.CCT_MULTI_CHANNEL;
		}
		// Clo and CloHid share CLO, while CloMultiChannel and CloLite below keep distinct values.
		// A new Clo variant has to be placed deliberately in one of these groups.
		if (featureName == Utility.FeatureSet.Clo.FeatureId || featureName == Utility.FeatureSet.CloHid.FeatureId)
		{
			return PrivilegeFeature.CLO;
		}
		if (featureName == Utility.FeatureSet.CloMultiChannel.FeatureId)
		{
			return PrivilegeFeature.CLO_MULTI_CHANNEL;
		}
		if (featureName == Utility.FeatureSet.CloLite.FeatureId)
		{
			return PrivilegeFeature.CLO_LITE;
		}
		if (featureName == Utility.FeatureSet.CodedLight.FeatureId)
		{
			return PrivilegeFeature.CODED_LIGHT;
		}
		if (featureName == Utility.FeatureSet.CodedLightInjector.FeatureId)
		{
			return PrivilegeFeature.CODED_LIGHT_INJECTOR;
		}
		if (featureName == Utility.FeatureSet.CodedLightPwm.FeatureId)
		{
			return PrivilegeFeature.CODED_LIGHT_PWM;
		}
		if (featureName == Utility.FeatureSet.CodedLightRandomize.FeatureId)
		{
			return PrivilegeFeature.CODED_LIGHT_RANDOMIZE;
		}
		if (featureName == Utility.FeatureSet.CodedMains.FeatureId)
		{
			return PrivilegeFeature.CODED_MAINS;
		}
		if (featureName == Utility.FeatureSet.CodedMainsReceiver.FeatureId)
		{
			return PrivilegeFeature.CODED_MAINS_RECEIVER;
		}
		// ComBox and ComBoxReadOnly stay apart, each returning its own value, unlike the merged
		// pairs elsewhere in this method.
		if (featureName == Utility.FeatureSet.ComBox.FeatureId)
		{
			return PrivilegeFeature.COMBOX;
		}
		if (featureName == Utility.FeatureSet.ComBoxReadOnly.FeatureId)
		{
			return PrivilegeFeature.COMBOX_READ_ONLY;
		}
		if (featureName == Utility.FeatureSet.CorridorMode.FeatureId)
		{
			return PrivilegeFeature.CORRIDOR_MODE;
		}
		if (featureName == Utility.FeatureSet.Dali102.FeatureId)
		{
			return PrivilegeFeature.DALI_102;
		}
		if (featureName == Utility.FeatureSet.Dali202.FeatureId)
		{
			return PrivilegeFeature.DALI_202;
		}
		if (featureName == Utility.FeatureSet.DaliPowerSupply.FeatureId)
		{
			return PrivilegeFeature.DALI_POWERSUPPLY;
		}
		if (featureName == Utility.FeatureSet.DeviceInfo.FeatureId)
		{
			return PrivilegeFeature.DEVICE_INFO;
		}
		if (featureName == Utility.FeatureSet.DiagnosticsEmergency.FeatureId)
		{
			return PrivilegeFeature.DIAGNOSTICS_EMERGENCY;
		}
		// Both the generic Diagnostics identifier and the LED one resolve to DIAGNOSTICS. The
		// emergency and motor-controller diagnostics on either side keep their own values.
		if (featureName == Utility.FeatureSet.DiagnosticsLed.FeatureId || featureName == Utility.FeatureSet.Diagnostics.FeatureId)
		{
			return PrivilegeFeature.DIAGNOSTICS;
		}
		if (featureName == Utility.FeatureSet.DiagnosticsMotorController.FeatureId)
		{
			return PrivilegeFeature.DIAGNOSTICS_MOTOR_CONTROLLER;
		}
		if (featureName == Utility.FeatureSet.DloDls.FeatureId)
		{
			return PrivilegeFeature.DLO_DLS;
		}
		if (featureName == Utility.FeatureSet.DriverAddressing.FeatureId)
		{
			return PrivilegeFeature.DRIVER_ADDRESSING;
		}
		if (featureName == Utility.FeatureSet.DriverTemperatureProtection.FeatureId)
		{
			return PrivilegeFeature.DRIVER_TEMPERATURE_PROTECTION;
		}
		if (featureName == Utility.FeatureSet.DwellTime.FeatureId)
		{
			return PrivilegeFeature.DWELL_TIME;
		}
		// Dynadim and DynadimLed collapse onto DYNADIM, the same way the AmpDim pair does.
		if (featureName == Utility.FeatureSet.Dynadim.FeatureId || featureName == Utility.FeatureSet.DynadimLed.FeatureId)
		{
			return PrivilegeFeature.DYNADIM;
		}
		if (featureName == Utility.FeatureSet.EcoFactoryLink.FeatureId)
		{
			return PrivilegeFeature.ECO_FACTORY_LINK;
		}
		if (featureName == Utility.FeatureSet.Emergency.FeatureId)
		{
			return PrivilegeFeature.EMERGENCY;
		}
		if (featureName == Utility.FeatureSet.EnergyMeter.FeatureId)
		{
			return PrivilegeFeature.ENERGY_METER;
		}
		if (featureName == Utility.FeatureSet.Eol.FeatureId)
		{
			return PrivilegeFeature.EOL;
		}
		if (featureName == Utility.FeatureSet.Fcc.FeatureId)
		{
			return PrivilegeFeature.FCC;
		}
		if (featureName == Utility.FeatureSet.FieldTaskTuning.FeatureId)
		{
			return PrivilegeFeature.FIELD_TASK_TUNING;
		}
		if (featureName == Utility.FeatureSet.FttOsdh.FeatureId)
		{
			return PrivilegeFeature.FTT_OSDH;
		}
		// Here and in the next check, two identifiers share one result. InterfaceSelection or
		// ControlsInterfaceSelection give INTERFACE_SELECTION, and GenericLampSelection or
		// LampSelection give LAMP_SELECTION.
		if (featureName == Utility.FeatureSet.InterfaceSelection.FeatureId || featureName == Utility.FeatureSet.ControlsInterfaceSelection.FeatureId)
		{
			return PrivilegeFeature.INTERFACE_SELECTION;
		}
		if (featureName == Utility.FeatureSet.GenericLampSelection.FeatureId || featureName == Utility.FeatureSet.LampSelection.FeatureId)
		{
			return PrivilegeFeature.LAMP_SELECTION;
		}
		if (featureName == Utility.FeatureSet.Lcu2070.FeatureId)
		{
			return PrivilegeFeature.LCU_2070;
		}
		if (featureName == Utility.FeatureSet.Lcu2071.FeatureId)
		{
			return PrivilegeFeature.LCU_2071;
		}
		if (featureName == Utility.FeatureSet.LineSwitch.FeatureId)
		{
			return PrivilegeFeature.LINE_SWITCH;
		}
		if (featureName == Utility.FeatureSet.Lsi.FeatureId)
		{
			return PrivilegeFeature.LSI;
		}
		if (featureName == Utility.FeatureSet.LumenSelection.FeatureId)
		{
			return PrivilegeFeature.LUMEN_SELECTION;
		}
		if (featureName == Utility.FeatureSet.Lpt.FeatureId)
		{
			return PrivilegeFeature.LPT;
		}
		if (featureName == Utility.FeatureSet.LumiStep.FeatureId)
		{
			return PrivilegeFeature.LUMI_STEP;
		}
		if (featureName == Utility.FeatureSet.MinDimLevel.FeatureId)
		{
			return PrivilegeFeature.MIN_DIM_LEVEL;
		}
		if (featureName == Utility.FeatureSet.MinDimLevelOneToTenVolt.FeatureId)
		{
			return PrivilegeFeature.MIN_DIM_LEVEL_ONE_TO_TEN_VOLT;
		}
		if (featureName == Utility.FeatureSet.MotorControl.FeatureId)
		{
			return PrivilegeFeature.MOTOR_CONTROL;
		}
		// This is the only three-way merge. Indoor, outdoor and lite MTP identifiers all return
		// MTP_INDOOR, so an outdoor identifier comes back as MTP_INDOOR from this method.
		if (featureName == Utility.FeatureSet.MtpIndoor.FeatureId || featureName == Utility.FeatureSet.MtpOutdoor.FeatureId || featureName == Utility.FeatureSet.MtpLite.FeatureId)
		{
			return PrivilegeFeature.MTP_INDOOR;
		}
		if (featureName == Utility.FeatureSet.NtcOnLedSet.FeatureId)
		{
			return PrivilegeFeature.NTC_ON_LED_SET;
		}
		if (featureName == Utility.FeatureSet.OccupancyDaylight.FeatureId)
		{
			return PrivilegeFeature.OCCUPANCY_DAYLIGHT;
		}
		if (featureName == Utility.FeatureSet.OemTraceability.FeatureId)
		{
			return PrivilegeFeature.OEM_TRACEABILITY;
		}
		if (featureName == Utility.FeatureSet.OsGlb.FeatureId)
		{
			return PrivilegeFeature.OSGLB;
		}
		if (featureName == Utility.FeatureSet.Owp.FeatureId)
		{
			return PrivilegeFeature.OWP;
		}
		if (featureName == Utility.FeatureSet.PowerBox.FeatureId)
		{
			return PrivilegeFeature.POWER_BOX;
		}
		if (featureName == Utility.FeatureSet.QuickLampStart.FeatureId)
		{
			return PrivilegeFeature.QUICK_LAMP_START;
		}
		if (featureName == Utility.FeatureSet.ResetModulesValuesCommand.FeatureId)
		{
			return PrivilegeFeature.RESET_MODULES_VALUES_COMMAND;
		}
		if (featureName == Utility.FeatureSet.SrBridgeLoadSpecification.FeatureId)
		{
			return PrivilegeFeature.SR_BRIDGE_LOAD_SPECIFICATION;
		}
		if (featureName == Utility.FeatureSet.SrBridgeRelaySwitchedOutput.FeatureId)
		{
			return PrivilegeFeature.SR_BRIDGE_RELAY_SWITCHED_OUTPUT;
		}
		if (featureName == Utility.FeatureSet.SrBridgeZtvOutput.FeatureId)
		{
			return PrivilegeFeature.SR_BRIDGE_ZTV_OUTPUT;
		}
		if (featureName == Utility.FeatureSet.SrPowerSupply.FeatureId)
		{
			return PrivilegeFeature.SR_POWER_SUPPLY;
		}
		if (featureName == Utility.FeatureSet.StartUpFadeTime.FeatureId)
		{
			return PrivilegeFeature.START_UP_FADE_TIME;
		}
		if (featureName == Utility.FeatureSet.StepDimming.FeatureId)
		{
			return PrivilegeFeature.STEP_DIMMING;
		}
		if (featureName == Utility.FeatureSet.SelfContainedEmergency.FeatureId)
		{
			return PrivilegeFeature.SELF_CONTAINED_EMERGENCY;
		}
		if (featureName == Utility.FeatureSet.TouchAndDim.FeatureId)
		{
			return PrivilegeFeature.TOUCH_AND_DIM;
		}
		if (featureName == Utility.FeatureSet.TunableWhite.FeatureId)
		{
			return PrivilegeFeature.TUNABLE_WHITE;
		}
		if (featureName == Utility.FeatureSet.WorkingHours.FeatureId)
		{
			return PrivilegeFeature.WORKING_HOURS;
		}
		// Reached only when none of the FeatureId checks above matched. The nullable return lets
		// callers skip features that have no privilege mapping instead of failing on them.
		return null;
	}
}
