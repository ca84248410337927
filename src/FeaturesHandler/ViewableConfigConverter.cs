/*
 * Turns loose, nullable per-feature inputs into initialized feature view models for a device. Each
 * public builder first picks a feature version, either fixed or chosen from which inputs are
 * present. It then finds the plugin through FeaturePluginLoader.FindPlugin, asks it for a view
 * model of that version, unsubscribes its events, initializes it from device.DeviceProperties and
 * casts it to the feature's concrete data type. After that it copies every non-null input over the
 * initialized values, so a null input means keep what came from the device. Every outcome is a
 * ViewableConfigConverterResult, holding either success with the view model or failure with a
 * warning text. Private helpers serve the Dynadimmer builder: they turn degree, minute and second
 * parts into signed coordinates, compute a midnight shift in minutes and map schedule times onto a
 * two-day reference window.
 */
namespace FeaturesHandler
{
    using DeviceLayerInterface;
    using FeatureAlo;
    using FeatureAloMin;
    using FeatureAoc;
    using FeatureClo;
    using FeatureControlsInterfaceSelection;
    using FeatureCorridor;
    using FeatureDynadimmer;
    using FeatureEmergency;
    using FeatureEol;
    using FeatureGenerics.Interfaces;
    using FeatureGenerics.ViewModel;
    using FeatureLineSwitch;
    using FeatureMinDimLevel1To10V;
    using FeatureMtpIndoor;
    using FeatureStartFadeUpTime;
    using FeatureTouchAndDim;
    using FeatureWorkingHours;
    using Languages;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Utility;
    using Utility.Types;
    using Utility.Types.Features;
    using Calculation = Utility.Calculation;

    /// <summary>
    /// Static helper class for all classes which need to connect to the generic FeatureHandler without knowing any specific FeatureViewModels
    /// </summary>
    public static class ViewableConfigConverter
    {
        #region Public Methods and Operators

        /// <summary>
        /// Gets the AOC feature viewmodel.
        /// </summary>
        /// <param name="device">
        /// The device.
        /// </param>
        /// <param name="enabled">
        /// The enabled.
        /// </param>
        /// <param name="externalRSet">
        /// The external r set.
        /// </param>
        /// <param name="current">
        /// The current.
        /// </param>
        /// <returns>
        /// The <see cref="ViewableConfigConverterResult"/>.
        /// </returns>
        public static ViewableConfigConverterResult GetAocViewModel(IDevice device, bool? enabled, bool? externalRSet, int? current)
        {
            // AOC is always requested at version 1, whatever inputs are given.
            var featureVersion = 1;
            var featureId = FeatureSet.Aoc.FeatureId;
            var feature = FeaturePluginLoader.FindPlugin(featureId);

            // A plugin that cannot be found gives a failure result that carries the feature id and
            // a warning text instead of a view model. Every builder in this class opens with this
            // same check.
            if (feature == null)
            {
                return new ViewableConfigConverterResult(featureId, false, WarningsLanguage.FeatureHandlerDidntInitializeCorrectly);
            }

            // Every builder uses this same order: get the model for the version, unsubscribe its
            // events, then initialize it from the device properties. The input values are assigned
            // only after that, so they replace what initialization read from the device.
            var viewModel = feature.GetViewModel(featureVersion);
            viewModel.UnsubscribeEvents();
            feature.InitializeViewModel(device.DeviceProperties, viewModel);
            // The as cast yields null when the plugin hands back a different model type. That case
            // is reported below as an input failure, not as a plugin failure.
            var concreteModel = viewModel as AocViewModelData;

            if (concreteModel == null)
            {
                return new ViewableConfigConverterResult(featureId, false, WarningsLanguage.InputsCorrectForFeature);
            }

            // A null enabled flag leaves the enabled state that initialization read from the
            // device.
            if (enabled != null)
            {
                viewModel.FeatureEnabled = (bool)enabled;
            }

            // Only an explicit true switches the enabling mode to External. A false or null value
            // leaves whatever mode initialization chose, so false does not force any other mode.
            if (externalRSet != null && (bool)externalRSet)
            {
                concreteModel.EnablingMode = AocViewModelData.AocEnablingMode.External;
            }

            if (current != null)
            {
                // The cast cannot throw here because the null check above guards it.
                concreteModel.AocValue.Value = (int)current;
            }

            // A success result carries the view model itself, so the caller gets the same object
            // this method configured.
            return new ViewableConfigConverterResult(FeatureSet.Aoc.FeatureId, true, viewModel);
        }

        /// <summary>
        /// The get clo view model.
        /// </summary>
        /// <param name="device">
        /// The device.
        /// </param>
        /// <param name="enable">
        /// The enable.
        /// </param>
        /// <param name="maximumWorkingHours">
        /// The maximum working hours.
        /// </param>
        /// <param name="initialPowerLevel">
        /// The initial power level.
        /// </param>
        /// <param name="numberOfScenes">
        /// The number of scenes.
        /// </param>
        /// <param name="finalPowerLevel">
        /// The final power level.
        /// </param>
        /// <param name="schedulerScenes">
        /// The scheduler scenes.
        /// </param>
        /// <returns>
        /// The <see cref="ViewableConfigConverterResult"/>.
        /// </returns>
        public static ViewableConfigConverterResult GetCloViewModel(
           IDevice device,
           bool? enable,
           int? maximumWorkingHours,
           int? initialPowerLevel,
           int? numberOfScenes,
           int? finalPowerLevel,
           List<Tuple<int?, int?>> schedulerScenes)
        {
            // CLO-Lite is chosen only when both maximum working hours and initial power level are
            // given and the scene list is null or empty. For example, hours 50000 with level 80
            // and no scenes gives CLO-Lite. The same call with one scene goes to the CLO branch,
            // where those two values are not used.
            if (maximumWorkingHours != null && initialPowerLevel != null && (schedulerScenes == null || !schedulerScenes.Any()))
            {
                // CLO-Lite
                var featureVersion = 1;
                // CLO-Lite is requested at version 1 under its own feature id, which is separate
                // from the CLO id used below.
                var featureId = FeatureSet.CloLite.FeatureId;
                var feature = FeaturePluginLoader.FindPlugin(featureId);

                if (feature == null)
                {
                    return new ViewableConfigConverterResult(featureId, false, WarningsLanguage.FeatureHandlerDidntInitializeCorrectly);
                }

                var viewModel = feature.GetViewModel(featureVersion);
                viewModel.UnsubscribeEvents();
                feature.InitializeViewModel(device.DeviceProperties, viewModel);
                var concreteModel = viewModel as CloLiteViewModelData;

                if (concreteModel == null)
                {
                    return new ViewableConfigConverterResult(featureId, false, WarningsLanguage.InputsCorrectForFeature);
                }

                // Enable is optional in the CLO-Lite branch. When it is null, the device's enabled
                // state is kept.
                if (enable != null)
                {
                    viewModel.FeatureEnabled = (bool)enable;
                }

                // Both casts are safe because the branch condition already required both values to
                // be non-null.
                concreteModel.MaximumWorkingHours.Value = (int)maximumWorkingHours;
                concreteModel.InitialPowerLevel.Value = (int)initialPowerLevel;

                return new ViewableConfigConverterResult(FeatureSet.CloLite.FeatureId, true, viewModel);
            }

            // CLO
            {
                // This block is also reached when only one of maximum working hours or initial
                // power level was given. In that case the single value is dropped.
                var featureVersion = 1;
                var featureId = FeatureSet.Clo.FeatureId;
                var feature = FeaturePluginLoader.FindPlugin(featureId);

                if (feature == null)
                {
                    return new ViewableConfigConverterResult(featureId, false, WarningsLanguage.FeatureHandlerDidntInitializeCorrectly);
                }

                var viewModel = feature.GetViewModel(featureVersion);
                viewModel.UnsubscribeEvents();
                feature.InitializeViewModel(device.DeviceProperties, viewModel);
                var concreteModel = viewModel as CLOViewModelData;

                if (concreteModel == null)
                {
                    return new ViewableConfigConverterResult(featureId, false, WarningsLanguage.InputsCorrectForFeature);
                }

                if (enable != null)
                {
                    viewModel.FeatureEnabled = (bool)enable;
                }

                // The schedule is emptied even when no scenes are supplied. On the no-scene
                // success path, the returned CLO model therefore has an empty schedule, not the
                // device's schedule.
                concreteModel.Schedule.Parameters.Clear();

                if (schedulerScenes != null && schedulerScenes.Any())
                {
                    foreach (var tuple in schedulerScenes)
                    {
                        // A tuple with a null working-hours or dim-level part is skipped quietly
                        // rather than failing the call. A list made only of incomplete tuples
                        // still returns success with an empty schedule.
                        if (tuple.Item1 != null && tuple.Item2 != null)
                        {
                            // Each scene is built from the model's step value, maximum burning
                            // hours and maximum dim level. This keeps its limits consistent with
                            // the model it is added to.
                            var newScene = new CLOScene(concreteModel.StepValue, concreteModel.MaxBurningHours, concreteModel.MaxDimLevel);
                            newScene.WorkingHours.Value = (int)tuple.Item1;
                            newScene.DimLevel.Value = (int)tuple.Item2;
                            concreteModel.Schedule.Parameters.Add(newScene);
                        }
                    }

                    // Any non-empty scene list returns success, whatever the enable input says.
                    return new ViewableConfigConverterResult(FeatureSet.Clo.FeatureId, true, viewModel);
                }

                // This point is reached only without scenes. The call succeeds when enable is
                // absent or false. Enable true with no scenes falls through to the failure below:
                // for example, enable true with an empty list returns InputsCorrectForFeature.
                var noEnableInput = enable == null;
                // The scene part of this test always holds here, because a non-empty list has
                // already returned above.
                var disabledWithoutScenes = enable == false && (schedulerScenes == null || !schedulerScenes.Any());

                if (noEnableInput || disabledWithoutScenes)
                {
                    return new ViewableConfigConverterResult(FeatureSet.Clo.FeatureId, true, viewModel);
                }
            }

            // Only the CLO case of enable true with no scenes reaches this failure.
            return new ViewableConfigConverterResult(FeatureSet.Clo.FeatureId, false, WarningsLanguage.InputsCorrectForFeature);
        }

