using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using DeviceLayerInterface;
using DeviceLayerInterface.FeatureProperties;
using FeatureGenerics.DataHandler;
using FeatureActiLume.ViewModelDefaults.DeviceSpecificDefaults;
using FeatureActiLume.ViewModelDefaults.DeviceSpecificDefaults.ActiLumeWiredDefaults;

static class SaveDataMigrations
{
    private const int MIN_SUPPORTED_VERSION = 0;

    private const string LAMP_SELECTION = "LampSelection";
    private const string LAMP_SELECTION_SELECTED_LAMP = "SelectedLamp";
    private const string LAMP_SELECTION_AVAILABLE_LAMPS = "AvailableLamps";
    private const string LAMP_SELECTION_NONE = "None";

    #region MTP

    private const string MTP_V0 = "TemperatureProtectionLEDOutdoor";
    private const string MTP_V1 = "TemperatureProtection";
    private const string MTP_V2_OUTDOOR = "MTPOutdoor";
    private const string MTP_V2_INDOOR = "MTPIndoor";

    private const string MTP_VALUES = "Values";
    private const string MTP_HIGH_TEMP_PERC = "HighTempPerc";
    private const string MTP_DIM_START = "DimStart";
    private const string MTP_DIM_STOP = "DimStop";
    private const string MTP_DIM_SWITCH_OFF = "SwitchOff";
    private const string MTP_BETA = "Beta";
    private const string MTP_R = "R";
    private const string MTP_RESISTANCE = "Resistance";
    private const string MTP_CUSTOM_RESISTANCE = "Custom";
    #endregion

    #region Dynadimmer
    private const string DYNADIM_LED = "DynadimmerLED";
    private const string DYNADIM_LED_SCENES          = "Scenes";
    private const string DYNADIM_LED_SCENE_HOUR_V0   = "SceneHour";
    private const string DYNADIM_LED_SCENE_MINUTE_V0 = "SceneMinute";
    private const string DYNADIM_LED_SCENE_LEVEL_V0  = "SceneLevel";

    private const string DYNADIM_LED_SCENE_HOUR_V1   = "Hour";
    private const string DYNADIM_LED_SCENE_MINUTE_V1 = "Minute";
    private const string DYNADIM_LED_SCENE_LEVEL_V1  = "DimLevel";

    private const string DYNADIM_LED_TIME_BASED = "TimeBased";
    #endregion

    #region Corridor
    private const string CORRIDOR_MODE = "CorridorMode";
    private const string CORRIDOR_MODE_NORMAL_LEVEL = "NormalLevel";
    private const string CORRIDOR_MODE_BACKGROUND_LEVEL = "BackgroundLevel";
    #endregion

    #region Emergency
    private const string EMERGENCY = "Emergency";
    private const string EMERGENCY_IN_ARC_POWER = "EmergencyLevelInArcPower";
    #endregion
    #region End of Lane

    private const string EOL_V2 = "OLI";
    private const string EOL_V3 = "EOL";
    #endregion

    #region ActiLume
    private const string ACTILUME_GENERAL = "ActiLumeGeneral";
    private const string ACTILUME_GENERAL_VALUES = "Values";
    private const string ACTILUME_GENERAL_SEND_HVAC_MESSAGES = "SendHvacMessages";

    private const string ACTILUME_MODE = "ActiLumeMode";

    private const string ACTILUME_SCENE = "ActiLumeScene";

    private const string ACTILUME_WIRELESS_MODE = "ActiLumeMode";
    private const string ACTILUME_WIRED_MODE = "ActiLumeWiredMode";
    private const string ACTILUME_WIRED_GENERAL_VALUES = "GeneralValues";
    private const string ACTILUME_WIRED_GROUP_VALUES = "GroupValues";

    private const string ACTILUME_WIRED_MODE_GRACE_TIMER = "GraceTimer";
    private const string ACTILUME_WIRED_MODE_GRACE_FADING = "GraceFading";
    private const string ACTILUME_WIRED_MODE_RETENTION_TIME = "RetentionTime";

