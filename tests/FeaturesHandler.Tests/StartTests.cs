using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CommLayer;
using DatabaseHandler;
using DevLayer;
using FeatureAoc;
using FeatureGenerics;
using FeatureGenerics.DataHandler;
using FeaturesHandler;
using FeaturesHandler.FeatureFactories;
using FeaturesHandler.Privileges;
using Utility;
using Xunit;

namespace FeaturesHandler.Tests
{
    /// <summary>The start: feature list, infos, one feature's read/write/verify, Coded Mains.</summary>
    [Collection("CommunicationStandIn")]
    public class StartTests
    {
        private const int Address = 21;
        private const ushort AocBank = 0xC920;
        private static CommunicationManager Comm => CommunicationManager.Instance;

        public StartTests()
        {
            Comm.Clear();
        }

        private static List<ResultEventArgs> Collect(IFeatureDataHandlerFacade facade)
        {
            // One list for all three events, so a test sees both how many operations ended and in
            // which order.
            var results = new List<ResultEventArgs>();
            facade.ReadDone += (s, e) => results.Add(e);
            facade.WriteDone += (s, e) => results.Add(e);
            facade.VerifyDone += (s, e) => results.Add(e);
            return results;
        }

        private static IFeatureInfo AocInfo(FeaturePrivileges privileges)
        {
            StandInDevice device = TestDevice.Create(Address, FeatureSet.Aoc);
            // Single fails if building for an Aoc-only device gives no info or more than one.
            return TestDevice.BuildInfos(device, privileges, FeatureSet.Aoc).Single();
        }

        // The feature list

        [Fact]
        public void FeatureList_UnderTheRealLicence_IsEmpty()
        {
            StandInDevice device = TestDevice.Create(Address, FeatureSet.Aoc, FeatureSet.OccupancyDaylight);

            // No TestPrivileges here, so the licence in force decides. Under it no feature is
            // listed, even though the device reports two.
            List<IFeatureInfo> infos = FeatureFactoryFactory.GetFeatureFactory().InitializeFeatures(device.Features, device);

            Assert.Empty(infos);
        }

        [Fact]
        public void BuildFeatureGroup_GivesOneInfoPerReportedFeatureWithAPlugin_InTheGroupsOrder()
        {
            StandInDevice device = TestDevice.Create(Address, FeatureSet.Aoc, FeatureSet.Lcu2070, FeatureSet.OccupancyDaylight);
            var infos = new List<IFeatureInfo>();

            // FieldTaskTuning is in the group but not on the device, and Lcu2070 is on the device
            // but has no plugin. Both are dropped, and the rest keep the group's order rather than
            // the device's.
            new WorkflowFeatureFactory().BuildFeatureGroup(
                new List<IFeatures> { FeatureSet.FieldTaskTuning, FeatureSet.OccupancyDaylight, FeatureSet.Lcu2070, FeatureSet.Aoc },
                ref infos, device.Features, new TestPrivileges());

            Assert.Equal(new[] { FeatureSet.OccupancyDaylight.FeatureId, FeatureSet.Aoc.FeatureId }, infos.Select(i => i.Feature.FeatureId));
            Assert.IsType<AocViewModel>(infos[1].ViewModel);
        }

        [Fact]
        public void PluginLoader_AFileInThePluginsFolderThatIsNoAssembly_LeavesTheOtherPluginsLoaded()
        {
            // The broken file goes beside the loaded plugins, so Init meets it on its normal scan.
            string broken = Path.Combine(Path.GetDirectoryName(typeof(FeaturePluginLoader).Assembly.Location), "plugins", "FeatureBroken.dll");
            // Snapshot of the plugins already loaded; the finally block restores it so later tests
            // in the process find the same set.
            var loaded = FeaturePluginLoader.Plugins.ToList();
            File.WriteAllText(broken, "no assembly");
            try
            {
                // Cleared first, so the assertion below proves Init loaded Aoc again after meeting
                // the broken file, not that Aoc was left over.
                FeaturePluginLoader.Plugins.Clear();
                // The loading the static constructor does on first use, run again with the file in place.
                typeof(FeaturePluginLoader).GetMethod("Init", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);

                Assert.NotNull(FeaturePluginLoader.FindPlugin(FeatureSet.Aoc.FeatureId));
            }
            finally
            {
                // Deleted before the list is restored, so no later Init trips over the file.
                File.Delete(broken);
                FeaturePluginLoader.Plugins.Clear();
                FeaturePluginLoader.Plugins.AddRange(loaded);
            }
        }

