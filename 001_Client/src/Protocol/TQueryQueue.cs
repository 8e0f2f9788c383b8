/*
 * Batches client queries into numbered packets, sends them to the server, and routes each answer
 * back to the callback registered for its query. Enqueue gives each query a cookie and stores its
 * callback. Send_IFP is called repeatedly: when no earlier packet still awaits its answer, it
 * drains the queue into one compressed packet, keeps the bytes in m_QuerySentDico for resends, and
 * hands transport to the subclass through CreateWebQuery. ReceiveResponse clears that packet,
 * recycles its buffer and dispatches the answers. A second path, DirectSend, collects game actions
 * that Send_IFP posts uncompressed through m_ISendPaquet at most every 0.2 seconds, with no
 * tracking and no callbacks.
 */
using System;
using System.Net;
using Common.Generic;
using Common.Interface;
using Common.ODX;
using Common.Protocol;
using Common.Server;
using Common.World;
using Common.RealTime;
using Common.Base;
using Common.Compress;

namespace Client.Protocol
{
    public abstract class TQueryQueue : TSuper
    {
        /// <summary>
        /// Construction time; every packet reports the seconds elapsed since this moment.
        /// </summary>
        private DateTime m_LaunchDateUtc;

        protected ILog Logger;
        /// <summary>
        /// Queries waiting for the next packet, each paired with an optional action run when its
        /// packet is built; locking this queue also guards m_QuerySentDico and the callback
        /// dictionary.
        /// </summary>
        protected TQueue<TPair<TQuery, Action<int, TPaquetQueryList>>> m_QueryQueue;
        /// <summary>
        /// Enqueue registers callbacks under cookies from 1 upward, while DirectSend gives its
        /// queries cookie 0 and registers none.
        /// </summary>
        private int m_NextCookie;
        /// <summary>
        /// Query cookie to the callback awaiting its answer; an entry is removed when its first
        /// answer arrives.
        /// </summary>
        private TDictionary<int, IOnMessageReceived> m_DicoCallback;
        private UriBuilder m_UriBuilder;
        private Uri m_ServerUri;

        internal Uri UriPost
        {
            get { return m_UriPost; }
        }

        protected IUIThreadDispatcher m_UIThreadDispatcher;

        /// <summary>
        /// Packet cookie to compressed bytes and their length, for each packet sent but not yet
        /// answered, so ReSendQueries and GetPaquetToSend can send the same bytes again.
        /// </summary>
        protected TDictionary<int, TPair<byte[], int>> m_QuerySentDico;
        /// <summary>
        /// Byte arrays of answered packets, reused by Send as output buffers for compression.
        /// </summary>
        private TList<byte[]> m_Cache;
        /// <summary>
        /// Packet cookie counter shared by PreparePaquet and the POST path in Send_IFP, so both
        /// kinds of packet draw numbers from one sequence.
        /// </summary>
        private int m_PaquetNextCookie;
        public Action<string, int, double> ActionPerfFrameAudit;
        private Action<TMsgStructAlert> m_ActionOnAlertReceived;
        public static string URL_VERSION_PARAM = "&v=2";

        /// <summary>
        /// m_ISendPaquet starts null, so the POST path in Send_IFP stays idle until it is assigned;
        /// m_Buffer starts at 1024 bytes and is replaced whenever serialization returns a new
        /// array.
        /// </summary>
        protected TQueryQueue()
        {
            m_ISendPaquet = null;
            m_LaunchDateUtc = DateTime.UtcNow;
            m_QueryQueue = new TQueue<TPair<TQuery, System.Action<int, TPaquetQueryList>>>();
            m_HTTPPostQueue = new TQueue<TPair<TQuery, System.Action<int, TPaquetQueryList>>>();
			m_DicoCallback = new TDictionary<int, IOnMessageReceived>();
            m_NextCookie = 1;
			m_QuerySentDico = new TDictionary<int, TPair<byte[], int>>();
            m_PaquetNextCookie = 1;
            m_Buffer = AllocByteArray(1024);
            m_Cache = new TList<byte[]>();
        }


