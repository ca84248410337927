/*
 * Picks an energy meter calculator from a device feature version, and each calculator turns an
 * EnergyMeterViewModelData into an ordered list of EnergyMeterValue display entries. The factory
 * maps versions 0 to 3 to dedicated types, and any other version falls back to
 * StandardEnergyMeterCalculator. The standard calculator builds each entry with a localized name,
 * a unit from the model, the model's value and zero decimal digits.
 * FirstValueEnergyMeterCalculator takes the list its base class builds and changes one entry.
 */
using System.Linq;
using System.Collections.Generic;
using FeaturesHandler.ViewModel;

/// <summary>
/// Helper class used in the creation of a list of energy meter value.
/// </summary>
internal static class EnergyMeterCalculatorFactory
{
    /// <summary>
    /// Creates the energy meter calculator.
    /// </summary>
    /// <param name="featureVersion">Feature version of the device.</param>
    /// <returns>The energy meter calculator.</returns>
    internal static EnergyMeterCalculator CreateCalculator(int featureVersion)
    {
        // Every call returns a new calculator. For example, version 3 gives
        // FirstValueEnergyMeterCalculator, while 4, 10 or -1 reach the default branch and give
        // StandardEnergyMeterCalculator.
        switch (featureVersion)
        {
            case 0:
                return new EnergyMeterValueBuilder();

            case 1:
                return new ExtendedEnergyMeterValueBuilder();

            case 2:
                return new EnergyMeterValueFormatter();

            case 3:
                return new FirstValueEnergyMeterCalculator();

            default:
                return new StandardEnergyMeterCalculator();
        }
    }
}

/// <summary>
/// Energy meter calculator base.
/// </summary>
internal abstract class EnergyMeterCalculator
{
    /// <summary>
    /// Creates the list of energy meter values.
    /// </summary>
    /// <param name="modelData">Energy meter model info.</param>
    /// <returns>The energy meter values.</returns>
    internal abstract List<EnergyMeterValue> CalculateEnergyMeterValues(EnergyMeterViewModelData modelData);
}

/// <summary>
/// Standard energy meter calculator.
/// </summary>
internal class StandardEnergyMeterCalculator : EnergyMeterCalculator
{
    /// <summary>
    /// Creates the list of energy meter values.
    /// </summary>
    /// <param name="modelData">Energy meter model info.</param>
    /// <returns>The energy meter values.</returns>
    internal override List<EnergyMeterValue> CalculateEnergyMeterValues(EnergyMeterViewModelData modelData)
    {
        // Every value is shown with zero decimal digits.
        var energyMeterValues = new List<EnergyMeterValue>();

        // The entries are created in one order but added in another. The Add calls alone decide
        // the order the caller sees.
        var activeEnergy = new EnergyMeterValue
        {
            DisplayName = StringsViewModel.LocalizedText05,
            DisplayUnit = modelData.GetActiveEnergyUnit(),
            DisplayNumberOfDecimalDigits = 0,
            DisplayValue = modelData.ActiveEnergyConsumption.Value
        };

        var activeEnergyResettable = new EnergyMeterValue
        {
            DisplayName = StringsViewModel.LocalizedText06,
            DisplayUnit = modelData.GetActiveEnergyResettableUnit(),
            DisplayNumberOfDecimalDigits = 0,
            DisplayValue = modelData.ActiveEnergyResettableConsumption.Value
        };

        var activeEnergyLoadSide = new EnergyMeterValue
        {
            DisplayName = StringsViewModel.LocalizedText03,
            DisplayUnit = modelData.GetActiveEnergyLoadsideUnit(),
            DisplayNumberOfDecimalDigits = 0,
            DisplayValue = modelData.ActiveEnergyLoadsideConsumption.Value
        };

        var activeEnergyLoadSideResettable = new EnergyMeterValue
        {
            DisplayName = StringsViewModel.LocalizedText04,
            DisplayUnit = modelData.GetActiveEnergyLoadsideResettableUnit(),
            DisplayNumberOfDecimalDigits = 0,
            DisplayValue = modelData.ActiveEnergyLoadsideResettableConsumption.Value
        };

        var apparentEnergy = new EnergyMeterValue
        {
            DisplayName = StringsViewModel.LocalizedText10,
            DisplayUnit = modelData.GetApparentEnergyUnit(),
            DisplayNumberOfDecimalDigits = 0,
            DisplayValue = modelData.ApparentEnergyConsumption.Value
        };

        var apparentEnergyResettable = new EnergyMeterValue
        {
            DisplayName = StringsViewModel.LocalizedText11,
            DisplayUnit = modelData.GetApparentEnergyResettableUnit(),
            DisplayNumberOfDecimalDigits = 0,
            DisplayValue = modelData.ApparentEnergyResettableConsumption.Value
        };

        // The two active energy entries always come first, whatever the model flags say.
        energyMeterValues.Add(activeEnergy);
        energyMeterValues.Add(activeEnergyResettable);

        // The active power entry is included only when the model reports actual power consumption,
        // so the list holds 8 or 9 entries.
        if (modelData.HasActualPowerConsumption)
        {
            var activePower = new EnergyMeterValue
            {
                DisplayName = StringsViewModel.LocalizedText08,
                DisplayUnit = modelData.GetActivePowerUnit(),
                DisplayNumberOfDecimalDigits = 0,
                DisplayValue = modelData.ActivePowerConsumption.Value
            };
            energyMeterValues.Add(activePower);
        }

        var apparentPower = new EnergyMeterValue
        {
            DisplayName = StringsViewModel.LocalizedText12,
            DisplayUnit = modelData.GetApparentPowerUnit(),
            DisplayNumberOfDecimalDigits = 0,
            DisplayValue = modelData.ApparentPowerConsumption.Value
        };

        var activePowerLoadSide = new EnergyMeterValue
        {
            DisplayName = StringsViewModel.LocalizedText07,
            DisplayUnit = modelData.GetActivePowerLoadsideUnit(),
            DisplayNumberOfDecimalDigits = 0,
            DisplayValue = modelData.ActivePowerLoadsideConsumption.Value
        };

        // The indices of the later entries shift with the flag above. apparentEnergy lands at
        // index 2 when there is no active power entry and at index 3 when there is one, so callers
        // should find entries by name rather than by position.
        energyMeterValues.Add(apparentEnergy);
        energyMeterValues.Add(apparentEnergyResettable);
        energyMeterValues.Add(apparentPower);
        energyMeterValues.Add(activeEnergyLoadSide);
        energyMeterValues.Add(activeEnergyLoadSideResettable);
        energyMeterValues.Add(activePowerLoadSide);

        return energyMeterValues;
    }
}

/// <summary>
/// Energy meter calculator that sets no decimal digits on the first matching value.
/// </summary>
internal class FirstValueEnergyMeterCalculator : EnergyMeterValueFormatter
{
    /// <summary>
    /// The base class builds the full list first, and only then is one entry adjusted, so this
    /// override depends on the base list containing that entry.
    /// </summary>
    internal override List<EnergyMeterValue> CalculateEnergyMeterValues(EnergyMeterViewModelData modelData)
    {
        var energyMeterValues = base.CalculateEnergyMeterValues(modelData);

        // Enumerable.First throws InvalidOperationException when no entry has this display name.
        // When several entries match, only the earliest in the list is picked.
        EnergyMeterValue selectedValue = energyMeterValues.First(x => x.DisplayName == StringsViewModel.LocalizedText13);
        selectedValue.DisplayNumberOfDecimalDigits = 0;

        return energyMeterValues;
    }
}
