/*
 * Holds an energy meter feature's readings as a dictionary of named parameters, each a numeric
 * value with a display unit, plus a reset flag and two option flags. The public constructor builds
 * the dictionary and then gives every reading a zero value and a full ulong range. The private
 * copy constructor builds a fresh dictionary and lets base.Copy carry the values across, which is
 * how Clone works. Unit setters turn a raw signed-byte unit code into a label and, depending on
 * FeatureVersion against a threshold read from ResourceAccess, write it to different groups of
 * parameters. GetValues passes the whole object to a calculator chosen by version.
 */
using System.Collections.Generic;
using FeatureGenerics.ViewModel;
using Languages;

namespace FeaturesHandler.ViewModel
{
    /// <summary>
    /// Every typed accessor below reads from the Parameters dictionary that
    /// InitializeParameterDictionary fills, so that method must run before any accessor is used.
    /// </summary>
    public class EnergyMeterViewModelData : FeatureViewModel
    {
        /// <summary>
        /// HasEnabled is set to false before the dictionary exists. UpdateEnergyMax must come after
        /// InitializeParameterDictionary because it indexes into Parameters and casts each entry.
        /// </summary>
        public EnergyMeterViewModelData(string featureId, string readableName, int featureVersion = 1, int? featureIdExtension = null) : 
            base(featureId, readableName, featureVersion, featureIdExtension)
        {
            HasEnabled = false;
            InitializeParameterDictionary();
            UpdateEnergyMax();
        }

        /// <summary>
        /// Used only by Clone. It does not call UpdateEnergyMax, so the new object's values, limits
        /// and units come from the source through base.Copy rather than from the defaults.
        /// </summary>
        private EnergyMeterViewModelData(EnergyMeterViewModelData model) : 
            base(model.FeatureId, model.ReadableName, model.FeatureVersion, model.FeatureIdExtension)
        {
            InitializeParameterDictionary();
            // Calls base.Copy and not the override, so it skips the type check and does not raise
            // the view-model-changed event while the object is still being built.
            // HasActualPowerConsumption is copied on the next line by hand.
            base.Copy(model);
            HasActualPowerConsumption = model.HasActualPowerConsumption;
        }

        #region Getters/setters

        /// <summary>
        /// Reset of energy meter
        /// </summary>
        public bool AutoResetEnergy { get; set; }

        /// <summary>
        /// Read the energy consumed value
        /// </summary>
        public Parameter<ulong> Energy
        {
            // The cast holds because InitializeParameterDictionary stores this key as
            // Parameter<ulong>. If the entry were replaced with another parameter type, this
            // getter would throw an InvalidCastException.
            get { return (Parameter<ulong>)Parameters[ParameterIds.EnergyId]; }
        }

        public Parameter<ulong> EnergyTotal
        {
            get { return (Parameter<ulong>)Parameters[ParameterIds.EnergyTotalId]; }
        }

        public Parameter<ulong> ActualPowerConsumption
        {
            get { return (Parameter<ulong>)Parameters[ParameterIds.ActualPowerConsumptionId]; }
        }

        public Parameter<ulong> ActiveEnergyResettableConsumption
        {
            get { return (Parameter<ulong>)Parameters[ParameterIds.ActiveEnergyResettableConsumptionId]; }
        }

        public Parameter<ulong> ActiveEnergyConsumption
        {
            get { return (Parameter<ulong>)Parameters[ParameterIds.ActiveEnergyConsumptionId]; }
        }

        public Parameter<ulong> ActivePowerConsumption
        {
            get { return (Parameter<ulong>)Parameters[ParameterIds.ActivePowerConsumptionId]; }
        }

        public Parameter<ulong> ApparentEnergyConsumption
        {
            get { return (Parameter<ulong>) Parameters[ParameterIds.ApparentEnergyConsumptionId]; }
        }

        public Parameter<ulong> ApparentEnergyResettableConsumption
        {
            get { return (Parameter<ulong>) Parameters[ParameterIds.ApparentEnergyResettableConsumptionId]; }
        }

        public Parameter<ulong> ApparentPowerConsumption
        {
            get { return (Parameter<ulong>) Parameters[ParameterIds.ApparentPowerConsumptionId]; }
        }

