using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using CommLayer;
using DatabaseHandler.EcoFactoryLink;
using DevLayer;
using FeatureGenerics;
using FeatureGenerics.DataHandler;
using FeatureGenerics.ViewModel;
using FeaturesHandler.FeatureFactories;
using FeaturesHandler.ViewModel;
using NetworkLayout;
using Utility;
using Xunit;

namespace FeaturesHandler.Tests
{
    /// <summary>
    /// Factory link and the luminaire name it reads and writes: the default
    /// feature of the factory, initialised as the host does it (FeaturesHandlerInitializers, which
    /// synchronises it with the cloud stand-in when the device does not report the feature itself).
    /// </summary>
    [Collection("CommunicationStandIn")]
    public class FactoryLinkTests
    {
        /// <summary>
        /// Item names of the luminaire and its version, used as table, column and item names in
        /// feature file data.
        /// </summary>
        private static readonly string L = FeatureSet.EcoFactoryLink.Luminaire;
        private static readonly string V = FeatureSet.EcoFactoryLink.LuminaireVersion;

        /// <summary>
        /// A device at 8903 with no features; the name test checks the bytes written to this
        /// address.
        /// </summary>
        private readonly StandInDevice _device = new StandInDevice(new NetworkNode(8903), null, new StandInDeviceProperties());

        public FactoryLinkTests()
        {
            CommunicationManager.Instance.Clear();
        }

        private static LocalCloudDatabaseHandler Cloud(int daysOld, params string[] typeAndVersion)
        {
            var cloud = new LocalCloudDatabaseHandler();
            // Expects type and version in pairs. Each entry's CreateDate lies daysOld days back,
            // which is what the data failure flag looks at.
            for (int i = 0; i < typeAndVersion.Length; i += 2)
                cloud.LuminaireTypes.Add(new LuminaireType { IdLuminaire12Nc = typeAndVersion[i], LuminaireVersion = typeAndVersion[i + 1], CreateDate = DateTime.Now.AddDays(-daysOld) });
            return cloud;
        }

        private static List<IFeatureInfo> Infos()
        {
            var infos = new List<IFeatureInfo>();
            new AdvancedFeatureFactory().AddDefaultFeatures(infos, new TestPrivileges());
            return infos;
        }

        private FactoryLinkViewModelData Synchronized(List<IFeatureInfo> infos, ICloudDatabaseHandler cloud)
        {
            new FeaturesHandlerInitializers().InitViewModelsAndDataHandlers(_device, infos, cloud);
            // Assert.Single also checks that the factory added exactly one default feature.
            return (FactoryLinkViewModelData)Assert.Single(infos).ViewModel;
        }

        private static List<Success> Results(IFeatureDataHandlerFacade facade)
        {
            var results = new List<Success>();
            // Writes and reads share one list, so its order is the order in which they complete.
            facade.WriteDone += (s, e) => results.Add(e.Success);
            facade.ReadDone += (s, e) => results.Add(e.Success);
            return results;
        }

        private static FeatureItemData Item(string name, string value)
        {
            // The table, its only column and the item share one name, and the table holds exactly
            // one row.
            var table = new DataTable(name);
            table.Columns.Add(name, typeof(string));
            table.Rows.Add(value);
            return new FeatureItemData { ItemName = name, FeatureData = table };
        }

