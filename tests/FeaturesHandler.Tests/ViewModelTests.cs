using System;
using System.Collections.Generic;
using System.Linq;
using DevLayer;
using FeatureClo;
using FeatureCorridor;
using FeatureEmergency;
using FeatureEol;
using FeatureGenerics.ViewModel;
using FeatureLineSwitch;
using FeatureMtpIndoor;
using FeatureStartFadeUpTime;
using FeatureTouchAndDim;
using FeatureWorkingHours;
using Languages;
using NetworkLayout;
using Utility;
using Xunit;

namespace FeaturesHandler.Tests
{
    /// <summary>Part 5: configured view models from plain values, corrections, combined view models.</summary>
    public class ViewModelTests
    {
        private static StandInDevice Device(StandInDeviceProperties properties = null, params (string Id, int Version)[] features)
        {
            return new StandInDevice(new NetworkNode(5), features.Select(f => (IFeatureSettings)new FeatureSettings(f.Id, f.Version)), properties);
        }

        /// <summary>The single model of a successful result, of its feature and version.</summary>
        private static T Built<T>(ViewableConfigConverterResult result, string featureId, int version) where T : FeatureViewModel
        {
            Assert.True(result.Succeeded, result.ErrorMessage);
            Assert.Equal(featureId, result.FeatureId);
            T model = Assert.IsType<T>(Assert.Single(result.FeatureViewModels));
            Assert.Equal(version, model.FeatureVersion);
            model.Validate();
            Assert.True(model.IsValid);
            return model;
        }

        /// <summary>The model of a result validated as the host does: invalid, with the parameter's message.</summary>
        private static void AssertOutOfRange(ViewableConfigConverterResult result, Func<FeatureViewModel, Parameter> parameter)
        {
            Assert.True(result.Succeeded);
            FeatureViewModel model = Assert.Single(result.FeatureViewModels);
            model.Validate();
            Assert.False(model.IsValid);
            Assert.Equal(ParameterStatus.Error, parameter(model).Status);
            Assert.NotEmpty(parameter(model).StatusMessage);
        }

        [Fact]
        public void SingleValueConvertersBuildTheirModelAndFlagAValueOutOfRange()
        {
            StandInDevice device = Device();

            Assert.Equal(7, Built<EOLViewModelData>(ViewableConfigConverter.GetEolViewModel(device, null, 7), FeatureSet.Eol.FeatureId, 1).EOLValue.Value);
            Assert.True(Built<EOLViewModelData>(ViewableConfigConverter.GetEolViewModel(device, true, null), FeatureSet.Eol.FeatureId, 2).FeatureEnabled);
            Assert.Equal(40000, Built<WorkingHoursViewModelData>(ViewableConfigConverter.GetLightSourceAgeViewModel(device, 40000), FeatureSet.WorkingHours.FeatureId, 2).WorkingHours.Value);
            Assert.Equal(30, Built<AdjustableStartupTimeViewModelData>(ViewableConfigConverter.GetAdjustableStartupTimeViewModel(device, 30), FeatureSet.StartUpFadeTime.FeatureId, 2).AstValue.Value);

            // The percentage wins over the arc power; an arc power level has its own, larger range.
            var percent = Built<EmergencyViewModelData>(ViewableConfigConverter.GetDcEmergencyViewModel(device, true, true, 50, 200), FeatureSet.Emergency.FeatureId, 2);
            Assert.False(percent.LevelInArcPower);
            Assert.True(percent.HasDimmingOption);
            Assert.Equal(50, percent.EmergencyLevel.Value);
            var arcPower = Built<EmergencyViewModelData>(ViewableConfigConverter.GetDcEmergencyViewModel(device, null, null, null, 200), FeatureSet.Emergency.FeatureId, 2);
            Assert.True(arcPower.LevelInArcPower);
            Assert.Equal(200, arcPower.EmergencyLevel.Value);

            AssertOutOfRange(ViewableConfigConverter.GetDcEmergencyViewModel(device, null, null, 200, null), m => ((EmergencyViewModelData)m).EmergencyLevel);
            AssertOutOfRange(ViewableConfigConverter.GetEolViewModel(device, null, 300), m => ((EOLViewModelData)m).EOLValue);
            AssertOutOfRange(ViewableConfigConverter.GetAdjustableStartupTimeViewModel(device, -1), m => ((AdjustableStartupTimeViewModelData)m).AstValue);
        }

