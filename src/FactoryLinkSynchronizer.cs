/*
 * Fills a factory-link view model with luminaire types from the cloud database and picks a
 * default. The public overload checks the model's type and forwards to the private one. It returns
 * early when the device has no properties, then reloads the list and sorts it by type and then
 * version. It also flags a data failure, selects the first entry and finally validates the model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConversionWrapper;
using DatabaseHandler.EcoFactoryLink;
using DeviceLayerInterface;
using FeaturesHandler.ViewModel;

internal static class FactoryLinkSynchronizer
{
    /// <summary>
    /// Age limit in days: data whose newest entry is 7 or more days old counts as a failure.
    /// </summary>
    private const int OUTDATED_DAYS = 7;

    #region Update / Create

    internal static void Synchronize(IDevice device, FeatureGenerics.ViewModel.FeatureViewModel model, ICloudDatabaseHandler cloudDbHandler)
    {
        var viewModel = model as FactoryLinkViewModel;

        if (viewModel == null)
        {
            throw new InvalidCastException(string.Format(StringsViewModel.LocalizedText33, model.FeatureId));
        }

        Synchronize(device, viewModel, cloudDbHandler);
    }

    private static void Synchronize(IDevice device, FactoryLinkViewModelData model, ICloudDatabaseHandler cloudDbHandler)
    {
        if (device == null)
        {
            throw new ArgumentNullException(StringsViewModel.arg);
        }

        if (device.DeviceProperties == null)
        {
            return;
        }

        List<LuminaireType> results = null;
        if (cloudDbHandler != null)
        {
            results = cloudDbHandler.GetLuminaireTypes();

            // The list is refilled from the cloud on every call, so repeated calls add no duplicates.
            model.Luminaires.Clear();
            foreach (var luminaireType in results)
            {
                model.Luminaires.Add(Tuple.Create(luminaireType.IdLuminaire12Nc, luminaireType.LuminaireVersion));
            }

            model.Luminaires.Sort((x, y) => { var comparison = string.Compare(x.Item1, y.Item1, (StringComparison)ResourceAccess.IntAt(3)); if (comparison != 0) { return comparison; } else { return string.Compare(x.Item2, y.Item2, (StringComparison)ResourceAccess.IntAt(3)); } });
        }

        // For example, a newest CreateDate 3 days ago gives false. With no cloud handler, results
        // stays null and the flag is true.
        model.DataFailure = !(results != null && results.Any() && (DateTime.Now - results.Max(l => l.CreateDate)).TotalDays < OUTDATED_DAYS);

        if (model.Luminaires.Any())
        {
            // Without a cloud handler, the list already in the model is kept and its first entry
            // still becomes the selection.
            model.Luminaire.Value = model.Luminaires.First().Item1;
            model.LuminaireVersion.Value = model.Luminaires.First().Item2;
        }

        model.Validate();
    }
    #endregion
}
