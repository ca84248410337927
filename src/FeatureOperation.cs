/// <summary>
/// The operations the licence grants on a feature. The callers name the same operations under
/// three sets of names; each alias carries the value of the operation it names, so every caller
/// asks the licence the same question.
/// </summary>
public enum FeatureOperation
{
    EnabledRead,
    EnabledWrite,
    ConfigurationRead,
    ConfigurationWrite,
    Save,
    Load,
    OfflineLoad,
    SendCommands,
    Reset,

    Read = EnabledRead,
    Write = EnabledWrite,

    READ = EnabledRead,
    READ_GROUP = ConfigurationRead,
    WRITE = EnabledWrite,
    WRITE_GROUP = ConfigurationWrite,
    SAVE_ONLY = Save,
    LOAD_STATUS = OfflineLoad,
    LOAD_ACTIVE = Load,
}