        [Fact]
        public void VersionedConvertersPickTheVersionFromTheInputsAndFlagAValueOutOfRange()
        {
            StandInDevice device = Device(null, (FeatureSet.TouchAndDim.FeatureId, 2));

            var voltage = Built<LineSwitchViewModelData>(ViewableConfigConverter.GetLineSwitchViewModel(device, true, 80, 20, null, null, null), FeatureSet.LineSwitch.FeatureId, 1);
            Assert.True(voltage.FeatureEnabled);
            Assert.Equal(80, voltage.HighVoltageLevel.Value);
            Assert.Equal(20, voltage.LowVoltageLevel.Value);
            // Times decide over levels: version 2.
            var timed = Built<LineSwitchViewModelData>(ViewableConfigConverter.GetLineSwitchViewModel(device, null, 80, null, 3, 4, 5), FeatureSet.LineSwitch.FeatureId, 2);
            Assert.Equal(new[] { 80, 3, 4, 5 }, new[] { timed.HighVoltageLevel.Value, timed.FadeOnTime.Value, timed.SwitchOffDelayTime.Value, timed.FadeOffTime.Value });

            var corridor = Built<CorridorViewModelData>(ViewableConfigConverter.GetCorridorModeViewModel(device, null, 254, 50, 10, 2, 60, true, 5), FeatureSet.CorridorMode.FeatureId, 3);
            Assert.Equal(new[] { 254, 50, 10, 2, 60, 5 }, new[] { corridor.NormalLevel.Value, corridor.BackGroundLevel.Value, corridor.FadeDelayTime.Value, corridor.FadeTime.Value, corridor.ProlongTime.Value, corridor.ActivationTime.Value });
            Assert.True(corridor.ProlongTimeInfinite);
            Built<CorridorViewModelData>(ViewableConfigConverter.GetCorridorModeViewModel(device, false, null, null, 10, null, null, null, null), FeatureSet.CorridorMode.FeatureId, 4);

            var touch = Built<TouchAndDimViewModelData>(ViewableConfigConverter.GetTouchAndDimViewModel(device, null, true, 70, true), FeatureSet.TouchAndDim.FeatureId, 2);
            Assert.True(touch.UseLastKnownLevel.Value);
            Assert.Equal(70, touch.BrownOutLevel.Value);
            Assert.True(touch.HasIgnoreToggleLimits);
            Assert.True(touch.IgnoreToggleLimits.Value);
            Assert.False(Built<TouchAndDimViewModelData>(ViewableConfigConverter.GetTouchAndDimViewModel(device, null, null, null, null), FeatureSet.TouchAndDim.FeatureId, 1).HasIgnoreToggleLimits);
            // Enabling needs version 3, which this device does not have.
            var tooNew = ViewableConfigConverter.GetTouchAndDimViewModel(device, true, null, null, null);
            Assert.False(tooNew.Succeeded);
            Assert.Equal(WarningsLanguage.FeatureVersionNotSupported, tooNew.ErrorMessage);
            Assert.Empty(tooNew.FeatureViewModels);

            AssertOutOfRange(ViewableConfigConverter.GetLineSwitchViewModel(device, null, 120, null, null, null, null), m => ((LineSwitchViewModelData)m).HighVoltageLevel);
            AssertOutOfRange(ViewableConfigConverter.GetCorridorModeViewModel(device, null, 300, null, null, null, null, null, null), m => ((CorridorViewModelData)m).NormalLevel);
            AssertOutOfRange(ViewableConfigConverter.GetTouchAndDimViewModel(device, null, null, 101, null), m => ((TouchAndDimViewModelData)m).BrownOutLevel);
        }

        [Fact]
        public void CloConverterBuildsCloOrCloLiteFromPlainValuesAndFlagsASceneOutOfRange()
        {
            StandInDevice device = Device();

            var lite = Built<CloLiteViewModelData>(ViewableConfigConverter.GetCloViewModel(device, true, 50000, 70, null, null, null), FeatureSet.CloLite.FeatureId, 1);
            Assert.True(lite.FeatureEnabled);
            Assert.Equal(50000, lite.MaximumWorkingHours.Value);
            Assert.Equal(70, lite.InitialPowerLevel.Value);

            // Scenes make it CLO even with the lite values; a scene with a missing value is skipped.
            var scenes = new List<Tuple<int?, int?>> { Tuple.Create<int?, int?>(0, 70), Tuple.Create<int?, int?>(20000, null), Tuple.Create<int?, int?>(50000, 100) };
            var clo = Built<CLOViewModelData>(ViewableConfigConverter.GetCloViewModel(device, true, 50000, 70, 3, null, scenes), FeatureSet.Clo.FeatureId, 1);
            Assert.Equal(new[] { 0, 70, 50000, 100 }, clo.Schedule.Parameters.SelectMany(s => new[] { s.WorkingHours.Value, s.DimLevel.Value }));

            // Enabled without any scene is refused; disabled without scenes is a valid, empty CLO.
            var enabledEmpty = ViewableConfigConverter.GetCloViewModel(device, true, null, null, null, null, null);
            Assert.False(enabledEmpty.Succeeded);
            Assert.Equal(WarningsLanguage.InputsCorrectForFeature, enabledEmpty.ErrorMessage);
            Assert.Empty(Built<CLOViewModelData>(ViewableConfigConverter.GetCloViewModel(device, false, null, null, null, null, null), FeatureSet.Clo.FeatureId, 1).Schedule.Parameters);

            AssertOutOfRange(ViewableConfigConverter.GetCloViewModel(device, null, null, null, null, null, new List<Tuple<int?, int?>> { Tuple.Create<int?, int?>(0, 120) }),
                m => ((CLOViewModelData)m).Schedule.Parameters[0].DimLevel);
            AssertOutOfRange(ViewableConfigConverter.GetCloViewModel(device, null, 50000, 120, null, null, null), m => ((CloLiteViewModelData)m).InitialPowerLevel);
        }

