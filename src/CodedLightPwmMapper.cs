/*
 * Copies a loaded coded-light record into the PWM view model. ApplyCodedLightData writes into a
 * clone, runs Validate on it and only then hands it to the live view model through Copy. Duty
 * cycles for ten dim levels are read directly from PwmConfig. SetOffset fills the 5×5 offset grid
 * for each level. For every percentage, the duty cycle and its offsets use the same
 * ResourceAccess.IntAt key, so changing one key means changing both lines.
 */
using System.Linq;
using FeaturesHandler.FileHandler;

internal static class CodedLightPwmMapper
{
    internal static void ApplyCodedLightData(CodedLightData codedLightData, FeatureCodedLightPwm.CodedLightPwmViewModel viewModel)
    {
        // The cast assumes Clone returns a CodedLightPwmViewModelData, and throws
        // InvalidCastException otherwise. Because all edits go to the clone, an exception partway
        // through (such as a missing dim level below) leaves the live view model untouched.
        var clone = (FeatureCodedLightPwm.CodedLightPwmViewModelData)viewModel.Clone();

        // primary data
        clone.CalibratedLedCurrent.Value = codedLightData.GenericInfo.CalibratedLedCurrent;
        clone.ReferenceVoltage.Value = codedLightData.GenericInfo.RefVoltage;

        // dutycycles
        clone.DutyCycle10Percent.Value = codedLightData.PwmConfig.First(o => o.DimLevel == ResourceAccess.IntAt(70)).DutyCycleAvg;
        clone.DutyCycle20Percent.Value = codedLightData.PwmConfig.First(o => o.DimLevel == ResourceAccess.IntAt(7)).DutyCycleAvg;
        clone.DutyCycle30Percent.Value = codedLightData.PwmConfig.First(o => o.DimLevel == ResourceAccess.IntAt(10)).DutyCycleAvg;
        clone.DutyCycle40Percent.Value = codedLightData.PwmConfig.First(o => o.DimLevel == ResourceAccess.IntAt(37)).DutyCycleAvg;
        clone.DutyCycle50Percent.Value = codedLightData.PwmConfig.First(o => o.DimLevel == ResourceAccess.IntAt(27)).DutyCycleAvg;
        clone.DutyCycle60Percent.Value = codedLightData.PwmConfig.First(o => o.DimLevel == ResourceAccess.IntAt(41)).DutyCycleAvg;
        clone.DutyCycle70Percent.Value = codedLightData.PwmConfig.First(o => o.DimLevel == ResourceAccess.IntAt(62)).DutyCycleAvg;
        clone.DutyCycle80Percent.Value = codedLightData.PwmConfig.First(o => o.DimLevel == ResourceAccess.IntAt(18)).DutyCycleAvg;
        clone.DutyCycle90Percent.Value = codedLightData.PwmConfig.First(o => o.DimLevel == ResourceAccess.IntAt(84)).DutyCycleAvg;
        clone.DutyCycle100Percent.Value = codedLightData.PwmConfig.First(o => o.DimLevel == ResourceAccess.IntAt(102)).DutyCycleAvg;

        // offsets
        SetOffset(codedLightData, clone.Offset10Percent, (byte)ResourceAccess.IntAt(70));
        SetOffset(codedLightData, clone.Offset20Percent, (byte)ResourceAccess.IntAt(7));
        SetOffset(codedLightData, clone.Offset30Percent, (byte)ResourceAccess.IntAt(10));
        SetOffset(codedLightData, clone.Offset40Percent, (byte)ResourceAccess.IntAt(37));
        SetOffset(codedLightData, clone.Offset50Percent, (byte)ResourceAccess.IntAt(27));
        SetOffset(codedLightData, clone.Offset60Percent, (byte)ResourceAccess.IntAt(41));
        SetOffset(codedLightData, clone.Offset70Percent, (byte)ResourceAccess.IntAt(62));
        SetOffset(codedLightData, clone.Offset80Percent, (byte)ResourceAccess.IntAt(18));
        SetOffset(codedLightData, clone.Offset90Percent, (byte)ResourceAccess.IntAt(84));
        SetOffset(codedLightData, clone.Offset100Percent, (byte)ResourceAccess.IntAt(102));

        // Validate runs on the fully populated clone, before Copy moves its values into the live
        // view model.
        clone.Validate();
        viewModel.Copy(clone);
    }

