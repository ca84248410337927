/*
 * Coordinates reading, writing, resetting and write-then-verify across one or more script data
 * handlers and presents them as one feature with its own events. Each public operation sets a
 * private HandlerState and calls the matching Do* method. That method either starts the operation
 * on every handler or, if any handler refuses, raises a CommunicationError result that lists the
 * refusing handlers' long names. Handler results come back through the subscribed callbacks. In
 * ordinary states they are passed straight on; during a verify sequence they chain the write into
 * a read-back and the read into a comparison with the snapshots in _writtenViewModels.
 */
namespace FeaturesHandler
{
    using DataHandler;

    using FeatureGenerics;
    using FeatureGenerics.DataHandler;
    using FeatureGenerics.ViewModel;

    using System;
    using System.Collections.Generic;
    using System.Linq;

    public partial class FeatureDataHandlerFacade : IFeatureDataHandlerFacade
    {
        private readonly FeaturePrivileges _privileges;
        private readonly string _featureId;
        /// <summary>
        /// List order matters: during write-and-verify the final element alone decides when the
        /// read-back starts, and _writtenViewModels is filled in this same order.
        /// </summary>
        private readonly List<IScriptDataHandler> _scriptHandlers = new List<IScriptDataHandler>();
        private readonly List<IFileDataHandler> _fileHandlers = new List<IFileDataHandler>();
        /// <summary>
        /// Read by the sender-taking callbacks to decide whether a handler result is passed
        /// straight on or redirected within a verify sequence.
        /// </summary>
        private HandlerState _state;
        /// <summary>
        /// Privilege features resolved in the constructor: one for the facade's feature id, or one
        /// per handler when there are several. CanSave and CanLoad check every entry.
        /// </summary>
        private readonly List<PrivilegeFeature> _privilegesFeatures = new List<PrivilegeFeature>();
        /// <summary>
        /// Snapshots made with Model.Clone(), one per script handler in list order, taken before a
        /// write or a verify so the later read can be compared against them.
        /// </summary>
        private readonly List<FeatureViewModel> _writtenViewModels = new List<FeatureViewModel>();

        /// <summary>
        /// Wraps a single script handler and file handler in one-element lists and delegates to the
        /// main constructor.
        /// </summary>
        internal FeatureDataHandlerFacade(string featureId, IScriptDataHandler scriptHandler, IFileDataHandler fileHandler, FeaturePrivileges privileges)
            : this(featureId, new List<IScriptDataHandler> { scriptHandler }, new List<IFileDataHandler> { fileHandler }, privileges)
        {
        }

        internal FeatureDataHandlerFacade(string featureId, IEnumerable<IScriptDataHandler> scriptHandlers, IEnumerable<IFileDataHandler> fileHandlers, FeaturePrivileges privileges)
        {
            _featureId = featureId;

            // Reuses the sequence when it is already an array, so it is enumerated once for both
            // the list and the privilege resolution below.
            IScriptDataHandler[] scriptHandlerArray = scriptHandlers as IScriptDataHandler[]
                                                      ?? scriptHandlers.ToArray();

            _scriptHandlers.AddRange(scriptHandlerArray);

            _fileHandlers.AddRange(fileHandlers);

            _privileges = privileges;

            // With zero or one handler, privileges are resolved from the facade's own feature id
            // rather than the handler's. For example, one handler whose FeatureId differs still
            // yields a single entry for featureId. An id FeatureMapper cannot resolve makes
            // construction throw.
            if (scriptHandlerArray.Count() <= 1)
            {
                AddPrivilegesFeature(_featureId);
            }
            else
            {
                foreach (IScriptDataHandler scriptHandler in scriptHandlerArray)
                    AddPrivilegesFeature(scriptHandler.FeatureId);
            }

            // The method groups bind to the sender-taking overloads, which are the intercepting
            // ones; the single-argument overloads raise the facade's own events.
            foreach (IScriptDataHandler scriptHandler in _scriptHandlers)
            {
                scriptHandler.WriteDone += HandleWriteDone;
                scriptHandler.ReadDone += HandleReadDone;
                scriptHandler.HighLevelLogging += HandleHighLevelLogging;
                scriptHandler.ErrorMessage += HandleErrorMessage;
            }

            _state = HandlerState.Other;
        }

