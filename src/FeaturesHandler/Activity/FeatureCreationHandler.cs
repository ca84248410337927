using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ActivitiesInterface;
using FeatureGenerics.DataHandler;
using Languages;
using Utility;
using Utility.Device;

namespace FeaturesHandler.Activity
{
	#region CreateAocFeatureActivity

	/// <summary>
	/// Activity for creating a AOC feature and writing it to the device.
	/// </summary>
	public class CreateAocFeatureActivity : ActivitiesInterface.Activity
	{
		readonly ICreateAocFeatureActivityContent _activityContent;

			
		/// <summary>
		/// Initializes the activity, should never be called explicitly but from the <see cref="ActivitiesInterface.ActivityFactory"/>.
		/// </summary>
		public CreateAocFeatureActivity(ICreateAocFeatureActivityContent activityContent, bool waitForUserInput)
			: base(activityContent, waitForUserInput)
		{
			_activityContent = activityContent;
		}
		
		
		/// <summary>
		/// The name of the activity.
		/// </summary>
		public override string Name
		{
			get
			{
				return Strings.LocalizedText03;
			}
		}


		/// <summary>
		/// Resets the activity for another run.
		/// </summary>
		protected override void ResetActivity()
		{
			// Puts the step back to Initializing so the next run starts from the beginning.
			_activityContent.SetCurrentStep(Enum.GetName(typeof(CreateAocFeatureActivityStep), CreateAocFeatureActivityStep.Initializing));
		}


		/// <summary>
		/// Prepares the communication and runs the activity's command.
		/// </summary>
		protected override void RunActivity()
		{
			#region Abort if...
			// A null value means the user chose not to write. The device is left untouched and the
			// step still counts as a success.
			if (_activityContent.AocValueToWrite == null)
			{
				// Success at this point since user chose not to write anything
				InvokeDone(new SuccessPurpose());
				return;
			} 
			
			// Abort if feature is not supported
			if (!_activityContent.WriteDevice.Features.Exists(x => x.FeatureId == FeatureSet.Aoc.FeatureId))
			{
				_activityContent.StepAndGuiMessage = new Tuple<string, string>(Enum.GetName(typeof(CreateAocFeatureActivityStep), CreateAocFeatureActivityStep.CommissioningFailed), Strings.ux_FeatureNotSupported.ToString());
				FinishAsUnsuccessful();
				return;
			}
			#endregion

			var featureHandlers = new List<string>();

			// Construct feature to write..
			var feature = CreateFeatureData();
			var firstLogCreated = false;

			// Every entry of DeviceFeatures is written with the same FeatureData instance.
			foreach (var device in _activityContent.DeviceFeatures)	// Handle possibility of several device features
			{
				// SingleOrDefault gives null when this entry has no AOC feature info, and the
				// entry is skipped. It throws if one entry holds more than one AOC feature info.
				var otherDeviceFeature = device.Value.SelectMany(f => f.FeatureInfos).SingleOrDefault(x => x.FeatureSettings.FeatureId.Equals(FeatureSet.Aoc.FeatureId));
				if (otherDeviceFeature != null)
				{
					// Only the first matching feature is logged, as an example of the old and new
					// id, extension and version. Later matches are written but not listed.
					if (!firstLogCreated)	// Help log to understand what feature look like
					{
						featureHandlers.Add(string.Format(Strings.sys_FeatureId, feature.FeatureId, feature.FeatureIdExtension, feature.FeatureVersion) + string.Format(Strings.sys_SetToTheNewValueO, otherDeviceFeature.FeatureSettings.FeatureId, otherDeviceFeature.FeatureSettings.FeatureIdExtension, otherDeviceFeature.FeatureSettings.FeatureVersion));
						firstLogCreated = true;
					}

					// A failed write stops the loop at once. Entries written before it keep the
					// new value, and no summary log is written.
					if (!otherDeviceFeature.DataHandlerFacade.SetFeatureData(feature, true))
					{
						_activityContent.StepAndGuiMessageParams = new Tuple<string, string, object[]>(Enum.GetName(typeof(CreateAocFeatureActivityStep), CreateAocFeatureActivityStep.CommissioningFailed), Strings.ID_AocFeatureStateFailed.ToString(), new object[] { Strings.ID_AocFeatureStateFailed, FeatureSet.Aoc.LongName });
						FinishAsUnsuccessful();
						return;
					}
				}
			}

			// The summary is logged only after every matching entry was written. If no entry
			// matched, the list is empty and the step still reports success.
			InvokeLoggableEvent(string.Format(Strings.sys_ReadDevice, _activityContent.ReadDevice) + string.Format(Strings.sys_WriteDevice ,_activityContent.WriteDevice) + Strings.sys_TooFollowingFeatureHandlersHaveBeenModified + string.Join(Environment.NewLine, featureHandlers.ToArray()), LoggableEventArgs.Levels.Info, LoggableEventArgs.Type.UsabilityMessage);

			InvokeDone(new SuccessPurpose());
		}

		
		/// <summary>
		/// Creates the data needed in the <see cref="FeatureData"/> in order to write to the device.
		/// </summary>
		FeatureData CreateFeatureData()
		{
			// The AOC data is always built as version 1, whatever version the device reports.
			var featureData = new FeatureData(FeatureSet.Aoc.FeatureId, featureVersion: 1);

			// Each item is a one-row, one-column table. The table name, column name and ItemData
			// key are all the same item name.
			var aocEnabledTable = new DataTable(FeatureSet.Aoc.Enabled);
			aocEnabledTable.Columns.Add(FeatureSet.Aoc.Enabled, typeof(bool));
			// AOC is always written as enabled. Only the value comes from the user.
			aocEnabledTable.Rows.Add(true);

			var aocEnabled = new FeatureItemData
			{
				ItemName = FeatureSet.Aoc.Enabled,
				FeatureData = aocEnabledTable
			};


			featureData.ItemData.Add(aocEnabled.ItemName,aocEnabled);


			var aocValueTable = new DataTable(FeatureSet.Aoc.Value);
			aocValueTable.Columns.Add(FeatureSet.Aoc.Value, typeof(int));
			// AocValueToWrite is non-null here, because a null value returned early. The column is
			// typed int, so the value must convert to int when the row is added.
			aocValueTable.Rows.Add(_activityContent.AocValueToWrite);

			var aocValue = new FeatureItemData
			{
				ItemName = FeatureSet.Aoc.Value,
				FeatureData = aocValueTable
			};

			featureData.ItemData.Add(aocValue.ItemName, aocValue);

			return featureData;
		}

	}
	#endregion
	
