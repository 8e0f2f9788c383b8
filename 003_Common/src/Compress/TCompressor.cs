/*
 * Compresses and decompresses byte arrays with SharpZipLib's raw deflate format, with no zlib
 * header or trailer, at level 1. TCompressor keeps one Deflater and one Inflater per instance and
 * passes them to a TCompressorBuffers. That object runs the codec into a scratch chunk and gathers
 * the output in a MemoryStream. When USE_CLIENT_MEMORY_CACHE_ALLOC_OPTIM is on, all TCompressor
 * instances share one static TCompressorBuffers under a lock; otherwise each call builds a new
 * one. Output either lands in a caller-supplied array, with null returned, or comes back as a new
 * array, and the out length always gives the byte count.
 */
using System.IO;

using ICSharpCode.SharpZipLib.Zip.Compression;

using Common;
using Common.RealTime;

namespace Common.Compress
{
    /// <summary>
    /// Scratch space for one codec run at a time; callers sharing an instance must serialize
    /// access, as TCompressor does with lock.
    /// </summary>
    public class TCompressorBuffers : TSuper
    {
        byte[] m_Buffer;

        MemoryStream m_MemoryStream;

        byte[] m_DeflaterBuffer;

        public TCompressorBuffers()
        {
            m_Buffer = AllocByteArray( TCompressor.BUFFER_SIZE );
            m_MemoryStream = new MemoryStream();
            m_DeflaterBuffer = AllocByteArray( (long)65536 /* 64k */);
        }

        /// <summary>
        /// The deflater is created on first use and kept by the caller through ref, so its state
        /// carries over between calls. It is flushed but never finished, so each call's output is
        /// one sync-flushed piece of a continuing stream, and the pieces must be inflated in the
        /// same order.
        /// </summary>
        public byte[] Compress( ref Deflater m_Deflater, byte[] input, int inputLength, byte[] bufferOrNull, out int length )
        {
            if (m_Deflater == null)
            {
                m_Deflater = new Deflater( 1, true );
            }
            
            // Truncate and rewind so no bytes from the previous call are left in the result.
            m_MemoryStream.SetLength( 0 );
            m_MemoryStream.Seek( 0, SeekOrigin.Begin );
            
            m_Deflater.SetInput( input, 0, inputLength );
            // Flush makes Deflate emit everything for this input now instead of keeping part of it
            // buffered until a later call.
            m_Deflater.Flush();

            bool hasMoreInput = true;
            // Drain in chunks of at most BUFFER_SIZE bytes until Deflate returns 0, meaning no
            // output is pending.
            while (hasMoreInput)
            {
                int read = m_Deflater.Deflate( m_Buffer );
                
                m_MemoryStream.Write( m_Buffer, 0, read );

                hasMoreInput = read > 0;
            }

            // The output is copied into the caller's array only if it fits; for example, 1500
            // output bytes with a 1024-byte array gives a new 1500-byte array and leaves the
            // caller's array untouched.
            if (bufferOrNull != null && m_MemoryStream.Length <= bufferOrNull.Length)
            {
                length = (int)m_MemoryStream.Length;
                m_MemoryStream.Seek( 0, SeekOrigin.Begin );
                m_MemoryStream.Read( bufferOrNull, 0, length );
                return null;
            }
            else
            {
                byte[] res = m_MemoryStream.ToArray();
                length = res.Length;
                return res;
            }
        }

        /// <summary>
        /// Works like Compress, except that the Inflater must already exist; TCompressor creates it
        /// and keeps it.
        /// </summary>
        public byte[] DeCompress( Inflater m_Inflater, byte[] input, int inputLength, byte[] outputOrNull, out int length)
        {
            m_MemoryStream.SetLength( 0 );
            m_MemoryStream.Seek( 0, SeekOrigin.Begin );

            m_Inflater.SetInput( input, 0, inputLength );

            bool hasMoreInput = true;
            while (hasMoreInput)
            {
                int read = m_Inflater.Inflate( m_Buffer );
                m_MemoryStream.Write( m_Buffer, 0, read );
                
                hasMoreInput = read > 0;
            }

            var memoryStreamLength = m_MemoryStream.Length;

            if (outputOrNull != null && outputOrNull.Length >= memoryStreamLength)
            {
                int l = (int)memoryStreamLength;
                length = l;
                m_MemoryStream.Seek( 0, SeekOrigin.Begin );
                m_MemoryStream.Read( outputOrNull, 0, l );
                return null;
            }
            else
            {
                byte[] res = m_MemoryStream.ToArray();
                length = res.Length;
                return res;
            }
        }
    }

