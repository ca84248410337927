namespace FeaturesHandler
{
    using DataHandler;

    using FeatureGenerics;
    using FeatureGenerics.DataHandler;

    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Reads, writes, verifies and resets one feature (or one combined feature) and reports the
    /// results through its events.
    /// </summary>
    public interface IFeatureDataHandlerFacade
    {
        event EventHandler<ResultEventArgs> ReadDone;
        event EventHandler<ResultEventArgs> WriteDone;
        event EventHandler<ResultEventArgs> VerifyDone;
        event EventHandler<HighLevelLoggingEventArgs> HighLevelLogging;
        event EventHandler<ResultEventArgs> ErrorMessage;

        bool CanRead { get; }
        bool CanWrite { get; }
        bool CanSave { get; }
        bool CanLoad { get; }
        bool CanReset { get; }

        List<IScriptDataHandler> ScriptHandlers { get; }

        void Read();
        void Write();
        void Reset();
        void WriteAndVerify();
        void Verify();

        bool SetFeatureData(FeatureData featureData, bool validate);
    }
}
