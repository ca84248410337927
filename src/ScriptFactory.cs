/*
 * Maps a script id to a new script bound to the given communication manager by comparing it with
 * ids read from StringLookup. CreateScript covers the energy-related feature scripts and
 * CreateDefaultScript the luminaire script. An id matching no entry returns null, so callers must
 * check the result before use.
 */
using CommLayer;
using FeatureGenerics.Interfaces;

/// <summary>
/// Internal class for finding and constructing scripts.
/// </summary>
internal static class ScriptFactory
{
    /// <summary>
    /// Configuring Hardware Scripts given scriptid.
    /// </summary>
    internal static IFeatureScript CreateScript(string scriptId, ICommunicationManager commManager)
    {
        // The ids are tested in this fixed order with case-sensitive string equality, and the
        // first match wins.
        if (scriptId == StringLookup.Get(30258))
        {
            return new EnergyConsumedFeature(commManager);
        }
        else if (scriptId == StringLookup.Get(30275))
        {
            return new EnergyScriptV2(commManager);
        }
        else if (scriptId == StringLookup.Get(30288))
        {
            return new EnergyMeterFeatureVariant(commManager);
        }
        else if (scriptId == StringLookup.Get(30305))
        {
            return new UnitOfEnergyFeature(commManager);
        }
        else if (scriptId == StringLookup.Get(30326))
        {
            return new ValuesFeature(commManager);
        }

        return null;
    }

    /// <summary>
    /// Configuring the luminaire script given scriptid.
    /// </summary>
    internal static LuminaireFeatureBase CreateDefaultScript(string scriptId, ICommunicationManager commManager)
    {
        if (scriptId == StringLookup.Get(30087))
        {
            return new LuminaireFeature(commManager);
        }

        return null;
    }
}
