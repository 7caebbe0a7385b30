/*
 * Declares a sequential-layout struct pairing a HandlerSet with integer flags, plus state
 * interfaces whose typed variants hide the untyped GetState and GetValue with strongly typed
 * versions.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
internal struct CallbackEntry
{
    public HandlerSet Callbacks;

    public int Flags;
}

internal interface IStateSource
{
    IStateAccess GetState();
}

internal interface IRefreshable
{
    void Refresh();
}

internal interface ITypedStateSource<T> : IStateSource
{
    new ITypedState<T> GetState();
}

internal interface IStateAccess
{
    bool IsReady();

    object GetValue();

    void Reset();
}

internal interface ITypedState<T> : IRefreshable, IStateAccess
{
    new T GetValue();
}
