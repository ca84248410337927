/*
 * Builds, for one device, a linked list of master feature handlers from the features the device
 * reports and the feature settings to write. Both sets of settings go through the workflow feature
 * factory, and the write list is then adjusted by EnsureRequiredFeatureSettings. The resulting
 * infos are merged by feature id and extension, and each merged info is offered to the handler
 * factory and flagged selected when it is one being written.
 */
using System.Collections.Generic;
using System.Linq;
using DeviceLayerInterface;
using FeaturesHandler;
using FeaturesHandler.FeatureFactories;
using FeaturesHandler.MasterFeatureHandler;
using Utility;

internal static class FeatureHandlerBuilder
{
	public static LinkedList<IMasterFeatureHandler> BuildMasterFeatureHandlers(List<IFeatureSettings> featuresToWrite, IDevice readDevice)
	{
		IFeatureFactory workflowFeatureFactory =
			FeatureFactoryFactory.GetWorkflowFeatureFactory();
		List<IFeatureInfo> readFeatureInfos = Enumerable.ToList<IFeatureInfo>(
			workflowFeatureFactory.InitializeFeatures(readDevice.Features, readDevice));
		List<IFeatureInfo> featureInfos =
			workflowFeatureFactory.InitializeFeatures(featuresToWrite, readDevice);
		// Runs after featureInfos was built; the factory merged the same OccupancyDaylight and
		// FieldTaskTuning settings, so the Where below keeps the FttOsdh info in their place.
		EnsureRequiredFeatureSettings(featuresToWrite);
		// Keeps only infos whose settings are still in featuresToWrite after the call above, so
		// infos built from the OccupancyDaylight and FieldTaskTuning settings it removed are
		// dropped.
		List<IFeatureInfo> featureInfosToWriteAndResume = Enumerable.ToList<IFeatureInfo>(Enumerable.Where<IFeatureInfo>(
			featureInfos, delegate(IFeatureInfo f)
			{
				return featuresToWrite.Contains(f.FeatureSettings);
			}));
		// Union keeps the first of equal items, so when a read info and a written info share id
		// and extension, the read one stays and the written one is discarded.
		List<IFeatureInfo> featureInfoUnion = Enumerable.ToList<IFeatureInfo>(Enumerable.Union<IFeatureInfo>(readFeatureInfos, featureInfosToWriteAndResume,
			new FeatureInfoComparer()));
		List<IFeatureInfo> allFeatureInfos = new List<IFeatureInfo>(featureInfoUnion);
		LinkedList<IMasterFeatureHandler> masterFeatureHandlers = new LinkedList<IMasterFeatureHandler>();

		foreach (IFeatureInfo info in allFeatureInfos)
		{
			// Matching by id and extension against the write set still flags a read info that
			// displaced its written twin in the union.
			info.Selected = Enumerable.Any<IFeatureInfo>(featureInfosToWriteAndResume,
				delegate(IFeatureInfo f)
				{
					return f.Feature.FeatureId == info.Feature.FeatureId &&
					       f.FeatureSettings.FeatureIdExtension == info.FeatureSettings.FeatureIdExtension;
				});
			IMasterFeatureHandler masterFeatureHandlerToWriteWith =
				MasterFeatureHandlerFactory.CreateMasterFeatureHandler(
					new List<IFeatureInfo>
					{
						info
					}, allFeatureInfos);
			// Each call gets one info plus the full merged list; a null result is skipped, so the
			// list can be shorter than allFeatureInfos.
			if (masterFeatureHandlerToWriteWith != null)
			{
				masterFeatureHandlers.AddLast(masterFeatureHandlerToWriteWith);
			}
		}
		return masterFeatureHandlers;
	}

	/// <summary>
	/// Replaces an OccupancyDaylight setting of version 2 or later and a FieldTaskTuning setting of
	/// version 1 or later, as the factory merges them, with
	/// one FttOsdh version 1 setting; if either is missing the list is left unchanged.
	/// </summary>
	public static void EnsureRequiredFeatureSettings(List<IFeatureSettings> features)
	{
		// Only the first match of each kind counts: with OccupancyDaylight v2 and FieldTaskTuning
		// v1, [OD, FTT, Aoc] becomes [Aoc, FttOsdh v1], while OccupancyDaylight v1 leaves the list
		// as it is.
		IFeatureSettings occupancyDaylightSettings = features.FirstOrDefault(delegate(IFeatureSettings f)
		{
			return f.FeatureId == FeatureSet.OccupancyDaylight.FeatureId && f.FeatureVersion >= 2;
		});
		IFeatureSettings fieldTaskTuningSettings = features.FirstOrDefault(delegate(IFeatureSettings f)
		{
			return f.FeatureId == FeatureSet.FieldTaskTuning.FeatureId && f.FeatureVersion >= 1;
		});
		if (occupancyDaylightSettings == null || fieldTaskTuningSettings == null)
		{
			return;
		}
		features.Add(new FeatureSettings(FeatureSet.FttOsdh.FeatureId, 1, null));
		features.Remove(occupancyDaylightSettings);
		features.Remove(fieldTaskTuningSettings);
	}

	private class FeatureInfoComparer : IEqualityComparer<IFeatureInfo>
	{
		public bool Equals(IFeatureInfo x, IFeatureInfo y)
		{
			return x.FeatureSettings.FeatureId == y.FeatureSettings.FeatureId && x.FeatureSettings.FeatureIdExtension == y.FeatureSettings.FeatureIdExtension;
		}

		public int GetHashCode(IFeatureInfo obj)
		{
			// Hashing the joined text makes id 12 with extension 3 and id 1 with extension 23
			// share a hash; Equals still tells them apart, so this only slows lookups.
			return string.Concat(obj.FeatureSettings.FeatureId, obj.FeatureSettings.FeatureIdExtension).GetHashCode();
		}
	}
}