    private const string ACTILUME_WIRED_SCENE = "ActiLumeWiredScene";
    private const string ACTILUME_WIRED_SCCENE_VALUES = "Values";
    #endregion

    #region Interface Selection
    private const string INTERFACE_SELECTION_AVAILABLE_INTERFACES = "AvailableInterfaces";
    private const string INTERFACE_SELECTION_OVERRIDE_INTERFACES = "OverrideInterfaces";
    private const string INTERFACE_SELECTION_LINESWITCH = "Line switch";
    private const string INTERFACE_SELECTION_ONETOTENV = "1-10V";
    #endregion

    #region Day To Night
    private const string DALI_POWER_SUPPLY = "DaliPowerSupply";
    private const string SR_POWER_SUPPLY = "SrPowerSupply";
    #endregion

    private static readonly string[] DYNADIM_OVERRIDE_AFFECTED_DEVICES = new string[] {
        Utility.Globals.LampNames.AzimuthSmallSize,
        Utility.Globals.LampNames.AzimuthMediumSize,
        Utility.Globals.LampNames.AzimuthLargeSize,
    };

    internal static bool RequiresMigration(FeatureGenerics.FileHandler.SaveData data)
    {
        return data.Version >= MIN_SUPPORTED_VERSION && data.Version <= FeatureGenerics.FileHandler.SaveData.SAVE_DATA_VERSION;
    }

    internal static void MigrateSaveData(FeatureGenerics.FileHandler.SaveData data, bool ledOutdoor, IDevice device, List<string> warnings)
    {
        if (data.Version < FeatureGenerics.FileHandler.SaveData.SAVE_DATA_VERSION)
        {
            //NOTE Order does matter, do not edit if you don't know what you are doing!
            #region Novari one off
            NovariOneOff(data);
            #endregion

            #region Rocko one off
            RockoOneOff(data, ledOutdoor, warnings);
            #endregion

            #region Chickie One off
            ChickieOneOff(data);
            #endregion

            #region Feature item defaults one off
            FeatureItemDefaultsOneOff(data);
            #endregion

            #region Mar one off
            MarbearOneOff(data);
            #endregion

            #region Road one off
            RoadrunnerOneOff(data, device.DisplayName, device.Version);
            #endregion

            #region Devil one off
            DevilOneOff(data);
            #endregion

            #region Daylight regulation cutoff one off
            DaylightRegulationCutoffOneOff(data);
            #endregion

            #region Valentine one off
            ValentineOneOff(data, device.DeviceProperties as IPropertiesInterfaceSelection);
            #endregion

            #region Tobin one off
            TobinOneOff(data);
            #endregion
        }

        #region Boysen one off

        BoysenOneOff(data, device);

        #endregion

        #region BobbieNill one off

        BobbieNillOneOff(data, device.DeviceProperties as IPropertiesMtpIndoor);

        #endregion
    }

    #region Novari One Off
    private static void NovariOneOff(FeatureGenerics.FileHandler.SaveData data)
    {
        if (data.Version != MIN_SUPPORTED_VERSION)
            return;

        data.Version = 1;

        foreach (FeatureData feature in data.Features)
        {
            if (feature.FeatureId == MTP_V0)
            {
                feature.FeatureId = MTP_V2_OUTDOOR;
                continue;
            }
            else if (feature.FeatureId != MTP_V1)
            {
                continue;
            }

            FeatureItemData itemData = feature.ItemData[MTP_VALUES];

            DataTable temp = new DataTable(MTP_VALUES);
            temp.Columns.Add(MTP_DIM_START, typeof(int));
            temp.Columns.Add(MTP_DIM_STOP, typeof(int));
            temp.Columns.Add(StringLookup.alp(31829), typeof(int));
            foreach (DataRow row in itemData.FeatureData.Rows)
            {
                int maxTemp = (int)Math.Round((int)row[MTP_HIGH_TEMP_PERC] / ResourceAccess.DoubleAt(1));
                temp.Rows.Add(row[MTP_DIM_START], row[MTP_DIM_SWITCH_OFF], maxTemp);
            }
            itemData.FeatureData = temp;
        }
    }
    #endregion

