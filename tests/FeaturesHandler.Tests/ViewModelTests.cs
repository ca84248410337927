using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CommLayer;
using CommLayerInterface;
using DevLayer;
using FeatureAlo;
using FeatureAloMin;
using FeatureAoc;
using FeatureClo;
using FeatureControlsInterfaceSelection;
using FeatureCorridor;
using FeatureDynadimmer;
using FeatureEmergency;
using FeatureEol;
using FeatureFieldTaskTuning;
using FeatureGenerics;
using FeatureGenerics.ViewModel;
using FeatureLineSwitch;
using FeatureMinDimLevel1To10V;
using FeatureMtpIndoor;
using FeatureOccupancyDaylight;
using FeaturesHandler.DataHandler;
using FeaturesHandler.FeatureFactories;
using FeaturesHandler.MasterFeatureHandler;
using FeaturesHandler.ViewModel;
using FeatureStartFadeUpTime;
using FeatureTouchAndDim;
using FeatureWorkingHours;
using Languages;
using NetworkLayout;
using Utility;
using Xunit;

namespace FeaturesHandler.Tests
{
    /// <summary>Configured view models from plain values, corrections, combined view models.</summary>
    [Collection("CommunicationStandIn")]
    public class ViewModelTests
    {
        /// <summary>
        /// Every test here shares this one instance. The xUnit collection attribute on the class
        /// keeps tests of that collection from running in parallel, and tests that use its memory
        /// clear it before they start.
        /// </summary>
        private static CommunicationManager Comm => CommunicationManager.Instance;

        private static StandInDevice Device(StandInDeviceProperties properties = null, params (string Id, int Version)[] features)
        {
            return new StandInDevice(new NetworkNode(5), features.Select(f => (IFeatureSettings)new FeatureSettings(f.Id, f.Version)), properties);
        }

        /// <summary>The single model of a successful result, of its feature and version.</summary>
        private static T Built<T>(ViewableConfigConverterResult result, string featureId, int version) where T : FeatureViewModel
        {
            // The error message becomes the assertion's failure text, so a refused conversion
            // shows why it was refused.
            Assert.True(result.Succeeded, result.ErrorMessage);
            Assert.Equal(featureId, result.FeatureId);
            // Assert.Single fails on zero models or on several; the type check then hands the
            // caller the concrete model.
            T model = Assert.IsAssignableFrom<T>(Assert.Single(result.FeatureViewModels));
            Assert.Equal(version, model.FeatureVersion);
            // Validate runs before IsValid is read. A model the converter accepted but whose
            // ranges fail is caught here rather than returned.
            model.Validate();
            Assert.True(model.IsValid);
            return model;
        }

        /// <summary>The model of a result validated as the host does: invalid, with the parameter's message.</summary>
        private static void AssertOutOfRange(ViewableConfigConverterResult result, Func<FeatureViewModel, Parameter> parameter)
        {
            // A value out of range does not make the conversion fail: the result succeeds, and
            // only validation marks the model.
            Assert.True(result.Succeeded);
            FeatureViewModel model = Assert.Single(result.FeatureViewModels);
            model.Validate();
            Assert.False(model.IsValid);
            // The selector is applied after validation, to the single model taken above. It is
            // called twice and must return the same parameter both times.
            Assert.Equal(ParameterStatus.Error, parameter(model).Status);
            Assert.NotEmpty(parameter(model).StatusMessage);
        }

        [Fact]
        public void SingleValueConvertersBuildTheirModelFromPlainValues()
        {
            // A device with no features; these converters still succeed with it.
            StandInDevice device = Device();

            // Enabled state and mode come from the two flags: true for the second gives External,
            // and false for it on the following call gives Internal.
            var aoc = Built<AocViewModelData>(ViewableConfigConverter.GetAocViewModel(device, true, true, 700), FeatureSet.Aoc.FeatureId, 1);
            Assert.Equal((true, AocViewModelData.AocEnablingMode.External, 700), (aoc.FeatureEnabled, aoc.EnablingMode, aoc.AocValue.Value));
            Assert.Equal(AocViewModelData.AocEnablingMode.Internal, Built<AocViewModelData>(ViewableConfigConverter.GetAocViewModel(device, null, false, null), FeatureSet.Aoc.FeatureId, 1).EnablingMode);
            Assert.Equal(60, Built<AloViewModelData>(ViewableConfigConverter.GetAloViewModel(device, true, 60), FeatureSet.Alo.FeatureId, 2).AloValue.Value);
            Assert.Equal(20, Built<AloMinViewModelData>(ViewableConfigConverter.GetAloMinViewModel(device, 20), FeatureSet.AloMin.FeatureId, 1).AloMinValue.Value);
            // Eol changes version with its inputs: a value without the enable flag builds version
            // 1, and the enable flag without a value builds version 2.
            Assert.Equal(7, Built<EOLViewModelData>(ViewableConfigConverter.GetEolViewModel(device, null, 7), FeatureSet.Eol.FeatureId, 1).EOLValue.Value);
            Assert.True(Built<EOLViewModelData>(ViewableConfigConverter.GetEolViewModel(device, true, null), FeatureSet.Eol.FeatureId, 2).FeatureEnabled);
            // Light source age builds a WorkingHours model of version 2 that holds the hours as
            // given.
            Assert.Equal(40000, Built<WorkingHoursViewModelData>(ViewableConfigConverter.GetLightSourceAgeViewModel(device, 40000), FeatureSet.WorkingHours.FeatureId, 2).WorkingHours.Value);
            Assert.Equal(30, Built<AdjustableStartupTimeViewModelData>(ViewableConfigConverter.GetAdjustableStartupTimeViewModel(device, 30), FeatureSet.StartUpFadeTime.FeatureId, 2).AstValue.Value);

            // The percentage wins over the arc power; an arc power level has its own, larger range.
            var percent = Built<EmergencyViewModelData>(ViewableConfigConverter.GetDcEmergencyViewModel(device, true, true, 50, 200), FeatureSet.Emergency.FeatureId, 2);
            Assert.False(percent.LevelInArcPower);
            Assert.True(percent.HasDimmingOption);
            Assert.Equal(50, percent.EmergencyLevel.Value);
            // With every other input null, the arc power alone sets the level and LevelInArcPower.
            var arcPower = Built<EmergencyViewModelData>(ViewableConfigConverter.GetDcEmergencyViewModel(device, null, null, null, 200), FeatureSet.Emergency.FeatureId, 2);
            Assert.True(arcPower.LevelInArcPower);
            Assert.Equal(200, arcPower.EmergencyLevel.Value);
        }

