/*
 * Client-side message channel that carries server answers from a transport into the world and
 * sends server commands out through the abstract SendPaquet. Incoming paquets enter a locked queue
 * through PaquetReceived. ThreadProc, started by Connect on a scheduler thread, drains that queue,
 * deserializes the paquets and keeps only answers that fit the current world and the world-change
 * state, then puts the resulting lists in a second locked queue. RunReceivedCommands drains that
 * second queue under the world writer lock and hands each answer to the IWorldReceiver. Init must
 * run before pings or RunReceivedCommands, because both use the receiver it stores.
 */
using System;
using Common.Lib;
using Common.Geom;
using Common.Interface;
using Common.Protocol;
using Common.Generic;
using Common.Server;
using Common.ODX;
using Common.World;
using Common.CommandBase;
using Common.Unit;
using Common.RealTime;

namespace Client.Protocol
{
    public abstract class TChannel : TKillable,ISendAIRequest
    {
        #region Variables 

        
        protected readonly ILog Logger;
        /// <summary>
        /// Starts at 500 and only ever decreases, through AddPing with real samples.
        /// </summary>
        private double m_MinHalfPing = 500;
        public readonly TMeanTimeCalculator MeanTimeCalculatorHalfPing = new TMeanTimeCalculator(5,null);
 
        protected readonly string Name;
        private IWorldReceiver m_WorldReceiver;
        private IChannelClient m_ChannelClient;
        private DateTime m_DateLastPing = DateTime.MinValue;
        private IUIThreadDispatcher m_UIThreadDispatcher;

        private int m_UserId;
        private int m_CurrentWorldId;
        /// <summary>
        /// Indicates whether server is currently sending us a full world state to initialize this world.
        /// In that case, all message to be sent to the client should wait and be thrown away, except full world update.
        /// </summary>
        private bool m_IsDuringWorldChange;

        /// <summary>
        /// Stores the Id of last received action log.
        /// </summary>
        private int m_LastReceivedActionLogId;

        /// <summary>
        /// Running totals since construction. The Current counters below hold only the bytes of the
        /// current clock second.
        /// </summary>
        private long m_TotalByteReceived;
        private long m_TotalByteSent;

        private long m_CurrentByteReceived;
        private long m_CurrentByteSent;

        /// <summary>
        /// Time of the last per-second flush of the Current counters into the mean calculators. The
        /// sent path and the received path share it.
        /// </summary>
        private DateTime m_DateLastSwitch;

        public readonly TMeanTimeCalculator MeanTimeCalculatorReceived = new TMeanTimeCalculator(5,null);
        public readonly TMeanTimeCalculator MeanTimeCalculatorSent = new TMeanTimeCalculator(5,null);

        /// <summary>
        /// PaquetReceived fills it on the transport side and ThreadProc drains it. Every access
        /// takes a lock on the queue itself.
        /// </summary>
        private TQueue<TChannelPaquet> m_QueueReceivedSerializedPaquet = new TQueue<TChannelPaquet>();
        private TThreadHandle m_ThreadHandleDeserialize;

        /// <summary>
        /// Transferts deserialized madoka paquet to synchronous thread, cross thread queue.
        /// </summary>
        private TQueue<TList<TCommandAnswer>> m_QueueReceivedDeserializedCommandList = new TQueue<TList<TCommandAnswer>>();

        /// <summary>
        /// Scratch list that ThreadProc reuses for every byte paquet. It is cleared after each
        /// paquet, so it only ever holds one paquet's objects.
        /// </summary>
        private TList<TSuper> m_DeserializeList;

        /// <summary>
        /// May be null, if TChannel is a client side one.
        /// </summary>
        private readonly Action<TCommand> m_ActionAdminOnCommandSentOrNull;

        /// <summary>
        /// May be null, is TChannel is a client side one.
        /// </summary>
        private readonly Action<TList<TCommandAnswer>> m_ActionAdminOnCommandReceivedOrNull;
        
        #endregion

        public abstract bool IsConnected
        {
            get;
        }

        public double MinHalfPing
        {
            get { return m_MinHalfPing; }
        }

        public abstract bool CanDisconnect
        {
            get;
        }
       
        protected IChannelClient ChannelClient
        {
            get { return m_ChannelClient; }
        }
        
        public int CurrentWorldId
        {
            get { return m_CurrentWorldId; }
        }

        public bool IsDuringWorldChange
        {
            get { return m_IsDuringWorldChange; }
        }

        public int LastReceivedActionLogId
        {
            get { return m_LastReceivedActionLogId; }
        }

