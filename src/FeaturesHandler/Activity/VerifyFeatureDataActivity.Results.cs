using System.Collections.Generic;
using FeatureGenerics;
using FeaturesHandler.MasterFeatureHandler;

namespace FeaturesHandler.Activity
{
    public partial class VerifyFeatureDataActivity
    {
        /// <summary>
        /// Collects the results of the handler that finished and verifies the next one, or
        /// evaluates all results after the last one. The results of a run start afresh with its
        /// first handler.
        /// </summary>
        private void OnMasterFeatureHandlerActionDone(object sender, MasterFeatureHandlerResultEventArgs e)
        {
            if (_results == null || _currentFeatureHandler == _featuresWrittenToDevicesHandlers.First)
            {
                _results = new List<ResultEventArgs>();
            }

            _results.AddRange(e.ResultEventArgs);

            LinkedListNode<IMasterFeatureHandler> next = _currentFeatureHandler.Next;
            if (next != null)
            {
                StartHandlingFeature(next);
                return;
            }

            EvaluateResults();
        }
    }
}