        /// <summary>
        /// Each event is raised with the facade as sender, not the handler that produced the
        /// result.
        /// </summary>
        public event EventHandler<ResultEventArgs> ReadDone;
        public event EventHandler<ResultEventArgs> WriteDone;
        public event EventHandler<ResultEventArgs> VerifyDone;
        public event EventHandler<HighLevelLoggingEventArgs> HighLevelLogging;
        public event EventHandler<ResultEventArgs> ErrorMessage;

        public bool CanRead
        {
            get
            {
                // All() is true on an empty list, so the count check makes a facade with no
                // handlers report false.
                return _scriptHandlers.Count != 0
                       && _scriptHandlers.All(scriptHandler => scriptHandler.CanRead());
            }
        }

        public bool CanWrite
        {
            get
            {
                return _scriptHandlers.Count != 0
                       && _scriptHandlers.All(scriptHandler => scriptHandler.CanWrite());
            }
        }

        public bool CanSave
        {
            // Unlike CanRead, CanWrite and CanReset, which ask the handlers, saving and loading
            // are decided by privileges alone.
            get { return CanSaveFeatures(); }
        }

        public bool CanLoad
        {
            get { return CanLoadFeatures(); }
        }

        public bool CanReset
        {
            get
            {
                return _scriptHandlers.Count != 0
                       && _scriptHandlers.All(scriptHandler => scriptHandler.CanReset());
            }
        }


        public List<IScriptDataHandler> ScriptHandlers
        {
            // Returns the facade's own list rather than a copy.
            get { return _scriptHandlers; }
        }

        public void Read()
        {
            // Resetting to Other makes every read result pass straight through to ReadDone.
            _state = HandlerState.Other;
            DoRead();
        }

        public void Write()
        {
            _state = HandlerState.Other;
            // A plain write still snapshots each handler's model, but in state Other the results
            // are never compared.
            _writtenViewModels.Clear();
            foreach (IScriptDataHandler scriptHandler in _scriptHandlers)
                _writtenViewModels.Add((FeatureViewModel)scriptHandler.Model.Clone());
            DoWrite();
        }

        public void Reset()
        {
            _state = HandlerState.Other;
            DoReset();
        }

        public void WriteAndVerify()
        {
            // This state makes HandleWriteDone intercept handler results so that a successful
            // write leads to a read-back instead of being reported.
            _state = HandlerState.WritingBeforeVerify;
            _writtenViewModels.Clear();
            foreach (IScriptDataHandler scriptHandler in _scriptHandlers)
                _writtenViewModels.Add((FeatureViewModel)scriptHandler.Model.Clone());
            DoWrite();
        }

        public void Verify()
        {
            _state = HandlerState.Other;
            // The snapshot is taken from the current models, so verification compares the device
            // read against what the models hold now.
            SaveWrittenViewModels();
            DoVerify();
        }

        public bool IsDataValidForSaving()
        {
            // All() on an empty list is true, so with no file handlers this returns true.
            return _fileHandlers.All(fileHandler => fileHandler.IsDataValidForSaving());
        }

        private void SaveWrittenViewModels()
        {
            _writtenViewModels.Clear();

            foreach (var scriptHandler in _scriptHandlers)
                _writtenViewModels.Add((FeatureViewModel)scriptHandler.Model.Clone());
        }

        /// <summary>
        /// Throws InvalidOperationException when FeatureMapper returns no value, which aborts
        /// construction.
        /// </summary>
        private void AddPrivilegesFeature(string featureId)
        {
            PrivilegeFeature? privilegesFeature = FeatureMapper.ResolveFeature(featureId);

            if (!privilegesFeature.HasValue)
                throw new InvalidOperationException(DataHandlerStrings.ResourceText09);

            _privilegesFeatures.Add(privilegesFeature.Value);
        }

