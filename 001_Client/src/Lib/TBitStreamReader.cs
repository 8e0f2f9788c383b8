namespace Common.Lib
{
    /// <summary>
    /// Reads back a stream of bits written by TBitStreamWriter: each byte from its most
    /// significant bit down. The padding bits of the last byte read as false.
    /// </summary>
    public class TBitStreamReader
    {
        private byte[] m_Buffer;
        /// <summary>
        /// Index of the next bit to read over the whole buffer.
        /// </summary>
        private int m_Position;

        public TBitStreamReader(byte[] buffer)
        {
            m_Buffer = buffer;
        }

        public bool EndOfStream
        {
            get { return m_Position >= m_Buffer.Length * 8; }
        }

        public bool ReadBit()
        {
            bool bit = ((m_Buffer[m_Position / 8] >> (7 - m_Position % 8)) & 1) == 1;
            m_Position++;
            return bit;
        }
    }
}
