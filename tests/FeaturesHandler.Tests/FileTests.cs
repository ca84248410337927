// Feature files and project files (open, load, migrate and convert, save), the AOC and
// 1-10 V values, and the coded-light calibration file. Every file is written by the tests into a
// temporary folder.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using ActivitiesInterface;
using CommLayer;
using DevLayer;
using DeviceLayerInterface;
using FeatureActiLume.ViewModelDefaults.DeviceSpecificDefaults.ActiLumeWiredDefaults;
using FeatureAoc;
using FeatureCodedLightPwm;
using FeatureGenerics.DataHandler;
using FeatureGenerics.FileHandler;
using FeatureMinDimLevel1To10V;
using FeaturesHandler.Activity;
using FeaturesHandler.FeatureFactories;
using FeaturesHandler.FileHandler;
using FeaturesHandler.MasterFeatureHandler;
using NetworkLayout;
using Utility;
using Xunit;

namespace FeaturesHandler.Tests
{
    /// <summary>
    /// The collection name puts this class in one xUnit collection with any other test class that
    /// uses the same name, so their tests never run in parallel; this matters because
    /// CommunicationManager.Instance is one shared object that every constructor here clears and
    /// seeds.
    /// </summary>
    [Collection("CommunicationStandIn")]
    public class FileTests : IDisposable
    {
        /// <summary>
        /// Bank the AOC read test seeds for its node: the two bytes 0x01, 0xF4 read back as 0x01 *
        /// 256 + 0xF4 = 256 + 244 = 500, which is the value that test expects in ReadAocValue.
        /// </summary>
        private const ushort AocBank = 0xC920;
        /// <summary>
        /// Bank the 1-10 V read test seeds with the bytes 25, 0; the test expects a light level of
        /// 25, so the level comes from the first byte.
        /// </summary>
        private const ushort MinDimBank = 0xC913;
        /// <summary>
        /// Every test reaches the same instance through this property, so seeded bytes, missing
        /// nodes and queued requests are shared state between tests.
        /// </summary>
        private static CommunicationManager Comm => CommunicationManager.Instance;
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets its own folder, named
        /// with a GUID in "N" format (32 hex digits, no dashes); files written by one test are
        /// never seen by another.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "files-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Runs before every test: the folder must exist before Write or SaveFeatureFile puts files
        /// into it.
        /// </summary>
        public FileTests()
        {
            Directory.CreateDirectory(_folder);
            // Each test starts from a cleared manager because the instance outlives the test that
            // seeded it.
            Comm.Clear();
        }

        /// <summary>
        /// Runs after every test; the recursive delete also removes the files the test wrote.
        /// </summary>
        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        #region helpers

        /// <summary>
        /// Property bag for OpenFileActivity: the test fills FileLocation, UnsupportedFeatures and
        /// ConfigurationType, and the activity writes FeatureConfigFileData, LastExitCode and
        /// StepAndGuiMessage back into it for the asserts.
        /// </summary>
        private class OpenContent : ActivityContent, IOpenFileActivityContent
        {
            public bool FirstTimeOrBatchCanceled { get; set; }
            public bool SkipReloadingFile { get; set; }
            public string FileLocation { get; set; }
            public ConfigurationType ConfigurationType { get; set; }
            public UserAction UserAction { get; set; }
            /// <summary>
            /// Starts as an empty list so that cases naming no unsupported feature still pass a
            /// list; the collection initializer in the open test adds to this same list.
            /// </summary>
            public List<string> UnsupportedFeatures { get; set; } = new List<string>();
            public SaveData FeatureConfigFileData { get; set; }
            public OemWriteProtection OemWriteProtection { get; set; }
        }

        /// <summary>
        /// For LoadProjectFileActivity: the result arrives in ProjectFile, and EncryptedProjectFile
        /// can carry the file's text, which the load test uses for a path that doesn't exist.
        /// </summary>
        private class LoadContent : ActivityContent, ILoadProjectFileActivityContent
        {
            public bool SkipReloadingFile { get; set; }
            public ConfigurationType ConfigurationType { get; set; }
            public string FileLocation { get; set; }
            public string EncryptedProjectFile { get; set; }
            public ProjectFile ProjectFile { get; set; }
            public UserActions UserAction { get; set; }
        }

        /// <summary>
        /// For ConvertFeatureDataActivity: the input file, the devices and the layer go in; the
        /// converted, unknown and unmapped features and DeviceFeatures come out.
        /// </summary>
        private class ConvertContent : ActivityContent, IConvertFeatureDataActivityContent
        {
            public SaveData FeatureConfigFileData { get; set; }
            public IDevice ReadDevice { get; set; }
            public IDevice WriteDevice { get; set; }
            public IDeviceLayer DevLayer { get; set; }
            public bool EcoFactoryLinkEnabled { get; set; }
            /// <summary>
            /// Created up front so the activity always has an initializers object without each test
            /// setting one.
            /// </summary>
            public IFeaturesHandlerInitializers FeaturesHandlerInitializers { get; set; } = new FeaturesHandlerInitializers();
            public List<IFeatureSettings> ConvertedFeatureConfigFileData { get; set; }
            public List<IFeatureSettings> UnknownFeatures { get; set; }
            public List<IFeatureInfo> UnmappedFeatures { get; set; }
            public Dictionary<IDevice, LinkedList<IMasterFeatureHandler>> DeviceFeatures { get; set; }
            public UserActions UserAction { get; set; }
        }

