/*
 * Copies device properties onto an energy meter view model. The entry point throws if the model is
 * null or is not an EnergyMeterViewModel, then hands off to the private overload. That overload
 * copies the auto-reset flag when the device reports one and switches on actual power consumption
 * by feature version.
 */
using System;
using ConversionWrapper;
using DeviceLayerInterface;
using FeaturesHandler.ViewModel;

internal static class EnergyMeterPropertyMapper
{
    internal static void MapProperties(IDeviceProperties properties, FeatureGenerics.ViewModel.FeatureViewModel model)
    {
        if (model == null)
        {
            throw new ArgumentException(FeatureGenerics.FeatureGenericStrings.Validator_ViewModelIsNull);
        }

        var data = model as EnergyMeterViewModel;

        if (data == null)
        {
            throw new InvalidCastException(string.Format(StringsViewModel.LocalizedText33, model.FeatureId));
        }

        MapProperties(properties, data);
    }

    private static void MapProperties(IDeviceProperties properties, EnergyMeterViewModel viewModel)
    {
        if (properties != null)
        {
            if (properties.AutoResetEnergyConsumedEnabled != null)
            {
                viewModel.AutoResetEnergy = properties.AutoResetEnergyConsumedEnabled.Value;
            }
        }

        // This runs even when properties is null, because it depends only on the model's version.
        // Version 2 sets the flag, while version 1 leaves it unchanged.
        if (viewModel.FeatureVersion > 1)
        {
            viewModel.HasActualPowerConsumption = true;
        }
    }
}
