/*
 * Drives the feature activities (bulk read, write, write and verify, verify, write flags and
 * features to write) against device memory held in CommunicationManager.Instance, then checks exit
 * codes, step names and the bytes left in each feature's bank. Each test seeds bank bytes with
 * SetBytes, builds one master feature handler per feature through TestDevice.BuildInfos and
 * MasterFeatureHandlerFactory, and wraps them in a WorkflowContent keyed by device. Run then
 * starts the activity and drains the queue, so every activity finishes inside the test. The
 * singleton is shared state: it is cleared before and after each test, and the xUnit collection
 * keeps these tests from running in parallel with other classes that use it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ActivitiesInterface;
using CommLayer;
using CommLayer.InterfaceProxy;
using DevLayer;
using DeviceLayerInterface;
using FeatureAlo;
using FeatureAloMin;
using FeatureAoc;
using FeatureGenerics;
using FeatureGenerics.FileHandler;
using FeatureMinDimLevel1To10V;
using FeaturesHandler.Activity;
using FeaturesHandler.DataHandler;
using FeaturesHandler.FeatureFactories;
using FeaturesHandler.MasterFeatureHandler;
using NetworkLayout;
using Utility;
using Xunit;

namespace FeaturesHandler.Tests
{
    /// <summary>
    /// Bulk read, write, verify, write flags, handlers to write and the master feature
    /// handlers, run through the activity engine on the communication stand-in. The feature infos
    /// are built behind the licence with the test's own privileges.
    /// </summary>
    [Collection("CommunicationStandIn")]
    public class ReadWriteTests : IDisposable
    {
        // The banks of the stand-in plugins (byte 0: enabled, then the values; see stubs/Plugins).
        private const ushort AloBank = 0xC911;
        private const ushort AloMinBank = 0xC912;
        private const ushort MinDimBank = 0xC913;
        /// <summary>
        /// AOC values sit from offset 1 as two big-endian bytes: 500 is written as 0x01, 0xF4.
        /// </summary>
        private const ushort AocBank = 0xC920;

        /// <summary>
        /// One instance for every test in the collection, so memory, missing nodes and event
        /// handlers outlive a test unless they are cleared.
        /// </summary>
        private readonly CommunicationManager _comm = CommunicationManager.Instance;
        /// <summary>
        /// Kept in a field so Dispose can unhook it; left attached, it would keep rewriting bytes
        /// in later tests.
        /// </summary>
        private EventHandler<MemoryWrittenEventArgs> _deviceBehaviour;

        public ReadWriteTests()
        {
            // xUnit builds a new class instance per test, so each test starts from cleared memory.
            _comm.Clear();
        }

        public void Dispose()
        {
            // Unhooked before the clear so the handler cannot react to anything the clear
            // triggers.
            if (_deviceBehaviour != null) _comm.MemoryWritten -= _deviceBehaviour;
            _comm.Clear();
        }

        [Fact]
        public void BulkReadFillsTheViewModelsFromTheDeviceAndEndsSuccess()
        {
            StandInDevice device = TestDevice.Create(11, FeatureSet.Alo, FeatureSet.AloMin, FeatureSet.MinDimLevelOneToTenVolt);
            _comm.SetBytes(11, AloBank, 0, 1, 60);
            _comm.SetBytes(11, AloMinBank, 0, 1, 20);
            // Enabled byte 1, light level 15, then a third byte 1 that the view model reads as
            // EnabledDimToOff true.
            _comm.SetBytes(11, MinDimBank, 0, 1, 15, 1);
            WorkflowContent content = Content(device, Handlers(device));

            ReadFeatureDataActivity read = new ReadFeatureDataActivity(content, false);
            Run(read);

            Assert.Equal(ExitCode.Success, content.LastExitCode);
            Assert.IsType<SuccessPurpose>(read.DonePurpose);
            AloViewModel alo = Model<AloViewModel>(content, FeatureSet.Alo);
            Assert.True(alo.FeatureEnabled);
            // 60 comes from byte 1 of the ALO bank; byte 0 gave FeatureEnabled.
            Assert.Equal(60, alo.AloValue.Value);
            Assert.Equal(20, Model<AloMinViewModel>(content, FeatureSet.AloMin).AloMinValue.Value);
            MinDimLevel1To10VViewModel minDim = Model<MinDimLevel1To10VViewModel>(content, FeatureSet.MinDimLevelOneToTenVolt);
            Assert.Equal(15, minDim.LightLevel.Value);
            Assert.Equal(true, minDim.Parameters[FeatureSet.MinDimLevelOneToTenVolt.EnabledDimToOff].ObjectValue);
        }

        [Fact]
        public void BulkReadWithoutHandlersFailsAndAnUnansweredReadEndsAsReadError()
        {
            StandInDevice device = TestDevice.Create(12, FeatureSet.MinDimLevelOneToTenVolt);
            // A device entry with an empty handler list, which the read activity treats as a read
            // failure.
            WorkflowContent empty = Content(device, new LinkedList<IMasterFeatureHandler>());

            ReadFeatureDataActivity read = new ReadFeatureDataActivity(empty, false);
            Run(read);

            // The device entry holds no feature to read: the run stops before any handler.
            Assert.True(read.FinishedUnsuccessful);
            Assert.Equal(ExitCode.ReadFailure, empty.LastExitCode);
            Assert.Equal(nameof(ReadFeatureDataActivityStep.ReadingFeatures), empty.StepAndGuiMessage.Item1);

            WorkflowContent content = Content(device, Handlers(device));
            // Node 12 no longer answers, so the same device now fails inside the handlers rather
            // than before them.
            _comm.MissingNodes.Add(12);
            read = new ReadFeatureDataActivity(content, false);
            Run(read);

            // The script handler raises NOT_SUCCESSFUL with its message: the read ends as ReadError.
            Assert.True(read.FinishedUnsuccessful);
            Assert.Equal(ExitCode.ReadError, content.LastExitCode);
            Assert.Equal(nameof(ReadFeatureDataActivityStep.AllFeaturesRead), content.StepAndGuiMessage.Item1);
            Assert.Equal(DataHandlerStrings.ResourceText01, content.StepAndGuiMessage.Item2);
        }

        [Fact]
        public void WriteSendsTheSelectedFeaturesAndListsThemAsWritten()
        {
            StandInDevice device = TestDevice.Create(13, FeatureSet.Alo, FeatureSet.AloMin, FeatureSet.MinDimLevelOneToTenVolt);
            // ALO-min 20 on the device, so the ALO value 70 set below is not refused.
            _comm.SetBytes(13, AloMinBank, 0, 1, 20);
            WorkflowContent content = Content(device, Handlers(device));
            AloViewModel alo = Model<AloViewModel>(content, FeatureSet.Alo);
            alo.FeatureEnabled = true;
            alo.AloValue.Value = 70;
            Info(content, FeatureSet.AloMin).Selected = false;
            Info(content, FeatureSet.MinDimLevelOneToTenVolt).Selected = false;
            // Set on an unselected feature, so an unchanged bank below shows that selection, not
            // the value, decides what is sent.
            Model<MinDimLevel1To10VViewModel>(content, FeatureSet.MinDimLevelOneToTenVolt).LightLevel.Value = 40;

            WriteFeatureDataActivity write = new WriteFeatureDataActivity(content, false);
            Run(write);

            // ALO (not below the ALO-min of the device) is written; a good result is a success.
            Assert.Equal(ExitCode.Success, content.LastExitCode);
            Assert.IsType<SuccessPurpose>(write.DonePurpose);
            // Enabled byte then value, both written from the view model.
            Assert.Equal(new byte[] { 1, 70 }, _comm.GetBytes(13, AloBank, 0, 2));
            Assert.Contains(Info(content, FeatureSet.Alo), content.FeaturesWrittenToDevice);
            // The unselected feature is neither sent nor listed.
            Assert.Equal(new byte[3], _comm.GetBytes(13, MinDimBank, 0, 3));
            Assert.DoesNotContain(Info(content, FeatureSet.MinDimLevelOneToTenVolt), content.FeaturesWrittenToDevice);
        }

        [Fact]
        public void WriteAndVerifyReportsAValueTheDeviceDidNotKeep()
        {
            StandInDevice device = TestDevice.Create(14, FeatureSet.MinDimLevelOneToTenVolt);
            WorkflowContent content = Content(device, Handlers(device));
            // Set before the write, so the activity reads the bank back after writing it.
            content.WriteAndVerify = true;
            Model<MinDimLevel1To10VViewModel>(content, FeatureSet.MinDimLevelOneToTenVolt).LightLevel.Value = 30;
            // A device that keeps a lower level than the one written.
            _deviceBehaviour = (s, e) =>
            {
                // Fires on any write at address 1 of the level bank and overwrites 30 with 29, so
                // the read-back differs from the written value.
                if (e.MemoryBank == MinDimBank && e.Addr == 1) _comm.SetBytes(14, MinDimBank, 1, 29);
            };
            _comm.MemoryWritten += _deviceBehaviour;

            WriteFeatureDataActivity write = new WriteFeatureDataActivity(content, false);
            Run(write);

            Assert.True(write.FinishedUnsuccessful);
            Assert.Equal(ExitCode.FailedToWriteFeatures, content.LastExitCode);
            Assert.Equal(nameof(WriteFeatureDataActivityStep.SaveToFile), content.StepAndGuiMessage.Item1);
            Assert.Equal(DataHandlerStrings.ResourceText05, content.StepAndGuiMessage.Item2);
        }

        [Fact]
        public void VerifyEndsSuccessOnTheWrittenValuesAndErrorWhenAByteDiffers()
        {
            StandInDevice device = TestDevice.Create(15, FeatureSet.MinDimLevelOneToTenVolt);
            WorkflowContent content = Content(device, Handlers(device));
            Model<MinDimLevel1To10VViewModel>(content, FeatureSet.MinDimLevelOneToTenVolt).LightLevel.Value = 30;
            // The write runs without verification first, so the bank holds 30 before verify
            // starts.
            Run(new WriteFeatureDataActivity(content, false));
            Assert.Equal(ExitCode.Success, content.LastExitCode);
            content.WriteAndVerify = true;

            VerifyFeatureDataActivity verify = new VerifyFeatureDataActivity(content, false);
            Run(verify);

            Assert.Equal(ExitCode.Success, content.LastExitCode);
            Assert.IsType<SuccessPurpose>(verify.DonePurpose);

            // Changes the written 30 to 31; the same verify instance is run again, and Run still
            // expects a FinishCount of 1.
            _comm.SetBytes(15, MinDimBank, 1, 31);
            Run(verify);

            Assert.True(verify.FinishedUnsuccessful);
            Assert.Equal(ExitCode.Error, content.LastExitCode);
            Assert.Equal(nameof(VerifyFeatureDataActivityStep.Fail), content.StepAndGuiMessage.Item1);
        }

        [Fact]
        public void WriteFlagsPassTheBanksOfTheUnselectedFeaturesToTheDirtyBytesProxy()
        {
            StandInDevice device = TestDevice.Create(16, FeatureSet.Alo, FeatureSet.AloMin, FeatureSet.MinDimLevelOneToTenVolt);
            WorkflowContent content = Content(device, Handlers(device));
            Info(content, FeatureSet.MinDimLevelOneToTenVolt).Selected = false;

            SetFeatureWriteFlagsActivity flags = new SetFeatureWriteFlagsActivity(content, false);
            Run(flags);

            Assert.IsType<SuccessPurpose>(flags.DonePurpose);
            // Only the unselected feature's bank is readable, while all three banks are writable;
            // OrderBy removes any dependence on the order of the writable list.
            Assert.Equal(new[] { MinDimBank }, DirtyBytesProxy.Flags[16].Readable);
            Assert.Equal(new[] { AloBank, AloMinBank, MinDimBank }, DirtyBytesProxy.Flags[16].Writable.OrderBy(b => b));

            // An invalid bank outside the unselected features' banks stops the activity.
            content.InvalidDirtyBitsMemoryBanks.Add(AloBank);
            Run(flags);

            Assert.True(flags.FinishedUnsuccessful);
            Assert.Equal(ExitCode.FeatureMemorybankMismath120, content.LastExitCode);
        }

        [Fact]
        public void FeaturesToWriteAreRefusedByTheLicenceOrNotSupportedWithoutValues()
        {
            StandInDevice readDevice = TestDevice.Create(17, FeatureSet.Aoc, FeatureSet.MinDimLevelOneToTenVolt);
            StandInDevice writeDevice = TestDevice.Create(18, FeatureSet.Aoc, FeatureSet.MinDimLevelOneToTenVolt);
            // No handlers: DeviceFeatures stays null until the init activity fills it.
            WorkflowContent content = Content(readDevice, null);
            content.WriteDevice = writeDevice;
            // Both values are set, so the features count as having something to write.
            content.AocValueToWrite = 50;
            content.LightLevelToWrite = 10;

            InitializeFeaturesToWriteActivity init = new InitializeFeaturesToWriteActivity(content, false);
            Run(init);

            // The workflow factory asks the real licence, which shows no feature: the write device
            // gets an empty handler list.
            Assert.IsType<SuccessPurpose>(init.DonePurpose);
            // Assert.Single picks the write device's entry, and Assert.Empty checks its handler
            // list.
            Assert.Empty(Assert.Single(content.DeviceFeatures, d => d.Key == writeDevice).Value);

            content.AocValueToWrite = null;
            content.LightLevelToWrite = null;
            // The same instance is run again, now with neither value to write.
            Run(init);

            Assert.True(init.FinishedUnsuccessful);
            Assert.Equal(nameof(InitializeFeaturesToWriteStep.HandleFeaturesErrors), content.StepAndGuiMessage.Item1);
            // The step's message carries the numeric FeaturesNotSupported code as text.
            Assert.Equal(((long)ExitCode.FeaturesNotSupported).ToString(), content.StepAndGuiMessage.Item2);
        }

        [Fact]
        public void HandlersBehindTheLicenceWriteAocAndLevelToTheWriteDevice()
        {
            StandInDevice readDevice = TestDevice.Create(19, FeatureSet.Aoc, FeatureSet.MinDimLevelOneToTenVolt);
            StandInDevice writeDevice = TestDevice.Create(20, FeatureSet.Aoc, FeatureSet.MinDimLevelOneToTenVolt);
            // TestPrivileges with nothing denied, so both features get infos on the read device.
            List<IFeatureInfo> infos = TestDevice.BuildInfos(readDevice, new TestPrivileges(), FeatureSet.Aoc, FeatureSet.MinDimLevelOneToTenVolt);
            // As InitializeFeaturesToWriteActivity does: read on the read device, write to the write device.
            new FeaturesHandlerInitializers().InitViewModelsAndDataHandlers(readDevice, infos, readDevice.Node, writeDevice.Node);
            // Each handler gets its own info plus the full list of infos.
            var handlers = new LinkedList<IMasterFeatureHandler>(infos.Select(i => MasterFeatureHandlerFactory.CreateMasterFeatureHandler(new List<IFeatureInfo> { i }, infos)));
            ((AocViewModel)infos[0].ViewModel).AocValue.Value = 500;
            ((MinDimLevel1To10VViewModel)infos[1].ViewModel).LightLevel.Value = 10;
            WorkflowContent content = Content(readDevice, handlers);

            Run(new WriteFeatureDataActivity(content, false));

            Assert.Equal(ExitCode.Success, content.LastExitCode);
            // 500 written big-endian at offset 1 of the AOC bank on node 20.
            Assert.Equal(new byte[] { 0x01, 0xF4 }, _comm.GetBytes(20, AocBank, 1, 2));
            Assert.Equal(10, _comm.GetBytes(20, MinDimBank, 1, 1)[0]);
            // Node 19 keeps zeros in the two AOC bytes and one level byte, three bytes in all.
            Assert.Equal(new byte[3], _comm.GetBytes(19, AocBank, 1, 2).Concat(_comm.GetBytes(19, MinDimBank, 1, 1)));
        }

        [Fact]
        public void BuilderMergesOccupancyDaylightAndTaskTuningFromTheVersionTheFactoryMerges()
        {
            // Both features at version 1 in the first list; the second list differs only by
            // OccupancyDaylight at version 2.
            var version1 = new List<IFeatureSettings> { new FeatureSettings(FeatureSet.OccupancyDaylight.FeatureId, 1), new FeatureSettings(FeatureSet.FieldTaskTuning.FeatureId, 1) };
            var version2 = new List<IFeatureSettings> { new FeatureSettings(FeatureSet.OccupancyDaylight.FeatureId, 2), new FeatureSettings(FeatureSet.FieldTaskTuning.FeatureId, 1) };

            FeatureHandlerBuilder.EnsureRequiredFeatureSettings(version1);
            FeatureHandlerBuilder.EnsureRequiredFeatureSettings(version2);

            // The version 1 list keeps both entries.
            Assert.Equal(2, version1.Count);
            // In the version 2 list the pair is replaced by a single FttOsdh entry at version 1.
            Assert.Equal(new FeatureSettings(FeatureSet.FttOsdh.FeatureId, 1), Assert.Single(version2));
        }

        [Fact]
        public void AloBelowAloMinIsRefusedWithItsMessageAndWritesNothing()
        {
            StandInDevice device = TestDevice.Create(21, FeatureSet.Alo, FeatureSet.AloMin);
            _comm.SetBytes(21, AloBank, 0, 1, 60);
            // ALO-min 50 on the device, so the ALO value 40 below falls under it.
            _comm.SetBytes(21, AloMinBank, 0, 1, 50);
            WorkflowContent content = Content(device, Handlers(device));
            Model<AloViewModel>(content, FeatureSet.Alo).AloValue.Value = 40;
            // ALO-min is not written, yet the refusal below shows ALO is still checked against the
            // device's ALO-min.
            Info(content, FeatureSet.AloMin).Selected = false;
            List<ResultEventArgs> results = new List<ResultEventArgs>();
            // Collects every result the first handler reports when its action is done.
            content.DeviceFeatures[device].First.Value.ActionDone += (s, e) => results.AddRange(e.ResultEventArgs);

            WriteFeatureDataActivity write = new WriteFeatureDataActivity(content, false);
            Run(write);

            Assert.Equal(ExitCode.FailedToWriteFeatures, content.LastExitCode);
            ResultEventArgs refused = Assert.Single(results);
            Assert.Equal(Success.Fail, refused.Success);
            Assert.Equal(MasterFeatureHandlerStrings.AloValueLowerThenAloMinValue, refused.Message);
            // The device keeps its seeded enabled byte and value 60.
            Assert.Equal(new byte[] { 1, 60 }, _comm.GetBytes(21, AloBank, 0, 2));
        }

        /// <summary>Runs the activity as the host does: the device answers while the queue is processed.</summary>
        private void Run(ActivitiesInterface.Activity activity)
        {
            // Run(0) only starts the activity; ProcessQueue lets the queued device traffic answer,
            // so the activity can finish before the asserts.
            activity.Run(0);
            _comm.ProcessQueue();
            Assert.True(activity.IsFinished);
            // Exactly one finish, so an activity that reports its end twice fails here.
            Assert.Equal(1, activity.FinishCount);
        }

        /// <summary>One master feature handler per feature, as the host's workflow builds them.</summary>
        private static LinkedList<IMasterFeatureHandler> Handlers(StandInDevice device)
        {
            // Denied is empty, so every operation is allowed and none of the three features is
            // dropped by the licence.
            List<IFeatureInfo> infos = TestDevice.BuildInfos(device, new TestPrivileges(), FeatureSet.Alo, FeatureSet.AloMin, FeatureSet.MinDimLevelOneToTenVolt);
            var handlers = new LinkedList<IMasterFeatureHandler>();
            foreach (IFeatureInfo info in infos)
            {
                IMasterFeatureHandler handler = MasterFeatureHandlerFactory.CreateMasterFeatureHandler(new List<IFeatureInfo> { info }, infos);
                // The factory can return null for a feature; such features get no handler.
                if (handler != null) handlers.AddLast(handler);
            }
            return handlers;
        }

        private static WorkflowContent Content(StandInDevice device, LinkedList<IMasterFeatureHandler> handlers)
        {
            // Read and write go to the same device; a null handler list leaves DeviceFeatures
            // null.
            return new WorkflowContent
            {
                ReadDevice = device,
                WriteDevice = device,
                DeviceFeatures = handlers == null ? null : new Dictionary<IDevice, LinkedList<IMasterFeatureHandler>> { { device, handlers } },
            };
        }

        private static IFeatureInfo Info(WorkflowContent content, IFeatures feature)
        {
            // Searches only the first device entry, across all its handlers; Single throws if the
            // feature is absent or appears twice.
            return content.DeviceFeatures.First().Value.SelectMany(h => h.FeatureInfos).Single(i => i.Feature.FeatureId == feature.FeatureId);
        }

        private static T Model<T>(WorkflowContent content, IFeatures feature)
        {
            // Cast through object because T has no constraint that allows a direct cast from the
            // view model's type.
            return (T)(object)Info(content, feature).ViewModel;
        }

        /// <summary>The host's content of the write workflow, shared by its activities.</summary>
        private sealed class WorkflowContent : ActivityContent, IReadFeatureDataActivityContent, IWriteFeatureDataActivityContent,
            IVerifyFeatureDataActivityContent, ISetFeatureWriteFlagsActivityContent, IInitializeFeaturesToWriteActivityContent
        {
            public Dictionary<IDevice, LinkedList<IMasterFeatureHandler>> DeviceFeatures { get; set; }
            public IDevice ReadDevice { get; set; }
            public IDevice WriteDevice { get; set; }
            public IFeaturesHandlerInitializers FeaturesHandlerInitializers { get; } = new FeaturesHandlerInitializers();
            public SaveData FeatureConfigFileData { get; } = new SaveData();
            public bool WriteAndVerify { get; set; }
            /// <summary>
            /// Starts empty; the write activity adds each feature it wrote.
            /// </summary>
            public List<IFeatureInfo> FeaturesWrittenToDevice { get; set; } = new List<IFeatureInfo>();
            /// <summary>
            /// Returns the same singleton the test seeds, so activities read and write the memory
            /// the asserts check.
            /// </summary>
            public ICommunicationManager CommunicationManager => CommLayer.CommunicationManager.Instance;
            /// <summary>
            /// Banks checked by the write flags activity against the unselected features' banks.
            /// </summary>
            public List<ushort> InvalidDirtyBitsMemoryBanks { get; } = new List<ushort>();
            /// <summary>
            /// Null means no value to write; with both null, features to write end as not
            /// supported.
            /// </summary>
            public int? AocValueToWrite { get; set; }
            public int? LightLevelToWrite { get; set; }
        }
    }
}
