/*
 * Running checksum contract: reset it, feed it an int, a byte array or a byte range, and read the
 * 64-bit value.
 */
using System;

namespace Common.Compress
{
    public interface IChecksum
    {
        Int64 Value { get; }
        void Reset();
        void Update(Int32 value);
        void Update(byte[] buffer);
        void Update(byte[] buffer, Int32 offset, Int32 count);
    }
}
