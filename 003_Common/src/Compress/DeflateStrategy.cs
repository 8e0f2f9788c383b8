namespace Common.Compress
{
    /// <summary>
    /// The numeric values follow the deflate strategy codes, so they must not be renumbered.
    /// </summary>
    public enum DeflateStrategy
    {
        /// <summary>
        /// The default strategy
        /// </summary>
        Default = 0,
        /// <summary>
        /// This strategy should be used when the data consists of small values
        /// with a relatively random distribution.  Low values (or values that differ
        /// by small amounts) are more common than large values. 
        /// </summary>
        Filtered = 1,
        /// <summary>
        /// huffman encoding alone (no string matching); 
        /// </summary>
        HuffmanOnly = 2
    }
}
