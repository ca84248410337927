/*
 * Adds nothing of its own and inherits all row-building behaviour.
 */
using ConversionWrapper;

internal class ExtendedEnergyMeterValueBuilder : EnergyMeterValueBuilder
{
}