        /// <summary>
        /// The convert clo to clo-lite view model.
        /// </summary>
        /// <param name="device">
        /// The device.
        /// </param>
        /// <param name="cloViewModel">
        /// The clo view model.
        /// </param>
        /// <returns>
        /// The <see cref="ViewableConfigConverterResult"/>.
        /// </returns>
        public static ViewableConfigConverterResult ConvertCloToCloLiteViewModel(IDevice device, FeatureViewModel cloViewModel)
        {
            // The CLO plugin lookup only gates the conversion: if it is missing, the failure is
            // reported under the CLO id. The output model comes from the CLO-Lite plugin further
            // down.
            var cloFeatureId = FeatureSet.Clo.FeatureId;
            var cloFeature = FeaturePluginLoader.FindPlugin(cloFeatureId);

            if (cloFeature == null)
            {
                return new ViewableConfigConverterResult(cloFeatureId, false, WarningsLanguage.FeatureHandlerDidntInitializeCorrectly);
            }

            // The source must be a CLOViewModel. Any other model type, including null, fails under
            // the CLO-Lite id before the CLO-Lite plugin is looked up.
            var convertCLOConfig = cloViewModel as CLOViewModel;

            if (convertCLOConfig == null)
            {
                return new ViewableConfigConverterResult(FeatureSet.CloLite.FeatureId, false, WarningsLanguage.InputsCorrectForFeature);
            }

            var featureVersion = 1;
            var cloLiteFeatureId = FeatureSet.CloLite.FeatureId;
            var cloLiteFeature = FeaturePluginLoader.FindPlugin(cloLiteFeatureId);

            if (cloLiteFeature == null)
            {
                return new ViewableConfigConverterResult(cloLiteFeatureId, false, WarningsLanguage.FeatureHandlerDidntInitializeCorrectly);
            }

            // A fresh CLO-Lite model is built and initialized from the device first. The CLO
            // values are then laid over it.
            var cloLiteViewModel = cloLiteFeature.GetViewModel(featureVersion);
            cloLiteViewModel.UnsubscribeEvents();
            cloLiteFeature.InitializeViewModel(device.DeviceProperties, cloLiteViewModel);
            var concreteCloLiteModel = cloLiteViewModel as CloLiteViewModelData;

            if (concreteCloLiteModel == null)
            {
                return new ViewableConfigConverterResult(cloLiteFeatureId, false, WarningsLanguage.InputsCorrectForFeature);
            }

            // The enabled state is copied only when the source model exposes an enable flag.
            // Otherwise the CLO-Lite model keeps the state read from the device.
            if (convertCLOConfig.HasEnabled)
            {
                concreteCloLiteModel.FeatureEnabled = convertCLOConfig.FeatureEnabled;
            }

            // The CLO schedule is handed over whole. How scenes map to CLO-Lite values is left to
            // SetSchedule on the CLO-Lite model.
            concreteCloLiteModel.SetSchedule(convertCLOConfig.Schedule);

            return new ViewableConfigConverterResult(FeatureSet.CloLite.FeatureId, true, cloLiteViewModel);
        }

