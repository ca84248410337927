// Stand-in for the outside FeatureGenerics.Interfaces.IFeatureScript: a feature's script as a data
// handler sees it (its result tables, its memory banks and its step events).
using System;
using System.Collections.Generic;
using System.Data;
using FeatureGenerics.Scripts;

namespace FeatureGenerics.Interfaces
{
    public interface IFeatureScript
    {
        /// <summary>Raised when a queued read step ended (FeatureName = the step's queued name).</summary>
        event EventHandler<FeatureEventArgs> FeatureReceived;

        /// <summary>Raised when a queued write step ended (FeatureName = the step's queued name).</summary>
        event EventHandler<FeatureEventArgs> FeatureWritten;

        /// <summary>The table a step filled, by its name.</summary>
        DataTable GetData(string name);

        List<ushort> UsedMemoryBanks();
    }
}
