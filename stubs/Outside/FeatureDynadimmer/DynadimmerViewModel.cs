// Stand-in for the outside plugin view model FeatureDynadimmer.DynadimmerViewModel (and its data
// class): the Dynadimmer's time-based switch and how its times are kept (fixed or reference based).
using FeatureGenerics.ViewModel;
using Utility;

namespace FeatureDynadimmer
{
    public enum DynadimTimeBased
    {
        Fixed,
        ReferenceBased,
    }

    public class DynadimmerViewModelData : FeatureViewModel
    {
        public DynadimmerViewModelData(int featureVersion)
            : base(FeatureSet.Dynadim.FeatureId, FeatureSet.Dynadim.LongName, featureVersion)
        {
            InitializeParameterDictionary();
        }

        public Parameter<bool> TimeBased => (Parameter<bool>)Parameters[nameof(TimeBased)];

        public DynadimTimeBased TimeBasedType
        {
            get => ((Parameter<DynadimTimeBased>)Parameters[nameof(TimeBasedType)]).Value;
            set => ((Parameter<DynadimTimeBased>)Parameters[nameof(TimeBasedType)]).Value = value;
        }

        public override void InitializeParameterDictionary()
        {
            Parameters[nameof(TimeBased)] = new Parameter<bool>(nameof(TimeBased), nameof(TimeBased));
            Parameters[nameof(TimeBasedType)] = new Parameter<DynadimTimeBased>(nameof(TimeBasedType), nameof(TimeBasedType));
            // What ViewableConfigConverter sets: the override switch, the midnight offset and the schedule.
            Parameters[nameof(OverrideEnabled)] = new Parameter<bool>(nameof(OverrideEnabled), nameof(OverrideEnabled));
            Parameters[nameof(MidnightOffset)] = new Parameter<int>(nameof(MidnightOffset), nameof(MidnightOffset)) { Min = -720, Max = 720, Unit = "min" };
            Parameters[nameof(Schedule)] = new ContainerParameter<DynadimScene>(nameof(Schedule), nameof(Schedule));
        }

        /// <summary>True when the override option is shown.</summary>
        public bool HasOverride { get; set; }

        public Parameter<bool> OverrideEnabled => (Parameter<bool>)Parameters[nameof(OverrideEnabled)];

        /// <summary>Shift of the night's midpoint from midnight, in minutes.</summary>
        public Parameter<int> MidnightOffset => (Parameter<int>)Parameters[nameof(MidnightOffset)];

        public ContainerParameter<DynadimScene> Schedule => (ContainerParameter<DynadimScene>)Parameters[nameof(Schedule)];

        /// <summary>The hour the night schedule starts (evening).</summary>
        public int StartHour => 18;

        /// <summary>The hour the night schedule ends, counted on from the evening's midnight (32 = 08:00 next day).</summary>
        public int EndHour => 32;
    }

    /// <summary>One Dynadimmer scene: from Time on the level is DimLevel (percent), reached in FadeTime.</summary>
    public class DynadimScene : ContainerParameter<Parameter>
    {
        public DynadimScene()
            : base("Scene", "Scene")
        {
            Parameters.Add(new Parameter<System.DateTime>("Time", "Time"));
            Parameters.Add(new Parameter<int>("DimLevel", "Dim level") { Min = 0, Max = 100, Unit = "%" });
            Parameters.Add(new Parameter<int>("FadeTime", "Fade time") { Min = 0, Max = 255, Unit = "min" });
        }

        public Parameter<System.DateTime> Time => (Parameter<System.DateTime>)Parameters[0];
        public Parameter<int> DimLevel => (Parameter<int>)Parameters[1];
        public Parameter<int> FadeTime => (Parameter<int>)Parameters[2];
    }

    public class DynadimmerViewModel : DynadimmerViewModelData
    {
        public DynadimmerViewModel(int featureVersion)
            : base(featureVersion)
        {
        }
    }
}