        /// <summary>
        /// The get dynadimmer view model.
        /// </summary>
        /// <param name="device">
        /// The device.
        /// </param>
        /// <param name="enable">
        /// The enable.
        /// </param>
        /// <param name="overRide">
        /// The over ride.
        /// </param>
        /// <param name="timeBased">
        /// The time based.
        /// </param>
        /// <param name="midnightShift">
        /// The midnight shift.
        /// </param>
        /// <param name="schedulerScenes">
        /// List of schedules
        /// </param>
        /// <param name="latitudeDeg">
        /// The latitude deg.
        /// </param>
        /// <param name="latitudeMin">
        /// The latitude min.
        /// </param>
        /// <param name="latitudeS">
        /// The latitude s.
        /// </param>
        /// <param name="longitudeDeg">
        /// The longitude deg.
        /// </param>
        /// <param name="longitudeMin">
        /// The longitude min.
        /// </param>
        /// <param name="longitudeS">
        /// The longitude s.
        /// </param>
        /// <param name="timeZone">
        /// The time zone.
        /// </param>
        /// <param name="daylightSaving">
        /// The daylight saving.
        /// </param>
        /// <param name="northSelected">
        /// The north selected.
        /// </param>
        /// <param name="southSelected">
        /// The south selected.
        /// </param>
        /// <param name="eastSelected">
        /// The east selected.
        /// </param>
        /// <param name="westSelected">
        /// The west selected.
        /// </param>
        /// <returns>
        /// The <see cref="ViewableConfigConverterResult"/>.
        /// </returns>
        public static ViewableConfigConverterResult GetDynadimmerViewModel(
           IDevice device,
           bool? enable,
           bool? overRide,
           bool? timeBased,
           int? midnightShift,
           List<Tuple<string, int?, int?>> schedulerScenes,
           int? latitudeDeg,
           int? latitudeMin,
           int? latitudeS,
           int? longitudeDeg,
           int? longitudeMin,
           int? longitudeS,
           int? timeZone,
           bool? daylightSaving,
           bool? northSelected,
           bool? southSelected,
           bool? eastSelected,
           bool? westSelected)
        {
            // Dynadimmer is always requested at version 4.
            var featureVersion = 4;
            var featureId = FeatureSet.Dynadim.FeatureId;
            var feature = FeaturePluginLoader.FindPlugin(featureId);

            if (feature == null)
            {
                return new ViewableConfigConverterResult(featureId, false, WarningsLanguage.FeatureHandlerDidntInitializeCorrectly);
            }

            var viewModel = feature.GetViewModel(featureVersion);
            viewModel.UnsubscribeEvents();
            feature.InitializeViewModel(device.DeviceProperties, viewModel);
            var concreteModel = viewModel as DynadimmerViewModelData;

            if (concreteModel == null)
            {
                return new ViewableConfigConverterResult(featureId, false, WarningsLanguage.InputsCorrectForFeature);
            }

            // When the device also carries the controls interface selection feature, the model is
            // marked as having no enable flag. The enable input is then ignored entirely.
            if (device.Features.Any(x => x.FeatureId.Equals(FeatureSet.ControlsInterfaceSelection.FeatureId)))
            {
                viewModel.HasEnabled = false;
            }
            else
            {
                if (enable != null)
                {
                    viewModel.FeatureEnabled = (bool)enable;
                }
            }

            // Supplying an override value also sets HasOverride, so the override option counts as
            // present on the model.
            if (overRide != null)
            {
                concreteModel.OverrideEnabled.Value = (bool)overRide;
                concreteModel.HasOverride = true;
            }

            if (timeBased != null)
            {
                // TimeBased must be set before the scenes are parsed, because ParseScheduleTime
                // reads it to decide whether times are remapped.
                concreteModel.TimeBased.Value = (bool)timeBased;
            }

            // An explicit midnight shift takes priority. All location and time-zone inputs are
            // then ignored.
            if (midnightShift != null)
            {
                concreteModel.MidnightOffset.Value = (int)midnightShift;
            }
            else
            {
                // A coordinate is built only when its degree, minute and second parts are all
                // present. Otherwise it is null, and CalculateMidnightShift then returns null.
                var latitude = CreatePolarCoordinate(latitudeDeg, latitudeMin, latitudeS);
                var longitude = CreatePolarCoordinate(longitudeDeg, longitudeMin, longitudeS);
                var midnight = CalculateMidnightShift(latitude, longitude, timeZone, daylightSaving, northSelected, southSelected, eastSelected, westSelected);

                // If the shift cannot be calculated, the offset stays as initialized from the
                // device and no warning is raised.
                if (midnight != null)
                {
                    concreteModel.MidnightOffset.Value = (int)midnight;
                }
            }

            if (schedulerScenes != null && schedulerScenes.Any())
            {
                // Unlike the CLO builder, the Dynadimmer schedule is cleared only when replacement
                // scenes are given. Otherwise the device's schedule stays in place.
                concreteModel.Schedule.Parameters.Clear();

                foreach (var tuple in schedulerScenes)
                {
                    // A scene missing its time, dim level or fade time fails the whole call.
                    // Scenes already added stay on the local model, but the failure result does
                    // not return it.
                    if (string.IsNullOrWhiteSpace(tuple.Item1) || tuple.Item2 == null || tuple.Item3 == null)
                    {
                        return new ViewableConfigConverterResult(FeatureSet.Dynadim.FeatureId, false, WarningsLanguage.Dynadimmer_SceneIncomplete);
                    }

                    // The time text is parsed against this model, because its TimeBased flag and
                    // start and end hours decide the mapping.
                    var time = ParseScheduleTime(concreteModel, tuple.Item1);

                    if (time == null)
                    {
                        // The warning is formatted with the raw time text so the caller can see
                        // which entry could not be read.
                        return new ViewableConfigConverterResult(FeatureSet.Dynadim.FeatureId, false, string.Format(WarningsLanguage.Dynadimmer_CompileWrongFormat, tuple.Item1));
                    }

                    var newScene = new DynadimScene();
                    // The casts are safe: the time was checked for null above, and both numbers
                    // were checked in the completeness test.
                    newScene.Time.Value = (DateTime)time;
                    newScene.DimLevel.Value = (int)tuple.Item2;
                    newScene.FadeTime.Value = (int)tuple.Item3;
                    concreteModel.Schedule.Parameters.Add(newScene);
                }

                return new ViewableConfigConverterResult(FeatureSet.Dynadim.FeatureId, true, viewModel);
            }

            // With no scenes, the same rule as in the CLO builder applies: success when enable is
            // absent or false, failure when enable is true.
            var noEnableInput = enable == null;
            var disabledWithoutScenes = enable == false && (schedulerScenes == null || !schedulerScenes.Any());

            if (noEnableInput || disabledWithoutScenes)
            {
                return new ViewableConfigConverterResult(FeatureSet.Dynadim.FeatureId, true, viewModel);
            }

            return new ViewableConfigConverterResult(FeatureSet.Dynadim.FeatureId, false, WarningsLanguage.InputsCorrectForFeature);
        }

