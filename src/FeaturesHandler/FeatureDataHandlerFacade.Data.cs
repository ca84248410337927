namespace FeaturesHandler
{
    using FeatureGenerics;
    using FeatureGenerics.DataHandler;
    using FeatureGenerics.ViewModel;

    using System.Linq;

    /// <summary>
    /// The half of the facade that loads file data into the handlers' models and compares the
    /// models read back after a write or verify with the copies taken before.
    /// </summary>
    public partial class FeatureDataHandlerFacade
    {
        /// <summary>
        /// Hands the data to the file handler of the script handler with the data's id and
        /// extension, loading the enabled state and the configuration as the privileges allow, and
        /// copies the result into that handler's model. False when no handler takes the data, the
        /// file handler rejects it or, with validate, the result is not valid.
        /// </summary>
        public bool SetFeatureData(FeatureData featureData, bool validate)
        {
            int index = _scriptHandlers.FindIndex(h => h.FeatureId == featureData.FeatureId
                                                       && h.Model.FeatureIdExtension == featureData.FeatureIdExtension);

            if (index < 0 || index >= _fileHandlers.Count || _fileHandlers[index] == null)
                return false;

            DataHandler.IScriptDataHandler scriptHandler = _scriptHandlers[index];
            FeatureViewModel newModel = _fileHandlers[index].SetFeatureData(featureData,
                                                                            scriptHandler.PrivilegesAllowLoadingEnabled(),
                                                                            scriptHandler.PrivilegesAllowLoadingConfiguration());

            if (newModel == null)
                return false;

            if (validate)
            {
                newModel.Validate();

                if (!newModel.IsValid)
                    return false;
            }

            scriptHandler.Model.Copy(newModel);
            return true;
        }

        /// <summary>
        /// Called for each successful read while verifying. The comparison waits for the last
        /// handler's read, then compares every handler's model with the copy taken before, and
        /// ends the verify through WriteDone: as read on a match, CommunicationError otherwise.
        /// </summary>
        private void VerifyWrittenViewModels(ResultEventArgs resultEventArgs)
        {
            int index = _scriptHandlers.FindIndex(h => h.FeatureId == resultEventArgs.FeatureName);

            if (index >= 0 && index < _scriptHandlers.Count - 1)
                return;

            _state = HandlerState.Other;

            bool equal = _writtenViewModels.Count == _scriptHandlers.Count
                         && _scriptHandlers.Select((h, i) => h.Model.EqualsViewModelFromDevice(_writtenViewModels[i], true, true))
                                           .All(same => same);

            if (!equal)
            {
                resultEventArgs.Message = DataHandler.DataHandlerStrings.ResourceText05;
                resultEventArgs.Success = Success.CommunicationError;
            }

            HandleWriteDone(resultEventArgs);
        }
    }
}
