using System.Collections.Generic;
using FeatureGenerics;
using FeaturesHandler.MasterFeatureHandler;

namespace FeaturesHandler.Activity
{
    public partial class WriteFeatureDataActivity
    {
        /// <summary>
        /// Collects the results of the group that finished and starts the next group, or ends the
        /// write after the last one. The results of a run start afresh with its first group.
        /// </summary>
        private void FeatureHandler_ActionDone(object sender, MasterFeatureHandlerResultEventArgs e)
        {
            if (_results == null || _currentFeatureHandler == _currentFeatureHandler.List.First)
            {
                _results = new List<ResultEventArgs>();
            }

            _results.AddRange(e.ResultEventArgs);

            var next = _currentFeatureHandler.Next;
            if (next != null)
            {
                FeatureHandle(next);
                return;
            }

            FeaturesHandleComplete();
        }
    }
}
