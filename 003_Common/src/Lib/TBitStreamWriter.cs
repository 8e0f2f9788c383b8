using System.Linq;
using Common.Generic;

namespace Common.Lib
{
    /// <summary>
    /// Write a stream of bits.
    /// Common need it when we want to write packed 2D array of enums.
    /// I.e. the enum list [NORTH, SOUTH, EAST, WEST] can be packed as [00,01,10,11]
    /// </summary>
    public class TBitStreamWriter
    {
        private TList<byte> _targetBuffer;
        /// <summary>
        /// Free low bits left in the last buffer byte, always 0 to 7; 0 means the next write starts
        /// a new byte.
        /// </summary>
        private int _remaining;

        /// <summary>
        /// Init stream that writes in temporary target buffer
        /// </summary>
        public TBitStreamWriter()
        {
            _targetBuffer = new TList<byte>();
        }

        /// <summary>
        /// Init stream that writes in given target buffer
        /// </summary>
        /// <param name="targetBuffer"></param>
        public TBitStreamWriter(TList<byte> targetBuffer)
        {
            // _remaining starts at 0, so writing begins in a new byte after any existing content,
            // and ToArray counts those bytes too.
            _targetBuffer = targetBuffer;
        }

        /// <summary>
        /// Bits are packed by 8, i.e. bit 0000 0001 0000 0000 0000 0000.
        /// So when we call WriteBit(true), the result stands in the most significant bit (MSB). 
        /// </summary>
        /// <param name="bit"></param>
        public void WriteBit(bool bit)
        {
            if (bit)
            {
                WriteByte(1, 1);
            }
            else
            {
                WriteByte(0, 1);
            }
        }

        /// <summary>
        /// Write a set of bits.
        /// </summary>
        /// <param name="bits"></param>
        /// <param name="countOfBits"></param>
        public void WriteByte(byte bits, int countOfBits)
        {
            if (_remaining > 0)
            {
                byte lastByte = _targetBuffer[_targetBuffer.Count - 1];
                if (countOfBits > _remaining)
                {
                    // Shift binds tighter than &, so the mask keeps the low countOfBits bits,
                    // assumed to be 1 to 8. Only the top _remaining bits fit in this byte.
                    lastByte = (byte)(lastByte | ((bits & byte.MaxValue >> (8 - countOfBits)) >> countOfBits - _remaining));
                }
                else
                {
                    lastByte = (byte)(lastByte | ((bits & byte.MaxValue >> (8 - countOfBits)) << (_remaining - countOfBits)));
                }
                _targetBuffer[_targetBuffer.Count - 1] = lastByte;
            }
            if (countOfBits > _remaining)
            {
                _remaining = 8 - (countOfBits - _remaining);
                // The byte cast drops the bits already written, which leaves the overflow bits at
                // the top of the new byte.
                byte b = (byte)(bits << _remaining);
                _targetBuffer.Add(b);
            }
            else
            {
                _remaining -= countOfBits;
            }
        }

        /// <summary>
        /// Get the result array
        /// </summary>
        /// <param name="array"></param>
        /// <param name="count"></param>
        public void ToArray(out byte[] array, out int count)
        {
            array = _targetBuffer.ToArray();
            // Writing 3, then 2, then 4 bits gives 2 bytes and 16 - 7 = 9 valid bits; the low 7
            // bits are padding.
            count = array.Length * 8 - _remaining;
        }
    }
}
