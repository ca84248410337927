/*
 * Writes serialized feature items as an XML document under a "SerializedFeature" root, with one
 * element per top-level item and nested elements that follow each item's tree. Export checks the
 * path and then runs CreateCarrier, AddFeatureToCarrier and Finish in that order, because the
 * latter two rely on the document the first stores in _savefile. Element names come from
 * ToCapitalSplittedName. Each child of a top-level item first goes through
 * ReplaceMinDimLevel10Volt, which renames items in place, so an export also changes the caller's
 * data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using Utility;
using FeatureGenerics.ViewModel;
using FormulaHandler;
using FeaturesHandler.Export.FileHandler;

internal class XmlFeatureExporter : ISerializedFeatureItemDataExporter
{
    private XmlDocument _savefile;

    public void Export(List<SerializedFeatureItemData> serializedFeatureItemDatas, string exportFile)
    {
        // A rejected path throws before any document or folder is created.
        if (!Utility.StringExtensions.IsValidFilePath(exportFile))
            throw new ArgumentException("Invalid file path");

        CreateCarrier();
        AddFeatureToCarrier(serializedFeatureItemDatas);
        Finish(exportFile);
    }

    private void CreateCarrier()
    {
        _savefile = new XmlDocument();
    }

    private void AddFeatureToCarrier(List<SerializedFeatureItemData> data)
    {
        XmlElement newFeatureElement = _savefile.CreateElement("SerializedFeature");
        XmlNode node = _savefile.AppendChild(newFeatureElement);

        foreach (var itemData in data)
        {
            XmlElement nodeElement = _savefile.CreateElement(ToCapitalSplittedName(itemData.ItemName));
            node.AppendChild(nodeElement);
            // An item without children is a value of its own and keeps it as element text.
            if (itemData.ItemValues.Count == 0) nodeElement.InnerText = itemData.ItemValue.TrimEnd('\0');

            foreach (var itemValue in itemData.ItemValues)
            {
                // The rename runs before the element is created, so the new name is the one
                // written.
                ReplaceMinDimLevel10Volt(itemValue);
                XmlElement dataBlockElement = _savefile.CreateElement(ToCapitalSplittedName(itemValue.ItemName));
                nodeElement.AppendChild(AddDataBlock(_savefile, dataBlockElement, itemValue));
            }
        }

        // With exactly one top-level item, an empty element of the same name follows it under the
        // root; e.g. item "a.b" yields <AB>…</AB> then <AB />.
        if (data.Count != 1) return;
        XmlNode emptyNode = _savefile.CreateElement(ToCapitalSplittedName(data[0].ItemName));
        node.AppendChild(emptyNode);
    }

    /// <summary>
    /// Builds one item's element: an item with children becomes an element holding one element per
    /// child, built recursively, and a leaf becomes an element with its value as text. The caller
    /// attaches the returned element, and XmlNode.AppendChild moves a node out of its previous
    /// parent, so the returned element no longer sits under nodeToExtend.
    /// </summary>
    private XmlNode AddDataBlock(XmlDocument document, XmlNode nodeToExtend, SerializedFeatureItemData data)
    {
        if (data.ItemValues.Count > 0)
        {
            XmlNode result = document.CreateElement(ToCapitalSplittedName(data.ItemName));
            nodeToExtend.AppendChild(result);
            foreach (var itemValue in data.ItemValues)
            {
                XmlNode node = document.CreateElement(ToCapitalSplittedName(itemValue.ItemName));
                result.AppendChild(AddDataBlock(document, node, itemValue));
            }

            return result;
        }
        else
        {
            XmlElement nodeElement = document.CreateElement(ToCapitalSplittedName(data.ItemName));

            // XML text can't contain NUL characters, so trailing ones are trimmed.
            nodeElement.InnerText = data.ItemValue.TrimEnd('\0');
            nodeToExtend.AppendChild(nodeElement);

            return nodeElement;
        }
    }

    private void Finish(string exportFilePath)
    {
        // .xml is appended only when the path has no extension.
        string saveFileName = string.IsNullOrEmpty(Path.GetExtension(exportFilePath))
            ? $"{exportFilePath}.{FileExtension.XML}"
            : exportFilePath;

        string directory = Path.GetDirectoryName(saveFileName);
        if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory);
        }

        _savefile.Save(saveFileName);
    }

    /// <summary>
    /// Joins dot-separated parts, capitalising each unless it starts with a digit, e.g. "a.b.1c"
    /// becomes "AB1c"; empty parts are dropped. Characters an XML name can't hold are encoded
    /// (XmlConvert), e.g. "Bit x" becomes "Bit_x0020_x".
    /// </summary>
    private string ToCapitalSplittedName(string name)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();

        string[] toBeSplitted = name.Split('.');
        for (int i = 0; i < toBeSplitted.Length; i += 1)
        {
            string s = toBeSplitted[i];

            if (!string.IsNullOrEmpty(s))
            {
                string result = s;
                if (!char.IsDigit(s[0]))
                {
                    result = Utility.StringExtensions.ToUpperFirstLetter(s);
                }

                sb.Append(result);
            }
        }

        return XmlConvert.EncodeLocalName(sb.ToString());
    }

    /// <summary>
    /// Replaces the MinDimLevelOneToTenVolt long name inside this item's own name with the feature
    /// name, then numbers the children of the first matching item in its subtree.
    /// </summary>
    private void ReplaceMinDimLevel10Volt(SerializedFeatureItemData itemData)
    {
        itemData.ItemName = itemData.ItemName.Replace(Utility.FeatureSet.MinDimLevelOneToTenVolt.LongName, MinDimLevelOneToTenVoltFeature.FeatureName);
        SerializedFeatureItemData minDimLevelData = GetMinDimLevelOneToTenVoltData(itemData);
        if (minDimLevelData != null)
        {
            AdjustIndex(minDimLevelData);
        }
    }

    /// <summary>
    /// Depth-first search: the item itself is checked before its children, and the first match in
    /// child order wins; null when nothing matches.
    /// </summary>
    private SerializedFeatureItemData GetMinDimLevelOneToTenVoltData(SerializedFeatureItemData serializedFeatureItemData)
    {
        if (serializedFeatureItemData.ItemName.Equals(MinDimLevelOneToTenVoltFeature.FeatureName))
        {
            if (IsShowAsFeature(serializedFeatureItemData))
            {
                return serializedFeatureItemData;
            }
        }

        return serializedFeatureItemData.ItemValues.Count > 0
            ? serializedFeatureItemData.ItemValues.Select(GetMinDimLevelOneToTenVoltData)
                .FirstOrDefault(minDimLevelData => minDimLevelData != null)
            : null;
    }

    /// <summary>
    /// An item counts only when its first child is the ShowAsFeature item; an item with no children
    /// never does.
    /// </summary>
    private bool IsShowAsFeature(SerializedFeatureItemData itemData)
    {
        return itemData.ItemValues.Count > 0
            ? itemData.ItemValues[0].ItemName.Equals(MinDimLevelOneToTenVoltItem.ShowAsFeature.LongName)
            : false;
    }

    /// <summary>
    /// Appends the index to each direct child's name and raises it only after a child that has
    /// children; e.g. children p, q(r), t(u) become p1, q1(r1), t2(u2). Increments inside a
    /// recursive call don't come back, since index is passed by value.
    /// </summary>
    private void AdjustIndex(SerializedFeatureItemData serializedFeatureItemData, int index = 1)
    {
        foreach (var itemData in serializedFeatureItemData.ItemValues)
        {
            itemData.ItemName = $"{itemData.ItemName}{index}";

            if (itemData.ItemValues.Count > 0)
            {
                AdjustIndex(itemData, index);
                index += 1;
            }
        }
    }
}
