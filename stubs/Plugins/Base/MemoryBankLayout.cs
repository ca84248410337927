// Stand-in plugin base: where a feature keeps its values in the device's memory banks. Each
// parameter (by key) and the enabled flag sit at a fixed bank, address and length. Numbers, bools
// and enums are stored big-endian (signed types sign-extended on read, optionally scaled: stored =
// value * scale), strings as ASCII padded with '\0'.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace FeaturePlugins
{
    public sealed class MemoryBankField
    {
        public MemoryBankField(string key, ushort memoryBank, byte addr, byte length, decimal scale = 1)
        {
            Key = key;
            MemoryBank = memoryBank;
            Addr = addr;
            Length = length;
            Scale = scale;
        }

        public string Key { get; }
        public ushort MemoryBank { get; }
        public byte Addr { get; }
        public byte Length { get; }
        public decimal Scale { get; }

        /// <summary>The bytes that store a value of a parameter (or the enabled flag).</summary>
        public byte[] Encode(object value)
        {
            if (value is string text)
            {
                var bytes = new byte[Length];
                byte[] ascii = Encoding.ASCII.GetBytes(text);
                Array.Copy(ascii, bytes, Math.Min(ascii.Length, Length));
                return bytes;
            }
            decimal number = value is bool flag ? (flag ? 1 : 0) : Convert.ToDecimal(value, CultureInfo.InvariantCulture);
            long raw = (long)Math.Round(number * Scale);
            var result = new byte[Length];
            for (int i = Length - 1; i >= 0; i--)
            {
                result[i] = (byte)(raw & 0xFF);
                raw >>= 8;
            }
            return result;
        }

        /// <summary>The value of type valueType stored in these bytes.</summary>
        public object Decode(byte[] data, Type valueType)
        {
            Type type = Nullable.GetUnderlyingType(valueType) ?? valueType;
            if (type == typeof(string)) return Encoding.ASCII.GetString(data).TrimEnd('\0');
            ulong raw = 0;
            foreach (byte b in data) raw = (raw << 8) | b;
            bool signed = type == typeof(sbyte) || type == typeof(short) || type == typeof(int) || type == typeof(long)
                || type == typeof(decimal) || type == typeof(double) || type == typeof(float);
            decimal number = raw;
            if (signed && data.Length > 0 && data.Length < 8 && (data[0] & 0x80) != 0) number = (long)raw - (1L << (8 * data.Length));
            else if (signed && data.Length == 8) number = (long)raw;
            number /= Scale;
            if (type == typeof(bool)) return number != 0;
            if (type.IsEnum) return Enum.ToObject(type, (long)number);
            return Convert.ChangeType(number, type, CultureInfo.InvariantCulture);
        }
    }

    public sealed class MemoryBankLayout
    {
        private readonly List<MemoryBankField> _fields = new List<MemoryBankField>();

        /// <summary>Where the enabled flag is kept (null: the feature has none in the device).</summary>
        public MemoryBankField Enabled { get; private set; }

        public IReadOnlyList<MemoryBankField> Fields => _fields;

        /// <summary>Places a parameter (by key) at bank/addr with its byte length.</summary>
        public MemoryBankLayout Field(string key, ushort memoryBank, byte addr, byte length, decimal scale = 1)
        {
            _fields.Add(new MemoryBankField(key, memoryBank, addr, length, scale));
            return this;
        }

        /// <summary>Places the enabled flag (one byte, 0 or 1).</summary>
        public MemoryBankLayout EnabledAt(ushort memoryBank, byte addr)
        {
            Enabled = new MemoryBankField(MemoryBankScript.EnabledColumn, memoryBank, addr, 1);
            return this;
        }

        public List<ushort> MemoryBanks()
        {
            return _fields.Select(f => f.MemoryBank).Concat(Enabled == null ? new ushort[0] : new[] { Enabled.MemoryBank }).Distinct().ToList();
        }
    }
}