        /// <summary>
        /// One class serves both the AOC and the 1-10 V create activities, so a single instance can
        /// feed both activities in one test, as the view-model test does.
        /// </summary>
        private class CreateContent : ActivityContent, ICreateAocFeatureActivityContent, ICreateMinDimLevel1To10VFeatureActivityContent
        {
            public int? AocValueToWrite { get; set; }
            public int? LightLevelToWrite { get; set; }
            public IDevice ReadDevice { get; set; }
            public IDevice WriteDevice { get; set; }
            public Dictionary<IDevice, LinkedList<IMasterFeatureHandler>> DeviceFeatures { get; set; }
            /// <summary>
            /// Some failure paths set this instead of StepAndGuiMessage; the refusal test reads
            /// whichever of the two was set.
            /// </summary>
            public Tuple<string, string, object[]> StepAndGuiMessageParams { get; set; }
        }

        private class ReadContent : ActivityContent, IReadAocValueActivityContent, IReadMinDimLevel1To10VActivityContent
        {
            /// <summary>
            /// Both read flags start true so the two read activities each read their value without
            /// the test setting anything.
            /// </summary>
            public bool ShouldReadAocValue { get; set; } = true;
            public bool ShouldReadMinDimLevel1To10V { get; set; } = true;
            public IDevice ReadDevice { get; set; }
            public IFeaturesHandlerInitializers FeaturesHandlerInitializers { get; set; } = new FeaturesHandlerInitializers();
            /// <summary>
            /// Filled by the read activities: the AOC value here, the 1-10 V level below.
            /// </summary>
            public int ReadAocValue { get; set; }
            public int ReadLightLevel { get; set; }
        }

        /// <summary>The workflow factory's features of a device, built behind the licence with the test's privileges.</summary>
        private sealed class FactoryBehindLicence : IFeatureFactory
        {
            /// <summary>
            /// Kept as a property so a test can add denied operations after creating the factory;
            /// the same privileges object goes into every BuildFeatureGroup call this factory
            /// makes.
            /// </summary>
            public TestPrivileges Privileges { get; } = new TestPrivileges();

            /// <summary>
            /// Builds the AOC and 1-10 V feature groups through WorkflowFeatureFactory, which fills
            /// the list passed by ref from the device's feature settings and the test privileges.
            /// </summary>
            public List<IFeatureInfo> InitializeFeatures(List<IFeatureSettings> deviceFeatures, IDevice device = null)
            {
                var infos = new List<IFeatureInfo>();
                new WorkflowFeatureFactory().BuildFeatureGroup(new List<IFeatures> { FeatureSet.Aoc, FeatureSet.MinDimLevelOneToTenVolt }, ref infos, deviceFeatures, Privileges);
                return infos;
            }
        }

        /// <summary>
        /// Builds a one-row table with one column per cell, each column typed by its value's
        /// runtime type: ("GraceTimer", 60), ("GraceFading", true) gives an Int32 column and a
        /// Boolean column and the single row {60, true}; a null value would fail at GetType.
        /// </summary>
        private static FeatureItemData Item(string name, params (string Column, object Value)[] cells)
        {
            var table = new DataTable(name);
            foreach (var cell in cells) table.Columns.Add(cell.Column, cell.Value.GetType());
            table.Rows.Add(cells.Select(c => c.Value).ToArray());
            return new FeatureItemData { ItemName = name, FeatureData = table };
        }

        /// <summary>
        /// The FeatureData constructor takes (id, extension, version), a different order from this
        /// helper's (id, version, extension); each item is stored under its ItemName.
        /// </summary>
        private static FeatureData Feature(string id, int version, int? extension, params FeatureItemData[] items)
        {
            var feature = new FeatureData(id, extension, version);
            foreach (FeatureItemData item in items) feature.ItemData.Add(item.ItemName, item);
            return feature;
        }

        /// <summary>
        /// Returns a new object on each call, so a test can add to or change it freely: an AOC
        /// feature with value 350, and an ActiLumeWiredMode feature at version 2 with extension 3.
        /// </summary>
        private static SaveData TwoFeatures()
        {
            var data = new SaveData { Version = SaveData.SAVE_DATA_VERSION, ToolVersion = "4.1" };
            data.Features.Add(Feature(FeatureSet.Aoc.FeatureId, 1, null, Item("Value", ("Value", 350))));
            data.Features.Add(Feature(FeatureSet.ActiLumeWiredMode.FeatureId, 2, 3, Item("GeneralValues", ("GraceTimer", 60), ("GraceFading", true))));
            return data;
        }

        /// <summary>
        /// Serializes any object with an XmlSerializer for its runtime type, so the same helper
        /// writes project files, coded-light data, and a SaveData placed where a coded-light file
        /// is expected.
        /// </summary>
        private string Write(string name, object value)
        {
            string path = Path.Combine(_folder, name);
            using (var stream = File.Create(path)) new XmlSerializer(value.GetType()).Serialize(stream, value);
            return path;
        }

        /// <summary>
        /// Reads the first row of the named item's table; an item with an empty table would throw
        /// here.
        /// </summary>
        private static object Cell(FeatureData feature, string item, string column) => feature.ItemData[item].FeatureData.Rows[0][column];

        #endregion

        #region open, save, load

        [Fact]
        public void OpenFileActivity_gives_the_features_of_the_file()
        {
            string path = Path.Combine(_folder, "two.xml");
            FeatureFileHandler.SaveFeatureFile(path, TwoFeatures());
            var content = new OpenContent { FileLocation = path };

            var activity = new OpenFileActivity(content, false);

            Assert.True(activity.Run());
            Assert.IsType<SuccessPurpose>(activity.DonePurpose);
            // Each expected id is FeatureId plus "#" and the extension when there is one, so
            // "ActiLumeWiredMode#3" shows the extension survived the save and open round trip.
            Assert.Equal(new[] { "Aoc", "ActiLumeWiredMode#3" },
                content.FeatureConfigFileData.Features.Select(f => f.FeatureId + (f.FeatureIdExtension.HasValue ? "#" + f.FeatureIdExtension : "")));
            // The cell is compared as a boxed object, so this also proves it comes back as an
            // Int32: a boxed 350 of any other numeric type would not be equal.
            Assert.Equal(350, Cell(content.FeatureConfigFileData.Features[0], "Value", "Value"));
        }

