// Stand-in for the outside diagnostics values of FeatureMtpIndoor.MtpService.Diagnostics: one value a
// device reports: its name, unit and the value read from the driver (none before a read).
namespace FeatureMtpIndoor.MtpService.Diagnostics
{
    public abstract class DiagnosticsValue
    {
        protected DiagnosticsValue(string displayName, string displayUnit)
        {
            DisplayName = displayName;
            DisplayUnit = displayUnit;
        }

        public string DisplayName { get; }
        public string DisplayUnit { get; }

        public DiagnosticsValue Clone()
        {
            return (DiagnosticsValue)MemberwiseClone();
        }
    }

    /// <summary>A time in seconds.</summary>
    public class TimeDiagnosticsValue : DiagnosticsValue
    {
        public TimeDiagnosticsValue(string displayName, string displayUnit) : base(displayName, displayUnit) { }

        public uint? DriverValue { get; set; }
    }

    public class SingleDiagnosticsValue : DiagnosticsValue
    {
        public SingleDiagnosticsValue(string displayName, string displayUnit) : base(displayName, displayUnit) { }

        public double? DriverValue { get; set; }
    }

    public class BitDiagnosticsValue : DiagnosticsValue
    {
        public BitDiagnosticsValue(string displayName) : base(displayName, string.Empty) { }

        public bool DriverValue { get; set; }
    }
}