        public int NbQueuedQueries
        {
            get
            {
                lock (m_QueryQueue)
                {
                    return m_QueryQueue.Count;
                }
            }
        }

        /// <summary>
        /// Counts packets sent and not yet answered, not individual queries.
        /// </summary>
        public int NbPendingQueries
        {
            get
            {
                lock (m_QueryQueue)
                {
                    return m_QuerySentDico.Count;
                }
            }
        }

        public int NbWaitingCallback
        {
            get { return m_DicoCallback.Count; }
        }

        public bool IsShutdown
        {
            get { return m_IsShutdown; }
        }


        internal ISendPaquet m_ISendPaquet;
        private Uri m_UriPost;
        private TQueue<TPair<TQuery, System.Action<int, TPaquetQueryList>>> m_HTTPPostQueue;
        private DateTime m_DateLastSendPost;
        private byte[] m_Buffer;
        private bool m_IsShutdown;
        private int m_NbTotalQueriesWithoutCallback;
        private int m_NbTotalQueriesWithCallback;
        private static TQueryQueue m_This;
        private TMsgStructUserAuth m_MsgStructUserAuth;
        protected System.Action<Message.Base.TMessageError> m_ActionOnError;
        private string m_BuildUniqueKey;
        protected Action<string> m_ActionOnBug;

        /// <summary>
        /// Total DirectSend calls since construction.
        /// </summary>
        public int NbTotalQueriesWithoutCallback
        {
            get { return m_NbTotalQueriesWithoutCallback; }
        }
        /// <summary>
        /// Total Enqueue calls since construction.
        /// </summary>
        public int NbTotalQueriesWithCallback
        {
            get { return m_NbTotalQueriesWithCallback; }
        }


        /// <summary>
        /// Stores the instance that GetSingleton returns; GetSingleton gives null until this has
        /// been called.
        /// </summary>
        public static void InitSingleton(TQueryQueue queryQueue)
        {
            m_This = queryQueue;
        }

        public static TQueryQueue GetSingleton()
        {
            return m_This;
        }

        public void SetServerUri(Uri uri)
        {
            m_ServerUri = uri;
            // Keeps only scheme and authority by cutting the path and query lengths from the end
            // of AbsoluteUri: for path /app/page and query ?x=1, 9 + 4 = 13 characters go, and the
            // two endpoint names are appended to what is left.
            int prefixLength = m_ServerUri.AbsoluteUri.Length - (m_ServerUri.Query.Length + m_ServerUri.AbsolutePath.Length);
            string absoluteUri = m_ServerUri.AbsoluteUri.Substring(0, prefixLength);
            m_UriBuilder = new UriBuilder(absoluteUri + "/QueryQueue.ashx");
            m_UriPost = new Uri(absoluteUri + "/RealTimePost.asp", UriKind.Absolute);
        }

        /// <summary>
        /// Stores the logger, UI dispatcher and callbacks used later; ReceiveResponse dispatches
        /// through m_UIThreadDispatcher, so this must run before any answer arrives.
        /// </summary>
        public void Init(ILog log, IUIThreadDispatcher uiThreadDispatcher, Action<Message.Base.TMessageError> actionOnError, Action<string> actionOnBug, string buildUniqueKey, Action<TMsgStructAlert> actionOnAlertReceived)
        {
            Logger = log;
            m_ActionOnError = actionOnError;
            m_ActionOnBug = actionOnBug;
            m_BuildUniqueKey = buildUniqueKey;
            m_ActionOnAlertReceived = actionOnAlertReceived;
            m_UIThreadDispatcher = uiThreadDispatcher;
        }

        /// <summary>
        /// The auth given replaces the stored one, so every later packet, on either path, carries
        /// the auth from the most recent Enqueue.
        /// </summary>
        public void Enqueue(TQuery query, IOnMessageReceived onMessageReceived, TMsgStructUserAuth msgStructUserAuth)
        {
            lock (m_QueryQueue)
            {
                m_MsgStructUserAuth = msgStructUserAuth;
                m_DicoCallback[m_NextCookie] = onMessageReceived;
                query.Cookie = m_NextCookie;
                m_QueryQueue.Enqueue(new TPair<TQuery, Action<int, TPaquetQueryList>>(query, null));
                ++m_NextCookie;
                ++m_NbTotalQueriesWithCallback;
            }
        }

