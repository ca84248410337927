// Stand-in for the outside Utility.Calculation and Utility.Dali: the stand-in's own simple
// algorithms (checksum, NTC resistance, solar midnight, DALI arc power).
using System;

namespace Utility
{
    public static class Calculation
    {
        /// <summary>
        /// Two's-complement checksum: the byte that makes the sum of all data bytes, command bytes
        /// and itself zero (mod 256).
        /// </summary>
        public static byte CalculateCheckSum(byte[] data, byte[] command)
        {
            int sum = 0;
            foreach (byte b in data ?? new byte[0]) sum += b;
            foreach (byte b in command ?? new byte[0]) sum += b;
            return (byte)((0x100 - (sum & 0xFF)) & 0xFF);
        }

        /// <summary>
        /// Resistance (ohm) of an NTC at a temperature (degrees Celsius) from its beta and its
        /// resistance at 25 degrees Celsius, plus an offset (ohm).
        /// </summary>
        public static int TemperatureToResistance(double temperature, int beta, int resistanceAt25, int offset)
        {
            const double kelvin25 = 298.15;
            double kelvin = temperature + 273.15;
            double resistance = resistanceAt25 * Math.Exp(beta * (1.0 / kelvin - 1.0 / kelvin25));
            return (int)Math.Round(resistance) + offset;
        }

        /// <summary>
        /// Local clock time of solar midnight (the middle of the night) at a place: 00:00 shifted by
        /// the time zone, daylight saving and -4 minutes per degree east. The day is that of the
        /// given midnight, or 2 Jan 1982 when none is given. False for a place outside the globe.
        /// </summary>
        public static bool CalculateMidpoint(decimal latitude, decimal longitude, decimal timeZone, ref DateTime midnight, bool daylightSaving)
        {
            if (latitude < -90 || latitude > 90 || longitude < -180 || longitude > 180) return false;
            DateTime day = midnight == default(DateTime) ? new DateTime(1982, 1, 2) : midnight.Date;
            decimal hours = timeZone + (daylightSaving ? 1 : 0) - longitude / 15m;
            midnight = day.AddMinutes((double)Math.Round(hours * 60m, 2));
            return true;
        }
    }

    public static class Dali
    {
        /// <summary>
        /// DALI arc power level (0..254, logarithmic dimming curve) for a light level in percent
        /// (0..100): 0 stays 0, otherwise 1 + 253 * (log10(level) + 1) / 3, clamped.
        /// </summary>
        public static int LightLevelToArcPower(int lightLevel)
        {
            if (lightLevel <= 0) return 0;
            double percent = Math.Min(100, lightLevel);
            double arc = 1 + 253 * (Math.Log10(percent) + 1) / 3;
            return (int)Math.Max(1, Math.Min(254, Math.Round(arc)));
        }
    }
}
