/*
 * Reuses EnergyScriptV2 unchanged, only passing the communication manager straight to it.
 */
using CommLayer;

internal class EnergyMeterFeatureVariant : EnergyScriptV2
{
	public EnergyMeterFeatureVariant(ICommunicationManager commManager)
		: base(commManager)
	{
	}
}