    /// <summary>
    /// Fills one percentage's offset container as a grid. Each From* group of the config entry (M1,
    /// Mh, Pz, Ph, P1) goes to one Parameters slot chosen by an IntAt key. Within a slot, the five
    /// To* values go to MinusOne, MinusH, Zero, PlusH and PlusOne.
    /// </summary>
    static void SetOffset(CodedLightData codedLightData, FeatureGenerics.ViewModel.ContainerParameter<FeatureCodedLightPwm.Offset> viewModelOffsets, byte percent)
    {
        // FirstOrDefault yields null for an absent level. The early return then keeps whatever
        // offsets the clone already had for that percentage.
        var currentConfigV = codedLightData.PwmConfig.FirstOrDefault(o => o.DimLevel == percent);
        if (currentConfigV == null) return;

        // Source M1 row. Note that the Pz targets feed the field named Zero in every row.
        viewModelOffsets.Parameters[ResourceAccess.IntAt(0)].MinusOne.Value = currentConfigV.PwmOffsetFromM1.PwmOffsetToM1;
        viewModelOffsets.Parameters[ResourceAccess.IntAt(0)].MinusH.Value = currentConfigV.PwmOffsetFromM1.PwmOffsetToMh;
        viewModelOffsets.Parameters[ResourceAccess.IntAt(0)].Zero.Value = currentConfigV.PwmOffsetFromM1.PwmOffsetToPz;
        viewModelOffsets.Parameters[ResourceAccess.IntAt(0)].PlusH.Value = currentConfigV.PwmOffsetFromM1.PwmOffsetToPh;
        viewModelOffsets.Parameters[ResourceAccess.IntAt(0)].PlusOne.Value = currentConfigV.PwmOffsetFromM1.PwmOffsetToP1;

        // Source Mh row, written to the slot selected by IntAt(4).
        viewModelOffsets.Parameters[ResourceAccess.IntAt(4)].MinusOne.Value = currentConfigV.PwmOffsetFromMh.PwmOffsetToM1;
        viewModelOffsets.Parameters[ResourceAccess.IntAt(4)].MinusH.Value = currentConfigV.PwmOffsetFromMh.PwmOffsetToMh;
        viewModelOffsets.Parameters[ResourceAccess.IntAt(4)].Zero.Value = currentConfigV.PwmOffsetFromMh.PwmOffsetToPz;
        viewModelOffsets.Parameters[ResourceAccess.IntAt(4)].PlusH.Value = currentConfigV.PwmOffsetFromMh.PwmOffsetToPh;
        viewModelOffsets.Parameters[ResourceAccess.IntAt(4)].PlusOne.Value = currentConfigV.PwmOffsetFromMh.PwmOffsetToP1;

        // Source Pz row, written to the slot selected by IntAt(3).
        viewModelOffsets.Parameters[ResourceAccess.IntAt(3)].MinusOne.Value = currentConfigV.PwmOffsetFromPz.PwmOffsetToM1;
        viewModelOffsets.Parameters[ResourceAccess.IntAt(3)].MinusH.Value = currentConfigV.PwmOffsetFromPz.PwmOffsetToMh;
        viewModelOffsets.Parameters[ResourceAccess.IntAt(3)].Zero.Value = currentConfigV.PwmOffsetFromPz.PwmOffsetToPz;
        viewModelOffsets.Parameters[ResourceAccess.IntAt(3)].PlusH.Value = currentConfigV.PwmOffsetFromPz.PwmOffsetToPh;
        viewModelOffsets.Parameters[ResourceAccess.IntAt(3)].PlusOne.Value = currentConfigV.PwmOffsetFromPz.PwmOffsetToP1;

        // Source Ph row, written to the slot selected by IntAt(63).
        viewModelOffsets.Parameters[ResourceAccess.IntAt(63)].MinusOne.Value = currentConfigV.PwmOffsetFromPh.PwmOffsetToM1;
        viewModelOffsets.Parameters[ResourceAccess.IntAt(63)].MinusH.Value = currentConfigV.PwmOffsetFromPh.PwmOffsetToMh;
        viewModelOffsets.Parameters[ResourceAccess.IntAt(63)].Zero.Value = currentConfigV.PwmOffsetFromPh.PwmOffsetToPz;
        viewModelOffsets.Parameters[ResourceAccess.IntAt(63)].PlusH.Value = currentConfigV.PwmOffsetFromPh.PwmOffsetToPh;
        viewModelOffsets.Parameters[ResourceAccess.IntAt(63)].PlusOne.Value = currentConfigV.PwmOffsetFromPh.PwmOffsetToP1;

        // Source P1 row. This is the last of the five rows filled for this dim level.
        viewModelOffsets.Parameters[ResourceAccess.IntAt(22)].MinusOne.Value = currentConfigV.PwmOffsetFromP1.PwmOffsetToM1;
        viewModelOffsets.Parameters[ResourceAccess.IntAt(22)].MinusH.Value = currentConfigV.PwmOffsetFromP1.PwmOffsetToMh;
        viewModelOffsets.Parameters[ResourceAccess.IntAt(22)].Zero.Value = currentConfigV.PwmOffsetFromP1.PwmOffsetToPz;
        viewModelOffsets.Parameters[ResourceAccess.IntAt(22)].PlusH.Value = currentConfigV.PwmOffsetFromP1.PwmOffsetToPh;
        viewModelOffsets.Parameters[ResourceAccess.IntAt(22)].PlusOne.Value = currentConfigV.PwmOffsetFromP1.PwmOffsetToP1;
    }
}
