using System;
using System.Collections.Generic;
using System.Linq;
using FeatureGenerics.FileHandler;
using Utility;

namespace FeaturesHandler
{
  /// <summary>
  /// Featurefile generator class containing usable methods
  /// </summary>
  public static class FeatureFileGenerator
  {
    /// <summary>
    /// Validates whether all parameters in the given featurefile are valid.
    /// </summary>
    /// <param name="vm">Featurefile to validate</param>
    /// <returns>Boolean and string indicating validity and possibly return message</returns>
    static private Tuple<bool, string> ValidateCompleteViewModel(
      FeatureGenerics.ViewModel.FeatureViewModel vm)
    {
      bool isAllValid = true;
      var returnString = new System.Text.StringBuilder();
      // Parameters are only read after Validate has run, so each IsValid and StatusMessage
      // reflects the current values rather than the last validation.
      vm.Validate();
      // Every invalid parameter is reported, not just the first; the messages are appended without
      // a separator.
      foreach (var param in vm.Parameters)
      {
        if (!param.Value.IsValid)
        {
          isAllValid = false;
          returnString.Append(param.Value.StatusMessage);
        }
      }
      // With no parameters, or all valid, this yields true and an empty message.
      return new Tuple<bool, string>(isAllValid, returnString.ToString());
    }   
  }

  /// <summary>
  /// Container class wrapping generatorresult per feature
  /// </summary>
  public class FeatureFileGeneratorResult
  {
    /// <summary>
    /// The list starts empty so callers can add per-feature results without a null check.
    /// </summary>
    internal FeatureFileGeneratorResult()
    {
      ResultPerFeature = new List<FeatureGeneratorResultPerFeature>();
    }
    /// <summary>
    /// Checks whether entire result succeeded or not
    /// </summary>
    public bool Succeeded { get; internal set; }
    /// <summary>
    /// Contents of the resulting featurefile
    /// </summary>
    public SaveData FeatureFileData { get; internal set; }

    /// <summary>
    /// List of result per feature encoded in the featurefile
    /// </summary>
    public List<FeatureGeneratorResultPerFeature> ResultPerFeature { get; internal set; }
  }

  /// <summary>
  /// Container class indicating result per feature
  /// </summary>
  public class FeatureGeneratorResultPerFeature
  {
    /// <summary>
    /// Success results carry an empty error message rather than null.
    /// </summary>
    internal FeatureGeneratorResultPerFeature(string featureId, bool succeeded)
      : this(featureId, succeeded, string.Empty)
    {}

    internal FeatureGeneratorResultPerFeature(string featureId, bool succeeded, string errorMessage)
    {
      FeatureId = featureId;
      Succeeded = succeeded;
      ErrorMessage = errorMessage;
    }
    /// <summary>
    /// Featureid
    /// </summary>
    public string FeatureId { get; internal set; }
    /// <summary>
    /// Boolean indicating result
    /// </summary>
    public bool Succeeded { get; internal set; }
    /// <summary>
    /// Error message if something occured during creation
    /// </summary>
    public string ErrorMessage { get; internal set; }
  }

  /// <summary>
  /// FeatureInfo class needed to communicate to the outside what the
  /// internal Feature interface is (plugin interface).
  /// </summary>
  public class FeatureInfo : IFeatureInfo
  {
    /// <summary>
    /// Internal constructor used when instantiating a class based on an existing
    /// handler (i.e. unnecessary database-connection is created)
    /// </summary>
    internal FeatureInfo(FeaturesHandler.DataHandler.IScriptDataHandler dataHandler, FeatureGenerics.DataHandler.IFileDataHandler fileHandler, IFeatures feature, FeatureGenerics.ViewModel.FeatureViewModel viewModel, IFeatureSettings featureSettings, FeaturePrivileges privileges, bool isSoftwareOnlyFeature = false, FeatureType featureType = FeatureType.Platinum)
    {
      ScriptHandler = dataHandler;
      // The facade is keyed by the feature's id, so feature must not be null here; the file
      // handler is passed through unchanged.
      DataHandlerFacade = new FeatureDataHandlerFacade(feature.FeatureId, dataHandler, fileHandler, privileges);
      this.FileHandler = fileHandler;
      Feature = feature;
      this.ViewModel = viewModel;
      FeatureSettings = featureSettings;
      IsSoftwareOnlyFeature = isSoftwareOnlyFeature;
      // The feature type defaults to Platinum when a caller does not choose one.
      FeatureType = featureType;
    }

