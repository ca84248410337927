// Stand-in for the outside Utility.Types.CancellationToken: a settable cancel flag with a change event.
using System;

namespace Utility.Types
{
    public class CancellationToken
    {
        private bool _isCancellationRequested;

        public event EventHandler ValueChanged;

        public bool IsCancellationRequested
        {
            get { return _isCancellationRequested; }
            set
            {
                if (_isCancellationRequested == value) return;
                _isCancellationRequested = value;
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
