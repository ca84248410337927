using System;
using FeaturesHandler.ViewModel;

namespace FeaturesHandler.DataHandler.EnergyMeter
{
    /// <summary>
    /// Reads the energy meter of the selected device and resets its resettable counter; ActionDone
    /// reports the end of each call.
    /// </summary>
    public interface IEnergyMeterDataHandler
    {
        event EventHandler<FeatureGenerics.ResultEventArgs> ActionDone;

        EnergyMeterViewModel EnergyMeterViewModel { get; }

        void Read();

        void Reset();
    }
}