        [Fact]
        public void CloConvertedToCloLiteKeepsItsSchedule()
        {
            StandInDevice device = Device();
            var scenes = new List<Tuple<int?, int?>> { Tuple.Create<int?, int?>(0, 65), Tuple.Create<int?, int?>(30000, 80), Tuple.Create<int?, int?>(60000, 100) };
            FeatureViewModel clo = ViewableConfigConverter.GetCloViewModel(device, true, null, null, null, null, scenes).FeatureViewModels.Single();

            var lite = Built<CloLiteViewModelData>(ViewableConfigConverter.ConvertCloToCloLiteViewModel(device, clo), FeatureSet.CloLite.FeatureId, 1);

            Assert.True(lite.FeatureEnabled);
            Assert.Equal(65, lite.InitialPowerLevel.Value);
            Assert.Equal(60000, lite.MaximumWorkingHours.Value);
            var notClo = ViewableConfigConverter.ConvertCloToCloLiteViewModel(device, lite);
            Assert.False(notClo.Succeeded);
            Assert.Equal(FeatureSet.CloLite.FeatureId, notClo.FeatureId);
            Assert.Equal(WarningsLanguage.InputsCorrectForFeature, notClo.ErrorMessage);
        }

        [Fact]
        public void MtpIndoorConverterSelectsTheNtcOptionAndKeepsTheDeviceMinimumDimLevel()
        {
            StandInDevice device = Device(new StandInDeviceProperties { MinimumDimLevel = 20 });

            var mtp = Built<MTPIndoorViewModelData>(
                ViewableConfigConverter.GetMtpIndoorViewModel(device, true, null, "with " + ScenarioModelLanguage.MtpIndoorRResistorMode, 4000, 10000, 9000, 12000, 40),
                FeatureSet.MtpIndoor.FeatureId, 3);
            Assert.Equal(MTPIndoorViewModelData.NtcOptions.RResistorMode, mtp.SelectedResistance.Value);
            Assert.Equal(new[] { MTPIndoorViewModelData.NtcOptions.Ntc100K, MTPIndoorViewModelData.NtcOptions.R100, MTPIndoorViewModelData.NtcOptions.RResistorMode, MTPIndoorViewModelData.NtcOptions.ResistorMode },
                mtp.AvailableResistances.Select(o => o.Name));
            Assert.Equal(new[] { 4000, 10000, 9000, 12000, 40 }, new[] { mtp.BetaValue.Value, mtp.ResistanceValue.Value, mtp.Schedule.RStartDim.Value, mtp.Schedule.RStopDim.Value, mtp.Schedule.DimLevel.Value });
            Assert.True(Built<MTPIndoorViewModelData>(ViewableConfigConverter.GetMtpIndoorViewModel(device, true, true, string.Empty, null, null, null, null, null), FeatureSet.MtpIndoor.FeatureId, 4).LightEnginesEnabled.Value);

            var unknown = ViewableConfigConverter.GetMtpIndoorViewModel(device, null, null, "thermistor", null, null, null, null, null);
            Assert.False(unknown.Succeeded);
            Assert.Equal(WarningsLanguage.InputsCorrectForFeature, unknown.ErrorMessage);
            var noDevice = ViewableConfigConverter.GetMtpIndoorViewModel(null, null, null, string.Empty, null, null, null, null, null);
            Assert.Equal((ScenarioModelLanguage.FeatureControlDialogPresenter_DialogTitle, false, ScenarioModelLanguage.ReplayScriptVerifyDeviceType), (noDevice.FeatureId, noDevice.Succeeded, noDevice.ErrorMessage));

            // Below the device's minimum dim level.
            AssertOutOfRange(ViewableConfigConverter.GetMtpIndoorViewModel(device, null, null, string.Empty, null, null, null, null, 10), m => ((MTPIndoorViewModelData)m).Schedule.DimLevel);
        }
    }
}
