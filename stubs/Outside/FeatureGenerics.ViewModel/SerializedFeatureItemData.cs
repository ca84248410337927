// Stand-in for the outside FeatureGenerics.ViewModel.SerializedFeatureItemData: one exported item
// (name, value text) with its child items. The unit its callers give is not kept: no exporter reads it.
using System.Collections.Generic;

namespace FeatureGenerics.ViewModel
{
    public class SerializedFeatureItemData
    {
        public SerializedFeatureItemData(string itemName, string itemValue, string itemUnit, List<SerializedFeatureItemData> itemValues = null)
        {
            ItemName = itemName;
            ItemValue = itemValue;
            ItemValues = itemValues ?? new List<SerializedFeatureItemData>();
        }

        public string ItemName { get; set; }
        public string ItemValue { get; set; }
        public List<SerializedFeatureItemData> ItemValues { get; }
    }
}
