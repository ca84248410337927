// Stand-in for the outside scenario texts (Languages.ScenarioModelLanguage): each text is its own
// name, but StringDate, the date the Dynadimmer converter puts behind a scene's time text so that
// the whole parses as a date and time: 2 Jan 1982, the converter's reference day after midnight.
namespace Languages
{
    public static class ScenarioModelLanguage
    {
        public static string FeatureControlDialogPresenter_DialogTitle => nameof(FeatureControlDialogPresenter_DialogTitle);
        public static string ReplayScriptVerifyDeviceType => nameof(ReplayScriptVerifyDeviceType);
        public static string ControlDialogRDTXX => nameof(ControlDialogRDTXX);
        public static string MtpIndoorNtc => nameof(MtpIndoorNtc);
        public static string MTPIndoorResistorMode100R => nameof(MTPIndoorResistorMode100R);
        public static string MtpIndoorRResistorMode => nameof(MtpIndoorRResistorMode);
        public static string MtpIndoorResistorMode => nameof(MtpIndoorResistorMode);
        public static string StringDate => " 1982-01-02";
    }
}