    /// <summary>
    /// Internal constructor required for software-only features (so Featurefile can be used without
    /// actually having FileHandler present)
    /// </summary>
    internal FeatureInfo(FeaturesHandler.DataHandler.IScriptDataHandler dataHandler, IFeatures feature, FeatureGenerics.ViewModel.FeatureViewModel viewModel, IFeatureSettings featureSettings, FeaturePrivileges privileges, bool isSoftwareOnlyFeature = false)
    {
      ScriptHandler = dataHandler;
      // No file handler exists for this path, so the facade gets null and FileHandler stays null.
      DataHandlerFacade = new FeatureDataHandlerFacade(feature.FeatureId, dataHandler, null, privileges);
      Feature = feature;
      FeatureSettings = featureSettings;
      IsSoftwareOnlyFeature = isSoftwareOnlyFeature;
      // FeatureType is not set here, so it keeps the enum default rather than the Platinum default
      // of the other constructors.
      this.ViewModel = viewModel;
    }

    /// <memo>
    /// Featureid of feature is stored in featureSettings and feature respectively
    /// </memo>
    internal FeatureInfo(FeaturesHandler.DataHandler.IScriptDataHandler dataHandler, FeatureGenerics.DataHandler.IFileDataHandler fileHandler, IFeatures feature, FeatureGenerics.ViewModel.FeatureViewModel viewModel, int featureVersion, FeaturePrivileges privileges, int? featureIdExtension = null, bool isSoftwareOnlyFeature = false, FeatureType featureType = FeatureType.Platinum)
      : this(dataHandler, fileHandler, feature, viewModel, new FeatureSettings(feature.FeatureId, featureVersion, featureIdExtension), privileges, isSoftwareOnlyFeature, featureType)
    {
    }
    
    /// <summary>
    /// Internal constructor used when instantiating a class based on an existing
    /// handler (i.e. unnecessary database-connection is created)
    /// </summary>
    internal FeatureInfo(FeatureDataHandlerFacade featureDataHandler, IFeatures feature, FeatureGenerics.ViewModel.FeatureViewModel viewModel, int featureVersion, int? featureIdExtension = null, bool isSoftwareOnlyFeature = false, FeatureType featureType = FeatureType.Platinum)
    {
      // Built from an existing facade, so no script or file handler is attached and both stay
      // null.
      ScriptHandler = null;
      this.FileHandler = null;
      DataHandlerFacade = featureDataHandler;
      Feature = feature; 
      // Settings are built from the feature's own id plus the given version and optional
      // extension, so both ids always match.
      FeatureSettings = new FeatureSettings(feature.FeatureId, featureVersion, featureIdExtension);
      IsSoftwareOnlyFeature = isSoftwareOnlyFeature;
      this.ViewModel = viewModel;
      FeatureType = featureType;
    }
    // Currently selected script for this feature
    public FeaturesHandler.DataHandler.IScriptDataHandler ScriptHandler { get; private set; }
    // Reference to FeatureFileHandler
    public FeatureGenerics.DataHandler.IFileDataHandler FileHandler { get; private set; }
    // Datahandler responsible for saving/filtering parameters
    public IFeatureDataHandlerFacade DataHandlerFacade { get; private set; }
    // Current settings on feature and implemented interface for feature
    public IFeatures Feature { get; private set; }
    // View model 
    public FeatureGenerics.ViewModel.FeatureViewModel ViewModel { get; private set; }
    // Settings of the feature
    public IFeatureSettings FeatureSettings { get; private set; }
    // Gold or Platinum
    public FeatureType FeatureType { get; set; }
    // Whether Oem Protection setting should be enabled
    public bool IsOemReadProtected { get; set; }
    // Whether Oem Protection setting should be disabled
    public bool IsOemWriteProtectable { get; set; }
    // Wether feature was written to device or not
    public bool IsWrittenToDevice { get; set; }
    // Whether the feature has to be ignored for application (i.e. Software Implementation)
    public bool IsSoftwareOnlyFeature { get; set; }
    // Whether this feature is selected in the featuremanager
    public bool Selected { get; set; } = true;
  }
}