    #region Rocko
    private static void RockoOneOff(FeatureGenerics.FileHandler.SaveData data, bool outdoor, List<string> warnings)
    {
        if (data.Version != 1)
            return;

        data.Version = 2;

        foreach (FeatureData feature in data.Features)
        {
            if (feature.FeatureId == MTP_V2_OUTDOOR)
            {
                feature.FeatureId = (outdoor) ? MTP_V2_OUTDOOR : MTP_V2_INDOOR;

                if (!outdoor)
                {
                    DataTable dataTable = new DataTable();
                    dataTable.Columns.Add(MTP_DIM_START, typeof(int));
                    dataTable.Columns.Add(MTP_DIM_STOP, typeof(int));
                    dataTable.Columns.Add(MTP_R, typeof(int));
                    dataTable.Columns.Add(MTP_HIGH_TEMP_PERC, typeof(int));

                    int dimStart = default(int);
                    double stopTemp = default(double);
                    double rTemp = default(double);
                    double maxTemp = default(double);

                    int stopResistance = default(int);
                    int rResistance = default(int);
                    int customResistance = default(int);

                    foreach (DataRow row in feature.ItemData[MTP_VALUES].FeatureData.Rows)
                    {
                        dimStart = (int)row[MTP_DIM_START];
                        stopTemp = Convert.ToDouble((int)row[MTP_DIM_STOP]);
                        rTemp = Convert.ToDouble((int)row[MTP_R]);
                        maxTemp = Convert.ToDouble((int)row[MTP_HIGH_TEMP_PERC]);
                        stopResistance = Utility.Calculation.TemperatureToResistance(stopTemp, ResourceAccess.IntAt(103), ResourceAccess.IntAt(104), 0);
                        rResistance = Utility.Calculation.TemperatureToResistance(rTemp, ResourceAccess.IntAt(103), ResourceAccess.IntAt(104), 0);
                        customResistance = Utility.Calculation.TemperatureToResistance(maxTemp, ResourceAccess.IntAt(103), ResourceAccess.IntAt(104), 0);

                        dataTable.Rows.Add(dimStart, stopResistance, rResistance, customResistance);
                    }

                    feature.ItemData[MTP_VALUES].FeatureData = dataTable;
                    warnings.Add(FeaturesHandler.FileHandler.StringsFileHandler.LocalizedTextTwo);
                }
            }

            if (feature.FeatureId == MTP_V2_INDOOR)
            {
                DataTable dataTable = new DataTable();
                dataTable.Columns.Add(MTP_DIM_START, typeof(int));
                dataTable.Columns.Add(MTP_DIM_STOP, typeof(int));
                dataTable.Columns.Add(MTP_R, typeof(int));
                dataTable.Columns.Add(MTP_HIGH_TEMP_PERC, typeof(int));
                dataTable.Columns.Add(MTP_BETA, typeof(int));
                dataTable.Columns.Add(MTP_RESISTANCE, typeof(int));

                foreach (DataRow row in feature.ItemData[MTP_VALUES].FeatureData.Rows)
                {
                    dataTable.Rows.Add((int)row[MTP_DIM_START], (int)row[MTP_DIM_STOP], (int)row[MTP_R], (int)row[MTP_HIGH_TEMP_PERC], ResourceAccess.IntAt(103), ResourceAccess.IntAt(104));
                }

                feature.ItemData[MTP_VALUES].FeatureData = dataTable;
            }
            else if (feature.FeatureId == DYNADIM_LED)
            {
                if (feature.ItemData.ContainsKey(DYNADIM_LED_TIME_BASED))
                    continue;

                DataTable dataTable = new DataTable(DYNADIM_LED_TIME_BASED);
                FeatureItemData itemData = new FeatureItemData()
                {
                    ItemName = DYNADIM_LED_TIME_BASED,
                    FeatureData = dataTable
                };

                dataTable.Columns.Add(DYNADIM_LED_TIME_BASED, typeof(bool));
                dataTable.Rows.Add(false);

                feature.ItemData.Add(DYNADIM_LED_TIME_BASED, itemData);
            }
            else if (feature.FeatureId == CORRIDOR_MODE)
            {
                DataTable normalLevel = feature.ItemData[CORRIDOR_MODE_NORMAL_LEVEL].FeatureData;
                if(normalLevel.Rows.Count == 0)
                {
                    normalLevel.Rows.Add(0, string.Empty, 0);
                }
                DataTable backgroundLevel = feature.ItemData[CORRIDOR_MODE_BACKGROUND_LEVEL].FeatureData;
                if(backgroundLevel.Rows.Count == 0)
                {
                    backgroundLevel.Rows.Add(0, string.Empty, 0);
                }
            }
        }
    }
    #endregion