        [Fact]
        public void OpenFileActivity_ends_duplicates_unsupported_and_missing_files_in_their_error_steps()
        {
            SaveData duplicated = TwoFeatures();
            duplicated.Features.Add(Feature(FeatureSet.Aoc.FeatureId, 1, null, Item("Value", ("Value", 1))));
            string duplicatedPath = Path.Combine(_folder, "dup.xml");
            FeatureFileHandler.SaveFeatureFile(duplicatedPath, duplicated);
            string twoPath = Path.Combine(_folder, "two.xml");
            FeatureFileHandler.SaveFeatureFile(twoPath, TwoFeatures());

            // Four failures: a file with AOC twice; a feature the content lists as unsupported;
            // and the same missing file twice, which ends in FeatureFileDoesNotExist under
            // DirectFlash but in WrongFileOrCorrupt under the default configuration type.
            var cases = new[]
            {
                (new OpenContent { FileLocation = duplicatedPath }, ExitCode.FeaturesHandler_Activity_SelectFeatureFileActivity_DuplicateFeatures),
                (new OpenContent { FileLocation = twoPath, UnsupportedFeatures = { FeatureSet.ActiLumeWiredMode.FeatureId } },
                    ExitCode.FeaturesHandler_Activity_SelectFeatureFileActivity_FeatureNotSupported),
                (new OpenContent { FileLocation = Path.Combine(_folder, "none.xml"), ConfigurationType = ConfigurationType.DirectFlash },
                    ExitCode.FeaturesHandler_Activity_SelectFeatureFileActivity_FeatureFileDoesNotExist),
                (new OpenContent { FileLocation = Path.Combine(_folder, "none.xml") },
                    ExitCode.FeaturesHandler_Activity_SelectFeatureFileActivity_WrongFileOrCorrupt),
            };
            foreach (var (content, exitCode) in cases)
            {
                var activity = new OpenFileActivity(content, false);
                // Run returns true on these failure paths too; the outcome shows only in
                // DonePurpose, LastExitCode and the step name.
                Assert.True(activity.Run());
                Assert.Equal(exitCode, content.LastExitCode);
                Assert.Equal(nameof(OpenFileActivityStep.ShowErrorDialog), content.StepAndGuiMessage.Item1);
                Assert.IsType<FailurePurpose>(activity.DonePurpose);
            }
        }

        [Fact]
        public void A_feature_file_that_cannot_be_written_is_refused_with_its_message()
        {
            // The "missing" subfolder is never created, so the save cannot create its file.
            string path = Path.Combine(_folder, "missing", "saved.xml");

            var refused = Assert.Throws<IOException>(() => FeatureFileHandler.SaveFeatureFile(path, TwoFeatures()));

            // The IOException carries the localized text, not the message of the underlying file
            // error.
            Assert.Equal(StringsFileHandler.LocalizedTextFour, refused.Message);
        }

        [Fact]
        public void LoadProjectFileActivity_reads_plain_and_encrypted_project_files_and_reports_a_missing_one()
        {
            // Quantity is compared as (uint)12 below, so the literal 12 here converts to that
            // unsigned type.
            var project = new ProjectFile { ToolVersion = "4.1", AocCurrent = 700, SaveData = TwoFeatures(),
                OrderSettings = new OrderSettings { Device12Nc = "929000000000", Quantity = 12 } };
            string plain = Write("project.xml", project);
            string encrypted = Path.Combine(_folder, "project.mprj");
            // The .mprj copy holds the same plain XML as the .xml file; the loop expects it to
            // load with the same values.
            File.Copy(plain, encrypted);

            // The third case names a file that doesn't exist but supplies the XML text in
            // EncryptedProjectFile, and still succeeds, so the supplied text is read in place of
            // the missing file.
            foreach (var content in new[]
                     {
                         new LoadContent { FileLocation = plain },
                         new LoadContent { FileLocation = encrypted },
                         new LoadContent { FileLocation = Path.Combine(_folder, "gone.mprj"), EncryptedProjectFile = File.ReadAllText(plain) },
                     })
            {
                var activity = new LoadProjectFileActivity(content, false);
                Assert.True(activity.Run());
                Assert.IsType<SuccessPurpose>(activity.DonePurpose);
                Assert.Equal(700, content.ProjectFile.AocCurrent);
                Assert.Equal((uint)12, content.ProjectFile.OrderSettings.Quantity);
                Assert.Equal(2, content.ProjectFile.SaveData.Features.Count);
            }

            string corrupt = Path.Combine(_folder, "corrupt.xml");
            // A short XML document that doesn't form a valid project file; it ends in
            // ProjectFileWrongType, not in the not-exist code.
            File.WriteAllText(corrupt, "<PF Version=\"0\"><ac>many</ac></PF>");
            var wrongType = new LoadContent { FileLocation = corrupt };
            new LoadProjectFileActivity(wrongType, false).Run();
            Assert.Equal(ExitCode.ProjectFileWrongType, wrongType.LastExitCode);

            var missing = new LoadContent { FileLocation = Path.Combine(_folder, "gone.xml") };
            new LoadProjectFileActivity(missing, false).Run();
            Assert.Equal(ExitCode.ProjectFileNotExist, missing.LastExitCode);
            Assert.Equal(nameof(LoadProjectFileActivityStep.FileReadingException), missing.StepAndGuiMessage.Item1);
            // A failed load leaves ProjectFile unset rather than empty.
            Assert.Null(missing.ProjectFile);
        }

