/*
 * Adjusts and checks feature view models against the controls-interface-selection feature and a
 * target device. ApplyCorrection runs three passes that change the HasEnabled flags and the
 * selected interface in place. PerformInterfaceSelectionValidation applies two of those passes
 * when the device has interface selection, then routes to DALK or DALI checks by the configured
 * interface name. PerformValidation checks only the Dynadim time-based settings. The validators
 * report failure through a false return plus the two out strings, and some paths also change view
 * models.
 */
using DeviceLayerInterface;
using FeatureControlsInterfaceSelection;
using FeatureDynadimmer;
using FeatureGenerics.ViewModel;
using System.Collections.Generic;
using System.Linq;

namespace FeaturesHandler
{
    public static class FeatureViewModelCorrection
    {
        private const string IFS_NO_DIMMING = "No dimming";
        private const string IFS_DALI = "DALI";

        /// <summary>
        /// Order matters: the supported features are locked first, then the line-switch interface
        /// is selected on the selection view model, then the diagnostic feature is set; each pass
        /// does nothing if its features are missing.
        /// </summary>
        public static void ApplyCorrection(List<IFeatureInfo> featuresInfos)
        {
            ControlsInterfaceSelectionViewModel(featuresInfos);
            LineSwitchInterfaceSelection(featuresInfos);
            DiagnosticFeatureViewModel(featuresInfos);
        }

        /// <summary>
        /// Outputs are reset to empty before delegating, so callers get empty strings on success.
        /// </summary>
        public static bool PerformValidation(IDevice device, List<IFeatureInfo> featureInfos, out string invalidFeatureId, out string errorMessage)
        {
            invalidFeatureId = string.Empty;
            errorMessage = string.Empty;
            return InterfaceDyn(device, featureInfos, out invalidFeatureId, out errorMessage);
        }

        /// <summary>
        /// Returns true when there is no interface-selection feature in featureInfos, when there is
        /// no device, or when the configured interface is offered. configuredInterface must be
        /// non-null because Equals is called on it.
        /// </summary>
        public static bool PerformInterfaceSelectionValidation(IDevice device, List<IFeatureInfo> featureInfos, string configuredInterface, out string invalidFeatureId, out string errorMessage)
        {
            invalidFeatureId = string.Empty;
            errorMessage = string.Empty;
            // Validation changes state here: supported features get HasEnabled false and the
            // diagnostic feature is toggled, but only when the device itself lists interface
            // selection.
            if (device != null
                && device.Features.Any(f => f.FeatureId.Equals(Utility.FeatureSet.ControlsInterfaceSelection.FeatureId)))
            {
                ControlsInterfaceSelectionViewModel(featureInfos);
                DiagnosticFeatureViewModel(featureInfos);
            }

            if (!featureInfos.Any(x => x.Feature.FeatureId == Utility.FeatureSet.ControlsInterfaceSelection.FeatureId))
            {
                return true;
            }

            if (configuredInterface.Equals(Utility.ControlsInterfaceSelection.DalkInterface))
            {
                return InterfaceDALK(device, featureInfos, out invalidFeatureId, out errorMessage);
            }

            if (configuredInterface.Equals(Utility.ControlsInterfaceSelection.DaliInterface))
            {
                return InterfaceDALI(device, featureInfos, out invalidFeatureId, out errorMessage);
            }

            // First cannot throw here because the check above returned early when the feature is
            // absent.
            var feature = featureInfos.First(x => x.Feature.FeatureId == Utility.FeatureSet.ControlsInterfaceSelection.FeatureId).ViewModel as ControlsInterfaceSelectionViewModel;
            if (feature == null)
            {
                return true;
            }

            if (device == null)
            {
                return true;
            }

            // Passes if the device does not list interface selection, or if an available interface
            // has the configured name, for example "X" matching a parameter named "X".
            if (!device.Features.Any(f => f.FeatureId.Equals(Utility.FeatureSet.ControlsInterfaceSelection.FeatureId))
                || feature.AvailableInterfaces.Parameters.Any(p => p.Name.Equals(configuredInterface)))
            {
                return true;
            }

            errorMessage = configuredInterface + "does not matches configured interface";
            invalidFeatureId = Utility.FeatureSet.ControlsInterfaceSelection.FeatureId;
            return false;
        }

        /// <summary>
        /// Feature ids controlled by interface selection. ControlsInterfaceSelectionViewModel locks
        /// them and UnAssignControlsInterfaceSelection unlocks them.
        /// </summary>
        private static readonly List<string> _controlsInterfaceSelectionSupportedFeatures = new List<string>()
        {
            Utility.FeatureSet.LineSwitch.FeatureId,
            Utility.FeatureSet.AmpDim.FeatureId,
            Utility.FeatureSet.Dynadim.FeatureId,
            Utility.FeatureSet.CodedMains.FeatureId
        };

