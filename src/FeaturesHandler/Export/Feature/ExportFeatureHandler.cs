/*
 * Reads the data of each selected device in turn and stores it on the device for export. Export
 * starts a worker thread running ReadFromCloud, which resets the selected devices and hands the
 * queue to ExportDeviceAndFeatureData; that starts communication with the head of the queue, and
 * InitializationDone then builds one master feature handler per feature into a linked list. Each
 * handler is sent a read, and its ActionDone event serializes the feature models and calls
 * HandleResult, which moves to the next handler or, after the last, stores the data, drops the
 * device and starts the next one. OnActionFinished ends the run; it is reached after the last
 * device, on an early stop, or from Cancel when the token is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CommLayerInterface;
using DatabaseHandler.EcoFactoryLink;
using DevLayer;
using DeviceLayerInterface;
using FeaturesHandler.FeatureFactories;
using FeatureGenerics;
using FeatureGenerics.ViewModel;
using FeaturesHandler.MasterFeatureHandler;
using NetworkLayout;
using Utility;
using static Utility.FeatureSet;
using Utility.Types;
using CancellationToken = Utility.Types.CancellationToken;

namespace FeaturesHandler.Export.Feature
{
    public class ExportFeatureHandler : IExportHandler
    {
        #region Fields
        /// <summary>
        /// Handlers of the device under process, in read order. A linked list is used so that
        /// HandleResult can step from the current node to its Next. InitializationDone clears and
        /// refills it for each device.
        /// </summary>
        private readonly LinkedList<IMasterFeatureHandler> _featuresToRead = new LinkedList<IMasterFeatureHandler>();
        private readonly IExportViewModel _viewModel;
        private readonly ApplicationProfile _applicationProfile;
        private readonly ICloudDatabaseHandler _cloudDbHandler;
        /// <summary>
        /// Node whose read is awaiting ActionDone; while it is null, ActionDone ignores results.
        /// </summary>
        private LinkedListNode<IMasterFeatureHandler> _currentFeatureHandler;
        private UpdateDeviceLabelDelegate _updateDeviceLabel;
        private Thread _exportThread;
        /// <summary>
        /// Devices still to export, in order. ExportDeviceAndFeatureData takes the head as the
        /// device under process, and HandleResult removes each device once its handlers are done,
        /// so Count is the number left.
        /// </summary>
        private List<IExportDevice> _devicesToProcess;
        /// <summary>
        /// Set by ExportClosing; once set, OnActionFinished no longer raises ActionFinished.
        /// </summary>
        private bool _exportIsClosing;
        private CancellationToken _cancellationToken;
        private IExportDevice _deviceUnderProcess;
        /// <summary>
        /// Serialized feature data of the device under process. It is created new for each device
        /// and handed to that device's ExportData when its last handler is done.
        /// </summary>
        private List<SerializedFeatureItemData> _serializedFeatureList;
        #endregion

        #region Custom events
        public event EventHandler ActionFinished;
        #endregion

        #region Properties
        public bool IsExporting { get; set; }

        public int ActionExecutionTryCount { get; set; }
        #endregion

        #region Constructor
        public ExportFeatureHandler(IExportViewModel model, ApplicationProfile profile, ICloudDatabaseHandler cloudDbHandler)
        {
            _viewModel = model;
            _applicationProfile = profile;
            _cloudDbHandler = cloudDbHandler;
        }
        #endregion

        #region Methods
        public void AddDevice(IDevice device)
        {
            // Devices in update mode are shown as not supported and are not selected here, so
            // ReadFromCloud, which takes only selected devices, skips them unless selected
            // elsewhere; all others are preselected.
            IExportDevice exportDevice = new ExportDevice(device);

            if (exportDevice.IsInUpdateMode)
                exportDevice.SupportedState = ExportSupportedState.NotSupported;
            else
            {
                exportDevice.SupportedState = ExportSupportedState.Supported;

                exportDevice.Selected = true;
            }

            this._viewModel.AddSelectedDevice(exportDevice);
        }

        public void ClearDevices()
        {
            this._viewModel.ClearSelectedDevices();
        }

        public void Export(UpdateDeviceLabelDelegate updateDeviceLabel, CancellationToken cancellationToken = null)
        {
            this._updateDeviceLabel = updateDeviceLabel;

            // The whole export runs off the caller's thread, so Export returns at once and
            // completion is reported only through ActionFinished.
            this._exportThread = new Thread(() => ReadFromCloud(cancellationToken))
            {
                Name = FileNameResources.FileNameResources.ExportFeatureHandler_ExportReadFromCloud
            };

            this._exportThread.Start();
        }

        public void ExportClosing()
        {
            this._exportIsClosing = true;
        }

        private void Cancel(object sender, EventArgs e)
        {
            // ValueChanged can fire without the token being set, so this handler acts only once
            // cancellation is really requested, and only once a device has been started: before
            // that, ReadFromCloud ends the export itself.
            if (this._cancellationToken.IsCancellationRequested && this._deviceUnderProcess != null)
            {
                // The pending initialization callback is detached first, so a device that finishes
                // initializing after the cancel does not start reading.
                this._deviceUnderProcess.Device.CommInitializationDone -= this.InitializationDone;

                List<IExportDevice> selectedDevices = this._viewModel.Devices.Where(x => x.Selected).ToList();
                // The list is rebuilt from the view model rather than taken from the queue, so
                // every selected device not yet Successful, including the one under process, is
                // marked failed.
                this._devicesToProcess = selectedDevices.Where(x => x.ExportState != ExportProcessState.Successful).ToList();

                foreach (IExportDevice device in this._devicesToProcess)
                {
                    device.DeviceFailed = true;
                    device.ExportState = ExportProcessState.Failed;
                }

                foreach (var masterFeatureHandler in this._featuresToRead)
                {
                    foreach (var featureInfo in masterFeatureHandler.FeatureInfos)
                    {
                        // Detaching ActionDone stops HandleResult from advancing to further
                        // handlers or devices after the cancel.
                        masterFeatureHandler.ActionDone -= this.ActionDone;

                        //NOTE - Remove DataHandlerFacade events.
                        masterFeatureHandler.RemoveDataHandlerFacadeEvents(featureInfo, null, null);
                    }
                }

                OnActionFinished();

                return;
            }
        }

        private void ReadFromCloud(CancellationToken cancellationToken)
        {
            // Kept in a field because Cancel and OnActionFinished read it; a null token means the
            // export cannot be cancelled.
            this._cancellationToken = cancellationToken;

            if (this._cancellationToken != null)
            {
                this._cancellationToken.ValueChanged += this.Cancel;
            }

            IsExporting = true;

            List<IExportDevice> selectedDevices = _viewModel.Devices.Where(x => x.Selected).ToList();
            ReportProgress(selectedDevices, ExportProcessState.Idle);

            // A cancel requested before the first device is started ends the export here.
            if (selectedDevices.Any(x => x.ExportState != ExportProcessState.Successful) &&
                (this._cancellationToken == null || !this._cancellationToken.IsCancellationRequested))
            {
                _devicesToProcess = selectedDevices.Where(x => x.ExportState != ExportProcessState.Successful).ToList();

                // Every device in the list is reset to NotRelevant and DeviceFailed is cleared
                // before the first one is started, so no result of the export is overwritten.
                foreach (IExportDevice device in this._devicesToProcess)
                {
                    device.DeviceFailed = false;
                    device.ExportState = ExportProcessState.NotRelevant;
                }

                this.ExportDeviceAndFeatureData();
            }
            else
            {
                OnActionFinished();
            }
        }

        private void ExportDeviceAndFeatureData()
        {
            // An empty queue does nothing here. ReadFromCloud and HandleResult call this only
            // after checking that at least one device remains.
            if (_devicesToProcess.Any())
            {
                _deviceUnderProcess = _devicesToProcess.First();
                this._serializedFeatureList = new List<SerializedFeatureItemData>();

                if (this._updateDeviceLabel != null)
                {
                    // The label shows the device as address - name - version with the count still
                    // to export; with devices A and B queued it shows 2 for A, then 1 for B once A
                    // is removed.
                    this._updateDeviceLabel(string.Format(
                        ExportFeatureHandlerStrings.LocalizedText6,
                        string.Format("{0} - {1} - {2}", _deviceUnderProcess.Device.Node.Address,
                            _deviceUnderProcess.Device.DisplayName, _deviceUnderProcess.Device.Version),
                        _devicesToProcess.Count));
                }

                // Subscribed before InitializeCommunication is called, so a completion raised
                // during that call is not missed.
                _deviceUnderProcess.Device.CommInitializationDone += this.InitializationDone;
                _deviceUnderProcess.Device.InitializeCommunication(ReadWriteStatus.NominalValueWritten);
            }
        }

        private void InitializationDone(object sender, StatusEventArgs e)
        {
            // Detached at once, so each InitializeCommunication leads to a single read pass.
            this._deviceUnderProcess.Device.CommInitializationDone -= this.InitializationDone;

            //NOTE - In order to easier be able to use the current features masterr things. Set features software versions and hardware versions here.
            //       Should actually be the responsibility of the device since the device currently has access to the features handler it SHOULD do this.
            //       But for now we do it here.

            DeviceLayer commDevice = DeviceLayer.GetInstance;
            // The device's node is selected on the shared DeviceLayer instance before the feature
            // handlers are created and read.
            commDevice.SetSelectedDevice(this._deviceUnderProcess.Device.Node);
            this._featuresToRead.Clear();
            IFeatureFactory factory = FeatureFactoryFactory.GetFeatureFactory(this._applicationProfile);            
            List<IFeatureInfo> deviceFeatures = factory.InitializeFeatures(this._deviceUnderProcess.Device.Features,
                this._deviceUnderProcess.Device);
            foreach (var feature in deviceFeatures)
            {
                // The EcoFactoryLink feature gets no handler of its own and is not read, though it
                // is still in the full feature list given to each handler.
                if(feature.Feature.FeatureId == Utility.FeatureSet.EcoFactoryLink.FeatureId)
                    continue;

                IMasterFeatureHandler masterFeatureHandler =
                    MasterFeatureHandlerFactory.CreateMasterFeatureHandler(
                        new List<IFeatureInfo> { feature }, deviceFeatures);

                // The factory may return null for a feature; such features are left out of the
                // read chain.
                if (masterFeatureHandler != null)
                {
                    this._featuresToRead.AddLast(masterFeatureHandler);
                }
            }

            IFeaturesHandlerInitializers init = new FeaturesHandlerInitializers();
            // View models and data handlers are set up for exactly the features that will be read,
            // before SetupHandler attaches any events.
            init.InitViewModelsAndDataHandlers(this._deviceUnderProcess.Device,
                this._featuresToRead.SelectMany(f => f.FeatureInfos).ToList(), this._cloudDbHandler);

            foreach (IMasterFeatureHandler masterFeatureHandler in this._featuresToRead)
            {
                foreach (IFeatureInfo featureInfo in masterFeatureHandler.FeatureInfos)
                {
                    SetupHandler(masterFeatureHandler, featureInfo); 
                }
            }

            // If the device has no readable features, it is done at once and the export goes on
            // with the next device.
            LinkedListNode<IMasterFeatureHandler> node = this._featuresToRead.First;

            if (node != null)
            {
                // Only the first handler is sent here; each later one is started from HandleResult
                // when the ActionDone of the one before it arrives.
                SendCommand(node);
            }
            else
            {
                this.HandleResult();
            }
        }

        private void SetupHandler(IMasterFeatureHandler masterFeatureHandler, IFeatureInfo featureInfo)
        {
            // Unsubscribing first keeps ActionDone attached once, since this runs for every
            // feature info and a handler may hold several.
            masterFeatureHandler.ActionDone -= this.ActionDone;
            masterFeatureHandler.ActionDone += this.ActionDone;
            masterFeatureHandler.SetDataHandlerFacadeEvents(featureInfo, null, null);
        }

        private void SendCommand(LinkedListNode<IMasterFeatureHandler> featureHandler)
        {
            this._currentFeatureHandler = featureHandler;

            // Starts a read of the handler's feature infos; the outcome arrives through
            // ActionDone, which leads to the next node being sent.
            featureHandler.Value.HandleFeatureInfos(ReadWriteStatus.Read, false, false);
        }

        private void HandleResult()
        {
            // This is the next handler in the chain. When it is
            // null, the current device is finished; so it is for a device with no readable features,
            // whose list was just cleared (no current handler, or one of the cleared list).
            LinkedListNode<IMasterFeatureHandler> nextFeatureHandler = this._currentFeatureHandler?.Next;

            if (nextFeatureHandler != null)
            {
                this.SendCommand(nextFeatureHandler);
            }
            else
            {
                // A device keeps Failed if any handler reported a failure, otherwise it becomes
                // Successful; its data is stored either way.
                if (this._deviceUnderProcess.ExportState != ExportProcessState.Failed)
                    this._deviceUnderProcess.ExportState = ExportProcessState.Successful;

                this._deviceUnderProcess.ExportData = this._serializedFeatureList;

                //NOTE - When the devices has been exported we disable it from further export as this is not supported.
                this._devicesToProcess.Remove(this._deviceUnderProcess);

                // With devices A and B queued, removing A leaves B, which is started next;
                // removing B empties the queue and ends the export.
                if (this._devicesToProcess.Any())
                {
                    this.ExportDeviceAndFeatureData();
                }
                else
                {
                    this.IsExporting = false;

                    OnActionFinished();
                }
            }
        }

        private void ActionDone(object sender, MasterFeatureHandlerResultEventArgs e)
        {
            // Results that arrive before any read was started are ignored.
            if (this._currentFeatureHandler == null)
                return;

            foreach (var featureInfo in this._currentFeatureHandler.Value.FeatureInfos)
            {
                // The data handler events are detached from the finished handler before
                // HandleResult may start the next one.
                this._currentFeatureHandler.Value.RemoveDataHandlerFacadeEvents(featureInfo, null, null);
            }

            // Results are judged by the handler that raised the event, which is cast without a
            // check.
            IMasterFeatureHandler masterFeatureHandler = (IMasterFeatureHandler)sender;

            if (e.ResultEventArgs.Any(r => r.Success != Success.SUCCESSFUL))
                foreach (var featureInfo in masterFeatureHandler.FeatureInfos)
                {
                    // A failed result fails the device unless the handler's feature is
                    // EcoFactoryLink; the data is still serialized below when a read failed.
                    if (featureInfo.ScriptHandler.FeatureId != Utility.FeatureSet.EcoFactoryLink.FeatureId)
                        this._deviceUnderProcess.ExportState = ExportProcessState.Failed;
                }

            foreach (IFeatureInfo featureInfo in masterFeatureHandler.FeatureInfos)
            {
                // Each feature model's serialized items are appended, in read order, to the
                // current device's list.
                this._serializedFeatureList.AddRange(featureInfo.ScriptHandler.Model.Serialize());
            }

            this.HandleResult();
        }

        private void ReportProgress(IEnumerable<IExportDevice> devices, ExportProcessState state)
        {
            foreach (IExportDevice device in devices)
            {
                device.ExportState = state;
            }
        }

        private void OnActionFinished()
        {
            // When the export is closing, listeners are not notified, but IsExporting is still
            // cleared. The cancel handler of this run is removed, so a later cancel does nothing.
            bool closing = this._exportIsClosing;

            IsExporting = false;

            if (this._cancellationToken != null)
            {
                this._cancellationToken.ValueChanged -= this.Cancel;
            }

            if (!closing)
            {
                // The event is copied to a local, so the null check and the call see the same
                // subscriber list.
                EventHandler handler = this.ActionFinished;
                handler?.Invoke(this, new EventArgs());
            }
        }

        #endregion

    }
}