    #region Chickie
    private static void ChickieOneOff(FeatureGenerics.FileHandler.SaveData data)
    {
        if (data.Version != 2)
            return;

        data.Version = 3;

        foreach (FeatureData feature in data.Features)
        {
            if (feature.FeatureId == EMERGENCY)
            {
                string secondLevelKey = StringLookup.alp(26574);

                int inArcPower = Utility.Dali.LightLevelToArcPower((int)feature.ItemData[EMERGENCY_IN_ARC_POWER].FeatureData.Rows[0][EMERGENCY_IN_ARC_POWER]);
                int secondInArcPower = Utility.Dali.LightLevelToArcPower((int)feature.ItemData[secondLevelKey].FeatureData.Rows[0][secondLevelKey]);

                DataTable dt = new DataTable();
                dt.Columns.Add(EMERGENCY_IN_ARC_POWER, typeof(int));
                dt.Rows.Add(inArcPower);

                feature.ItemData[EMERGENCY_IN_ARC_POWER].FeatureData = dt;

                dt = new DataTable();
                dt.Columns.Add(secondLevelKey, typeof(int));
                dt.Rows.Add(secondInArcPower);

                feature.ItemData[secondLevelKey].FeatureData = dt;
            }

            if(feature.FeatureId == EOL_V2)
            {
                feature.FeatureId = EOL_V3;
            }

            feature.FeatureVersion = 1; //Set all features to the same version
        }
    }
    #endregion

    #region Feature item defaults
    private static void FeatureItemDefaultsOneOff(FeatureGenerics.FileHandler.SaveData data)
    {
        if (data.Version != 3)
            return;

        data.Version = 4;

        foreach (FeatureData feature in data.Features)
        {
            if (feature.FeatureId == StringLookup.alp(26598))
            {
                string itemKey = StringLookup.alp(26600);

                if (!feature.ItemData.ContainsKey(itemKey))
                {
                    DataTable dataTable = new DataTable(itemKey);
                    dataTable.Columns.Add(itemKey, typeof(bool));
                    dataTable.Rows.Add(true);

                    FeatureItemData itemData = new FeatureItemData()
                    {
                        ItemName = itemKey,
                        FeatureData = dataTable
                    };

                    feature.ItemData.Add(itemKey, itemData);
                }
            }

            if (feature.FeatureId == MTP_V2_INDOOR)
            {
                string columnName = StringLookup.alp(26371);

                FeatureItemData values = feature.ItemData[MTP_VALUES];
                DataTable dataTable = values.FeatureData;
                dataTable.Columns.Add(columnName, typeof(string));
                if (dataTable.Rows.Count != 1)
                    continue;

                dataTable.Rows[0][columnName] = StringLookup.alp(31035);
            }
        }
    }
    #endregion

    #region Marbear
    private static void MarbearOneOff(FeatureGenerics.FileHandler.SaveData data)
    {
        if (data.Version != 4)
            return;

        data.Version = 5;

        foreach (FeatureData feature in data.Features)
        {
            if (feature.FeatureId != ACTILUME_GENERAL)
                continue;

            if (!feature.ItemData[ACTILUME_GENERAL_VALUES].FeatureData.Columns.Contains(ACTILUME_GENERAL_SEND_HVAC_MESSAGES))
            {
                feature.ItemData[ACTILUME_GENERAL_VALUES].FeatureData.Columns.Add(ACTILUME_GENERAL_SEND_HVAC_MESSAGES, typeof(bool));
                feature.ItemData[ACTILUME_GENERAL_VALUES].FeatureData.Rows[0][ACTILUME_GENERAL_SEND_HVAC_MESSAGES] = false;
            }
        }
    }
    #endregion

