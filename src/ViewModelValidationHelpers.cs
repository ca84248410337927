/*
 * Checks feature view models and flags inconsistent parameters by setting their Status to
 * Information with a localized StatusMessage; values themselves are only changed by
 * ApplyDaylightTuning. LuminaireStatusUpdater compares a factory-link view model's luminaire name
 * and version against a list of supported pairs. DaylightTuningRules finds the occupancy-daylight
 * and field-task-tuning view models inside a MasterViewModel and checks that background level ≤
 * eco level ≤ tuning value; ApplyDaylightTuning first resets conflicting values, then runs the
 * same check. A wrong view model type raises ArgumentException or InvalidCastException with a
 * message built from StringsValidator.
 */
using FeatureGenerics.ViewModel;
using FeaturesHandler.Validator;
using FeaturesHandler.ViewModel;
using System;
using System.Linq;

internal static class LuminaireStatusUpdater
{
    /// <summary>
    /// Only acts when the view model reports IsValid. Statuses are only ever set to Information
    /// here, never cleared, so earlier marks stay until something else resets them.
    /// </summary>
    internal static void UpdateLuminaireStatus(FeatureViewModel viewModel)
    {
        var specific = viewModel as FactoryLinkViewModelData;
        // Null or any other FeatureViewModel type is rejected before any property is read.
        if (specific == null)
        {
            throw new ArgumentException(string.Format(StringsValidator.ArgumentErrorMessage, nameof(viewModel)));
        }
        if (specific.IsValid)
        {
            // The helper returns false when the value is missing, so this branch marks a missing
            // value.
            if (!ParameterValueNotNullOrEmpty(specific.Luminaire.Value))
            {
                // Marks the name as missing; the supported-list check below may replace this
                // message with LocalizedText07 on the same parameter.
                specific.Luminaire.Status = ParameterStatus.Information;
                specific.Luminaire.StatusMessage = FeaturesHandler.Strings.LocalizedText08;
            }
            if (!ParameterValueNotNullOrEmpty(specific.LuminaireVersion.Value))
            {
                specific.LuminaireVersion.Status = ParameterStatus.Information;
                specific.LuminaireVersion.StatusMessage = FeaturesHandler.Strings.LocalizedText08;
            }
            // With a list, the (name, version) pair must equal one tuple on both items. For
            // example, with [("A","1")], name "A" and version "2" do not match. A match returns
            // early but keeps any missing-value marks set above, and a mismatch is reported on
            // Luminaire only, not on LuminaireVersion.
            if (specific.Luminaires != null)
            {
                // Find the supported luminaire
                if (specific.Luminaires.Any(x => ((x.Item1 == specific.Luminaire.Value) && (x.Item2 == specific.LuminaireVersion.Value))))
                {
                    return;
                }
                specific.Luminaire.Status = ParameterStatus.Information;
                specific.Luminaire.StatusMessage = FeaturesHandler.Strings.LocalizedText07;
            }
            else if (!string.IsNullOrEmpty(specific.Luminaire.Value) || !string.IsNullOrEmpty(specific.LuminaireVersion.Value))
            {
                // Without a list nothing counts as supported, so any non-empty name or version is
                // flagged. If both are null or empty, only the missing-value marks remain. This
                // test uses string.IsNullOrEmpty, so a value of only control characters is flagged
                // here while also counted as missing above.
                specific.Luminaire.Status = ParameterStatus.Information;
                specific.Luminaire.StatusMessage = FeaturesHandler.Strings.LocalizedText07;
            }
        }
    }

    /// <summary>
    /// Apply the luminaire status to the viewmodel
    /// </summary>
    /// <param name="viewModel"></param>
    internal static void ApplyLuminaireStatus(FeatureViewModel viewModel)
    {
        // Delegates unchanged, so it throws and flags exactly as UpdateLuminaireStatus does.
        UpdateLuminaireStatus(viewModel);
    }

    /// <summary>
    /// Check weather the value of a parameter is not null or an empty string
    /// </summary>
    /// <param name="inputStr">The string value of a parameter under validation</param>
    /// <returns>False if the value is null or empty string, otherwise return true</returns>
    private static bool ParameterValueNotNullOrEmpty(string inputStr)
    {
        // A value counts as present only if it has at least one character with code 32 or above.
        // Null, empty, or only control characters such as tabs or newlines give false, while a
        // single space gives true.
        return !(inputStr == null || inputStr.Any(c => c >= 32) == false);
    }
}

