/*
 * Drives the game clock and the per-frame run of seven task phases on a TWorld. Tick measures real
 * elapsed time, clamps it, scales it by speed and pause state into game time, then ticks the
 * Server, CDT, AI and Answer phases under the world writer lock and the Scanner and both Rendering
 * phases under the reader lock. Every phase returns the earliest time one of its waiting tasks is
 * due, and Tick returns the minimum of these. On a client, AdjustClientGameTimeAndSpeed pulls game
 * time toward the server's through m_SpeedMultiplicatorOnSlave or by jumping. RunTaskBetweenTick
 * runs one task under the writer lock outside the tick.
 */
using Common.CommandBase;
using Common.World;
using System;
using Common.RealTime;

namespace Common.RealTime
{
    public class TScheduler : TSuper
	{
        #region private variables

        /// <summary>
        /// Counts Tick calls, including calls in which no time passed.
        /// </summary>
        private int m_Frame;
        /// <summary>
        /// Wall-clock UTC time of the previous Tick, used to measure the real delta.
        /// </summary>
        private DateTime m_DateLastTick;
        /// <summary>
        /// Game time, advanced only by Tick while not paused, or set directly by
        /// AdjustClientGameTimeAndSpeed.
        /// </summary>
        private double m_GameTimeInSeconds;
        private bool m_IsPaused;
        private double m_GameSpeed = 1.0;
        /// <summary>
        /// Correction factor applied on top of GameSpeed; starts at 1.0 and is only changed by
        /// AdjustClientGameTimeAndSpeed.
        /// </summary>
        private double m_SpeedMultiplicatorOnSlave;

        private Common.World.TWorld m_World;

        private TSchedulerPhase m_PhaseServer;
        private TSchedulerPhase m_PhaseCDT;
        private TSchedulerPhase m_PhaseAI;
        private TSchedulerPhase m_PhaseScanner;
        private TSchedulerPhase m_PhaseAnswer;
        private TSchedulerPhase m_PhaseRenderingGeom;
        private TSchedulerPhase m_PhaseRenderingAnim;
        
        
        // below: info about current phase
        private TSchedulerPhase m_CurrentPhase;

        // mean time calculator
        public TMeanTimeCalculator MeanCalculatorFrameDurationInSeconds;

        #endregion

        #region public variables

        public int Frame { get { return m_Frame; } }

        public Double GameTimeInSeconds { get { return m_GameTimeInSeconds; } }
        internal void SetGameTimeInSeconds(double gameTimeInSeconds) { m_GameTimeInSeconds = gameTimeInSeconds; }

        public Double GameSpeed { get { return m_GameSpeed; } }
        /// <summary>
        /// When the action log is being prepared and the speed really changes, a do-nothing command
        /// is appended to it; setting the same speed logs nothing.
        /// </summary>
        public void SetGameSpeed(Double gameSpeed)
        {
            if (m_World.PrepareLog == true && m_GameSpeed != gameSpeed)
            {
                m_World.ActionLog.AddCommand(new TCommandDoNothing());
            }

            m_GameSpeed = gameSpeed;
        }

        public Boolean IsPaused { get { return m_IsPaused; } }
        /// <summary>
        /// Same logging rule as SetGameSpeed: a do-nothing command only when the pause state
        /// actually changes.
        /// </summary>
        public void SetIsPaused(Boolean isPaused)
        {
            if (m_World.PrepareLog == true && m_IsPaused != isPaused)
            {
                m_World.ActionLog.AddCommand(new TCommandDoNothing());
            }

            m_IsPaused = isPaused;
        }

        public TSchedulerPhase PhaseServer { get { return m_PhaseServer; } }
        public TSchedulerPhase PhaseCDT { get { return m_PhaseCDT; } }
        public TSchedulerPhase PhaseAI { get { return m_PhaseAI; } }
        public TSchedulerPhase PhaseScanner { get { return m_PhaseScanner; } }
        public TSchedulerPhase PhaseAnswer { get { return m_PhaseAnswer; } }
        public TSchedulerPhase PhaseRenderingGeom { get { return m_PhaseRenderingGeom; } }
        public TSchedulerPhase PhaseRenderingAnim { get { return m_PhaseRenderingAnim; } }
        public TSchedulerPhase CurrentPhase { get { return m_CurrentPhase; } }

        #endregion

        #region TScheduler