    #region Roadrunner
    private static void RoadrunnerOneOff(FeatureGenerics.FileHandler.SaveData data, string typeName, string firmwareVersion)
    {
        const int SCENE_COUNT = 4;

        if (data.Version != 5)
            return;

        IActiLumeWiredModeDeviceSpecificDefaults actilumeWiredDefaults = ActiLumeWiredModeDefaultsFactory.GetDefaults(typeName, firmwareVersion);
        IActiLumeWiredSceneDeviceSpecificDefaults actilumeWiredSceneDefaults = ActiLumeWiredSceneDefaultsFactory.GetDefaults(typeName, firmwareVersion);
        
        data.Version = 6;

        foreach (FeatureData feature in data.Features)
        {
            if (feature.FeatureId.StartsWith(ACTILUME_WIRED_MODE))
            {
                int modeIndex = int.Parse(feature.FeatureId.Replace(ACTILUME_WIRED_MODE, string.Empty));
                if (!feature.ItemData[ACTILUME_WIRED_GENERAL_VALUES].FeatureData.Columns.Contains(ACTILUME_WIRED_MODE_GRACE_TIMER))
                {
                    feature.ItemData[ACTILUME_WIRED_GENERAL_VALUES].FeatureData.Columns.Add(ACTILUME_WIRED_MODE_GRACE_TIMER, typeof(int));
                    feature.ItemData[ACTILUME_WIRED_GENERAL_VALUES].FeatureData.Rows[0][ACTILUME_WIRED_MODE_GRACE_TIMER] = actilumeWiredDefaults.GetGraceTimer(modeIndex);

                    feature.ItemData[ACTILUME_WIRED_GENERAL_VALUES].FeatureData.Columns.Add(ACTILUME_WIRED_MODE_GRACE_FADING, typeof(bool));
                    feature.ItemData[ACTILUME_WIRED_GENERAL_VALUES].FeatureData.Rows[0][ACTILUME_WIRED_MODE_GRACE_FADING] = actilumeWiredDefaults.GetGraceFading(modeIndex);

                    feature.ItemData[ACTILUME_WIRED_GENERAL_VALUES].FeatureData.Columns.Add(ACTILUME_WIRED_MODE_RETENTION_TIME, typeof(int));
                    feature.ItemData[ACTILUME_WIRED_GENERAL_VALUES].FeatureData.Rows[0][ACTILUME_WIRED_MODE_RETENTION_TIME] = actilumeWiredDefaults.GetRetentionTime(modeIndex);

                }

                if (feature.ItemData[ACTILUME_WIRED_GROUP_VALUES].FeatureData.Rows.Count == SCENE_COUNT)
                {
                    feature.ItemData[ACTILUME_WIRED_GROUP_VALUES].FeatureData.Rows.Add(actilumeWiredDefaults.GetOccupancyMode(modeIndex, SCENE_COUNT),
                                                                                actilumeWiredDefaults.GetDaylightOverride(modeIndex, SCENE_COUNT),
                                                                                actilumeWiredDefaults.GetDaylightSwitching(modeIndex, SCENE_COUNT),
                                                                                actilumeWiredDefaults.GetDaylightRegulation(modeIndex, SCENE_COUNT),
                                                                                actilumeWiredDefaults.GetDaylightRegulationOffset(modeIndex, SCENE_COUNT),
                                                                                actilumeWiredDefaults.GetSwitchOnLevel(modeIndex, SCENE_COUNT));
                }

                feature.FeatureIdExtension = int.Parse(feature.FeatureId.Replace(ACTILUME_WIRED_MODE, string.Empty)); ;
                feature.FeatureId = ACTILUME_WIRED_MODE;
            }
            else if (feature.FeatureId.StartsWith(ACTILUME_WIRED_SCENE))
            {
                int sceneIndex = int.Parse(feature.FeatureId.Replace(ACTILUME_WIRED_SCENE, string.Empty));

                if (feature.ItemData[ACTILUME_WIRED_SCCENE_VALUES].FeatureData.Rows.Count == SCENE_COUNT)
                {
                    feature.ItemData[ACTILUME_WIRED_SCCENE_VALUES].FeatureData.Rows.Add(actilumeWiredSceneDefaults.GetDimBehavior(sceneIndex, SCENE_COUNT),
                                                                                         actilumeWiredSceneDefaults.GetDimLevel(sceneIndex, SCENE_COUNT));

                }

                feature.FeatureIdExtension = int.Parse(feature.FeatureId.Replace(ACTILUME_WIRED_SCENE, string.Empty)); ;
                feature.FeatureId = ACTILUME_WIRED_SCENE;
            }
            else if(feature.FeatureId.StartsWith(ACTILUME_WIRELESS_MODE))
            {
                feature.FeatureIdExtension = int.Parse(feature.FeatureId.Replace(ACTILUME_WIRELESS_MODE, string.Empty)); ;
                feature.FeatureId = ACTILUME_WIRELESS_MODE;
            }
            else if (feature.FeatureId.StartsWith(StringLookup.alp(26278)))
            {
                feature.FeatureIdExtension = int.Parse(feature.FeatureId.Replace(StringLookup.alp(26278), string.Empty));
                feature.FeatureId = StringLookup.alp(26278);
            }
        }
    }
    #endregion

