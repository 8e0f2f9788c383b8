/*
 * Timer callback told whether this is the first timer, which returns a waiting time through out.
 */
namespace Common.RealTime
{
    public interface IOnTimer
    {
        void OnTimer(bool isFirstTimer, out double waitingTime);
    }
}