        public Parameter<ulong> ActiveEnergyLoadsideConsumption
        {
            get { return (Parameter<ulong>) Parameters[ParameterIds.ActiveEnergyLoadsideConsumptionId]; }
        }

        public Parameter<ulong> ActiveEnergyLoadsideResettableConsumption
        {
            get { return (Parameter<ulong>) Parameters[ParameterIds.ActiveEnergyLoadsideResettableConsumptionId]; }
        }

        public Parameter<ulong> ActivePowerLoadsideConsumption
        {
            get { return (Parameter<ulong>) Parameters[ParameterIds.ActivePowerLoadsideConsumptionId]; }
        }

        /// <summary>
        /// Reset of energy meter
        /// </summary>
        public Parameter<bool> ResetEnabled 
        { 
            // Unlike the meter readings, this entry is a Parameter<bool>. UpdateEnergyMax limits
            // it to false..true and starts it at false.
            get { return (Parameter<bool>)Parameters[ParameterIds.ResetEnabledId]; }
        }

        /// <summary>
        /// Option setting to show actual power meter
        /// </summary>
        public bool HasActualPowerConsumption { get; set; }

        #endregion

        #region Getters/setters

        /// <summary>
        /// Affects only the Energy parameter. The code goes through the same GetUnit mapping as the
        /// other energy setters.
        /// </summary>
        public void SetEnergyConsumedUnit(sbyte energyConsumedUnit)
        {
            Energy.Unit = GetUnit(energyConsumedUnit);
        }

        /// <summary>
        /// Below the version threshold, the energy unit goes on the resettable active parameter; at
        /// or above it, it goes on the three non-resettable energy parameters.
        /// SetUnitForEnergyResettable does the opposite, so below the threshold the two setters
        /// swap targets.
        /// </summary>
        public void SetUnitForEnergy(sbyte energyConsumedUnit)
        {
            var unit = GetUnit(energyConsumedUnit);
            // The same ResourceAccess lookup appears in SetUnitForEnergyResettable with the
            // comparison inverted. For any one version, each method therefore takes exactly one
            // branch.
            if (FeatureVersion < ResourceAccess.IntAt(22))
            {
                ActiveEnergyResettableConsumption.Unit = unit;
            }
            else
            {
                ActiveEnergyConsumption.Unit = unit;
                ApparentEnergyConsumption.Unit = unit;
                ActiveEnergyLoadsideConsumption.Unit = unit;
            }
        }

        /// <summary>
        /// Writes all three power parameters whatever the version, using GetUnitPower instead of
        /// GetUnit. As a result, the same code yields a label from a different table.
        /// </summary>
        public void SetUnitForPower(sbyte energyConsumedUnit)
        {
            var unit = GetUnitPower(energyConsumedUnit);
            ActivePowerConsumption.Unit = unit;
            ApparentPowerConsumption.Unit = unit;
            ActivePowerLoadsideConsumption.Unit = unit;
        }

        /// <summary>
        /// Affects only EnergyTotal and leaves Energy's unit unchanged.
        /// </summary>
        public void SetEnergyConsumedTotalUnit(sbyte energyConsumedUnit)
        {
            EnergyTotal.Unit = GetUnit(energyConsumedUnit);
        }

        /// <summary>
        /// Returns whatever unit was last set, or the initial unit assigned in
        /// InitializeParameterDictionary if no setter has run.
        /// </summary>
        public string GetEnergyConsumedUnit()
        {
            return Energy.Unit;
        }

        public string GetEnergyConsumedTotalUnit()
        {
            return EnergyTotal.Unit;
        }

        /// <summary>
        /// Example: when FeatureVersion is at or above the threshold, one call sets the same label
        /// on all three resettable energy parameters. Below it, only ActiveEnergyConsumption
        /// changes.
        /// </summary>
        public void SetUnitForEnergyResettable(sbyte energyConsumedUnit)
        {
            var unit = GetUnit(energyConsumedUnit);
            if (FeatureVersion >= ResourceAccess.IntAt(22))
            {
                ActiveEnergyResettableConsumption.Unit = unit;
                ActiveEnergyLoadsideResettableConsumption.Unit = unit;
                ApparentEnergyResettableConsumption.Unit = unit;
            }
            else
            {
                ActiveEnergyConsumption.Unit = unit;
            }
        }

