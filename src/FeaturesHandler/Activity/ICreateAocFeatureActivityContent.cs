using System;
using System.Collections.Generic;
using ActivitiesInterface;
using DeviceLayerInterface;
using FeaturesHandler.MasterFeatureHandler;

namespace FeaturesHandler.Activity
{
	/// <summary>
	/// Steps of the <see cref="CreateAocFeatureActivity"/>.
	/// </summary>
	public enum CreateAocFeatureActivityStep
	{
		Initializing,
		CommissioningFailed
	}

	/// <summary>
	/// Everything the <see cref="CreateAocFeatureActivity"/> reads and fills in.
	/// </summary>
	public interface ICreateAocFeatureActivityContent : IActivityContent
	{
		/// <summary>
		/// The AOC value the user chose, or null to write nothing.
		/// </summary>
		int? AocValueToWrite { get; }

		IDevice ReadDevice { get; }

		IDevice WriteDevice { get; }

		/// <summary>
		/// The handlers of each device; the AOC feature among them gets the value.
		/// </summary>
		Dictionary<IDevice, LinkedList<IMasterFeatureHandler>> DeviceFeatures { get; }


		/// <summary>
		/// Name of the step, the message to show and its parameters.
		/// </summary>
		Tuple<string, string, object[]> StepAndGuiMessageParams { get; set; }
	}
}
