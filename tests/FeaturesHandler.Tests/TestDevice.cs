using System.Collections.Generic;
using System.Linq;
using DevLayer;
using FeaturesHandler;
using FeaturesHandler.FeatureFactories;
using NetworkLayout;
using Utility;

namespace FeaturesHandler.Tests
{
    /// <summary>The test's own licence answers: everything allowed except the operations in Denied.</summary>
    internal sealed class TestPrivileges : FeaturePrivileges
    {
        public HashSet<FeatureOperation> Denied { get; } = new HashSet<FeatureOperation>();

        public bool IsShowAllowedOnFeature(PrivilegeFeature feature) => true;

        public bool IsOperationAllowedOnFeature(PrivilegeFeature feature, FeatureOperation operation) => !Denied.Contains(operation);
    }

    /// <summary>Builds a stand-in device and, behind the licence, its feature infos.</summary>
    internal static class TestDevice
    {
        /// <summary>A stand-in device at this node address reporting these features (version 1 unless given).</summary>
        public static StandInDevice Create(int address, params IFeatures[] features)
        {
            return new StandInDevice(new NetworkNode(address),
                features.Select(f => (IFeatureSettings)new FeatureSettings(f.FeatureId, 1)));
        }

        /// <summary>
        /// The infos the factory builds for these features of the device with the given privileges
        /// (BuildFeatureGroup, the seam behind the licence), initialised on the device's node.
        /// </summary>
        public static List<IFeatureInfo> BuildInfos(StandInDevice device, FeaturePrivileges privileges, params IFeatures[] features)
        {
            var infos = new List<IFeatureInfo>();
            new WorkflowFeatureFactory().BuildFeatureGroup(features.ToList(), ref infos, device.Features, privileges);
            new FeaturesHandlerInitializers().InitViewModelsAndDataHandlers(device, infos);
            return infos;
        }
    }
}