        /// <summary>
        /// On refusal, nothing is written. The error is raised directly through the one-argument
        /// overload, bypassing interception, with an action of WriteAndVerify or Writing depending
        /// on the state.
        /// </summary>
        private void DoWrite()
        {
            if (CanWrite)
            {
                foreach (var scriptHandler in _scriptHandlers)
                    scriptHandler.Write();

                return;
            }

            var resultEventArgs = new ResultEventArgs
                                      {
                                          CommunicationAction =
                                              _state == HandlerState.WritingBeforeVerify
                                                  ? CommunicationAction.WriteAndVerify
                                                  : CommunicationAction.Writing,
                                      };

            resultEventArgs.FeatureName = _featureId;
            resultEventArgs.Success = Success.CommunicationError;
            resultEventArgs.Message = string.Format(DataHandlerStrings.ResourceText14,
                                                    GetWrongWriteFeaturesNameList());

            HandleWriteDone(resultEventArgs);

            return;
        }

        /// <summary>
        /// DoRead serves both a plain Read and the read-back after a successful verify write. The
        /// state decides which message template and which event a refusal uses.
        /// </summary>
        private void DoRead()
        {
            if (CanRead)
            {
                foreach (var scriptHandler in _scriptHandlers)
                    scriptHandler.Read();

                return;
            }

            var resultEventArgs = new ResultEventArgs();

            resultEventArgs.FeatureName = _featureId;

            string messageTemplate = _state == HandlerState.ReadingBeforeVerifyAfterWriting
                                       ? DataHandlerStrings.ResourceText13
                                       : DataHandlerStrings.ResourceText11;

            resultEventArgs.Message = string.Format(messageTemplate, GetWrongFeaturesNameList());
            resultEventArgs.Success = Success.CommunicationError;

            // A refused read-back belongs to the write-and-verify sequence, so it is reported
            // through WriteDone as ReadingAfterWriting, not through ReadDone.
            if (_state == HandlerState.ReadingBeforeVerifyAfterWriting)
            {
                resultEventArgs.CommunicationAction = CommunicationAction.ReadingAfterWriting;
                HandleWriteDone(resultEventArgs);
                return;
            }

            resultEventArgs.CommunicationAction = CommunicationAction.Reading;
            HandleReadDone(resultEventArgs);
        }

        private void DoVerify()
        {
            // The state is set before the reads start so their results reach the comparison branch
            // of HandleReadDone with action Verifying.
            _state = HandlerState.ReadingBeforeVerify;

            if (CanRead)
            {
                foreach (var scriptHandler in _scriptHandlers)
                    scriptHandler.Read();

                return;
            }

            var resultEventArgs = new ResultEventArgs();

            resultEventArgs.Success = Success.CommunicationError;
            resultEventArgs.FeatureName = _featureId;
            resultEventArgs.CommunicationAction = CommunicationAction.Verifying;
            resultEventArgs.Message = string.Format(DataHandlerStrings.ResourceText13,
                                                    GetWrongFeaturesNameList());

            HandleReadDone(resultEventArgs);
        }

        /// <summary>
        /// A refusal lists the handlers that cannot reset, under action WriteAndVerify, and is
        /// reported through WriteDone.
        /// </summary>
        private void DoReset()
        {
            if (CanReset)
            {
                foreach (var scriptHandler in _scriptHandlers)
                    scriptHandler.Reset();

                return;
            }

            var resultEventArgs = new ResultEventArgs();

            resultEventArgs.FeatureName = _featureId;
            resultEventArgs.Message = string.Format(DataHandlerStrings.ResourceText12,
                                                    GetDefaultFeaturesNameList());
            resultEventArgs.CommunicationAction = CommunicationAction.WriteAndVerify;
            resultEventArgs.Success = Success.CommunicationError;
            HandleWriteDone(resultEventArgs);

            return;
        }

        /// <summary>
        /// Forwards handler logging unchanged except that the facade becomes the sender.
        /// </summary>
        private void HandleHighLevelLogging(object sender, HighLevelLoggingEventArgs highLevelLoggingEventArgs)
        {
            HandleHighLevelLogging(highLevelLoggingEventArgs);
        }