/// <summary>
/// Occupancy daylight and field task tuning rules
/// </summary>
internal static class DaylightTuningRules
{
    /// <summary>
    /// Validate viewmodel
    /// </summary>
    /// <param name="viewModel"></param>
    internal static void ValidateOccupancyDaylight(FeatureViewModel viewModel)
    {
        // Needs a MasterViewModel holding both an OccupancyDaylightViewModel and a
        // FieldTaskTuningViewModel; the first of each type is used and a missing one throws.
        FeaturesHandler.ViewModel.MasterViewModel master = viewModel as FeaturesHandler.ViewModel.MasterViewModel;
        if (master != null)
        {
            var aarViewModel = master.ViewModels.FirstOrDefault(f => f is FeatureOccupancyDaylight.OccupancyDaylightViewModel) as FeatureOccupancyDaylight.OccupancyDaylightViewModel;
            if (aarViewModel != null)
            {
                var fieldTaskTuningViewModel = master.ViewModels.FirstOrDefault(f => f is FeatureFieldTaskTuning.FieldTaskTuningViewModel) as FeatureFieldTaskTuning.FieldTaskTuningViewModel;
                if (fieldTaskTuningViewModel != null)
                {
                    // Nothing is flagged while the occupancy-daylight feature is disabled.
                    if (aarViewModel.FeatureEnabled)
                    {
                        // Background above eco flags both parameters, each message naming the
                        // other's value.
                        if (aarViewModel.BackgroundLightLevel.Value > aarViewModel.EcoLevel.Value)
                        {
                            aarViewModel.BackgroundLightLevel.Status = ParameterStatus.Information;
                            aarViewModel.BackgroundLightLevel.StatusMessage = string.Format(StringsValidator.BackgroundLightTooHigh, aarViewModel.EcoLevel.Value);
                            aarViewModel.EcoLevel.Status = ParameterStatus.Information;
                            aarViewModel.EcoLevel.StatusMessage = string.Format(StringsValidator.BackgroundLevelInvalid, aarViewModel.BackgroundLightLevel.Value);
                        }

                        // Example: background 40, eco 30, tuning 25. The check above marks eco, so
                        // here its message becomes EcoLevelExceedsTuning with 25 and 40, and
                        // tuning is flagged with 30.
                        if (aarViewModel.EcoLevel.Value > fieldTaskTuningViewModel.FieldTaskTuningValue.Value)
                        {
                            // Status may already be Information from the check above or from an
                            // earlier run; either way the combined message replaces the earlier
                            // one.
                            if (aarViewModel.EcoLevel.Status == ParameterStatus.Information)
                            {
                                aarViewModel.EcoLevel.StatusMessage = string.Format(StringsValidator.EcoLevelExceedsTuning, fieldTaskTuningViewModel.FieldTaskTuningValue.Value, aarViewModel.BackgroundLightLevel.Value);
                            }
                            else
                            {
                                aarViewModel.EcoLevel.Status = ParameterStatus.Information;
                                aarViewModel.EcoLevel.StatusMessage = string.Format(StringsValidator.FieldTaskTuningTooLow, fieldTaskTuningViewModel.FieldTaskTuningValue.Value);
                            }
                            fieldTaskTuningViewModel.FieldTaskTuningValue.Status = ParameterStatus.Information;
                            fieldTaskTuningViewModel.FieldTaskTuningValue.StatusMessage = string.Format(StringsValidator.TuningValueOutOfRange, aarViewModel.EcoLevel.Value);
                        }
                    }
                }
                else
                {
                    throw new InvalidCastException(string.Format(StringsValidator.ArgumentErrorMessage, nameof(FeatureFieldTaskTuning.FieldTaskTuningViewModel)));
                }
            }
            else
            {
                throw new InvalidCastException(string.Format(StringsValidator.ArgumentErrorMessage, nameof(FeatureOccupancyDaylight.OccupancyDaylightViewModel)));
            }
        }
        else
        {
            throw new ArgumentException(string.Format(StringsValidator.ArgumentErrorMessage, nameof(MasterViewModel)));
        }
    }

    /// <summary>
    /// Reset conflicting tuning values and validate viewmodel
    /// </summary>
    /// <param name="viewModel"></param>
    internal static void ApplyDaylightTuning(FeatureViewModel viewModel)
    {
        FeaturesHandler.ViewModel.MasterViewModel master = viewModel as FeaturesHandler.ViewModel.MasterViewModel;
        if (master != null)
        {
            var aarViewModel = master.ViewModels.FirstOrDefault(f => f is FeatureOccupancyDaylight.OccupancyDaylightViewModel) as FeatureOccupancyDaylight.OccupancyDaylightViewModel;
            if (aarViewModel != null)
            {
                var fieldTaskTuningViewModel = master.ViewModels.FirstOrDefault(f => f is FeatureFieldTaskTuning.FieldTaskTuningViewModel) as FeatureFieldTaskTuning.FieldTaskTuningViewModel;
                if (fieldTaskTuningViewModel != null)
                {
                    // The reset ignores FeatureEnabled, and all three values are reset together
                    // even when only one pair conflicts.
                    if (aarViewModel.BackgroundLightLevel.Value > aarViewModel.EcoLevel.Value
                        || aarViewModel.EcoLevel.Value > fieldTaskTuningViewModel.FieldTaskTuningValue.Value)
                    {
                        fieldTaskTuningViewModel.FieldTaskTuningValue.Value = fieldTaskTuningViewModel.FieldTaskTuningValue.Max;
                        aarViewModel.BackgroundLightLevel.Value = aarViewModel.BackgroundLightLevel.Min;
                        // The eco default is a third of the way up its range, using integer
                        // division: Min 0 and Max 100 give 33, and Min 10 and Max 250 give 10 + 80
                        // = 90.
                        aarViewModel.EcoLevel.Value = 
                            (byte)(aarViewModel.EcoLevel.Min + (aarViewModel.EcoLevel.Max - aarViewModel.EcoLevel.Min) / 3);
                    }
                    // Re-runs the checks on the possibly changed values so the statuses match
                    // them.
                    ValidateOccupancyDaylight(master);
                }
                else
                {
                    throw new InvalidCastException(string.Format(StringsValidator.ArgumentErrorMessage, nameof(FeatureFieldTaskTuning.FieldTaskTuningViewModel)));
                }
            }
            else
            {
                throw new InvalidCastException(string.Format(StringsValidator.ArgumentErrorMessage, nameof(FeatureOccupancyDaylight.OccupancyDaylightViewModel)));
            }
        }
        else
        {
            // Unlike the other type checks, this message names FttOsDhViewModel and passes a
            // parameter name taken from the string table.
            throw new ArgumentException(string.Format(StringsValidator.ArgumentErrorMessage, typeof(FttOsDhViewModel).Name), StringLookup.Get(30519));
        }
    }
}