        [Fact]
        public void VersionedConvertersPickTheVersionFromTheInputs()
        {
            // The device lists touch and dim at version 2, which bounds the versions that
            // converter may build. Line switch and corridor succeed without being listed.
            StandInDevice device = Device(null, (FeatureSet.TouchAndDim.FeatureId, 2));

            // The enable flag with high and low voltage levels and no times builds version 1.
            var voltage = Built<LineSwitchViewModelData>(ViewableConfigConverter.GetLineSwitchViewModel(device, true, 80, 20, null, null, null), FeatureSet.LineSwitch.FeatureId, 1);
            Assert.True(voltage.FeatureEnabled);
            Assert.Equal(80, voltage.HighVoltageLevel.Value);
            Assert.Equal(20, voltage.LowVoltageLevel.Value);
            // Times decide over levels: version 2.
            var timed = Built<LineSwitchViewModelData>(ViewableConfigConverter.GetLineSwitchViewModel(device, null, 80, null, 3, 4, 5), FeatureSet.LineSwitch.FeatureId, 2);
            // The low level is null here. The version 2 model holds the high level and the three
            // times in the order fade on, switch-off delay, fade off.
            Assert.Equal(new[] { 80, 3, 4, 5 }, new[] { timed.HighVoltageLevel.Value, timed.FadeOnTime.Value, timed.SwitchOffDelayTime.Value, timed.FadeOffTime.Value });

            // With levels, times, the infinite prolong flag and an activation time, the corridor
            // model is version 3, and each value passes through unchanged.
            var corridor = Built<CorridorViewModelData>(ViewableConfigConverter.GetCorridorModeViewModel(device, null, 254, 50, 10, 2, 60, true, 5), FeatureSet.CorridorMode.FeatureId, 3);
            Assert.Equal(new[] { 254, 50, 10, 2, 60, 5 }, new[] { corridor.NormalLevel.Value, corridor.BackGroundLevel.Value, corridor.FadeDelayTime.Value, corridor.FadeTime.Value, corridor.ProlongTime.Value, corridor.ActivationTime.Value });
            Assert.True(corridor.ProlongTimeInfinite);
            // A false enable flag with only the fade delay builds version 4. Built checks that
            // version and validity; the model is not inspected further.
            Built<CorridorViewModelData>(ViewableConfigConverter.GetCorridorModeViewModel(device, false, null, null, 10, null, null, null, null), FeatureSet.CorridorMode.FeatureId, 4);

            // Last-known-level, brown-out level and ignore-toggle-limits fit version 2, the
            // device's version, so HasIgnoreToggleLimits is set.
            var touch = Built<TouchAndDimViewModelData>(ViewableConfigConverter.GetTouchAndDimViewModel(device, null, true, 70, true), FeatureSet.TouchAndDim.FeatureId, 2);
            Assert.True(touch.UseLastKnownLevel.Value);
            Assert.Equal(70, touch.BrownOutLevel.Value);
            Assert.True(touch.HasIgnoreToggleLimits);
            Assert.True(touch.IgnoreToggleLimits.Value);
            // With every input null the converter builds version 1, which has no
            // ignore-toggle-limits option.
            Assert.False(Built<TouchAndDimViewModelData>(ViewableConfigConverter.GetTouchAndDimViewModel(device, null, null, null, null), FeatureSet.TouchAndDim.FeatureId, 1).HasIgnoreToggleLimits);
            // Enabling needs version 3, which this device does not have.
            var tooNew = ViewableConfigConverter.GetTouchAndDimViewModel(device, true, null, null, null);
            Assert.False(tooNew.Succeeded);
            Assert.Equal(WarningsLanguage.FeatureVersionNotSupported, tooNew.ErrorMessage);
            Assert.Empty(tooNew.FeatureViewModels);
            // A device without touch and dim supports no version of it.
            Assert.Equal(WarningsLanguage.FeatureVersionNotSupported, ViewableConfigConverter.GetTouchAndDimViewModel(Device(), null, null, null, null).ErrorMessage);
        }

