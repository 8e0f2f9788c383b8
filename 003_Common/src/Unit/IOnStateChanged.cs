/*
 * State listener for start and stop, and for entering or leaving each TState.
 */
namespace Common.Unit
{
    public interface IOnStateChanged
    {
        void OnStarted();
        void OnStopped();
        void OnEnter(TState state);
        void OnLeave(TState state);
    }
}