	#region CreateMinDimLevel1To10VFeatureActivity

	/// <summary>
	/// Activity for creating a minimum dim level 1-10V feature and writing it to the device.
	/// </summary>
	public class CreateMinDimLevel1To10VFeatureActivity : ActivitiesInterface.Activity
	{
		readonly ICreateMinDimLevel1To10VFeatureActivityContent _activityContent;

			
		/// <summary>
		/// Initializes the activity, should never be called explicitly but from the <see cref="ActivitiesInterface.ActivityFactory"/>.
		/// </summary>
		public CreateMinDimLevel1To10VFeatureActivity(ICreateMinDimLevel1To10VFeatureActivityContent activityContent, bool waitForUserInput)
			: base(activityContent, waitForUserInput)
		{
			_activityContent = activityContent;
		}
		
		
		/// <summary>
		/// The name of the activity.
		/// </summary>
		public override string Name
		{
			get
			{
				return Strings.LocalizedText04;
			}
		}


		/// <summary>
		/// Resets the activity for another run.
		/// </summary>
		protected override void ResetActivity()
		{
			_activityContent.SetCurrentStep(Enum.GetName(typeof(CreateMinDimLevel1To10VFeatureActivityStep), CreateMinDimLevel1To10VFeatureActivityStep.Initializing));
		}


