/*
 * Links the client to an in-process TWorld master through two timestamped queues instead of a
 * network. SendPaquet stores client commands. Tick runs the due ones on the master under its
 * writer lock, with this channel as receiver, and the master's replies come back through
 * ReceiveAnswer or OnServerMessage. Tick then wraps each due reply in a command paquet and passes
 * it to PaquetReceived, so it follows the same ThreadProc path as network data. With simulated
 * latency, entries wait more than LATENCY milliseconds in each direction.
 */
using System;
using Common.Generic;
using Common.Server;
using Common.Interface;
using Common.World;
using Common.CommandBase;
using Common.Lib;
using Common.Protocol;

namespace Client.Protocol
{
    public class TChannelLocal : TChannel,IReceiveAnswer
    {
        /// <summary>
        /// Applied once per direction, so a simulated round trip takes over 600 ms plus the gap
        /// between Tick calls.
        /// </summary>
        private const double LATENCY= 300;// ms

        private TWorld m_WorldMaster;
        private TQueue<TPairStruct<DateTime,TCommandServer>> m_ClientToServerQueue;
        private TQueue<TPairStruct<DateTime,TCommand>> m_ServerToClientQueue;
        private bool m_SimulateNetworkLatency;
        public readonly string WorldClientName; 
        private bool m_IsConnected;
        private int m_NbAllowedAnswer;

        public override bool IsConnected
        {
            get { return m_IsConnected; }
        }


        public TChannelLocal(ILog log,string worldClientName,TWorld worldMaster,IUIThreadDispatcher uiThreadDispatcher,bool simulateNetworkLatency):base(worldClientName,log,uiThreadDispatcher,0,null,null)
        {
            m_WorldMaster = worldMaster;
            WorldClientName = worldClientName;
            m_SimulateNetworkLatency = simulateNetworkLatency;

            m_ClientToServerQueue=new TQueue<TPairStruct<DateTime,TCommandServer>>();
            m_ServerToClientQueue=new TQueue<TPairStruct<DateTime,TCommand>>();
            m_IsConnected = false;
        }

        public override void Connect()
        {
            // base.Connect starts the channel thread. ChannelClient comes from Init, which must
            // therefore run first, and m_IsConnected turns true only afterwards, which enables the
            // ping in ThreadProc.
            base.Connect();
            ChannelClient.OnConnected(this);
            m_IsConnected = true;
        }

        /// <summary>
        /// Various sources of Tick() :
        /// - IUIThreadDispatcher.Dispatch() ((GtkThreadDispatcher.Dispatch))
        /// - Page.OnIdle()
        /// </summary>
        public void Tick()
        {
            // One timestamp serves the whole call. With latency on, entries queued during this
            // Tick are newer than it and wait for a later Tick.
            DateTime dateTimeUtcNow = DateTime.UtcNow;
            bool isLoopOnClientToServer=true;
            while (isLoopOnClientToServer)
            {
                isLoopOnClientToServer = false;

                TCommandServer commandServer = null;
                lock (m_ClientToServerQueue)
                {
                    if (m_ClientToServerQueue.Count > 0)
                    {
                        // Only the head is inspected. Entries are enqueued in timestamp order, so
                        // if the head is not due, nothing behind it is either.
                        TPairStruct<DateTime,TCommandServer> pair=m_ClientToServerQueue.Peek();
                        TimeSpan timeSpan=dateTimeUtcNow-pair.First;
                        if ((!m_SimulateNetworkLatency) || (timeSpan.TotalMilliseconds>LATENCY))
                        {
                            commandServer=m_ClientToServerQueue.Dequeue().Second;
                        }
                    }
                }
                if (commandServer != null)
                {
                    isLoopOnClientToServer = true;
                    // Registers this channel, an IReceiveAnswer, as the command's receiver.
                    commandServer.SetReceiver(this);
                    commandServer.Cookie = 0;
                    try
                    {
                        // Each command runs under the master's writer lock. A failure is logged on
                        // the master, and the loop moves on to the next command.
                        m_WorldMaster.WorldReaderWriterLock.AcquireWriterLock();
                        commandServer.Execute(m_WorldMaster);
                    }
                    catch (Exception exception)
                    {
                        m_WorldMaster.LogException(exception, () => "TChannelLocal.Tick");
                    }
                    finally
                    {
                        m_WorldMaster.WorldReaderWriterLock.ReleaseWriterLock();
                    }
                }
            }

            bool isLoopOnServerToClient = true;
            while (isLoopOnServerToClient)
            {
                isLoopOnServerToClient = false;

                TCommand command = null;
                lock (m_ServerToClientQueue)
                {
                    if (m_ServerToClientQueue.Count > 0)
                    {
                        TPairStruct<DateTime,TCommand> pair=m_ServerToClientQueue.Peek();
                        TimeSpan timeSpan=dateTimeUtcNow-pair.First;
                        if ((!m_SimulateNetworkLatency) || (timeSpan.TotalMilliseconds>LATENCY))
                        {
                            command=m_ServerToClientQueue.Dequeue().Second;
                        }
                    }
                }
                if (command != null)
                {
                    isLoopOnServerToClient = true;
                    // Replies travel as command-carrying paquets with Length 0, so ThreadProc
                    // skips byte deserialization for them.
                    TChannelPaquet channelPaquet = TChannelPaquet.GetFromCacheOrCreate();
                    channelPaquet.Init(command);
                    PaquetReceived(channelPaquet);
                }
            }
        }

        protected override void OnKilled()
        {
            base.OnKilled();
        }

        protected override void SendPaquet(TCommandServer commandServer, int worldId, bool needAPersonalAnswer,bool forceFlush, out int sendBytes)
        {
            // Nothing is serialized here, so local traffic adds no bytes to the channel
            // statistics.
            sendBytes = 0;
            lock (m_ClientToServerQueue)
            {
                m_ClientToServerQueue.Enqueue(new TPairStruct<DateTime, TCommandServer>(DateTime.UtcNow,commandServer));
            }
        }

        public void OnServerMessage(TCommand command)
        {
            lock (m_ServerToClientQueue)
            {
                m_ServerToClientQueue.Enqueue(new TPairStruct<DateTime,TCommand>(DateTime.UtcNow,command));
            }
        }

        public void ReceiveAnswer(TCommandAnswer commandAnswer)
        {
            // Use to monitor unanswered or multi-answered client request.
            m_NbAllowedAnswer++;
            lock (m_ServerToClientQueue)
            {
                m_ServerToClientQueue.Enqueue(new TPairStruct<DateTime,TCommand>(DateTime.UtcNow,commandAnswer));
            }
        }

        public override bool CanDisconnect
        {
            get { return false; }
        }
    }
}
