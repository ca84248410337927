/*
 * Exports the diagnostics readings of the selected devices one at a time on a background thread.
 * AddDevice marks a device supported and preselected only when it can show some kind of
 * diagnostics. Export queues every selected device that is not yet Saved in _devicesToProcess,
 * whose first entry is the device being read. That device's communication is started, its
 * CommInitializationDone creates a diagnostics data handler, and that handler's ReadDone turns the
 * readings into name, value and unit rows stored on the device. Each finished or failed device
 * leaves the queue and the next one starts; a cancellation token or an empty queue ends the run
 * through ReportFinished.
 */
using CommLayerInterface;
using DevLayer;
using DeviceLayerInterface;
using FeatureDiagnostics;
using FeatureGenerics;
using FeatureGenerics.ViewModel;
using FeaturesHandler.DataHandler.Diagnostics;
using FeatureMtpIndoor.MtpService.Diagnostics;
using Languages.Resources;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Utility;
using Utility.Types;
using CancellationToken = Utility.Types.CancellationToken;

namespace FeaturesHandler.Export.Diagnostics
{
    public class ExportDiagnosticsHandler : IExportHandler
    {
        private readonly IExportViewModel _viewModel;
        private readonly CommLayer.ICommunicationLayer _communicationLayer;
        private readonly ApplicationProfile _applicationProfile;
        /// <summary>
        /// Work queue of devices still to read, and also the lock that guards it; its first entry
        /// is the device whose export is in progress, removed when that device finishes or fails.
        /// </summary>
        private readonly List<IExportDevice> _devicesToProcess;
        /// <summary>
        /// Pairs the device being read with its data handler, so OnDiagnosticsReadDone and the
        /// cancel handler can find the handler to detach and the device to update.
        /// </summary>
        private KeyValuePair<IExportDevice, IDiagnosticsDataHandler> _currentDiagnosticsInfo;
        private UpdateDeviceLabelDelegate _updateDeviceLabel;
        private Thread _exportThread;
        /// <summary>
        /// Set by ExportClosing; once true, ReportFinished no longer raises ActionFinished, but the
        /// run itself is not stopped.
        /// </summary>
        private bool _exportIsClosing;
        private CancellationToken _cancellationToken;
        /// <summary>
        /// Rows of the device being read; a new list is made for each device, which then keeps it
        /// as its ExportData.
        /// </summary>
        private List<SerializedFeatureItemData> _serializedFeatureList;

        public event EventHandler ActionFinished;

        public bool IsExporting { get; set; }
        public int ActionExecutionTryCount { get; set; }

        public ExportDiagnosticsHandler(IExportViewModel model, CommLayer.ICommunicationLayer communicationLayer, ApplicationProfile profile)
        {
            _viewModel = model;
            _communicationLayer = communicationLayer;
            _applicationProfile = profile;
            _devicesToProcess = new List<IExportDevice>();
        }

        /// <summary>
        /// Wraps the device for the export list. It becomes Supported and Selected only when it is
        /// not in update mode and has LED diagnostics subsets, LED diagnostics or legacy
        /// diagnostics; otherwise it is NotSupported and its selection is not touched here.
        /// </summary>
        public void AddDevice(IDevice device)
        {
            var deviceCollectionModel = new ExportDevice(device);
            if (!deviceCollectionModel.IsInUpdateMode &&
                (TabbedFeatureFactory.GetLedDiagnosticsSubsets(device).Any() ||
                 TabbedFeatureFactory.HasLedDiagnostics(device) ||
                 TabbedFeatureFactory.HasLegacyDiagnostics(device)))
            {
                deviceCollectionModel.SupportedState =
                    ExportSupportedState.Supported;
                deviceCollectionModel.Selected = true;
            }
            else
            {
                deviceCollectionModel.SupportedState = ExportSupportedState.NotSupported;
            }
            _viewModel.AddSelectedDevice(deviceCollectionModel);
        }

        public void ClearDevices()
        {
            _viewModel.ClearSelectedDevices();
        }

