// Stand-in plugin base: the script of a feature kept in memory banks (MemoryBankLayout). A read
// step reads the fields and leaves one row in the table of the step's name (one column per key,
// raw bytes); a write step writes the values given.
using System;
using System.Collections.Generic;
using System.Data;
using CommLayer;
using CommLayerInterface;
using FeatureGenerics.Scripts;
using NetworkLayout;

namespace FeaturePlugins
{
    public class MemoryBankScript : FeatureScript
    {
        /// <summary>The column (and key) of the enabled flag.</summary>
        public const string EnabledColumn = "Enabled";

        public MemoryBankScript(ICommunicationManager commManager, MemoryBankLayout layout)
            : base(commManager, null)
        {
            Layout = layout;
        }

        public MemoryBankLayout Layout { get; }

        public override List<ushort> UsedMemoryBanks()
        {
            return Layout.MemoryBanks();
        }

        /// <summary>Queues a step that reads the fields into the table stepName (columns: keys, values: byte[]).</summary>
        public void RequestRead(string stepName, IEnumerable<MemoryBankField> fields, NetworkNode node)
        {
            var table = new DataTable(stepName);
            FeatureData[stepName] = table;
            var row = new Dictionary<string, byte[]>();
            var toRead = new List<MemoryBankField>(fields);
            foreach (MemoryBankField field in toRead) table.Columns.Add(field.Key, typeof(byte[]));
            QueueAction(() =>
            {
                foreach (MemoryBankField field in toRead)
                    ReadMemoryBank(field.MemoryBank, field.Addr, field.Length, message => row[field.Key] = message.Data, node);
                if (row.Count != toRead.Count) return;
                DataRow dataRow = table.NewRow();
                foreach (KeyValuePair<string, byte[]> value in row) dataRow[value.Key] = value.Value;
                table.Rows.Add(dataRow);
            }, stepName, ReadWriteStatus.Read, node);
        }

        /// <summary>Queues a step that writes each field's value.</summary>
        public void RequestWrite(string stepName, IEnumerable<KeyValuePair<MemoryBankField, object>> values, NetworkNode node)
        {
            var toWrite = new List<KeyValuePair<MemoryBankField, object>>(values);
            QueueAction(() =>
            {
                foreach (KeyValuePair<MemoryBankField, object> value in toWrite)
                    WriteMemoryBank(value.Key.MemoryBank, value.Key.Addr, value.Key.Encode(value.Value), node);
            }, stepName, ReadWriteStatus.Write, node);
        }
    }
}
