// Stand-in for the outside FeatureWorkingHours view model (light source age): the light-on time.
using FeatureGenerics.ViewModel;
using Utility;

namespace FeatureWorkingHours
{
    public class WorkingHoursViewModelData : FeatureViewModel
    {
        public WorkingHoursViewModelData(int featureVersion)
            : base(FeatureSet.WorkingHours.FeatureId, FeatureSet.WorkingHours.LongName, featureVersion)
        {
            InitializeParameterDictionary();
        }

        public Parameter<int> WorkingHours => (Parameter<int>)Parameters["WorkingHours"];

        public override void InitializeParameterDictionary()
        {
            Parameters["WorkingHours"] = new Parameter<int>("WorkingHours", "Light source age") { Min = 0, Max = 1000000, Unit = "h" };
        }
    }
}