        [Fact]
        public void CloConverterBuildsCloOrCloLiteFromPlainValuesAndFlagsASceneOutOfRange()
        {
            StandInDevice device = Device();

            // The enable flag, maximum hours and initial level, with no scenes, build the lite
            // model.
            var lite = Built<CloLiteViewModelData>(ViewableConfigConverter.GetCloViewModel(device, true, 50000, 70, null, null, null), FeatureSet.CloLite.FeatureId, 1);
            Assert.True(lite.FeatureEnabled);
            Assert.Equal(50000, lite.MaximumWorkingHours.Value);
            Assert.Equal(70, lite.InitialPowerLevel.Value);

            // Scenes make it CLO even with the lite values; a scene with a missing value is skipped.
            var scenes = new List<Tuple<int?, int?>> { Tuple.Create<int?, int?>(0, 70), Tuple.Create<int?, int?>(20000, null), Tuple.Create<int?, int?>(50000, 100) };
            // Of the three scenes the middle one lacks a dim level and is dropped, so the schedule
            // holds two.
            var clo = Built<CLOViewModelData>(ViewableConfigConverter.GetCloViewModel(device, true, 50000, 70, 3, null, scenes), FeatureSet.Clo.FeatureId, 1);
            // SelectMany flattens each kept scene into its hours and its level: (0, 70) and
            // (50000, 100) give 0, 70, 50000, 100.
            Assert.Equal(new[] { 0, 70, 50000, 100 }, clo.Schedule.Parameters.SelectMany(s => new[] { s.WorkingHours.Value, s.DimLevel.Value }));

            // Enabled without any scene is refused; disabled without scenes is a valid, empty CLO.
            var enabledEmpty = ViewableConfigConverter.GetCloViewModel(device, true, null, null, null, null, null);
            Assert.False(enabledEmpty.Succeeded);
            Assert.Equal(WarningsLanguage.InputsCorrectForFeature, enabledEmpty.ErrorMessage);
            // Disabled with no scenes still succeeds and validates, with an empty schedule.
            Assert.Empty(Built<CLOViewModelData>(ViewableConfigConverter.GetCloViewModel(device, false, null, null, null, null, null), FeatureSet.Clo.FeatureId, 1).Schedule.Parameters);

            // A dim level of 120 passes the converter; only validation flags the scene's DimLevel.
            AssertOutOfRange(ViewableConfigConverter.GetCloViewModel(device, null, null, null, null, null, new List<Tuple<int?, int?>> { Tuple.Create<int?, int?>(0, 120) }),
                m => ((CLOViewModelData)m).Schedule.Parameters[0].DimLevel);
        }

        [Fact]
        public void CloConvertedToCloLiteKeepsItsSchedule()
        {
            StandInDevice device = Device();
            // Three scenes run from 0 hours at level 65 to 60000 hours at level 100.
            var scenes = new List<Tuple<int?, int?>> { Tuple.Create<int?, int?>(0, 65), Tuple.Create<int?, int?>(30000, 80), Tuple.Create<int?, int?>(60000, 100) };
            // Taken with Single and without the Built checks, since this model only serves as
            // input to the conversion.
            FeatureViewModel clo = ViewableConfigConverter.GetCloViewModel(device, true, null, null, null, null, scenes).FeatureViewModels.Single();

            var lite = Built<CloLiteViewModelData>(ViewableConfigConverter.ConvertCloToCloLiteViewModel(device, clo), FeatureSet.CloLite.FeatureId, 1);

            Assert.True(lite.FeatureEnabled);
            // The first scene's level, 65, becomes the initial power level, and the last scene's
            // hours, 60000, become the maximum working hours.
            Assert.Equal(65, lite.InitialPowerLevel.Value);
            Assert.Equal(60000, lite.MaximumWorkingHours.Value);
            // The converter checks the model's type: a lite model is not converted again, and the
            // failed result names the lite feature.
            var notClo = ViewableConfigConverter.ConvertCloToCloLiteViewModel(device, lite);
            Assert.False(notClo.Succeeded);
            Assert.Equal(FeatureSet.CloLite.FeatureId, notClo.FeatureId);
            Assert.Equal(WarningsLanguage.InputsCorrectForFeature, notClo.ErrorMessage);
        }

