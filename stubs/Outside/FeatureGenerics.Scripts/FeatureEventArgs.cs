// Stand-in for the outside FeatureGenerics.Scripts.FeatureEventArgs: the end of a script step.
using System;

namespace FeatureGenerics.Scripts
{
    public class FeatureEventArgs : EventArgs
    {
        public FeatureEventArgs(string featureName, bool result)
        {
            FeatureName = featureName;
            Result = result;
        }

        /// <summary>The name under which the finished step was queued.</summary>
        public string FeatureName { get; set; }

        /// <summary>True when the step succeeded.</summary>
        public bool Result { get; set; }
    }
}