    #region Devil
    private static void DevilOneOff(FeatureGenerics.FileHandler.SaveData data)
    {
        if (data.Version != 6)
            return;

        data.Version = ResourceAccess.IntAt(47);

        foreach (FeatureData feature in data.Features)
        {
            if (feature.FeatureId != Utility.FeatureSet.ControlsInterfaceSelection.FeatureId && feature.FeatureId != Utility.FeatureSet.InterfaceSelection.FeatureId)
            {
                continue;
            }

            if (feature.ItemData.ContainsKey(INTERFACE_SELECTION_AVAILABLE_INTERFACES))
            {
                foreach (DataRow row in feature.ItemData[INTERFACE_SELECTION_AVAILABLE_INTERFACES].FeatureData.Rows)
                {
                    if (row[0].ToString() == INTERFACE_SELECTION_LINESWITCH)
                    {
                        row[0] = Utility.FeatureSet.LineSwitch.FeatureId;
                    }
                    else if (row[0].ToString() == INTERFACE_SELECTION_ONETOTENV)
                    {
                        row[0] = Utility.FeatureSet.MinDimLevelOneToTenVolt.FeatureId;
                    }
                }
            }
            if (feature.ItemData.ContainsKey(INTERFACE_SELECTION_OVERRIDE_INTERFACES))
            {
                foreach (DataRow row in feature.ItemData[INTERFACE_SELECTION_OVERRIDE_INTERFACES].FeatureData.Rows)
                {
                    if (row[0].ToString() == INTERFACE_SELECTION_LINESWITCH)
                    {
                        row[0] = Utility.FeatureSet.LineSwitch.FeatureId;
                    }
                }
            }
        }
    }
    #endregion

    #region Daylight Regulation Cutoff
    private static void DaylightRegulationCutoffOneOff(FeatureGenerics.FileHandler.SaveData data)
    {
        if (data.Version != ResourceAccess.IntAt(47))
            return;

        data.Version = ResourceAccess.IntAt(46);

        foreach (FeatureData feature in data.Features)
        {
            if (feature.FeatureId != Utility.FeatureSet.ActiLumeWiredMode.FeatureId)
                continue;

            if (!feature.ItemData[Utility.FeatureSet.ActiLumeWiredMode.GeneralValues].FeatureData.Columns.Contains(Utility.FeatureSet.ActiLumeWiredMode.DaylightRegulationCutoff))
            {
                feature.ItemData[Utility.FeatureSet.ActiLumeWiredMode.GeneralValues].FeatureData.Columns.Add(Utility.FeatureSet.ActiLumeWiredMode.DaylightRegulationCutoff, typeof(byte));
                feature.ItemData[Utility.FeatureSet.ActiLumeWiredMode.GeneralValues].FeatureData.Rows[0][Utility.FeatureSet.ActiLumeWiredMode.DaylightRegulationCutoff] = 1;
            }
        }
    }
    #endregion