    public class TCompressor : TSuper
    {
        Deflater m_Deflater = null;

        Inflater m_Inflater = null;

        TCompressorBuffers m_CompressorBuffers;

        /// <summary>
        /// Size of the chunk each Deflate or Inflate call writes into; it limits output per loop
        /// pass, not total output.
        /// </summary>
        internal static int BUFFER_SIZE = 2000;

        /// <summary>
        /// Shared by every instance when the allocation flag is set; access goes through lock on
        /// the instance itself.
        /// </summary>
        static TCompressorBuffers m_StaticCompressorBuffers = new TCompressorBuffers();

        public static void ClearCompressorBuffers()
        {
            // Waits for any call that holds the old instance to finish, then swaps in fresh
            // buffers for later callers.
            lock (m_StaticCompressorBuffers)
            {
                m_StaticCompressorBuffers = new TCompressorBuffers();
            }
        }

        public byte[] Compress( byte[] input )
        {
            if (input != null)
            {
                int length;

                return Compress( input, input.Length, null, out length );
            }
            else
            {
                return null;
            }
        }

        public byte[] Compress( byte[] input, int inputLength, byte[] bufferOrNull, out int length )
        {
            if (input != null)
            {
                TPerf.Start( "TCompressor.Compress" );

                byte[] result;

                if (TSuper.USE_CLIENT_MEMORY_CACHE_ALLOC_OPTIM)
                {
                    // Copy the reference to a local first, so that if ClearCompressorBuffers swaps
                    // the field meanwhile, this call locks and uses one consistent instance.
                    TCompressorBuffers buffers = m_StaticCompressorBuffers;
                    lock (buffers)
                    {
                        result = buffers.Compress( ref m_Deflater, input, inputLength, bufferOrNull, out length );
                    }
                }
                else
                {
                    m_CompressorBuffers = new TCompressorBuffers();
                    result = m_CompressorBuffers.Compress( ref m_Deflater, input, inputLength, bufferOrNull, out length );
                }

                TPerf.Stop( "TCompressor.Compress" );

                return result;
            }
            else
            {
                length = 0;

                return null;
            }
        }

        public byte[] DeCompress( byte[] input )
        {
            if (input != null)
            {
                int length;

                return DeCompress( input, input.Length, null, out length );
            }
            else
            {
                return null;
            }
        }

        public byte[] DeCompress( byte[] input, int inputLength, byte[] outputOrNull, out int length )
        {
            if (input != null)
            {
                // An input length of zero or less skips inflating and returns the input array
                // itself, with length 0.
                if (inputLength > 0)
                {
                    TPerf.Start( "TCompressor.DeCompress" );

                    {
                        if (m_Inflater == null)
                        {
                            // Created lazily and kept for the life of this TCompressor, so
                            // successive compressed pieces are inflated against the same stream
                            // state.
                            m_Inflater = new Inflater( true );
                        }

                        byte[] result;

                        if (TSuper.USE_CLIENT_MEMORY_CACHE_ALLOC_OPTIM)
                        {
                            TCompressorBuffers buffers = m_StaticCompressorBuffers;
                            lock (buffers)
                            {
                                result = buffers.DeCompress( m_Inflater, input, inputLength, outputOrNull, out length );
                            }
                        }
                        else
                        {
                            m_CompressorBuffers = new TCompressorBuffers();
                            result = m_CompressorBuffers.DeCompress( m_Inflater, input, inputLength, outputOrNull, out length );
                        }

                        TPerf.Stop( "TCompressor.DeCompress" );

                        return result;
                    }
                }
                else
                {
                    length = 0;

                    return input;
                }
            }
            else
            {
                length = 0;

                return null;
            }
        }
    }
}
