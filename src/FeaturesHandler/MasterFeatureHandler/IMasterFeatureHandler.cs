using System;
using System.Collections.Generic;
using CommLayerInterface;
using FeatureGenerics;

namespace FeaturesHandler.MasterFeatureHandler
{
    /// <summary>
    /// Runs one operation over a group of features and reports one result for the group.
    /// </summary>
    public interface IMasterFeatureHandler
    {
        /// <summary>
        /// Raised when every feature of the group has been handled.
        /// </summary>
        event EventHandler<MasterFeatureHandlerResultEventArgs> ActionDone;

        List<IFeatureInfo> FeatureInfos { get; }

        void AddFeatureInfo(IFeatureInfo featureInfo);

        void SetDataHandlerFacadeEvents(IFeatureInfo featureInfo, EventHandler<HighLevelLoggingEventArgs> highLevelLoggingHandler = null, EventHandler<ResultEventArgs> errorMessageHandler = null);

        void RemoveDataHandlerFacadeEvents(IFeatureInfo featureInfo, EventHandler<HighLevelLoggingEventArgs> highLevelLoggingHandler = null, EventHandler<ResultEventArgs> errorMessageHandler = null);

        void HandleFeatureInfos(ReadWriteStatus status, bool recoveryExecuting = false, bool writeAndVerify = false, bool ignoreWrittenFeatures = false, bool ignoreSoftwareOnlyFeatures = false);
    }
}
