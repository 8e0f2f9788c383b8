/*
 * Emulates threads on one thread. CreateThread stores each handle with a due time. Every Tick runs
 * the handles whose due time has passed through Run, then pushes their due time forward by the
 * milliseconds the action returned. Handles that asked for shutdown are dropped from the list.
 */
using System;
using Common.Helper;
using Common.Base;
using Common.RealTime;
using Common.Unit;
using Common.World;
using Common.Interface;
using Common.Generic;
using Common.CommandBase;

namespace Common.Lib
{
    /// <summary>
    /// Start and Join only log; the repeated work happens when the scheduler's Tick calls Run.
    /// </summary>
    public class TThreadHandleMonothread : TThreadHandle
    {
        private bool m_IsStarted;

        internal TThreadHandleMonothread(string name, Func<int> actionToRepeatReturnSleepMillisecond, ILog loggerOrNull) :
            base(name, actionToRepeatReturnSleepMillisecond, loggerOrNull)
        {
        }

        public bool IsStarted
        {
            get
            {
                return m_IsStarted;
            }
        }

        public override void Start()
        {
            // Tick never reads IsStarted, so the action runs from the next Tick whether or not
            // Start was called.
            m_IsStarted = true;
            if (LoggerOrNull != null)
            {
                LoggerOrNull.Log(-1, () => Name + " no_thread");
            }
        }

        public override void Join()
        {
            if (LoggerOrNull != null)
            {
                LoggerOrNull.Log(-1, () => Name + " no_thread join done");
            }
        }

        /// <summary>
        /// Calls the action again while it keeps returning 0. The limit check comes after each
        /// call, so one Run makes at most 101 calls.
        /// </summary>
        public int Run()
        {
            int sleepDurationMillisecond = 0;

            try
            {
                // Max 100 iterations per loop
                int loopLength = 0;
                // If the action throws, the loop ends and the last returned value is kept. An
                // exception on the first call returns 0, which makes the handle due again on the
                // next Tick.
                while (sleepDurationMillisecond == 0)
                {
                    loopLength++;
                    sleepDurationMillisecond = ActionToRepeatReturnSleepMillisecond();

                    if (loopLength > 100)
                    {
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                if (LoggerOrNull != null)
                {
                    LoggerOrNull.Log(-1, () => Name + " no_thread " + THelperException.TraceException(e));
                }
            }

            return sleepDurationMillisecond;
        }
    }

    /// <summary>
    /// MonoThread
    /// </summary>
    public class TThreadSchedulerMonoThread : TThreadScheduler
    {
        /// <summary>
        /// Pairs each handle with the UTC time at which it next becomes due.
        /// </summary>
        private TList<TPair<TThreadHandleMonothread, DateTime>> m_List;

        public TThreadSchedulerMonoThread(ILog loggerOrNull)
            : base(loggerOrNull)
        {
            m_List = new TList<TPair<TThreadHandleMonothread, DateTime>>();
        }

        public override bool IsMultithread
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// All due handles run in list order within one Tick, using a single currentDate read at
        /// its start.
        /// </summary>
        public override void Tick()
        {
            DateTime currentDate = DateTime.UtcNow;

            TPair<TThreadHandleMonothread, DateTime> removeOrNull = null;

            for (int i = 0; i < m_List.Count; ++i)
            {
                var pair = m_List[i];

                if (pair.First.IsShutdownAsked)
                {
                    // Only the last shutdown handle found is kept, so at most one handle is
                    // removed per Tick.
                    removeOrNull = pair;
                }
                else if (pair.Second <= currentDate)
                {
                    var s = (TString)("MonoThread " + pair.First.Name);

                    TPerf.Start(s);

                    var sleepDurationMillisecond = pair.First.Run();

                    TPerf.Stop(s);
                    
                    // The next due time counts from the start of the Tick, not from the end of
                    // Run. For example, with currentDate at 10:00:00.000 and a return of 50, the
                    // handle is next due at 10:00:00.050.
                    pair.Second = currentDate.AddMilliseconds(sleepDurationMillisecond);
                }
            }

            if (removeOrNull != null)
            {
                m_List.Remove(removeOrNull);
            }
        }

        public override TThreadHandle CreateThread(string name, Func<int> actionToRepeatReturnSleepMillisecond)
        {
            var thread = new TThreadHandleMonothread(name, actionToRepeatReturnSleepMillisecond, LoggerOrNull);
            // Stamped with the current time, so the new handle is due on the very next Tick.
            m_List.Add(new TPair<TThreadHandleMonothread, DateTime>(thread, DateTime.UtcNow));
            return thread;
        }

        public override TFuture<T> CreateFuture<T>(string name, Func<T> func)
        {
            return new TFutureMonoThread<T>(name, func);
        }
    }
}