        /// <summary>
        /// userId must not be known at TChannel construction, because connexion is done lazily when login page is switched to connected page.
        /// </summary>
        public TChannel(string name,ILog log,IUIThreadDispatcher uiThreadDispatcher, int userId,Action<TList<TCommandAnswer>> actionAdminOnCommandReceivedOrNull, Action<TCommand> actionAdminOnCommandSentOrNull)
        {
            Logger = log;
            m_DeserializeList = new TList<TSuper>();
            m_ActionAdminOnCommandReceivedOrNull = actionAdminOnCommandReceivedOrNull;
            m_ActionAdminOnCommandSentOrNull = actionAdminOnCommandSentOrNull;
            m_UserId = userId;
            Name = name;
            m_CurrentWorldId = 0;
            m_UIThreadDispatcher = uiThreadDispatcher;
            // Starts in world-change mode, so every answer is dropped until the first world state
            // for the current world arrives.
            m_IsDuringWorldChange = true;
            m_TotalByteReceived = 0;
            m_TotalByteSent = 0;
            m_CurrentByteReceived = 0;
            m_CurrentByteSent = 0;
            m_DateLastSwitch = DateTime.UtcNow;
        }

        
        public void SetCurrentWorldId(int worldId,bool isStartMap)
        {
            if (Logger != null) Logger.Log(0,() => ("TChannel.SetCurrentWorldId worldId=" + worldId+", isStartMap="+isStartMap));
            // The id is updated before the request goes out, so the request carries the new world
            // and answers still in flight for the old world fail the world-id filter in
            // ThreadProc.
            m_CurrentWorldId = worldId;
            AskFullWorldStateUpdate(isStartMap);
        }
        
        public void Init(IWorldReceiver worldReceiver,IChannelClient channelClient)
        {
            if (Logger != null) Logger.Log(0,() => "TChannel.Init");
            m_WorldReceiver = worldReceiver;
            m_ChannelClient = channelClient;
        }
        
        public void AskFullWorldStateUpdate(bool isStartMap)
        {
            if (Logger != null) Logger.Log(-1, () => "TChannel.AskFullWorldStateUpdate");
            TCommandServerWorldState command = new TCommandServerWorldState();
            command.IsStartMap = isStartMap;
            // Set before sending, so every answer processed after this point, other than a world
            // state, is discarded until the full state arrives.
            m_IsDuringWorldChange = true;
            PrivateSendRequest(command, m_CurrentWorldId, true, true);
        }

        public void AskPing()
        {
            TCommandServerPing command = new TCommandServerPing();
            command.ClientUtcDateTime = DateTime.UtcNow;
            command.UserId = m_UserId;
            // Reads the world receiver, so Init must have run first. ThreadProc dispatches this
            // call at most once per clock second while connected.
            command.CurrentLatencyInSeconds = m_WorldReceiver.CurrentLatencyInSeconds();
            PrivateSendRequest(command, m_CurrentWorldId, true, true);
        }

        public void SendCommandServer(TCommandServer command)
        {
            PrivateSendRequest(command, m_CurrentWorldId, false, false);
        }
        
        public void SendAIRequest(TCommandAtomic command)
        {
            TCommandAtomic atomic=command;
            // The world id is captured now, not when the dispatched action runs, so the request
            // keeps the world it was issued for even if SetCurrentWorldId runs in between.
            int currentworldId = m_CurrentWorldId;
            m_UIThreadDispatcher.Dispatch(false, () =>
                {
                     TCommandServerAIRequest send = new TCommandServerAIRequest();
                     send.CommandAtomic = atomic;
                     PrivateSendRequest(send, currentworldId, false, false);
                }
           );
        }
        