        /// <summary>
        /// The get line switch view model.
        /// </summary>
        /// <param name="device">
        /// The device.
        /// </param>
        /// <param name="enable">
        /// The enable.
        /// </param>
        /// <param name="highVLevel">
        /// The high v level.
        /// </param>
        /// <param name="lowVLevel">
        /// The low v level.
        /// </param>
        /// <param name="fadeOnTime">
        /// The fade on time.
        /// </param>
        /// <param name="switchOffDelayTime">
        /// The switch off delay time.
        /// </param>
        /// <param name="fadeOffTime">
        /// The fade off time.
        /// </param>
        /// <returns>
        /// The <see cref="ViewableConfigConverterResult"/>.
        /// </returns>
        public static ViewableConfigConverterResult GetLineSwitchViewModel(
           IDevice device,
           bool? enable,
           int? highVLevel,
           int? lowVLevel,
           int? fadeOnTime,
           int? switchOffDelayTime,
           int? fadeOffTime)
        {
            // The version comes from which inputs are present. The default is 3. Any voltage level
            // gives 1, and any timing value gives 2. The timing test runs second, so it wins: high
            // level 200 with fade-on time 5 gives version 2.
            var featureVersion = 3;

            if (highVLevel != null || lowVLevel != null)
            {
                featureVersion = 1;
            }

            if (fadeOnTime != null || switchOffDelayTime != null || fadeOffTime != null)
            {
                featureVersion = 2;
            }

            var featureId = FeatureSet.LineSwitch.FeatureId;
            var feature = FeaturePluginLoader.FindPlugin(featureId);

            if (feature == null)
            {
                return new ViewableConfigConverterResult(featureId, false, WarningsLanguage.FeatureHandlerDidntInitializeCorrectly);
            }

            // The model type requested depends on the version picked above. Fields a version lacks
            // are still assigned whenever their input is non-null.
            var viewModel = feature.GetViewModel(featureVersion);
            viewModel.UnsubscribeEvents();
            feature.InitializeViewModel(device.DeviceProperties, viewModel);
            var concreteModel = viewModel as LineSwitchViewModelData;

            if (concreteModel == null)
            {
                return new ViewableConfigConverterResult(featureId, false, WarningsLanguage.InputsCorrectForFeature);
            }

            // A device with controls interface selection gets no enable flag, and the enable input
            // is dropped, as in the Dynadimmer builder.
            if (device.Features.Any(x => x.FeatureId.Equals(FeatureSet.ControlsInterfaceSelection.FeatureId)))
            {
                viewModel.HasEnabled = false;
            }
            else if (enable != null)
            {
                viewModel.FeatureEnabled = (bool)enable;
            }

            // Each level and time below is written only when supplied. Absent values keep the
            // figures read from the device.
            if (highVLevel != null)
            {
                concreteModel.HighVoltageLevel.Value = (int)highVLevel;
            }

            if (lowVLevel != null)
            {
                concreteModel.LowVoltageLevel.Value = (int)lowVLevel;
            }

            if (fadeOnTime != null)
            {
                concreteModel.FadeOnTime.Value = (int)fadeOnTime;
            }

            if (switchOffDelayTime != null)
            {
                concreteModel.SwitchOffDelayTime.Value = (int)switchOffDelayTime;
            }

            if (fadeOffTime != null)
            {
                concreteModel.FadeOffTime.Value = (int)fadeOffTime;
            }

            // No combination of these inputs is rejected. After the plugin and type checks, the
            // call always succeeds.
            return new ViewableConfigConverterResult(FeatureSet.LineSwitch.FeatureId, true, viewModel);
        }

        /// <summary>
        /// The get zero to ten v view model.
        /// </summary>
        /// <param name="device">
        /// The device.
        /// </param>
        /// <param name="enable">
        /// The enable.
        /// </param>
        /// <param name="percentage">
        /// The percentage.
        /// </param>
        /// <param name="curve">
        /// The curve.
        /// </param>
        /// <returns>
        /// The <see cref="ViewableConfigConverterResult"/>.
        /// </returns>
        public static ViewableConfigConverterResult GetZeroToTenVViewModel(IDevice device, bool? enable, int? percentage, string curve)
        {
            // The 1-10V minimum dim level feature is always requested at version 3.
            var featureVersion = 3;
            var featureName = ScenarioModelLanguage.FeatureControlDialogPresenter_DialogTitle;
            var messageText = ScenarioModelLanguage.ReplayScriptVerifyDeviceType;

            // Unlike most builders here, a null device is caught. The result then carries the
            // dialog title text in its id slot and a device-type message.
            if (device == null)
            {
                return new ViewableConfigConverterResult(featureName, false, messageText);
            }

            var featureId = FeatureSet.MinDimLevelOneToTenVolt.FeatureId;
            var feature = FeaturePluginLoader.FindPlugin(featureId);

            if (feature == null)
            {
                return new ViewableConfigConverterResult(featureId, false, WarningsLanguage.FeatureHandlerDidntInitializeCorrectly);
            }

            // Device values are loaded before the view model is initialized from
            // device.DeviceProperties. GetDimmingInterfaceViewModel uses the same order.
            device.LoadDeviceValues(false);

            var viewModel = feature.GetViewModel(featureVersion);
            viewModel.UnsubscribeEvents();
            feature.InitializeViewModel(device.DeviceProperties, viewModel);
            var concreteModel = viewModel as MinDimLevel1To10VViewModel;

            if (concreteModel == null)
            {
                return new ViewableConfigConverterResult(featureId, false, WarningsLanguage.InputsCorrectForFeature);
            }

            if (enable != null)
            {
                // The enabled flag is set on the concrete model here. Both references point to the
                // same object, so the effect matches setting it on viewModel.
                concreteModel.FeatureEnabled = (bool)enable;
            }

            if (percentage != null)
            {
                concreteModel.LightLevel.Value = (int)percentage;
            }

            // Callers pass string.Empty to keep the current curve. A null value is not equal to
            // string.Empty, so it goes on to the lookup.
            if (curve != string.Empty)
            {
                // Curves are matched by their display value. The key of the first entry with that
                // value becomes the selection. A curve name not in AvailableCurves fails with
                // ErrorReplayScriptCurveOutOfRange.
                if (concreteModel.AvailableCurves.ContainsValue(curve))
                {
                    concreteModel.CurveSelection.Value = concreteModel.AvailableCurves.FirstOrDefault(x => x.Value == curve).Key;
                }
                else
                {
                    return new ViewableConfigConverterResult(FeatureSet.MinDimLevelOneToTenVolt.FeatureId, false, WarningsLanguage.ErrorReplayScriptCurveOutOfRange);
                }
            }

            return new ViewableConfigConverterResult(FeatureSet.MinDimLevelOneToTenVolt.FeatureId, true, viewModel);
        }

        /// <summary>
        /// The get dimming interface view model.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="selectedInterface">The selected interface.</param>
        /// <returns>
        /// The <see cref="ViewableConfigConverterResult"/>.
        /// </returns>
        public static ViewableConfigConverterResult GetDimmingInterfaceViewModel(IDevice device, string selectedInterface)
        {
            // These two texts form the failure result for a null device, in the same shape as the
            // other device-checking builders.
            var featureName = ScenarioModelLanguage.FeatureControlDialogPresenter_DialogTitle;
            var messageText = ScenarioModelLanguage.ReplayScriptVerifyDeviceType;

            if (device == null)
            {
                return new ViewableConfigConverterResult(featureName, false, messageText);
            }

            // The device's own controls interface selection version is used only when it has that
            // feature and its DisplayName equals ControlDialogRDTXX. Any other device is built at
            // version 3.
            var featureVersion = device.Features.Any(x => x.FeatureId.Equals(FeatureSet.ControlsInterfaceSelection.FeatureId) && device.DisplayName.Equals(ScenarioModelLanguage.ControlDialogRDTXX))
               ? device.Features.First(x => x.FeatureId.Equals(FeatureSet.ControlsInterfaceSelection.FeatureId)).FeatureVersion
               : 3;

            var featureId = FeatureSet.ControlsInterfaceSelection.FeatureId;
            var feature = FeaturePluginLoader.FindPlugin(featureId);

            if (feature == null)
            {
                return new ViewableConfigConverterResult(featureId, false, WarningsLanguage.FeatureHandlerDidntInitializeCorrectly);
            }

            // Device values are reloaded before initialization, in the same order as in
            // GetZeroToTenVViewModel.
            device.LoadDeviceValues(false);

            var viewModel = feature.GetViewModel(featureVersion);
            viewModel.UnsubscribeEvents();
            feature.InitializeViewModel(device.DeviceProperties, viewModel);
            var concreteModel = viewModel as ControlsInterfaceSelectionViewModel;

            if (concreteModel == null)
            {
                return new ViewableConfigConverterResult(featureId, false, WarningsLanguage.InputsCorrectForFeature);
            }

            // The interface is found by exact, case-sensitive name. The index of the first match
            // is passed to SetSelectedInterface. An unknown or null name matches nothing, and the
            // call still succeeds with the selection as initialized.
            var match = concreteModel.AvailableInterfaces.Parameters.FirstOrDefault(p => p.Name.Equals(selectedInterface));

            if (match != null)
            {
                concreteModel.SetSelectedInterface(concreteModel.AvailableInterfaces.Parameters.IndexOf(match));
            }

            return new ViewableConfigConverterResult(featureId, true, viewModel);
        }

