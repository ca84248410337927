using System;
using System.Collections.Generic;
using System.Linq;
using CommLayer;
using DevLayer;
using FeatureGenerics;
using FeaturesHandler.DataHandler;
using FeaturesHandler.DataHandler.EnergyMeter;
using FeaturesHandler.MasterFeatureHandler;
using FeaturesHandler.ViewModel;
using NetworkLayout;
using Utility;
using Xunit;

namespace FeaturesHandler.Tests
{
    /// <summary>
    /// The energy meter of the selected device through TabbedFeatureFactory, and behind the
    /// licence through the same join with the test's own privileges. The device stand-in holds the
    /// meter in bank 0xC803 and answers the reset command (bank 0xC802, command 0x04) by zeroing
    /// the resettable counter (0x0A..0x0F).
    /// </summary>
    public class EnergyTests : IDisposable
    {
        private const ushort MeterBank = 0xC803;
        /// <summary>
        /// Equals the six bytes 00 00 00 01 23 45 that MeterDevice writes at offset 0x04, read as
        /// one number: 74565.
        /// </summary>
        private const int Total = 0x012345;
        /// <summary>
        /// Equals the six bytes 00 00 00 00 0A BC at offset 0x0A: 2748.
        /// </summary>
        private const int Resettable = 0x0ABC;
        private static readonly CommunicationManager Comm = CommunicationManager.Instance;
        /// <summary>
        /// Filled by every handler passed through Watched; Run empties it before each action.
        /// </summary>
        private readonly List<ResultEventArgs> _done = new List<ResultEventArgs>();

        public EnergyTests()
        {
            Comm.Clear();
            Comm.CommandExecuted += OnCommand;
        }

        public void Dispose()
        {
            // OnCommand is static, so each constructor adds one more subscription; without this
            // removal, earlier test instances would leave extra ones behind.
            Comm.CommandExecuted -= OnCommand;
            DeviceLayer.GetInstance.SelectedDevice = null;
        }

        private static void OnCommand(object sender, CommandEventArgs e)
        {
            // Only the reset command with parameter byte 7 at zero zeroes the six-byte resettable
            // counter at 0x0A..0x0F. A later read then gives 0 for Energy while the total at 0x04
            // stays 0x012345.
            if (e.MemoryBank == 0xC802 && e.Command == 0x04 && e.Parameters[7] == 0x00)
                Comm.SetBytes(e.Node.Address.Value, MeterBank, 0x0A, new byte[6]);
        }

        /// <summary>A selected device with the meter (script id the stand-in's own placeholder) and its bytes.</summary>
        private static StandInDevice MeterDevice(int version, string scriptId)
        {
            // The node address is 6700 plus the feature version, so versions 1, 2 and 4 give 6701,
            // 6702 and 6704. AutoResetEnergyConsumedEnabled is what the factory read later shows
            // as AutoResetEnergy.
            var device = new StandInDevice(new NetworkNode(6700 + version), new[] { new FeatureSettings(FeatureSet.EnergyMeter.FeatureId, version, null) },
                new StandInDeviceProperties { AutoResetEnergyConsumedEnabled = true });
            // Stored under the feature id with no extension; BehindTheLicence fetches it back
            // through GetFeatureScriptId.
            device.ScriptIds[(FeatureSet.EnergyMeter.FeatureId, null)] = scriptId;
            DeviceLayer.GetInstance.SelectedDevice = device;
            int node = device.Node.Address.Value;
            // The six-byte total (0x012345) at 0x04 and the six-byte resettable counter (0x0ABC)
            // at 0x0A, back to back.
            Comm.SetBytes(node, MeterBank, 0x04, 0x00, 0x00, 0x00, 0x01, 0x23, 0x45, 0x00, 0x00, 0x00, 0x00, 0x0A, 0xBC);
            // Five bytes at 0x10 giving 0x012C, the 300 read as power.
            Comm.SetBytes(node, MeterBank, 0x10, 0x00, 0x00, 0x00, 0x01, 0x2C);
            // Unit codes are hidden (code - ResourceAccess.IntAt(87)); the stand-in's own offset gives kWh and Wh.
            Comm.SetBytes(node, MeterBank, 0x15, (byte)(ResourceAccess.IntAt(87) + 2), (byte)ResourceAccess.IntAt(87));
            // Six bytes at 0x17 giving 7, which the version 4 test reads as apparent energy.
            Comm.SetBytes(node, MeterBank, 0x17, 0x00, 0x00, 0x00, 0x00, 0x00, 0x07);
            return device;
        }

