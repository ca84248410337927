// Stand-in for the outside FeatureClo view models (constant light output): the CLO model
// (CLOViewModel and its data class) with its schedule of scenes (working hours -> dim level) and the
// CLO-Lite model (maximum working hours and initial power level), which takes its values from a CLO
// schedule.
using System.Globalization;
using System.Linq;
using FeatureGenerics.ViewModel;
using Utility;

namespace FeatureClo
{
    /// <summary>One CLO scene: from WorkingHours on the output is DimLevel (percent).</summary>
    public class CLOScene : ContainerParameter<Parameter<int>>
    {
        public CLOScene(int step, int maxBurningHours, int maxDimLevel)
            : base("Scene", "Scene")
        {
            Step = step;
            Parameters.Add(new Parameter<int>("WorkingHours", "Working hours") { Min = 0, Max = maxBurningHours, Unit = "h" });
            Parameters.Add(new Parameter<int>("DimLevel", "Dim level") { Min = 0, Max = maxDimLevel, Unit = "%" });
        }

        /// <summary>The working hours of a scene are a multiple of this step.</summary>
        public int Step { get; }

        public Parameter<int> WorkingHours => Parameters[0];

        public Parameter<int> DimLevel => Parameters[1];

        public override void Validate()
        {
            base.Validate();
            if (WorkingHours.IsValid && Step > 0 && WorkingHours.Value % Step != 0)
            {
                WorkingHours.Status = ParameterStatus.Error;
                WorkingHours.StatusMessage = string.Format(CultureInfo.InvariantCulture, "Not a multiple of {0}", Step);
            }
        }
    }

    public class CLOViewModelData : FeatureViewModel
    {
        public CLOViewModelData(int featureVersion)
            : base(FeatureSet.Clo.FeatureId, FeatureSet.Clo.LongName, featureVersion)
        {
            InitializeParameterDictionary();
        }

        public int StepValue => 1000;

        public int MaxBurningHours => 100000;

        public int MaxDimLevel => 100;

        public ContainerParameter<CLOScene> Schedule => (ContainerParameter<CLOScene>)Parameters["Schedule"];

        public override void InitializeParameterDictionary()
        {
            Parameters["Schedule"] = new ContainerParameter<CLOScene>("Schedule", "Schedule");
        }
    }

    public class CLOViewModel : CLOViewModelData
    {
        public CLOViewModel(int featureVersion)
            : base(featureVersion)
        {
        }
    }

    public class CloLiteViewModelData : FeatureViewModel
    {
        public CloLiteViewModelData(int featureVersion)
            : base(FeatureSet.CloLite.FeatureId, FeatureSet.CloLite.LongName, featureVersion)
        {
            InitializeParameterDictionary();
        }

        /// <summary>The working hours at which the output has risen to full power.</summary>
        public Parameter<int> MaximumWorkingHours => (Parameter<int>)Parameters["MaximumWorkingHours"];

        /// <summary>The output level (percent) at zero working hours.</summary>
        public Parameter<int> InitialPowerLevel => (Parameter<int>)Parameters["InitialPowerLevel"];

        public override void InitializeParameterDictionary()
        {
            Parameters["MaximumWorkingHours"] = new Parameter<int>("MaximumWorkingHours", "Maximum working hours") { Min = 0, Max = 100000, Unit = "h" };
            Parameters["InitialPowerLevel"] = new Parameter<int>("InitialPowerLevel", "Initial power level") { Min = 0, Max = 100, Unit = "%" };
        }

        /// <summary>
        /// Takes a CLO schedule: the first scene gives the initial power level, the last scene's
        /// working hours the maximum working hours. An empty schedule changes nothing.
        /// </summary>
        public void SetSchedule(ContainerParameter<CLOScene> schedule)
        {
            if (schedule == null || !schedule.Parameters.Any()) return;
            InitialPowerLevel.Value = schedule.Parameters.First().DimLevel.Value;
            MaximumWorkingHours.Value = schedule.Parameters.Last().WorkingHours.Value;
        }
    }
}