        [Fact]
        public void FeatureFileDataLoadsIntoTheViewModelAndSavesBackTheSame()
        {
            List<IFeatureInfo> infos = Infos();
            FactoryLinkViewModelData model = Synchronized(infos, Cloud(1, "9290-011-001", "2", "9290-011-002", "1"));
            var file = new FeatureData(FeatureSet.EcoFactoryLink.FeatureId, null, model.FeatureVersion);
            file.ItemData.Add(L, Item(L, "9290-011-002"));
            file.ItemData.Add(V, Item(V, "1"));

            Assert.True(infos[0].DataHandlerFacade.SetFeatureData(file, true));
            Assert.Equal("9290-011-002", model.Luminaire.Value);
            Assert.Equal("1", model.LuminaireVersion.Value);

            Assert.True(infos[0].FileHandler.IsDataValidForSaving());
            FeatureData saved = infos[0].FileHandler.GetFeatureData(true);
            // The saved data keeps the loaded id, extension and version, and its items in the
            // order L then V, each with one row holding the loaded value.
            Assert.Equal((file.FeatureId, file.FeatureIdExtension, file.FeatureVersion), (saved.FeatureId, saved.FeatureIdExtension, saved.FeatureVersion));
            Assert.Equal(new[] { L, V }, saved.ItemData.Keys);
            foreach (string key in new[] { L, V })
                Assert.Equal(file.ItemData[key].FeatureData.Rows[0][key], Assert.Single(saved.ItemData[key].FeatureData.Rows.Cast<DataRow>())[key]);
        }

        [Fact]
        public void FileDataOfALuminaireTheCloudDoesNotListIsRefused()
        {
            List<IFeatureInfo> infos = Infos();
            FactoryLinkViewModelData model = Synchronized(infos, Cloud(1, "9290-011-001", "2"));
            var file = new FeatureData(FeatureSet.EcoFactoryLink.FeatureId, null, model.FeatureVersion);
            file.ItemData.Add(L, Item(L, "9290-011-001"));
            file.ItemData.Add(V, Item(V, "3"));

            // Version 3 is not listed for this type, so the load is refused and the synchronised
            // version 2 stays.
            Assert.False(infos[0].DataHandlerFacade.SetFeatureData(file, true));
            Assert.Equal("2", model.LuminaireVersion.Value);
        }

        [Fact]
        public void SynchronizingTwiceListsEachTypeOnceSortedAsTheCodeSorts()
        {
            // The types differ in case (b-200 and B-100), so their order depends on the comparison
            // the code reads from its resources.
            LocalCloudDatabaseHandler cloud = Cloud(1, "b-200", "1", "a-100", "2", "B-100", "1");
            List<IFeatureInfo> infos = Infos();
            Synchronized(infos, cloud);
            // A second run over the same infos must not list any type twice.
            FactoryLinkViewModelData model = Synchronized(infos, cloud);

            var comparison = (StringComparison)ResourceAccess.IntAt(3);
            var expected = cloud.LuminaireTypes.Select(t => Tuple.Create(t.IdLuminaire12Nc, t.LuminaireVersion)).ToList();
            // Sorts by type first and by version only between equal types, with the same
            // comparison for both.
            expected.Sort((x, y) => string.Compare(x.Item1, y.Item1, comparison) != 0 ? string.Compare(x.Item1, y.Item1, comparison) : string.Compare(x.Item2, y.Item2, comparison));
            Assert.Equal(expected, model.Luminaires);
            // The first entry of the sorted list becomes the selected luminaire and version.
            Assert.Equal(expected[0].Item1, model.Luminaire.Value);
            Assert.Equal(expected[0].Item2, model.LuminaireVersion.Value);
            Assert.False(model.DataFailure);
            Assert.True(model.IsValid);
        }

        [Fact]
        public void CloudDataOlderThanAWeekIsFlaggedAsAFailure()
        {
            // A list dated 8 days back sets DataFailure, while the 1-day lists above leave it
            // false.
            Assert.True(Synchronized(Infos(), Cloud(8, "9290-011-001", "2")).DataFailure);
        }