        /// <summary>
        /// Runs the export on a new named thread so the caller is not blocked; progress comes back
        /// through the device states, the label delegate and ActionFinished.
        /// </summary>
        public void Export(UpdateDeviceLabelDelegate updateDeviceLabel, CancellationToken cancellationToken = null)
        {
            _exportThread = new Thread(() => ExportBase(cancellationToken))
            {
                Name = "Export diagnostics --thread"
            };
            // The delegate is stored before Start, so the thread already sees it when it labels
            // the first device.
            _updateDeviceLabel = updateDeviceLabel;
            _exportThread.Start();
        }

        public void ExportClosing()
        {
            _exportIsClosing = true;
        }

        /// <summary>
        /// Handler for the token's ValueChanged. It acts only when cancellation is requested and
        /// devices are still queued: it detaches the pending CommInitializationDone and ReadDone
        /// handlers and marks every selected unsaved device Failed. ReportFinished runs after the
        /// lock is released.
        /// </summary>
        private void OnCancellationRequested(object sender, EventArgs e)
        {
            bool reportFinished = false;

            if (_cancellationToken.IsCancellationRequested)
            {
                lock (_devicesToProcess)
                {
                    if (_devicesToProcess.Any())
                    {
                        // Only the head has this handler attached, because devices are started one
                        // at a time.
                        _devicesToProcess.First().Device.CommInitializationDone -= ReadDiagnosticsConfigAndData;
                        var filteredList =
                           _viewModel.Devices.Where(x => x.Selected).ToList();
                        // The queue is rebuilt from the selection, so devices already removed as
                        // Failed are marked again too, while Saved ones keep their state.
                        MoveDevicesWithExportableState(filteredList, _devicesToProcess);
                        foreach (var device in _devicesToProcess)
                        {
                            device.DeviceFailed = true;
                            device.ExportState = ExportProcessState.Failed;
                        }
                        if (_currentDiagnosticsInfo.Value != null)
                        {
                            _currentDiagnosticsInfo.Value.ReadDone -= OnDiagnosticsReadDone;
                        }
                        reportFinished = true;
                    }
                }
            }
            if (reportFinished)
            {
                ReportFinished();
            }
        }

        /// <summary>
        /// Thread body. It queues the work and starts the first device, then returns; the rest of
        /// the run is driven by the device and data handler events.
        /// </summary>
        private void ExportBase(CancellationToken cancellationToken)
        {
            _cancellationToken = cancellationToken;
            if (_cancellationToken != null)
            {
                // Subscribed before any device starts, so a cancel during the first read is seen.
                _cancellationToken.ValueChanged += OnCancellationRequested;
            }
            // Cleared so that a cancel before the first read does not touch a handler left from an
            // earlier run.
            _currentDiagnosticsInfo = default(KeyValuePair<IExportDevice, IDiagnosticsDataHandler>);
            IsExporting = true;
            var filteredList =
                _viewModel.Devices.Where(x => x.Selected).ToList();
            // Saved devices keep their state, so a run again skips them.
            ReportProgress(filteredList.Where(x => x.ExportState != ExportProcessState.Saved), ExportProcessState.Queued);
            // Nothing is queued when every selected device is already Saved, or when cancellation
            // was requested before starting; the export then ends at once.
            if (!filteredList.Any(x => x.ExportState != ExportProcessState.Saved) ||
                CancellationToken_IsCancellationRequested(cancellationToken))
            {
                ReportFinished();
                return;
            }

            lock (_devicesToProcess)
            {
                // The queue is filled and the first device started while the lock is held, so a
                // CommInitializationDone handler on another thread waits at the lock until the
                // states below are reset.
                MoveDevicesWithExportableState(filteredList, _devicesToProcess);
                InitializeCommsAndReadDevice();
                // Queued devices show NotStarted with the failure flag cleared until their own
                // read ends.
                foreach (var device in _devicesToProcess)
                {
                    device.DeviceFailed = false;
                    device.ExportState = ExportProcessState.NotStarted;
                }
            }
        }
                
        /// <summary>
        /// Replaces the destination contents with the source devices that are not Saved, keeping
        /// their order; an empty source leaves the destination empty.
        /// </summary>
        private void MoveDevicesWithExportableState(List<IExportDevice> sourceListWithExportDevices, List<IExportDevice> destinationListWithExportDevices)
        {
            destinationListWithExportDevices.Clear();
            destinationListWithExportDevices.AddRange(sourceListWithExportDevices
                .Where(x => x.ExportState != ExportProcessState.Saved).ToList());
        }