        #endregion

        #region coded light

        /// <summary>
        /// Builds ten PWM entries: entry i gets DutyCycleAvg 10 * (i + 1) - 0.5, so 9.5, 19.5, up
        /// to 99.5; its offsets toward M1 and P1 are i and -i, and its other four offset sets are
        /// left at their defaults.
        /// </summary>
        private static CodedLightData Calibration(int fileVersion)
        {
            // The dim levels the mapper asks for come from the hidden-literal stand-in's own call.
            int[] levels = { 70, 7, 10, 37, 27, 41, 62, 18, 84, 102 };
            return new CodedLightData
            {
                FileVersion = fileVersion,
                GenericInfo = new CodedLightGenericInfo { CalibratedLedCurrent = 700, RefVoltage = 2.5 },
                PwmConfig = levels.Select((level, i) => new CodedLightPwmConfig
                {
                    DimLevel = ResourceAccess.IntAt(level),
                    DutyCycleAvg = 10 * (i + 1) - 0.5,
                    PwmOffsetFromM1 = new CodedLightPwmOffsets { PwmOffsetToM1 = i, PwmOffsetToP1 = -i },
                    PwmOffsetFromMh = new CodedLightPwmOffsets(),
                    PwmOffsetFromPz = new CodedLightPwmOffsets(),
                    PwmOffsetFromPh = new CodedLightPwmOffsets(),
                    PwmOffsetFromP1 = new CodedLightPwmOffsets(),
                }).ToList(),
            };
        }

        [Fact]
        public void A_coded_light_calibration_file_is_read_and_mapped_onto_a_clone_of_the_view_model()
        {
            // Written at the current file version, so opening succeeds and the counts checked next
            // come straight from the file.
            CodedLightData data = FeatureFileHandler.OpenCodedLightFile(Write("calibration.xml", Calibration(CodedLightData.CODED_LIGHT_FILE_VERSION)));
            var viewModel = new CodedLightPwmViewModelData();

            Assert.Equal(10, data.PwmConfig.Count);
            Assert.Equal(700, data.GenericInfo.CalibratedLedCurrent);

            // The offsets' starting-level indices are hidden literals (ResourceAccess.IntAt(63) and
            // IntAt(22) name two of the five starting levels): with the stand-in they fall outside the
            // five offsets, the mapping stops there, and the view model is left as it was.
            Assert.Throws<ArgumentOutOfRangeException>(() => FeatureFileHandler.ConvertCodedLightData(data, viewModel));
            // Both values are still 0 after the exception, so nothing was written onto the object
            // the caller passed in.
            Assert.Equal(0, viewModel.CalibratedLedCurrent.Value);
            Assert.Equal(0, viewModel.DutyCycle100Percent.Value);
        }

        [Fact]
        public void A_coded_light_file_of_a_newer_version_is_refused_with_its_message()
        {
            // Opening succeeds even for a newer version; the version is refused only when
            // ConvertCodedLightData maps the data.
            CodedLightData data = FeatureFileHandler.OpenCodedLightFile(Write("newer.xml", Calibration(CodedLightData.CODED_LIGHT_FILE_VERSION + 1)));

            var refused = Assert.Throws<InvalidOperationException>(() => FeatureFileHandler.ConvertCodedLightData(data, new CodedLightPwmViewModelData()));
            Assert.Equal(StringsFileHandler.LocalizedTextFive, refused.Message);
            // A file of another serialized type makes OpenCodedLightFile return null rather than
            // throw.
            Assert.Null(FeatureFileHandler.OpenCodedLightFile(Write("not-coded-light.xml", TwoFeatures())));
        }

        #endregion

        #region convert

        [Fact]
        public void ConvertFeatureDataActivity_reports_the_features_the_refusing_licence_left_out_after_migrating_MTP_by_the_read_device()
        {
            // A version-0 file holding an LED-outdoor MTP feature, OLI and AOC; the same object is
            // converted once for each device in the loop below.
            var file = new SaveData { Version = 0 };
            file.Features.Add(Feature("TemperatureProtectionLEDOutdoor", 0, null, Item("Values", ("DimStart", 70), ("DimStop", 80), ("R", 75), ("HighTempPerc", 90))));
            file.Features.Add(Feature("OLI", 0, null));
            file.Features.Add(Feature(FeatureSet.Aoc.FeatureId, 0, null, Item(FeatureSet.Aoc.Value, (FeatureSet.Aoc.Value, 350))));

            foreach (bool outdoor in new[] { false, true })
            {
                // The second device also carries MtpOutdoor, which decides whether the migrated
                // MTP feature becomes MTPOutdoor or MTPIndoor.
                var device = TestDevice.Create(31, outdoor ? new IFeatures[] { FeatureSet.Aoc, FeatureSet.MtpOutdoor } : new IFeatures[] { FeatureSet.Aoc });
                var layer = new DeviceLayer();
                layer.PhysicalDevices.Add(device);
                var content = new ConvertContent { FeatureConfigFileData = file, ReadDevice = device, WriteDevice = device, DevLayer = layer };

                var activity = new ConvertFeatureDataActivity(content, false);

                Assert.True(activity.Run());
                Assert.IsType<FailurePurpose>(activity.DonePurpose);
                // The conversion itself succeeds (MTP renamed, OLI renamed to EOL), yet every
                // converted feature also ends up in UnknownFeatures, so the activity fails and
                // DeviceFeatures is never built.
                Assert.Equal(ExitCode.ConversationFailedUnknownoldFeaturesInFile, content.LastExitCode);
                Assert.Equal(nameof(ConvertFeatureDataActivityStep.Conversion), content.StepAndGuiMessage.Item1);
                Assert.Equal(new[] { outdoor ? "MTPOutdoor" : "MTPIndoor", "EOL", FeatureSet.Aoc.FeatureId },
                    content.ConvertedFeatureConfigFileData.Select(f => f.FeatureId));
                Assert.Equal(content.ConvertedFeatureConfigFileData, content.UnknownFeatures);
                Assert.Null(content.DeviceFeatures);
            }
            // After two runs the input is unchanged (still version 0, OLI not renamed), so the
            // activity migrates a copy; that is why the same file can be reused for the second
            // device.
            Assert.Equal(0, file.Version);
            Assert.Equal("OLI", file.Features[1].FeatureId);
        }

