/*
 * Reuses the inherited rows and only raises the energy row's precision from zero to one decimal.
 */
using System.Collections.Generic;
using System.Linq;
using ConversionWrapper;
using FeaturesHandler.ViewModel;

internal class EnergyMeterValueFormatter : ExtendedEnergyMeterValueBuilder
{
    internal override List<EnergyMeterValue> CalculateEnergyMeterValues(EnergyMeterViewModelData modelData)
    {
        var values = base.CalculateEnergyMeterValues(modelData);

        // First throws if no row has the energy name, but the base builder always adds that row.
        values.First(x => x.DisplayName == StringsViewModel.LocalizedText13).DisplayNumberOfDecimalDigits = 1;

        return values;
    }
}
