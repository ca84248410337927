// Stand-in plugin of FeatureControlsInterfaceSelection: builds its view model, offers the interfaces
// the device properties list, and keeps the selected index in memory bank 0xC923 (address 0) of the
// stand-in device.
using DeviceLayerInterface;
using DeviceLayerInterface.FeatureProperties;
using FeatureControlsInterfaceSelection;
using FeatureGenerics.ViewModel;
using NetworkLayout;
using Utility;

namespace FeaturePlugins
{
    public class ControlsInterfaceSelectionPlugin : MemoryBankPlugin
    {
        public override string FeatureId => FeatureSet.ControlsInterfaceSelection.FeatureId;

        public override FeatureViewModel GetViewModel(int featureVersion, string featureId = null, string readableName = null, object additionalData = null)
        {
            return new ControlsInterfaceSelectionViewModel(featureVersion);
        }

        protected override MemoryBankLayout GetLayout(int featureVersion)
        {
            return new MemoryBankLayout()
                .Field(nameof(ControlsInterfaceSelectionViewModel.SelectedInterface), 0xC923, 0, 1);
        }

        public override void InitializeViewModel(IDeviceProperties deviceProperties, FeatureViewModel viewModel, NetworkNode node = null)
        {
            if (deviceProperties is IPropertiesInterfaceSelection properties && properties.AvailableInterfaces != null
                && viewModel is ControlsInterfaceSelectionViewModel model)
            {
                model.SetAvailableInterfaces(properties.AvailableInterfaces);
            }
        }
    }
}