        /// <summary>
        /// The getters below only read the current Unit of each parameter; none of them converts or
        /// checks it.
        /// </summary>
        public string GetActiveEnergyResettableUnit()
        {
            return ActiveEnergyResettableConsumption.Unit;
        }

        public string GetActiveEnergyUnit()
        {
            return ActiveEnergyConsumption.Unit;
        }

        public string GetActivePowerUnit()
        {
            return ActivePowerConsumption.Unit;
        }

        public string GetApparentEnergyUnit()
        {
            return ApparentEnergyConsumption.Unit;
        }

        public string GetApparentEnergyResettableUnit()
        {
            return ApparentEnergyResettableConsumption.Unit;
        }

        public string GetApparentPowerUnit()
        {
            return ApparentPowerConsumption.Unit;
        }

        public string GetActiveEnergyLoadsideUnit()
        {
            return ActiveEnergyLoadsideConsumption.Unit;
        }

        public string GetActiveEnergyLoadsideResettableUnit()
        {
            return ActiveEnergyLoadsideResettableConsumption.Unit;
        }

        public string GetActivePowerLoadsideUnit()
        {
            return ActivePowerLoadsideConsumption.Unit;
        }

        #endregion

        /// <summary>
        /// Clone this object
        /// </summary>
        /// <returns>A clone of this object</returns>
        public override object Clone()
        {
            // The clone gets its own newly built dictionary of Parameter objects, so later changes
            // to the clone's parameter objects do not touch this instance's.
            return new EnergyMeterViewModelData(this);
        }

        /// <summary>
        /// Returns false for null or for any model that is not an energy meter. Otherwise it
        /// compares only HasEnabled and FeatureVersion, ignoring both flags and every parameter
        /// value.
        /// </summary>
        public override bool EqualsViewModelFromDevice(FeatureViewModel other, bool compareEnable, bool compareConfiguration)
        {
            var model = other as EnergyMeterViewModelData;

            if (model == null)
                return false;

            return HasEnabled == model.HasEnabled && FeatureVersion == model.FeatureVersion;
        }

        public override void Copy(FeatureViewModel model)
        {
            // The type check runs before base.Copy, so a wrong model throws ArgumentException and
            // nothing is copied. A null model fails the same check.
            var energyMeterModel = model as EnergyMeterViewModelData;
            if (energyMeterModel == null)
                throw new System.ArgumentException(Strings.M_WARNING_WRONG_MODEL_IN_METHOD);

            base.Copy(model);

            HasActualPowerConsumption = energyMeterModel.HasActualPowerConsumption;
            // Raised only after both the base fields and HasActualPowerConsumption are copied, so
            // listeners see the finished state.
            InvokeViewModelChanged(false);
        }

