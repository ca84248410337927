/// <summary>
/// Copies one feature view model's state into another through its Copy method and always reports
/// success.
/// </summary>
internal static class FeatureCopyHelper
{
    internal static bool CopyViewModel(
        Utility.ApplicationProfile applicationProfile,
        FeatureGenerics.ViewModel.FeatureViewModel fromViewModel,
        FeatureGenerics.ViewModel.FeatureViewModel toViewModel)
    {
        toViewModel.Copy(fromViewModel);
        return true;
    }
}