        [Fact]
        public void FeatureTypes_ComeFromTheDatabase_AndAMissingDatabaseIsADatabaseException()
        {
            // A fresh folder per run keeps the schema and the missing file apart from any other
            // run.
            string folder = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string schema = Path.Combine(folder, "types.sql");
            // Two rows for the same feature id. The INT column becomes the version in the
            // dictionary key, and a type text the enum does not know maps to Undefined.
            File.WriteAllText(schema, string.Format(
                "CREATE TABLE FeatureType ({0} INT, {1} TEXT, {2} TEXT);" +
                "INSERT INTO FeatureType VALUES (1, '{3}', '{4}'), (2, '{3}', 'unknown');",
                StringLookup.alp(25937), StringLookup.alp(25974), StringLookup.alp(25958), FeatureSet.Aoc.FeatureId, StringLookup.alp(25748)));
            // SchemaFile is static and shared; the finally block puts the shipped path back
            // whatever the assertions do.
            string shipped = SqliteDatabaseHandler.SchemaFile;
            try
            {
                SqliteDatabaseHandler.SchemaFile = schema;
                Dictionary<IFeatureSettings, FeatureType> types = new AdvancedFeatureFactory().GetFeaturesTypeFromDatabase();

                Assert.Equal(FeatureType.Hidden, types[new FeatureSettings(FeatureSet.Aoc.FeatureId, 1)]);
                Assert.Equal(FeatureType.Undefined, types[new FeatureSettings(FeatureSet.Aoc.FeatureId, 2)]);

                // Assert.Throws demands exactly DatabaseException, so any other exception type
                // from a missing file fails here.
                SqliteDatabaseHandler.SchemaFile = Path.Combine(folder, "missing.sql");
                Assert.Throws<DatabaseException>(() => new AdvancedFeatureFactory().GetFeaturesTypeFromDatabase());
            }
            finally
            {
                SqliteDatabaseHandler.SchemaFile = shipped;
                Directory.Delete(folder, true);
            }
        }

        // The infos

        [Fact]
        public void InitViewModelsAndDataHandlers_GivesEachInfoItsScriptAndNodes_AndSetsTheDevicesInterfaceFlags()
        {
            StandInDevice device = TestDevice.Create(Address, FeatureSet.Aoc, FeatureSet.OccupancyDaylight, FeatureSet.MinDimLevelOneToTenVolt);

            List<IFeatureInfo> infos = TestDevice.BuildInfos(device, new TestPrivileges(), FeatureSet.Aoc, FeatureSet.OccupancyDaylight, FeatureSet.MinDimLevelOneToTenVolt);

            Assert.Equal(3, infos.Count);
            Assert.All(infos, info =>
            {
                Assert.NotNull(info.ScriptHandler.Script);
                // The initializer gives every info the device's node for both reading and writing.
                Assert.Equal(device.Node, info.ScriptHandler.ReadNode);
                Assert.Equal(device.Node, info.ScriptHandler.WriteNode);
            });
            // The expected flag follows a resource value rather than a constant, so the test holds
            // whichever way that resource is set.
            Assert.Equal(ResourceAccess.IntAt(4) != 0, device.Properties.SupportsMinDimLevel);
        }

        [Fact]
        public void InitViewModelsAndDataHandlers_LeavesAFeatureTheDeviceLacksWithoutScript()
        {
            StandInDevice full = TestDevice.Create(Address, FeatureSet.Aoc, FeatureSet.OccupancyDaylight);
            var infos = new List<IFeatureInfo>();
            new WorkflowFeatureFactory().BuildFeatureGroup(new List<IFeatures> { FeatureSet.Aoc, FeatureSet.OccupancyDaylight },
                ref infos, full.Features, new TestPrivileges());

            // Initialised against a second device that reports only Aoc. The OccupancyDaylight
            // info built for the first device gets neither a script nor nodes.
            new FeaturesHandlerInitializers().InitViewModelsAndDataHandlers(TestDevice.Create(Address + 1, FeatureSet.Aoc), infos);

            Assert.NotNull(infos[0].ScriptHandler.Script);
            Assert.Null(infos[1].ScriptHandler.Script);
            Assert.Null(infos[1].ScriptHandler.ReadNode);
        }

