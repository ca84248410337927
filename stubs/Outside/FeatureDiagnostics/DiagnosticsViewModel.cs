// Stand-in for the outside FeatureDiagnostics.DiagnosticsViewModel: the diagnostics values of one
// device feature, filled by its data handler from the bytes read; clones and copies carry them.
using System.Collections.Generic;
using System.Linq;
using FeatureGenerics.ViewModel;
using FeatureMtpIndoor.MtpService.Diagnostics;

namespace FeatureDiagnostics
{
    public class DiagnosticsViewModel : FeatureViewModel
    {
        public DiagnosticsViewModel(string featureId, string readableName, int featureVersion)
            : base(featureId, readableName, featureVersion)
        {
            HasEnabled = false;
            Values = new List<DiagnosticsValue>
            {
                new TimeDiagnosticsValue("OperatingTime", "h"),
                new SingleDiagnosticsValue("StartCounter", string.Empty),
                new SingleDiagnosticsValue("Temperature", "C"),
                new BitDiagnosticsValue("Overheat"),
            };
        }

        /// <summary>The values in the order of the diagnostics block (see the plugin's script).</summary>
        public List<DiagnosticsValue> Values { get; private set; }

        public IEnumerable<TimeDiagnosticsValue> TimeDiagnosticsValues => Values.OfType<TimeDiagnosticsValue>();
        public IEnumerable<SingleDiagnosticsValue> SingleDiagnosticsValues => Values.OfType<SingleDiagnosticsValue>();
        public IEnumerable<BitDiagnosticsValue> BitDiagnosticsValues => Values.OfType<BitDiagnosticsValue>();

        public override object Clone()
        {
            var clone = (DiagnosticsViewModel)base.Clone();
            clone.Values = Values.Select(v => v.Clone()).ToList();
            return clone;
        }

        public override void Copy(FeatureViewModel model)
        {
            if (model is DiagnosticsViewModel diagnostics) Values = diagnostics.Values.Select(v => v.Clone()).ToList();
            base.Copy(model);
        }
    }
}
