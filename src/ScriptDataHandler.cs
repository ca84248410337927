using System;
using System.Collections.Generic;
using System.Linq;
using CommLayerInterface;
using FeatureGenerics;
using FeatureGenerics.DataHandler;
using FeatureGenerics.Interfaces;
using FeatureGenerics.Scripts;
using FeatureGenerics.ViewModel;
using FeaturesHandler;
using FeaturesHandler.DataHandler;
using NetworkLayout;
using Utility;

/// <summary>
/// Wraps an IFeatureDataHandler and adds privilege checks, pending sub-step tracking and result
/// reporting. Every operation ends in one ReadDone or WriteDone event, chosen by the handler's
/// State.
/// </summary>
internal class ScriptDataHandler : IScriptDataHandler
{
    #region Attributes
    
    private readonly bool _isResettable;
    private readonly FeaturePrivileges _privileges;
    private readonly PrivilegeFeature _privilegesFeature;
    private readonly ApplicationProfile _applicationProfile;
    private readonly IFeatureDataHandler _dataHandler;
    #endregion Attributes
    
    #region Constructors + Deconstructors.
    internal ScriptDataHandler(IFeatureDataHandler dataHandler, FeaturePrivileges privileges, ApplicationProfile profile, Boolean isResettable = false)
    {
        _dataHandler = dataHandler;
        _privileges = privileges;
        _applicationProfile = profile;
        
        // The feature id must map to a PrivilegeFeature, otherwise construction fails and no
        // privilege check could be made.
        PrivilegeFeature? priv = FeatureMapper.ResolveFeature(_dataHandler.FeatureId);
        if (priv == null)
            throw new InvalidOperationException(DataHandlerStrings.ResourceText09);
        _privilegesFeature = (PrivilegeFeature) priv;

        // These subscriptions stay for the lifetime of the wrapped handler, so it keeps this
        // instance alive and raises its callbacks.
        _dataHandler.FeatureDataWritten += OnFeatureDataWritten;
        _dataHandler.FeatureDataReset += OnFeatureDataReset;
        _isResettable = isResettable;
        _dataHandler.FeatureDataReceived += OnFeatureDataReceived;
        // Errors are forwarded with the original sender, not this wrapper.
        _dataHandler.ErrorMessage += (sender, e) => ErrorMessage?.Invoke(sender, e);
    }
    #endregion Constructors + Deconstructors.

    #region Interface Implementations

    #region Events

    /// <summary>
    /// Event triggered when write is done
    /// </summary>
    public event EventHandler<ResultEventArgs> WriteDone;

    /// <summary>
    /// Event triggered when read is done
    /// </summary>
    public event EventHandler<ResultEventArgs> ReadDone;

    /// <summary>
    /// Event triggered when high level logging is called
    /// </summary>
    public event EventHandler<HighLevelLoggingEventArgs> HighLevelLogging;

    /// <summary>
    /// Event triggered when an error message is send
    /// </summary>
    public event EventHandler<ResultEventArgs> ErrorMessage;
    #endregion Events

    #region Properties
    /// <summary>
    /// Feature ID
    /// </summary>
    public string FeatureId { get { return _dataHandler.FeatureId; } }

    /// <summary>
    /// Feature's long name
    /// </summary>
    public string FeatureLongName { get { return _dataHandler.FeatureLongName; } }

    /// <summary>
    /// Read node
    /// </summary>
    public NetworkNode ReadNode { get { return _dataHandler.ReadNode; } set { _dataHandler.ReadNode = value; } }

    /// <summary>
    /// Write node
    /// </summary>
    public NetworkNode WriteNode { get { return _dataHandler.WriteNode; } set { _dataHandler.WriteNode = value; } }

    /// <summary>
    /// Feature Script to perform action on the node
    /// </summary>
    public IFeatureScript Script { get { return _dataHandler.Script; } set { _dataHandler.Script = value; } }

