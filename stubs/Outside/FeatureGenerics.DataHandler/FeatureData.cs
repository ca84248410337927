// Stand-in for the outside FeatureGenerics.DataHandler.FeatureData / FeatureItemData: the saved
// values of one feature (id, version, extension) as named items, each holding a DataTable. Both
// survive XmlSerializer round trips (feature files are XML): the tables are written as schema +
// rows.
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace FeatureGenerics.DataHandler
{
    public class FeatureData
    {
        public FeatureData()
        {
        }

        public FeatureData(string featureId, int? featureIdExtension = null, int featureVersion = 1)
        {
            FeatureId = featureId;
            FeatureIdExtension = featureIdExtension;
            FeatureVersion = featureVersion;
        }

        /// <summary>A deep copy of another feature's data.</summary>
        public FeatureData(FeatureData other)
            : this(other.FeatureId, other.FeatureIdExtension, other.FeatureVersion)
        {
            foreach (KeyValuePair<string, FeatureItemData> item in other.ItemData)
                ItemData.Add(item.Key, new FeatureItemData(item.Value));
        }

        public string FeatureId { get; set; }
        public int FeatureVersion { get; set; }
        public int? FeatureIdExtension { get; set; }

        private string[] _pendingKeys;

        [XmlIgnore]
        public Dictionary<string, FeatureItemData> ItemData { get; } = new Dictionary<string, FeatureItemData>();

        /// <summary>The item keys, in order (kept in the XML). Setting it keeps only these items.</summary>
        [XmlArray("ItemKeys")]
        [XmlArrayItem("Key")]
        public string[] ItemKeys
        {
            get { return ItemData.Keys.ToArray(); }
            set
            {
                string[] keys = value ?? new string[0];
                if (keys.All(ItemData.ContainsKey))
                {
                    var kept = keys.Select(k => ItemData[k]).ToList();
                    ItemData.Clear();
                    for (int i = 0; i < keys.Length; i++) ItemData[keys[i]] = kept[i];
                    _pendingKeys = null;
                }
                else
                {
                    _pendingKeys = keys;
                }
            }
        }

        /// <summary>The items, in key order (kept in the XML). Setting it replaces all items.</summary>
        [XmlArray("ItemValues")]
        [XmlArrayItem("Item")]
        public FeatureItemData[] ItemValues
        {
            get { return ItemData.Values.ToArray(); }
            set
            {
                FeatureItemData[] items = value ?? new FeatureItemData[0];
                string[] keys = _pendingKeys != null && _pendingKeys.Length == items.Length ? _pendingKeys : items.Select(i => i.ItemName).ToArray();
                _pendingKeys = null;
                ItemData.Clear();
                for (int i = 0; i < items.Length; i++) ItemData[keys[i]] = items[i];
            }
        }

        public override string ToString() => FeatureId + " v" + FeatureVersion + (FeatureIdExtension.HasValue ? " #" + FeatureIdExtension : string.Empty);
    }

    public class FeatureItemData : IXmlSerializable
    {
        public FeatureItemData()
        {
        }

        /// <summary>A deep copy of another item.</summary>
        public FeatureItemData(FeatureItemData other)
        {
            ItemName = other.ItemName;
            FeatureData = other.FeatureData?.Copy();
        }

        public string ItemName { get; set; }

        public DataTable FeatureData { get; set; }

        public XmlSchema GetSchema() => null;

        public void ReadXml(XmlReader reader)
        {
            ItemName = reader.GetAttribute("Name");
            bool empty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (empty) return;
            reader.MoveToContent();
            if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "Table")
            {
                string tableXml = reader.ReadInnerXml();
                var table = new DataTable();
                table.ReadXml(new StringReader(tableXml));
                FeatureData = table;
            }
            reader.MoveToContent();
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteAttributeString("Name", ItemName ?? string.Empty);
            if (FeatureData == null) return;
            DataTable table = FeatureData;
            if (string.IsNullOrEmpty(table.TableName))
            {
                table = table.Copy();
                table.TableName = ItemName ?? "Item";
            }
            var text = new StringWriter();
            table.WriteXml(text, XmlWriteMode.WriteSchema);
            writer.WriteStartElement("Table");
            using (XmlReader tableReader = XmlReader.Create(new StringReader(text.ToString())))
            {
                tableReader.MoveToContent();
                writer.WriteNode(tableReader, false);
            }
            writer.WriteEndElement();
        }
    }
}
