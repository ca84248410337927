// Stand-in for the outside FeatureGenerics.Scripts.FeatureScript: the base of every feature script.
// A script queues named steps (QueueAction); each step is a sub-queue of actions that talk to the
// communication manager (memory-bank reads, writes, commands). The steps wait in the communication
// manager's queue and run, in order, when it is processed (CommunicationManager.ProcessQueue), like
// replies arriving from a device. When a step's last action has run, the script raises
// FeatureWritten for a write status (WRITE, Write, NEW, WriteOnly, WriteAndVerify,
// NominalValueWritten, RESET, Reset) and FeatureReceived for every other status, with
// FeatureEventArgs{FeatureName = the step's name, Result = no failed request and no exception}.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CommLayer;
using CommLayerInterface;
using FeatureGenerics.Interfaces;
using NetworkLayout;
using CancellationToken = Utility.Types.CancellationToken;

namespace FeatureGenerics.Scripts
{
    public abstract class FeatureScript : IFeatureScript
    {
        private static readonly ReadWriteStatus[] WriteStatuses =
        {
            ReadWriteStatus.WRITE, ReadWriteStatus.Write, ReadWriteStatus.NEW,
            ReadWriteStatus.WriteOnly, ReadWriteStatus.WriteAndVerify, ReadWriteStatus.NominalValueWritten,
            ReadWriteStatus.RESET, ReadWriteStatus.Reset,
        };

        private readonly List<Step> _waitingSteps = new List<Step>();
        private Step _runningStep;

        protected FeatureScript(ICommunicationManager commManager, CancellationToken cancellationToken)
        {
            CommManager = commManager;
            CancellationToken = cancellationToken;
        }

        public event EventHandler<FeatureEventArgs> FeatureReceived;
        public event EventHandler<FeatureEventArgs> FeatureWritten;

        public ICommunicationManager CommManager { get; }

        /// <summary>When cancelled, waiting steps end unsuccessfully without running.</summary>
        public CancellationToken CancellationToken { get; set; }

        /// <summary>The result tables of the steps, by name.</summary>
        public Dictionary<string, DataTable> FeatureData { get; } = new Dictionary<string, DataTable>();

        public virtual List<ushort> UsedMemoryBanks()
        {
            return new List<ushort>();
        }

        public virtual DataTable GetData(string name)
        {
            return name != null && FeatureData.TryGetValue(name, out DataTable table) ? table : null;
        }

        /// <summary>Queues a new step of one action under a name.</summary>
        protected void QueueAction(Action action, string name, ReadWriteStatus status, NetworkNode node)
        {
            var step = new Step(name, status);
            step.Actions.Enqueue(action);
            lock (_waitingSteps) _waitingSteps.Add(step);
            CommManager.QueueJob(() => Run(step));
        }

        /// <summary>
        /// Adds actions to the step of this name that is running or waiting (so it ends after
        /// them); queues a new step when there is none.
        /// </summary>
        protected void QueueActionsToExistingSubQueue(List<Action> actions, string name, ReadWriteStatus status, NetworkNode node)
        {
            Step step = _runningStep != null && _runningStep.Name == name ? _runningStep : null;
            lock (_waitingSteps) step = step ?? _waitingSteps.FirstOrDefault(s => s.Name == name);
            if (step == null)
            {
                if (actions.Count == 0) return;
                QueueAction(actions[0], name, status, node);
                lock (_waitingSteps) step = _waitingSteps.Last(s => s.Name == name);
                actions = actions.Skip(1).ToList();
            }
            foreach (Action action in actions) step.Actions.Enqueue(action);
        }

        /// <summary>Reads len bytes at addr of a bank; the callback gets the reply (a failed read fails the step).</summary>
        protected void ReadMemoryBank(ushort memoryBank, byte addr, byte len, Action<CommunicationMessage> callback, NetworkNode node)
        {
            CommunicationMessage message = CommManager.ReadMemoryBank(memoryBank, addr, len, node);
            if (!message.Success)
            {
                Fail();
                return;
            }
            callback?.Invoke(message);
        }

        protected void WriteMemoryBank(ushort memoryBank, byte addr, byte[] data, NetworkNode node)
        {
            if (!CommManager.WriteMemoryBank(memoryBank, addr, data, node)) Fail();
        }

        /// <summary>Sends a command with its parameter bytes to a bank (waitForAnswer: the stand-in always answers at once).</summary>
        protected void WriteCommandEntry(ushort memoryBank, byte command, byte[] parameters, NetworkNode node, bool waitForAnswer)
        {
            if (!CommManager.WriteCommandEntry(memoryBank, command, parameters, node)) Fail();
        }

        protected void UnlockMemoryBank(ushort memoryBank, NetworkNode node)
        {
            if (!CommManager.UnlockMemoryBank(memoryBank, node)) Fail();
        }

        protected void LockMemoryBank(ushort memoryBank, NetworkNode node)
        {
            if (!CommManager.LockMemoryBank(memoryBank, node)) Fail();
        }

        private void Fail()
        {
            if (_runningStep != null) _runningStep.Failed = true;
        }

        private void Run(Step step)
        {
            lock (_waitingSteps) _waitingSteps.Remove(step);
            Step outer = _runningStep;
            _runningStep = step;
            try
            {
                while (step.Actions.Count > 0)
                {
                    Action action = step.Actions.Dequeue();
                    if (CancellationToken != null && CancellationToken.IsCancellationRequested)
                    {
                        step.Failed = true;
                        break;
                    }
                    try
                    {
                        action();
                    }
                    catch (Exception ex) when (!(ex is OutOfMemoryException))
                    {
                        step.Failed = true;
                        break;
                    }
                }
            }
            finally
            {
                _runningStep = outer;
            }
            var args = new FeatureEventArgs(step.Name, !step.Failed);
            if (WriteStatuses.Contains(step.Status))
                FeatureWritten?.Invoke(this, args);
            else
                FeatureReceived?.Invoke(this, args);
        }

        private sealed class Step
        {
            public Step(string name, ReadWriteStatus status)
            {
                Name = name;
                Status = status;
            }

            public string Name { get; }
            public ReadWriteStatus Status { get; }
            public Queue<Action> Actions { get; } = new Queue<Action>();
            public bool Failed { get; set; }
        }
    }
}