        [Fact]
        public void StatusCheckMarksAnEmptyRequiredValueAndPassesACompleteOne()
        {
            FactoryLinkViewModelData model = Synchronized(Infos(), Cloud(1, "9290-011-001", "2"));

            // An empty version counts as missing: it gets Information status with its message, and
            // the model becomes invalid.
            model.LuminaireVersion.Value = string.Empty;
            model.Validate();
            Assert.Equal(ParameterStatus.Information, model.LuminaireVersion.Status);
            Assert.Equal(FeaturesHandler.Strings.LocalizedText08, model.LuminaireVersion.StatusMessage);
            Assert.False(model.IsValid);

            model.LuminaireVersion.Value = "2";
            model.Validate();
            Assert.Equal(ParameterStatus.Valid, model.Luminaire.Status);
            Assert.Equal(ParameterStatus.Valid, model.LuminaireVersion.Status);
            Assert.True(model.IsValid);
        }

        // The luminaire name, through the factory link's facade.

        [Fact]
        public void LuminaireNameWrittenThroughTheFacadeLandsInItsFieldAndReadsBack()
        {
            const string longName = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ", shortName = "LUM-12NC 9290 011 234";
            List<IFeatureInfo> infos = Infos();
            FactoryLinkViewModelData model = Synchronized(infos, Cloud(1, longName, "1", shortName, "1"));
            new FeaturesHandlerInitializers().InitDataHandlerScript(_device, infos[0], StringLookup.Get(30087));
            List<Success> results = Results(infos[0].DataHandlerFacade);

            // The 36-character name is cut to its first 32 characters, while the 21-character name
            // fits as it is. Both are listed by the cloud, so Validate accepts them.
            foreach ((string name, string field) in new[] { (longName, "0123456789ABCDEFGHIJKLMNOPQRSTUV"), (shortName, shortName) })
            {
                model.Luminaire.Value = name;
                model.Validate();
                infos[0].DataHandlerFacade.Write();
                CommunicationManager.Instance.ProcessQueue();
                // The field is 33 bytes at offset 3 of bank 0xCF82, with NUL bytes after the text.
                Assert.Equal(Encoding.ASCII.GetBytes(field.PadRight(33, '\0')), CommunicationManager.Instance.GetBytes(8903, 0xCF82, 3, 33));

                // Emptied so that the read has to refill the name from the device.
                model.Luminaire.Value = string.Empty;
                infos[0].DataHandlerFacade.Read();
                CommunicationManager.Instance.ProcessQueue();
                Assert.Equal(field, model.Luminaire.Value);
            }
            // Write, read, write, read, all successful, in that order.
            Assert.Equal(Enumerable.Repeat(Success.SUCCESSFUL, 4), results);
        }

        [Fact]
        public void LuminaireReadWithoutARowKeepsTheNameReadBefore()
        {
            StandInDevice device = TestDevice.Create(8904, FeatureSet.EcoFactoryLink);
            // Here the device itself reports the feature and its script id, and initialisation
            // runs without a cloud handler.
            device.ScriptIds[(FeatureSet.EcoFactoryLink.FeatureId, null)] = StringLookup.Get(30087);
            List<IFeatureInfo> infos = Infos();
            new FeaturesHandlerInitializers().InitViewModelsAndDataHandlers(device, infos);
            // The name is written at offset 3 of bank 0xCF82 without padding.
            CommunicationManager.Instance.SetBytes(8904, 0xCF82, 3, Encoding.ASCII.GetBytes("LUM-12NC 9290 011 234"));
            List<Success> results = Results(infos[0].DataHandlerFacade);

            infos[0].DataHandlerFacade.Read();
            CommunicationManager.Instance.ProcessQueue();
            // From here on the node no longer answers, so the second read fails.
            CommunicationManager.Instance.MissingNodes.Add(8904);
            infos[0].DataHandlerFacade.Read();
            CommunicationManager.Instance.ProcessQueue();

            Assert.Equal(new[] { Success.SUCCESSFUL, Success.NOT_SUCCESSFUL }, results);
            // The failed read leaves the name from the first read in place.
            Assert.Equal("LUM-12NC 9290 011 234", ((FactoryLinkViewModelData)infos[0].ViewModel).Luminaire.Value);
        }
    }
}
