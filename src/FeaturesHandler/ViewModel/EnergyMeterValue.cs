using FeatureGenerics.ViewModel;
using FeaturesHandler.ViewModel;

namespace FeaturesHandler.ViewModel
{
    /// <summary>
    /// Data class for an energy meter value
    /// </summary>
    public class EnergyMeterValue
    {
        /// <summary>
        /// The name of the value to display
        /// </summary>
        public string DisplayName { get; set; }
        /// <summary>
        /// The energy unit of displayed value
        /// </summary>
        public string DisplayUnit { get; set; }
        /// <summary>
        /// The number of decimal digits in value. E.g. 3 digits gives 125 for milliWatts instead of 0.215 in Watts
        /// </summary>
        public int DisplayNumberOfDecimalDigits { get; set; }
        /// <summary>
        /// The value of energy meter, it is nullable because if energy meter is not supported then the value is null
        /// </summary>
        public ulong? DisplayValue { get; set; }
    }
}