        [Fact]
        public void ConvertFeatureDataActivity_refuses_an_empty_file_a_newer_file_and_interfaces_for_an_old_gear_type()
        {
            var device = TestDevice.Create(40, FeatureSet.LineSwitch);
            var newer = new SaveData { Version = SaveData.SAVE_DATA_VERSION + 1 };
            newer.Features.Add(Feature(FeatureSet.LineSwitch.FeatureId, 1, null));
            var interfaces = new SaveData { Version = SaveData.SAVE_DATA_VERSION };
            interfaces.Features.Add(Feature(FeatureSet.LineSwitch.FeatureId, 1, null, Item("Interface", ("Interface", 1))));

            // Three refusals: a SaveData with no features, a version above the current one (the
            // same exit code as old unknown features), and a current file whose feature carries an
            // "Interface" item.
            foreach (var (file, exitCode) in new[]
                     {
                         (new SaveData(), ExitCode.ConversationFailedNoFeaturesInFile),
                         (newer, ExitCode.ConversationFailedUnknownoldFeaturesInFile),
                         (interfaces, ExitCode.ConversationFailedInvalidFeaturesInFile),
                     })
            {
                var content = new ConvertContent { FeatureConfigFileData = file, ReadDevice = device, WriteDevice = device, DevLayer = new DeviceLayer() };
                Assert.True(new ConvertFeatureDataActivity(content, false).Run());
                Assert.Equal(exitCode, content.LastExitCode);
                Assert.Equal(nameof(ConvertFeatureDataActivityStep.Conversion), content.StepAndGuiMessage.Item1);
            }
        }

        #endregion

        #region AOC and 1-10 V values

        [Fact]
        public void The_users_AOC_value_and_1_10V_level_land_in_their_view_models()
        {
            // The casts on infos[0] and infos[1] below rely on BuildInfos returning the AOC info
            // first and the 1-10 V info second.
            var device = TestDevice.Create(33, FeatureSet.Aoc, FeatureSet.MinDimLevelOneToTenVolt);
            List<IFeatureInfo> infos = TestDevice.BuildInfos(device, new TestPrivileges(), FeatureSet.Aoc, FeatureSet.MinDimLevelOneToTenVolt);
            // One master handler per feature info, each also given the full list of infos.
            var handlers = new LinkedList<IMasterFeatureHandler>(infos.Select(i => MasterFeatureHandlerFactory.CreateMasterFeatureHandler(new List<IFeatureInfo> { i }, infos)));
            var content = new CreateContent { AocValueToWrite = 500, LightLevelToWrite = 15, ReadDevice = device, WriteDevice = device,
                DeviceFeatures = new Dictionary<IDevice, LinkedList<IMasterFeatureHandler>> { { device, handlers } } };

            var aoc = new CreateAocFeatureActivity(content, false);
            var minDim = new CreateMinDimLevel1To10VFeatureActivity(content, false);

            // The AOC activity puts 500 into the AOC view model and enables the feature; the 1-10
            // V activity then does the same with 15 through the shared content.
            Assert.True(aoc.Run());
            Assert.IsType<SuccessPurpose>(aoc.DonePurpose);
            Assert.Equal(500, ((AocViewModel)infos[0].ViewModel).AocValue.Value);
            Assert.True(infos[0].ViewModel.FeatureEnabled);
            Assert.True(minDim.Run());
            Assert.IsType<SuccessPurpose>(minDim.DonePurpose);
            Assert.Equal(15, ((MinDimLevel1To10VViewModel)infos[1].ViewModel).LightLevel.Value);
            Assert.True(infos[1].ViewModel.FeatureEnabled);
        }