        [Fact]
        public void MtpIndoorConverterSelectsTheNtcOptionAndTheVersionFromTheInputs()
        {
            StandInDevice device = Device(new StandInDeviceProperties { MinimumDimLevel = 20 });

            // The NTC text carries a "with " prefix and still selects RResistorMode. Together with
            // the beta, resistance, start, stop and dim level values it builds version 3.
            var mtp = Built<MTPIndoorViewModelData>(
                ViewableConfigConverter.GetMtpIndoorViewModel(device, true, null, "with " + ScenarioModelLanguage.MtpIndoorRResistorMode, 4000, 10000, 9000, 12000, 40),
                FeatureSet.MtpIndoor.FeatureId, 3);
            Assert.Equal(MTPIndoorViewModelData.NtcOptions.RResistorMode, mtp.AvailableResistances[0].Name);
            Assert.Equal(new[] { 4000, 10000, 9000, 12000, 40 }, new[] { mtp.BetaValue.Value, mtp.ResistanceValue.Value, mtp.Schedule.RStartDim.Value, mtp.Schedule.RStopDim.Value, mtp.Schedule.DimLevel.Value });
            // An empty NTC text is accepted, and setting the second flag builds version 4 with
            // light engines enabled.
            Assert.True(Built<MTPIndoorViewModelData>(ViewableConfigConverter.GetMtpIndoorViewModel(device, true, true, string.Empty, null, null, null, null, null), FeatureSet.MtpIndoor.FeatureId, 4).LightEnginesEnabled.Value);

            // A text that names no known option fails the conversion.
            var unknown = ViewableConfigConverter.GetMtpIndoorViewModel(device, null, null, "thermistor", null, null, null, null, null);
            Assert.False(unknown.Succeeded);
            Assert.Equal(WarningsLanguage.InputsCorrectForFeature, unknown.ErrorMessage);
            // Without a device no model is built, and the result carries the dialog title as its
            // feature id.
            var noDevice = ViewableConfigConverter.GetMtpIndoorViewModel(null, null, null, string.Empty, null, null, null, null, null);
            Assert.Equal((ScenarioModelLanguage.FeatureControlDialogPresenter_DialogTitle, false, ScenarioModelLanguage.ReplayScriptVerifyDeviceType), (noDevice.FeatureId, noDevice.Succeeded, noDevice.ErrorMessage));
        }

        [Fact]
        public void DeviceReloadingConvertersSelectTheCurveAndTheInterfaceByName()
        {
            // OneToTenVolt, second in this list, comes out as interface 1 below.
            var properties = new StandInDeviceProperties { AvailableInterfaces = new List<string> { "Dali", "OneToTenVolt", "LineSwitch" } };
            StandInDevice device = Device(properties, (FeatureSet.ControlsInterfaceSelection.FeatureId, 5));
            // The display name starts as an ordinary one. It is switched later to the one name
            // that changes the selection's version.
            device.DisplayName = "Driver";

            // The curve name Logarithmic maps to curve selection 1; with light level 15 this
            // builds version 3.
            var level = Built<MinDimLevel1To10VViewModel>(ViewableConfigConverter.GetZeroToTenVViewModel(device, true, 15, "Logarithmic"), FeatureSet.MinDimLevelOneToTenVolt.FeatureId, 3);
            Assert.Equal((true, 15, 1), (level.FeatureEnabled, level.LightLevel.Value, level.CurveSelection.Value));
            // A curve name with no mapping fails the whole conversion instead of falling back to a
            // default.
            var noCurve = ViewableConfigConverter.GetZeroToTenVViewModel(device, null, null, "Square");
            Assert.Equal((false, WarningsLanguage.ErrorReplayScriptCurveOutOfRange), (noCurve.Succeeded, noCurve.ErrorMessage));

            // Only the device named ControlDialogRDTXX keeps its own feature version.
            var selection = Built<ControlsInterfaceSelectionViewModel>(ViewableConfigConverter.GetDimmingInterfaceViewModel(device, "OneToTenVolt"), FeatureSet.ControlsInterfaceSelection.FeatureId, 3);
            Assert.Equal(1, selection.SelectedInterface.Value);
            // Dalk, a name not in the device's list, gives interface 0 without failing.
            Assert.Equal(0, Built<ControlsInterfaceSelectionViewModel>(ViewableConfigConverter.GetDimmingInterfaceViewModel(device, "Dalk"), FeatureSet.ControlsInterfaceSelection.FeatureId, 3).SelectedInterface.Value);
            // After the rename, the converter builds the version the device lists.
            device.DisplayName = ScenarioModelLanguage.ControlDialogRDTXX;
            Built<ControlsInterfaceSelectionViewModel>(ViewableConfigConverter.GetDimmingInterfaceViewModel(device, "LineSwitch"), FeatureSet.ControlsInterfaceSelection.FeatureId, 5);
            Assert.Equal(5, device.LoadDeviceValuesCount);

            // Light level 101 passes conversion but fails validation; the device still carries its
            // RDTXX name at this point.
            AssertOutOfRange(ViewableConfigConverter.GetZeroToTenVViewModel(device, null, 101, string.Empty), m => ((MinDimLevel1To10VViewModel)m).LightLevel);
            // As with the NTC converter, a null device yields the dialog title as id and the
            // verify-device-type message.
            var noDevice = ViewableConfigConverter.GetZeroToTenVViewModel(null, null, null, string.Empty);
            Assert.Equal((ScenarioModelLanguage.FeatureControlDialogPresenter_DialogTitle, false, ScenarioModelLanguage.ReplayScriptVerifyDeviceType), (noDevice.FeatureId, noDevice.Succeeded, noDevice.ErrorMessage));
        }