        /// <summary>
        /// The get mtp indoor view model.
        /// </summary>
        /// <param name="device">
        /// The device.
        /// </param>
        /// <param name="enable">
        /// The enable.
        /// </param>
        /// <param name="zentevikLedLightEngines">
        /// The zentevik LED light engines.
        /// </param>
        /// <param name="ntc">
        /// The NTC.
        /// </param>
        /// <param name="beta">
        /// The beta.
        /// </param>
        /// <param name="resistance">
        /// The resistance.
        /// </param>
        /// <param name="startDim">
        /// The start dim.
        /// </param>
        /// <param name="stopDim">
        /// The stop dim.
        /// </param>
        /// <param name="dimLevel">
        /// The dim level.
        /// </param>
        /// <returns>
        /// The <see cref="ViewableConfigConverterResult"/>.
        /// </returns>
        public static ViewableConfigConverterResult GetMtpIndoorViewModel(
           IDevice device,
           bool? enable,
           bool? zentevikLedLightEngines,
           string ntc,
           int? beta,
           int? resistance,
           int? startDim,
           int? stopDim,
           int? dimLevel)
        {
            // These texts form the failure result for a null device, as in the other builders with
            // that check.
            var featureName = ScenarioModelLanguage.FeatureControlDialogPresenter_DialogTitle;
            var messageText = ScenarioModelLanguage.ReplayScriptVerifyDeviceType;

            if (device == null)
            {
                return new ViewableConfigConverterResult(featureName, false, messageText);
            }

            // The default is 4. Enable or any dimming-schedule input lowers it to 3, and a
            // light-engines value sets it back to 4 because that test runs last. For example,
            // enable alone gives 3, while enable with the light-engines flag gives 4.
            var featureVersion = 4;

            if (enable != null || startDim != null || stopDim != null || dimLevel != null)
            {
                featureVersion = 3;
            }

            if (zentevikLedLightEngines != null)
            {
                featureVersion = 4;
            }

            var featureId = FeatureSet.MtpIndoor.FeatureId;
            var feature = FeaturePluginLoader.FindPlugin(featureId);

            if (feature == null)
            {
                return new ViewableConfigConverterResult(featureId, false, WarningsLanguage.FeatureHandlerDidntInitializeCorrectly);
            }

            var viewModel = feature.GetViewModel(featureVersion);
            viewModel.UnsubscribeEvents();
            feature.InitializeViewModel(device.DeviceProperties, viewModel);

            // The pattern match binds concreteModel and also rejects a null or differently typed
            // model.
            if (!(viewModel is MTPIndoorViewModelData concreteModel))
            {
                return new ViewableConfigConverterResult(featureId, false, WarningsLanguage.InputsCorrectForFeature);
            }

            if (enable != null)
            {
                concreteModel.FeatureEnabled = (bool)enable;
            }

            if (zentevikLedLightEngines != null)
            {
                concreteModel.LightEnginesEnabled.Value = (bool)zentevikLedLightEngines;
            }

            if (beta != null)
            {
                concreteModel.BetaValue.Value = (int)beta;
            }

            if (resistance != null)
            {
                concreteModel.ResistanceValue.Value = (int)resistance;
            }

            // The stop, start and dim level values all go into the model's Schedule, not onto the
            // model directly.
            if (stopDim != null)
            {
                concreteModel.Schedule.RStopDim.Value = (int)stopDim;
            }

            if (startDim != null)
            {
                concreteModel.Schedule.RStartDim.Value = (int)startDim;
            }

            if (dimLevel != null)
            {
                concreteModel.Schedule.DimLevel.Value = (int)dimLevel;
            }

            // Callers pass string.Empty to skip this step. A null value is not equal to
            // string.Empty and would reach the Contains calls.
            if (ntc != string.Empty)
            {
                // The text is tested against each mode string in this order, and the first
                // substring match wins. Reordering the checks changes the result for any text that
                // contains more than one of these strings.
                if (ntc.Contains(ScenarioModelLanguage.MtpIndoorNtc))
                {
                    // Only the first entry of AvailableResistances is renamed, so the chosen mode
                    // is recorded through that entry's Name.
                    concreteModel.AvailableResistances[0].Name = MTPIndoorViewModelData.NtcOptions.Ntc100K;
                }
                else if (ntc.Contains(ScenarioModelLanguage.MTPIndoorResistorMode100R))
                {
                    concreteModel.AvailableResistances[0].Name = MTPIndoorViewModelData.NtcOptions.R100;
                }
                else if (ntc.Contains(ScenarioModelLanguage.MtpIndoorRResistorMode))
                {
                    concreteModel.AvailableResistances[0].Name = MTPIndoorViewModelData.NtcOptions.RResistorMode;
                }
                else if (ntc.Contains(ScenarioModelLanguage.MtpIndoorResistorMode))
                {
                    concreteModel.AvailableResistances[0].Name = MTPIndoorViewModelData.NtcOptions.ResistorMode;
                }
                else
                {
                    // Text that matches no known mode fails the call. The values assigned above
                    // stay on a local model that the failure result does not return.
                    return new ViewableConfigConverterResult(FeatureSet.MtpIndoor.FeatureId, false, WarningsLanguage.InputsCorrectForFeature);
                }
            }

            return new ViewableConfigConverterResult(FeatureSet.MtpIndoor.FeatureId, true, viewModel);
        }

        /// <summary>
        /// The get alo view model.
        /// </summary>
        /// <param name="device">
        /// The device.
        /// </param>
        /// <param name="enable">
        /// The enable.
        /// </param>
        /// <param name="aloPercentage">
        /// The alo percentage.
        /// </param>
        /// <returns>
        /// The <see cref="ViewableConfigConverterResult"/>.
        /// </returns>
        public static ViewableConfigConverterResult GetAloViewModel(IDevice device, bool? enable, int? aloPercentage)
        {
            // ALO is always requested at version 2.
            var featureVersion = 2;
            var featureId = FeatureSet.Alo.FeatureId;
            var feature = FeaturePluginLoader.FindPlugin(featureId);

            if (feature == null)
            {
                return new ViewableConfigConverterResult(featureId, false, WarningsLanguage.FeatureHandlerDidntInitializeCorrectly);
            }

            var viewModel = feature.GetViewModel(featureVersion);
            viewModel.UnsubscribeEvents();
            feature.InitializeViewModel(device.DeviceProperties, viewModel);
            var concreteModel = viewModel as AloViewModelData;

            if (concreteModel == null)
            {
                return new ViewableConfigConverterResult(featureId, false, WarningsLanguage.InputsCorrectForFeature);
            }

            if (enable != null)
            {
                viewModel.FeatureEnabled = (bool)enable;
            }

            if (aloPercentage != null)
            {
                // The percentage is written unchanged, so any range limit is left to the AloValue
                // field.
                concreteModel.AloValue.Value = (int)aloPercentage;
            }

            return new ViewableConfigConverterResult(FeatureSet.Alo.FeatureId, true, viewModel);
        }