        /// <summary>
        /// forceFlush moves the last-send time a day back, so the next Send_IFP passes its 0.2
        /// second throttle at once.
        /// </summary>
        public void DirectSend(TQueryGameAction queryGameAction, System.Action<int, TPaquetQueryList> actionOnPaquetSent, bool forceFlush)
        {
            lock (m_HTTPPostQueue)
            {
                queryGameAction.Cookie = 0;
                m_HTTPPostQueue.Enqueue(new TPair<TQuery, Action<int, TPaquetQueryList>>(queryGameAction, actionOnPaquetSent));
                ++m_NbTotalQueriesWithoutCallback;
            }

            if (forceFlush)
            {
                m_DateLastSendPost = DateTime.UtcNow.AddDays(-1);
            }

        }


        /// <summary>
        /// Sends every packet still awaiting an answer again, each as attempt 0; holding the lock
        /// keeps ReceiveResponse from removing entries mid-loop.
        /// </summary>
        public void ReSendQueries()
        {
            lock (m_QueryQueue)
            {
                foreach (int paquetCookie in m_QuerySentDico.Keys)
                {
                    if (ActionPerfFrameAudit != null)
                    {
                        ActionPerfFrameAudit("ReSendPaquet after asked", 0, 0);
                    }

                    SendPaquet(paquetCookie, 0);

                }
            }
        }

        /// <summary>
        /// Drains the whole queue into one packet with the next packet cookie, the current auth and
        /// the elapsed seconds. If several entries carry an action, only the last non-null one
        /// runs, once, with the finished packet. Callers hold the lock on m_QueryQueue.
        /// </summary>
        private TPaquetQueryList PreparePaquet()
        {
            TPaquetQueryList paquetQueryList = new TPaquetQueryList();
            paquetQueryList.PaquetCookie = m_PaquetNextCookie;
            paquetQueryList.UserAuth = m_MsgStructUserAuth;
            ++m_PaquetNextCookie;
            paquetQueryList.List = new TList<TQuery>();
            paquetQueryList.EllapsedSecondsSinceLaunchDateUtc = (DateTime.UtcNow - m_LaunchDateUtc).TotalSeconds;
            Action<int, TPaquetQueryList> actionOnPaquetSent = null;
            while (m_QueryQueue.Count > 0)
            {
                TPair<TQuery, Action<int, TPaquetQueryList>> tPair = m_QueryQueue.Dequeue();
                TQuery first = tPair.First;
                if (tPair.Second != null)
                {
                    actionOnPaquetSent = tPair.Second;
                }
                paquetQueryList.List.Add(first);
            }
            if (actionOnPaquetSent != null)
            {
                actionOnPaquetSent(paquetQueryList.PaquetCookie, paquetQueryList);
            }
            return paquetQueryList;
        }


        /// <summary>
        /// Implemented by the transport subclass to send the packet for the given cookie to uri;
        /// its result is not used here.
        /// </summary>
        protected abstract TQuerySent CreateWebQuery(int paquetCookie, int nbAttempt, Uri uri);

        /// <summary>
        /// Only logs once Shutdown has been called. Exceptions are logged and not rethrown, so a
        /// failed send stays in m_QuerySentDico until ReSendQueries or an answer deals with it.
        /// </summary>
        protected void SendPaquet(int paquetCookie, int nbAttempt)
        {
            if (!m_IsShutdown)
            {
                try
                {
                    Uri uri = m_UriBuilder.Uri;

                    CreateWebQuery(paquetCookie, nbAttempt, uri);
                }
                catch (WebException ex)
                {
                    if (Logger != null) Logger.LogException(ex, () => "WebException Status=" + ex.Status + " Response=" + ex.Response);
                }
                catch (Exception ex)
                {
                    if (Logger != null) Logger.LogException(ex, () => "TQueryQueue.SendPaquet");
                }
            }
            else
            {
                if (Logger != null) Logger.Log(-1, () => "TQueryQueue.SendPaquet query dropped because shutdown asked");
            }
        }