		/// <summary>
		/// Prepares the communication and runs the activity's command.
		/// </summary>
		protected override void RunActivity()
		{
			// Success at this point since user chose not to write anything
			if (_activityContent.LightLevelToWrite == null)
			{
				InvokeDone(new SuccessPurpose());
				return;
			}

			// Abort if feature is not supported
			if (_activityContent.WriteDevice.Features.Exists(x => x.FeatureId == FeatureSet.MinDimLevelOneToTenVolt.FeatureId) == false)
			{
				_activityContent.StepAndGuiMessage = new Tuple<string, string>(Enum.GetName(typeof(CreateMinDimLevel1To10VFeatureActivityStep), CreateMinDimLevel1To10VFeatureActivityStep.Failed), Strings.ux_FeatureNotSupported.ToString());
				FinishAsUnsuccessful();
				return;
			}

			// Abort if ControlsInterfaceSelection feature is present
			if (_activityContent.WriteDevice.Features.Exists(x => x.FeatureId == FeatureSet.ControlsInterfaceSelection.FeatureId))
			{
				_activityContent.StepAndGuiMessageParams = new Tuple<string, string, object[]>(Enum.GetName(typeof(CreateMinDimLevel1To10VFeatureActivityStep), CreateMinDimLevel1To10VFeatureActivityStep.Failed), Strings.ID_FeatureNotSupported.ToString(), new object[] { Strings.ID_FeatureNotSupported, FeatureSet.MinDimLevelOneToTenVolt.LongName });
				FinishAsUnsuccessful();
				return;
			}

			var featureHandlers = new List<string>();
			// Find cannot return null here, because the Exists check above already stopped the run
			// when the feature is missing. The version comes from the write device, so the data is
			// built for the version that device reports.
			var version = _activityContent.WriteDevice.Features.Find(x => x.FeatureId == FeatureSet.MinDimLevelOneToTenVolt.FeatureId).FeatureVersion;
			var feature = CreateFeatureData(version);

			var firstLogCreated = false;
			foreach (var device in _activityContent.DeviceFeatures)	// Handle possibility of several device features
			{
				// Gives null when an entry lacks the feature, and that entry is skipped. It throws
				// if one entry holds the feature more than once.
				var otherDeviceFeature = device.Value.SelectMany(f => f.FeatureInfos).SingleOrDefault(x => x.FeatureSettings.FeatureId.Equals(FeatureSet.MinDimLevelOneToTenVolt.FeatureId));
				if (otherDeviceFeature != null)
				{
					// Only the first match is logged, as an example of the ids and versions.
					if (!firstLogCreated)	// Help log to understand what feature look like
					{
						featureHandlers.Add(string.Format(Strings.sys_FeatureId, feature.FeatureId, feature.FeatureIdExtension, feature.FeatureVersion) + string.Format(Strings.sys_SetToTheNewValueO, otherDeviceFeature.FeatureSettings.FeatureId, otherDeviceFeature.FeatureSettings.FeatureIdExtension, otherDeviceFeature.FeatureSettings.FeatureVersion));
						firstLogCreated = true;
					}

					// A failed write stops at this entry. Earlier entries stay written and no
					// summary is logged.
					if (!otherDeviceFeature.DataHandlerFacade.SetFeatureData(feature, true))
					{
						_activityContent.StepAndGuiMessageParams = new Tuple<string, string, object[]>(Enum.GetName(typeof(CreateMinDimLevel1To10VFeatureActivityStep), CreateMinDimLevel1To10VFeatureActivityStep.Failed), Strings.ID_AocFeatureStateFailed.ToString(), new object[] { Strings.ID_AocFeatureStateFailed, FeatureSet.MinDimLevelOneToTenVolt.LongName });
						FinishAsUnsuccessful();
						return;
					}
				}
			}

			InvokeLoggableEvent(string.Format(Strings.sys_ReadDevice, _activityContent.ReadDevice) + string.Format(Strings.sys_WriteDevice ,_activityContent.WriteDevice) + Strings.sys_TooFollowingFeatureHandlersHaveBeenModified + string.Join(Environment.NewLine, featureHandlers.ToArray()), LoggableEventArgs.Levels.Info, LoggableEventArgs.Type.UsabilityMessage);

			InvokeDone(new SuccessPurpose());
		}

		
		/// <summary>
		/// Creates the data needed in the <see cref="FeatureData"/> in order to write to the device.
		/// </summary>
		FeatureData CreateFeatureData(int featureVersion)
		{
			var featureData = new FeatureData(FeatureSet.MinDimLevelOneToTenVolt.FeatureId, featureVersion: featureVersion );

			var minDimEnabledTable = new DataTable(FeatureSet.MinDimLevelOneToTenVolt.Enabled);
			minDimEnabledTable.Columns.Add(FeatureSet.MinDimLevelOneToTenVolt.Enabled, typeof(bool));
			// The feature is always written as enabled.
			minDimEnabledTable.Rows.Add(true);

			var minDimEnabled = new FeatureItemData
			{
				ItemName = FeatureSet.MinDimLevelOneToTenVolt.Enabled,
				FeatureData = minDimEnabledTable
			};


			var minDimLevelTable = new DataTable(FeatureSet.MinDimLevelOneToTenVolt.MinDimLevel);
			minDimLevelTable.Columns.Add(FeatureSet.MinDimLevelOneToTenVolt.MinDimLevel, typeof(int));
			// LightLevelToWrite is non-null here, since a null value returned early. It must
			// convert to int for this column.
			minDimLevelTable.Rows.Add(_activityContent.LightLevelToWrite);

			var minDimLevel = new FeatureItemData
			{
				ItemName = FeatureSet.MinDimLevelOneToTenVolt.MinDimLevel,
				FeatureData = minDimLevelTable
			};

			var minDimEnabledDimToOffTable = new DataTable(FeatureSet.MinDimLevelOneToTenVolt.EnabledDimToOff);
			minDimEnabledDimToOffTable.Columns.Add(FeatureSet.MinDimLevelOneToTenVolt.EnabledDimToOff, typeof(bool));
			// Dim-to-off is always written as false. The user sets only the level.
			minDimEnabledDimToOffTable.Rows.Add(false);

			var minDimEnabledDimToOff = new FeatureItemData
			{
				ItemName = FeatureSet.MinDimLevelOneToTenVolt.EnabledDimToOff,
				FeatureData = minDimEnabledDimToOffTable
			};

			// Build the feature data object..
			featureData.ItemData.Add(minDimEnabled.ItemName, minDimEnabled);
			featureData.ItemData.Add(minDimLevel.ItemName, minDimLevel);
			featureData.ItemData.Add(minDimEnabledDimToOff.ItemName, minDimEnabledDimToOff);

			return featureData;
		}

	}
	#endregion

}