    #region Valentine
    private static void ValentineOneOff(FeatureGenerics.FileHandler.SaveData data, IPropertiesInterfaceSelection properties)
    {
        if (data.Version != ResourceAccess.IntAt(46))
            return;

        data.Version = ResourceAccess.IntAt(19);

        bool deviceInfoSaved = data.DeviceInfo.DeviceName != null && data.DeviceInfo.DeviceVersion != null;

        foreach (FeatureData feature in data.Features)
        {
            if (feature.FeatureId == Utility.FeatureSet.ControlsInterfaceSelection.FeatureId)
            {
                int selectedIndex = (int)feature.ItemData[Utility.FeatureSet.ControlsInterfaceSelection.SelectedInterface].FeatureData.Rows[0][Utility.FeatureSet.ControlsInterfaceSelection.SelectedInterface];
                List<string> availableInterfaces;
                List<string> availableControlsInterfaces = new List<string>();

                if (deviceInfoSaved)
                {
                    availableInterfaces = DeviceInterfaceCatalog.GetAvailableInterfaces(data.DeviceInfo);

                    if (!availableInterfaces.Any())
                    {
                        availableInterfaces = properties.AvailableInterfaces;
                    }
                }
                else
                {
                    availableInterfaces = properties.AvailableInterfaces;
                }

                if (feature.FeatureVersion == 1)
                {
                    availableControlsInterfaces.Add(INTERFACE_SELECTION_OVERRIDE_INTERFACES);
                    availableControlsInterfaces.AddRange(availableInterfaces);
                    availableControlsInterfaces.Add(StringLookup.alp(26323));
                }
                else
                {
                    if (!availableInterfaces.Contains(Utility.FeatureSet.DaliMasterDevice.FeatureId))
                    {
                        availableControlsInterfaces.Add(INTERFACE_SELECTION_OVERRIDE_INTERFACES);
                    }

                    availableControlsInterfaces.AddRange(availableInterfaces);
                }

                if ((availableControlsInterfaces.Count - 1) < selectedIndex)
                {
                    selectedIndex = 0;
                }

                var setting = availableControlsInterfaces[selectedIndex];
                feature.ItemData[Utility.FeatureSet.ControlsInterfaceSelection.SelectedInterface].FeatureData.Columns.Remove(Utility.FeatureSet.ControlsInterfaceSelection.SelectedInterface);
                feature.ItemData[Utility.FeatureSet.ControlsInterfaceSelection.SelectedInterface].FeatureData.Columns.Add(Utility.FeatureSet.ControlsInterfaceSelection.SelectedInterface, typeof(string));
                feature.ItemData[Utility.FeatureSet.ControlsInterfaceSelection.SelectedInterface].FeatureData.Clear();
                feature.ItemData[Utility.FeatureSet.ControlsInterfaceSelection.SelectedInterface].FeatureData.Rows.Add(setting);
            }
            if (feature.FeatureId == Utility.FeatureSet.Dynadim.FeatureId)
            {
                feature.FeatureId = Utility.FeatureSet.DynadimmerOverride.FeatureId;
            }
        }
    }
    #endregion

