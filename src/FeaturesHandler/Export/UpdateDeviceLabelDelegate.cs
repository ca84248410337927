namespace FeaturesHandler.Export
{
    /// <summary>
    /// Tells the host which device the export works on.
    /// </summary>
    public delegate void UpdateDeviceLabelDelegate(string label);
}