    /// <summary>
    /// Feature's model
    /// </summary>
    public FeatureViewModel Model { get { return _dataHandler.Model; } }

    /// <summary>
    /// Memory banks used through comm layer
    /// </summary>
    public List<UInt16> FeatureMemoryBanks { get { return _dataHandler.FeatureMemoryBanks; } }

    /// <summary>
    /// Indicate if a recoverable error was detected during the read operation
    /// </summary>
    public bool RecoverableErrorDetectedDuringRead { get { return _dataHandler.RecoverableErrorDetectedDuringRead; } }
    #endregion Properties
    #endregion Interface Implementations

    #region Methods

    #region Public methods
    /// <summary>
    /// Can we read this feature (according to privileges)?
    /// </summary>
    /// <returns>true if we can, otherwise false</returns>
    public bool CanRead() { return _privileges.IsOperationAllowedOnFeature(_privilegesFeature, FeatureOperation.READ) || _privileges.IsOperationAllowedOnFeature(_privilegesFeature, FeatureOperation.READ_GROUP); }

    /// <summary>
    /// Can we write this feature (according to privileges)?
    /// </summary>
    /// <returns>true if we can, otherwise false</returns>
    public bool CanWrite() { return _privileges.IsOperationAllowedOnFeature(_privilegesFeature, FeatureOperation.WRITE) || _privileges.IsOperationAllowedOnFeature(_privilegesFeature, FeatureOperation.WRITE_GROUP); }

    /// <summary>
    /// Can we reset this feature (according to privileges)?
    /// </summary>
    /// <returns>true if we can, otherwise false</returns>
    public bool CanReset() { return _privileges.IsOperationAllowedOnFeature(_privilegesFeature, FeatureOperation.WRITE) && _privileges.IsOperationAllowedOnFeature(_privilegesFeature, FeatureOperation.WRITE_GROUP) ? _isResettable : false; }

    /// <summary>
    /// Indicate if one has the privileges to save a feature
    /// </summary>
    /// <returns>true if we can, otherwise false</returns>
    public bool PrivilegesAllowSaving() { return _privileges.IsOperationAllowedOnFeature(_privilegesFeature, FeatureOperation.SAVE_ONLY); }

    /// <summary>
    /// Indicate if one has the privileges to load the enabled state
    /// </summary>
    /// <returns>true if we can, otherwise false</returns>
    public bool PrivilegesAllowLoadingEnabled() { return _privileges.IsOperationAllowedOnFeature(_privilegesFeature, FeatureOperation.LOAD_STATUS); }

    /// <summary>
    /// Indicate if one has the privileges to load the configuration
    /// </summary>
    /// <returns>true if we can, otherwise false</returns>
    public bool PrivilegesAllowLoadingConfiguration() { return _privileges.IsOperationAllowedOnFeature(_privilegesFeature, FeatureOperation.LOAD_ACTIVE); }

    /// <summary>
    /// Set the result status from a read or write operation
    /// </summary>
    /// <param name="result">true if success, otherwise false</param>
    /// <param name="message">The result message</param>
    public void SetActionResultStatus(bool result, string message) { _dataHandler.SetActionResultStatus(result, message); }

