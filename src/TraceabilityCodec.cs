/*
 * Converts traceability fields between integers and big-endian byte groups: a 16-bit packed
 * programmer version, a five-byte user id and a three-byte session timestamp.
 */
using System;

internal static class TraceabilityCodec
{
    internal static Int32[] DecodeVersion(Byte versionMsb, Byte versionLsb)
    {
        Int32[] versionParts = new Int32[4];
        Int32 version = (versionMsb << 8) + versionLsb;

        // The bit layout is major 4, minor 5, micro 4 and update 3 bits, so 0x111C decodes to 1,
        // 2, 3, 4.
        versionParts[0] = (version & 0xF000) >> 12;
        versionParts[1] = (version & 0x0F80) >> 7;
        versionParts[2] = (version & 0x0078) >> 3;
        versionParts[3] = version & 0x0007;

        return versionParts;
    }

    internal static long DecodeUserId(Byte userIdByte0Msb, Byte userIdByte1, Byte userIdByte2, Byte userIdByte3, Byte userIdByte4Lsb)
    {
        return ((long)userIdByte0Msb << 32) + ((long)userIdByte1 << 24) + ((long)userIdByte2 << 16) + ((long)userIdByte3 << 8) + userIdByte4Lsb;
    }

    /// <summary>
    /// The out parameters come LSB first, the reverse of SetSessionTimeStamp's parameters; 0x123456
    /// gives 0x56, 0x34, 0x12.
    /// </summary>
    internal static void SplitTimeStamp(Int32 timeStamp, out Byte timeStampByte2Lsb, out Byte timeStampByte1, out Byte timeStampByte0Msb)
    {
        timeStampByte2Lsb = (Byte)(timeStamp & 0xFF);
        timeStampByte1 = (Byte)((timeStamp >> 8) & 0xFF);
        timeStampByte0Msb = (Byte)((timeStamp >> 16) & 0xFF);
    }

    internal static void SetSessionTimeStamp(Byte timeStampByte0Msb, Byte timeStampByte1, Byte timeStampByte2Lsb, FeaturesHandler.TraceabilityRecord record)
    {
        record.SessionTimeStamp = (timeStampByte0Msb << 16) + (timeStampByte1 << 8) + timeStampByte2Lsb;
    }
}