    #region Tobin
    private static void TobinOneOff(FeatureGenerics.FileHandler.SaveData data)
    {

        DataTable dt;
        int rowIndex;

        if (data.Version != ResourceAccess.IntAt(19))
            return;

        data.Version = ResourceAccess.IntAt(70);

        foreach (FeatureData feature in data.Features)
        {
            if (feature.FeatureId == Utility.FeatureSet.OemTraceability.FeatureId)
            {
                if (feature.FeatureVersion == 3)
                {
                    feature.FeatureVersion = 5;
                }
            }

            if (feature.FeatureId == Utility.FeatureSet.Owp.FeatureId)
            {
                if (!feature.ItemData.ContainsKey(Utility.FeatureSet.Owp.EnabledFeatures))
                    continue;

                dt = feature.ItemData[Utility.FeatureSet.Owp.EnabledFeatures].FeatureData;
                for (rowIndex = 0; rowIndex < dt.Rows.Count; rowIndex++)
                {
                    if (dt.Rows[rowIndex][Utility.FeatureSet.Owp.EnabledFeatures].Equals(Utility.FeatureSet.DaliPowerSupply.FeatureId))
                    {
                        dt.Rows[rowIndex][Utility.FeatureSet.Owp.EnabledFeatures] = Utility.FeatureSet.SrPowerSupply.FeatureId;
                    }
                }
            }
        }
    }

    #endregion

    #region Boysen
    private static void BoysenOneOff(FeatureGenerics.FileHandler.SaveData data, IDevice device)
    {
        if (data.Version != ResourceAccess.IntAt(70))
            return;

        bool isDynadimOverrideCompatible = DYNADIM_OVERRIDE_AFFECTED_DEVICES.Contains(device?.DisplayName);
        bool saveDataContainsOverride = data.Features.Any(f => f.FeatureId == Utility.FeatureSet.Dynadim.FeatureId);

        if (!isDynadimOverrideCompatible)
            return;

        if (!saveDataContainsOverride)
            return;

        if (!IsLampToolVersion534OrGreaterin6yyy(data.ToolVersion))
            return;
        
        FeatureData override_featureData = data.Features.FirstOrDefault(f => f.FeatureId == Utility.FeatureSet.Dynadim.FeatureId);
        if (device is null)
            return;

        IPropertiesDynadimmer properties = device.DeviceProperties as IPropertiesDynadimmer;

        if(properties is null || !override_featureData.ItemKeys.Contains(Utility.FeatureSet.Dynadim.Override))
        {
            return;
        }

        RemoveOverrideIfNotUsedByDevice(properties, override_featureData);
    }

    private static bool IsLampToolVersion534OrGreaterin6yyy(string toolVersion)
    {
        int major = Convert.ToInt32(toolVersion.Split('.')[0]);
        int minor = Convert.ToInt32(toolVersion.Split('.')[1]);

        switch (major)
        {
            case 3:
                if (minor > ResourceAccess.IntAt(17))
                {
                    return true;
                }
                break;
            default:
                break;
        }

        return major > 3;
    }

    private static void RemoveOverrideIfNotUsedByDevice(IPropertiesDynadimmer dynadimProperties, FeatureData featureData)
    {
        if(dynadimProperties.ShowOverride.HasValue && !dynadimProperties.ShowOverride.Value)
        {
            featureData.ItemData.Remove(Utility.FeatureSet.Dynadim.Override);
            featureData.ItemKeys = featureData.ItemKeys.Where(key => key != Utility.FeatureSet.Dynadim.Override).ToArray();
            featureData.ItemValues = featureData.ItemValues.Where(value => value.ItemName != Utility.FeatureSet.Dynadim.Override).ToArray();
        }
    }
    #endregion

    #region BobbieNill
    private static void BobbieNillOneOff(FeatureGenerics.FileHandler.SaveData data, IPropertiesMtpIndoor properties)
    {
        if (properties?.MinimumDimLevel != null)
        {
            foreach (FeatureData feature in data.Features)
            {
                if (!feature.FeatureId.Equals(Utility.FeatureSet.MtpIndoor.FeatureId))
                    continue;
                if (!feature.ItemData[Utility.FeatureSet.MtpIndoor.Values].FeatureData.Columns.Contains(MTP_DIM_STOP))
                    continue;

                DataRow row = feature.ItemData[Utility.FeatureSet.MtpIndoor.Values].FeatureData.Rows[0];
                if ((int)row[MTP_DIM_STOP] < properties.MinimumDimLevel.Value)
                {
                    row[MTP_DIM_STOP] = properties.MinimumDimLevel.Value;
                }
            }
        }
    }
    #endregion
}
