// Stand-in plugin of FeatureMtpIndoor: builds its view model and keeps its values in memory bank
// 0xC908 of the stand-in device (enabled flag at address 0, then the parameters).
// The device's minimum dim level is the lowest (and the initial) dim level of the schedule.
using DeviceLayerInterface;
using DeviceLayerInterface.FeatureProperties;
using FeatureGenerics.ViewModel;
using FeatureMtpIndoor;
using NetworkLayout;
using Utility;

namespace FeaturePlugins
{
    public class MtpIndoorPlugin : MemoryBankPlugin
    {
        public override string FeatureId => FeatureSet.MtpIndoor.FeatureId;

        public override FeatureViewModel GetViewModel(int featureVersion, string featureId = null, string readableName = null, object additionalData = null)
        {
            return new MTPIndoorViewModelData(featureVersion);
        }

        public override void InitializeViewModel(IDeviceProperties deviceProperties, FeatureViewModel viewModel, NetworkNode node = null)
        {
            var properties = deviceProperties as IPropertiesMtpIndoor;
            var model = viewModel as MTPIndoorViewModelData;
            if (properties?.MinimumDimLevel != null && model != null)
            {
                model.Schedule.DimLevel.Min = properties.MinimumDimLevel.Value;
                model.Schedule.DimLevel.Value = properties.MinimumDimLevel.Value;
            }
        }

        protected override MemoryBankLayout GetLayout(int featureVersion)
        {
            return new MemoryBankLayout()
                .EnabledAt(0xC908, 0)
                .Field("LightEnginesEnabled", 0xC908, 17, 1)
                .Field("BetaValue", 0xC908, 18, 2)
                .Field("ResistanceValue", 0xC908, 20, 4)
                .Field("RStartDim", 0xC908, 24, 4)
                .Field("RStopDim", 0xC908, 28, 4)
                .Field("DimLevel", 0xC908, 32, 1);
        }
    }
}
