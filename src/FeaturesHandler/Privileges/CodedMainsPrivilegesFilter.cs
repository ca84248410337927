/*
 * Strips the CodedMains interface from a device's interface choices. It is removed both from the
 * properties' AvailableInterfaces list and from the comma-separated "AvailableInterfaces" entry in
 * the ControlsInterfaceSelection feature parameters. Devices whose properties do not support
 * interface selection are left untouched.
 */
using System.Collections.Generic;
using System.Linq;
using DeviceLayerInterface;
using DeviceLayerInterface.FeatureProperties;
using Utility;

namespace FeaturesHandler.Privileges
{
	public static class CodedMainsPrivilegesFilter
	{
		private const string AVAILABLE_INTERFACES = "AvailableInterfaces";

		public static void FilterPrivileges(IDevice device)
		{
			if (device.DeviceProperties is IPropertiesInterfaceSelection properties)
			{
				Dictionary<string, string> featureParameters = device.GetFeatureParameters(FeatureSet.ControlsInterfaceSelection.FeatureId);
				RemoveCodedMainsFromInterfaceList(properties, featureParameters);
			}
		}

		private static void RemoveCodedMainsFromInterfaceList(IPropertiesInterfaceSelection properties, Dictionary<string, string> featureParameter)
		{
			var availableInterfaces = properties.AvailableInterfaces;
			if (availableInterfaces != null)
			{
				availableInterfaces.Remove(FeatureSet.CodedMains.FeatureId);
			}
			if (featureParameter != null && featureParameter.ContainsKey(AVAILABLE_INTERFACES))
			{
				// The comparison uses exact matches: with X as the CodedMains id, "A,X,B" becomes
				// "A,B", but an entry " X" with a space stays.
				featureParameter[AVAILABLE_INTERFACES] = string.Join(",", (from f in featureParameter[AVAILABLE_INTERFACES].Split(new char[1] { ',' })
					where f != FeatureSet.CodedMains.FeatureId
					select f).ToArray());
			}
		}
	}
}