        /// <summary>
        /// A null token counts as never cancelled.
        /// </summary>
        private bool CancellationToken_IsCancellationRequested(CancellationToken cancellationToken)
        {
            return cancellationToken != null ? cancellationToken.IsCancellationRequested : false;
        }
        
        /// <summary>
        /// Starts the head of the queue: it makes that device's row list, updates the label and
        /// begins communication. With an empty queue it does nothing.
        /// </summary>
        private void InitializeCommsAndReadDevice()
        {
            var device = GetFirstDeviceWithExportableState();
            if (device == null)
            {
                return;
            }
            _serializedFeatureList = new List<SerializedFeatureItemData>();
            if (_updateDeviceLabel != null)
            {
                int deviceCount;
                lock (_devicesToProcess)
                {
                    deviceCount = _devicesToProcess.Count;
                }
                // The label names the device as DI with its node address, display name and
                // version, plus the count still queued including this one; three queued devices
                // give a count of 3.
                _updateDeviceLabel.Invoke(String.Format(ExportDiagnosticsHandlerStrings.LocalizedString,
                    string.Format("DI {0}, {1} v{2}", device.Device.Node.Address, device.Device.DisplayName, device.Device.Version), deviceCount));
            }
            // Attached before initialization starts, so a completion raised during
            // InitializeCommunication is not missed.
            device.Device.CommInitializationDone += ReadDiagnosticsConfigAndData;
            device.Device.InitializeCommunication(ReadWriteStatus.Read);

        }

        private IExportDevice GetFirstDeviceWithExportableState()
        {
            lock (_devicesToProcess)
            {
                return _devicesToProcess.Any() ?
                       _devicesToProcess.First()
                       : null;
            }
        }

        /// <summary>
        /// Runs once the head device's communication is up. Sender and arguments are not used; the
        /// device is taken again from the queue head.
        /// </summary>
        private void ReadDiagnosticsConfigAndData(object sender, StatusEventArgs e)
        {
            var device = GetFirstDeviceWithExportableState();
            if(device == null)
            {
                return;
            }
            // Detached at once, so a repeated CommInitializationDone does not start a second read.
            device.Device.CommInitializationDone -= ReadDiagnosticsConfigAndData;
            var deviceLayer = DeviceLayer.GetInstance;
            // The data handler is built from the device layer's selected device, so the selection
            // has to be set first.
            deviceLayer.SetSelectedDevice(device.Device.Node);
            var dataHandler = TabbedFeatureFactory.GetDiagnosticsDataHandler(deviceLayer, _communicationLayer, _applicationProfile, _cancellationToken);
            // With no data handler the device fails, and the export goes on with the next one.
            if(dataHandler == null)
            {
                device.ExportState = ExportProcessState.Failed;
                // Its ExportData is the fresh, still empty row list made for it.
                device.ExportData = _serializedFeatureList;
                lock (_devicesToProcess) { _devicesToProcess.Remove(device); }
                if (GetFirstDeviceWithExportableState() != null) InitializeCommsAndReadDevice(); else ReportFinished();
                return;
            }
            // Set before the read starts, because a read can end (ReadDone) inside ReadConfiguration.
            _currentDiagnosticsInfo = new KeyValuePair<IExportDevice, IDiagnosticsDataHandler>(device, dataHandler);
            dataHandler.ReadDone += OnDiagnosticsReadDone;
            dataHandler.ReadConfiguration();
        }
        
