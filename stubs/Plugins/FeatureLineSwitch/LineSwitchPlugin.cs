// Stand-in plugin of FeatureLineSwitch: builds its view model and keeps its values in memory bank
// 0xC904 of the stand-in device (enabled flag at address 0, then the parameters).
using FeatureGenerics.ViewModel;
using FeatureLineSwitch;
using Utility;

namespace FeaturePlugins
{
    public class LineSwitchPlugin : MemoryBankPlugin
    {
        public override string FeatureId => FeatureSet.LineSwitch.FeatureId;

        public override FeatureViewModel GetViewModel(int featureVersion, string featureId = null, string readableName = null, object additionalData = null)
        {
            return new LineSwitchViewModelData(featureVersion);
        }

        protected override MemoryBankLayout GetLayout(int featureVersion)
        {
            return new MemoryBankLayout()
                .EnabledAt(0xC904, 0)
                .Field("HighVoltageLevel", 0xC904, 1, 1)
                .Field("LowVoltageLevel", 0xC904, 2, 1)
                .Field("FadeOnTime", 0xC904, 3, 1)
                .Field("SwitchOffDelayTime", 0xC904, 4, 1)
                .Field("FadeOffTime", 0xC904, 5, 1);
        }
    }
}