        /// <summary>
        /// Initializes the parameter dictionary
        /// </summary>
        public sealed override void InitializeParameterDictionary()
        {
            // Builds a complete new dictionary and assigns it in one step at the end. Any earlier
            // Parameter objects are dropped, along with their values and units. Energy readings
            // start with the LocalizedText37 unit and power readings with LocalizedText36; the
            // reset flag gets no unit. Dictionary.Add would throw if two ParameterIds returned the
            // same key.
            var parameters = new Dictionary<string, Parameter>();
            parameters.Add(ParameterIds.EnergyId, new Parameter<ulong>(ParameterIds.EnergyId, 
                StringsViewModel.LocalizedText13) { Unit = StringsViewModel.LocalizedText37 });
            parameters.Add(ParameterIds.EnergyTotalId, new Parameter<ulong>(ParameterIds.EnergyTotalId, 
                StringsViewModel.LocalizedText14) { Unit = StringsViewModel.LocalizedText37 });
            parameters.Add(ParameterIds.ActualPowerConsumptionId, new Parameter<ulong>(ParameterIds.ActualPowerConsumptionId, 
                StringsViewModel.LocalizedText09) { Unit = StringsViewModel.LocalizedText37 });

            parameters.Add(ParameterIds.ActiveEnergyConsumptionId, new Parameter<ulong>(ParameterIds.ActiveEnergyConsumptionId, 
                StringsViewModel.LocalizedText05) { Unit = StringsViewModel.LocalizedText37 });
            parameters.Add(ParameterIds.ActiveEnergyResettableConsumptionId, new Parameter<ulong>(ParameterIds.ActiveEnergyResettableConsumptionId, 
                StringsViewModel.LocalizedText06) { Unit = StringsViewModel.LocalizedText37 });
            parameters.Add(ParameterIds.ActivePowerConsumptionId, new Parameter<ulong>(ParameterIds.ActivePowerConsumptionId,
                StringsViewModel.LocalizedText08) { Unit = StringsViewModel.LocalizedText36 });
            parameters.Add(ParameterIds.ApparentEnergyConsumptionId, new Parameter<ulong>(ParameterIds.ApparentEnergyConsumptionId, 
                StringsViewModel.LocalizedText10) { Unit = StringsViewModel.LocalizedText37 });
            parameters.Add(ParameterIds.ApparentEnergyResettableConsumptionId, new Parameter<ulong>(ParameterIds.ApparentEnergyResettableConsumptionId, 
                StringsViewModel.LocalizedText11) { Unit = StringsViewModel.LocalizedText37 });
            parameters.Add(ParameterIds.ApparentPowerConsumptionId, new Parameter<ulong>(ParameterIds.ApparentPowerConsumptionId,
                StringsViewModel.LocalizedText12) { Unit = StringsViewModel.LocalizedText36 });
            parameters.Add(ParameterIds.ActiveEnergyLoadsideConsumptionId, new Parameter<ulong>(ParameterIds.ActiveEnergyLoadsideConsumptionId, 
                StringsViewModel.LocalizedText03) { Unit = StringsViewModel.LocalizedText37 });
            parameters.Add(ParameterIds.ActiveEnergyLoadsideResettableConsumptionId, new Parameter<ulong>(ParameterIds.ActiveEnergyLoadsideResettableConsumptionId, 
                StringsViewModel.LocalizedText04) { Unit = StringsViewModel.LocalizedText37 });
            parameters.Add(ParameterIds.ActivePowerLoadsideConsumptionId, new Parameter<ulong>(ParameterIds.ActivePowerLoadsideConsumptionId,
                StringsViewModel.LocalizedText07) { Unit = StringsViewModel.LocalizedText36 });
            parameters.Add(ParameterIds.ResetEnabledId, new Parameter<bool>(ParameterIds.ResetEnabledId, StringsViewModel.LocalizedText15));

            // Units set earlier through the unit setters are lost when this runs again, because
            // they lived on the replaced objects.
            Parameters = parameters;
        }

        public List<EnergyMeterValue> GetValues()
        {
            // The calculator is picked from FeatureVersion each call and receives this object, so
            // it works on the current parameter values and units.
            return EnergyMeterCalculatorFactory.CreateCalculator(FeatureVersion).CalculateEnergyMeterValues(this);
        }

        /// <summary>
        /// Get unit string based on current unit
        /// </summary>
        /// <param name="energyConsumedUnit">enum value with indicated unit</param>
        /// <returns>Unit string</returns>
        private string GetUnit(sbyte energyConsumedUnit)
        {
            // The sbyte is widened to int before the subtraction, so it cannot overflow. The
            // offset from ResourceAccess moves the accepted codes to cases 0 to 5. Example: a code
            // equal to the offset plus 2 gives case 2 and returns Strings.EMVD_WHR. Any code
            // outside the six cases returns Strings.ARR_UNKNOWN rather than throwing.
            switch (energyConsumedUnit - ResourceAccess.IntAt(87))
            {
                case 0:
                    return Strings.EMVD_KWH;
                case 1:
                    return Strings.EMVD_KAH;
                case 2:
                    return Strings.EMVD_WHR;
                case 3:
                    return Strings.EMVD_AHR;
                case 4:
                    return Strings.EMVD_OHM;
                case 5:
                    return Strings.EMVD_KOHM;
                default:
                    return Strings.ARR_UNKNOWN;
            }
        }

        /// <summary>
        /// Get power unit string based on current unit
        /// </summary>
        /// <param name="energyConsumedUnit">enum value with indicated unit</param>
        /// <returns>Unit string</returns>
        private string GetUnitPower(sbyte energyConsumedUnit)
        {
            // Uses the same offset as GetUnit, so a given code picks the same case index in both.
            // The labels here are fixed literals rather than entries from Strings, except for the
            // unknown case.
            switch (energyConsumedUnit - ResourceAccess.IntAt(87))
            {
                case 0:
                    return "POWER_UNIT_0";
                case 1:
                    return "POWER_UNIT_1";
                case 2:
                    return "POWER_UNIT_2";
                case 3:
                    return "POWER_UNIT_3";
                case 4:
                    return "POWER_UNIT_4";
                case 5:
                    return "POWER_UNIT_5";
                default:
                    return Strings.ARR_UNKNOWN;
            }
        }

