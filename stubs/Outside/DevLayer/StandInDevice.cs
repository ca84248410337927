// Stand-in device the host builds: a node, its feature settings, its properties and the script id
// of each feature (and the parameters of each feature). Its properties object implements every
// FeatureProperties interface with settable members. A device is not rebuilt: reads and writes go
// to the communication stand-in's memory banks of its node, and its communication set-up reports
// done from the communication stand-in's queue.
using System;
using System.Collections.Generic;
using System.Linq;
using CommLayerInterface;
using DeviceLayerInterface;
using DeviceLayerInterface.FeatureProperties;
using NetworkLayout;
using Utility;

namespace DevLayer
{
    public class StandInDevice : IDevice
    {
        public StandInDevice(NetworkNode node, IEnumerable<IFeatureSettings> features = null, StandInDeviceProperties properties = null)
        {
            Node = node;
            Features = features?.ToList() ?? new List<IFeatureSettings>();
            Properties = properties ?? new StandInDeviceProperties();
        }

        public event EventHandler<StatusEventArgs> CommInitializationDone;

        public List<IFeatureSettings> Features { get; }
        public NetworkNode Node { get; set; }
        public string DisplayName { get; set; }
        public string Version { get; set; }
        public string DiagnosticsFileContent { get; set; }

        /// <summary>The settable properties object (also IDeviceProperties and every FeatureProperties interface).</summary>
        public StandInDeviceProperties Properties { get; set; }

        public IDeviceProperties DeviceProperties => Properties;

        /// <summary>Script id of each feature, keyed by feature id (and extension, when given).</summary>
        public Dictionary<(string FeatureId, int? Extension), string> ScriptIds { get; } = new Dictionary<(string, int?), string>();

        /// <summary>The device parameters of each feature, keyed by feature id.</summary>
        public Dictionary<string, Dictionary<string, string>> FeatureParameters { get; } = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>The last access level set.</summary>
        public int AccessLevel { get; private set; }

        /// <summary>How often LoadDeviceValues was called.</summary>
        public int LoadDeviceValuesCount { get; private set; }

        public bool HasFeature(string featureId, int? featureIdExtension = null)
        {
            return Features.Any(f => f.FeatureId == featureId && (featureIdExtension == null || f.FeatureIdExtension == featureIdExtension));
        }

        /// <summary>The script id set for the feature and extension, else for the feature; null when none.</summary>
        public string GetFeatureScriptId(string featureId, int? featureIdExtension = null)
        {
            if (ScriptIds.TryGetValue((featureId, featureIdExtension), out string id)) return id;
            return ScriptIds.TryGetValue((featureId, null), out id) ? id : null;
        }

        public Dictionary<string, string> GetFeatureParameters(string featureId)
        {
            return FeatureParameters.TryGetValue(featureId, out Dictionary<string, string> parameters) ? parameters : null;
        }

        public void SetAccessLevel(int accessLevel)
        {
            AccessLevel = accessLevel;
        }

        public void LoadDeviceValues(bool forceReload)
        {
            LoadDeviceValuesCount++;
        }

        /// <summary>
        /// Reports done from the communication stand-in's queue, as a device answers later: the
        /// listeners hooked when the queue is processed get it.
        /// </summary>
        public void InitializeCommunication(ReadWriteStatus status)
        {
            CommLayer.CommunicationManager.Instance.QueueJob(() => CommInitializationDone?.Invoke(this, new StatusEventArgs()));
        }

        public override string ToString() => DisplayName + " " + Node;
    }

    /// <summary>Settable device properties, implementing every FeatureProperties interface.</summary>
    public class StandInDeviceProperties : IDeviceProperties, IPropertiesInterfaceSelection, IPropertiesDynadimmer,
        IPropertiesMtpIndoor, IPropertiesDiagnostics
    {
        public bool SupportsWriteProtectionError { get; set; }
        public bool? AutoResetEnergyConsumedEnabled { get; set; }
        public List<string> AvailableInterfaces { get; set; } = new List<string>();
        public bool SupportsAmpDim { get; set; }
        public bool SupportsMinDimLevel { get; set; }
        public bool SupportsLineSwitch { get; set; }
        public bool? ShowOverride { get; set; }
        public int? MinimumDimLevel { get; set; }
        public int? NtcBeta { get; set; }
        public int? NtcResistance { get; set; }
    }
}
