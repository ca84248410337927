/*
 * Runs reads and resets of the energy meter feature through a general master feature handler. Read
 * and Reset each raise the selected device's access level, register facade events for every
 * feature info, subscribe a completion callback that removes itself, and then start a batch read
 * or write. On completion, the callback removes the facade events and rebuilds
 * EnergyMeterViewModel from the first feature info's view model. It then folds the per-feature
 * results into one success value and one deduplicated message, and raises ActionDone. A Reset
 * before any completed read runs a read instead, so the caller sees a Read action.
 */
using System;
using System.Linq;
using CommLayerInterface;
using DeviceLayerInterface;
using FeatureGenerics;
using FeatureGenerics.ViewModel;
using FeaturesHandler.MasterFeatureHandler;
using FeaturesHandler.ViewModel;
using Utility;

namespace FeaturesHandler.DataHandler.EnergyMeter
{
    public class EnergyMeterMasterFeatureHandlerWrapper : IEnergyMeterDataHandler
    {
        #region Constants

        private const int AFTERSALE_ACCESS_LEVEL = 2;

        #endregion
        #region Fields

        /// <summary>
        /// Shared by Read and Reset; its FeatureInfos list and ActionDone event carry both the
        /// request and its completion.
        /// </summary>
        private readonly IMasterFeatureHandler _masterFeatureHandler;

        /// <summary>
        /// Used only for its SelectedDevice when raising the access level.
        /// </summary>
        private readonly IDeviceLayer _deviceLayer;

        #endregion
        #region Construct

        public EnergyMeterMasterFeatureHandlerWrapper(IMasterFeatureHandler masterFeatureHandler, IDeviceLayer deviceLayer)
        {
            _masterFeatureHandler = masterFeatureHandler;
            _deviceLayer = deviceLayer;
        }

        #endregion

        #region IEnergyMeterDataHandler Members

        public event EventHandler<ResultEventArgs> ActionDone;

        /// <summary>
        /// Null until the first read or reset completes; each completion replaces it with a newly
        /// built instance.
        /// </summary>
        public EnergyMeterViewModel EnergyMeterViewModel { get; private set; }

        public int ScriptVersion { get; set; }

        public void Read()
        {
            // Set access level to AftSale (2), the Energy Meter has information which is not collected / send at a lower level.
            SetAccessLevel(AFTERSALE_ACCESS_LEVEL);

            foreach (var info in _masterFeatureHandler.FeatureInfos)
            {
                // Registers facade events for each feature info with no handlers before the batch
                // starts; the completion callbacks remove them the same way.
                _masterFeatureHandler.SetDataHandlerFacadeEvents(info, null, null);
            }

            // Subscribed just before the batch starts and removed by the callback itself, so one
            // completed read notifies this wrapper once.
            _masterFeatureHandler.ActionDone += MasterFeatureHandlerOnReadActionDone;
            _masterFeatureHandler.HandleFeatureInfos(ReadWriteStatus.Read, false, false, false, false);
        }

        public void Reset()
        {
            // A null model means no read has completed, so there are no stored values to write
            // back; a read runs instead and ActionDone reports a Read.
            if (EnergyMeterViewModel == null)
            {
                // The Energy Meter view model is still NULL, Read it first.
                
                // Set access level to AftSale (2), the Energy Meter has information which is not collected / send at a lower level.
                SetAccessLevel(AFTERSALE_ACCESS_LEVEL);

                foreach (var info in _masterFeatureHandler.FeatureInfos)
                {
                    _masterFeatureHandler.SetDataHandlerFacadeEvents(info, null, null);
                }

                _masterFeatureHandler.ActionDone += MasterFeatureHandlerOnReadActionDone;
                _masterFeatureHandler.HandleFeatureInfos(ReadWriteStatus.Read, false, false, false, false);
            }
            else
            {
                // Cast throws if a feature info's view model is not an EnergyMeterViewModel; the
                // result is null when the list is empty or the first view model is null.
                var energyMeterViewModel = _masterFeatureHandler.FeatureInfos.Select(info => info.ViewModel).Cast<EnergyMeterViewModel>().FirstOrDefault();
                if (energyMeterViewModel != null)
                {
                    // Loads the values kept from the last completed read or reset into the feature
                    // info's view model before the write starts.
                    energyMeterViewModel.Copy(EnergyMeterViewModel);
                }

                // Set access level to AftSale (2), the Energy Meter has information which is not collected / send at a lower level.
                SetAccessLevel(AFTERSALE_ACCESS_LEVEL);

                foreach (var info in _masterFeatureHandler.FeatureInfos)
                {
                    _masterFeatureHandler.SetDataHandlerFacadeEvents(info, null, null);
                }

                // A separate callback lets the completion report a Write action.
                _masterFeatureHandler.ActionDone += MasterFeatureHandlerOnResetActionDone;
                // Unlike the read, this runs Write with the third flag set to true.
                _masterFeatureHandler.HandleFeatureInfos(ReadWriteStatus.Write, false, true, false, false);
            }
        }

