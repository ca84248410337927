using System.Collections.Generic;
using System.Linq;
using Utility;

namespace FeaturesHandler.MasterFeatureHandler
{
    /// <summary>
    /// Builds the master feature handler of a group of features.
    /// </summary>
    public static class MasterFeatureHandlerFactory
    {
        /// <summary>
        /// Builds the handler of the features in own. ALO gets the handler that writes it only when
        /// it is not below ALO-min, and that handler also holds the ALO-min feature of all; an
        /// ALO-min alone gets no handler when all holds ALO, since the ALO handler carries it. No
        /// feature thus sits in two handlers. Returns null when own holds no feature.
        /// </summary>
        public static IMasterFeatureHandler CreateMasterFeatureHandler(List<IFeatureInfo> own, List<IFeatureInfo> all)
        {
            if (!own.Any())
            {
                return null;
            }

            IFeatureInfo aloMin = all.FirstOrDefault(f => IsFeature(f, FeatureSet.AloMin.FeatureId));
            bool ownAlo = own.Any(f => IsFeature(f, FeatureSet.Alo.FeatureId));
            bool allAlo = all.Any(f => IsFeature(f, FeatureSet.Alo.FeatureId));

            if (!ownAlo && allAlo && own.All(f => IsFeature(f, FeatureSet.AloMin.FeatureId)))
            {
                return null;
            }

            MasterFeatureHandlerBase handler = ownAlo ? new AloAloMinMasterFeatureHandler() : new MasterFeatureHandlerBase();
            foreach (IFeatureInfo featureInfo in own)
            {
                handler.AddFeatureInfo(featureInfo);
            }

            if (ownAlo && aloMin != null && !own.Contains(aloMin))
            {
                handler.AddFeatureInfo(aloMin);
            }

            return handler;
        }

        private static bool IsFeature(IFeatureInfo featureInfo, string featureId)
        {
            return featureInfo.FeatureSettings.FeatureId == featureId;
        }
    }
}
