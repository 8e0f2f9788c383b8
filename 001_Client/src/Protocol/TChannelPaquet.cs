/*
 * Pooled carrier for one incoming message, holding either a command object or a private copy of
 * received bytes. Instances come from GetFromCacheOrCreate and go back through AddToCache. Both
 * lock the static cache, so the producer and consumer threads can share it.
 */
using System;
using Common.Generic;
using Common.CommandBase;
using Common.ODX;

namespace Client.Protocol
{
    /// <summary>
    /// memoized TChannelClientPaquet,thus implementing FlyWeight Pattern.
    /// </summary>
    public class TChannelPaquet : TSuper
    {
        private static TList<TChannelPaquet> m_Cache=new TList<TChannelPaquet>();
        private byte[] m_Paquet;
        private int m_Length;
        private TCommand m_Command;

        public TCommand Command
        {
            get { return m_Command; }
        }

        private TChannelPaquet()
        {
        }

        /// <summary>
        /// Returns a cached instance, or a new instance if cache is empty.
        /// </summary>
        public static TChannelPaquet GetFromCacheOrCreate()
        {
            lock (m_Cache)
            {
                if (m_Cache.Count > 0)
                {
                    TChannelPaquet paquet=m_Cache.RemoveLastAndReturnIt();
                    return paquet;
                }
            }
            return new TChannelPaquet();
        }

        /// <summary>
        /// Used in scene where sender and receiver reside on the same process.
        /// </summary>
        public void Init(TCommand command)
        {
            m_Command = command;
            // Length 0 with a non-null Command is how ThreadProc tells in-process paquets from
            // byte paquets. The byte buffer is kept for later reuse.
            m_Length = 0;
        }

        public void Init(byte[] paquetBuffer,int length)
        {
            m_Command = null;
            // The buffer only grows. A recycled paquet with a 1024-byte buffer that is reused for
            // 200 bytes keeps that buffer, and m_Length limits deserialization to the first 200
            // bytes.
            if ((m_Paquet == null) || (m_Paquet.Length < length))
            {
                m_Paquet = AllocByteArray(length);
            }
            m_Length = length;
            Array.Copy(paquetBuffer, 0,m_Paquet,0, length);
        }

        public int Length
        {
            get { return m_Length; }
        }

        public void Deserialize(TList<TSuper> list)
        {
            TODX.GetSingleton().DeserializeFastBinary(m_Paquet, m_Length,list);
        }

        
        internal static void AddToCache(TChannelPaquet channelPaquet)
        {
            lock (m_Cache)
            {
                m_Cache.Add(channelPaquet);
            }
        }
    }
}
