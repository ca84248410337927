/*
 * Contract of one feature's script handler as the facade uses it: the facade finds a handler by
 * FeatureId with its model's FeatureIdExtension, and matches verify results to handlers by
 * FeatureName.
 */
using System;
using System.Collections.Generic;
using FeatureGenerics;
using FeatureGenerics.Interfaces;
using FeatureGenerics.ViewModel;
using NetworkLayout;

namespace FeaturesHandler.DataHandler
{
    /// <summary>
    /// The script-side handler of one feature: privilege-checked read, write and reset on its
    /// nodes, with result events.
    /// </summary>
    public interface IScriptDataHandler
    {
        event EventHandler<ResultEventArgs> WriteDone;
        event EventHandler<ResultEventArgs> ReadDone;
        event EventHandler<HighLevelLoggingEventArgs> HighLevelLogging;
        event EventHandler<ResultEventArgs> ErrorMessage;

        /// <summary>
        /// With two handlers of the same id and extension, SetFeatureData reaches only the first,
        /// because FindIndex stops there.
        /// </summary>
        string FeatureId { get; }
        string FeatureLongName { get; }
        NetworkNode ReadNode { get; set; }
        NetworkNode WriteNode { get; set; }
        IFeatureScript Script { get; set; }
        FeatureViewModel Model { get; }
        List<UInt16> FeatureMemoryBanks { get; }

        bool CanRead();
        bool CanWrite();
        bool CanReset();
        /// <summary>
        /// SetFeatureData hands both answers on to the file handler's load.
        /// </summary>
        bool PrivilegesAllowLoadingEnabled();
        bool PrivilegesAllowLoadingConfiguration();

        void Read();
        void Write();
        void Reset();
    }
}
