/*
 * Runs an action on the UI thread, with an option to force async dispatch even from the main
 * thread.
 */
using System;

namespace Common.Protocol
{
    public interface IUIThreadDispatcher
    {
        void Dispatch(Boolean forceAsyncIfMainThread, Action action);
    }
}