        /// <summary>Joined as GetEnergyMeterDataHandler joins it, with the test's privileges.</summary>
        private IEnergyMeterDataHandler BehindTheLicence(StandInDevice device)
        {
            // Features[0] is the single feature that MeterDevice gives the device.
            int version = device.Features[0].FeatureVersion;
            FeaturePrivileges privileges = new TestPrivileges();
            var viewModel = new EnergyMeterViewModel(FeatureSet.EnergyMeter.FeatureId, FeatureSet.EnergyMeter.ShortName, version);
            // The device properties are copied into the view model before the feature is built on
            // it.
            EnergyMeterPropertyMapper.MapProperties(device.DeviceProperties, viewModel);
            var feature = new EnergyMeterFeature(viewModel, version);
            IScriptDataHandler scriptDataHandler = new ScriptDataHandler(feature, privileges, default(ApplicationProfile), false);
            // For an id the factory does not know, this is null and the feature is left without a
            // script (see the last test).
            var script = ScriptFactory.CreateScript(device.GetFeatureScriptId(FeatureSet.EnergyMeter.FeatureId), Comm);
            if (script != null) feature.Script = script;
            // Both reads and writes go to the selected device's node.
            feature.ReadNode = device.Node;
            feature.WriteNode = device.Node;
            var master = new MasterFeatureHandlerBase();
            master.AddFeatureInfo(new FeatureInfo(scriptDataHandler, null, FeatureSet.EnergyMeter, viewModel, version, privileges));
            return Watched(new EnergyMeterMasterFeatureHandlerWrapper(master, DeviceLayer.GetInstance));
        }

        private IEnergyMeterDataHandler Watched(IEnergyMeterDataHandler handler)
        {
            handler.ActionDone += (s, e) => _done.Add(e);
            return handler;
        }

        private ResultEventArgs Run(Action action)
        {
            _done.Clear();
            action();
            // The handler's requests wait in the queue until ProcessQueue answers them, so the
            // result arrives here on the test thread. Assert.Single fails if the action raised no
            // result or more than one.
            Comm.ProcessQueue();
            return Assert.Single(_done);
        }

        [Fact]
        public void ReadThroughTheLicenceEndsWithTheRefusal()
        {
            // This test alone goes through the factory with the default application profile. The
            // read is refused: the result is Ok with the refusal text, and no meter value arrives.
            StandInDevice device = MeterDevice(2, StringLookup.Get(30275));
            IEnergyMeterDataHandler handler = Watched(TabbedFeatureFactory.GetEnergyMeterDataHandler(DeviceLayer.GetInstance, Comm, default(ApplicationProfile)));

            ResultEventArgs result = Run(handler.Read);

            Assert.Equal(Success.Ok, result.Success);
            Assert.Equal(CommunicationAction.Read, result.CommunicationAction);
            Assert.Equal(DataHandlerStrings.ResourceText11, result.Message);
            Assert.Equal(0UL, handler.EnergyMeterViewModel.Energy.Value);
            Assert.True(handler.EnergyMeterViewModel.AutoResetEnergy);
            Assert.Equal(2, device.AccessLevel);
        }

        [Fact]
        public void ReadGivesTheDeviceValuesAndGetValuesListsThemWithUnits()
        {
            IEnergyMeterDataHandler handler = BehindTheLicence(MeterDevice(2, StringLookup.Get(30305)));

            ResultEventArgs result = Run(handler.Read);

            Assert.Equal(Success.ReceivedAndDecoded, result.Success);
            EnergyMeterViewModel model = handler.EnergyMeterViewModel;
            Assert.Equal((ulong)Resettable, model.Energy.Value);
            Assert.Equal((ulong)Total, model.EnergyTotal.Value);
            Assert.Equal(300UL, model.ActualPowerConsumption.Value);
            List<EnergyMeterValue> values = model.GetValues();
            // The order is resettable counter, total, power. The units come from the two unit
            // bytes at 0x15.
            Assert.Equal(new ulong?[] { Resettable, Total, 300 }, values.Select(v => v.DisplayValue));
            Assert.Equal(new[] { Strings.EMVD_KWH, Strings.EMVD_WHR, StringsViewModel.LocalizedText36 }, values.Select(v => v.DisplayUnit));
            Assert.Equal(new[] { 1, 0, 1 }, values.Select(v => v.DisplayNumberOfDecimalDigits));
        }