        [Fact]
        public void The_users_values_are_refused_for_a_device_without_the_feature_and_when_out_of_range()
        {
            var device = TestDevice.Create(33, FeatureSet.Aoc, FeatureSet.MinDimLevelOneToTenVolt);
            List<IFeatureInfo> infos = TestDevice.BuildInfos(device, new TestPrivileges(), FeatureSet.Aoc, FeatureSet.MinDimLevelOneToTenVolt);
            var features = new Dictionary<IDevice, LinkedList<IMasterFeatureHandler>>
            {
                { device, new LinkedList<IMasterFeatureHandler>(infos.Select(i => MasterFeatureHandlerFactory.CreateMasterFeatureHandler(new List<IFeatureInfo> { i }, infos))) },
            };
            // Three refusals: a write device with no features, a device whose
            // ControlsInterfaceSelection makes the 1-10 V value unusable, and values out of range
            // (AOC 5000, level 150) for the very device that has the features.
            var withoutFeatures = new CreateContent { AocValueToWrite = 500, LightLevelToWrite = 15, WriteDevice = TestDevice.Create(34), DeviceFeatures = features };
            var withInterfaceSelection = new CreateContent { LightLevelToWrite = 15, DeviceFeatures = features,
                WriteDevice = TestDevice.Create(35, FeatureSet.MinDimLevelOneToTenVolt, FeatureSet.ControlsInterfaceSelection) };
            var outOfRange = new CreateContent { AocValueToWrite = 5000, LightLevelToWrite = 150, WriteDevice = device, DeviceFeatures = features };

            foreach (var (activity, content, step) in new (ActivitiesInterface.Activity, CreateContent, string)[]
                     {
                         (new CreateAocFeatureActivity(withoutFeatures, false), withoutFeatures, nameof(CreateAocFeatureActivityStep.CommissioningFailed)),
                         (new CreateMinDimLevel1To10VFeatureActivity(withoutFeatures, false), withoutFeatures, nameof(CreateMinDimLevel1To10VFeatureActivityStep.Failed)),
                         (new CreateMinDimLevel1To10VFeatureActivity(withInterfaceSelection, false), withInterfaceSelection, nameof(CreateMinDimLevel1To10VFeatureActivityStep.Failed)),
                         (new CreateAocFeatureActivity(outOfRange, false), outOfRange, nameof(CreateAocFeatureActivityStep.CommissioningFailed)),
                         (new CreateMinDimLevel1To10VFeatureActivity(outOfRange, false), outOfRange, nameof(CreateMinDimLevel1To10VFeatureActivityStep.Failed)),
                     })
            {
                // Both message fields are reset because one content object is shared by two
                // activities, and a step left over from the first activity would otherwise satisfy
                // the check for the second.
                content.StepAndGuiMessage = null;
                content.StepAndGuiMessageParams = null;
                Assert.True(activity.Run());
                Assert.True(activity.FinishedUnsuccessful);
                // The activity sets one of the two fields; StepAndGuiMessage is checked first,
                // with the params tuple as the fallback.
                Assert.Equal(step, content.StepAndGuiMessage?.Item1 ?? content.StepAndGuiMessageParams.Item1);
            }
            // Even the out-of-range attempts on device 33 leave both view models at 0, so a
            // refused value is never written into them.
            Assert.Equal(0, ((AocViewModel)infos[0].ViewModel).AocValue.Value);
            Assert.Equal(0, ((MinDimLevel1To10VViewModel)infos[1].ViewModel).LightLevel.Value);
        }

        [Fact]
        public void The_AOC_and_1_10V_reads_return_the_values_the_device_holds()
        {
            // The AOC bank gets 0x01, 0xF4, which reads back as 500; the 1-10 V bank gets 25, 0,
            // which reads back as 25.
            Comm.SetBytes(36, AocBank, 0, 1, 0x01, 0xF4);
            Comm.SetBytes(36, MinDimBank, 0, 1, 25, 0);
            var content = new ReadContent { ReadDevice = TestDevice.Create(36, FeatureSet.Aoc, FeatureSet.MinDimLevelOneToTenVolt) };
            var readAoc = new ReadAocValueActivity(content, false) { FeatureFactory = new FactoryBehindLicence() };
            var readMinDim = new ReadMinDimLevel1To10VActivity(content, false) { FeatureFactory = new FactoryBehindLicence() };

            foreach (ActivitiesInterface.Activity activity in new ActivitiesInterface.Activity[] { readAoc, readMinDim })
            {
                // Run only starts the read; the reply arrives when ProcessQueue runs, and
                // FinishCount of 1 shows the activity finished exactly once.
                activity.Run(0);
                Comm.ProcessQueue();
                Assert.True(activity.IsFinished);
                Assert.IsType<SuccessPurpose>(activity.DonePurpose);
                Assert.Equal(1, activity.FinishCount);
            }
            Assert.Equal(500, content.ReadAocValue);
            Assert.Equal(25, content.ReadLightLevel);
        }

        [Fact]
        public void A_read_the_privileges_refuse_ends_both_read_activities_unsuccessfully()
        {
            var content = new ReadContent { ReadDevice = TestDevice.Create(37, FeatureSet.Aoc, FeatureSet.MinDimLevelOneToTenVolt) };
            var factory = new FactoryBehindLicence();
            // Both single and group reads are denied, so neither read path can build its read
            // operation.
            factory.Privileges.Denied.UnionWith(new[] { FeatureOperation.READ, FeatureOperation.READ_GROUP });

            var readAoc = new ReadAocValueActivity(content, false) { FeatureFactory = factory };
            Assert.True(readAoc.Run(0));
            Assert.True(readAoc.FinishedUnsuccessful);
            // Item2 carries the exit code as a decimal string, which is why the code is cast to
            // int and formatted.
            Assert.Equal(((int)ExitCode.FeaturesHandler_Activity_ReadAocValueActivity_HandleReadDataResult_Read_aoc).ToString(), content.StepAndGuiMessage.Item2);

            // The refusal comes back inside the call that starts the read: the 1-10 V read sees it
            // only because its handlers are attached before the read starts.
            var readMinDim = new ReadMinDimLevel1To10VActivity(content, false) { FeatureFactory = factory };
            Assert.True(readMinDim.Run(0));
            Assert.True(readMinDim.FinishedUnsuccessful);
            Assert.Equal(((int)ExitCode.ReadMinDimLevelFailed37).ToString(), content.StepAndGuiMessage.Item2);
            // Both refused reads left nothing queued, so processing the queue does no work.
            Assert.Equal(0, Comm.ProcessQueue());
        }

