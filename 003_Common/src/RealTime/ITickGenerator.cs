namespace Common.RealTime
{
    /// <summary>
    /// Converts raw ticks to milliseconds and reports how many ticks fit in a second.
    /// </summary>
    public interface ITickGenerator
    {
        long GetCurrentTick();
        double GetMillisecondsFromTick(long tick);
        long NbTickInLastSecond();
        /// <summary>
        /// Return true if succeeded. Return false if not possible for that second
        /// </summary>
        bool NbTickInSecond(int second, out long nbTickInLastSecond);
        TTickTime GetCurrentTime();
        void Start();
        void Stop();
    }
}
