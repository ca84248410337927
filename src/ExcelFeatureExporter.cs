/*
 * Flattens a list of serialized feature items into a DataTable, one row per top-level item, and
 * saves it as a single-sheet Excel workbook. Export keeps the row being filled in a field, and the
 * AddItemDataToRow overloads write into that field, so those helpers only work inside its loop.
 * Columns are added the first time a name is seen, so the sheet holds the union of all names and a
 * row leaves the columns it doesn't use empty. A child's whole subtree lands in the column named
 * after that child, as "name: value" pairs joined by ", ".
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Utility;
using FileHandler.Excel;
using FeatureGenerics.ViewModel;
using FeaturesHandler.Export.FileHandler;

internal class ExcelFeatureExporter : ISerializedFeatureItemDataExporter, IDisposable
{
    private const string SEPARATOR = ", ";
    private const string SHEETNAME = "Sheet1";

    private DataRow _rowUnderProcess;
    /// <summary>
    /// Table built by the latest Export call; it stays held until Dispose.
    /// </summary>
    private DataTable _result;

    public void Export(List<SerializedFeatureItemData> serializedFeatureItemDatas, string exportFile)
    {
        // Each call starts a fresh table, so columns from an earlier export don't carry over.
        _result = new DataTable();

        foreach (SerializedFeatureItemData itemData in serializedFeatureItemDatas)
        {
            _rowUnderProcess = _result.NewRow();

            foreach (SerializedFeatureItemData itemValue in itemData.ItemValues)
            {
                // A leaf child writes its bare value; a child with children hands its own name
                // down as the column for every descendant.
                AddItemDataToRow(itemValue.ItemName, itemValue, false);
            }

            // An item without children is a value of its own, written in the column of its name.
            if (itemData.ItemValues.Count == 0) AddItemDataToRow(itemData.ItemName, itemData, false);

            _result.Rows.Add(_rowUnderProcess);
        }

        ToExcel(exportFile);
    }

    /// <inheritdoc />
    public void Dispose()
    {
        Dispose(true);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!disposing)
        {
            return;
        }

        _result?.Dispose();
    }

    private void ToExcel(string filePath)
    {
        string excelFilePath = string.IsNullOrEmpty(Path.GetExtension(filePath))
            ? $"{filePath}.{FileExtension.XLSX}"
            : filePath;

        string directory = Path.GetDirectoryName(excelFilePath);
        // An empty directory means a bare file name, so there is no folder to create.
        if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory);
        }

        ExcelHandler.ToExcel(_result, excelFilePath, SHEETNAME);
    }

    private void AddItemDataToRow(string itemName, SerializedFeatureItemData serializedFeatureItemData, bool addItemName = false)
    {
        if (serializedFeatureItemData.ItemValues.Count == 0)
        {
            string itemDataName = itemName;
            // An empty column name falls back to the item's own name.
            if (string.IsNullOrEmpty(itemDataName))
            {
                itemDataName = serializedFeatureItemData.ItemName;
            }

            if (!_result.Columns.Contains(itemDataName))
            {
                _result.Columns.Add(itemDataName);
            }

            // Several leaves can share a column; e.g. leaves x=1 and y=2 under one child give "x:
            // 1" and then "x: 1, y: 2".
            if (!string.IsNullOrEmpty(_rowUnderProcess[itemDataName].ToString()))
            {
                _rowUnderProcess[itemDataName] += SEPARATOR;
            }

            if (addItemName)
            {
                _rowUnderProcess[itemDataName] += $"{serializedFeatureItemData.ItemName}: ";
            }

            _rowUnderProcess[itemDataName] += serializedFeatureItemData.ItemValue;
            return;
        }

        AddItemDataToRow(itemName, serializedFeatureItemData.ItemValues);
    }

    private void AddItemDataToRow(string itemName, IEnumerable<SerializedFeatureItemData> serializedFeatureItemDatas)
    {
        foreach (SerializedFeatureItemData serializedFeatureItemData in serializedFeatureItemDatas)
        {
            AddItemDataToRow(itemName, serializedFeatureItemData, true);
        }
    }
}
