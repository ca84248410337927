/*
 * Exporter chosen for FileFormat.Null; Export ignores its items and path and writes no file.
 */
using System.Collections.Generic;
using FeatureGenerics.ViewModel;
using FeaturesHandler.Export.FileHandler;

internal class NullFeatureExporter : ISerializedFeatureItemDataExporter
{
    public void Export(List<SerializedFeatureItemData> serializedFeatureItemDatas, string exportFile)
    {
    }
}