        /// <summary>
        /// Gives the twelve ulong readings the same starting state: Min and Value of zero
        /// (ushort.MinValue widened to ulong) and Max of ulong.MaxValue. Only the public
        /// constructor calls it, so clones keep their source's limits.
        /// </summary>
        private void UpdateEnergyMax()
        {
            var meterParameterIds = new[]
            {
                ParameterIds.EnergyTotalId,
                ParameterIds.EnergyId,
                ParameterIds.ActualPowerConsumptionId,
                ParameterIds.ActiveEnergyConsumptionId,
                ParameterIds.ActiveEnergyResettableConsumptionId,
                ParameterIds.ActivePowerConsumptionId,
                ParameterIds.ApparentEnergyConsumptionId,
                ParameterIds.ApparentEnergyResettableConsumptionId,
                ParameterIds.ApparentPowerConsumptionId,
                ParameterIds.ActiveEnergyLoadsideConsumptionId,
                ParameterIds.ActiveEnergyLoadsideResettableConsumptionId,
                ParameterIds.ActivePowerLoadsideConsumptionId
            };

            Parameter<ulong> parameter;
            // Each id in the array must be a key stored as Parameter<ulong> by
            // InitializeParameterDictionary. Otherwise the indexer or the cast throws.
            foreach (var id in meterParameterIds)
            {
                parameter = (Parameter<ulong>)Parameters[id];
                parameter.Min = ushort.MinValue;
                parameter.Value = ushort.MinValue;
                parameter.Max = ulong.MaxValue;
            }

            // The reset flag is handled apart from the array because it is a Parameter<bool> and
            // would fail the ulong cast in the loop.
            var reset = (Parameter<bool>)Parameters[ParameterIds.ResetEnabledId];
            reset.Min = false;
            reset.Max = true;
            reset.Value = false;

            // Combined with the constructor, a new model starts with power display off and
            // HasEnabled false.
            HasActualPowerConsumption = false;
        }

        #region Constants

        /// <summary>
        /// These keys are used both to build the dictionary and to look entries up. Each getter
        /// returns the same literal on every call, so the two uses always agree.
        /// </summary>
        private static class ParameterIds
        {
            public static string EnergyTotalId
            {
                get { return "ENERGY_CONSUMED_TOTAL"; }
            }

            public static string EnergyId
            {
                get { return "ENERGY_CONSUMED"; }
            }

            public static string ActualPowerConsumptionId
            {
                get { return "ACTUAL_POWER_CONSUMPTION"; }
            }

            public static string ActiveEnergyConsumptionId
            {
                get { return "ACTIVE_ENERGY_CONSUMPTION"; }
            }

            public static string ActiveEnergyResettableConsumptionId
            {
                get { return "ACTIVE_ENERGY_RESETTABLE_CONSUMPTION"; }
            }

            public static string ResetEnabledId
            {
                get { return "RESET"; }
            }

            public static string ActivePowerConsumptionId
            {
                get { return "ACTIVE_POWER_CONSUMPTION"; }
            }

            public static string ApparentEnergyConsumptionId
            {
                get { return "APPARENT_ENERGY_CONSUMPTION"; }
            }

            public static string ApparentEnergyResettableConsumptionId
            {
                get { return "APPARENT_ENERGY_RESETTABLE_CONSUMPTION"; }
            }

            public static string ApparentPowerConsumptionId
            {
                get { return "APPARENT_POWER_CONSUMPTION"; }
            }

            public static string ActiveEnergyLoadsideConsumptionId
            {
                get { return "ACTIVE_ENERGY_LOADSIDE_CONSUMPTION"; }
            }

            public static string ActiveEnergyLoadsideResettableConsumptionId
            {
                get { return "ACTIVE_ENERGY_LOADSIDE_RESETTABLE_CONSUMPTION"; }
            }

            public static string ActivePowerLoadsideConsumptionId
            {
                get { return "ACTIVE_POWER_LOADSIDE_CONSUMPTION"; }
            }
        }

        #endregion
    }
}