    /// <summary>
    /// Read the feature from a node
    /// </summary>
    public void Read()
    {
        // State is set before anything that can report, because HLLDone uses it to pick ReadDone
        // or WriteDone and the READ, RESET or WRITE action.
        _dataHandler.RecoverableErrorDetectedDuringRead = false;
        _dataHandler.State = ReadWriteStatus.READ;
        // Pending list and result flags are reset before the Script check, so even an early
        // failure reports from a fresh state.
        ClearFeaturesPending();
        if (Script == null)
        {
            HLLDone(Success.NOT_SUCCESSFUL, DataHandlerStrings.ResourceText19); return;
        }
        // This snapshot is what UpdateOutOfBoundsValues validates and copies back into Model once
        // all read sub-steps finish.
        _dataHandler.TempModel = (FeatureViewModel) Model.Clone();
        var success = false;

        // READ and READ_GROUP are checked separately and both calls run when both are held.
        // Success needs only one of them.
        if (_privileges.IsOperationAllowedOnFeature(_privilegesFeature, FeatureOperation.READ))
        {
            try
            {
                _dataHandler.ReadEnabled();
                success = true;
            }
            catch (InvalidCastException) { HLLDone(Success.NOT_SUCCESSFUL, DataHandlerStrings.ResourceText03); return; }
            catch (ArgumentException)    { HLLDone(Success.NOT_SUCCESSFUL, DataHandlerStrings.ResourceText04); return; }
        }
        if (_privileges.IsOperationAllowedOnFeature(_privilegesFeature, FeatureOperation.READ_GROUP))
        {
            try
            {
                _dataHandler.ReadConfiguration();
                success = true;
            }
            catch (InvalidCastException) { HLLDone(Success.NOT_SUCCESSFUL, DataHandlerStrings.ResourceText03); return; }
            catch (ArgumentException)    { HLLDone(Success.NOT_SUCCESSFUL, DataHandlerStrings.ResourceText04); return; }
        }

        // Reached only when neither read privilege is held.
        if (!success) { HLLDone(Success.NOT_SUCCESSFUL, "No privileges to read this feature."); return; }
        lock (_dataHandler.FeaturesPending)
        {
            if (!_dataHandler.FeaturesPending.Any()) { HLLDone(Success.IN_PROGRESS, "Read not finished yet!"); }
        }
    }

    /// <summary>
    /// Write the feature to a node
    /// </summary>
    public void Write()
    {
        _dataHandler.RecoverableErrorDetectedDuringRead = false;
        _dataHandler.State = ReadWriteStatus.WRITE;
        ClearFeaturesPending();
        if (Script == null) { HLLDone(Success.NOT_SUCCESSFUL, DataHandlerStrings.ResourceText19); return; }
        // Invalid settings stop the write before anything is sent to the node.
        if (!Model.IsValid) { HLLDone(Success.NOT_SUCCESSFUL, "Not all settings are valid."); return; }
        // This snapshot is taken only after validation passes.
        _dataHandler.TempModel = (FeatureViewModel)Model.Clone();
        var success = false;

        // As with Read, WRITE and WRITE_GROUP each trigger their own call, and either one counts
        // as success.
        if (_privileges.IsOperationAllowedOnFeature(_privilegesFeature, FeatureOperation.WRITE))
        {
            try { _dataHandler.WriteEnabled(); success = true; }
            catch (InvalidCastException) { HLLDone(Success.NOT_SUCCESSFUL, DataHandlerStrings.ResourceText03); return; }
            catch (ArgumentException) { HLLDone(Success.NOT_SUCCESSFUL, DataHandlerStrings.ResourceText06); return; }
        }
        if (_privileges.IsOperationAllowedOnFeature(_privilegesFeature, FeatureOperation.WRITE_GROUP))
        {
            try { _dataHandler.WriteConfiguration(); success = true; }
            catch (InvalidCastException) { HLLDone(Success.NOT_SUCCESSFUL, DataHandlerStrings.ResourceText03); return; }
            catch (ArgumentException) { HLLDone(Success.NOT_SUCCESSFUL, String.Format(DataHandlerStrings.ResourceText06, FeatureLongName)); return; }
        }

        if (!success) { HLLDone(Success.NOT_SUCCESSFUL, "No privileges to write this feature."); return; }
        lock (_dataHandler.FeaturesPending)
        {
            if (!_dataHandler.FeaturesPending.Any()) { HLLDone(Success.IN_PROGRESS, "Write not finished yet!"); }
        }
    }