        /// <summary>
        /// Joins the long names of the handlers whose CanRead is false, one per line. For example,
        /// handlers A, B and C where only A can read give "B's name", a newline, then "C's name".
        /// With no handlers the list is empty.
        /// </summary>
        private string GetWrongFeaturesNameList()
        {
            return string.Join(Environment.NewLine,
                               _scriptHandlers.FindAll(l => !l.CanRead())
                                              .Select(l => l.FeatureLongName)
                                              .ToArray());
        }

        private string GetDefaultFeaturesNameList()
        {
            return string.Join(Environment.NewLine,
                               _scriptHandlers.FindAll(l => !l.CanReset())
                                              .Select(l => l.FeatureLongName)
                                              .ToArray());
        }

        private string GetWrongWriteFeaturesNameList()
        {
            return string.Join(Environment.NewLine,
                               _scriptHandlers.FindAll(l => !l.CanWrite())
                                              .Select(l => l.FeatureLongName)
                                              .ToArray());
        }

        /// <summary>
        /// Moves the state to ReadingBeforeVerifyAfterWriting before DoRead, so the coming read
        /// results are treated as the verify read-back.
        /// </summary>
        private void HandleWriteSucceededBeforeVerify(ResultEventArgs resultEventArgs)
        {
            _state = HandlerState.ReadingBeforeVerifyAfterWriting;

            if (resultEventArgs.Success == Success.SUCCESSFUL
                || resultEventArgs.Success == Success.Warning)
            {
                DoRead();
                return;
            }

            // A failed result restores Other before reporting, so later handler results pass
            // straight through.
            _state = HandlerState.Other;

            HandleWriteDone(resultEventArgs);
        }

        /// <summary>
        /// While verifying, a successful read (SUCCESSFUL or Warning) goes to the comparison. Any other
        /// result is reported through WriteDone, not ReadDone, with its message replaced and
        /// Success forced to CommunicationError.
        /// </summary>
        private void HandleReadDone(object sender, ResultEventArgs resultEventArgs)
        {
            // Outside the two verify-read states, handler read results are forwarded to ReadDone
            // unchanged.
            if (_state != HandlerState.ReadingBeforeVerifyAfterWriting
                && _state != HandlerState.ReadingBeforeVerify)
            {
                HandleReadDone(resultEventArgs);
                return;
            }

            // ReadingBeforeVerify, reached through Verify, is labelled Verifying. The read-back
            // after WriteAndVerify is labelled ReadingAfterWriting.
            resultEventArgs.CommunicationAction = _state != HandlerState.ReadingBeforeVerifyAfterWriting
                                                      ? CommunicationAction.Verifying
                                                      : CommunicationAction.ReadingAfterWriting;

            if (resultEventArgs.Success == Success.SUCCESSFUL
                || resultEventArgs.Success == Success.Warning)
            {
                // Each successful handler read is passed to the comparison separately, with no
                // check for the last handler.
                VerifyWrittenViewModels(resultEventArgs);
                return;
            }

            resultEventArgs.Message = DataHandlerStrings.ResourceText05;
            resultEventArgs.Success = Success.CommunicationError;

            HandleWriteDone(resultEventArgs);
        }

        /// <summary>
        /// Only in WritingBeforeVerify is a write result intercepted. Success of the last handler's
        /// write moves on to the read-back, and failure is re-raised as WriteAndVerify with a
        /// replaced message.
        /// </summary>
        private void HandleWriteDone(object sender, ResultEventArgs resultEventArgs)
        {
            // Outside WritingBeforeVerify, handler write results go to WriteDone unchanged.
            if (_state != HandlerState.WritingBeforeVerify)
            {
                HandleWriteDone(resultEventArgs);
                return;
            }

            resultEventArgs.CommunicationAction = CommunicationAction.WriteAndVerify;

            if (resultEventArgs.Success == Success.SUCCESSFUL
                || resultEventArgs.Success == Success.Warning)
            {
                // Success from any handler other than the final list element is dropped without
                // raising an event. For handlers A and B, A's success is swallowed and B's success
                // starts the read-back. A failure from either is reported at once.
                if (sender != _scriptHandlers.Last())
                    return;

                HandleWriteSucceededBeforeVerify(resultEventArgs);
                return;
            }

            resultEventArgs.Message = DataHandlerStrings.ResourceText06;
            resultEventArgs.Success = Success.CommunicationError;

            HandleWriteDone(resultEventArgs);
        }