        [Fact]
        public void An_unanswered_AOC_or_1_10V_read_ends_unsuccessfully_once()
        {
            // Node 38 gets no answer, so both reads complete as failures when the queue is
            // processed.
            Comm.MissingNodes.Add(38);
            var content = new ReadContent { ReadDevice = TestDevice.Create(38, FeatureSet.Aoc, FeatureSet.MinDimLevelOneToTenVolt) };
            var readAoc = new ReadAocValueActivity(content, false) { FeatureFactory = new FactoryBehindLicence() };
            var readMinDim = new ReadMinDimLevel1To10VActivity(content, false) { FeatureFactory = new FactoryBehindLicence() };

            foreach (var (activity, exitCode) in new (ActivitiesInterface.Activity, int)[]
                { (readAoc, (int)ExitCode.FeaturesHandler_Activity_ReadAocValueActivity_HandleReadDataResult_Read_aoc), (readMinDim, (int)ExitCode.ReadMinDimLevelFailed37) })
            {
                activity.Run(0);
                Comm.ProcessQueue();

                // The failed read replaces the view model too; only ActionDone's result ends the read.
                Assert.True(activity.FinishedUnsuccessful);
                Assert.Equal(1, activity.FinishCount);
                // Each activity reports its own exit code, again as a decimal string in Item2.
                Assert.Equal(exitCode.ToString(), content.StepAndGuiMessage.Item2);
            }
        }

        #endregion

        #region migration