    /// <summary>
    /// Reset the feature to its default values
    /// </summary>
    public void Reset()
    {
        _dataHandler.State = ReadWriteStatus.RESET;
        ClearFeaturesPending();
        if (Script == null) { HLLDone(Success.NOT_SUCCESSFUL, DataHandlerStrings.ResourceText19); return; }

        // Reset needs both write privileges, as CanReset does.
        if (_privileges.IsOperationAllowedOnFeature(_privilegesFeature, FeatureOperation.WRITE) && _privileges.IsOperationAllowedOnFeature(_privilegesFeature, FeatureOperation.WRITE_GROUP))
        {
            try { _dataHandler.ResetConfiguration(); }
            catch (InvalidCastException) { HLLDone(Success.NOT_SUCCESSFUL, DataHandlerStrings.ResourceText03); return; }
            catch (ArgumentException) { HLLDone(Success.NOT_SUCCESSFUL, DataHandlerStrings.ResourceText06); return; }
        }
        else { HLLDone(Success.NOT_SUCCESSFUL, "No privileges to write this feature."); return; }

        lock (_dataHandler.FeaturesPending)
        {
            if (!_dataHandler.FeaturesPending.Any()) { HLLDone(Success.IN_PROGRESS, "Reset not finished yet!"); }
        }
    }
    #endregion Public methods

    #region Internal methods
    /// <summary>
    /// Event handler for when a feature is done performing a read
    /// </summary>
    /// <param name="sender">The class raising the event</param>
    /// <param name="e">The event args</param>
    public void OnFeatureDataReceived(object sender, FeatureEventArgs e)
    {
        // The results are combined with AND, so one failed sub-step makes the whole operation
        // unsuccessful. ClearFeaturesPending sets the flag back to true before each operation.
        _dataHandler.ReadWriteResult = _dataHandler.ReadWriteResult && e.Result;
        _dataHandler.HandleFeatureDataReceived(e.FeatureName);
        HLLDone(e.Result, CommunicationState.READ_DONE, Utility.FeatureSet.GetDisplayName(e.FeatureName), ReadNode.Address, DateTime.Now);
        // The per-feature log entry is sent before the pending entry is removed, so the final
        // summary from RemovePendingFeature comes after it.
        RemovePendingFeature(e.FeatureName);
    }

    /// <summary>
    /// Event handler for when a feature is done performing a reset
    /// </summary>
    /// <param name="sender">The class raising the event</param>
    /// <param name="e">The event args</param>
    protected void OnFeatureDataReset(object sender, FeatureEventArgs e)
    {
        _dataHandler.ReadWriteResult = _dataHandler.ReadWriteResult && e.Result;
        HLLDone(e.Result, CommunicationState.RESET_DONE, Utility.FeatureSet.GetDisplayName(e.FeatureName), WriteNode.Address, DateTime.Now);
        RemovePendingFeature(e.FeatureName);
    }

    /// <summary>
    /// Event handler for when feature data was written
    /// </summary>
    /// <param name="sender">The class raising the event</param>
    /// <param name="e">The event arguments</param>
    private void OnFeatureDataWritten(object sender, FeatureEventArgs e)
    {
        _dataHandler.ReadWriteResult = _dataHandler.ReadWriteResult && e.Result;
        HLLDone(e.Result, CommunicationState.WRITE_DONE, Utility.FeatureSet.GetDisplayName(e.FeatureName), WriteNode.Address, DateTime.Now);
        RemovePendingFeature(e.FeatureName);
    }