        private void AddReceivedByte(int size)
        {
            m_TotalByteReceived += size;
            m_CurrentByteReceived += size;
            // Buckets traffic by wall-clock second. When the seconds field differs from that of
            // the last flush, both current counters, including this call's size, go to the mean
            // calculators and are reset. The flush happens on the first call in a new second, not
            // on a timer.
            if (m_DateLastSwitch.Second != DateTime.UtcNow.Second)
            {
                MeanTimeCalculatorSent.Add(m_CurrentByteSent);
                MeanTimeCalculatorReceived.Add(m_CurrentByteReceived);
                m_CurrentByteSent = 0;
                m_CurrentByteReceived = 0;
                m_DateLastSwitch = DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Uses the same per-second bucketing as AddReceivedByte, triggered from the send path.
        /// </summary>
        private void AddSentByte(int size)
        {
            m_TotalByteSent += size;
            m_CurrentByteSent += size;
            if (m_DateLastSwitch.Second != DateTime.UtcNow.Second)
            {
                MeanTimeCalculatorSent.Add(m_CurrentByteSent);
                MeanTimeCalculatorReceived.Add(m_CurrentByteReceived);
                m_CurrentByteSent = 0;
                m_CurrentByteReceived = 0;
                m_DateLastSwitch = DateTime.UtcNow;
            }
        }

        protected override void OnKilled()
        {
            base.OnKilled();
        }

        #region Deserialize

        /// <summary>
        /// Producer side for incoming data. Subclasses call it from their receive path, and
        /// ThreadProc picks the paquet up later.
        /// </summary>
        protected void PaquetReceived(TChannelPaquet channelPaquet)
        {
            lock (m_QueueReceivedSerializedPaquet)
            {
                m_QueueReceivedSerializedPaquet.Enqueue(channelPaquet);
            }
        }

        /// <summary>
        /// Runs on the channel thread. Each call drains everything queued so far and then returns
        /// rather than waiting for more.
        /// </summary>
        private int ThreadProc()
        {
            if (IsConnected)
            {
                DateTime now = DateTime.UtcNow;
                // At most one ping per call and per distinct clock second. The actual send goes
                // through the UI dispatcher.
                if (now.Second != m_DateLastPing.Second)
                {
                    m_DateLastPing = now;
                    m_UIThreadDispatcher.Dispatch(false, () =>
                        {
                            AskPing();
                        }
                    );
                }
            }


            while (true)
            {
                TChannelPaquet channelPaquet = null;
                // Only the dequeue is locked, so the deserialization below does not block
                // PaquetReceived.
                lock (m_QueueReceivedSerializedPaquet)
                {
                    if (m_QueueReceivedSerializedPaquet.Count > 0)
                    {
                        channelPaquet = m_QueueReceivedSerializedPaquet.Dequeue();
                    }
                }

                if (channelPaquet == null)
                {
                    break;
                }
                AddReceivedByte(channelPaquet.Length);
                // In-process paquets carry the command object directly and have Length 0, so they
                // skip byte deserialization but use the same filtering rule.
                if (channelPaquet.Command != null)
                {
                    try
                    {
                        TCommandAnswer commandAnswer = channelPaquet.Command as TCommandAnswer;
                        TList<TCommandAnswer> commandList = new TList<TCommandAnswer>();
                        // Answers for another world are dropped. During a world change only a
                        // world state gets through, and accepting an answer clears the flag, which
                        // while the flag is set can only happen through a world state.
                        if (commandAnswer.WorldId == m_CurrentWorldId)
                        {
                            if (!m_IsDuringWorldChange || commandAnswer is TCommandAnswerWorldState)
                            {
                                m_IsDuringWorldChange = false;
                                commandList.Add(commandAnswer);
                            }
                        }
                        // An empty list is still enqueued when the answer was filtered out, so
                        // RunReceivedCommands still ends a frame for it.
                        lock (m_QueueReceivedDeserializedCommandList)
                        {
                            m_QueueReceivedDeserializedCommandList.Enqueue(commandList);
                        }
                    }
                    catch (Exception exception)
                    {
                        if (Logger != null) Logger.LogException(exception, () => "TChannel.ThreadProc2");
                    }
                }
                else if (channelPaquet.Length > 0)
                {
                    try
                    {
                        // Fills the shared scratch list. Each element is cast to TCommandAnswer
                        // and filtered exactly as in the branch above.
                        channelPaquet.Deserialize(m_DeserializeList);
                        TList<TCommandAnswer> commandList = new TList<TCommandAnswer>(m_DeserializeList.Count);
                        foreach (TSuper t in m_DeserializeList)
                        {
                            TCommandAnswer commandAnswer = t as TCommandAnswer;

                            if (commandAnswer.WorldId == m_CurrentWorldId)
                            {
                                if (!m_IsDuringWorldChange || commandAnswer is TCommandAnswerWorldState)
                                {
                                    m_IsDuringWorldChange = false;
                                    commandList.Add(commandAnswer);
                                }
                            }
                        }
                        // The admin callback gets the list once it is filled.
                        AddReceivedCommandList(commandList);
                        lock (m_QueueReceivedDeserializedCommandList)
                        {
                            m_QueueReceivedDeserializedCommandList.Enqueue(commandList);
                        }
                    }
                    catch (Exception exception)
                    {
                        if (Logger != null) Logger.LogException(exception, () => "TChannel.ThreadProc");
                    }
                    finally
                    {
                        // Cleared even after a failure, so objects from a bad paquet do not mix
                        // into the next one.
                        m_DeserializeList.Clear();
                    }
                }
                // Each dequeued paquet goes back to the shared cache, whichever branch ran and
                // whether or not it failed, so no reference to it may be kept afterwards.
                TChannelPaquet.AddToCache(channelPaquet);
            }

            return 2;
        }

        /// <summary>
        /// Called in the ochannel thread.
        /// </summary>        
        private void AddReceivedCommandList(TList<TCommandAnswer> commandList)
        {
            if (m_ActionAdminOnCommandReceivedOrNull != null) m_ActionAdminOnCommandReceivedOrNull(commandList);
        }

        /// <summary>
        /// Called in the ochannel thread.
        /// </summary>
        private void AddSentCommand(TCommandServer commandServer)
        {
            if (m_ActionAdminOnCommandSentOrNull != null) m_ActionAdminOnCommandSentOrNull(commandServer);
        }

        /// <summary>
        /// Runs on the thread that owns the world and holds the writer lock for the whole drain.
        /// With two lists of 3 and 1 answers queued, the loop runs three times, calls OnEndOfFrame
        /// three times (the last time with nothing dequeued) and returns 4. An exception stops the
        /// drain, leaves the remaining lists queued and drops the count of the failing list.
        /// </summary>
        public int RunReceivedCommands()
        {
            TPerf.Start("TChannel.RunReceivedCommands");
            bool keepRunning=true;
            int count = 0;
            try
            {
                m_WorldReceiver.WorldReaderWriterLock.AcquireWriterLock();
                
                while (keepRunning)
                {
                    keepRunning = false;
                    TList<TCommandAnswer> commandList = null;
                    lock (m_QueueReceivedDeserializedCommandList)
                    {
                        if (m_QueueReceivedDeserializedCommandList.Count > 0)
                        {
                            commandList = m_QueueReceivedDeserializedCommandList.Dequeue();
                            keepRunning = true;
                        }
                    }
                    if (commandList != null)
                    {
                        Execute(commandList); 
                        count += commandList.Count;
                    }

                    m_WorldReceiver.OnEndOfFrame();
                }
            }
            catch (Exception exception)
            {
                if (Logger != null) Logger.LogException(exception, () => "TChannel.RunReceivedCommands");
            }
            finally 
            {
                m_WorldReceiver.WorldReaderWriterLock.ReleaseWriterLock();
            }
            TPerf.Stop("TChannel.RunReceivedCommands");
            return count;
        }

        private void Execute(TList<TCommandAnswer> commandList)
        {
            for (int i = 0; i < commandList.Count; i++)
            {
                TCommandAnswer command = commandList[i];
                if (command is TCommandAnswerWorldUpdate)
                {
                    // Recorded before OnReceive, so the id already reflects this update even if
                    // the receiver throws.
                    m_LastReceivedActionLogId = ((TCommandAnswerWorldUpdate)command).ActionLogItem.Id;
                }
                m_WorldReceiver.OnReceive(command);
            }
        }

        #endregion

        #region Low-Level Network

        private void PrivateSendRequest(TCommandServer commandServer,int worldId,bool needAPersonalAnswer,bool forceFlush)
        {
            // The serialization sits inside the lambda, so it reaches the logger unevaluated.
            if (Logger != null) Logger.Log(2, () => "enqueue " + TODX.GetSingleton().SerializeObjectToString(commandServer, new TODXEncoderAsStringOneLine()));
            // The admin callback sees the command before the transport sends it.
            AddSentCommand(commandServer);
            int sendBytes;
            SendPaquet(commandServer, worldId, needAPersonalAnswer, forceFlush, out sendBytes);
            AddSentByte(sendBytes);
        }

        protected abstract void SendPaquet(TCommandServer commandServer, int worldId, bool needAPersonalAnswer, bool forceFlush, out int sendBytes);

        #region Ctor/Dtor/Connect/Disconnect
        
        public virtual void Connect()
        {
            // Starts a scheduler thread named Channel around ThreadProc. Disconnect is the call
            // that stops it.
            m_ThreadHandleDeserialize = TThreadScheduler.GetSingleton().CreateThread("Channel", ThreadProc);
            m_ThreadHandleDeserialize.Start();
        }
        public virtual void Disconnect(bool isVolontary)
        {
            if (m_ThreadHandleDeserialize!=null)
            {
                // Asks for shutdown and waits for the thread to finish before dropping the handle,
                // so a second Disconnect only logs.
                m_ThreadHandleDeserialize.AskShutdown();
                m_ThreadHandleDeserialize.Join();
                m_ThreadHandleDeserialize = null;
            }
            else
            {
                if (Logger != null) Logger.Log(0, () => "TChannel.Disconnect, already disconnected, isVolontary=" + isVolontary);
            }
        }

        #endregion
        #endregion

    

        

        public void AddPing(double halfPingMs, bool isReal)
        {
            // Every sample feeds the mean, but only real samples can lower the minimum. A real 40
            // ms sample after a minimum of 60 sets it to 40, and a later 80 ms leaves it at 40.
            MeanTimeCalculatorHalfPing.Add(halfPingMs);
            if (isReal && (halfPingMs < MinHalfPing))
            {
                m_MinHalfPing = halfPingMs;
            }
        }

    }
}