        /// <summary>
        /// The get alo min view model.
        /// </summary>
        /// <param name="device">
        /// The device.
        /// </param>
        /// <param name="aloMinPercentage">
        /// The alo min percentage.
        /// </param>
        /// <returns>
        /// The <see cref="ViewableConfigConverterResult"/>.
        /// </returns>
        public static ViewableConfigConverterResult GetAloMinViewModel(IDevice device, int? aloMinPercentage)
        {
            // ALO minimum is requested at version 1 and has no enable input. Its state comes only
            // from the device.
            var featureVersion = 1;
            var featureId = FeatureSet.AloMin.FeatureId;
            var feature = FeaturePluginLoader.FindPlugin(featureId);

            if (feature == null)
            {
                return new ViewableConfigConverterResult(featureId, false, WarningsLanguage.FeatureHandlerDidntInitializeCorrectly);
            }

            var viewModel = feature.GetViewModel(featureVersion);
            viewModel.UnsubscribeEvents();
            feature.InitializeViewModel(device.DeviceProperties, viewModel);
            var concreteModel = viewModel as AloMinViewModelData;

            if (concreteModel == null)
            {
                return new ViewableConfigConverterResult(featureId, false, WarningsLanguage.InputsCorrectForFeature);
            }

            if (aloMinPercentage != null)
            {
                concreteModel.AloMinValue.Value = (int)aloMinPercentage;
            }

            return new ViewableConfigConverterResult(FeatureSet.AloMin.FeatureId, true, viewModel);
        }

        /// <summary>
        /// The get eol view model.
        /// </summary>
        /// <param name="device">
        /// The device.
        /// </param>
        /// <param name="enable">
        /// The enable.
        /// </param>
        /// <param name="activationTime">
        /// The activation time.
        /// </param>
        /// <returns>
        /// The <see cref="ViewableConfigConverterResult"/>.
        /// </returns>
        public static ViewableConfigConverterResult GetEolViewModel(IDevice device, bool? enable, int? activationTime)
        {
            // The version is 1 by default and 2 when an enable value is given.
            var featureVersion = 1;

            if (enable != null)
            {
                featureVersion = 2;
            }

            var featureId = FeatureSet.Eol.FeatureId;
            var feature = FeaturePluginLoader.FindPlugin(featureId);

            if (feature == null)
            {
                return new ViewableConfigConverterResult(featureId, false, WarningsLanguage.FeatureHandlerDidntInitializeCorrectly);
            }

            var viewModel = feature.GetViewModel(featureVersion);
            viewModel.UnsubscribeEvents();
            feature.InitializeViewModel(device.DeviceProperties, viewModel);
            var concreteModel = viewModel as EOLViewModelData;

            if (concreteModel == null)
            {
                return new ViewableConfigConverterResult(featureId, false, WarningsLanguage.InputsCorrectForFeature);
            }

            if (enable != null)
            {
                concreteModel.FeatureEnabled = (bool)enable;
            }

            if (activationTime != null)
            {
                // The activation time goes into EOLValue as given.
                concreteModel.EOLValue.Value = (int)activationTime;
            }

            return new ViewableConfigConverterResult(FeatureSet.Eol.FeatureId, true, viewModel);
        }

        /// <summary>
        /// The get dc emergency view model.
        /// </summary>
        /// <param name="device">
        /// The device.
        /// </param>
        /// <param name="enable">
        /// The enable.
        /// </param>
        /// <param name="allowDimming">
        /// The allow dimming.
        /// </param>
        /// <param name="emergencyLevelPercentage">
        /// The emergency level percentage.
        /// </param>
        /// <param name="emergencyLevelDirectArcPowerControl">
        /// The emergency level direct arc power control.
        /// </param>
        /// <returns>
        /// The <see cref="ViewableConfigConverterResult"/>.
        /// </returns>
        public static ViewableConfigConverterResult GetDcEmergencyViewModel(
           IDevice device, bool? enable, bool? allowDimming, int? emergencyLevelPercentage, int? emergencyLevelDirectArcPowerControl)
        {
            // Emergency is always requested at version 2.
            var featureVersion = 2;
            var featureId = FeatureSet.Emergency.FeatureId;
            var feature = FeaturePluginLoader.FindPlugin(featureId);

            if (feature == null)
            {
                return new ViewableConfigConverterResult(featureId, false, WarningsLanguage.FeatureHandlerDidntInitializeCorrectly);
            }

            var viewModel = feature.GetViewModel(featureVersion);
            viewModel.UnsubscribeEvents();
            feature.InitializeViewModel(device.DeviceProperties, viewModel);
            var concreteModel = viewModel as EmergencyViewModelData;

            if (concreteModel == null)
            {
                return new ViewableConfigConverterResult(featureId, false, WarningsLanguage.InputsCorrectForFeature);
            }

            if (enable != null)
            {
                concreteModel.FeatureEnabled = (bool)enable;
            }

            if (allowDimming != null)
            {
                // Allow-dimming sets the HasDimmingOption flag directly rather than a value field.
                concreteModel.HasDimmingOption = (bool)allowDimming;
            }

            // One level field serves both units, and LevelInArcPower records which unit applies.
            // The percentage wins when both are given: percentage 50 with arc power 200 gives
            // LevelInArcPower false and level 50. With neither given, the flag and level keep
            // their initialized values.
            if (emergencyLevelPercentage != null)
            {
                concreteModel.LevelInArcPower = false;
                concreteModel.EmergencyLevel.Value = (int)emergencyLevelPercentage;
            }
            else if (emergencyLevelDirectArcPowerControl != null)
            {
                concreteModel.LevelInArcPower = true;
                concreteModel.EmergencyLevel.Value = (int)emergencyLevelDirectArcPowerControl;
            }

            return new ViewableConfigConverterResult(FeatureSet.Emergency.FeatureId, true, viewModel);
        }

        /// <summary>
        /// The get light source age view model.
        /// </summary>
        /// <param name="device">
        /// The device.
        /// </param>
        /// <param name="lightOnTime">
        /// The light on time.
        /// </param>
        /// <returns>
        /// The <see cref="ViewableConfigConverterResult"/>.
        /// </returns>
        public static ViewableConfigConverterResult GetLightSourceAgeViewModel(IDevice device, int? lightOnTime)
        {
            // Working hours is requested at version 2. The light-on time input becomes the model's
            // WorkingHours value.
            var featureVersion = 2;
            var featureId = FeatureSet.WorkingHours.FeatureId;
            var feature = FeaturePluginLoader.FindPlugin(featureId);

            if (feature == null)
            {
                return new ViewableConfigConverterResult(featureId, false, WarningsLanguage.FeatureHandlerDidntInitializeCorrectly);
            }

            var viewModel = feature.GetViewModel(featureVersion);
            viewModel.UnsubscribeEvents();
            feature.InitializeViewModel(device.DeviceProperties, viewModel);
            var concreteModel = viewModel as WorkingHoursViewModelData;

            if (concreteModel == null)
            {
                return new ViewableConfigConverterResult(featureId, false, WarningsLanguage.InputsCorrectForFeature);
            }

            if (lightOnTime != null)
            {
                concreteModel.WorkingHours.Value = (int)lightOnTime;
            }

            return new ViewableConfigConverterResult(FeatureSet.WorkingHours.FeatureId, true, viewModel);
        }