        private void MasterFeatureHandlerOnReadActionDone(object sender, MasterFeatureHandlerResultEventArgs e)
        {
            // Unsubscribes first, so later ActionDone events from the master handler, such as a
            // following reset's, don't run this read callback again.
            _masterFeatureHandler.ActionDone -= MasterFeatureHandlerOnReadActionDone;

            foreach (var info in _masterFeatureHandler.FeatureInfos)
            {
                _masterFeatureHandler.RemoveDataHandlerFacadeEvents(info, null, null);
            }

            // A fresh model of the read model's version is built, so a missing or null feature info
            // view model still yields a non-null EnergyMeterViewModel (of the default version).
            var energyMeterViewModelFromFeatureInfo = _masterFeatureHandler.FeatureInfos.Select(info => info.ViewModel).Cast<EnergyMeterViewModel>().FirstOrDefault();
            // Example: a read model of version 3 gives a new model of version 3; with no read
            // model, the version is 1 and nothing is copied.
            var energyMeterViewModel = new EnergyMeterViewModel(FeatureSet.EnergyMeter.FeatureId, FeatureSet.EnergyMeter.LongName, energyMeterViewModelFromFeatureInfo?.FeatureVersion ?? 1, null);
            if (energyMeterViewModelFromFeatureInfo != null)
            {
                energyMeterViewModel.Copy(energyMeterViewModelFromFeatureInfo);
                // AutoResetEnergy is assigned explicitly, so the new model carries the read value
                // whatever Copy does with it.
                energyMeterViewModel.AutoResetEnergy = energyMeterViewModelFromFeatureInfo.AutoResetEnergy;
            }

            EnergyMeterViewModel = energyMeterViewModel;

            // All is true on an empty sequence, so no results reports ReceivedAndDecoded. Any
            // result not SUCCESSFUL downgrades the whole action to Ok.
            Success success = e.ResultEventArgs.All(arg => arg.Success == Success.SUCCESSFUL) ? Success.ReceivedAndDecoded : Success.Ok;

            // Example: messages "a", "b", "a" join to "a\nb"; a null message is kept once and
            // joins as empty text.
            var message = string.Join("\n", e.ResultEventArgs.Select(arg => arg.Message).Distinct().ToArray());

            OnActionDone(success, message);
        }
        
        /// <summary>
        /// Works like the read callback, but detaches the reset handler and reports a Write.
        /// </summary>
        private void MasterFeatureHandlerOnResetActionDone(object sender, MasterFeatureHandlerResultEventArgs e)
        {
            _masterFeatureHandler.ActionDone -= MasterFeatureHandlerOnResetActionDone;

            foreach (var info in _masterFeatureHandler.FeatureInfos)
            {
                _masterFeatureHandler.RemoveDataHandlerFacadeEvents(info, null, null);
            }

            var energyMeterViewModelFromFeatureInfo = _masterFeatureHandler.FeatureInfos.Select(info => info.ViewModel).Cast<EnergyMeterViewModel>().FirstOrDefault();
            var energyMeterViewModel = new EnergyMeterViewModel(FeatureSet.EnergyMeter.FeatureId, FeatureSet.EnergyMeter.LongName, energyMeterViewModelFromFeatureInfo?.FeatureVersion ?? 1, null);
            if (energyMeterViewModelFromFeatureInfo != null)
            {
                energyMeterViewModel.Copy(energyMeterViewModelFromFeatureInfo);
                energyMeterViewModel.AutoResetEnergy = energyMeterViewModelFromFeatureInfo.AutoResetEnergy;
            }

            EnergyMeterViewModel = energyMeterViewModel;

            Success success = e.ResultEventArgs.All(arg => arg.Success == Success.SUCCESSFUL) ? Success.ReceivedAndDecoded : Success.Ok;

            var message = string.Join("\n", e.ResultEventArgs.Select(arg => arg.Message).Distinct().ToArray());

            OnResetActionDone(success, message);
        }

        private void OnActionDone(Success success, string message)
        {
            // Copying the delegate to a local means a subscriber removed between the null check
            // and the call cannot cause a null invocation.
            var handler = ActionDone;

            if (handler == null)
            {
                return;
            }

            // The event always names the energy meter feature, whichever feature infos produced
            // the results.
            handler(this, new ResultEventArgs(FeatureSet.EnergyMeter.FeatureId, success, message, CommunicationAction.Read));
        }

        private void OnResetActionDone(Success success, string message)
        {
            var handler = ActionDone;

            if (handler == null)
            {
                return;
            }

            // Tagged Write, so subscribers of the single ActionDone event can tell a reset from a
            // read.
            handler(this, new ResultEventArgs(FeatureSet.EnergyMeter.FeatureId, success, message, CommunicationAction.Write));
        }
        
        #endregion

        private void SetAccessLevel(int accessLevel)
        {
            var device = _deviceLayer.SelectedDevice;
            // With no selected device the batch still runs; only the access level step is skipped.
            if (device == null)
            {
                return;
            }

            // Set access level
            device.SetAccessLevel(AFTERSALE_ACCESS_LEVEL);
        }
    }

}