        [Fact]
        public void DynadimmerConverterTakesScenesAndTheMidnightShiftFromTheLocationAndRefusesIncompleteScenes()
        {
            // The device lists the controls interface selection at version 1, which takes the
            // enable option off the Dynadim model, as asserted below.
            StandInDevice device = Device(null, (FeatureSet.ControlsInterfaceSelection.FeatureId, 1));

            // 15 degrees east, time zone +2: the night's midpoint is one hour after midnight.
            var located = Built<DynadimmerViewModelData>(ViewableConfigConverter.GetDynadimmerViewModel(device, null, false, true, null, null, 52, 0, 0, 15, 0, 0, 2, false, true, false, true, false),
                FeatureSet.Dynadim.FeatureId, 4);
            // The offset is counted in minutes, so one hour gives 60.
            Assert.Equal(60, located.MidnightOffset.Value);
            Assert.True(located.TimeBased.Value);
            Assert.Equal((true, false), (located.HasOverride, located.OverrideEnabled.Value));
            // The controls interface selection hides the enable option.
            Assert.False(located.HasEnabled);

            // A latitude beyond 85 degrees gives no shift, so the initial offset stays.
            var polar = Built<DynadimmerViewModelData>(ViewableConfigConverter.GetDynadimmerViewModel(device, null, null, null, null, null, 86, 0, 0, 15, 0, 0, 2, false, true, false, true, false),
                FeatureSet.Dynadim.FeatureId, 4);
            // The result is 0 here, against 60 at latitude 52 with the same longitude and time
            // zone.
            Assert.Equal(0, polar.MidnightOffset.Value);

            var incomplete = ViewableConfigConverter.GetDynadimmerViewModel(device, null, null, null, 0, new List<Tuple<string, int?, int?>> { Tuple.Create<string, int?, int?>("22:00", 50, null) },
                null, null, null, null, null, null, null, null, null, null, null, null);
            // A scene with a time and a level but no fade time fails the whole conversion.
            Assert.Equal((false, WarningsLanguage.Dynadimmer_SceneIncomplete), (incomplete.Succeeded, incomplete.ErrorMessage));

            // An evening scene goes on 1 Jan, one after midnight on 2 Jan.
            var scenes = new List<Tuple<string, int?, int?>> { Tuple.Create<string, int?, int?>("22:00", 50, 10), Tuple.Create<string, int?, int?>("02:30", 30, 5) };
            // Scene times are strings placed on a fixed base day. 02:30 is earlier than 22:00, so
            // it lands on the following day and keeps the schedule in order.
            var timed = Built<DynadimmerViewModelData>(ViewableConfigConverter.GetDynadimmerViewModel(device, null, null, false, 0, scenes, null, null, null, null, null, null, null, null, null, null, null, null),
                FeatureSet.Dynadim.FeatureId, 4);
            Assert.Equal(new[] { (new DateTime(1982, 1, 1, 22, 0, 0), 50, 10), (new DateTime(1982, 1, 2, 2, 30, 0), 30, 5) },
                timed.Schedule.Parameters.Select(s => (s.Time.Value, s.DimLevel.Value, s.FadeTime.Value)));

            // An initial midnight offset of 900 passes the converter and is marked only on
            // validation.
            AssertOutOfRange(ViewableConfigConverter.GetDynadimmerViewModel(device, null, null, null, 900, null, null, null, null, null, null, null, null, null, null, null, null, null),
                m => ((DynadimmerViewModelData)m).MidnightOffset);
        }

        [Fact]
        public void InterfaceSelectionValidationRefusesAnInterfaceTheDeviceLacks()
        {
            // The device offers OneToTenVolt and Dali, but not Dalk.
            var properties = new StandInDeviceProperties { AvailableInterfaces = new List<string> { "OneToTenVolt", Utility.ControlsInterfaceSelection.DaliInterface } };
            StandInDevice device = Device(properties, (FeatureSet.ControlsInterfaceSelection.FeatureId, 1), (FeatureSet.LineSwitch.FeatureId, 1));
            List<IFeatureInfo> infos = TestDevice.BuildInfos(device, new TestPrivileges(), FeatureSet.ControlsInterfaceSelection, FeatureSet.LineSwitch);
            // Building the infos has locked LineSwitch already; unlocked, the validation must lock it again.
            FeatureViewModel lineSwitch = infos.Single(i => i.Feature.FeatureId == FeatureSet.LineSwitch.FeatureId).ViewModel;
            // LineSwitch is unlocked so the last check can show that validation locks it again.
            lineSwitch.HasEnabled = true;

            // A valid interface gives true with an empty id and an empty message, not null ones.
            Assert.True(FeatureViewModelCorrection.PerformInterfaceSelectionValidation(device, infos, "OneToTenVolt", out string id, out string message));
            Assert.Equal((string.Empty, string.Empty), (id, message));
            Assert.True(FeatureViewModelCorrection.PerformInterfaceSelectionValidation(device, infos, Utility.ControlsInterfaceSelection.DaliInterface, out id, out message));

            // AmpDim is refused with the selection's feature id and a message that starts with the
            // interface name. Dalk, named by a Utility constant but absent from this device, gets
            // the not-available message.
            Assert.False(FeatureViewModelCorrection.PerformInterfaceSelectionValidation(device, infos, "AmpDim", out id, out message));
            Assert.Equal((FeatureSet.ControlsInterfaceSelection.FeatureId, "AmpDimdoes not matches configured interface"), (id, message));
            Assert.False(FeatureViewModelCorrection.PerformInterfaceSelectionValidation(device, infos, Utility.ControlsInterfaceSelection.DalkInterface, out id, out message));
            Assert.Equal((FeatureSet.ControlsInterfaceSelection.FeatureId, "Configured interface is not available on this device."), (id, message));
            // After these four calls LineSwitch is locked again.
            Assert.False(lineSwitch.HasEnabled);
        }