        /// <summary>
        /// The get adjustable startup time view model.
        /// </summary>
        /// <param name="device">
        /// The device.
        /// </param>
        /// <param name="fadeUpTime">
        /// The fade up time.
        /// </param>
        /// <returns>
        /// The <see cref="ViewableConfigConverterResult"/>.
        /// </returns>
        public static ViewableConfigConverterResult GetAdjustableStartupTimeViewModel(IDevice device, int? fadeUpTime)
        {
            // Start-up fade time is requested at version 2. Only the fade-up time can be set.
            var featureVersion = 2;
            var featureId = FeatureSet.StartUpFadeTime.FeatureId;
            var feature = FeaturePluginLoader.FindPlugin(featureId);

            if (feature == null)
            {
                return new ViewableConfigConverterResult(featureId, false, WarningsLanguage.FeatureHandlerDidntInitializeCorrectly);
            }

            var viewModel = feature.GetViewModel(featureVersion);
            viewModel.UnsubscribeEvents();
            feature.InitializeViewModel(device.DeviceProperties, viewModel);

            if (!(viewModel is AdjustableStartupTimeViewModelData concreteModel))
            {
                return new ViewableConfigConverterResult(featureId, false, WarningsLanguage.InputsCorrectForFeature);
            }

            if (fadeUpTime != null)
            {
                concreteModel.AstValue.Value = (int)fadeUpTime;
            }

            return new ViewableConfigConverterResult(FeatureSet.StartUpFadeTime.FeatureId, true, viewModel);
        }

        /// <summary>
        /// The get corridor mode view model.
        /// </summary>
        /// <param name="device">
        /// The device.
        /// </param>
        /// <param name="enable">
        /// The enable.
        /// </param>
        /// <param name="normalLevelDirectArcPowerControl">
        /// The normal level direct arc power control.
        /// </param>
        /// <param name="backgroundLevelDirectArcPowerControl">
        /// The background level direct arc power control.
        /// </param>
        /// <param name="delayTime">
        /// The delay time.
        /// </param>
        /// <param name="fadeTime">
        /// The fade time.
        /// </param>
        /// <param name="prolongTime">
        /// The prolong time.
        /// </param>
        /// <param name="prolongTimeInfinite">
        /// The prolong time infinite.
        /// </param>
        /// <param name="activationTime">
        /// The activation time.
        /// </param>
        /// <returns>
        /// The <see cref="ViewableConfigConverterResult"/>.
        /// </returns>
        public static ViewableConfigConverterResult GetCorridorModeViewModel(
           IDevice device,
           bool? enable,
           int? normalLevelDirectArcPowerControl,
           int? backgroundLevelDirectArcPowerControl,
           int? delayTime,
           int? fadeTime,
           int? prolongTime,
           bool? prolongTimeInfinite,
           int? activationTime)
        {
            // The default is 2. A delay time gives 3, and an enable value gives 4 because it is
            // tested last. Delay alone gives 3, and delay with enable gives 4.
            var featureVersion = 2;

            if (delayTime != null)
            {
                featureVersion = 3;
            }

            if (enable != null)
            {
                featureVersion = 4;
            }

            var featureId = FeatureSet.CorridorMode.FeatureId;
            var feature = FeaturePluginLoader.FindPlugin(featureId);

            if (feature == null)
            {
                return new ViewableConfigConverterResult(featureId, false, WarningsLanguage.FeatureHandlerDidntInitializeCorrectly);
            }

            var viewModel = feature.GetViewModel(featureVersion);
            viewModel.UnsubscribeEvents();
            feature.InitializeViewModel(device.DeviceProperties, viewModel);

            if (!(viewModel is CorridorViewModelData concreteModel))
            {
                return new ViewableConfigConverterResult(featureId, false, WarningsLanguage.InputsCorrectForFeature);
            }

            if (enable != null)
            {
                concreteModel.FeatureEnabled = (bool)enable;
            }

            if (normalLevelDirectArcPowerControl != null)
            {
                concreteModel.NormalLevel.Value = (int)normalLevelDirectArcPowerControl;
            }

            if (backgroundLevelDirectArcPowerControl != null)
            {
                concreteModel.BackGroundLevel.Value = (int)backgroundLevelDirectArcPowerControl;
            }

            if (delayTime != null)
            {
                concreteModel.FadeDelayTime.Value = (int)delayTime;
            }

            if (fadeTime != null)
            {
                concreteModel.FadeTime.Value = (int)fadeTime;
            }

            if (prolongTime != null)
            {
                concreteModel.ProlongTime.Value = (int)prolongTime;
            }

            // ProlongTimeInfinite is a plain flag, set apart from the numeric prolong time. Both
            // may be supplied together.
            if (prolongTimeInfinite != null)
            {
                concreteModel.ProlongTimeInfinite = (bool)prolongTimeInfinite;
            }

            if (activationTime != null)
            {
                concreteModel.ActivationTime.Value = (int)activationTime;
            }

            return new ViewableConfigConverterResult(FeatureSet.CorridorMode.FeatureId, true, viewModel);
        }

