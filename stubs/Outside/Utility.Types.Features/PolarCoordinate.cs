// Stand-in for the outside Utility.Types.Features.PolarCoordinate: an angle in degrees, minutes
// and seconds.
namespace Utility.Types.Features
{
    public class PolarCoordinate
    {
        public PolarCoordinate(decimal degree, decimal minute, decimal second)
        {
            Degree = degree;
            Minute = minute;
            Second = second;
        }

        public decimal Degree { get; }
        public decimal Minute { get; }
        public decimal Second { get; }

        /// <summary>The angle in decimal degrees.</summary>
        public decimal ToSingleDecimal()
        {
            return Degree + Minute / 60m + Second / 3600m;
        }
    }
}