        /// <summary>
        /// Sets HasEnabled false on every feature in the supported list, but only when interface
        /// selection is present. FeatureEnabled is left unchanged.
        /// </summary>
        private static void ControlsInterfaceSelectionViewModel(List<IFeatureInfo> featuresInfos)
        {
             if(featuresInfos.Any(x => x.Feature.FeatureId == Utility.FeatureSet.ControlsInterfaceSelection.FeatureId))
            {
                var tempFeatureInfo = featuresInfos.Where(
                    info => _controlsInterfaceSelectionSupportedFeatures.Contains(info.Feature.FeatureId));
                foreach (var result in tempFeatureInfo)
                {
                    result.ViewModel.HasEnabled = false;
                }
            }
        }

        /// <summary>
        /// Only the first MinDimLevelOneToTenVolt entry whose FeatureVersion equals
        /// ResourceAccess.IntAt(3) is affected. It is editable exactly when interface selection is
        /// absent, so this pass also re-enables it.
        /// </summary>
        private static void DiagnosticFeatureViewModel(List<IFeatureInfo> featuresInfos)
        {
            IFeatureInfo diagViewModel = featuresInfos.FirstOrDefault(x => x.Feature.FeatureId == Utility.FeatureSet.MinDimLevelOneToTenVolt.FeatureId
                && x.ViewModel.FeatureVersion == ResourceAccess.IntAt(3));
            if(diagViewModel != null)
            {
                bool controlInterfacesFeatureSelectionAvailable = featuresInfos.Any(x => x.Feature.FeatureId == Utility.FeatureSet.ControlsInterfaceSelection.FeatureId);
                diagViewModel.ViewModel.HasEnabled = !controlInterfacesFeatureSelectionAvailable;
            }
        }

        /// <summary>
        /// Needs both interface selection and line switch. It picks the available interface whose
        /// Name equals the LineSwitch feature id.
        /// </summary>
        private static void LineSwitchInterfaceSelection(List<IFeatureInfo> featuresInfos)
        {
            if (!featuresInfos.Any(x => x.Feature.FeatureId == Utility.FeatureSet.ControlsInterfaceSelection.FeatureId)
                || !featuresInfos.Any(x => x.Feature.FeatureId == Utility.FeatureSet.LineSwitch.FeatureId))
            {
                return;
            }

            var viewModel = featuresInfos.First(x => x.Feature.FeatureId == Utility.FeatureSet.ControlsInterfaceSelection.FeatureId).ViewModel as ControlsInterfaceSelectionViewModel;
            // If the view model is not a ControlsInterfaceSelectionViewModel, or no parameter
            // matches, nothing is selected.
            Parameter<string> lineSwitchInterface = viewModel == null
                ? null
                : viewModel.AvailableInterfaces.Parameters.FirstOrDefault(p => p.Name.Equals(Utility.FeatureSet.LineSwitch.FeatureId));
            if (lineSwitchInterface != null)
            {
                // Selection is by position in AvailableInterfaces, so the index comes from the
                // same Parameters list the match was found in.
                viewModel.SetSelectedInterface(viewModel.AvailableInterfaces.Parameters.IndexOf(lineSwitchInterface), null);
            }
        }

        /// <summary>
        /// With a device that lists interface selection, DALK must be among the available
        /// interfaces. Without it, CoreLighting nodes fail, and other nodes pass after the
        /// supported features are unassigned.
        /// </summary>
        private static bool InterfaceDALK(IDevice device, List<IFeatureInfo> featureInfos, out string invalidFeatureId, out string errorMessage)
        {
            invalidFeatureId = string.Empty;
            errorMessage = string.Empty;
            if (device == null)
            {
                return true;
            }
            if (device.Features.Any(f => f.FeatureId.Equals(Utility.FeatureSet.ControlsInterfaceSelection.FeatureId)))
            {
                // Relies on the caller having confirmed that featureInfos contains interface
                // selection; otherwise First throws.
                var feature = featureInfos.First(x => x.Feature.FeatureId == Utility.FeatureSet.ControlsInterfaceSelection.FeatureId).ViewModel as ControlsInterfaceSelectionViewModel;
                if (feature == null)
                {
                    return true;
                }
                if (feature.AvailableInterfaces.Parameters.Any(p => p.Name.Equals(Utility.ControlsInterfaceSelection.DalkInterface)))
                {
                    return true;
                }
                invalidFeatureId = Utility.FeatureSet.ControlsInterfaceSelection.FeatureId;
                errorMessage = "Configured interface is not available on this device.";
                return false;
            }
            if (device.Node.Type == NodeType.CoreLighting)
            {
                // On this failure invalidFeatureId stays empty; only the message is set.
                errorMessage = "Feature " + Utility.FeatureSet.ControlsInterfaceSelection.FeatureId + " cannot be configured for this device.";
                return false;
            }
            UnAssignControlsInterfaceSelection(featureInfos);
            return true;
        }