        [Fact]
        public void InitDataHandlerScript_GivesTheScriptOfItsIdAndTheNodes_AndKeepsTheScriptForAnUnknownId()
        {
            var infos = new List<IFeatureInfo>();
            // AddDefaultFeatures adds exactly one info here; Single fails otherwise.
            new AdvancedFeatureFactory().AddDefaultFeatures(infos, new TestPrivileges());
            IFeatureInfo factoryLink = infos.Single();
            StandInDevice first = TestDevice.Create(Address), second = TestDevice.Create(Address + 1);

            new FeaturesHandlerInitializers().InitDataHandlerScript(first, factoryLink, StringLookup.Get(30087));
            var script = Assert.IsType<LuminaireFeature>(factoryLink.ScriptHandler.Script);
            // An id with no script keeps the script from the first call, but the nodes still move
            // to the second device.
            new FeaturesHandlerInitializers().InitDataHandlerScript(second, factoryLink, "NoSuchScript");

            Assert.Same(script, factoryLink.ScriptHandler.Script);
            Assert.Equal(second.Node, factoryLink.ScriptHandler.ReadNode);
            Assert.Equal(second.Node, factoryLink.ScriptHandler.WriteNode);
        }

        // One feature's read, write and verify

        [Fact]
        public void Facade_WritesReadsBackAndVerifiesOnTheCommunicationStandIn()
        {
            IFeatureInfo info = AocInfo(new TestPrivileges());
            var model = (AocViewModel)info.ViewModel;
            List<ResultEventArgs> results = Collect(info.DataHandlerFacade);

            model.FeatureEnabled = true;
            // 700 is 0x02BC, so the bank should hold the flag 1, then 0x02, 0xBC.
            model.AocValue.Value = 700;
            info.DataHandlerFacade.Write();
            Comm.ProcessQueue();
            Assert.Equal(new byte[] { 1, 0x02, 0xBC }, Comm.GetBytes(Address, AocBank, 0, 3));

            // Set to another value first, so the assertion after the read proves the read replaced
            // it.
            model.AocValue.Value = 5;
            info.DataHandlerFacade.Read();
            Comm.ProcessQueue();
            Assert.Equal(700, model.AocValue.Value);

            info.DataHandlerFacade.Verify();
            Comm.ProcessQueue();

            // Write, read and verify are each reported once, in that order.
            Assert.Equal(new[] { Success.SUCCESSFUL, Success.SUCCESSFUL, Success.SUCCESSFUL }, results.Select(r => r.Success));
            Assert.Equal(FeatureSet.Aoc.FeatureId, results.Last().FeatureName);
        }

        [Fact]
        public void WriteAndVerify_EndsOnceAsSuccess()
        {
            IFeatureInfo info = AocInfo(new TestPrivileges());
            ((AocViewModel)info.ViewModel).AocValue.Value = 350;
            List<ResultEventArgs> results = Collect(info.DataHandlerFacade);

            // A write followed by a read-back reports one result, tagged as the read-back, not one
            // result per step.
            info.DataHandlerFacade.WriteAndVerify();
            Comm.ProcessQueue();

            ResultEventArgs result = Assert.Single(results);
            Assert.Equal(Success.SUCCESSFUL, result.Success);
            Assert.Equal(CommunicationAction.ReadingAfterWriting, result.CommunicationAction);
        }

        [Fact]
        public void Read_ThePrivilegesDeny_EndsInAnErrorNamingTheFeature()
        {
            var privileges = new TestPrivileges();
            privileges.Denied.UnionWith(new[] { FeatureOperation.READ, FeatureOperation.READ_GROUP });
            IFeatureInfo info = AocInfo(privileges);
            List<ResultEventArgs> results = Collect(info.DataHandlerFacade);

            info.DataHandlerFacade.Read();
            // Zero entries processed: the refusal comes before anything is queued, so the error
            // arises without any device traffic.
            Assert.Equal(0, Comm.ProcessQueue());

            ResultEventArgs result = Assert.Single(results);
            Assert.Equal(Success.CommunicationError, result.Success);
            Assert.Equal(FeatureSet.Aoc.FeatureId, result.FeatureName);
        }

        [Fact]
        public void Write_ARightTheFactoryRefusedThePlugin_StaysRefusedAfterTheLicenceGrantsIt()
        {
            var privileges = new TestPrivileges();
            privileges.Denied.Add(FeatureOperation.ConfigurationWrite);
            IFeatureInfo info = AocInfo(privileges);
            // The script handler asks the licence again; the plugin keeps the rights it was built with.
            privileges.Denied.Clear();
            var model = (AocViewModel)info.ViewModel;
            model.FeatureEnabled = true;
            model.AocValue.Value = 700;

            info.DataHandlerFacade.Write();
            Comm.ProcessQueue();

            // The enable flag still reaches the device. The value bytes stay zero because the
            // plugin was built without the write right.
            Assert.Equal(new byte[] { 1, 0, 0 }, Comm.GetBytes(Address, AocBank, 0, 3));
        }