        [Fact]
        public void An_old_feature_file_is_migrated_step_by_step_to_the_current_version()
        {
            var data = new SaveData { Version = 0, ToolVersion = "4.1" };
            data.Features.AddRange(new[]
            {
                // Novari (0 -> 1): the LED-outdoor MTP id, and the old MTP values table.
                Feature("TemperatureProtectionLEDOutdoor", 0, null, Item("Values", ("DimStart", 70), ("DimStop", 80), ("R", 75), ("HighTempPerc", 90))),
                Feature("TemperatureProtection", 0, null, Item("Values", ("DimStart", 60), ("SwitchOff", 85), ("HighTempPerc", 95))),
                // Rocko (1 -> 2): time-based Dynadimmer LED; Chickie (2 -> 3): OLI is EOL.
                Feature("DynadimmerLED", 0, null),
                Feature("OLI", 2, null),
                // Marbear (4 -> 5), Roadrunner (5 -> 6), cutoff (7 -> 8).
                Feature("ActiLumeGeneral", 0, null, Item("Values", ("Occupancy", true))),
                Feature("ActiLumeWiredMode3", 0, null, Item("GeneralValues", ("Mode", 3)), Item("GroupValues", ("Group", 1))),
                // Devil (6 -> 7), Valentine (8 -> 9).
                Feature(FeatureSet.ControlsInterfaceSelection.FeatureId, 1, null, Item(FeatureSet.ControlsInterfaceSelection.SelectedInterface,
                    (FeatureSet.ControlsInterfaceSelection.SelectedInterface, 1)), Item("AvailableInterfaces", ("Name", "Line switch"))),
                Feature(FeatureSet.Dynadim.FeatureId, 0, null),
                // Tobin (9 -> 10).
                Feature(FeatureSet.Owp.FeatureId, 0, null, Item(FeatureSet.Owp.EnabledFeatures, (FeatureSet.Owp.EnabledFeatures, FeatureSet.DaliPowerSupply.FeatureId))),
                // BobbieNill (every file): DimStop not below the device's minimum.
                Feature(FeatureSet.MtpIndoor.FeatureId, 0, null, Item(FeatureSet.MtpIndoor.Values, ("DimStop", 5))),
            });
            // The device lists LineSwitch before MinDimLevelOneToTenVolt, and its minimum dim
            // level of 10 is what raises the MtpIndoor DimStop of 5 checked at the end.
            var properties = new StandInDeviceProperties { AvailableInterfaces = { FeatureSet.LineSwitch.FeatureId, FeatureSet.MinDimLevelOneToTenVolt.FeatureId }, MinimumDimLevel = 10 };
            var device = new StandInDevice(new NetworkNode(1), null, properties) { DisplayName = "Driver", Version = "1.0" };

            // Migrates the SaveData in place, one version step after another, and returns its
            // warnings through the out list.
            FeatureFileHandler.ConvertFeatureData(data, false, device, out List<string> warnings);

            FeatureData Find(string id) => data.Features.Single(f => f.FeatureId == id);
            Assert.Equal(SaveData.SAVE_DATA_VERSION, data.Version);
            // Novari, then Rocko: an indoor device turns the outdoor MTP into the indoor one, in resistances.
            FeatureData mtp = Find("MTPIndoor");
            // The four old columns keep their order and three more are appended after them.
            Assert.Equal(new[] { "DimStart", "DimStop", "R", "HighTempPerc", "Beta", "Resistance", StringLookup.alp(26371) },
                mtp.ItemData["Values"].FeatureData.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // DimStop is no longer the temperature 80 but the resistance that
            // TemperatureToResistance gives for it.
            Assert.Equal(Calculation.TemperatureToResistance(80, ResourceAccess.IntAt(103), ResourceAccess.IntAt(104), 0), Cell(mtp, "Values", "DimStop"));
            Assert.Single(warnings);
            // The plain TemperatureProtection feature keeps its values 60, 85, 95 unchanged; only
            // the LED-outdoor id was converted.
            Assert.Equal(new object[] { 60, 85, 95 }, Find("TemperatureProtection").ItemData["Values"].FeatureData.Rows[0].ItemArray);
            Assert.Equal(false, Cell(Find("DynadimmerLED"), "TimeBased", "TimeBased"));
            // Chickie: OLI renamed, every feature at version 1.
            Assert.Equal(1, Find("EOL").FeatureVersion);
            // Every feature ends at version 1, not only the renamed EOL feature.
            Assert.All(data.Features, f => Assert.Equal(1, f.FeatureVersion));
            Assert.Equal(false, Cell(Find("ActiLumeGeneral"), "Values", "SendHvacMessages"));
            // Roadrunner: the mode number becomes the extension, with the device's defaults.
            FeatureData mode = Find(FeatureSet.ActiLumeWiredMode.FeatureId);
            Assert.Equal(3, mode.FeatureIdExtension);
            // The retention time comes from the wired-mode defaults for the device's display name
            // and version, at mode 3.
            Assert.Equal(ActiLumeWiredModeDefaultsFactory.GetDefaults(device.DisplayName, device.Version).GetRetentionTime(3), Cell(mode, "GeneralValues", "RetentionTime"));
            Assert.Equal((byte)1, Cell(mode, FeatureSet.ActiLumeWiredMode.GeneralValues, FeatureSet.ActiLumeWiredMode.DaylightRegulationCutoff));
            // Devil: interface names become feature ids; Valentine: the selected index becomes the name.
            FeatureData selection = Find(FeatureSet.ControlsInterfaceSelection.FeatureId);
            Assert.Equal(FeatureSet.LineSwitch.FeatureId, Cell(selection, "AvailableInterfaces", "Name"));
            // Index 1 picks the first available interface, LineSwitch here; in the next test the
            // same index picks MinDimLevelOneToTenVolt.
            Assert.Equal(FeatureSet.LineSwitch.FeatureId, Cell(selection, FeatureSet.ControlsInterfaceSelection.SelectedInterface, FeatureSet.ControlsInterfaceSelection.SelectedInterface));
            // Index 7 is where the Dynadim feature was added, so the override replaces it in place
            // and the list order is kept.
            Assert.Equal(FeatureSet.DynadimmerOverride.FeatureId, data.Features[7].FeatureId);
            Assert.Equal(FeatureSet.SrPowerSupply.FeatureId, Cell(Find(FeatureSet.Owp.FeatureId), FeatureSet.Owp.EnabledFeatures, FeatureSet.Owp.EnabledFeatures));
            // The saved 5 is raised to the device's minimum dim level of 10.
            Assert.Equal(10, Cell(Find(FeatureSet.MtpIndoor.FeatureId), FeatureSet.MtpIndoor.Values, "DimStop"));
        }

        [Fact]
        public void The_selected_interface_of_a_saved_device_type_is_named_from_that_type_on_the_device_layer()
        {
            // The saved device name and version match the device type added to the shared layer
            // below, and that type's first interface is MinDimLevelOneToTenVolt, while the read
            // device offers only LineSwitch.
            var data = new SaveData { Version = ResourceAccess.IntAt(46), DeviceInfo = new DeviceInfo { DeviceName = "Driver", DeviceVersion = "2.0" } };
            data.Features.Add(Feature(FeatureSet.ControlsInterfaceSelection.FeatureId, 2, null, Item(FeatureSet.ControlsInterfaceSelection.SelectedInterface,
                (FeatureSet.ControlsInterfaceSelection.SelectedInterface, 1))));
            var savedType = new StandInDevice(new NetworkNode(38), null, new StandInDeviceProperties
                { AvailableInterfaces = { FeatureSet.MinDimLevelOneToTenVolt.FeatureId, FeatureSet.LineSwitch.FeatureId } }) { DisplayName = "Driver", Version = "2.0" };
            var readDevice = new StandInDevice(new NetworkNode(39), null, new StandInDeviceProperties { AvailableInterfaces = { FeatureSet.LineSwitch.FeatureId } });
            // The layer is a shared singleton, so the added device is removed in the finally block
            // even if the conversion throws, keeping later tests from seeing it.
            DeviceLayer.GetInstance.PhysicalDevices.Add(savedType);
            try
            {
                FeatureFileHandler.ConvertFeatureData(data, false, readDevice, out List<string> warnings);
            }
            finally
            {
                DeviceLayer.GetInstance.PhysicalDevices.Remove(savedType);
            }

            // The selected interface is named from the saved type's list, not from the read
            // device's.
            Assert.Equal(FeatureSet.MinDimLevelOneToTenVolt.FeatureId,
                Cell(data.Features[0], FeatureSet.ControlsInterfaceSelection.SelectedInterface, FeatureSet.ControlsInterfaceSelection.SelectedInterface));
        }

        [Fact]
        public void A_current_file_migrates_for_a_device_without_MTP_indoor_properties_and_a_newer_file_is_refused()
        {
            var data = new SaveData { Version = SaveData.SAVE_DATA_VERSION };
            data.Features.Add(Feature(FeatureSet.MtpIndoor.FeatureId, 1, null, Item(FeatureSet.MtpIndoor.Values, ("DimStop", 5))));
            // With Properties null there is no minimum dim level to apply, so DimStop stays at 5
            // and no warning is produced.
            var device = new StandInDevice(new NetworkNode(1)) { Properties = null };

            FeatureFileHandler.ConvertFeatureData(data, false, device, out List<string> warnings);

            Assert.Empty(warnings);
            Assert.Equal(5, Cell(data.Features[0], FeatureSet.MtpIndoor.Values, "DimStop"));
            // A version above the current one makes the conversion throw instead of migrating.
            data.Version = SaveData.SAVE_DATA_VERSION + 1;
            Assert.Throws<InvalidOperationException>(() => FeatureFileHandler.ConvertFeatureData(data, false, device, out warnings));
        }

        #endregion
    }
}