        /// <summary>
        /// Every phase gets a back-reference to this scheduler and a name; m_CurrentPhase starts on
        /// the AI phase.
        /// </summary>
        public TScheduler(Common.World.TWorld world)
            : base()
        {
            m_DateLastTick = DateTime.UtcNow;
            m_World = world;
            m_GameTimeInSeconds = 0.0;
            m_Frame = 0;
            m_SpeedMultiplicatorOnSlave = 1.0;
            m_IsPaused = false;

            m_PhaseServer = new TSchedulerPhase(this, "PhaseServer");
            m_PhaseCDT = new TSchedulerPhase(this, "PhaseCDT");
            m_PhaseAI = new TSchedulerPhase(this, "PhaseAI");
            m_PhaseAnswer = new TSchedulerPhase(this, "PhaseAnswer");
            m_PhaseScanner = new TSchedulerPhase(this, "PhaseScanner");
            m_PhaseRenderingGeom = new TSchedulerPhase(this, "PhaseRenderingGeom");
            m_PhaseRenderingAnim = new TSchedulerPhase(this, "PhaseRenderingAnim");
            
            m_CurrentPhase = m_PhaseAI;

            MeanCalculatorFrameDurationInSeconds = new TMeanTimeCalculator(5, null);
        }

        /// <summary>
        /// The task runs with the current game time while holding the world writer lock; its
        /// exceptions are logged and not rethrown, and the lock is released in finally.
        /// </summary>
        public void RunTaskBetweenTick(TTask task)
        {
            try
            {
                m_World.WorldReaderWriterLock.AcquireWriterLock();
                task.Run(GameTimeInSeconds);
            }
            catch (Exception exception)
            {
                m_World.Logger.LogException(exception, () => "TScheduler");
            }
            finally
            {
                m_World.WorldReaderWriterLock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Returns the earliest game time at which any phase has a waiting task due, or one million
        /// seconds after the game time read at entry if none is waiting or no time passed.
        /// </summary>
        public double Tick()
        {
            DateTime date = DateTime.UtcNow;
            TimeSpan diff = date - m_DateLastTick;
            m_DateLastTick = date;

            double deltaSeconds = diff.TotalSeconds;

            // A long frame is cut to 0.2 s except on the master of a multiplayer game: a 0.5 s
            // stall in single player advances only 0.2 s, while such a master keeps the full 0.5
            // s.
            if(deltaSeconds > 0.2)
            {
                if(m_World.IsMaster == false || m_World.IsMultiPlayer == false)
                {
                    deltaSeconds = 0.2;
                }
            }

            // One million seconds ahead stands for "nothing scheduled"; each phase result can only
            // lower it.
            double nextFutureInSeconds = GameTimeInSeconds + 1000000.0;
            // If the clock did not move or went backwards, no phase runs and game time stays put;
            // only the frame count advances.
            if (deltaSeconds > 0.0)
            {
                MeanCalculatorFrameDurationInSeconds.Add(deltaSeconds);

                TPerf.Start("TScheduler.Tick");

                if (IsPaused == false)
                {
                    // For example, a 0.1 s delta at speed 2 with a multiplier of 1.1 adds 0.22 s;
                    // while paused game time stays put but the phases still tick.
                    m_GameTimeInSeconds = m_GameTimeInSeconds + deltaSeconds * GameSpeed * m_SpeedMultiplicatorOnSlave;
                }

                // These flags record which lock is held, so finally releases exactly that one; the
                // writer flag is cleared before the reader lock is taken.
                bool releaseWriteLock = false;
                bool releaseReadLock = false;
                try
                {
                    if (m_World.IsMaster == true)
                    {
                        releaseWriteLock = true;
                        m_World.WorldReaderWriterLock.AcquireWriterLock();

                        #region tick phases

                        // phase server
                        m_CurrentPhase = m_PhaseServer;
                        TPerf.Start("TScheduler.PhaseServer.Tick");
                        double nextFuture = m_PhaseServer.Tick(m_GameTimeInSeconds);
                        if(nextFuture < nextFutureInSeconds)
                        {
                            nextFutureInSeconds = nextFuture;
                        }
                        TPerf.Stop("TScheduler.PhaseServer.Tick");

                        // phase CDT
                        m_CurrentPhase = m_PhaseCDT;
                        TPerf.Start("TScheduler.PhaseCDT.Tick");
                        nextFuture = m_PhaseCDT.Tick(m_GameTimeInSeconds);
                        if (nextFuture < nextFutureInSeconds)
                        {
                            nextFutureInSeconds = nextFuture;
                        }
                        TPerf.Stop("TScheduler.PhaseCDT.Tick");

                        // phase AI
                        m_CurrentPhase = m_PhaseAI;
                        TPerf.Start("TScheduler.PhaseAI.Tick");
                        nextFuture = m_PhaseAI.Tick(m_GameTimeInSeconds);
                        if (nextFuture < nextFutureInSeconds)
                        {
                            nextFutureInSeconds = nextFuture;
                        }
                        TPerf.Stop("TScheduler.PhaseAI.Tick");

                        // The action log frame ends after the AI phase and before the Answer
                        // phase, under the writer lock.
                        if (m_World.PrepareLog == true)
                        {
                            m_World.ActionLog.EndOfFrame(m_GameTimeInSeconds);
                        }

                        // phase Answer
                        m_CurrentPhase = m_PhaseAnswer;
                        TPerf.Start("TScheduler.PhaseAnswer.Tick");
                        nextFuture = m_PhaseAnswer.Tick(m_GameTimeInSeconds);
                        if (nextFuture < nextFutureInSeconds)
                        {
                            nextFutureInSeconds = nextFuture;
                        }
                        TPerf.Stop("TScheduler.PhaseAnswer.Tick");

                        #endregion

                        // Moves from the writer to the reader lock; between the release and the
                        // acquire, other threads can take the lock.
                        m_World.WorldReaderWriterLock.ReleaseWriterLock();
                        releaseWriteLock = false;

                        releaseReadLock = true;
                        // The remaining phases run while others may also read the world, but no
                        // writer can change it.
                        m_World.WorldReaderWriterLock.AcquireReaderLock();

                        #region tick phases

                        // phase Scanner
                        m_CurrentPhase = m_PhaseScanner;
                        TPerf.Start("TScheduler.PhaseScanner.Tick");
                        nextFuture = m_PhaseScanner.Tick(m_GameTimeInSeconds);
                        if (nextFuture < nextFutureInSeconds)
                        {
                            nextFutureInSeconds = nextFuture;
                        }
                        TPerf.Stop("TScheduler.PhaseScanner.Tick");

                        // phase RenderingGeom
                        m_CurrentPhase = m_PhaseRenderingGeom;
                        TPerf.Start("TScheduler.PhaseRenderingGeom.Tick");
                        nextFuture = m_PhaseRenderingGeom.Tick(m_GameTimeInSeconds);
                        if (nextFuture < nextFutureInSeconds)
                        {
                            nextFutureInSeconds = nextFuture;
                        }
                        TPerf.Stop("TScheduler.PhaseRenderingGeom.Tick");

                        // phase RenderingAnim
                        m_CurrentPhase = m_PhaseRenderingAnim;
                        TPerf.Start("TScheduler.PhaseRenderingAnim.Tick");
                        nextFuture = m_PhaseRenderingAnim.Tick(m_GameTimeInSeconds);
                        if (nextFuture < nextFutureInSeconds)
                        {
                            nextFutureInSeconds = nextFuture;
                        }
                        TPerf.Stop("TScheduler.PhaseRenderingAnim.Tick");

                        // to not break
                        m_CurrentPhase = m_PhaseAI;

                        #endregion
                    }
                    else
                    {
                        // Same phase order and locking as the master branch.
                        releaseWriteLock = true;
                        m_World.WorldReaderWriterLock.AcquireWriterLock();

                        #region tick phases

                        // phase server
                        m_CurrentPhase = m_PhaseServer;
                        TPerf.Start("TScheduler.PhaseServer.Tick");
                        double nextFuture = m_PhaseServer.Tick(m_GameTimeInSeconds);
                        if (nextFuture < nextFutureInSeconds)
                        {
                            nextFutureInSeconds = nextFuture;
                        }
                        TPerf.Stop("TScheduler.PhaseServer.Tick");

                        // phase CDT
                        m_CurrentPhase = m_PhaseCDT;
                        TPerf.Start("TScheduler.PhaseCDT.Tick");
                        nextFuture = m_PhaseCDT.Tick(m_GameTimeInSeconds);
                        if (nextFuture < nextFutureInSeconds)
                        {
                            nextFutureInSeconds = nextFuture;
                        }
                        TPerf.Stop("TScheduler.PhaseCDT.Tick");

                        // phase AI
                        m_CurrentPhase = m_PhaseAI;
                        TPerf.Start("TScheduler.PhaseAI.Tick");
                        nextFuture = m_PhaseAI.Tick(m_GameTimeInSeconds);
                        if (nextFuture < nextFutureInSeconds)
                        {
                            nextFutureInSeconds = nextFuture;
                        }
                        TPerf.Stop("TScheduler.PhaseAI.Tick");

                        if (m_World.PrepareLog == true)
                        {
                            m_World.ActionLog.EndOfFrame(m_GameTimeInSeconds);
                        }

                        // phase Answer
                        m_CurrentPhase = m_PhaseAnswer;
                        TPerf.Start("TScheduler.PhaseAnswer.Tick");
                        nextFuture = m_PhaseAnswer.Tick(m_GameTimeInSeconds);
                        if (nextFuture < nextFutureInSeconds)
                        {
                            nextFutureInSeconds = nextFuture;
                        }
                        TPerf.Stop("TScheduler.PhaseAnswer.Tick");

                        #endregion

                        m_World.WorldReaderWriterLock.ReleaseWriterLock();
                        releaseWriteLock = false;

                        releaseReadLock = true;
                        m_World.WorldReaderWriterLock.AcquireReaderLock();

                        #region tick phases

                        // phase Scanner
                        m_CurrentPhase = m_PhaseScanner;
                        TPerf.Start("TScheduler.PhaseScanner.Tick");
                        nextFuture = m_PhaseScanner.Tick(m_GameTimeInSeconds);
                        if (nextFuture < nextFutureInSeconds)
                        {
                            nextFutureInSeconds = nextFuture;
                        }
                        TPerf.Stop("TScheduler.PhaseScanner.Tick");

                        // phase RenderingGeom
                        m_CurrentPhase = m_PhaseRenderingGeom;
                        TPerf.Start("TScheduler.PhaseRenderingGeom.Tick");
                        nextFuture = m_PhaseRenderingGeom.Tick(m_GameTimeInSeconds);
                        if (nextFuture < nextFutureInSeconds)
                        {
                            nextFutureInSeconds = nextFuture;
                        }
                        TPerf.Stop("TScheduler.PhaseRenderingGeom.Tick");

                        // phase RenderingAnim
                        m_CurrentPhase = m_PhaseRenderingAnim;
                        TPerf.Start("TScheduler.PhaseRenderingAnim.Tick");
                        nextFuture = m_PhaseRenderingAnim.Tick(m_GameTimeInSeconds);
                        if (nextFuture < nextFutureInSeconds)
                        {
                            nextFutureInSeconds = nextFuture;
                        }
                        TPerf.Stop("TScheduler.PhaseRenderingAnim.Tick");

                        // to not break
                        m_CurrentPhase = m_PhaseAI;

                        #endregion
                    }
                }
                catch (Exception exception)
                {
                    m_World.Logger.LogException(exception, () => "TSCheduler.Tick");
                }
                finally
                {
                    // At most one flag is true at a time, so only one lock is released here.
                    if (releaseWriteLock == true)
                    {
                        m_World.WorldReaderWriterLock.ReleaseWriterLock();
                    }
                    else if(releaseReadLock == true)
                    {
                        m_World.WorldReaderWriterLock.ReleaseReaderLock();
                    }
                }

                TPerf.Stop("TScheduler.Tick");
            }

            // Incremented even when the delta was zero or negative and no phase ran.
            m_Frame++;

            return nextFutureInSeconds;
        }

        /// <summary>
        /// Kills the pending tasks of each of the seven phases.
        /// </summary>
        internal void KillAllTask()
        {
            m_PhaseServer.KillAllTask();
            m_PhaseCDT.KillAllTask();
            m_PhaseAI.KillAllTask();
            m_PhaseAnswer.KillAllTask();
            m_PhaseScanner.KillAllTask();
            m_PhaseRenderingGeom.KillAllTask();
            m_PhaseRenderingAnim.KillAllTask();
        }

        /// <summary>
        /// The server time is first moved forward by the latency. A gap over 1 s jumps straight to
        /// it; otherwise the multiplier becomes 1 plus half the gap, signed. Client 10.0 and server
        /// 10.4 give 1.2; client 10.2 and server 10.0 give 0.9. SetGameSpeed may log a command.
        /// </summary>
        internal void AdjustClientGameTimeAndSpeed(double serverGameTimeInSeconds, double serverGameSpeed, double latencyFromServerToClient)
        {
            serverGameTimeInSeconds += latencyFromServerToClient;
            SetGameSpeed(serverGameSpeed);
            if (Math.Abs(GameTimeInSeconds - serverGameTimeInSeconds) > 1.0)
            {
                SetGameTimeInSeconds(serverGameTimeInSeconds);
                m_SpeedMultiplicatorOnSlave = 1.0;
            }
            else if (GameTimeInSeconds > serverGameTimeInSeconds)
            {
                m_SpeedMultiplicatorOnSlave = 1.0 - 0.5 * (GameTimeInSeconds - serverGameTimeInSeconds);
            }
            else if (GameTimeInSeconds < serverGameTimeInSeconds)
            {
                m_SpeedMultiplicatorOnSlave = 1.0 + 0.5 * (serverGameTimeInSeconds - GameTimeInSeconds);
            }
            else
            {
                m_SpeedMultiplicatorOnSlave = 1.0;
            }
        }

        #endregion
    }
}