        [Fact]
        public void WriteAndVerify_OnAnUnreachableNode_EndsOnceAsCommunicationError()
        {
            IFeatureInfo info = AocInfo(new TestPrivileges());
            Comm.MissingNodes.Add(Address);
            List<ResultEventArgs> results = Collect(info.DataHandlerFacade);

            info.DataHandlerFacade.WriteAndVerify();
            Comm.ProcessQueue();

            ResultEventArgs result = Assert.Single(results);
            Assert.Equal(Success.CommunicationError, result.Success);
            // On failure the action is WriteAndVerify; on success it is ReadingAfterWriting.
            Assert.Equal(CommunicationAction.WriteAndVerify, result.CommunicationAction);
        }

        [Fact]
        public void Reset_WritesTheDefaultsOfAResettableFeature_AndIsRefusedForAnother()
        {
            IFeatureInfo plain = AocInfo(new TestPrivileges());
            IFeatureDataHandler dataHandler = FeaturePluginLoader.FindPlugin(FeatureSet.Aoc.FeatureId).GetDataHandler(plain.ViewModel);
            // The last argument makes this handler resettable; the plain info was built without
            // it. Script and write node are set by hand because this info never passes through the
            // initializers.
            var resettable = new FeatureInfo(new ScriptDataHandler(dataHandler, new TestPrivileges(), default(ApplicationProfile), true),
                FeatureSet.Aoc, plain.ViewModel, plain.FeatureSettings, new TestPrivileges());
            resettable.ScriptHandler.Script = FeaturePluginLoader.FindPlugin(FeatureSet.Aoc.FeatureId).GetScript(null, Comm);
            resettable.ScriptHandler.WriteNode = plain.ScriptHandler.WriteNode;
            // Preloaded as if 700 had been written with the feature enabled, so the zeros at the
            // end come from the reset. Both resets are queued before a single ProcessQueue runs
            // them.
            Comm.SetBytes(Address, AocBank, 0, 1, 0x02, 0xBC);
            List<ResultEventArgs> refused = Collect(plain.DataHandlerFacade);
            List<ResultEventArgs> results = Collect(resettable.DataHandlerFacade);

            plain.DataHandlerFacade.Reset();
            resettable.DataHandlerFacade.Reset();
            Comm.ProcessQueue();

            Assert.Equal(Success.CommunicationError, Assert.Single(refused).Success);
            Assert.Equal(Success.SUCCESSFUL, Assert.Single(results).Success);
            Assert.Equal(new byte[] { 0, 0, 0 }, Comm.GetBytes(Address, AocBank, 0, 3));
        }

        [Fact]
        public void SetFeatureData_LoadsValidDataIntoTheModel_AndRefusesInvalidData()
        {
            IFeatureInfo info = AocInfo(new TestPrivileges());
            var model = (AocViewModel)info.ViewModel;
            var source = new AocViewModel(1);
            source.AocValue.Value = 900;
            FeatureData data = FeaturePluginLoader.FindPlugin(FeatureSet.Aoc.FeatureId).GetDataHandler(source).GetFeatureData(true);

            Assert.True(info.DataHandlerFacade.SetFeatureData(data, true));
            Assert.Equal(900, model.AocValue.Value);

            // Out of range for the Aoc value. SetFeatureData refuses the whole set, and the model
            // keeps 900 from the last good load.
            data.ItemData[FeatureSet.Aoc.Value].FeatureData.Rows[0][0] = 99999;
            Assert.False(info.DataHandlerFacade.SetFeatureData(data, true));
            Assert.Equal(900, model.AocValue.Value);
        }

        // Coded Mains

        [Fact]
        public void CodedMains_IsRemovedFromTheInterfaces_UnderTheRealLicence()
        {
            StandInDevice device = TestDevice.Create(Address, FeatureSet.CodedMains, FeatureSet.ControlsInterfaceSelection);
            // The interface appears in the device properties and in the feature's comma-separated
            // parameter. Both must lose it and keep the order of the rest.
            device.Properties.AvailableInterfaces = new List<string> { "A", FeatureSet.CodedMains.FeatureId, "B" };
            device.FeatureParameters[FeatureSet.ControlsInterfaceSelection.FeatureId] =
                new Dictionary<string, string> { { "AvailableInterfaces", "A," + FeatureSet.CodedMains.FeatureId + ",B" } };

            // An empty info list is enough; the removal does not depend on any feature info.
            new FeaturesHandlerInitializers().InitViewModelsAndDataHandlers(device, new List<IFeatureInfo>());

            Assert.Equal(new[] { "A", "B" }, device.Properties.AvailableInterfaces);
            Assert.Equal("A,B", device.GetFeatureParameters(FeatureSet.ControlsInterfaceSelection.FeatureId)["AvailableInterfaces"]);
        }
    }
}