        /// <summary>
        /// Runs when the data handler finishes reading. It removes the current device from the
        /// queue, on success marks it Saved and turns the view model's readings into rows, then
        /// starts the next device or, with the queue empty, ends the run.
        /// </summary>
        private void OnDiagnosticsReadDone(object sender, ResultEventArgs e)
        {
            _currentDiagnosticsInfo.Value.ReadDone -= OnDiagnosticsReadDone;
            var device = _currentDiagnosticsInfo.Key;
            lock (_devicesToProcess)
            {
                _devicesToProcess.Remove(device);
            }
            var dataHandler = (IDiagnosticsDataHandler)sender;
            bool result = false;
            if (e.Success == Success.SUCCESSFUL)
            {
                device.ExportState = ExportProcessState.Saved;
                // The first row holds the diagnostics script version.
                _serializedFeatureList.Add(new SerializedFeatureItemData(MultiOneDiagnosticsStrings.DiagnosticsVersion, dataHandler.ScriptVersion.ToString(CultureInfo.CurrentCulture), "")); 

                // When Values is null, only the version row is exported.
                if (_currentDiagnosticsInfo.Value.DiagnosticsViewModel.Values != null)
                {
                    foreach (TimeDiagnosticsValue value in _currentDiagnosticsInfo.Value.DiagnosticsViewModel.TimeDiagnosticsValues)
                    {
                        string userInterfaceReading;
                        if (value.DriverValue.HasValue == false)
                        {
                            userInterfaceReading = MultiOneDiagnosticsStrings.Unavailable;
                        }
                        else
                        {
                            // Seconds are shown as whole hours and remaining minutes, with seconds
                            // dropped: 90061 s is 1 day 1 h 1 min 1 s, so TotalHours truncates to
                            // 25 and Minutes is 1.
                            var time = TimeSpan.FromSeconds(value.DriverValue.Value);
                            userInterfaceReading = string.Format(MultiOneDiagnosticsStrings.TimeRepresentation, (int)time.TotalHours, time.Minutes);
                        }
                        _serializedFeatureList.Add(new SerializedFeatureItemData(value.DisplayName, userInterfaceReading, value.DisplayUnit));
                    }

                    foreach (SingleDiagnosticsValue value in _currentDiagnosticsInfo.Value.DiagnosticsViewModel.SingleDiagnosticsValues)
                    {
                        // Plain values use the invariant culture, so their number format does not
                        // follow the user's locale.
                        string userInterfaceReading
                            = !value.DriverValue.HasValue
                                ? MultiOneDiagnosticsStrings.Unavailable
                                : value.DriverValue.Value.ToString(CultureInfo.InvariantCulture);
                        _serializedFeatureList.Add(new SerializedFeatureItemData(value.DisplayName, userInterfaceReading, value.DisplayUnit));
                    }

                    foreach (BitDiagnosticsValue value in _currentDiagnosticsInfo.Value.DiagnosticsViewModel.BitDiagnosticsValues)
                    {
                        // Bit rows get a Bit prefix and no unit.
                        string name = string.Format("Bit {0}", value.DisplayName);
                        string interfaceReading = value.DriverValue.ToString();
                        _serializedFeatureList.Add(new SerializedFeatureItemData(name, interfaceReading, ""));
                    }
                }
            }
            else
            {
                // A failed read leaves the device with an empty row list as its ExportData.
                device.ExportState = ExportProcessState.Failed;
            }

            device.ExportData = _serializedFeatureList;

            lock (_devicesToProcess)
            {
                result = _devicesToProcess.Any();
            }

            if (result)
            {
                // The next device is started from this handler, so reads are chained one after
                // another.
                InitializeCommsAndReadDevice();
                return;
            }
            IsExporting = false;
            ReportFinished();
        }

        /// <summary>
        /// Sets the same export state on each given device.
        /// </summary>
        private void ReportProgress(IEnumerable<IExportDevice> devices, ExportProcessState state)
        {
            foreach (var device in devices)
            {
                device.ExportState = state;
            }
        }

        /// <summary>
        /// Ends the run: it clears IsExporting, detaches the cancel handler and raises
        /// ActionFinished unless ExportClosing was called. It is reached after the last device, on
        /// an empty start, after a cancel, or when the last device gets no data handler.
        /// </summary>
        private void ReportFinished()
        {
            IsExporting = false;
            // The cancel handler of this run is removed, so a later cancel does nothing.
            if (_cancellationToken != null)
            {
                _cancellationToken.ValueChanged -= OnCancellationRequested;
            }
            if (_exportIsClosing == false && ActionFinished != null)
            {
                ActionFinished(this, new EventArgs());
            }
        }
    }
}