        /// <summary>
        /// Called only from Send_IFP, under the lock on m_QueryQueue: builds, serializes and
        /// compresses one packet, records it as pending, then sends attempt 0.
        /// </summary>
        private void Send()
        {
            TPaquetQueryList paquetQueryList = PreparePaquet();
            int length;
            // Serializes into the shared buffer; a non-null result is a replacement array that
            // becomes the buffer for later calls.
            byte[] bufferAnswer = TODX.GetSingleton().SerializeFastBinary(paquetQueryList, m_Buffer, out length);
            if (bufferAnswer != null)
            {
                m_Buffer = bufferAnswer;
            }

            // Reuses the buffer of an answered packet as the compression target when one is
            // available.
            byte[] cacheToContenNewCompressedPaquet = null;
            lock (m_Cache)
            {
                if (m_Cache.Count > 0)
                {
                    cacheToContenNewCompressedPaquet = m_Cache.RemoveLastAndReturnIt();
                }
            }

            TCompressor compressor = new TCompressor();
            int compressedLength;
            byte[] compressedPaquet = compressor.Compress(m_Buffer, length,
                cacheToContenNewCompressedPaquet, out compressedLength);

            // If Compress returns an array, that array holds the result and is stored; otherwise
            // the cached array passed in is stored.
            if (compressedPaquet != null)
            {
                cacheToContenNewCompressedPaquet = compressedPaquet;
            }

            m_QuerySentDico[paquetQueryList.PaquetCookie] = new TPair<byte[], int>(cacheToContenNewCompressedPaquet, compressedLength);

            if (Logger != null) Logger.Log(2, () => "send queryqueue " + paquetQueryList.PaquetCookie +", " + TODX.GetSingleton().
                SerializeObjectToString(paquetQueryList, new TODXEncoderAsStringOneLine()));

            if (ActionPerfFrameAudit != null)
            {
                ActionPerfFrameAudit("SendPaquet", paquetQueryList.List.Count, 0);
            }

            SendPaquet(paquetQueryList.PaquetCookie, 0);
        }