    /// <summary>
    /// Remove a feature from the pending list
    /// </summary>
    /// <param name="name">The feature name</param>
    private void RemovePendingFeature(string name)
    {
        // This locks the same list object that Read, Write and Reset lock, so removal and the
        // final check happen together with those checks.
        lock (_dataHandler.FeaturesPending)
        {
            // A name that is not in the list is ignored.
            if (_dataHandler.FeaturesPending.Contains(name)) _dataHandler.FeaturesPending.Remove(name);
            // The final report is sent only when the last pending sub-step completes.
            if (_dataHandler.FeaturesPending.Count != 0) return;
            // Values are reconciled only after a read. After a write or reset, Model is left as it
            // is.
            if (_dataHandler.State == ReadWriteStatus.READ) UpdateOutOfBoundsValues();
            // When ActionResult is false, the StatusMessage set through SetActionResultStatus is
            // kept. Otherwise it is replaced by the success or failure text.
            if (_dataHandler.ActionResult) _dataHandler.StatusMessage = _dataHandler.ReadWriteResult ? DataHandlerStrings.ResourceText18 : DataHandlerStrings.ResourceText01;
            // SUCCESSFUL needs both the action result and every sub-step result to be true.
            HLLDone(_dataHandler.ActionResult && _dataHandler.ReadWriteResult ? Success.SUCCESSFUL : Success.NOT_SUCCESSFUL, _dataHandler.StatusMessage);
        }
    }

    /// <summary>
    /// Update the model of out of bounds values
    /// </summary>
    private void UpdateOutOfBoundsValues()
    {
        // The temp model is validated first, and then its values are copied into the bound Model
        // using the application profile.
        var tempModel = _dataHandler.TempModel;
        tempModel.Validate();
        // A failed copy is reported through the error event instead of throwing, and the final
        // result is still sent afterwards.
        if (!FeatureCopyHelper.CopyViewModel(_applicationProfile, _dataHandler.TempModel, Model)) _dataHandler.InvokeErrorMessage(string.Format(DataHandlerStrings.ResourceText02, FeatureId), null);
    }

    /// <summary>
    /// Clear the pending features
    /// </summary>
    private void ClearFeaturesPending()
    {
        // The list is cleared under its own lock, to match RemovePendingFeature.
        lock (_dataHandler.FeaturesPending) { _dataHandler.FeaturesPending.Clear(); }
        // Both flags start as true because the completion handlers only AND results into them.
        _dataHandler.ReadWriteResult = true;
        _dataHandler.ActionResult = true;
        // An empty message means RemovePendingFeature will fill in the default text, unless
        // SetActionResultStatus sets one first.
        _dataHandler.StatusMessage = String.Empty;
    }

    /// <summary>
    /// Shortcut method for WriteDone && ReadDone, sends out the required ResultEventArgs
    /// </summary>
    /// <param name="result">Indicates if the result was a success</param>
    /// <param name="message">The result message</param>
    private void HLLDone(Success result, String message)
    {
        // Any State other than READ or RESET is reported as a WRITE action on WriteDone.
        if (_dataHandler.State == ReadWriteStatus.READ)
            ReadDone?.Invoke(this, new ResultEventArgs(FeatureId, result, message, CommunicationAction.READ));
        else if (_dataHandler.State == ReadWriteStatus.RESET)
            WriteDone?.Invoke(this, new ResultEventArgs(FeatureId, result, message, CommunicationAction.RESET));
        else
            WriteDone?.Invoke(this, new ResultEventArgs(FeatureId, result, message, CommunicationAction.WRITE));
    }

    /// <summary>
    /// Sends out the required HighLevelLoggingEventArgs
    /// </summary>
    /// <param name="succes">Indicates if the result was a success</param>
    /// <param name="state">The communication state</param>
    /// <param name="feature">The feature</param>
    /// <param name="addr">The node address</param>
    /// <param name="timeStamp">The time stamp</param>
    private void HLLDone(Boolean succes, CommunicationState state, String feature, NetworkAddress addr, DateTime timeStamp)
    {
        // FeatureSet holds the display name of the sub-step that finished, and FeatureName holds
        // this feature's long name.
        HighLevelLoggingEventArgs HEA = new HighLevelLoggingEventArgs
        {
            Succes = succes,
            State = state,
            FeatureSet = feature,
            FeatureName = FeatureLongName,
            Addr = addr,
            TimeStamp = timeStamp
        };
        HighLevelLogging?.Invoke(this, HEA);
    }
    #endregion Internal methods
    #endregion Methods
}
