/*
 * Checks the export of feature settings and of diagnostics, both as the host runs it and step by
 * step. ExportToTheEnd starts a handler's export thread and waits for it through the private
 * _exportThread field. It then lets the test act before answering the queued requests on the test
 * thread, while _finished counts ActionFinished across threads. For reads behind the licence,
 * Field and Call set private state and invoke private steps of the export handlers, so the
 * handlers can be built with TestPrivileges. Those results are written to XML and Excel and read
 * back. Each test clears the device list, the selected device and the temporary folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml;
using ClosedXML.Excel;
using CommLayer;
using DevLayer;
using FeatureGenerics.ViewModel;
using FeaturesHandler.DataHandler.Diagnostics;
using FeaturesHandler.Export;
using FeaturesHandler.Export.Diagnostics;
using FeaturesHandler.Export.Feature;
using FeaturesHandler.Export.FileHandler;
using FeaturesHandler.MasterFeatureHandler;
using NetworkLayout;
using Utility;
using Xunit;
using CancellationToken = Utility.Types.CancellationToken;

namespace FeaturesHandler.Tests
{
    /// <summary>
    /// The export of feature settings and of diagnostics. Through the real licence
    /// both handlers run from Export; behind it the test builds the handlers with its own privileges
    /// the way the export handlers join them and lets the export handler read them.
    /// </summary>
    public class ExportTests : IDisposable
    {
        private static readonly CommunicationManager Comm = CommunicationManager.Instance;
        /// <summary>
        /// A unique folder per test instance; Dispose deletes it with everything in it.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "p67-export-" + Guid.NewGuid().ToString("N"));
        private readonly ExportViewModel _viewModel = new ExportViewModel();
        /// <summary>
        /// Incremented from the export thread through Interlocked, and asserted only after that
        /// thread has been joined.
        /// </summary>
        private int _finished;

        public ExportTests()
        {
            Comm.Clear();
            DeviceLayer.GetInstance.PhysicalDevices.Clear();
        }

        public void Dispose()
        {
            DeviceLayer.GetInstance.PhysicalDevices.Clear();
            DeviceLayer.GetInstance.SelectedDevice = null;
            if (Directory.Exists(_folder)) Directory.Delete(_folder, true);
        }

        private class ExportViewModel : IExportViewModel
        {
            private readonly List<IExportDevice> _devices = new List<IExportDevice>();
            /// <summary>What the host does while the selection is read (it may cancel then).</summary>
            public Action Reading;
            /// <summary>
            /// Every read of Devices calls Reading first, so a host action runs at the moment the
            /// export thread reads the selection. The test's own reads of Devices call it too.
            /// </summary>
            public IEnumerable<IExportDevice> Devices { get { Reading?.Invoke(); return _devices; } }
            public void AddSelectedDevice(IExportDevice device) => _devices.Add(device);
            public void ClearSelectedDevices() => _devices.Clear();
        }

        private static StandInDevice Device(int address, params IFeatureSettings[] features)
        {
            var device = new StandInDevice(new NetworkNode(address), features) { DisplayName = "Driver" + address, Version = "1.0" };
            // Only devices on the device layer can be selected; a device not added here gets no
            // data handler.
            DeviceLayer.GetInstance.PhysicalDevices.Add(device);
            return device;
        }

        /// <summary>
        /// Runs an export as the host does: its thread starts it, the devices answer from the queue
        /// (processed once the thread has ended, or after the host's act between the two).
        /// </summary>
        private void ExportToTheEnd(IExportHandler handler, UpdateDeviceLabelDelegate label = null, CancellationToken token = null, Action meanwhile = null)
        {
            handler.ActionFinished += (s, e) => Interlocked.Increment(ref _finished);
            handler.Export(label, token);
            // Export returns while its work still runs. The thread is taken from a private field
            // so the test can wait for it, and the 10-second Join limit turns a hang into a
            // failure.
            var thread = (Thread)handler.GetType().GetField("_exportThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(handler);
            Assert.True(thread.Join(10000));
            // Runs after the thread has ended but before any queued request is answered. A cancel
            // here therefore reaches the first device while its communication waits in the queue.
            meanwhile?.Invoke();
            // All device answers, and the events they cause, are raised here on the test thread.
            Comm.ProcessQueue();
        }

        private static object Field(object owner, string name, object value = null)
        {
            FieldInfo field = owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
            // With a null value this is only a getter; the current value is always returned, so a
            // set can be checked at once.
            if (value != null) field.SetValue(owner, value);
            return field.GetValue(owner);
        }

        private static void Call(object owner, string name, params object[] arguments)
        {
            // Finds private instance methods only; an exception thrown inside comes back wrapped
            // in a TargetInvocationException.
            owner.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(owner, arguments);
        }

        [Fact]
        public void FeatureExportThroughTheLicenceGoesThroughEachDeviceAndEndsWithOneActionFinished()
        {
            var handler = new ExportFeatureHandler(_viewModel, default(ApplicationProfile), null);
            // Two devices, at 6721 and 6731, each with one line switch feature.
            foreach (int address in new[] { 6721, 6731 }) handler.AddDevice(Device(address, new FeatureSettings(FeatureSet.LineSwitch.FeatureId, 1, null)));
            var labels = new List<string>();

            ExportToTheEnd(handler, labels.Add);

            // The licence shows no feature, so each device has nothing it may read and none fails.
            Assert.Equal(2, labels.Count);
            Assert.All(_viewModel.Devices, d => Assert.Equal(ExportProcessState.Successful, d.ExportState));
            Assert.Equal(1, _finished);
            // Once the queue is drained, the handler no longer reports an export in progress.
            Assert.False(handler.IsExporting);
        }

        [Fact]
        public void ACancelBeforeTheFirstDeviceIsStartedEndsTheFeatureExportOnce()
        {
            var handler = new ExportFeatureHandler(_viewModel, default(ApplicationProfile), null);
            handler.AddDevice(Device(6732));
            var token = new CancellationToken();
            var labels = new List<string>();
            Exception thrown = null;
            // The host cancels while the export thread reads the selection.
            _viewModel.Reading = () => { try { token.IsCancellationRequested = true; } catch (Exception e) { thrown = e; } };

            ExportToTheEnd(handler, labels.Add, token);

            // Setting the cancel from inside the selection read must not throw. No label is
            // updated, since no device was started.
            Assert.Null(thrown);
            Assert.Empty(labels);
            Assert.Equal(1, _finished);
            Assert.False(handler.IsExporting);
        }

        [Fact]
        public void DiagnosticsExportThroughTheLicenceFailsEachDeviceAndEndsWithOneActionFinished()
        {
            var handler = new ExportDiagnosticsHandler(_viewModel, Comm, default(ApplicationProfile));
            // Not on the device layer, so it can't be selected and gets no data handler: the export
            // goes on with the next device, whose read the licence refuses.
            handler.AddDevice(new StandInDevice(new NetworkNode(6727)));
            handler.AddDevice(Device(6722));
            var labels = new List<string>();

            ExportToTheEnd(handler, labels.Add);

            Assert.Equal(2, labels.Count);
            Assert.All(_viewModel.Devices, d => Assert.Equal(ExportProcessState.Failed, d.ExportState));
            // The refused read leaves the second device with an empty data list, whereas a device
            // the export never reached keeps null (see the cancel test).
            Assert.Empty(_viewModel.Devices.Last().ExportData);
            Assert.Equal(1, _finished);
            Assert.False(handler.IsExporting);
        }

        [Fact]
        public void ASecondDiagnosticsExportLeavesTheSavedDevicesAsTheyAre()
        {
            var handler = new ExportDiagnosticsHandler(_viewModel, Comm, default(ApplicationProfile));
            foreach (int address in new[] { 6728, 6729 }) handler.AddDevice(Device(address));
            // The earlier run saved the first device.
            IExportDevice saved = _viewModel.Devices.First();
            saved.ExportState = ExportProcessState.Saved;
            var data = new List<SerializedFeatureItemData>();
            saved.ExportData = data;
            var labels = new List<string>();

            ExportToTheEnd(handler, labels.Add);

            // Only the second device is processed and labelled. The saved one keeps its state and
            // the very same list instance.
            Assert.Single(labels);
            Assert.Equal(ExportProcessState.Saved, saved.ExportState);
            Assert.Same(data, saved.ExportData);
            Assert.Equal(ExportProcessState.Failed, _viewModel.Devices.Last().ExportState);
            Assert.Equal(1, _finished);
        }

        [Fact]
        public void CancelEndsTheExportAndStopsTheRemainingDevices()
        {
            var handler = new ExportDiagnosticsHandler(_viewModel, Comm, default(ApplicationProfile));
            foreach (int address in new[] { 6723, 6724, 6725 }) handler.AddDevice(Device(address));
            var token = new CancellationToken();
            var labels = new List<string>();

            // The host cancels while the first device's communication is being set up.
            ExportToTheEnd(handler, labels.Add, token, () => token.IsCancellationRequested = true);

            // Only the first device got a label. The other two are marked Failed without being
            // started, so the last one's export data stays null.
            Assert.Single(labels);
            Assert.All(_viewModel.Devices, d => Assert.Equal(ExportProcessState.Failed, d.ExportState));
            Assert.Null(_viewModel.Devices.Last().ExportData);
            Assert.Equal(1, _finished);
            Assert.False(handler.IsExporting);
            // The cancel handler went with the export: a later cancel changes nothing.
            token.IsCancellationRequested = false;
            token.IsCancellationRequested = true;
            Assert.Equal(1, _finished);
        }

        [Fact]
        public void AnExportWithNoSelectedDeviceEndsAtOnce()
        {
            StandInDevice device = Device(6726);
            // The device has diagnostics content but is never selected in the view model, so
            // neither export reads anything.
            device.DiagnosticsFileContent = "no diagnostics feature";
            var diagnostics = new ExportDiagnosticsHandler(_viewModel, Comm, default(ApplicationProfile));
            diagnostics.AddDevice(device);
            // A separate view model with no devices at all.
            var features = new ExportFeatureHandler(new ExportViewModel(), default(ApplicationProfile), null);

            ExportToTheEnd(diagnostics);
            ExportToTheEnd(features);

            Assert.False(_viewModel.Devices.Single().Selected);
            // Each of the two handlers still raises ActionFinished exactly once.
            Assert.Equal(2, _finished);
            Assert.False(diagnostics.IsExporting || features.IsExporting);
        }

        [Fact]
        public void FeatureSettingsOfADeviceAreWrittenToXmlAndExcel()
        {
            StandInDevice device = Device(6771, new FeatureSettings(FeatureSet.LineSwitch.FeatureId, 1, null));
            // Bytes 1 and 41 at offset 0 of bank 0xC904; the 41 is what both files show for the
            // high voltage level.
            Comm.SetBytes(device.Node.Address.Value, 0xC904, 0, 1, 41);
            List<SerializedFeatureItemData> data = ReadFeatureSettings(device);
            string xmlFile = Path.Combine(_folder, "settings.xml");
            string excelFile = Path.Combine(_folder, "settings.xlsx");
            SerializedFeatureItemDataExporterFactory.CreateExporter(FileFormat.Xml).Export(data, xmlFile);
            SerializedFeatureItemDataExporterFactory.CreateExporter(FileFormat.Excel).Export(data, excelFile);

            // Parameter names are readable texts ("High voltage level"): the XML names encode them.
            string level = new FeatureLineSwitch.LineSwitchViewModelData(1).HighVoltageLevel.Name;
            var xml = new XmlDocument();
            xml.Load(xmlFile);
            // The path allows one element of any name between the root and the parameter.
            // EncodeLocalName turns the spaces of the readable name into XML-safe escapes,
            // matching the element names the exporter wrote.
            Assert.Equal("41", xml.SelectSingleNode("/SerializedFeature/*/" + XmlConvert.EncodeLocalName(level)).InnerText);
            Assert.Equal("41", Cell(excelFile, level));
        }

        /// <summary>
        /// Builds the device's handlers as ExportFeatureHandler does, behind the licence (the
        /// factory's feature group with the test's privileges), and lets the export handler read
        /// them: its own ActionDone collects the serialised models.
        /// </summary>
        private List<SerializedFeatureItemData> ReadFeatureSettings(StandInDevice device)
        {
            // One info per feature of the line switch group, carrying the test's privileges
            // instead of the licence's.
            List<IFeatureInfo> infos = TestDevice.BuildInfos(device, new TestPrivileges(), FeatureSet.LineSwitch);
            // One master handler per info, each also given the whole info list.
            List<IMasterFeatureHandler> handlers = infos.Select(i => MasterFeatureHandlerFactory.CreateMasterFeatureHandler(new List<IFeatureInfo> { i }, infos)).ToList();

            var handler = new ExportFeatureHandler(_viewModel, default(ApplicationProfile), null);
            var exportDevice = new ExportDevice(device);
            // These private fields take the state that Export would have set up for a single
            // device before its first read.
            Field(handler, "_deviceUnderProcess", exportDevice);
            Field(handler, "_devicesToProcess", new List<IExportDevice> { exportDevice });
            Field(handler, "_serializedFeatureList", new List<SerializedFeatureItemData>());
            // The handler's own read queue is fetched, not replaced, and filled in the order of
            // the handlers.
            var toRead = (LinkedList<IMasterFeatureHandler>)Field(handler, "_featuresToRead");
            foreach (IMasterFeatureHandler master in handlers)
            {
                toRead.AddLast(master);
                // Each info is hooked up by the export handler's own private step, so the handler
                // can collect the serialised models.
                foreach (IFeatureInfo info in master.FeatureInfos) Call(handler, "SetupHandler", master, info);
            }
            handler.ActionFinished += (s, e) => _finished++;
            // Starts reading at the first node of the queue; the answers come only with
            // ProcessQueue.
            Call(handler, "SendCommand", toRead.First);
            Comm.ProcessQueue();

            // A feature settings read that completes ends Successful, whereas a diagnostics read
            // ends Saved (see below).
            Assert.Equal(ExportProcessState.Successful, exportDevice.ExportState);
            return exportDevice.ExportData;
        }

        [Fact]
        public void DiagnosticsValuesAreWrittenToXmlAndExcelWithTheTopLevelValues()
        {
            StandInDevice device = Device(6740, new FeatureSettings(FeatureSet.DiagnosticsLed.FeatureId, 2, null));
            device.DiagnosticsFileContent = "led";
            // 27 h 41 min 5 s, 513 starts, -5 degrees, overheat bit set.
            Comm.SetBytes(6740, 0xC811, 0x04, 0x00, 0x01, 0x85, 0x51, 0x02, 0x01, 0xFB, 0x01);
            var exportDevice = new ExportDevice(device);

            ReadDiagnostics(exportDevice, BehindTheLicence(device));

            Assert.Equal(ExportProcessState.Saved, exportDevice.ExportState);
            // Given without an extension; the load below shows that the XML exporter appends .xml.
            string xmlFile = Path.Combine(_folder, "diagnostics");
            string excelFile = Path.Combine(_folder, "diagnostics.xlsx");
            SerializedFeatureItemDataExporterFactory.CreateExporter(FileFormat.Xml).Export(exportDevice.ExportData, xmlFile);
            SerializedFeatureItemDataExporterFactory.CreateExporter(FileFormat.Excel).Export(exportDevice.ExportData, excelFile);

            var xml = new XmlDocument();
            xml.Load(xmlFile + ".xml");
            // Diagnostics values sit directly under the root, not one element deeper as the
            // feature settings do.
            string Value(string name) => xml.SelectSingleNode("/SerializedFeature/" + XmlConvert.EncodeLocalName(name)).InnerText;
            Assert.Equal("2", Value(Languages.Resources.MultiOneDiagnosticsStrings.DiagnosticsVersion));
            // Only hours and minutes are formatted: 99665 s gives 27 h and 41 min, and the 5
            // seconds are dropped.
            Assert.Equal(string.Format(Languages.Resources.MultiOneDiagnosticsStrings.TimeRepresentation, 27, 41), Value("OperatingTime"));
            Assert.Equal("513", Value("StartCounter"));
            Assert.Equal("-5", Value("Temperature"));
            Assert.Equal("True", Value("Bit Overheat"));
            Assert.Equal("513", Cell(excelFile, "StartCounter"));
            Assert.Equal("True", Cell(excelFile, "Bit Overheat"));
        }

        /// <summary>TabbedFeatureFactory's own join of the LED diagnostics, with the test's privileges.</summary>
        private static IDiagnosticsDataHandler BehindTheLicence(StandInDevice device)
        {
            // The private static method is picked by its exact list of five parameter types.
            MethodInfo join = typeof(TabbedFeatureFactory).GetMethod("GetDiagnosticsMasterFeatureHandler", BindingFlags.NonPublic | BindingFlags.Static, null,
                new[] { typeof(ApplicationProfile), typeof(CancellationToken), typeof(DeviceLayerInterface.IDevice), typeof(FeaturePrivileges), typeof(IFeatures) }, null);
            // Called with a null cancellation token and the test's privileges in place of the
            // licence's.
            var master = (IMasterFeatureHandler)join.Invoke(null, new object[] { default(ApplicationProfile), null, device, new TestPrivileges(), FeatureSet.DiagnosticsLed });
            return new DiagnosticsMasterFeatureHandlerWrapper(master);
        }

        /// <summary>Lets ExportDiagnosticsHandler take the read of a handler built behind the licence.</summary>
        private void ReadDiagnostics(IExportDevice exportDevice, IDiagnosticsDataHandler dataHandler)
        {
            var handler = new ExportDiagnosticsHandler(_viewModel, Comm, default(ApplicationProfile));
            ((List<IExportDevice>)Field(handler, "_devicesToProcess")).Add(exportDevice);
            Field(handler, "_serializedFeatureList", new List<SerializedFeatureItemData>());
            // Marks this device and its data handler as the diagnostics read in progress.
            Field(handler, "_currentDiagnosticsInfo", new KeyValuePair<IExportDevice, IDiagnosticsDataHandler>(exportDevice, dataHandler));
            // Stands in for the handler's own subscription, forwarding the end of the read to its
            // private handler.
            dataHandler.ReadDone += (s, e) => Call(handler, "OnDiagnosticsReadDone", s, e);
            handler.ActionFinished += (s, e) => _finished++;
            dataHandler.ReadConfiguration();
            Comm.ProcessQueue();
            // A single ActionFinished shows the handler ended the export after this one device.
            Assert.Equal(1, _finished);
        }

        /// <summary>The first filled cell of the column with this header.</summary>
        private static string Cell(string file, string header)
        {
            using (var workbook = new XLWorkbook(file))
            {
                IXLWorksheet sheet = workbook.Worksheet(1);
                // Single throws when the header is missing from row 1 or appears there more than
                // once.
                IXLCell head = sheet.Row(1).CellsUsed().Single(c => c.GetString() == header);
                // Skip(1) passes over the header cell itself, so the first used cell below it is
                // returned.
                return sheet.Column(head.Address.ColumnNumber).CellsUsed().Skip(1).First().GetString();
            }
        }
    }
}
