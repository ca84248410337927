/*
 * Carries a single yes/no outcome in an event argument.
 */
using System;

internal class BooleanResultEventArgs : EventArgs
{
    private readonly bool _result;

    internal BooleanResultEventArgs(bool result)
    {
        _result = result;
    }

    internal bool Result => _result;
}
