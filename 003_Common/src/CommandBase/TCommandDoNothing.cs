namespace Common.CommandBase
{
    /// <summary>
    /// Command doing nothing.
    /// </summary>
    public class TCommandDoNothing : TCommandAtomic
    {
        /// <summary>
        /// Its ExecuteAtomic is inherited empty, so running it has no effect.
        /// </summary>
        public TCommandDoNothing()
        {
        }
    }
}
