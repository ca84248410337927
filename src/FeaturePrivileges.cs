/// <summary>
/// The licence questions the feature code asks. PrivilegesLicense answers them from the native
/// licence library; a caller may hand in its own answers.
/// </summary>
public interface FeaturePrivileges
{
    bool IsShowAllowedOnFeature(PrivilegeFeature feature);

    bool IsOperationAllowedOnFeature(PrivilegeFeature feature, FeatureOperation operation);
}
