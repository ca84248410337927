// Stand-in for the outside activity engine (ActivitiesInterface.Activity). The host runs an
// activity with Run: the engine resets and runs it, waits until it is done, and keeps how it
// finished (done with which purpose, or unsuccessful) and the exit code its content holds then.
// Log messages are handed on through LoggableEvent. No host here answers a wait for the user or
// asks an activity to terminate: a wait for the user ends at once.
// While Run waits it handles the stand-in device's replies on its thread, as the host does.
using System;
using System.Threading;

namespace ActivitiesInterface
{
    public abstract class Activity
    {
        private readonly IActivityContent _content;
        private readonly object _lock = new object();
        private readonly ManualResetEventSlim _finished = new ManualResetEventSlim(false);

        protected Activity(IActivityContent content, bool waitForUserInput)
        {
            _content = content;
            WaitForUserInput = waitForUserInput;
        }

        public abstract string Name { get; }

        /// <summary>True when the activity may stop and wait for the user.</summary>
        public bool WaitForUserInput { get; }

        /// <summary>True once the host has asked the activity to terminate (no host here asks).</summary>
        public bool Terminating
        {
            get { return false; }
        }

        /// <summary>Every message the activity logs.</summary>
        public event EventHandler<LoggableEventArgs> LoggableEvent;

        /// <summary>True once the activity has finished in this run.</summary>
        public bool IsFinished { get; private set; }

        /// <summary>The purpose of the first InvokeDone of this run; null if none came first.</summary>
        public Purpose DonePurpose { get; private set; }

        /// <summary>True when the run first ended through FinishAsUnsuccessful.</summary>
        public bool FinishedUnsuccessful { get; private set; }

        /// <summary>How many times the activity finished in this run (more than one is a fault).</summary>
        public int FinishCount { get; private set; }

        /// <summary>The content's LastExitCode when the activity first finished in this run.</summary>
        public ExitCode FinishedExitCode { get; private set; }

        /// <summary>
        /// Resets and runs the activity on the calling thread, then waits until it has finished
        /// (it may finish later from another thread); meanwhile the queued device replies are processed
        /// on this thread. Exceptions of the activity pass through. Returns false when it did not
        /// finish within the timeout.
        /// </summary>
        public bool Run(int timeoutMilliseconds = 10000)
        {
            lock (_lock)
            {
                IsFinished = false;
                DonePurpose = null;
                FinishedUnsuccessful = false;
                FinishCount = 0;
                _finished.Reset();
            }

            ResetActivity();
            RunActivity();

            return CommLayer.CommunicationManager.Instance.ProcessUntil(() => _finished.IsSet, timeoutMilliseconds);
        }

        protected abstract void ResetActivity();

        protected abstract void RunActivity();

        protected void InvokeDone(Purpose purpose)
        {
            Finish(purpose, false);
        }

        protected void FinishAsUnsuccessful()
        {
            Finish(null, true);
        }

        protected void InvokeLoggableEvent(string message, LoggableEventArgs.Levels level)
        {
            LoggableEvent?.Invoke(this, new LoggableEventArgs(message, level, null));
        }

        protected void InvokeLoggableEvent(string message, LoggableEventArgs.Levels level, LoggableEventArgs.Type type)
        {
            LoggableEvent?.Invoke(this, new LoggableEventArgs(message, level, type));
        }

        /// <summary>Waits for the user: with no user here, the wait ends at once.</summary>
        protected void WaitForUserToCompleteInteraction()
        {
        }

        private void Finish(Purpose purpose, bool unsuccessful)
        {
            lock (_lock)
            {
                FinishCount++;
                if (!IsFinished)
                {
                    IsFinished = true;
                    DonePurpose = purpose;
                    FinishedUnsuccessful = unsuccessful;
                    FinishedExitCode = _content.LastExitCode;
                }
            }

            _finished.Set();
        }
    }
}