        /// <summary>
        /// Mirrors InterfaceDALK with the node test inverted: without device-side interface
        /// selection, only CoreLighting nodes pass and get their features unassigned.
        /// </summary>
        private static bool InterfaceDALI(IDevice device, List<IFeatureInfo> featureInfos, out string invalidFeatureId, out string errorMessage)
        {
            invalidFeatureId = string.Empty;
            errorMessage = string.Empty;
            if (device == null)
            {
                return true;
            }
            if (device.Features.Any(f => f.FeatureId.Equals(Utility.FeatureSet.ControlsInterfaceSelection.FeatureId)))
            {
                // As in InterfaceDALK, this depends on the caller's earlier presence check for
                // interface selection.
                var feature = featureInfos.First(x => x.Feature.FeatureId == Utility.FeatureSet.ControlsInterfaceSelection.FeatureId).ViewModel as ControlsInterfaceSelectionViewModel;
                if (feature == null)
                {
                    return true;
                }
                if (feature.AvailableInterfaces.Parameters.Any(p => p.Name.Equals(Utility.ControlsInterfaceSelection.DaliInterface)))
                {
                    return true;
                }
                invalidFeatureId = Utility.FeatureSet.ControlsInterfaceSelection.FeatureId;
                errorMessage = "Configured interface has no impact on this device.";
                return false;
            }
            if (device.Node.Type != NodeType.CoreLighting)
            {
                errorMessage = "Feature " + Utility.FeatureSet.ControlsInterfaceSelection.FeatureId + " cannot be configured for this device.";
                return false;
            }
            UnAssignControlsInterfaceSelection(featureInfos);
            return true;
        }

        /// <summary>
        /// Each supported feature is made editable again but switched off (HasEnabled true,
        /// FeatureEnabled false). Other features are not touched.
        /// </summary>
        private static void UnAssignControlsInterfaceSelection(List<IFeatureInfo> featureInfos)
        {
            foreach (IFeatureInfo featureInfo in featureInfos)
            {
                FeatureViewModel model = featureInfo.ViewModel;
                if (_controlsInterfaceSelectionSupportedFeatures.Contains(featureInfo.Feature.FeatureId))
                {
                    model.HasEnabled = true;
                    model.FeatureEnabled = false;
                }
            }
        }

        /// <summary>
        /// Passes when the device is null or Dynadim is absent. Fails if the Dynadim view model is
        /// not a DynadimmerViewModel.
        /// </summary>
        private static bool InterfaceDyn(IDevice device, List<IFeatureInfo> featureInfos, out string invalidFeatureId, out string errorMessage)
        {
            invalidFeatureId = string.Empty;
            errorMessage = string.Empty;
            if (device == null)
            {
                return true;
            }
            if(!featureInfos.Any(x => x.Feature.FeatureId == Utility.FeatureSet.Dynadim.FeatureId))
            {
                return true;
            }
            var feature = featureInfos.First(x => x.Feature.FeatureId == Utility.FeatureSet.Dynadim.FeatureId).ViewModel as DynadimmerViewModel;
            if (feature == null)
            {
                invalidFeatureId = Utility.FeatureSet.Dynadim.FeatureId;
                errorMessage = "Configured interface has no impact Dynadim feature";
                return false;
            }
            // Two combinations are rejected: TimeBased true with Fixed type, and TimeBased false
            // with ReferenceBased type. For example, true with ReferenceBased passes.
            if (feature.TimeBased.Value && feature.TimeBasedType == DynadimTimeBased.Fixed)
            {
                invalidFeatureId = Utility.FeatureSet.Dynadim.FeatureId;
                // The {0} placeholder receives the TimeBased boolean, so the message shows True or
                // False.
                errorMessage = string.Format("Dynadim is disabled if time based is configured to {0} and is with reference based.", feature.TimeBased.Value);
                return false;
            }
            if (!feature.TimeBased.Value && feature.TimeBasedType == DynadimTimeBased.ReferenceBased)
            {
                invalidFeatureId = Utility.FeatureSet.Dynadim.FeatureId;
                errorMessage = string.Format("Dynadim is disabled if time based is configured to {0} and is with reference based.", feature.TimeBased.Value);
                return false;
            }
            return true;
        }
    }
}