        [Fact]
        public void ResetSendsTheCommandAndTheResettableCounterReadsBackAsZero()
        {
            StandInDevice device = MeterDevice(2, StringLookup.Get(30258));
            IEnergyMeterDataHandler handler = BehindTheLicence(device);
            Run(handler.Read);
            // A read has filled the model first, and the reset runs with ResetEnabled switched on.
            handler.EnergyMeterViewModel.ResetEnabled.Value = true;

            ResultEventArgs result = Run(handler.Reset);

            Assert.Equal(Success.ReceivedAndDecoded, result.Success);
            Assert.Equal(CommunicationAction.Write, result.CommunicationAction);
            // The command byte 0x04 landed at offset 0x0C of bank 0xC802, the write that OnCommand
            // answers by zeroing the counter.
            Assert.Equal(0x04, Comm.GetBytes(device.Node.Address.Value, 0xC802, 0x0C, 1)[0]);
            Assert.Equal(0UL, handler.EnergyMeterViewModel.Energy.Value);
            // A second read shows the zero comes from the device's bytes and not only from the
            // view model, while the total is untouched.
            Run(handler.Read);
            Assert.Equal(0UL, handler.EnergyMeterViewModel.Energy.Value);
            Assert.Equal((ulong)Total, handler.EnergyMeterViewModel.EnergyTotal.Value);
        }

        /// <summary>
        /// Each script id the factory knows reads its own part of the meter's layout (the unit
        /// script's id is read above, the values script's below).
        /// </summary>
        [Theory]
        [InlineData(30258, 1, false)]
        [InlineData(30275, 2, true)]
        public void TheScriptOfEachScriptIdReadsItsLayout(int scriptId, int version, bool power)
        {
            IEnergyMeterDataHandler handler = BehindTheLicence(MeterDevice(version, StringLookup.Get(scriptId)));

            Assert.Equal(Success.ReceivedAndDecoded, Run(handler.Read).Success);

            EnergyMeterViewModel model = handler.EnergyMeterViewModel;
            Assert.Equal((ulong)Resettable, model.Energy.Value);
            Assert.Equal((ulong)Total, model.EnergyTotal.Value);
            // Version 1 with its script leaves power at 0, while version 2 reads the 300 stored at
            // 0x10.
            Assert.Equal(power ? 300UL : 0UL, model.ActualPowerConsumption.Value);
        }

        [Fact]
        public void TheValuesScriptReadsTheWholeBlock()
        {
            IEnergyMeterDataHandler handler = BehindTheLicence(MeterDevice(4, StringLookup.Get(30326)));

            Assert.Equal(Success.ReceivedAndDecoded, Run(handler.Read).Success);

            EnergyMeterViewModel model = handler.EnergyMeterViewModel;
            Assert.Equal((ulong)Total, model.ActiveEnergyConsumption.Value);
            Assert.Equal((ulong)Resettable, model.ActiveEnergyResettableConsumption.Value);
            Assert.Equal(300UL, model.ActivePowerConsumption.Value);
            Assert.Equal(7UL, model.ApparentEnergyConsumption.Value);
            // Version 4 lists nine values, against three for version 2 in the test above.
            Assert.Equal(9, model.GetValues().Count);
        }

        [Fact]
        public void AnUnknownScriptIdGivesNoScriptAndTheReadFails()
        {
            // Because the factory gives null, BehindTheLicence leaves the script unset, and the
            // read ends Ok with a failure text instead of decoded values.
            Assert.Null(ScriptFactory.CreateScript("NoSuchScript", Comm));
            IEnergyMeterDataHandler handler = BehindTheLicence(MeterDevice(2, "NoSuchScript"));

            ResultEventArgs result = Run(handler.Read);

            Assert.Equal(Success.Ok, result.Success);
            Assert.Equal(DataHandlerStrings.ResourceText19, result.Message);
        }
    }
}
