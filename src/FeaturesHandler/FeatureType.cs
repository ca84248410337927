namespace FeaturesHandler
{
  /// <summary>
  /// How a feature is offered, from the feature-type table; Platinum is the type of a feature
  /// built without a table lookup.
  /// </summary>
  public enum FeatureType
  {
    Undefined,
    Hidden,
    ReadOnly,
    Writable,
    ReadWrite,
    Configuration,
    Platinum,
  }
}
