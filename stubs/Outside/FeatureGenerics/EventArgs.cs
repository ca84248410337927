// Stand-in for the outside FeatureGenerics event arguments: the result of a feature action
// (ResultEventArgs) and the per-step log entry (HighLevelLoggingEventArgs).
using System;
using CommLayerInterface;
using NetworkLayout;

namespace FeatureGenerics
{
    public class ResultEventArgs : EventArgs
    {
        public ResultEventArgs()
        {
        }

        public ResultEventArgs(string featureName, Success success, string message, CommunicationAction communicationAction)
        {
            FeatureName = featureName;
            Success = success;
            Message = message;
            CommunicationAction = communicationAction;
        }

        public string FeatureName { get; set; }
        public Success Success { get; set; }
        public string Message { get; set; }
        public CommunicationAction CommunicationAction { get; set; }
    }

    public class HighLevelLoggingEventArgs : EventArgs
    {
        public bool Succes { get; set; }
        public CommunicationState State { get; set; }
        public string FeatureSet { get; set; }
        public string FeatureName { get; set; }
        public NetworkAddress Addr { get; set; }
        public DateTime TimeStamp { get; set; }
    }
}