        [Fact]
        public void DynadimValidationPairsTimeBasedWithReferenceBasedAndNotTimeBasedWithFixed()
        {
            // Dynadim at version 1 is the only feature, so PerformValidation runs over a single
            // info.
            StandInDevice device = Device(null, (FeatureSet.Dynadim.FeatureId, 1));
            List<IFeatureInfo> infos = TestDevice.BuildInfos(device, new TestPrivileges(), FeatureSet.Dynadim);
            var dynadim = (DynadimmerViewModel)infos.Single().ViewModel;
            var outcomes = new List<(bool, string)>();

            // Four pairs of time-based flag and type: the first two are accepted, and the last two
            // are refused.
            foreach (var (timeBased, type) in new[] { (true, DynadimTimeBased.ReferenceBased), (false, DynadimTimeBased.Fixed), (true, DynadimTimeBased.Fixed), (false, DynadimTimeBased.ReferenceBased) })
            {
                dynadim.TimeBased.Value = timeBased;
                // TimeBasedType is a plain property set after the parameter value; validation
                // reads both.
                dynadim.TimeBasedType = type;
                bool valid = FeatureViewModelCorrection.PerformValidation(device, infos, out string id, out string message);
                // The id is empty on success and is the Dynadim feature id on failure. Messages
                // are gathered and compared in one assertion after the loop.
                Assert.Equal(valid ? string.Empty : FeatureSet.Dynadim.FeatureId, id);
                outcomes.Add((valid, message));
            }

            Assert.Equal(new[]
            {
                (true, string.Empty),
                (true, string.Empty),
                (false, "Dynadim is disabled if time based is configured to True and is with reference based."),
                (false, "Dynadim is disabled if time based is configured to False and is with reference based."),
            }, outcomes);
        }

        [Fact]
        public void ApplyCorrectionLocksTheFeaturesTheInterfaceSelectionConflictsWith()
        {
            // The device offers OneToTenVolt and an interface named by the LineSwitch feature id.
            var properties = new StandInDeviceProperties { AvailableInterfaces = new List<string> { "OneToTenVolt", FeatureSet.LineSwitch.FeatureId } };
            StandInDevice device = Device(properties, (FeatureSet.ControlsInterfaceSelection.FeatureId, 1), (FeatureSet.LineSwitch.FeatureId, 1),
                (FeatureSet.Dynadim.FeatureId, 1), (FeatureSet.MinDimLevelOneToTenVolt.FeatureId, ResourceAccess.IntAt(3)), (FeatureSet.Eol.FeatureId, 1));
            List<IFeatureInfo> infos = TestDevice.BuildInfos(device, new TestPrivileges(), FeatureSet.ControlsInterfaceSelection, FeatureSet.LineSwitch,
                FeatureSet.Dynadim, FeatureSet.MinDimLevelOneToTenVolt, FeatureSet.Eol);
            // The cast here and the Skip(1) below take the infos in the order the features were
            // passed to BuildInfos.
            var selection = (ControlsInterfaceSelectionViewModel)infos[0].ViewModel;
            // Every feature starts unlocked so that the correction's locking shows.
            foreach (IFeatureInfo info in infos) info.ViewModel.HasEnabled = true;
            // Interface 0 is set directly on the model before the correction runs.
            selection.SetSelectedInterface(0);

            FeatureViewModelCorrection.ApplyCorrection(infos);

            // With the selection present, LineSwitch, Dynadim and the 1-10 V level are locked and
            // Eol stays unlocked. The selection itself ends at interface 1.
            Assert.Equal(new[] { false, false, false, true }, infos.Skip(1).Select(i => i.ViewModel.HasEnabled));
            Assert.Equal(1, selection.SelectedInterface.Value);

            // Without the selection feature nothing is unlocked, but the 1-10 V level is editable again.
            infos.RemoveAt(0);
            // Runs again on the remaining four infos, each still in the state the first correction
            // left it in.
            FeatureViewModelCorrection.ApplyCorrection(infos);
            Assert.Equal(new[] { false, false, true, true }, infos.Select(i => i.ViewModel.HasEnabled));
        }

