using Utility;

namespace FeaturesHandler
{
  /// <summary>
  /// What the host sees of one feature of a device: its settings, view model and handlers.
  /// </summary>
  public interface IFeatureInfo
  {
    FeaturesHandler.DataHandler.IScriptDataHandler ScriptHandler { get; }
    FeatureGenerics.DataHandler.IFileDataHandler FileHandler { get; }
    IFeatureDataHandlerFacade DataHandlerFacade { get; }
    IFeatures Feature { get; }
    FeatureGenerics.ViewModel.FeatureViewModel ViewModel { get; }
    IFeatureSettings FeatureSettings { get; }
    FeatureType FeatureType { get; set; }
    bool IsOemWriteProtectable { get; set; }
    bool IsWrittenToDevice { get; }
    bool IsSoftwareOnlyFeature { get; }
    bool Selected { get; set; }
  }
}
