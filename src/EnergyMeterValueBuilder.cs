/*
 * Builds the display rows for an energy meter. It adds an energy row and a total-energy row, both
 * with zero decimals. A current-power row with one decimal follows only when the model has actual
 * power consumption.
 */
using System.Collections.Generic;
using ConversionWrapper;
using FeaturesHandler.ViewModel;

internal class EnergyMeterValueBuilder : EnergyMeterCalculator
{
    internal override List<EnergyMeterValue> CalculateEnergyMeterValues(EnergyMeterViewModelData modelData)
    {
        var values = new List<EnergyMeterValue>();

        var energyValue = new EnergyMeterValue
        {
            DisplayName = StringsViewModel.LocalizedText13,
            DisplayUnit = modelData.GetEnergyConsumedUnit(),
            DisplayNumberOfDecimalDigits = 0,
            DisplayValue = modelData.Energy.Value
        };

        // The order of adds sets the display order. The formatter subclass finds this row by its
        // name, not by its position.
        values.Add(energyValue);

        var energyTotalValue = new EnergyMeterValue
        {
            DisplayName = StringsViewModel.LocalizedText14,
            DisplayUnit = modelData.GetEnergyConsumedTotalUnit(),
            DisplayNumberOfDecimalDigits = 0,
            DisplayValue = modelData.EnergyTotal.Value,
        };

        values.Add(energyTotalValue);

        // A model with the flag set yields three rows and one without it yields two, with the
        // power row always last.
        if (modelData.HasActualPowerConsumption)
        {
            var currentPowerValue = new EnergyMeterValue
            {
                DisplayName = StringsViewModel.LocalizedText09,
                DisplayUnit = StringsViewModel.LocalizedText36,
                DisplayNumberOfDecimalDigits = 1,
                DisplayValue = modelData.ActualPowerConsumption.Value
            };

            values.Add(currentPowerValue);
        }

        return values;
    }
}
