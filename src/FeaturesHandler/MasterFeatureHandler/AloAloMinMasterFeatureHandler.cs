/*
 * Drives read, write, verify and reset of the selected features, with a special rule for the Alo
 * and AloMin pair during writes. AloMin is ordered ahead of the other features. When Alo is
 * written and AloMin exists but is not among the features being handled, AloMin is first read and
 * compared with Alo. The write goes ahead only if AloMin does not exceed Alo. The flag
 * _writeAloMinWithoutAlo is cleared each time the list is built, and it makes
 * InvokeViewModelChanges refresh only the Alo view model.
 */
using System.Collections.Generic;
using System.Linq;
using CommLayerInterface;
using FeatureAlo;
using FeatureAloMin;
using FeatureGenerics;
using Languages;
using Utility;

namespace FeaturesHandler.MasterFeatureHandler
{
	public class AloAloMinMasterFeatureHandler : MasterFeatureHandlerBase
	{
		private IFeatureInfo _aloMinFeatureInfo;

		private bool _writeAloMinWithoutAlo;

		protected override IEnumerable<IFeatureInfo> GetFeatureInfosToHandle(bool ignoreWrittenFeatures = false, bool ignoreSoftwareOnlyFeatures = false)
		{
			_writeAloMinWithoutAlo = false;
			// Sorting the boolean descending puts AloMin first. LINQ ordering is stable, so the
			// other features keep their original order.
			return from f in FeatureInfos
				where (!ignoreWrittenFeatures || !f.IsWrittenToDevice) && (!ignoreSoftwareOnlyFeatures || !f.IsSoftwareOnlyFeature) && f.Selected
				orderby f.FeatureSettings.FeatureId == FeatureSet.AloMin.FeatureId descending
				select f;
		}

		protected override void HandleNextFeatureInfo(LinkedListNode<IFeatureInfo> feature)
		{
			IFeatureInfo featureInfo = feature.Value;
			if (featureInfo == null)
			{
				return;
			}
			CurrentFeatureInfoHandled = featureInfo;
			switch (Status)
			{
			case ReadWriteStatus.Write:
			case ReadWriteStatus.WriteAndVerify:
			case ReadWriteStatus.WriteOnly:
				// This falls through to a plain write unless three things hold: the feature is
				// Alo, AloMin is not among the features to handle, and AloMin exists among all
				// features.
				if (featureInfo.FeatureSettings.FeatureId != FeatureSet.Alo.FeatureId || !FeatureInfosToHandle.All(f => f.FeatureSettings.FeatureId != FeatureSet.AloMin.FeatureId) || !FeatureInfos.Any(f => f.FeatureSettings.FeatureId == FeatureSet.AloMin.FeatureId))
				{
					break;
				}
				_writeAloMinWithoutAlo = true;
				_aloMinFeatureInfo = FeatureInfos.First(f => f.FeatureSettings.FeatureId == FeatureSet.AloMin.FeatureId);
				// The handlers are swapped so the AloMin read result reaches the local check
				// instead of base.CommunicationDone. The callback swaps them back.
				_aloMinFeatureInfo.DataHandlerFacade.ReadDone -= base.CommunicationDone;
				_aloMinFeatureInfo.DataHandlerFacade.ReadDone += _aloMinFeatureInfo_DataHandlerFacade_CommunicationDone;
				_aloMinFeatureInfo.DataHandlerFacade.Read();
				return;
			case ReadWriteStatus.Read:
				featureInfo.DataHandlerFacade.Read();
				return;
			case ReadWriteStatus.Verify:
				featureInfo.DataHandlerFacade.Verify();
				return;
			case ReadWriteStatus.Reset:
				featureInfo.DataHandlerFacade.Reset();
				return;
			default:
				return;
			}
			// This is reached only through the break above, which covers ordinary writes.
			WriteAloMinFeatureInfo(featureInfo);
		}

		protected override void InvokeViewModelChanges()
		{
			if (_writeAloMinWithoutAlo)
			{
				// Only the Alo view model is refreshed, asynchronously, and the action is reported
				// done here instead of through the base handling.
				FeatureInfosToHandle.First(f => f.FeatureSettings.FeatureId == FeatureSet.Alo.FeatureId).ViewModel.InvokeViewModelChanged(invokeAsync: true);
				InvokeActionDone();
			}
			else
			{
				base.InvokeViewModelChanges();
			}
		}

		private void _aloMinFeatureInfo_DataHandlerFacade_CommunicationDone(object sender, ResultEventArgs e)
		{
			// The handlers are restored first, on success and failure alike, so later AloMin reads
			// report to the base handler again.
			_aloMinFeatureInfo.DataHandlerFacade.ReadDone -= _aloMinFeatureInfo_DataHandlerFacade_CommunicationDone;
			_aloMinFeatureInfo.DataHandlerFacade.ReadDone += base.CommunicationDone;
			if (e.Success != Success.SUCCESSFUL)
			{
				base.CommunicationDone(this, e);
				return;
			}
			AloViewModel aloViewModel = (AloViewModel)CurrentFeatureInfoHandled.ViewModel;
			AloMinViewModel aloMinViewModel = (AloMinViewModel)_aloMinFeatureInfo.ViewModel;
			// With AloMin 60 and Alo 50 the write fails with a message. With 50 and 50 it
			// proceeds, since equal values are allowed.
			if (aloMinViewModel.AloMinValue.Value > aloViewModel.AloValue.Value)
			{
				e.Success = Success.Fail;
				e.Message = MasterFeatureHandlerStrings.AloValueLowerThenAloMinValue;
				base.CommunicationDone(this, e);
			}
			else
			{
				WriteAloMinFeatureInfo(CurrentFeatureInfoHandled);
			}
		}

		private void WriteAloMinFeatureInfo(IFeatureInfo featureInfo)
		{
			// In WriteOnly status a plain write is used, even when verifying is requested.
			if (Status == ReadWriteStatus.WriteOnly)
			{
				featureInfo.DataHandlerFacade.Write();
			}
			else if (WriteAndVerify || RecoveryExecuting)
			{
				featureInfo.DataHandlerFacade.WriteAndVerify();
			}
			else
			{
				featureInfo.DataHandlerFacade.Write();
			}
		}
	}
}