        /// <summary>
        /// The factory's OccupancyDaylight (version 2) + FTT merge behind the licence's show filter, joined as
        /// the factory and the host join it: BuildFeatureGroup, the merge, then InitViewModelsAndDataHandlers.
        /// </summary>
        private static IFeatureInfo MergedFttOsdh(StandInDevice device)
        {
            // A fresh factory and fresh privileges on each call, so no state from another test
            // reaches the merge.
            var factory = new WorkflowFeatureFactory();
            var privileges = new TestPrivileges();
            var infos = new List<IFeatureInfo>();
            // BuildFeatureGroup fills infos through the ref argument before the merge reads them.
            factory.BuildFeatureGroup(new List<IFeatures> { FeatureSet.OccupancyDaylight, FeatureSet.FieldTaskTuning }, ref infos, device.Features, privileges);
            // The merge method is non-public and found by name through reflection. GetMethod
            // returns null if the name or the binding flags stop matching, and Invoke is then
            // called on null and throws.
            typeof(AbstractFeatureFactory).GetMethod("MergeFttOsdhFeatures", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(factory, new object[] { infos, device.Features, privileges });
            // View models and data handlers are set up only after the merge, on the merged info.
            new FeaturesHandlerInitializers().InitViewModelsAndDataHandlers(device, infos);
            // The merge leaves a single info.
            return Assert.Single(infos);
        }

        [Fact]
        public void FttOsdhModelBuiltByTheFactoryValidatesWithTheDaylightTuningRules()
        {
            StandInDevice device = Device(null, (FeatureSet.OccupancyDaylight.FeatureId, 2), (FeatureSet.FieldTaskTuning.FeatureId, 1));
            IFeatureInfo info = MergedFttOsdh(device);
            var master = Assert.IsType<FttOsDhViewModel>(info.ViewModel);
            Assert.Equal((FeatureSet.FttOsdh.FeatureId, 1), (info.Feature.FeatureId, info.FeatureSettings.FeatureVersion));
            // The master holds daylight first and tuning second; both casts depend on that order.
            var daylight = (OccupancyDaylightViewModel)master.ViewModels[0];
            var tuning = (FieldTaskTuningViewModel)master.ViewModels[1];

            // Rules hold only while occupancy daylight is enabled: background <= eco <= tuning.
            master.UnsubscribeEvents();
            daylight.BackgroundLightLevel.Value = 50;
            daylight.EcoLevel.Value = 40;
            tuning.FieldTaskTuningValue.Value = 30;
            // Still valid with those values, because the feature is disabled.
            master.Validate();
            Assert.True(master.IsValid);
            daylight.FeatureEnabled = true;
            master.Validate();
            Assert.False(master.IsValid);
            // A background that breaks its rule is marked Information rather than Error.
            Assert.Equal(ParameterStatus.Information, daylight.BackgroundLightLevel.Status);
            Assert.Equal(StringLookup.Get(30562), daylight.BackgroundLightLevel.StatusMessage);
            // Eco breaks both rules: the combined message.
            Assert.Equal(StringLookup.Get(30352), daylight.EcoLevel.StatusMessage);
            Assert.Equal(StringLookup.Get(30450), tuning.FieldTaskTuningValue.StatusMessage);

            // A change through the subscribed model corrects: tuning to Max, background to Min, eco a third up.
            master.SubscribeEvents();
            // Setting tuning to 35 while background 50 and eco 40 still break the order triggers
            // the correction.
            tuning.FieldTaskTuningValue.Value = 35;
            Assert.Equal(new byte[] { 0, 33, 100 }, new[] { daylight.BackgroundLightLevel.Value, daylight.EcoLevel.Value, tuning.FieldTaskTuningValue.Value });
            // The corrected values are checked again: the statuses of the validation before the correction are gone.
            Assert.True(master.IsValid);
            // Eco 34 keeps background 0 <= eco 34 <= tuning 100, so the model stays valid.
            daylight.EcoLevel.Value = 34;
            Assert.True(master.IsValid);
        }

        /// <summary>The merged info's handler, as the activities get it from MasterFeatureHandlerFactory, with its results.</summary>
        private static IMasterFeatureHandler Handler(IFeatureInfo info, List<ResultEventArgs> results)
        {
            // The same one-info list is passed as both arguments to the factory.
            IMasterFeatureHandler handler = MasterFeatureHandlerFactory.CreateMasterFeatureHandler(new List<IFeatureInfo> { info }, new List<IFeatureInfo> { info });
            // Joins the info's data handler facade events to the handler before any action runs.
            handler.SetDataHandlerFacadeEvents(info);
            // Each ActionDone may carry several result entries, and all of them are appended.
            handler.ActionDone += (s, e) => results.AddRange(e.ResultEventArgs);
            return handler;
        }

        [Fact]
        public void MasterViewModelReadsAndWritesThroughBothHandlers()
        {
            // Clears the shared memory so bytes left by other tests cannot show up in the checks
            // below.
            Comm.Clear();
            StandInDevice device = Device(null, (FeatureSet.OccupancyDaylight.FeatureId, 2), (FeatureSet.FieldTaskTuning.FeatureId, 1));
            IFeatureInfo info = MergedFttOsdh(device);
            var master = (MasterViewModel)info.ViewModel;
            var daylight = (OccupancyDaylightViewModel)master.ViewModels[0];
            var tuning = (FieldTaskTuningViewModel)master.ViewModels[1];
            var results = new List<ResultEventArgs>();
            IMasterFeatureHandler handler = Handler(info, results);
            // Reads the three levels in the order background, eco, tuning for the comparisons
            // below.
            Func<byte[]> values = () => new[] { daylight.BackgroundLightLevel.Value, daylight.EcoLevel.Value, tuning.FieldTaskTuningValue.Value };

            // Written as the write activity runs the handler.
            daylight.FeatureEnabled = true;
            // Each value is set in an order that keeps the rule as it goes: 15 <= 25 <= 80. No
            // correction can move them before the write.
            tuning.FieldTaskTuningValue.Value = 80;
            daylight.EcoLevel.Value = 25;
            daylight.BackgroundLightLevel.Value = 15;
            // The handler only queues the traffic; ProcessQueue runs it before the memory is read
            // back.
            handler.HandleFeatureInfos(ReadWriteStatus.Write, false, false, false, true);
            Comm.ProcessQueue();
            // Bank 0xC921 from offset 0 holds the enable flag as 1, followed by background and
            // eco. The tuning sits at offset 1 of bank 0xC922.
            Assert.Equal(new byte[] { 1, 15, 25 }, Comm.GetBytes(5, 0xC921, 0, 3));
            Assert.Equal(80, Comm.GetBytes(5, 0xC922, 1, 1)[0]);

            // A read gives the device's values, through the facade and through the handler as the read activity
            // runs it: the rules never correct a model that holds new daylight levels with the old tuning.
            Comm.SetBytes(5, 0xC921, 1, 30, 45);
            // Device memory changes behind the model: background and eco from offset 1 of one
            // bank, tuning at offset 1 of the other.
            Comm.SetBytes(5, 0xC922, 1, 75);
            // This read goes through the facade directly, without the handler.
            info.DataHandlerFacade.Read();
            Comm.ProcessQueue();
            Assert.Equal(new byte[] { 30, 45, 75 }, values());
            // The new daylight levels 65 and 80 with the model's old tuning of 75 would break eco
            // <= tuning. A correction run between the two banks' reads would have moved values,
            // and the equality below shows none did.
            Comm.SetBytes(5, 0xC921, 1, 65, 80);
            Comm.SetBytes(5, 0xC922, 1, 95);
            handler.HandleFeatureInfos(ReadWriteStatus.Read, false, false);
            Comm.ProcessQueue();
            Assert.Equal(new byte[] { 65, 80, 95 }, values());
            // Two successful results are expected after the handler's write and read.
            Assert.Equal(new[] { Success.SUCCESSFUL, Success.SUCCESSFUL }, results.Select(r => r.Success));
        }

        [Fact]
        public void MasterViewModelWriteAndVerifyReportsATuningTheDeviceDidNotKeep()
        {
            // Clears the shared memory first, as the test above does.
            Comm.Clear();
            StandInDevice device = Device(null, (FeatureSet.OccupancyDaylight.FeatureId, 2), (FeatureSet.FieldTaskTuning.FeatureId, 1));
            IFeatureInfo info = MergedFttOsdh(device);
            var tuning = (FieldTaskTuningViewModel)((MasterViewModel)info.ViewModel).ViewModels[1];
            var facadeResults = new List<ResultEventArgs>();
            // Collecting both facade events shows how many results the verify raises, whichever of
            // the two events carries them.
            info.DataHandlerFacade.WriteDone += (s, e) => facadeResults.Add(e);
            info.DataHandlerFacade.ReadDone += (s, e) => facadeResults.Add(e);
            var results = new List<ResultEventArgs>();
            IMasterFeatureHandler handler = Handler(info, results);
            // A device that keeps a tuning of 90 whatever is written.
            EventHandler<MemoryWrittenEventArgs> keeps90 = (s, e) =>
            {
                // Offset 1 of bank 0xC922 is where the tuning is written, as the test above reads
                // it. The handler overwrites it with 90 right after each write.
                if (e.MemoryBank == 0xC922 && e.Addr == 1) Comm.SetBytes(5, 0xC922, 1, 90);
            };
            Comm.MemoryWritten += keeps90;
            // The handler is removed in finally because Comm is shared; left attached, it would
            // keep rewriting the tuning in later tests.
            try
            {
                tuning.FieldTaskTuningValue.Value = 95;
                // Writes both handlers' data, then reads it back and compares it with the model.
                info.DataHandlerFacade.WriteAndVerify();
                Comm.ProcessQueue();

                // One result, after both handlers' writes and the read-back.
                ResultEventArgs verified = Assert.Single(facadeResults);
                // The read-back finds 90 against the 95 written and reports a communication error
                // in the reading-after-writing step.
                Assert.Equal((Success.CommunicationError, CommunicationAction.ReadingAfterWriting, DataHandlerStrings.ResourceText05),
                    (verified.Success, verified.CommunicationAction, verified.Message));

                // The same through the handler, as the write activity runs it with verify.
                tuning.FieldTaskTuningValue.Value = 95;
                // Only the second flag differs from the plain write in the test above. With it
                // set, the handler's single result is a communication error as well.
                handler.HandleFeatureInfos(ReadWriteStatus.Write, false, true, false, true);
                Comm.ProcessQueue();
                Assert.Equal(Success.CommunicationError, Assert.Single(results).Success);
            }
            finally
            {
                Comm.MemoryWritten -= keeps90;
            }
        }
    }
}
