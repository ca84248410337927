using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CommLayer;
using DatabaseHandler.EcoFactoryLink;
using DevLayer;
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
    /// Factory link (job 26): the default feature of the factory, initialised as the host does it
    /// (FeaturesHandlerInitializers, which synchronises it with the cloud stand-in when the device
    /// does not report the feature itself).
    /// </summary>
    [Collection("CommunicationStandIn")]
    public class FactoryLinkTests
    {
        private static readonly string L = FeatureSet.EcoFactoryLink.Luminaire;
        private static readonly string V = FeatureSet.EcoFactoryLink.LuminaireVersion;

        private readonly StandInDevice _device = new StandInDevice(new NetworkNode(8903), null, new StandInDeviceProperties());

        public FactoryLinkTests()
        {
            CommunicationManager.Instance.Clear();
        }

        private static LocalCloudDatabaseHandler Cloud(int daysOld, params string[] typeAndVersion)
        {
            var cloud = new LocalCloudDatabaseHandler();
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
            return (FactoryLinkViewModelData)Assert.Single(infos).ViewModel;
        }

        private static FeatureItemData Item(string name, string value)
        {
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

            Assert.False(infos[0].DataHandlerFacade.SetFeatureData(file, true));
            Assert.Equal("2", model.LuminaireVersion.Value);
        }

        [Fact]
        public void SynchronizingTwiceListsEachTypeOnceSortedAsTheCodeSorts()
        {
            LocalCloudDatabaseHandler cloud = Cloud(1, "b-200", "1", "a-100", "2", "B-100", "1");
            List<IFeatureInfo> infos = Infos();
            Synchronized(infos, cloud);
            FactoryLinkViewModelData model = Synchronized(infos, cloud);

            var comparison = (StringComparison)ResourceAccess.IntAt(3);
            var expected = cloud.LuminaireTypes.Select(t => Tuple.Create(t.IdLuminaire12Nc, t.LuminaireVersion)).ToList();
            expected.Sort((x, y) => string.Compare(x.Item1, y.Item1, comparison) != 0 ? string.Compare(x.Item1, y.Item1, comparison) : string.Compare(x.Item2, y.Item2, comparison));
            Assert.Equal(expected, model.Luminaires);
            Assert.Equal(expected[0].Item1, model.Luminaire.Value);
            Assert.Equal(expected[0].Item2, model.LuminaireVersion.Value);
            Assert.False(model.DataFailure);
            Assert.True(model.IsValid);
        }

        [Fact]
        public void CloudDataOlderThanAWeekIsFlaggedAsAFailure()
        {
            Assert.True(Synchronized(Infos(), Cloud(8, "9290-011-001", "2")).DataFailure);
        }

        [Fact]
        public void StatusCheckMarksAnEmptyRequiredValueAndPassesACompleteOne()
        {
            FactoryLinkViewModelData model = Synchronized(Infos(), Cloud(1, "9290-011-001", "2"));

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

        [Fact]
        public void LuminaireReadWithoutARowLeavesTheModelAlone()
        {
            StandInDevice device = TestDevice.Create(8904, FeatureSet.EcoFactoryLink).WithScriptId(FeatureSet.EcoFactoryLink.FeatureId, StringLookup.Get(30087));
            List<IFeatureInfo> infos = Infos();
            new FeaturesHandlerInitializers().InitViewModelsAndDataHandlers(device, infos);
            var script = Assert.IsAssignableFrom<LuminaireFeatureBase>(infos[0].ScriptHandler.Script);
            infos[0].DataHandlerFacade.Read();
            CommunicationManager.Instance.ProcessQueue();

            CommunicationManager.Instance.MissingNodes.Add(8904);
            script.ResetLuminaireTable(device.Node);
            CommunicationManager.Instance.ProcessQueue();

            Assert.Equal(string.Empty, ((FactoryLinkViewModelData)infos[0].ViewModel).Luminaire.Value);
        }
    }
}