        public void Send_IFP()
        {
            lock (m_QueryQueue)
            {
                // At most one compressed packet is in flight, so queries enqueued meanwhile wait
                // and then all go together in the next packet.
                if (m_QueryQueue.Count > 0 && m_QuerySentDico.Count == 0)
                {
                    // No processing in progress
                    Send();
                }
            }

            // Send HTTP POST IFP Request
            TimeSpan ts = DateTime.UtcNow - m_DateLastSendPost;

            // The POST path runs at most every 0.2 seconds, and the timestamp below is taken even
            // when the queue turns out to be empty.
            if (ts.TotalSeconds > 0.2)
            {

                Action<int, TPaquetQueryList> actionOnPaquetSent = null;
                TPaquetQueryList paquetQueryList = null;


                if (m_ISendPaquet != null)
                {
                    m_DateLastSendPost = DateTime.UtcNow;
                    lock (m_HTTPPostQueue)
                    {
                        if (m_HTTPPostQueue.Count > 0)
                        {
                            // Same packet layout as PreparePaquet, but this packet is neither
                            // compressed nor stored in m_QuerySentDico, so it is sent once and
                            // never resent.
                            paquetQueryList = new TPaquetQueryList();
                            paquetQueryList.PaquetCookie = m_PaquetNextCookie;
                            paquetQueryList.UserAuth = m_MsgStructUserAuth;
                            ++m_PaquetNextCookie;
                            paquetQueryList.List = new TList<TQuery>();
                            paquetQueryList.EllapsedSecondsSinceLaunchDateUtc = (DateTime.UtcNow - m_LaunchDateUtc).TotalSeconds;

                            while (m_HTTPPostQueue.Count > 0)
                            {
                                TPair<TQuery, Action<int, TPaquetQueryList>> tPair = m_HTTPPostQueue.Dequeue();
                                TQuery first = tPair.First;
                                if (tPair.Second != null)
                                {
                                    actionOnPaquetSent = tPair.Second;
                                }
                                paquetQueryList.List.Add(first);
                            }
                        }
                    }


                    if (paquetQueryList != null)
                    {
                        // The action runs before serialization and outside the queue lock.
                        if (actionOnPaquetSent != null)
                        {
                            actionOnPaquetSent(paquetQueryList.PaquetCookie, paquetQueryList);
                        }

                        int length;
                        byte[] bufferAnswer = TODX.GetSingleton().SerializeFastBinary(paquetQueryList, m_Buffer, out length);
                        if (bufferAnswer != null)
                        {
                            m_Buffer = bufferAnswer;
                        }

                        m_ISendPaquet.SendPaquet(m_Buffer, length);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the stored bytes and length for a pending packet, or null and -1 once that
        /// packet has been answered or if it was never recorded.
        /// </summary>
        protected byte[] GetPaquetToSend(int paquetCookie, out int length)
        {
            byte[] bytes = null;
            length = -1;
            lock (m_QueryQueue)
            {
                if (m_QuerySentDico.ContainsKey(paquetCookie))
                {
                    bytes = m_QuerySentDico[paquetCookie].First;
                    length = m_QuerySentDico[paquetCookie].Second;
                }
            }

            return bytes;
        }

        /// <summary>
        /// Handles the answer to a sent packet: Base64 text of a compressed, serialized response
        /// packet. The packet leaves the sent dictionary, so the next one can go, and its buffer goes
        /// back to the cache. Each answer goes on the UI thread to the callback registered under its
        /// query cookie, which is then forgotten; alerts and error messages also go to their actions.
        /// </summary>
        protected void ReceiveResponse(string response, TQuerySent querySent)
        {
            TCompressor compressor = new TCompressor();
            // The Base64 text is decoded, decompressed and deserialized, and the first
            // deserialized object is taken as the response list.
            TPaquetResponseList paquetResponseList = TODX.GetSingleton().DeserializeFastBinary(compressor.DeCompress(Convert.FromBase64String(response)))[0] as TPaquetResponseList;
            lock (m_QueryQueue)
            {
                TPair<byte[], int> paquetSent;
                // TryGetValue makes a repeated answer for the same packet harmless, because the
                // buffer goes back to the cache only once.
                if (m_QuerySentDico.TryGetValue(querySent.Cookie, out paquetSent))
                {
                    m_QuerySentDico.Remove(querySent.Cookie);
                    lock (m_Cache)
                    {
                        m_Cache.Add(paquetSent.First);
                    }
                }
            }
            foreach (TResponse answer in paquetResponseList.List)
            {
                // Alert and error actions run on the calling thread; only the per-query callback
                // goes through the UI dispatcher.
                if (answer.Alert != null && m_ActionOnAlertReceived != null)
                {
                    m_ActionOnAlertReceived(answer.Alert);
                }
                if (answer.Message is Message.Base.TMessageError && m_ActionOnError != null)
                {
                    m_ActionOnError(answer.Message as Message.Base.TMessageError);
                }
                IOnMessageReceived onMessageReceived;
                lock (m_QueryQueue)
                {
                    // Each callback fires only for the first answer bearing its cookie; answers
                    // with cookie 0 or an unknown cookie find none.
                    if (m_DicoCallback.TryGetValue(answer.Cookie, out onMessageReceived))
                    {
                        m_DicoCallback.Remove(answer.Cookie);
                    }
                }
                if (onMessageReceived != null && answer.Message != null)
                {
                    // Copied to a local so that the queued closure keeps this answer's message.
                    TMessage message = answer.Message;
                    m_UIThreadDispatcher.Dispatch(false, () => onMessageReceived.OnMessageReceived(message));
                }
            }
        }

        /// <summary>
        /// Only raises the flag; SendPaquet checks it, so later sends and resends are logged and
        /// dropped.
        /// </summary>
        public void Shutdown()
        {
            m_IsShutdown = true;
        }
    }
}
