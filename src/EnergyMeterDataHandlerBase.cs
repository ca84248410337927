using DatabaseHandler;
using DatabaseHandler.Tables;
using System;
using Utility;

/// <summary>
/// Abstract class to manage Energy Meter Data
/// </summary>
abstract class EnergyMeterDataHandlerBase :
    FeatureGenerics.DataHandler.FeatureDataHandlerBase,
    FeaturesHandler.DataHandler.EnergyMeter.IEnergyMeterDataHandler
{
    /// <summary>
    /// Handlers that are added are never kept, so these events are never raised.
    /// </summary>
    public event EventHandler<FeatureGenerics.ResultEventArgs> ActionDone { add { } remove { } }
    public event EventHandler<FeatureGenerics.ResultEventArgs> ActionFailed { add { } remove { } }

    /// <summary>
    /// Constructor
    /// </summary>
    protected EnergyMeterDataHandlerBase(
        FeatureGenerics.ViewModel.FeatureViewModel viewModel,
        Utility.IFeatures feature,
        int scriptVersion)
        : base(viewModel, feature)
    {
        ScriptVersion = scriptVersion;
        // Null when the given view model is not an EnergyMeterViewModel; the base still receives
        // it unchanged.
        EnergyMeterViewModel = viewModel as FeaturesHandler.ViewModel.EnergyMeterViewModel;
    }

    /// <summary>
    /// Type of view model handled
    /// </summary>
    public FeaturesHandler.ViewModel.EnergyMeterViewModel EnergyMeterViewModel { get; }

    /// <summary>
    /// Interface version to handle a Script
    /// </summary>
    public int ScriptVersion { get; }

    /// <summary>
    /// Read and Reset do nothing here.
    /// </summary>
    public void Read() { }

    public void Reset() { }
}
