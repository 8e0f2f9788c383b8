namespace Loader
{
    /// <summary>
    /// First ODX type ids of the blocks of types registered with a fixed id.
    /// </summary>
    public static class TBlockIdRange
    {
        /// <summary>
        /// Types only this client registers: above the ids the shared parts take (Client's block
        /// starts at 1100).
        /// </summary>
        public const int Client = 10000;
    }
}
