using System.Collections.Generic;
using FeatureGenerics.ViewModel;

namespace FeaturesHandler.Export.FileHandler
{
    /// <summary>
    /// Writes exported items to a file.
    /// </summary>
    public interface ISerializedFeatureItemDataExporter
    {
        void Export(List<SerializedFeatureItemData> serializedFeatureItemDatas, string exportFile);
    }
}
