// Stand-in for the outside FeatureGenerics.DataHandler interfaces: a feature's data handler as the
// library drives it (IFeatureDataHandler) and its file side (IFileDataHandler).
using System;
using System.Collections.Generic;
using CommLayerInterface;
using FeatureGenerics.Interfaces;
using FeatureGenerics.Scripts;
using FeatureGenerics.ViewModel;
using NetworkLayout;

namespace FeatureGenerics.DataHandler
{
    public interface IFileDataHandler
    {
        /// <summary>The model's values as feature data (no items when saving is not allowed).</summary>
        FeatureData GetFeatureData(bool allowSaving);

        /// <summary>A validated copy of the model with the values of the data, or null when the data does not fit.</summary>
        FeatureViewModel SetFeatureData(FeatureData data, bool allowLoadingEnabled, bool allowLoadingConfiguration);

        bool IsDataValidForSaving();
    }

    public interface IFeatureDataHandler
    {
        event EventHandler<FeatureEventArgs> FeatureDataReceived;
        event EventHandler<FeatureEventArgs> FeatureDataWritten;
        event EventHandler<FeatureEventArgs> FeatureDataReset;
        event EventHandler<ResultEventArgs> ErrorMessage;

        string FeatureId { get; }
        string FeatureLongName { get; }
        NetworkNode ReadNode { get; set; }
        NetworkNode WriteNode { get; set; }
        IFeatureScript Script { get; set; }
        FeatureViewModel Model { get; }
        FeatureViewModel TempModel { get; set; }
        List<ushort> FeatureMemoryBanks { get; }
        bool RecoverableErrorDetectedDuringRead { get; set; }
        ReadWriteStatus State { get; set; }
        List<string> FeaturesPending { get; }
        bool ReadWriteResult { get; set; }
        bool ActionResult { get; set; }
        string StatusMessage { get; set; }

        void SetActionResultStatus(bool result, string message);
        void ReadEnabled();
        void ReadConfiguration();
        void WriteEnabled();
        void WriteConfiguration();
        void ResetConfiguration();
        void HandleFeatureDataReceived(string featureName);
        void InvokeErrorMessage(string message, string description);
    }
}
