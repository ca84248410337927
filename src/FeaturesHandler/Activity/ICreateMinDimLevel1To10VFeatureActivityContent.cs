using System;
using System.Collections.Generic;
using ActivitiesInterface;
using DeviceLayerInterface;
using FeaturesHandler.MasterFeatureHandler;

namespace FeaturesHandler.Activity
{
	/// <summary>
	/// Steps of the <see cref="CreateMinDimLevel1To10VFeatureActivity"/>.
	/// </summary>
	public enum CreateMinDimLevel1To10VFeatureActivityStep
	{
		Initializing,
		Failed
	}

	/// <summary>
	/// Everything the <see cref="CreateMinDimLevel1To10VFeatureActivity"/> reads and fills in.
	/// </summary>
	public interface ICreateMinDimLevel1To10VFeatureActivityContent : IActivityContent
	{
		/// <summary>
		/// The 1-10V minimum dim level the user chose, or null to write nothing.
		/// </summary>
		int? LightLevelToWrite { get; }

		IDevice ReadDevice { get; }

		IDevice WriteDevice { get; }

		/// <summary>
		/// The handlers of each device; the 1-10V feature among them gets the level.
		/// </summary>
		Dictionary<IDevice, LinkedList<IMasterFeatureHandler>> DeviceFeatures { get; }


		/// <summary>
		/// Name of the step, the message to show and its parameters.
		/// </summary>
		Tuple<string, string, object[]> StepAndGuiMessageParams { get; set; }
	}
}