        private void HandleErrorMessage(object sender, ResultEventArgs resultEventArgs)
        {
            HandleErrorMessage(resultEventArgs);
        }

        /// <summary>
        /// Copying the delegate to a local means an unsubscribe between the null check and the call
        /// cannot cause a NullReferenceException. The other raisers below use the same pattern.
        /// </summary>
        private void HandleWriteDone(ResultEventArgs e)
        {
            var writeDoneHandler = WriteDone;

            if (writeDoneHandler == null)
            {
                return;
            }

            writeDoneHandler(this, e);
        }

        private void HandleReadDone(ResultEventArgs e)
        {
            var readDoneHandler = ReadDone;

            if (readDoneHandler == null)
            {
                return;
            }

            readDoneHandler(this, e);
        }

        private void HandleVerifyDone(ResultEventArgs e)
        {
            var verifyDoneHandler = VerifyDone;

            if (verifyDoneHandler == null)
            {
                return;
            }

            verifyDoneHandler(this, e);
        }

        private void HandleHighLevelLogging(HighLevelLoggingEventArgs e)
        {
            var highLevelLoggingHandler = HighLevelLogging;

            if (highLevelLoggingHandler == null)
            {
                return;
            }

            highLevelLoggingHandler(this, e);
        }

        private void HandleErrorMessage(ResultEventArgs e)
        {
            var errorMessageHandler = ErrorMessage;

            if (errorMessageHandler == null)
            {
                return;
            }

            errorMessageHandler(this, e);
        }

        private bool CanReadFeatures()
        {
            // Like the other checks below, this needs at least one privilege feature and requires
            // the operation to be allowed on every one.
            return _privilegesFeatures.Count > 0
                   && _privilegesFeatures.All(p => _privileges.IsOperationAllowedOnFeature(p, FeatureOperation.Read));
        }

        private bool CanWriteFeatures()
        {
            return _privilegesFeatures.Count > 0
                   && _privilegesFeatures.All(p => _privileges.IsOperationAllowedOnFeature(p, FeatureOperation.Write));
        }

        private bool CanSaveFeatures()
        {
            return _privilegesFeatures.Count > 0
                   && _privilegesFeatures.All(p => _privileges.IsOperationAllowedOnFeature(p, FeatureOperation.Save));
        }

        private bool CanLoadFeatures()
        {
            // Either every feature allows Load or every feature allows OfflineLoad. Feature A
            // allowing only Load and feature B allowing only OfflineLoad gives false.
            return _privilegesFeatures.Count > 0
                   && (_privilegesFeatures.All(p => _privileges.IsOperationAllowedOnFeature(p, FeatureOperation.Load))
                       || _privilegesFeatures.All(p => _privileges.IsOperationAllowedOnFeature(p, FeatureOperation.OfflineLoad)));
        }

        private bool CanSendCommandsToFeatures()
        {
            return _privilegesFeatures.Count > 0
                   && _privilegesFeatures.All(p => _privileges.IsOperationAllowedOnFeature(p, FeatureOperation.SendCommands));
        }

        private bool CanResetFeatures()
        {
            return _privilegesFeatures.Count > 0
                   && _privilegesFeatures.All(p => _privileges.IsOperationAllowedOnFeature(p, FeatureOperation.Reset));
        }

        /// <summary>
        /// Other passes results through. WritingBeforeVerify intercepts write results.
        /// ReadingBeforeVerifyAfterWriting handles the read-back after a successful write.
        /// ReadingBeforeVerify handles the read started by Verify.
        /// </summary>
        private enum HandlerState
        {
            Other = 0,
            ReadingBeforeVerifyAfterWriting = 1,
            WritingBeforeVerify = 2,
            ReadingBeforeVerify = 3,
        }
    }
}