        /// <summary>
        /// The get touch and dim view model.
        /// </summary>
        /// <param name="device">
        /// The device.
        /// </param>
        /// <param name="enable">
        /// The enable.
        /// </param>
        /// <param name="useLastKnownLevel">
        /// The use last known level.
        /// </param>
        /// <param name="powerOnLevel">
        /// The power on level.
        /// </param>
        /// <param name="ignoreToggleLimits">
        /// The ignore toggle limits.
        /// </param>
        /// <returns>
        /// The <see cref="ViewableConfigConverterResult"/>.
        /// </returns>
        public static ViewableConfigConverterResult GetTouchAndDimViewModel(
           IDevice device, bool? enable, bool? useLastKnownLevel, int? powerOnLevel, bool? ignoreToggleLimits)
        {
            // The default is 1. An ignore-toggle-limits value gives 2, and an enable value gives 3
            // because it is tested last.
            var featureVersion = 1;

            if (ignoreToggleLimits != null)
            {
                featureVersion = 2;
            }

            if (enable != null)
            {
                featureVersion = 3;
            }

            // When a device is given, the requested version must not exceed the device's own
            // TouchAndDim version. A device without that feature counts as version 0 and always
            // fails. For example, enable present asks for 3, so a device at version 2 gets
            // FeatureVersionNotSupported.
            if (device != null)
            {
                var localDeviceVersion = device.Features.Find(x => x.FeatureId == FeatureSet.TouchAndDim.FeatureId)?.FeatureVersion ?? 0;
                if (featureVersion > localDeviceVersion)
                {
                    return new ViewableConfigConverterResult(FeatureSet.TouchAndDim.FeatureId, false, WarningsLanguage.FeatureVersionNotSupported);
                }
            }

            var featureId = FeatureSet.TouchAndDim.FeatureId;
            var feature = FeaturePluginLoader.FindPlugin(featureId);

            if (feature == null)
            {
                return new ViewableConfigConverterResult(featureId, false, WarningsLanguage.FeatureHandlerDidntInitializeCorrectly);
            }

            var viewModel = feature.GetViewModel(featureVersion);
            viewModel.UnsubscribeEvents();
            // This builder also accepts a null device, in which case null properties are passed to
            // initialization.
            feature.InitializeViewModel(device != null ? device.DeviceProperties : null, viewModel);

            if (!(viewModel is TouchAndDimViewModelData concreteModel))
            {
                return new ViewableConfigConverterResult(featureId, false, WarningsLanguage.InputsCorrectForFeature);
            }

            if (enable != null)
            {
                concreteModel.FeatureEnabled = (bool)enable;
            }

            if (useLastKnownLevel != null)
            {
                concreteModel.UseLastKnownLevel.Value = (bool)useLastKnownLevel;
            }

            if (powerOnLevel != null)
            {
                concreteModel.BrownOutLevel.Value = (int)powerOnLevel;
            }

            // The ignore-toggle-limits option is marked present from version 2 onward. It is set
            // before the value below, so a supplied value lands on a model that shows the option.
            concreteModel.HasIgnoreToggleLimits = featureVersion >= 2;

            if (ignoreToggleLimits != null)
            {
                concreteModel.IgnoreToggleLimits.Value = (bool)ignoreToggleLimits;
            }

            return new ViewableConfigConverterResult(FeatureSet.TouchAndDim.FeatureId, true, viewModel);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the midnight shift in minutes, or null. Null results when any input is missing,
        /// when latitude or longitude is invalid, when the time zone is outside -12 to 14, or when
        /// Calculation.CalculateMidpoint reports failure.
        /// </summary>
        private static int? CalculateMidnightShift(
           PolarCoordinate latitudeCoordindate,
           PolarCoordinate longitudeCoordindate,
           int? timeZone,
           bool? daylightSaving,
           bool? northSelected,
           bool? southSelected,
           bool? eastSelected,
           bool? westSelected)
        {
            if (latitudeCoordindate == null
               || longitudeCoordindate == null
               || timeZone == null
               || daylightSaving == null
               || northSelected == null
               || southSelected == null
               || eastSelected == null
               || westSelected == null)
            {
                return null;
            }

            decimal latitude;
            decimal longitude;

            // Latitude is checked first. Longitude and the time zone are only reached when it is
            // valid.
            if (!TryGetLatitude(out latitude, latitudeCoordindate, (bool)northSelected, (bool)southSelected))
            {
                return null;
            }

            // The operator short-circuits, so the time zone is checked only after the longitude
            // passes.
            if (!TryGetLongitude(out longitude, longitudeCoordindate, (bool)eastSelected, (bool)westSelected) || !IsValidTimeZone((int)timeZone))
            {
                return null;
            }

            // midnight is passed by reference below and filled in by CalculateMidpoint.
            var midnight = default(DateTime);
            DateTime compareTime;

            // The reference is midnight at the start of the second reference day, the same instant
            // ParseScheduleTime treats as day-two midnight. Shifts are therefore measured on the
            // same timeline as schedule times.
            compareTime = new DateTime(1982, 1, 2, 0, 0, 0);

            if (!Calculation.CalculateMidpoint(latitude, longitude, (decimal)timeZone.Value, ref midnight, (bool)daylightSaving))
            {
                return null;
            }

            var shift = midnight - compareTime;
            // The cast truncates toward zero. A computed point 30.9 minutes after the reference
            // gives 30, and one 45.5 minutes before it gives -45.
            return (int)shift.TotalMinutes;
        }

        /// <summary>
        /// The magnitude must lie between 0 and 180 inclusive, and east and west together are
        /// rejected. West negates the value, and neither flag leaves it positive. If
        /// ToSingleDecimal gives 10.5 with west set, the result is -10.5. The out value is assigned
        /// even when the method returns false.
        /// </summary>
        private static bool TryGetLongitude(out decimal locationLongitude, PolarCoordinate longitudeCoordinate, bool east, bool west)
        {
            locationLongitude = longitudeCoordinate.ToSingleDecimal();
            if (locationLongitude > 180m || locationLongitude < 0m)
            {
                return false;
            }
            else if (east & west)
            {
                return false;
            }
            else if (west)
            {
                locationLongitude = -locationLongitude;
            }

            return true;
        }

        /// <summary>
        /// Same scheme as TryGetLongitude, with a range of 0 to 85 inclusive. South negates the
        /// value, and north and south together fail. A value of 86 fails whatever the flags say.
        /// </summary>
        private static bool TryGetLatitude(out decimal locationLatitude, PolarCoordinate latitudeCoordinate, bool north, bool south)
        {
            locationLatitude = latitudeCoordinate.ToSingleDecimal();
            if (locationLatitude > 85m || locationLatitude < 0m)
            {
                return false;
            }
            else if (north & south)
            {
                return false;
            }
            else if (south)
            {
                locationLatitude = -locationLatitude;
            }

            return true;
        }

        /// <summary>
        /// A coordinate exists only when all three parts are present. Any missing part yields null,
        /// which later makes the midnight calculation return null.
        /// </summary>
        private static PolarCoordinate CreatePolarCoordinate(int? degree, int? minute, int? second)
        {
            if (degree != null && minute != null && second != null)
            {
                return new PolarCoordinate(Convert.ToDecimal(degree), Convert.ToDecimal(minute), Convert.ToDecimal(second));
            }

            return null;
        }

        /// <summary>
        /// Both bounds are inclusive: 14 and -12 pass, while 15 and -13 fail.
        /// </summary>
        private static bool IsValidTimeZone(int timeZone)
        {
            return timeZone <= 14 && timeZone >= -12;
        }

        /// <summary>
        /// Returns null for unparseable text. When TimeBased is set, the parsed value comes back
        /// unchanged. Otherwise the time is placed on a two-day window: hours from StartHour onward
        /// go on day one, and hours before morningEndHour go on day two.
        /// </summary>
        private static DateTime? ParseScheduleTime(DynadimmerViewModelData concreteModel, string time)
        {
            DateTime dayTime;

            // ScenarioModelLanguage.StringDate is appended before parsing, so the parsed value's
            // date part comes from that string, not from the current day.
            if (!DateTime.TryParse(time + ScenarioModelLanguage.StringDate, out dayTime))
            {
                return null;
            }

            if (concreteModel.TimeBased.Value)
            {
                return dayTime;
            }

            // morningEndHour is EndHour minus 12. With EndHour 18 it is 6, so day two holds hours
            // 0 to 5.
            var morningEndHour = concreteModel.EndHour - 12;

            // Hours between morningEndHour and StartHour snap to the nearer boundary, and ties go
            // to morningEndHour. With morningEndHour 6 and StartHour 16, 14:00 becomes 16:00 on
            // day one, since 2 is less than 8. 08:00 becomes 06:00 on day two. Minutes are dropped
            // when a time snaps.
            if (dayTime.Hour >= morningEndHour && dayTime.Hour < concreteModel.StartHour)
            {
                var hour = dayTime.Hour;

                if ((concreteModel.StartHour - hour) < (hour - morningEndHour))
                {
                    return new DateTime(1982, 1, 1, concreteModel.StartHour, 0, 0);
                }

                return new DateTime(1982, 1, 2, morningEndHour, 0, 0);
            }

            // The && binds tighter than ||. The equality test catches an exact day-two midnight
            // even when morningEndHour is zero or below. For example, 03:20 becomes 03:20 on day
            // two, and seconds are dropped.
            if (dayTime.Hour >= 0 && dayTime.Hour < morningEndHour || dayTime == new DateTime(1982, 1, 2, 0, 0, 0))
            {
                return new DateTime(1982, 1, 2, dayTime.Hour, dayTime.Minute, 0);
            }

            // Everything else, such as 20:45 with StartHour 16, stays on day one with seconds
            // dropped.
            return new DateTime(1982, 1, 1, dayTime.Hour, dayTime.Minute, 0);
        }

        #endregion
    }
}
