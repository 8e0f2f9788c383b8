/*
 * Runs each handle's action on its own background thread, looping until shutdown is asked. After
 * each call the thread sleeps for the milliseconds the action returned. An exception is logged and
 * followed by a one-second sleep. Tick does nothing here because the threads drive themselves.
 */
using System;
using System.Linq;
using System.Threading;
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
    /// MultiThread
    /// </summary>
    public class TThreadHandleMultithread : TThreadHandle
    {
        private Thread m_Thread;

        internal TThreadHandleMultithread(string name, Func<int> actionToRepeatReturnSleepMillisecond, ILog loggerOrNull) :
            base(name, actionToRepeatReturnSleepMillisecond, loggerOrNull)
        {
        }

        public override void Start()
        {
            m_Thread = new Thread(ThreadLoop);
            // A background thread does not keep the process alive when foreground threads end.
            m_Thread.IsBackground = true;
            m_Thread.Start();
            // Paired with DecHeapCounter in Join.
            IncHeapCounter(m_Thread);
        }

        private void ThreadLoop()
        {
            if (LoggerOrNull != null)
            {
                LoggerOrNull.Log(-1, () => Name + " thread = " + System.Threading.Thread.CurrentThread.ManagedThreadId);
            }

            // The flag is checked only between iterations. After AskShutdown, one action call and
            // its sleep may still finish before the loop exits.
            while (!IsShutdownAsked)
            {
                int sleepDurationMillisecond = 1000; // sleep by default 1s to avoid spinning if an exception occurs
                try
                {
                    sleepDurationMillisecond = ActionToRepeatReturnSleepMillisecond();
                }
                catch (Exception e)
                {
                    if (LoggerOrNull != null)
                    {
                        LoggerOrNull.Log(-1, () => Name + " thread " + System.Threading.Thread.CurrentThread.ManagedThreadId + " " + THelperException.TraceException(e));
                    }
                }

                // A return of 0 gives a zero-length sleep, so the loop immediately calls the
                // action again.
                System.Threading.Thread.Sleep(new TimeSpan(0, 0, 0, 0, sleepDurationMillisecond));
            }
        }

        /// <summary>
        /// Requires Start to have run first. It blocks until ThreadLoop sees the shutdown flag, so
        /// without an earlier AskShutdown it waits indefinitely.
        /// </summary>
        public override void Join()
        {
            m_Thread.Join();
            DecHeapCounter(typeof(Thread));
            if (LoggerOrNull != null)
            {
                LoggerOrNull.Log(-1, () => Name + " thread " + System.Threading.Thread.CurrentThread.ManagedThreadId + " join done");
            }
        }
    }

    public class TThreadSchedulerMultiThread : TThreadScheduler
    {
        public TThreadSchedulerMultiThread(ILog loggerOrNull) :
            base(loggerOrNull)
        {
        }

        public override bool IsMultithread
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Left empty because each handle's own thread runs its loop.
        /// </summary>
        public override void Tick()
        {
        }

        public override TThreadHandle CreateThread(string name, Func<int> actionToRepeatReturnSleepMillisecond)
        {
            // The returned handle is not running yet; the caller must call Start.
            return new TThreadHandleMultithread(name, actionToRepeatReturnSleepMillisecond, LoggerOrNull);
        }

        public override TFuture<T> CreateFuture<T>(string name, Func<T> func)
        {
            return new TFutureMultiThread<T>(func);
        }
    }
}
