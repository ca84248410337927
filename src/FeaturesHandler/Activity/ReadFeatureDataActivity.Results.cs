using System.Collections.Generic;
using FeaturesHandler.MasterFeatureHandler;

namespace FeaturesHandler.Activity
{
    public partial class ReadFeatureDataActivity
    {
        /// <summary>
        /// Collects the results of the handler that finished and starts the next one. The results
        /// of a run start afresh with its first handler.
        /// </summary>
        private void FeatureHandlerActionDone(object sender, MasterFeatureHandlerResultEventArgs e)
        {
            if (_results == null || _currentFeatureHandler == _featuresToRead.First)
            {
                _results = new List<FeatureGenerics.ResultEventArgs>();
            }

            _results.AddRange(e.ResultEventArgs);

            ReadNextFeature();
        }
    }
}
